/*
 * Friend search screen with three kinds of search: by the player's level type, by a typed name and
 * by a typed invite code, plus paging through the results. Each search goes to FriendManager with
 * OnSearchComplete as its callback. That callback returns to MAIN, rebuilds the result panel from
 * FriendManager's cached FriendInfo and highlights the button of the last search type. During the
 * first sub-step of the friend tutorial it also schedules a talk event that Update opens after a
 * delay. One state field, changed only through SetState, decides which of the many buttons accept
 * input. The name and invite-code inputs use a panel state and an input state, and the keyboard
 * callback reads the state to find out which field receives the text.
 */
using UnityEngine;

public class FriendSearch : MonoBehaviour {

	/// <summary>
	/// ステート.
	/// </summary>
	public enum STATE {
		// ステートなし.
		MAIN,				// メイン.
		// サブステート.
		TEXT_FIELD,			// テキストフィールド表示.
		/// <summary>
		/// Entered from TEXT_FIELD when the keyboard opens; the keyboard callback checks for this
		/// state to write the name field.
		/// </summary>
		TEXT_FIELD_INPUT,	// テキスト入力中.
		TEXT_FIELD_INVITE_CODE,			// 招待コード用テキストフィールド表示.
		TEXT_FIELD_INPUT_INVITE_CODE,	// 招待コード用テキスト入力中.
		/// <summary>
		/// Set before every FriendManager search and left when OnSearchComplete runs.
		/// </summary>
		SEARCH,				// 検索中.
		/// <summary>
		/// Set by ChildEvent(true) while the result panel handles an action; it locks this screen's
		/// buttons.
		/// </summary>
		CHILD_EVENT,		// 検索結果からの各種行動.

		/// <summary>
		/// Update counts down talk_event_start_delay only in this state.
		/// </summary>
		TUTORIAL,			// チュートリアル.
		/// <summary>
		/// Keeps every button locked while the tutorial talk runs; the progress callback returns to
		/// MAIN.
		/// </summary>
		TUTORIAL_EXEC,		// チュートリアル処理中.

		/// <summary>
		/// Locks every button while the screen changes back to the menu.
		/// </summary>
		EXIT,				// 戻る.
	};

	/// <summary>
	/// Kind of the last search started; it picks the highlighted button and the search that the
	/// arrows repeat.
	/// </summary>
	public enum TYPE {
		LEVEL,
		NAME,
		INVITE_CODE,
	}

	/// <summary>
	/// Set from the keyboard in name mode; the keyboard also opens with this text as its default in
	/// both input modes.
	/// </summary>
	private string search_name = string.Empty;
	private string search_invite_code = string.Empty;

	/// <summary>
	/// テキストフィールドオブジェクト.
	/// </summary>
	[SerializeField]
	private GameObject obj_text_field;
	/// <summary>
	/// 招待コード用テキストフィールドオブジェクト.
	/// </summary>
	[SerializeField]
	private GameObject obj_text_field_invite_code;
	/// <summary>
	/// テキストフィールドのテキスト.
	/// </summary>
	public SysFontText text_field;
	/// <summary>
	/// テキストフィールドのテキスト.
	/// </summary>
	public SysFontText text_field_invite_code;

