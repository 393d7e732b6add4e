/*
 * Scrolls a line of text sideways with iTween when it is wider than a 450-pixel window. Start
 * empties the text and saves the starting position. Update waits one frame in WAIT, starts the
 * scroll in INIT and then stays in EXEC. Each cycle moves the text left by its overflow, pauses,
 * jumps back and repeats through iTween completion callbacks.
 */
using UnityEngine;

/// <summary>
/// スクロールテロップ制御クラス
/// </summary>
public class GachaTelop : MonoBehaviour {

	//==============================================================
	// インナークラス
	//==============================================================
	/// <summary>
	/// ステータス列挙型
	/// </summary>
	public enum STATE {
		WAIT,
		INIT,
		EXEC
	};
	//==============================================================
	// プライベートメンバ変数
	//==============================================================

	// テロップ文字列
	private SysFontText text_telop = null;

	// テロップ初期位置
	private Vector3 Telop_default_pos;

	// 内部ステータス
	private STATE state;

	//==============================================================
	// インスペクタからの設定項目
	//==============================================================

	// テロップスクロールスピード
	public float telop_scroll_speed = 75f;

	// 最小停止時間
	public float telop_scroll_delay = 2.0f;

	//==============================================================
	// イベントハンドラ
	//==============================================================

	/// <summary>
	/// スタートイベント
	/// </summary>
	void Start () {

		// テロップのテキストを取得する
		text_telop = this.GetComponent<SysFontText>();
		// Because the text is cleared here, other code must set it before the INIT frame, or its
		// width is 0 and no scroll starts.
		text_telop.Text = string.Empty;

		Telop_default_pos = this.gameObject.transform.localPosition;
	}

	/// <summary>
	/// 更新イベント
	/// </summary>
	void Update()
	{
		//==============================================================
		// 演出ステートによって表示を変化させる
		//==============================================================
		switch ( state )
		{
			// なにもしない
			case STATE.WAIT:
				// state++ moves to the next enum value, so WAIT only delays INIT by one frame.
				state++;
				break;

			// 初期化
			case STATE.INIT:
				state++;
				TelopMoveStart();
				break;
		}
	}

	//==============================================================
	// プライベートメソッド
	//==============================================================

	/// <summary>
	/// テロップを動かす
	/// </summary>
	private void TelopMoveStart() {
		int width = 450;
		int telopwidth = text_telop.TextWidthPixels;
		// The overflow is the text width minus 450. A 600-pixel text moves 150 pixels left; text
		// of 450 or less returns early and the loop never starts.
		int move_pix = telopwidth - width;
		if (move_pix <= 0) {
			return;
		}

		// Going back to the saved position makes every cycle start from the same place.
		this.gameObject.transform.localPosition = Telop_default_pos;

		// 横移動
		iTween.MoveTo(this.gameObject, iTween.Hash(
			"x", this.gameObject.transform.localPosition.x - move_pix,
			"islocal", true,
			"speed", telop_scroll_speed,
			"delay", telop_scroll_delay,
			"oncomplete", "OnTelopMoveComplete",
			"easetype", iTween.EaseType.linear));
	}

	/// <summary>
	/// テロップの横移動終了イベント
	/// </summary>
	private void OnTelopMoveComplete() {
		// The next tween targets the current x, so it does not move. It only waits out
		// telop_scroll_delay before its completion callback.
		TelopLateDelayStart();
	}

	/// <summary>
	/// 最小停止後のディレイスタート
	/// </summary>
	private void TelopLateDelayStart() {
		// 横移動
		iTween.MoveTo(this.gameObject, iTween.Hash(
			"x", this.gameObject.transform.localPosition.x,
			"islocal", true,
			"speed", telop_scroll_speed,
			"delay", telop_scroll_delay,
			"oncomplete", "OnTelopLateDelayComplete",
			"easetype", iTween.EaseType.linear));
	}

	/// <summary>
	/// テロップの最小停止時間終了イベント。
	/// さっき移動した設定にして再表示。
	/// </summary>
	private void OnTelopLateDelayComplete() {
		// Restarts the cycle, which first jumps back to the starting position.
		TelopMoveStart();
	}
}
