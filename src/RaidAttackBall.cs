/*
 * Plays one attack projectile. Setup spawns a ball prefab chosen by attribute under this object,
 * colours the trail line and starts an iTween move along the path. Each tween update calls
 * OnUpdate to redraw the trail from the ball's recent positions. The tween's end calls OnComplete,
 * which spawns an impact effect, sets IsEnd and fires the completion callback. Setup must run
 * first, because the other two use the ball, trail history and attribute it stores.
 */
using UnityEngine;
using System;

/// <summary>
/// レイドバトル　攻撃弾の演出
/// </summary>
public class RaidAttackBall : MonoBehaviour
{
	//=============================================
	// 変数宣言
	//=============================================
	/// <summary>軌跡ライン</summary>
	[SerializeField]
	private LineRenderer m_line;
	/// <summary>弾オブジェクト</summary>
	private GameObject m_ball;
	/// <summary>完了時コールバックに渡す引数</summary>
	private GameObject m_completeArg;
	/// <summary>完了時コールバック</summary>
	private Action<GameObject> m_onComplete;
	/// <summary>軌跡の過去位置</summary>
	private Vector3[] posOld;
	/// <summary>移動終了フラグ</summary>
	private bool isEnd;
	/// <summary>属性</summary>
	private int m_attr;
	/// <summary>ラインの頂点数</summary>
	private int lineVertexNum = 4;

	//===================================================
	// 関数
	//===================================================
	/// <summary>
	/// 移動終了したか
	/// </summary>
	public bool IsEnd
	{
		get { return isEnd; }
		set { isEnd = value; }
	}

	/// <summary>
	/// ラインレンダラー取得
	/// </summary>
	public LineRenderer GetLineRender()
	{
		return m_line;
	}

	/// <summary>
	/// セットアップ
	/// </summary>
	/// <param name="attr">属性</param>
	/// <param name="scale">弾のスケール</param>
	/// <param name="vertex_num">ラインの頂点数</param>
	/// <param name="path">移動経路</param>
	/// <param name="time">移動時間</param>
	/// <param name="completeArg">完了時コールバックに渡す引数</param>
	/// <param name="_onComplete">完了時コールバック</param>
	public void Setup(int attr, Vector3 scale, int vertex_num, Vector3[] path, float time, GameObject completeArg, Action<GameObject> _onComplete)
	{
		m_attr = attr;
		m_completeArg = completeArg;
		m_onComplete = _onComplete;
		Utils.DeactivateChildren(gameObject, true);
		lineVertexNum = vertex_num;
		// A count of zero or less skips the trail setup and leaves posOld unallocated.
		if( lineVertexNum > 0 )
		{
			m_line.SetVertexCount(lineVertexNum);
			for( int i = 0; i < lineVertexNum; i++ )
			{
				m_line.SetPosition(i, path[0]);
			}
			// posOld holds one entry fewer than the line because the last vertex always takes the
			// live ball position. Filling every vertex and entry with the start point makes the
			// trail grow out of that point instead of stale positions.
			posOld = new Vector3[lineVertexNum - 1];
			for( int i = 0; i < lineVertexNum - 1; i++ )
			{
				posOld[i] = path[0];
			}
		}

		//属性ごとの弾とラインの色
		switch( m_attr )
		{
		// Attributes 1, 2 and 0 each get their own ball prefab and start/end line colours. Any
		// other value falls back to the neutral prefab in white and grey.
		case 1:
			m_ball = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/eff_ch_attachball_water"));
			m_line.SetColors(new Color(0f, 0.2f, 1f, 1f), new Color(0.7f, 0.9f, 1f, 1f));
			break;
		case 2:
			m_ball = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/eff_ch_attachball_thunder"));
			m_line.SetColors(new Color(0.95f, 0.6f, 0f, 1f), new Color(0.6f, 0.6f, 0.5f, 1f));
			break;
		case 0:
			m_ball = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/eff_ch_attachball_fire"));
			m_line.SetColors(new Color(1f, 0f, 0.25f, 1f), new Color(1f, 0.8f, 0.8f, 1f));
			break;
		default:
			m_ball = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/eff_ch_attachball_friend_none"));
			m_line.SetColors(new Color(1f, 1f, 1f, 1f), new Color(0.8f, 0.8f, 0.8f, 1f));
			break;
		}
		m_ball.transform.parent = transform;
		m_ball.transform.localScale = scale;
		m_ball.transform.position = path[0];
		m_ball.transform.rotation = Quaternion.LookRotation(new Vector3(0f, 0f, 1f), new Vector3(0f, 1f, 0f));

		//経路に沿って移動
		iTween.MoveTo(m_ball.gameObject, iTween.Hash("path", path, "movetopath", true, "time", time, "easetype", iTween.EaseType.easeInOutQuad, "onupdate", "OnUpdate", "onupdatetarget", gameObject, "oncomplete", "OnComplete", "oncompletetarget", gameObject));
		isEnd = false;
	}

