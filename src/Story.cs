/*
 * Plays a story sequence driven by a small state machine. Start stops every child SimpleITween and
 * SimpleExSpriteAlpha and turns off their autoplay; Update waits in INIT until the master fade
 * ends, then plays them and enters EXEC. In EXEC the OK button skips to WAIT by stopping the
 * animations and forcing the sprites to their final look, and in WAIT it closes. OnTextComplete,
 * sent by the text object, also moves EXEC to WAIT. Open only stores the close callback.
 */
using UnityEngine;
using System.Collections.Generic;

/**
 * ストーリー演出
 */
public class Story : MonoBehaviour {
	//! スキップ用のオブジェクト一覧
	[SerializeField]
	private List<GameObject> obj_texts = null;
	//! ストーリー演出ステート
	[SerializeField]
	public enum STATE {
		INIT,	// 初期化
		EXEC,	// 実行中
		WAIT,	// 待受
		EXIT,	// 終了
	}
	/// <summary>
	/// States advance only forward, INIT to EXEC to WAIT to EXIT; EXIT has no further handling.
	/// </summary>
	private STATE state = STATE.INIT;
	//! コールバック
	public delegate void OnCloseCompleteDelegate();
	private OnCloseCompleteDelegate onCloseCompleteDelegate = null;

	/// <summary>
	/// 始動処理
	/// </summary>
	private void Start() {
		// 停止時にオートプレイしない
		SimpleITween[] simple_tweens = GetComponentsInChildren<SimpleITween>();
		foreach( var simple_tween in simple_tweens ) {
			simple_tween.isAutoPlay = false;
			simple_tween.Stop();
		}
		SimpleExSpriteAlpha[] simple_ex_sprite_alphas = GetComponentsInChildren<SimpleExSpriteAlpha>();
		foreach( var simple_ex_sprite_alpha in simple_ex_sprite_alphas ) {
			simple_ex_sprite_alpha.isAutoPlay = false;
			simple_ex_sprite_alpha.Stop();
		}
	}
	
	/// <summary>
	/// 更新
	/// </summary>
	private void Update() {
		switch( state ) {
		case STATE.INIT:
			// フェード待ち
			if( EL_Singleton<FaderManager>.GetInstance().isFading( FaderManager.TYPE.MASTER ) == true ) {
				// Leaving the switch keeps the state at INIT, so the fade check repeats each frame
				// until it ends.
				break;
			}

			// 演出開始
			// アニメーションをオートプレイする
			SimpleITween[] simple_tweens = GetComponentsInChildren<SimpleITween>();
			foreach( var simple_tween in simple_tweens ) {
				simple_tween.Play();
			}
			SimpleExSpriteAlpha[] simple_ex_sprite_alphas = GetComponentsInChildren<SimpleExSpriteAlpha>();
			foreach( var simple_ex_sprite_alpha in simple_ex_sprite_alphas ) {
				simple_ex_sprite_alpha.Play();
			}
			// 演出中
			state = STATE.EXEC;
			break;
		}
	}

	/// <summary>
	/// 開く
	/// </summary>
	/// <param name="handle">閉じたタイミングで呼ぶコールバック</param>
	public void Open( OnCloseCompleteDelegate handle = null ) {
		// コールバックを登録
		this.onCloseCompleteDelegate = handle;
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	public void Close() {
		// このGameObjectを破棄
		GameObject.Destroy( gameObject );
		// コールバックを呼ぶ
		if( onCloseCompleteDelegate != null ) {
			// Unity delays Destroy until the end of the frame, so the callback runs while this
			// object still exists.
			onCloseCompleteDelegate();
		}
	}

	/// <summary>
	/// スキップする
	/// </summary>
	void Skip() {
		// アニメーションを全て停止
		SimpleITween[] simple_tweens = GetComponentsInChildren<SimpleITween>();
		foreach( var simple_tween in simple_tweens ) {
			simple_tween.Stop();
		}
		SimpleExSpriteAlpha[] simple_ex_sprite_alphas = GetComponentsInChildren<SimpleExSpriteAlpha>();
		foreach( var simple_ex_sprite_alpha in simple_ex_sprite_alphas ) {
			simple_ex_sprite_alpha.Stop();
		}
		
		// 全てterminal状態で表示する
		exSprite[] ex_sprites = GetComponentsInChildren<exSprite>();
		// Every child sprite is set to scale one and white, whether or not an animation reached
		// it.
		foreach ( var ex_sprites2 in ex_sprites ) {
			ex_sprites2.gameObject.transform.localScale = Vector3.one;
			ex_sprites2.color = Color.white;
		}
	}

	/// <summary>
	/// OKボタンが押された
	/// </summary>
	/// <param name="button">EX2D_Button.</param>
	void OnPressedOK( EX2D_Button button ) {
		switch( state ) {
		// ボタンを押した時に演出中か？
		case STATE.EXEC:
			// 演出をスキップして待受状態へ
			state = STATE.WAIT;
			Skip();
			break;
		// 待受中か？
		case STATE.WAIT:
			// 終了
			state = STATE.EXIT;
			Close();
			break;
		}
	}

	/// <summary>
	/// 演出完了
	/// </summary>
	/// <remarks>
	/// 文字送り演出Textオブジェクトにアタッチされているシグナル（SendMessage）
	/// </remarks>
	void OnTextComplete() {
		// スキップ中は何もしない
		if( state != STATE.EXEC ) {
			// A completion signal in INIT, or arriving after a skip, is ignored, so it cannot move
			// the state back.
			return;
		}
		// 演出完了
		state = STATE.WAIT;
	}
}
