/*
 * Shows the 3D backdrop of the raid portal. InitModel loads the quest's field model after making
 * sure its textures are downloaded, or falls back to a default backdrop if the download fails.
 * With a field model, the camera runs an endless cycle: a slow rotation toward a target yaw, a
 * fade to white, a snap to a start rotation, a fade back, then the rotation again. MoveToCastle
 * moves the camera near to or away from the castle and restarts the cycle; isCameraNearCastle
 * picks the targets for both the rotation and the snap.
 */
using System;
using UnityEngine;

/// <summary>
/// レイドステージの背景を表示するクラス
/// </summary>
public class RaidPortalBack : MonoBehaviour
{
	[SerializeField] private GameObject m_portalBackCamera;
	[SerializeField] private GameObject m_portalDefaultBack;
	[SerializeField] private GameObject m_fadeObj;
	
	private GameObject fieldModel;
	private GameObject fieldBg;
	private int modelType = 0;
	private GameObject _weatherEffect;
	private QuestData m_questData;
	/// <summary>
	/// Set by MoveToCastle; it picks the snap rotation after each fade and the target yaw of each
	/// slow rotation.
	/// </summary>
	private bool isCameraNearCastle = false;

	/// <summary>
	/// Duration in seconds of each slow rotation: 59 for the first pass, then 92 after the first
	/// fade cycle.
	/// </summary>
	private int cameraRotationTime = 59;
	

	/// <summary>
	/// 背景モデルの初期化(テクスチャリストの取得をしてから行う)
	/// </summary>
	/// <param name="_data"></param>
	public void InitModel(QuestData _data)
	{
		m_questData = _data;
		m_fadeObj.SetActive(false);

		// An empty first texture slot is taken to mean the textures have not been downloaded yet,
		// so the model is built later in OnRequestDungeonTextureList.
		if (m_questData.bTexture2dList[0] == null)
		{
			NetworkRequestManager.GetInstance().requestDungeonTextureList(m_questData, new NetworkRequestManager.ImageRequestDelegate(OnRequestDungeonTextureList), 0);
		}
		else
		{
			SetupModel();
		}
	}

	/// <summary>
	/// ダンジョン画像を取得した場合に呼ばれるリスナー
	/// </summary>
	/// <param name="result">リクエスト結果</param>
	private void OnRequestDungeonTextureList(int result)
	{
		Debug.Log("OnRequestDungeonTextureList: " + result);

		// 通信成功
		if (result >= 0)
		{
			SetupModel();
		}
		else
		{
			SetupDefaultModel();
		}
	}


	/// <summary>
	/// モデルを初期化(テクスチャまで取得終わった後に呼ぶ)
	/// </summary>
	private void SetupModel()
	{
		modelType = m_questData.b_modelType;
		string fileName = "Models/Battle/";
		// Any model type not listed falls to the default branch, which loads the same grass model
		// as GRASS.
		switch ((QuestData.FIELD_MODEL)modelType)
		{
			case QuestData.FIELD_MODEL.DUNGEON:
			fileName += "BTL00_danjon";
			break;
			
			case QuestData.FIELD_MODEL.HIGHWAY:
			fileName += "BTL01_kaidou";
			break;
			
			case QuestData.FIELD_MODEL.GRASS:
			fileName += "BTL05_sougen";
			break;
			
			case QuestData.FIELD_MODEL.DESERT:
			fileName += "BTL02_sabaku";
			break;
			
			case QuestData.FIELD_MODEL.NIGHT_DESERT:
			fileName += "BTL02_sabaku_N";
			break;
			
			case QuestData.FIELD_MODEL.FOREST:
			fileName += "BTL03_sinrin";
			break;
			
			case QuestData.FIELD_MODEL.ICE:
			fileName += "BTL04_hyouga";
			break;
			
			case QuestData.FIELD_MODEL.WATERSIDE:
			fileName += "BTL06_waterside";
			break;
			
			case QuestData.FIELD_MODEL.RAID_BATTLE:
			fileName += "DF_BTL01_GrassCastle";
			break;

			case QuestData.FIELD_MODEL.STAIR:
			fileName += "BTL07_tower";
			break;

			case QuestData.FIELD_MODEL.NIGHT_STAIR:
			fileName += "BTL07_tower_N";
			break;

			case QuestData.FIELD_MODEL.RUINS:
			fileName += "BTL08_iseki";
			break;

			case QuestData.FIELD_MODEL.CITY:
			fileName += "BTL09_sigai";
			break;

			case QuestData.FIELD_MODEL.FOREST_XMAS:
			fileName += "BTL03_sinrin_Xmas";
			break;

			case QuestData.FIELD_MODEL.SANGOKU:
			fileName += "BTL10_sangoku";
			break;

			case QuestData.FIELD_MODEL.WORLD_ZERO:
			fileName += "BTL11_Zero";
			break;

			case QuestData.FIELD_MODEL.TOWER_THUNDER:
			fileName += "BTL07_02_DG_tower";
			break;

			case QuestData.FIELD_MODEL.SHRINE:
			fileName += "BTL08_02_shougatu";
			break;

			case QuestData.FIELD_MODEL.TOWER_THUNDER_ROOF:
			fileName += "BTL07_02_DG_tower_roof";
			break;

			default:
			Debug.Log("RaidPortalBack default model");
			fileName += "BTL05_sougen";
			break;
		}

		Debug.Log("RaidPortalBack fileName : " + fileName);

		//フィールドモデルを生成
		fieldModel = UnityEngine.Object.Instantiate(Resources.Load(fileName)) as GameObject;
		fieldModel.transform.parent = this.transform;
		fieldModel.layer = LayerMask.NameToLayer("3DUI");
		fieldModel.transform.localPosition = new Vector3(0, 0, 0);
		fieldModel.transform.localRotation = Quaternion.Euler(0, 0, 0);

		//フィールドモデルに背景テクスチャをアサイン
		if (fieldModel.renderer != null)
		{
			// Texture i goes to material i, so the quest's texture list must hold at least as many
			// entries as the model has materials.
			for (int i = 0; i < fieldModel.renderer.materials.Length; i++)
			{
				fieldModel.renderer.materials[i].mainTexture = m_questData.bTexture2dList[i];
				fieldModel.renderer.materials[i].mainTexture.anisoLevel = 3;
			}
		}
		
		StartPortalBackCameraAnimation();
		// The fade overlay starts fully transparent so the first fade-out begins from invisible.
		m_fadeObj.renderer.material.color = new Color(1, 1, 1, 0);
	}
	
	
	///遠くのお城からお城入り口付近に戻る処理
	void OnCompleteMoveCamera()
	{
		m_fadeObj.SetActive(true);
		// Every rotation after the first fade cycle lasts 92 s instead of 59.
		cameraRotationTime = 92;
		iTween.ColorTo(m_fadeObj, iTween.Hash("color", new Color(1, 1, 1, 1), "time", 0.5f, "oncomplete", "OnCompleteFadeOut", "oncompletetarget", this.gameObject));
	}
	
