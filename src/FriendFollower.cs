/*
 * Shows one page of the player's followers as rows that slide into a swipe area, with page arrows
 * and a follower count. BuildPage reads the current page from FriendManager, destroys the previous
 * rows and creates one FriendList row per entry. It then sets the swipe range from the rows' total
 * height. The arrows request the previous or next page and rebuild on success, and the state field
 * blocks new page requests while one is in flight or the tutorial is running. When the friend
 * tutorial is at sub-step 3, Update shows a talk once fading ends and then moves the tutorial on.
 */
using System;
using UnityEngine;


public class FriendFollower : MonoBehaviour {
	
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
	public	float					list_default_y = 180.0f;
	[SerializeField]
	public	float					list_line_height = 5.0f;
	[SerializeField]
	public	float					swipe_max_y_offset = -400.0f;
	[SerializeField]
	private exSpriteFont			text_follower_num;
	[SerializeField]
	private exSpriteFont			text_not_found;
	[SerializeField]
	private GameObject				obj_back_button;
	
	/// <summary>
	/// Slide-in tuning: each row starts at local x dbg_list_default_pos and moves to x 0 over
	/// dbg_list_time seconds, and row i waits dbg_list_delay*i + dbg_list_delay_offset; with the
	/// defaults row 2 starts after 0.075*2 + 0.25 = 0.4 s.
	/// </summary>
	public	float					dbg_list_time = 0.5f;
	public	float					dbg_list_delay = 0.075f;
	public	float					dbg_list_delay_offset = 0.25f;
	public	float					dbg_list_default_pos = 600.0f;
	
	/// <summary>
	/// Rows now on screen, index-aligned with the FriendInfo data list they were built from.
	/// </summary>
	private GameObject[]			obj_list;
	
	
	/// <summary>
	/// MAIN allows page requests, REQ waits for a page reply, TUTORIAL waits for fading to end, and
	/// TUTORIAL_EXEC waits for the talk and the tutorial save.
	/// </summary>
	enum STATE {
		MAIN = 0,
		REQ,
		TUTORIAL,
		TUTORIAL_EXEC,
	}
	
	private STATE					state;

	// Use this for initialization
	void Start() {
		
		// 表示
		BuildPage();
		
		// チュートリアル確認
		if( EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId() == Consts.TUTORIAL_ID.FRIEND ) {
			if( EL_Singleton<PlayersStatus>.GetInstance().GetTutorialIdSub() == 3 ) {
				// The page is built first, so the tutorial talk appears over a list that is
				// already filled.
				state = STATE.TUTORIAL;
			}
		}
	}
	
	// ページを構築
	void BuildPage() {
		
		// すでに作られているページがある場合は消去する
		if ( obj_list != null ) {
			// The old rows are removed before a new array replaces obj_list, so no row from the
			// earlier page stays under swipe_target.
			int i;
			for ( i = 0; i < obj_list.Length; ++i ) {
				Destroy( obj_list[i] );
				obj_list[i] = null;
			}
		}
		
		// ページ情報
		FriendManager.FriendInfo info = EL_Singleton<FriendManager>.GetInstance().GetFriendInfo();
		
		// 表示制御
		Utils.DeactivateChildren( text_not_found.gameObject, (info.data_list.Count <= 0));
		// An empty page hides the paging controls and uses the not-found text instead.
		obj_page.SetActive((info.data_list.Count > 0));
		text_page.Text = info.page_now + "/" + info.page_max;
		// The left arrow is used only past page 1 and the right only before page_max; on page 1 of
		// 1 neither is.
		Utils.DeactivateChildren( obj_arrow_l, (info.page_now > 1) );
		Utils.DeactivateChildren( obj_arrow_r, (info.page_now < info.page_max) );
		
		obj_list = new GameObject[ info.data_list.Count ];
		
		// 表示
		float y = 0.0f;
		for ( int i = 0; i < info.data_list.Count; ++i ) {
			
			obj_list[i] = (GameObject)UnityEngine.Object.Instantiate( Resources.Load("Prefabs/Friend/FriendList") );
			obj_list[i].transform.parent = swipe_target.transform;
			
			// Rows stack downward: row i sits at list_default_y minus the summed heights and gaps
			// of the rows before it, so with row heights of 100 and the default gap 5, row 1 sits
			// at 180 - 105 = 75.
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
			script.SetButtonType( FriendList.BUTTON_TYPE.FOLLOW, ( data.isFollowing ? FriendList.BUTTON_STATE.FOLLOWING : FriendList.BUTTON_STATE.FOLLOW_OFF ) );
		}
		
		// スワイプターゲットの位置を初期化
		Vector3 swipe_pos = swipe_target.transform.localPosition;
		// Scrolls back to the top so a new page never opens at the old page's scroll offset.
		swipe_pos.y = 0.0f;
		swipe_target.transform.localPosition = swipe_pos;
		
		// スワイプ範囲の新規設定
		EX2D_SwipeController.SetSwipeInfo( new EX2D_SwipeController.SwipeInfo() {
			target = swipe_target,
			pos_max = new Vector2( 0.0f, Math.Max( 0.0f, y + swipe_max_y_offset ) ),
		} );
		
		// フォローワー数表示
		FriendTotalNumData tnd = EL_Singleton<GameManager>.GetInstance().GetFriendTotalNumData();
		text_follower_num.text = string.Format( "{0}/{1}", tnd.followerNum, tnd.followerMaxNum );
		text_follower_num.Commit();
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
			EL_Singleton<TalkManager>.GetInstance().Open( "friend_follower", this.gameObject, delegate() {
				// The tutorial moves to another tutorial id at sub-step 0, and page requests are
				// only allowed again after that save reports back.
				EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress( Consts.TUTORIAL_ID.CARD_EVOL_OPEN, 0, delegate() {
					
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
		
		// FriendMenuへ
		EL_Singleton<FriendManager>.GetInstance().ChangeScene( FriendManager.SCENE.MENU );
	}
	
	
	private void OnPressedArrowL() {
		
		if ( state != STATE.MAIN ) {
			return;
		}
		// REQ is set before the request so repeated taps send only one; the callback always
		// returns to MAIN, and on failure the old page stays as it was.
		state = STATE.REQ;
		
		// 前ページ
		EL_Singleton<FriendManager>.GetInstance().SearchFollower(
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
		// Same guard as the left arrow; the page number is the current one plus one.
		state = STATE.REQ;
		
		// 次ページ
		EL_Singleton<FriendManager>.GetInstance().SearchFollower(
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