	/// <summary>
	/// 移動中の軌跡更新
	/// </summary>
	public void OnUpdate()
	{
		// Vertices run from oldest to newest. With lineVertexNum 4, vertex 0 takes posOld[2],
		// vertex 1 posOld[1], vertex 2 posOld[0] and vertex 3 the current ball position, so the
		// trail spans the last three updates.
		for( int i = 0; i < lineVertexNum - 1; i++ )
		{
			m_line.SetPosition(i, posOld[lineVertexNum - 2 - i]);
		}
		m_line.SetPosition(lineVertexNum - 1, m_ball.transform.position);
		// The history then shifts one slot toward the end, dropping the oldest entry, and the
		// current position becomes posOld[0] for the next update.
		for( int i = lineVertexNum - 2; i > 0; i-- )
		{
			posOld[i] = posOld[i - 1];
		}
		posOld[0] = m_ball.transform.position;
	}

	/// <summary>
	/// 移動完了時
	/// </summary>
	private void OnComplete()
	{
		Utils.DeactivateChildren(gameObject, false);
		gameObject.SetActive(true);
		isEnd = true;

		//着弾エフェクト
		GameObject effect;
		// Impact effects distinguish only 1 and 2. Attribute 0 and every other value, including
		// the neutral ball's, use the fire effect.
		switch( m_attr )
		{
		case 1:
			effect = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/AttackWater"));
			effect.transform.parent = transform;
			effect.transform.position = m_ball.transform.position + new Vector3(0f, 0f, -0.2f);
			effect.transform.localScale = new Vector3(0.02f, 0.02f, 0.02f);
			break;
		case 2:
			effect = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/AttackThunder"));
			effect.transform.parent = transform;
			effect.transform.position = m_ball.transform.position + new Vector3(0f, 0f, -0.2f);
			effect.transform.localScale = new Vector3(0.02f, 0.02f, 0.02f);
			break;
		default:
			effect = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/AttackFire"));
			effect.transform.parent = transform;
			effect.transform.position = m_ball.transform.position + new Vector3(0f, 0f, -0.2f);
			effect.transform.localScale = new Vector3(0.02f, 0.02f, 0.02f);
			break;
		}

		// The callback is cleared after its call, so it runs at most once per Setup.
		if( m_onComplete != null )
		{
			m_onComplete(m_completeArg);
			m_onComplete = null;
		}
	}

	/// <summary>
	/// 破棄
	/// </summary>
	public void Cleanup()
	{
		// Destroying this object also removes the ball and impact effects, because both were
		// parented to it.
		Destroy(gameObject);
	}

	private void OnDestroy()
	{
		Cleanup();
	}

	/// <summary>
	/// ビルボード(カメラの方向へ向ける)
	/// </summary>
	private void SetBB(GameObject obj)
	{
		// Turns obj so its forward axis points at the battle camera held by the GameManager
		// singleton.
		Camera cam = EL_Singleton<GameManager>.GetInstance().BattleCamera;
		obj.transform.rotation = Quaternion.LookRotation(cam.transform.position - obj.transform.position);
	}
}