	/// <summary>
	/// 該当者無し表示テキスト.
	/// </summary>
	[SerializeField]
	private exSpriteFont text_not_found;
	/// <summary>
	/// ページ表示オブジェクト.
	/// </summary>
	[SerializeField]
	private GameObject obj_page;
	/// <summary>
	/// ページテキスト.
	/// </summary>
	[SerializeField]
	private SysFontText text_page;
	/// <summary>
	/// 左矢印.
	/// </summary>
	[SerializeField]
	private GameObject obj_arrow_l;
	/// <summary>
	/// 右矢印.
	/// </summary>
	[SerializeField]
	private GameObject obj_arrow_r;
	/// <summary>
	/// 検索結果オブジェクト.
	/// </summary>
	private GameObject obj_result;
	/// <summary>
	/// レベル別ボタン.
	/// </summary>
	[SerializeField]
	private exSprite obj_search_level_sprite;
	/// <summary>
	/// 名前検索ボタン.
	/// </summary>
	[SerializeField]
	private exSprite obj_search_name_sprite;
	/// <summary>
	/// 招待コード検索ボタン.
	/// </summary>
	[SerializeField]
	private exSprite obj_search_invite_code_sprite;
	/// <summary>
	/// レベル別ボタン.
	/// </summary>
	[SerializeField]
	private EX2D_Button obj_search_level_button;
	/// <summary>
	/// 名前検索ボタン.
	/// </summary>
	[SerializeField]
	private EX2D_Button obj_search_name_button;
	/// <summary>
	/// 名前検索テキストフィールド用ボタン.
	/// </summary>
	[SerializeField]
	private EX2D_Button obj_search_name_text_field;
	/// <summary>
	/// 名前検索キャンセルボタン.
	/// </summary>
	[SerializeField]
	private EX2D_Button obj_search_name_close_button;
	/// <summary>
	/// 名前検索実行ボタン.
	/// </summary>
	[SerializeField]
	private EX2D_Button obj_search_name_exec_button;
	/// <summary>
	/// 招待コード検索ボタン.
	/// </summary>
	[SerializeField]
	private EX2D_Button obj_search_invite_code_button;
	/// <summary>
	/// 招待コード検索テキストフィールド用ボタン.
	/// </summary>
	[SerializeField]
	private EX2D_Button obj_search_invite_code_text_field;
	/// <summary>
	/// 招待コード検索キャンセルボタン.
	/// </summary>
	[SerializeField]
	private EX2D_Button obj_search_invite_code_close_button;
	/// <summary>
	/// 招待コード検索実行ボタン.
	/// </summary>
	[SerializeField]
	private EX2D_Button obj_search_invite_code_exec_button;
	/// <summary>
	/// 左矢印ボタン.
	/// </summary>
	[SerializeField]
	private EX2D_Button obj_arrow_l_button;
	/// <summary>
	/// 右矢印ボタン.
	/// </summary>
	[SerializeField]
	private EX2D_Button obj_arrow_r_button;
	/// <summary>
	/// 戻るボタン.
	/// </summary>
	[SerializeField]
	private GameObject obj_back_button;

	/// <summary>
	/// 指示用フィンガー.
	/// </summary>
	private GameObject finger;
	/// <summary>
	/// キーボード.
	/// </summary>
	private GameObject obj_keyboard;
	/// <summary>
	/// ステート.
	/// </summary>
	private STATE state;
	/// <summary>
	/// 検索タイプ.
	/// </summary>
	private TYPE type;

	/// <summary>
	/// 話しかけイベント開始待機時間.
	/// </summary>
	float talk_event_start_delay;

