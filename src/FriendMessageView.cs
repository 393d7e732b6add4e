/*
 * Shows one page of the messages exchanged with the friend that FriendManager holds as its detail
 * target, and lets the player type and send a new message to that friend. BuildPage reads the
 * cached page from FriendManager, spawns one list item per message under swipe_target and resets
 * text_state to INIT. Update then waits one frame before restacking the items by their measured
 * heights and setting the swipe limit. Every button callback goes through the shared state field
 * via ChangeState, which disables all five buttons in any state other than NONE, so typing,
 * sending and paging cannot overlap. A send runs as a chain: confirm dialog, network request,
 * result dialog, then a re-fetch of page 1 and a rebuild.
 */
using UnityEngine;
using System;

/// <summary>
/// メッセージ詳細画面.
/// </summary>
public class FriendMessageView : MonoBehaviour {

	/// <summary>
	/// 状態.
	/// </summary>
	private enum STATE {
		/// <summary>
		/// NONE is the only state in which ChangeState enables the buttons and in which the send
		/// and arrow handlers act.
		/// </summary>
		NONE,	// 状態なし.
		INPUT,	// キーボード入力.
		SEND,	// 送信ボタン押下.
		REQ,	// ページ移動
	};

	/// <summary>
	/// テキスト状態.
	/// </summary>
	private enum TEXT_STATE {
		/// <summary>
		/// Update moves through these values with ++, so their declaration order matters; WAIT is
		/// the state in which layout happens.
		/// </summary>
		INIT,	// 初期化.
		WAIT,	// 待機.
		VIEW,	// 表示完了.
	}

	/// <summary>
	/// The keyboard's last text; it becomes the body passed to requestSendMessage and is cleared
	/// only when the re-fetch in OnMessageEndComplete succeeds.
	/// </summary>
	private string text_message = string.Empty;
	private STATE state;
	private TEXT_STATE text_state;
	/// <summary>
	/// Result code of the last send request; a negative value selects the error dialog instead of
	/// the success dialog.
	/// </summary>
	private int message_result;

	/// <summary>
	/// テキストフィールド.
	/// </summary>
	[SerializeField]
	private SysFontText text_field;

	/// <summary>
	/// 文字入力用キーボードオブジェクト.
	/// </summary>
	private GameObject obj_keyboard;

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
	/// 矢印(左)オブジェクト.
	/// </summary>
	[SerializeField]
	private GameObject obj_arrow_l;

	/// <summary>
	/// 矢印(右)オブジェクト.
	/// </summary>
	[SerializeField]
	private GameObject obj_arrow_r;

	/// <summary>
	/// メッセージリスト格納オブジェクト.
	/// </summary>
	[SerializeField]
	private GameObject swipe_target;

	/// <summary>
	/// 戻るボタン.
	/// </summary>
	[SerializeField]
	private EX2D_Button button_back;

	/// <summary>
	/// テキストフィールドボタン.
	/// </summary>
	[SerializeField]
	private EX2D_Button button_text_field;

	/// <summary>
	/// テキストフィールド送信ボタン.
	/// </summary>
	[SerializeField]
	private EX2D_Button button_text_field_send;

	/// <summary>
	/// 左矢印ボタン.
	/// </summary>
	[SerializeField]
	private EX2D_Button button_arrow_l;

	/// <summary>
	/// 右矢印ボタン.
	/// </summary>
	[SerializeField]
	private EX2D_Button button_arrow_r;

	/// <summary>
	/// フレンドデータキャッシュ.
	/// </summary>
	private FriendData friend_data;

	/// <summary>
	/// メッセージリストオブジェクト.
	/// </summary>
	private GameObject[] obj_list;

	/// <summary>
	/// メッセージリスト初期Y座標.
	/// </summary>
	public float	list_default_y	= 120;
	/// <summary>
	/// メッセージリスト間行数.
	/// </summary>
	public float	list_line_height	= 5;
	/// <summary>
	/// スワイプ最大Y座標.
	/// </summary>
	public float swipe_max_y_offset = -400f;

	// Use this for initialization
	void Start () {
		BuildPage();
	}

