/*
 * Singleton that builds the battle stage. SetupModel maps the quest's field model type to a prefab
 * name under Models/Battle, instantiates it as a child of this object and puts the quest's
 * textures on its materials. Depending on the quest state, it then adds a dark weather effect as a
 * child of that model. The effect reference is kept in _weatherEffect so it can be checked before
 * creating another and destroyed later.
 */
using UnityEngine;

public class BattleField : EL_Singleton<BattleField> {
	/// <summary>
	/// The field instance created by SetupModel. CreateDarkEffect parents to it, so the model must
	/// exist before any effect is made.
	/// </summary>
	private GameObject fieldModel;
	private GameObject fieldBg;
	private int modelType;
	/// <summary>
	/// Holds the dark effect instance; it stays null until CreateDarkEffect runs.
	/// </summary>
	GameObject _weatherEffect;

	protected override void Initialize () {
	}

	public void SetupModel(QuestData _data) {
		modelType = _data.b_modelType;
		// The path is this folder plus a prefab name from the switch. For example, DESERT gives
		// "Models/Battle/BTL02_sabaku".
		string prefabPath = "Models/Battle/";
		switch ((QuestData.FIELD_MODEL)modelType) {
		case QuestData.FIELD_MODEL.DUNGEON:
			prefabPath += "BTL00_danjon"; //ダンジョン
			break;
		case QuestData.FIELD_MODEL.HIGHWAY:
			prefabPath += "BTL01_kaidou"; //街道
			break;
		case QuestData.FIELD_MODEL.GRASS:
			prefabPath += "BTL05_sougen"; //草原
			break;
		case QuestData.FIELD_MODEL.DESERT:
			prefabPath += "BTL02_sabaku";	//砂漠
			break;
		case QuestData.FIELD_MODEL.NIGHT_DESERT:
			prefabPath += "BTL02_sabaku_N";	//砂漠+ナイト
			break;
		case QuestData.FIELD_MODEL.FOREST:
			prefabPath += "BTL03_sinrin";	//森林
			break;
		case QuestData.FIELD_MODEL.ICE:
			prefabPath += "BTL04_hyouga";	//氷河
			break;
		case QuestData.FIELD_MODEL.WATERSIDE:
			prefabPath += "BTL06_waterside";	//水辺
			break;
		case QuestData.FIELD_MODEL.RAID_BATTLE:
			prefabPath += "DF_BTL01_GrassCastle";	//ﾚｲﾄﾞ
			break;
		case QuestData.FIELD_MODEL.STAIR:
			prefabPath += "BTL07_tower";	// 塔
			break;
		case QuestData.FIELD_MODEL.NIGHT_STAIR:
			prefabPath += "BTL07_tower_N";	// 塔+ナイト
			break;
		case QuestData.FIELD_MODEL.RUINS:
			prefabPath += "BTL08_iseki";	//遺跡
			break;
		case QuestData.FIELD_MODEL.CITY:
			prefabPath += "BTL09_sigai";	// 市街
			break;
		case QuestData.FIELD_MODEL.FOREST_XMAS:
			prefabPath += "BTL03_sinrin_Xmas";	//クリスマス森林
			break;
		case QuestData.FIELD_MODEL.SANGOKU:
			prefabPath += "BTL10_sangoku";	//三国
			break;
		case QuestData.FIELD_MODEL.WORLD_ZERO:
			prefabPath += "BTL11_Zero";	//ZERO
			break;
		case QuestData.FIELD_MODEL.TOWER_THUNDER:
			prefabPath += "BTL07_02_DG_tower";		// 雷塔
			break;
		case QuestData.FIELD_MODEL.SHRINE:
			prefabPath += "BTL08_02_shougatu";		// 正月
			break;
		case QuestData.FIELD_MODEL.TOWER_THUNDER_ROOF:
			prefabPath += "BTL07_02_DG_tower_roof";		// 雷塔屋上
			break;
		case QuestData.FIELD_MODEL.BASEBALL_DOME:
			prefabPath += "BTL12_baseball";	//BT_baseball
			break;
		case QuestData.FIELD_MODEL.BASEBALL_DOME_NIGHT:
			prefabPath += "BTL12_baseball_N";	//BT_baseball_N
			break;
		case QuestData.FIELD_MODEL.STREET:
			prefabPath += "BTL13_rorentio_sigai_D";
			break;
		case QuestData.FIELD_MODEL.STREET_FLAMES:
			prefabPath += "BTL13_02_rorentio_sigai_D";
			break;
		case QuestData.FIELD_MODEL.FOREST_RUINS:
			prefabPath += "BTL14_forest_iseki_D";
			break;
		case QuestData.FIELD_MODEL.CHURCH:
			prefabPath += "BTL15_church";
			break;
		case QuestData.FIELD_MODEL.CHURCH_FLAMES:
			prefabPath += "BTL15_02_church";
			break;
		case QuestData.FIELD_MODEL.SOCCER:
			prefabPath += "BTL16_soccer";
			break;
		case QuestData.FIELD_MODEL.BEACH:
			prefabPath += "BTL17_beach";
			break;
		case QuestData.FIELD_MODEL.RYOKAN:
			prefabPath += "BTL18_ryokan";
			break;
		case QuestData.FIELD_MODEL.SK_CITY:
			prefabPath += "BTL19_sk_sigai";	//SK市街
			break;
		case QuestData.FIELD_MODEL.SK_SHINRIN:
			prefabPath += "BTL20_SK_shinrin";	//SK新林
			break;
		case QuestData.FIELD_MODEL.SK_CITY_02:
			prefabPath += "BTL19_02_sk_sigai";	//SK市街
			break;
		case QuestData.FIELD_MODEL.ORLANDI_BRIDGE:
			prefabPath += "BTL26_orlandi_bridge";	//オルランディ橋
			break;
		}
		// Parenting to this object makes the field follow the BattleField transform.
		fieldModel = (GameObject)Instantiate(Resources.Load(prefabPath));
		fieldModel.transform.parent = transform;
		// For the defender, the model is placed at local y -0.94 with no rotation. Otherwise it
		// keeps the local transform it got when it was reparented.
		if(EL_Singleton<GameManager>.GetInstance().IsDefender()) {
			fieldModel.transform.localPosition = new Vector3(0, -0.94f, 0);			//-0.944fはｽﾃｰｼﾞｿﾞｰﾝが埋まるので修正
			fieldModel.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
		}
		// Texture i from bTexture2dList goes onto material i, so the list needs at least as many
		// entries as the renderer has materials. Each texture's anisoLevel is also set to 3.
		if (fieldModel.renderer != null) {
			for(int i = 0; i < fieldModel.renderer.materials.Length; i++) {
				fieldModel.renderer.materials[i].mainTexture = _data.bTexture2dList[i];
				fieldModel.renderer.materials[i].mainTexture.anisoLevel = 3;
			}
		}

		// 天候
		switch (_data.b_Weather) {
			// Only the Dark weather does anything here; every other weather value leaves the field
			// unchanged.
			case QuestData.Weather.None:
				// なにもしない
				break;
			case QuestData.Weather.Fine:
				break;
			case QuestData.Weather.Cloudy:
				break;
			case QuestData.Weather.Rain:
				break;
			case QuestData.Weather.Thunder:
				break;
			case QuestData.Weather.Snow:
				break;
			case QuestData.Weather.Dark:
				// Dark weather adds the effect only in the ON_DH_STAND_BY_BATTLE quest state.
				if(EL_Singleton< QuestManager>.GetInstance().state == (int)QuestManager.State.ON_DH_STAND_BY_BATTLE) {
					CreateDarkEffect();
				}
				break;
			default:
				break;
		}
		// In raid stand-by the dark effect is added whatever the weather. The null check stops a
		// second effect if one was already made above.
		if(_weatherEffect == null && EL_Singleton<QuestManager>.GetInstance().state == (int)QuestManager.State.ON_RAID_STAND_BY_BATTLE) {
			CreateDarkEffect();
		}
	}

	//---------------------------------------------------------------
	// ダーク エフェクト生成
	//---------------------------------------------------------------
	private void CreateDarkEffect()
	{
		// The effect is placed at a fixed offset inside the field model so it moves with it. This
		// reads fieldModel, so it must be called after the model is instantiated.
		_weatherEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Weather/DarkBattle"));
		_weatherEffect.transform.parent = fieldModel.transform;
		_weatherEffect.transform.localPosition = new Vector3(0f, 0.2f, 6.3f);
	}

	private void Update () {
	
	}

	private void OnDestory()
	{
		// Destroys the effect instance and clears the reference so a later null check sees no
		// effect.
		if(_weatherEffect != null) {
			Destroy(_weatherEffect);
			_weatherEffect = null;
		}
	}
}
