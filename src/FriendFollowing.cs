/*
 * Shows one page of the users the player follows, each row with a cheer button, plus a button that
 * cheers the whole page at once. BuildPage reads the current page from FriendManager, destroys the
 * old rows, creates one FriendList row per entry and sets the swipe range from their total height.
 * The arrows load the previous or next page and rebuild on success, with state blocking
 * overlapping requests. Collective cheer asks for confirmation, sends one greeting request for
 * every eligible user on the page, and marks all rows as cheered without waiting for the reply. At
 * friend tutorial sub-step 2, Update shows a talk, saves the next sub-step and points a finger at
 * the back button.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FriendFollowing : MonoBehaviour {

	[SerializeField]
	private GameObject				obj_page;
	[SerializeField]		
	private SysFontText				text_page;
	[SerializeField]	
	private GameObject				obj_arrow_l;
	[SerializeField]
	private GameObject				obj_arrow_r;
	[SerializeField]
	private GameObject				swipe_target;
	[SerializeField]
	public	float					list_default_y = 120.0f;
	[SerializeField]
	public	float					list_line_height = 5.0f;
	[SerializeField]
	public	float					swipe_max_y_offset = -400.0f;
	[SerializeField]
	private exSpriteFont			text_following_num;
	[SerializeField]
	private GameObject				obj_collective_cheer;
	[SerializeField]
	private exSpriteFont			text_not_found;
	[SerializeField]
	private GameObject				obj_back_button;
	
	public float dbg_list_time = 0.5f;
	public float dbg_list_delay = 0.075f;
	public float dbg_list_delay_offset = 0.25f;
	public float dbg_list_default_pos = 600.0f;
	
	/// <summary>
	/// Rows now on screen, index-aligned with the FriendInfo data list;
	/// OnCollectiveCheerConfComplete relies on this to pair each row with its entry.
	/// </summary>
	private GameObject[] obj_list;
	
	
	private enum STATE {
		MAIN = 0,
		REQ,
		TUTORIAL,
		TUTORIAL_EXEC,
	}
	
	private STATE state;
	
	
	
	// Use this for initialization
	void Start () {
		
		// 表示
		BuildPage();
		
		// チュートリアル確認
		if( EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId() == Consts.TUTORIAL_ID.FRIEND ) {
			if( EL_Singleton<PlayersStatus>.GetInstance().GetTutorialIdSub() == 2 ) {
				// The page is built first, so the talk appears over a filled list.
				state = STATE.TUTORIAL;
			}
		}
	}
	
	// ページを構築
	void BuildPage() {
		
		// すでに作られているページがある場合は消去する
		if ( obj_list != null ) {
			// Old rows are removed first so none from the earlier page stays under swipe_target.
			int i;
			for ( i = 0; i < obj_list.Length; ++i ) {
				Destroy( obj_list[i] );
				obj_list[i] = null;
			}
		}
		
		// ページ情報
		FriendManager.FriendInfo info = EL_Singleton<FriendManager>.GetInstance().GetFriendInfo();
		
		// 表示制御
		text_not_found.gameObject.SetActive((info.data_list.Count <= 0));
		// Collective cheer and paging are shown only when the page has entries; otherwise only the
		// not-found text is shown.
		obj_collective_cheer.SetActive((info.data_list.Count > 0));
		obj_page.SetActive((info.data_list.Count > 0));
		text_page.Text = info.page_now + "/" + info.page_max;
		obj_arrow_l.SetActive((info.page_now > 1));
		// On page 1 of 1 neither arrow is shown.
		obj_arrow_r.SetActive((info.page_now < info.page_max));
		
		// 表示
		float y = 0.0f;
		obj_list = new GameObject[ info.data_list.Count ];
		for ( int i = 0; i < info.data_list.Count; ++i ) {
			
			obj_list[i] = (GameObject)UnityEngine.Object.Instantiate( Resources.Load("Prefabs/Friend/FriendList") );
			obj_list[i].transform.parent = swipe_target.transform;
			
			// Rows stack downward: row i sits at list_default_y minus the summed heights and gaps
			// of earlier rows; with heights of 100 and gap 5, row 1 is at 120 - 105 = 15.
			obj_list[i].transform.localPosition = new Vector3( dbg_list_default_pos, list_default_y - y, -1.0f );
			iTween.MoveTo( obj_list[i], iTween.Hash(
			"x", 0,
			"islocal", true,
			"time", dbg_list_time,
			"delay", ((dbg_list_delay * i)+dbg_list_delay_offset),
			"easetype", iTween.EaseType.easeOutQuart
			));
			
			// リストの高さを加算
			FriendList script = obj_list[i].GetComponent<FriendList>();
			y += script.GetHeight();
			y += list_line_height;
			
			// 情報複製
			FriendData data = (FriendData)(info.data_list[i]);
			
			//相互フォローの判定
			bool isMutual = data.isFollowing && data.isFollower;
			
			// 表示設定
			script.Setup( data, info.texture_array[i], isMutual, false, false );
			
			// 一括応援機能
			script.SetButtonType( FriendList.BUTTON_TYPE.CHEER, ( data.greetingFlag ? FriendList.BUTTON_STATE.GREETINGING : FriendList.BUTTON_STATE.GREETABLE ) );
		}
		
		// スワイプターゲットの位置を初期化
		Vector3 swipe_pos = swipe_target.transform.localPosition;
		// Scrolls back to the top for each new page.
		swipe_pos.y = 0.0f;
		swipe_target.transform.localPosition = swipe_pos;
		
		// スワイプ範囲の新規設定
		EX2D_SwipeController.SetSwipeInfo( new EX2D_SwipeController.SwipeInfo() {
			target = swipe_target,
			pos_max = new Vector2( 0.0f, Math.Max( 0.0f, y + swipe_max_y_offset ) ),
		} );
		
		// フォロー数表示
		FriendTotalNumData tnd = EL_Singleton<GameManager>.GetInstance().GetFriendTotalNumData();
		text_following_num.text = string.Format( "{0}/{1}", tnd.followNum, tnd.followMaxNum );
		text_following_num.Commit();
	}
	
	// Update is called once per frame
	void Update() {
		
		// チュートリアル進行
		if( state == STATE.TUTORIAL ) {
			
			// 画面遷移中なら待機
			if( EL_Singleton<FaderManager>.GetInstance().isFading( FaderManager.TYPE.MASTER ) ) {
				return;
			}
			
			// 進行中
			state = STATE.TUTORIAL_EXEC;
			
			// 会話ダイアログ準備
			GameObject talk_dialog = (GameObject)UnityEngine.Object.Instantiate( Resources.Load( "Prefabs/Talk/Talk" ) );
			talk_dialog.transform.parent = this.transform;
			talk_dialog.transform.localPosition = new Vector3( 0.0f, 0.0f, -410.0f );
			
			// 会話を表示
			EL_Singleton<TalkManager>.GetInstance().Open( "friend_following", this.gameObject, delegate() {
				// The friend tutorial's sub-step goes up by one, and only after that save reports
				// back does the finger appear and page requests resume.
				EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress( Consts.TUTORIAL_ID.FRIEND, EL_Singleton<PlayersStatus>.GetInstance().GetTutorialIdSub()+1, delegate() {
					
					// 指
					GameObject obj_finger = (GameObject)UnityEngine.Object.Instantiate( Resources.Load("Prefabs/Tutorial/Finger") );
					obj_finger.transform.parent = obj_back_button.transform;
					obj_finger.transform.localPosition = new Vector3( 0.0f, 0.0f, -280.0f );
					// The finger is parented to the back button, pointing the player to the next
					// tutorial step.
					obj_finger.GetComponent<Finger>().Setup( Finger.TYPE.UP, true );
					
					// メイン動作を再開
					state = STATE.MAIN;
				} );
				
			}, true, null);
		}
	}
	
	
	private void OnBackButton(EX2D_Button button) {
		// プロフィール表示中は操作を無視
		if( ProfileManager.isEnable() ) {
			return;
		}
		
		EL_Singleton<FriendManager>.GetInstance().ChangeScene( FriendManager.SCENE.MENU );
	}
	
	
	private void OnPressedCollectiveCheer(EX2D_Button button) {
		// プロフィール表示中は操作を無視
		if( ProfileManager.isEnable() ) {
			return;
		}
		
		// 確認ダイアログ
		UnityEngine.Object.Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogManager.DIALOG_TYPE.OK_CANCEL, null, GameString.GetString("FRIEND_ALL_CHEER_CONF") );
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		// The confirmation dialog destroys itself and then calls OnCollectiveCheerConfComplete
		// with the chosen result.
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( OnCollectiveCheerConfComplete );
	}
	
	// 一括応援の実施
	private void OnCollectiveCheerConfComplete(int _result) {
		
		// はい以外なら拒否。
		if( _result != 1 ) {
			return;
		}
		
		// 応援していない人を集める
		FriendManager.FriendInfo info = EL_Singleton<FriendManager>.GetInstance().GetFriendInfo();
		List<int> not_cheering_list = new List<int>();
		// Only the current page is scanned: already-greeted and banned users are skipped, so a
		// page of 5 with 2 greeted and 1 banned sends 2 ids.
		for( int i=0; i<info.data_list.Count; i++ ) {
			
			// 応援済み
			FriendData data = (FriendData)(info.data_list[i]);
			if( data.greetingFlag ) {
				continue;
			}
			
			// BAN済みは除外
			if( data.isBAN() ) {
				continue;
			}
			
			// 応援対象
			not_cheering_list.Add( data.userId );
		}
		
		// 通信開始
		NetworkRequestManager.GetInstance().requestSendGreeting( not_cheering_list.ToArray(), true, OnSendGreetingComplete );
		Debug.Log("requestSendGreeting");
		
		// 全員の表示を応援に
		for( int i=0; i<obj_list.Length; i++ ) {
			obj_list[i].GetComponent<FriendList>().SetButtonState( FriendList.BUTTON_STATE.DISABLE );	// 応援ボタンをロック
			FriendData data = (FriendData)(info.data_list[i]);
			data.greetingFlag = true;
		}
		
		// 表示を開始
		Start();
	}
	
	// 一括応援の実行
	void OnSendGreetingComplete(int _result, int _pointTotal) {
		
		Debug.Log("OnSendGreetingComplete"+_result);
		
		// 制御開始
		state = STATE.MAIN;
		
		// 失敗
		if ( _result < 0 || _pointTotal <= 0 ) {
			UnityEngine.Object.Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogManager.DIALOG_TYPE.OK, null, GameString.GetString("FRIEND_CHEER_ERROR") );
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		}
		// 成功
		else {
			UnityEngine.Object.Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogManager.DIALOG_TYPE.OK, null, string.Format( GameString.GetString("FRIEND_ALL_CHEER_SUCCESS"), _pointTotal )  );
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			
			EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.GreetingAll, -1 );
		}
	}
	
	
	private void OnPressedArrowL() {
		
		if ( state != STATE.MAIN ) {
			return;
		}
		// REQ is set before the request so repeated taps send only one; the callback returns to
		// MAIN and keeps the old page on failure.
		state = STATE.REQ;
		
		// 前ページ
		EL_Singleton<FriendManager>.GetInstance().SearchFollowing(
			EL_Singleton<FriendManager>.GetInstance().GetFriendInfo().page_now-1,
			delegate(int result) {
				state = STATE.MAIN;
				
				// 失敗
				if ( result < 0 ) {
					
					// リトライダイアログを表示
					EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( 1, result, null);
				}
				// 成功
				else {
					BuildPage();
				}
			});
	}
	
	
	private void OnPressedArrowR() {
		
		if ( state != STATE.MAIN ) {
			return;
		}
		// Same guard as the left arrow, asking for the current page plus one.
		state = STATE.REQ;
		
		// 次ページ
		EL_Singleton<FriendManager>.GetInstance().SearchFollowing(
			EL_Singleton<FriendManager>.GetInstance().GetFriendInfo().page_now+1,
			delegate(int result) {
				state = STATE.MAIN;
				
				// 失敗
				if ( result < 0 ) {
					
					// リトライダイアログを表示
					EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( 1, result, null);
				}
				// 成功
				else {
					BuildPage();
				}
			});
	}
}