	/// <summary>
	/// ページ構築.
	/// </summary>
	private void BuildPage() {
		// ページ上のオブジェクトを削除.
		for( int i = 0 ; obj_list != null && i < obj_list.Length ; i ++ ) {
			Destroy( obj_list[i] );
			// The slot is nulled because the array is reused until a new one is allocated below.
			obj_list[i] = null;
		}
		// Both values are read from FriendManager's cache, so the page must already have been
		// fetched before BuildPage runs.
		FriendManager.MessageInfo message_info = FriendManager.GetInstance().GetMessageInfo();
		FriendData friend_data = FriendManager.GetInstance().GetDetailFriendData();
		int friend_num = friend_data.noReadNum;
		// The unread count is read and then zeroed on the cached data, so unread markers appear
		// only on the first build after the count was set.
		friend_data.noReadNum = 0;
		// ページ数表示.
		obj_page.SetActive( message_info.data_list.Count > 0 );
		// For example "2/5"; the label is written even when the page object is hidden for an empty
		// list.
		text_page.Text = message_info.page_now.ToString() + "/" + message_info.page_max.ToString();
		// 左右矢印表示.
		obj_arrow_l.SetActive( message_info.page_now > 1 );
		// The left arrow shows only after page 1 and the right one only before page_max; with 1/1
		// both are hidden.
		obj_arrow_r.SetActive( message_info.page_now < message_info.page_max );
		// メッセージリスト表示.
		obj_list = new GameObject[message_info.data_list.Count];
		// now_height is never increased in this loop, so every item starts at list_default_y;
		// Update stacks them once their heights are known.
		float now_height = 0;
		for ( int i = 0 ; i < message_info.data_list.Count ; i ++ ) {
			FriendMessageData data = (FriendMessageData)message_info.data_list[i];
			// A message whose sender id matches the logged-in user uses the own-message prefab;
			// every other message uses the received-message prefab.
			bool send = data.fromUserId == AbstractNetworkAction.userId;
			obj_list[i] = (GameObject)Instantiate( Resources.Load( send ? "Prefabs/Friend/FriendMyMessageList" : "Prefabs/Friend/FriendMessageList" ) );
			obj_list[i].transform.parent = swipe_target.transform;
			obj_list[i].transform.localPosition = new Vector3( 0 , list_default_y - now_height , -1 );
			// texture_array is indexed in step with data_list, so it needs at least as many
			// entries. The unread flag is set only for received messages while friend_num is still
			// positive.
			obj_list[i].GetComponent<FriendMessageList>().Setup( data , message_info.texture_array[i] , !send , !send && friend_num > 0 );
			// friend_num drops for sent items too: with noReadNum 2 and a list of received, sent,
			// received, only the first item is flagged, because friend_num is 0 when the third is
			// reached.
			friend_num -= 1;
		}
		// 初期化を次ステートに.
		text_state = TEXT_STATE.INIT;
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update () {
		switch( text_state ) {
		case TEXT_STATE.INIT: {
			// Spending one frame in INIT makes the layout run on the frame after BuildPage rather
			// than in the frame of the Instantiate calls.
			text_state ++ ;
			break;
		}
		case TEXT_STATE.WAIT: {
			float now_height = 0;
			// With list_default_y 120, list_line_height 5 and item heights 40 and 60, the items
			// land at y 120 and 75, and now_height ends at 110.
			for ( int i = 0 ; i < obj_list.Length ; i ++ ) {
				// 座標修正.
				obj_list[i].transform.localPosition = new Vector3( 0 , list_default_y - now_height , -1 );
				// 高さ取得済みか.
				FriendMessageList component = obj_list[i].GetComponent<FriendMessageList>();
				// UpdateHeight is called before GetHeight so the height read here is the refreshed
				// one.
				component.UpdateHeight();
				now_height += component.GetHeight();
				// 行数を足す.
				now_height += list_line_height;
			}
			// スワイプ座標を初期化.
			Vector3 pos = swipe_target.transform.localPosition;
			// Scrolling is reset to the top every time a page is laid out.
			pos.y = 0;
			swipe_target.transform.localPosition = pos;
			// スワイプを有効に設定.
			EX2D_SwipeController.SetSwipeInfo( new EX2D_SwipeController.SwipeInfo() {
				target = swipe_target ,
				pos_max = new Vector2( 0 , Math.Max( 0 , now_height + swipe_max_y_offset ) )
			});
			// 表示完了を次ステートに.
			text_state ++ ;
			// From here on VIEW does nothing until BuildPage sets INIT again.
			break;
		}
		case TEXT_STATE.VIEW: {
			break;
		}
		}
	}

	/// <summary>
	/// 戻るボタン押下時のコールバック.
	/// </summary>
	private void OnBackButton( EX2D_Button button ) {
		// ヘッダーが押されている場合は即帰る.
		if( ProfileManager.isEnable() ) {
			// The back press is ignored while ProfileManager reports itself enabled.
			return;
		}
		// メッセージ一覧ページへ戻る.
		FriendManager.GetInstance().ChangeScene( FriendManager.SCENE.MESSAGE );
	}

	/// <summary>
	/// メッセージ確認.
	/// </summary>
	private void OnPressedSendMessage() {
		// 通常以外は反応しない.
		if( state != STATE.NONE ) {
			// While typing, confirming, sending or paging, a second send press is dropped.
			return;
		}
		// メッセージ確認時に値が0の場合はなにもしない.
		if ( text_message.Length <= 0 ) {
			// SE再生.
			SoundManager.GetInstance().Play( SoundManager.SE.Cancel );
			return;
		}
		// SE再生.
		SoundManager.GetInstance().Play( SoundManager.SE.Decide );

		// Locking the buttons before the dialog opens keeps them off until
		// OnMessageConfirmComplete or the re-fetch sets NONE again.
		ChangeState( STATE.SEND );
		Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
		DialogManager.GetInstance().SetDialogInfo( 2 , null , GameString.GetString( "FRIEND_MESSAGE_CONF" ) );
		DialogManager.GetInstance().SetAutoDestroy( true );
		DialogManager.GetInstance().SetOnCloseCompleteDelegate( (Action<int>)OnMessageConfirmComplete );
	}
	/// <summary>
	/// メッセージ確認完了時コールバック.
	/// </summary>
	private void OnMessageConfirmComplete( int result ) {
		// Only a close result of 1 sends; during a send the state stays SEND through the request
		// and the result dialog, until the re-fetch callback.
		if ( result == 1 ) {
			// The message goes to one recipient: the current detail friend.
			int[] user_id_list = new int[1]{ FriendManager.GetInstance().GetDetailFriendData().userId };
			NetworkRequestManager.GetInstance().requestSendMessage( user_id_list , text_message , (NetworkRequestManager.SendMessageDelegate)OnSendMessageComplete );
			Debug.Log("requestSendMessage");
		}
		else {
			ChangeState( STATE.NONE );
		}
	}
	/// <summary>
	/// メッセージ送信完了時コールバック.
	/// </summary>
	private void OnSendMessageComplete( int _result ) {
		Debug.Log("OnSendMessageComplete:" + _result.ToString());
		// 戻り値を保持.
		message_result = _result;
		// Both branches close into OnMessageEndComplete, so the list is re-fetched after a failed
		// send as well.
		if ( message_result < 0 ) {
			Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
			DialogManager.GetInstance().SetDialogInfo( 1 , null , GameString.GetString( "FRIEND_MESSAGE_ERROR" ) );
			DialogManager.GetInstance().SetAutoDestroy( true );
			DialogManager.GetInstance().SetOnCloseCompleteDelegate( (Action<int>)OnMessageEndComplete );
		}
		else {
			Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
			DialogManager.GetInstance().SetDialogInfo( 1 , null , GameString.GetString( "FRIEND_MESSAGE_SUCCESS" ) );
			DialogManager.GetInstance().SetAutoDestroy( true );
			DialogManager.GetInstance().SetOnCloseCompleteDelegate( (Action<int>)OnMessageEndComplete );
			// SE再生.
			SoundManager.GetInstance().Play( SoundManager.SE.SendMessage );
		}
	}
	/// <summary>
	/// メッセージ送信完了及びエラーダイアログ閉じ時コールバック.
	/// </summary>
	private void OnMessageEndComplete( int result ) {
		// メッセージリストを再取得.
		FriendManager.GetInstance().RequestListMessage( 1 , delegate( int _result ) {
			// The state returns to NONE before the result is checked, so the buttons unlock on
			// success and on failure.
			ChangeState( STATE.NONE );
			// 取得に失敗した場合はエラーダイアログ.
			if ( _result < 0 ) {
				// Closing this error dialog always moves the game to the FATAL scene.
				DialogManager.GetInstance().InvokeNetworkErrorDialog( 1 , _result , delegate(int __result) {
					// ネットワークエラーの場合はアプリケーションを終了させる.
					GameManager.GetInstance().ChangeScene( GameManager.SceneState.FATAL );
					return;
				} );
			}
			// 取得に成功した場合はページを更新.
			else {
				// message_result is not consulted here, so the draft is cleared whenever the
				// re-fetch succeeds, even after a failed send.
				text_message = string.Empty;
				text_field.Text = string.Empty;
				BuildPage();
			}
		} );
	}

	private void OnPressedArrowL() {
		// 処理中は動作しない.
		if( state != STATE.NONE ) {
			return;
		}
		// ページ更新.
		ChangeState( STATE.REQ );
		// The state stays REQ until the callback; on failure the current page is left as it was
		// built and no rebuild happens.
		FriendManager.GetInstance().RequestListMessage( FriendManager.GetInstance().GetMessageInfo().page_now - 1 , delegate( int result ) {
			ChangeState( STATE.NONE );
			if ( result < 0 ) {
				// Unlike the re-fetch after sending, a paging error only shows a dialog with no
				// close callback.
				DialogManager.GetInstance().InvokeNetworkErrorDialog( 1 , result , null );
			}
			else {
				BuildPage();
			}
		} );
	}

	private void OnPressedArrowR() {
		// 処理中は動作しない.
		if( state != STATE.NONE ) {
			return;
		}
		// ページ更新.
		ChangeState( STATE.REQ );
		// Requests the next page, e.g. page 2 from page 1, with the same locking and error
		// handling as the left arrow.
		FriendManager.GetInstance().RequestListMessage( FriendManager.GetInstance().GetMessageInfo().page_now + 1 , delegate( int result ) {
			ChangeState( STATE.NONE );
			if ( result < 0 ) {
				DialogManager.GetInstance().InvokeNetworkErrorDialog( 1 , result , null );
			}
			else {
				BuildPage();
			}
		} );
	}

	/// <summary>
	/// テキストフィールドボタン押下時のコールバック.
	/// </summary>
	private void OnPressedTextField( EX2D_Button button ) {
		// 重複タップしてたらじゃねーよ.
		if ( obj_keyboard != null ) {
			// A non-null keyboard means one is already open, so a repeated tap is ignored.
			return;
		}

		ChangeState( STATE.INPUT );
		obj_keyboard = (GameObject)Instantiate( Resources.Load( "Prefabs/System/Keyboard" ) );
		obj_keyboard.transform.parent = this.transform;
		obj_keyboard.transform.localPosition = Vector3.zero;
		Keyboard.OpenInfo open_info = new Keyboard.OpenInfo();
		// The keyboard opens on the current draft, so earlier text can be edited further.
		open_info.default_text = text_message;
		open_info.text_length_max = Consts.FRIEND_MESSAGE_LENGTH_MAX;
		open_info.multiline = true;
		obj_keyboard.GetComponent<Keyboard>().Open( open_info , delegate( Keyboard.RESULT result , string _text ) {
			// The callback does not inspect result, so whatever text the keyboard returns replaces
			// the draft and the field text.
			ChangeState( STATE.NONE );
			text_message = _text;
			text_field.Text = _text;
			// 文字入力用キーボードオブジェクトを破棄.
			Destroy( obj_keyboard );
			// Clearing the reference lets the next tap open a new keyboard.
			obj_keyboard = null;
		} );
	}

	/// <summary>
	/// ステート変更.
	/// </summary>
	private void ChangeState( STATE _state ) {
		// All five buttons are enabled only in NONE; every other state turns them all off.
		state = _state;
		// 各状態での処理.
		switch( state ) {
		case STATE.NONE: {
			button_back.ButtonEnable = true;
			button_text_field.ButtonEnable = true;
			button_text_field_send.ButtonEnable = true;
			button_arrow_l.ButtonEnable = true;
			button_arrow_r.ButtonEnable = true;
			break;
		}
		default: {
			button_back.ButtonEnable = false;
			button_text_field.ButtonEnable = false;
			button_text_field_send.ButtonEnable = false;
			button_arrow_l.ButtonEnable = false;
			button_arrow_r.ButtonEnable = false;
			break;
		}
		}
	}
}