	/// <summary>
	/// カメラの初期座標
	/// </summary>
	void OnCompleteFadeOut()
	{
		if (isCameraNearCastle)
		{
			// The near snap matches MoveToCastle's near rotation (346, 57); the far snap uses yaw
			// 30, while MoveToCastle's far target uses yaw 10.
			m_portalBackCamera.transform.localRotation = Quaternion.Euler(new Vector3(346, 57, 0));
		}
		else
		{
			m_portalBackCamera.transform.localRotation = Quaternion.Euler(new Vector3(352, 30, 0));
		}
		iTween.ColorTo(m_fadeObj, iTween.Hash("color", new Color(1, 1, 1, 0), "time", 0.5f, "oncomplete", "OnCompleteFadeIn", "oncompletetarget", this.gameObject));
	}
	
	void OnCompleteFadeIn()
	{
		m_fadeObj.SetActive(false);
		StartPortalBackCameraAnimation();
	}


	private void StartPortalBackCameraAnimation()
	{
		float pointY = 0;
		if (isCameraNearCastle)
		{
			pointY = 14;
		}
		else
		{
			pointY = 347;
		}
		
		// For example, near the castle the camera turns to yaw 14 over cameraRotationTime seconds,
		// then OnCompleteMoveCamera fades out, snaps, fades in and calls this method again, so the
		// cycle never ends on its own.
		iTween.RotateTo(m_portalBackCamera, iTween.Hash("y", pointY, "time", cameraRotationTime, "easetype", iTween.EaseType.linear, "oncomplete", "OnCompleteMoveCamera", "oncompletetarget", this.gameObject));
	}

	public void SetupDefaultModel()
	{
		m_fadeObj.SetActive(false);
		m_portalDefaultBack.SetActive(true);
		// The default backdrop ping-pongs the camera over 180 s with no completion callback, so it
		// never enters the fade cycle.
		iTween.RotateTo(m_portalBackCamera, iTween.Hash("y", -100, "time", 180, "looptype", iTween.LoopType.pingPong, "easetype", iTween.EaseType.linear));
	}

	void OnDestory()
	{
		if (_weatherEffect != null)
		{
			UnityEngine.Object.Destroy(_weatherEffect);
			_weatherEffect = null;
		}
	}
	
	/// <summary>
	/// カメラを城に近づける、または遠ざける
	/// </summary>
	/// <param name="toNear"></param>
	public void MoveToCastle(bool toNear)
	{
		// The flag is stored before the tweens start so the cycle restarted on completion uses the
		// new targets.
		isCameraNearCastle = toNear;
		float pointX = 0;
		float pointZ = 0;
		float rotateX = 0;
		float rotateY = 0;
		
		if (toNear)
		{
			pointX = -14;
			pointZ = 0;
			rotateX = 346;
			rotateY = 57;
		}
		else
		{
			pointX = 0;
			pointZ = -50;
			rotateX = 352;
			rotateY = 10;
		}
		
		iTween.MoveTo(m_portalBackCamera, iTween.Hash("x", pointX, "z", pointZ, "time", 0.5f, "easetype", iTween.EaseType.easeOutQuad));
		// The position and rotation tweens take the same 0.5 s; the rotation's completion restarts
		// the slow rotation cycle.
		iTween.RotateTo(m_portalBackCamera, iTween.Hash("x", rotateX, "y", rotateY, "time", 0.5f, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", "OnCompleteMoveCameraNearCastle", "oncompletetarget", this.gameObject));
	}
	
	void OnCompleteMoveCameraNearCastle()
	{
		StartPortalBackCameraAnimation();
	}
}