	// Use this for initialization
	void Start () {
		// 入力ボタンをオフにする.
		obj_text_field.SetActive( false );
		// Both input panels start hidden and appear only when their search button is pressed.
		obj_text_field_invite_code.SetActive( false );

		// その他テキスト類を非表示に设定.
		text_not_found.gameObject.SetActive( false );
		// The not-found text and the page display stay hidden until the first successful search.
		obj_page.SetActive( false );

		// チュートリアル対応.
		if( PlayersStatus.GetInstance().GetTutorialId() == Consts.TUTORIAL_ID.FRIEND &&
			PlayersStatus.GetInstance().GetTutorialIdSub() == 1 ) {
			// 人差し指生成.
			finger = (GameObject)Instantiate( Resources.Load( "Prefabs/Tutorial/Finger" ) );
			// In the tutorial the pointing finger sits on the level search button, the one search
			// the step leads to.
			finger.transform.parent = obj_search_level_button.gameObject.transform;
			finger.transform.localPosition = new Vector3( 0 , 0 , -350 );
			// お相手のIDから探すを触れなくする.
			obj_search_name_button.GetComponent<exSprite>().color = Color.gray;
			obj_search_name_button.GetComponent<exSprite>().Commit();
			// A later SetState(MAIN) sets ButtonEnable on this button back to true, while the gray
			// tint set here stays.
			obj_search_name_button.GetComponent<EX2D_Button>().ButtonEnable = false;
		}
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update () {
		// Only TUTORIAL does work per frame; every other state is driven by callbacks.
		switch( state ) {
		case STATE.TUTORIAL: {
			// ファーダー処理中は動かさない.
			if ( FaderManager.GetInstance().isFading( FaderManager.TYPE.MASTER ) == true ) {
				// While fading, the delay is not counted down, so only time without a fade counts
				// toward it.
				break;
			}
			talk_event_start_delay -= Time.deltaTime;
			// With the 0.75 s set in OnSearchComplete, this waits about 45 frames at 60 fps.
			if ( talk_event_start_delay > 0 ) {
				break;
			}
			// Switching state first means the talk is opened only once, because Update leaves
			// TUTORIAL on this frame.
			SetState( STATE.TUTORIAL_EXEC );
			GameObject talk_object = (GameObject)Instantiate( Resources.Load( "Prefabs/Talk/Talk" ) );
			talk_object.transform.parent = this.transform;
			talk_object.transform.localPosition = new Vector3( 0 , 0 , -410 );
			// The talk is opened with the "friend_search" key and this object.
			TalkManager.GetInstance().Open( "friend_search" , this.gameObject , delegate() {
				// The tutorial sub-step is advanced by one; the finger moves and input unlocks
				// only in this callback, after the progress is saved.
				PlayersStatus.GetInstance().SetTutorialProgress( Consts.TUTORIAL_ID.FRIEND , PlayersStatus.GetInstance().GetTutorialIdSub() + 1 , delegate() {
					// 人差し指を消去させ再生成.
					Destroy( finger );
					finger = (GameObject)Instantiate( Resources.Load( "Prefabs/Tutorial/Finger" ) );
					finger.transform.parent = obj_back_button.transform;
					// The new finger is placed on the back button, pointing up.
					finger.transform.localPosition = new Vector3( 0 , 0 , -280 );
					finger.GetComponent<Finger>().Setup( Finger.TYPE.UP , true );
					// Returning to MAIN here re-enables the buttons that were locked during the
					// talk.
					SetState( STATE.MAIN );
				} , true );
			} , true , null );
			break;
		}
		}
	}

	/// <summary>
	/// ページ構築.
	/// </summary>
	private void BuildPage() {
		// BuildPage is called only from OnSearchComplete after a successful search, so this cached
		// info holds that search's results.
		FriendManager.FriendInfo friend_info = FriendManager.GetInstance().GetFriendInfo();
		// ページ数表示.
		text_not_found.gameObject.SetActive( friend_info.data_list.Count <= 0 );
		// The not-found text and the page display are mutually exclusive and depend only on
		// whether the list is empty.
		obj_page.SetActive( friend_info.data_list.Count > 0 );
		text_page.Text = friend_info.page_now.ToString() + "/" + friend_info.page_max.ToString();
		// 左右矢印表示.
		obj_arrow_l.SetActive( friend_info.page_now > 1 );
		// Same rule as in the message view: left arrow after page 1, right arrow before page_max.
		obj_arrow_r.SetActive( friend_info.page_now < friend_info.page_max );
		// 検索結果削除.
		Destroy( obj_result );
		// The old panel is removed before a new one is created, so at most one result panel
		// exists.
		obj_result = null;
		// 検索結果表示.
		if ( friend_info.data_list.Count > 0 ) {
			obj_result = (GameObject)Instantiate( Resources.Load( "Prefabs/Friend/FriendSearchResult" ) );
			obj_result.transform.parent = this.gameObject.transform;
			obj_result.transform.localPosition = Vector3.zero;
			obj_result.transform.localScale = Vector3.one;
			// The result panel reports through ChildEvent to lock or unlock this screen while it
			// handles an action.
			obj_result.GetComponent<FriendSearchResult>().Open( ChildEvent );
		}
	}

	/// <summary>
	/// 検索結果からのイベント.
	/// </summary>
	/// <param name="flag">操作を受け付けるか.</param>
	private void ChildEvent( bool flag ) {
		// true locks this screen in CHILD_EVENT; false returns it to MAIN.
		SetState( flag ? STATE.CHILD_EVENT : STATE.MAIN );
	}

	/// <summary>
	/// 戻るボタン押下時のコールバック.
	/// </summary>
	private void OnBackButton( EX2D_Button button ) {
		// 退場中ステート.
		SetState( STATE.EXIT );
		// 前画面に戻る.
		FriendManager.GetInstance().ChangeScene( FriendManager.SCENE.MENU );
	}

	/// <summary>
	/// レベルボタン押下時のコールバック.
	/// </summary>
	private void OnPressedSearchByLevel( EX2D_Button button ) {
		type = TYPE.LEVEL;
		// 検索処理開始.
		SetState( STATE.SEARCH );
		// Level searches always start at page 1 and use the player's level type.
		FriendManager.GetInstance().SearchByLevel( 1 , PlayersStatus.GetInstance().GetLevelType() , OnSearchComplete );
	}

	/// <summary>
	/// 名前ボタン押下時のコールバック.
	/// </summary>
	private void OnPressedSearchByName( EX2D_Button button ) {
		// テキストフィールド表示.
		SetState( STATE.TEXT_FIELD );
		// TEXT_FIELD enables only the name panel's field, close and exec buttons, so other buttons
		// cannot act while the panel is open.
		obj_text_field.SetActive( true );
		// スワイプ無効化.
		EX2D_SwipeController.SetEnable(false, base.gameObject);
	}

	/// <summary>
	/// 招待コードボタン押下時のコールバック.
	/// </summary>
	private void OnPressedSearchByInviteCode( EX2D_Button button ) {
		// テキストフィールド表示.
		SetState( STATE.TEXT_FIELD_INVITE_CODE );
		// Swipe stays disabled until the exec or close button of this panel re-enables it.
		obj_text_field_invite_code.SetActive( true );
		// スワイプ無効化.
		EX2D_SwipeController.SetEnable(false, base.gameObject);
	}

	/// <summary>
	/// 名前入力テキスト決定ボタン押下時のコールバック.
	/// </summary>
	private void OnPressedSearchByNameExec( EX2D_Button button ) {
		// 検索文字の長さが0なら何もしない.
		if ( search_name.Length <= 0 ) {
			// SE再生.
			SoundManager.GetInstance().Play( SoundManager.SE.Cancel );
			// The state stays TEXT_FIELD, so the panel stays open for input.
			return;
		}
		// SE再生.
		SoundManager.GetInstance().Play( SoundManager.SE.Decide );

		// type is set before the request so that OnSearchComplete highlights the name button.
		type = TYPE.NAME;
		// 検索処理開始.
		SetState( STATE.SEARCH );
		// The panel is hidden and swipe re-enabled right after the request is made, without
		// waiting for its result.
		FriendManager.GetInstance().SearchByName( 1 , search_name , OnSearchComplete );

		// テキストフィールド非表示.
		obj_text_field.SetActive( false );
		// スワイプ有効化.
		EX2D_SwipeController.SetEnable(true, base.gameObject);
	}

	/// <summary>
	/// 招待コード入力テキスト決定ボタン押下時のコールバック.
	/// </summary>
	private void OnPressedSearchByInviteCodeExec( EX2D_Button button ) {
		// 検索文字の長さが0なら何もしない.
		if ( search_invite_code.Length <= 0 ) {
			// SE再生.
			SoundManager.GetInstance().Play( SoundManager.SE.Cancel );
			return;
		}
		// SE再生.
		SoundManager.GetInstance().Play( SoundManager.SE.Decide );

		type = TYPE.INVITE_CODE;
		// 検索処理開始.
		SetState( STATE.SEARCH );
		// Invite-code searches start at page 1 with the typed code.
		FriendManager.GetInstance().SearchByInviteCode( 1 , search_invite_code , OnSearchComplete );

		// テキストフィールド非表示.
		obj_text_field_invite_code.SetActive( false );
		// スワイプ有効化.
		EX2D_SwipeController.SetEnable(true, base.gameObject);
	}

	/// <summary>
	/// 名前入力テキストキャンセルボタン押下時のコールバック.
	/// </summary>
	private void OnPressedSearchByNameClose( EX2D_Button button ) {
		// Closing without searching returns to MAIN and keeps the typed text for the next time the
		// panel opens.
		SetState( STATE.MAIN );
		// テキストフィールド非表示.
		obj_text_field.SetActive( false );
		// スワイプ有効化.
		EX2D_SwipeController.SetEnable(true, base.gameObject);
	}

	/// <summary>
	/// 招待コード入力テキストキャンセルボタン押下時のコールバック.
	/// </summary>
	private void OnPressedSearchByInviteCodeClose( EX2D_Button button ) {
		SetState( STATE.MAIN );
		// テキストフィールド非表示.
		obj_text_field_invite_code.SetActive( false );
		// スワイプ有効化.
		EX2D_SwipeController.SetEnable(true, base.gameObject);
	}

	/// <summary>
	/// 左矢印ボタン押下時のコールバック.
	/// </summary>
	private void OnPressedArrowL( EX2D_Button button ) {
		// 検索処理開始.
		SetState( STATE.SEARCH );
		// Only LEVEL has its own branch; NAME and INVITE_CODE both fall into the default branch.
		switch( type ) {
		case TYPE.LEVEL: {
			// The page number comes from the cached FriendInfo, e.g. page 3 requests page 2.
			FriendManager.GetInstance().SearchByLevel( FriendManager.GetInstance().GetFriendInfo().page_now - 1 , PlayersStatus.GetInstance().GetLevelType() , OnSearchComplete );
			break;
		}
		default: {
			// This branch calls SearchByName with search_name, also after an invite-code search.
			FriendManager.GetInstance().SearchByName( FriendManager.GetInstance().GetFriendInfo().page_now - 1 , search_name , OnSearchComplete );
			break;
		}
		}
	}

	/// <summary>
	/// 右矢印ボタン押下時のコールバック.
	/// </summary>
	private void OnPressedArrowR( EX2D_Button button ) {
		// 検索処理開始.
		SetState( STATE.SEARCH );
		switch( type ) {
		case TYPE.LEVEL: {
			// e.g. page 1 of 4 requests page 2.
			FriendManager.GetInstance().SearchByLevel( FriendManager.GetInstance().GetFriendInfo().page_now + 1 , PlayersStatus.GetInstance().GetLevelType() , OnSearchComplete );
			break;
		}
		default: {
			FriendManager.GetInstance().SearchByName( FriendManager.GetInstance().GetFriendInfo().page_now + 1 , search_name , OnSearchComplete );
			break;
		}
		}

	}

	private void OnSearchComplete( int result ) {
		// MAIN is set first so the buttons unlock on success and on failure.
		SetState( STATE.MAIN );

		// On failure the old results and button highlights are left as they were.
		if ( result < 0 ) {
			// エラーダイアログ表示.
			// 現在、コールバックには各エラーハンドリングを組み込んでいるため、
			// なんらかのアクションは必要なし.
			return;
		}
		// 検索結果構築.
		BuildPage();

		// 押下ボタン変更.
		obj_search_level_sprite.SetSprite( obj_search_level_sprite.atlas , type == TYPE.LEVEL ? obj_search_level_sprite.atlas.GetIndexByName( "btn_osusume_f" ) : obj_search_level_sprite.atlas.GetIndexByName( "btn_osusume_n" ) , false );
		obj_search_level_sprite.Commit();
		obj_search_name_sprite.SetSprite( obj_search_name_sprite.atlas , type == TYPE.NAME ? obj_search_name_sprite.atlas.GetIndexByName( "btn_namesearch_f" ) : obj_search_name_sprite.atlas.GetIndexByName( "btn_namesearch_n" ) , false );
		obj_search_name_sprite.Commit();
		obj_search_invite_code_sprite.SetSprite( obj_search_invite_code_sprite.atlas , type == TYPE.INVITE_CODE ? obj_search_invite_code_sprite.atlas.GetIndexByName( "btn_idsearch_f" ) : obj_search_invite_code_sprite.atlas.GetIndexByName( "btn_idsearch_n" ) , false );
		obj_search_invite_code_sprite.Commit();

		// チュートリアル中は表示時にイベントへ.
		if( PlayersStatus.GetInstance().GetTutorialId() == Consts.TUTORIAL_ID.FRIEND &&
							PlayersStatus.GetInstance().GetTutorialIdSub() == 1 ) {
			// This replaces the MAIN state set above, so every button stays locked until the
			// tutorial talk finishes.
			talk_event_start_delay = 0.75f;
			SetState( STATE.TUTORIAL );
		}
		// The finger is removed after every successful search; in the tutorial a new one is made
		// in the talk's progress callback.
		Destroy( finger );
		finger = null;
	}

	/// <summary>
	/// ステート設定.
	/// Setter.
	/// </summary>
	private void SetState( STATE _state ) {
		// Every state change goes through here, so the button enable flags always follow the
		// current state.
		state = _state;
		// ステート別で動作を決める.
		switch ( state ) {
		// MAIN enables the three search buttons, the arrows, the back button and the result panel,
		// and disables the controls of both input panels.
		case STATE.MAIN: {
			// それぞれの検索ボタンと前後検索ボタンを使用可能に設定.
			obj_search_level_button.ButtonEnable 			= true;
			obj_search_name_button.ButtonEnable 			= true;
			obj_search_name_text_field.ButtonEnable 		= false;
			obj_search_name_close_button.ButtonEnable 		= false;
			obj_search_name_exec_button.ButtonEnable 		= false;
			obj_search_invite_code_button.ButtonEnable 		= true;
			obj_search_invite_code_text_field.ButtonEnable 	= false;
			obj_search_invite_code_close_button.ButtonEnable= false;
			obj_search_invite_code_exec_button.ButtonEnable = false;
			obj_arrow_l_button.ButtonEnable 				= true;
			obj_arrow_r_button.ButtonEnable 				= true;
			obj_back_button.GetComponent<EX2D_Button>().ButtonEnable 			= true;
			// 検索結果ロック.
			if ( obj_result != null ) {
				obj_result.GetComponent<FriendSearchResult>().SetButtonEnable( true );
			}
			break;
		}
		case STATE.TEXT_FIELD:
		// Both panel states first disable everything, and then the inner switch enables only the
		// open panel's field, close and exec buttons.
		case STATE.TEXT_FIELD_INVITE_CODE: {
			// それぞれの検索ボタンと前後検索ボタンを使用不可能に設定.
			obj_search_level_button.ButtonEnable 			= false;
			obj_search_name_button.ButtonEnable 			= false;
			obj_search_name_text_field.ButtonEnable 		= false;
			obj_search_name_close_button.ButtonEnable 		= false;
			obj_search_name_exec_button.ButtonEnable 		= false;
			obj_search_invite_code_button.ButtonEnable 		= false;
			obj_search_invite_code_text_field.ButtonEnable 	= false;
			obj_search_invite_code_close_button.ButtonEnable= false;
			obj_search_invite_code_exec_button.ButtonEnable = false;
			switch( state ) {
			case STATE.TEXT_FIELD_INVITE_CODE: {
				obj_search_invite_code_text_field.ButtonEnable 	= true;
				obj_search_invite_code_close_button.ButtonEnable= true;
				obj_search_invite_code_exec_button.ButtonEnable = true;
				break;
			}
			case STATE.TEXT_FIELD: {
				obj_search_name_text_field.ButtonEnable 		= true;
				obj_search_name_close_button.ButtonEnable 		= true;
				obj_search_name_exec_button.ButtonEnable 		= true;
				break;
			}
			}
			obj_arrow_l_button.ButtonEnable 				= false;
			obj_arrow_r_button.ButtonEnable 				= false;
			obj_back_button.GetComponent<EX2D_Button>().ButtonEnable 			= false;
			// 検索結果ロック.
			if ( obj_result != null ) {
				obj_result.GetComponent<FriendSearchResult>().SetButtonEnable( false );
			}
			break;
		}
		case STATE.TEXT_FIELD_INPUT:
		case STATE.TEXT_FIELD_INPUT_INVITE_CODE:
		case STATE.SEARCH:
		case STATE.CHILD_EVENT:
		case STATE.TUTORIAL:
		case STATE.TUTORIAL_EXEC:
		// Every busy state locks all buttons and the result panel; which buttons return depends on
		// the next SetState.
		case STATE.EXIT: {
			// それぞれの検索ボタンと前後検索ボタンを使用不可能に設定.
			obj_search_level_button.ButtonEnable 			= false;
			obj_search_name_button.ButtonEnable 			= false;
			obj_search_name_text_field.ButtonEnable 		= false;
			obj_search_name_close_button.ButtonEnable 		= false;
			obj_search_name_exec_button.ButtonEnable 		= false;
			obj_search_invite_code_button.ButtonEnable 		= false;
			obj_search_invite_code_text_field.ButtonEnable 	= false;
			obj_search_invite_code_close_button.ButtonEnable= false;
			obj_search_invite_code_exec_button.ButtonEnable = false;
			obj_arrow_l_button.ButtonEnable 				= false;
			obj_arrow_r_button.ButtonEnable 				= false;
			obj_back_button.GetComponent<EX2D_Button>().ButtonEnable 			= false;
			// 検索結果ロック.
			if ( obj_result != null ) {
				obj_result.GetComponent<FriendSearchResult>().SetButtonEnable( false );
			}
			break;
		}
		}
	}

	/// <summary>
	/// テキストフィールドボタン押下時のコールバック.
	/// </summary>
	private void OnPressedTextField( EX2D_Button button ) {
		// キーボードオブジェクト生成.
		obj_keyboard = (GameObject)Instantiate( Resources.Load( "Prefabs/System/Keyboard" ) );
		switch( state ) {
		case STATE.TEXT_FIELD_INVITE_CODE: {
			obj_keyboard.transform.parent = obj_text_field_invite_code.transform;
			// Moving to the input state disables the panel buttons while the keyboard is open.
			SetState( STATE.TEXT_FIELD_INPUT_INVITE_CODE );
			break;
		}
		case STATE.TEXT_FIELD: {
			obj_keyboard.transform.parent = obj_text_field.transform;
			// キーボード表示中ステートに移行.
			SetState( STATE.TEXT_FIELD_INPUT );
			break;
		}
		}

		obj_keyboard.transform.localPosition = Vector3.zero;
		Keyboard.OpenInfo open_info = new Keyboard.OpenInfo();
		open_info.default_text = search_name;
		// Both name and invite-code input are limited to 10 characters.
		open_info.text_length_max = 10;
		obj_keyboard.GetComponent<Keyboard>().Open( open_info , delegate( Keyboard.RESULT result , string _text ) {
			// The state set when the keyboard opened decides which field receives the text; result
			// is not inspected.
			switch( state ) {
			case STATE.TEXT_FIELD_INPUT: {
				// テキストフィールドへ反映.
				SetState( STATE.TEXT_FIELD );

				search_name = _text;
				text_field.Text = _text;
				break;
			}
			case STATE.TEXT_FIELD_INPUT_INVITE_CODE: {
				// テキストフィールドへ反映.
				SetState( STATE.TEXT_FIELD_INVITE_CODE );

				search_invite_code = _text;
				text_field_invite_code.Text = _text;
				break;
			}
			}
			// キーボードオブジェクトを破棄.
			Destroy( obj_keyboard );
			// Clearing the reference lets the next tap on the field create a new keyboard.
			obj_keyboard = null;
		} );
	}
}
