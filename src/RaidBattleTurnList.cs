/*
 * Shows the turn banner in a raid battle. Initialize builds one card item per valid room member in
 * a row. show highlights the member whose turn it is and slides the turn label in, and that
 * tween's completion starts a three-second wait ending in hideTurnList. Hiding differs by turn
 * owner: the local player's turn clears the cover and pulses the genre glow, while another
 * player's turn drops the cover and opens a waiting dialog. close undoes show's highlight and
 * hides everything.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ターン開始時に表示される、プレイヤー名が出るダイアログ
/// </summary>
public class RaidBattleTurnList : MonoBehaviour
{
	/// <summary>
	/// Resting depth of items that are not highlighted; the highlighted one moves to -50, in front
	/// of them.
	/// </summary>
	private const float SELECTOR_BASE_Z = -40;
	/// <summary>コンテナ</summary>
	[SerializeField]
	private GameObject m_main;
	/// <summary>自分を判別するためのアイコン</summary>
	[SerializeField]
	private exSprite m_myPlayerIcon;
	/// <summary>ターンリストの親</summary>
	[SerializeField]
	private GameObject m_turnListDialog;
	/// <summary>「○○のターン」</summary>
	[SerializeField]
	private SysFontText m_turnText;
	/// <summary>自分のターン</summary>
	[SerializeField]
	private GameObject m_myTurnTextImage;
	/// <summary>ターン数</summary>
	[SerializeField]
	private GameObject m_turnLabel;
	/// <summary>カバー</summary>
	[SerializeField]
	private GameObject m_cover;
	/// <summary>「○○が奥義ゲージ決定中です」</summary>
	[SerializeField]
	private GameObject m_waitDialog;
	/// <summary>○○が奥義ゲージ決定中です文言</summary>
	[SerializeField]
	private SysFontText m_waitText;
	/// <summary>ジャンル白</summary>
	[SerializeField]
	private GameObject m_genreGlow;
	/// <summary>ターン一覧</summary>
	private List<RaidBattleTurnListItem> m_turnListItems = new List<RaidBattleTurnListItem>();
	/// <summary>自分のターン</summary>
	private bool m_isMyTurn = false;
	/// <summary>直前まで選ばれていた要素</summary>
	private GameObject m_prevSelector;

	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize()
	{
		m_main.SetActive(false);
		m_turnListDialog.transform.localPosition = new Vector3(0, 208, -300);
		List<RaidRoomInfoData.RoomMemberData> memberList = EL_Singleton<RaidManager>.GetInstance().GetMemberDataList() ;
		int cnt = 0 ;
		for (int i=0,max=memberList.Count; i<max; i++) {
			// Members with ID 0 or no card data get no item and use up no position or number.
			if(memberList[i].memberID==0 || memberList[i].cardData==null)
				continue;

			//リストアイテム生成
			GameObject obj = (GameObject)Instantiate( Resources.Load("Prefabs/Battle/RaidBattle/RaidBattleTurnListItem") );
			obj.transform.parent = m_turnListDialog.transform;
			obj.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
			obj.transform.localRotation = Quaternion.identity;
			// Items sit 87.5 apart from x -175, so counts 0 to 4 land at -175, -87.5, 0, 87.5 and
			// 175.
			float x = -175+87.5f*(cnt);
			obj.transform.localPosition = new Vector3(x, -8, SELECTOR_BASE_Z);
			RaidBattleTurnListItem item = obj.GetComponent<RaidBattleTurnListItem>();
			item.SetData(memberList[i], cnt );
			m_turnListItems.Add(item);
			cnt++ ;
			
			//if this element is our character, change my player icon
			if(memberList[i].isMe){
				exAtlas a = m_myPlayerIcon.atlas;
				// cnt was already incremented, so the name is 1-based and matches the item's icon:
				// the third listed member gets number 2, SetData uses ICON[2], "3", and this asks
				// for gd_icon_3.
				m_myPlayerIcon.SetSprite( a, a.GetIndexByName("gd_icon_" + cnt), false );
				m_myPlayerIcon.Commit();
			}
		}
	}

	public void show(long selectorMemberId) {
		// Ignored while m_main is active; only close deactivates it, so hideTurnList alone does
		// not allow another show.
		if (m_main.activeSelf)
			return;
		
		m_genreGlow.SetActive(false);
		m_waitDialog.SetActive(false);
		m_isMyTurn = false;
		iTween.Stop(m_cover);
		Vector3 defaultCoverPos = new Vector3(0, 0, -300);
		m_cover.transform.localPosition = defaultCoverPos;
		m_turnListDialog.transform.localScale = Vector3.one;
		List<RaidRoomInfoData.RoomMemberData> memberList = EL_Singleton<RaidManager>.GetInstance().GetMemberDataList() ;

		for (int i=0,max=memberList.Count; i<max; i++) {
			if (memberList[i].memberID == selectorMemberId) {
				//○○のターン
				m_turnText.Text = memberList[i].name + GameString.GetString("RAID_BATTLE_TURN");
				m_waitText.Text = memberList[i].name + GameString.GetString("RAID_BATTLE_WAIT_GENRE_SELECT");

				//自分のターン
				m_isMyTurn = memberList[i].isMe;

				// If selectorMemberId matches nobody, no item is highlighted, m_isMyTurn stays
				// false and m_prevSelector keeps its earlier value.
				for (int j = 0, max2 = m_turnListItems.Count; j < max2; j++) {
					if (m_turnListItems[j].GetMemberId() == selectorMemberId) {
						//強調した要素を覚えておく
						m_prevSelector = m_turnListItems[j].gameObject;
						//最前面
						Vector3 pos = m_prevSelector.transform.localPosition;
						// z -50 draws the selected item in front of the others at -40 before it
						// grows from 0.7 to 1.4 after a 0.2 s delay.
						pos.z = -50;
						m_prevSelector.transform.localPosition = pos;
						//iTweenで強調
						iTween.ScaleTo(m_prevSelector, iTween.Hash("y", 1.4f, "x", 1.4f, "islocal", true, "time", 0.2f, "delay", 0.2f, "easetype", iTween.EaseType.easeOutBack));
					}else{
						//背面
						Vector3 pos = m_turnListItems[j].gameObject.transform.localPosition;
						pos.z = SELECTOR_BASE_Z;
						m_turnListItems[j].gameObject.transform.localPosition = pos;
						m_turnListItems[j].gameObject.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
					}
				}
			}
		}
		
		//自分のターンか誰かのターンかによってキャラ選択表示を切り替える
		if( m_isMyTurn ){
			m_turnText.gameObject.SetActive(false);
			m_myTurnTextImage.SetActive(true);
		}else{
			m_turnText.gameObject.SetActive(true);
			m_myTurnTextImage.SetActive(false);
		}
		
		//ターン数は画面外へ
		m_turnLabel.transform.localPosition = new Vector3( 700, 80, -315 );
		
		//ターン数出現
		iTween.MoveTo(m_turnLabel, iTween.Hash("x", 0, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", "OnCompleteShow", "onCompletetarget", gameObject));
		
		// m_main is activated last, after the label is parked at x 700 and its slide to x 0 has
		// started; that slide's completion calls OnCompleteShow.
		m_main.SetActive(true);
	}

	private void OnCompleteShow()
	{
		// Started by name, so it runs waitToHide on this component, which calls hideTurnList after
		// three seconds.
		StartCoroutine("waitToHide");
	}
	
	private IEnumerator waitToHide()
	{
		yield return new WaitForSeconds(3f);
		hideTurnList();
	}
	
	/// <summary>
	/// 非表示
	/// </summary>
	public void hideTurnList()
	{
		if( m_isMyTurn )
		{
			iTween.ScaleTo(m_turnListDialog, iTween.Hash("y", 0, "islocal", true, "time", 0.25f, "easetype", iTween.EaseType.easeOutQuad));
			iTween.MoveTo(m_turnLabel, iTween.Hash("y", 44, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.easeOutQuad));
			//カバー退避
			iTween.MoveTo(m_cover, iTween.Hash("y", -1000f, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.easeOutQuad));

			m_genreGlow.SetActive(true);
			iTween.ColorTo(m_genreGlow, iTween.Hash("color", new Color(1f, 1f, 1f, 0f), "time", 0.5f, "looptype", iTween.LoopType.pingPong));
		}else{
			iTween.ScaleTo(m_turnListDialog, iTween.Hash("y", 0, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.easeOutQuad));
			iTween.MoveTo(m_turnLabel, iTween.Hash("x", -700f, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.easeOutQuad));

			//カバーをMotionSelectorの奥へ
			Vector3 pos = m_cover.transform.localPosition;
			pos.z = -100;
			m_cover.transform.localPosition = pos;
			//カバー退避
			iTween.MoveTo(m_cover, iTween.Hash("y", -690f, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.easeOutQuad));

			m_waitDialog.SetActive(true);
			m_waitDialog.transform.localScale = new Vector3(1f, 0f, 1f);
			iTween.ScaleTo(m_waitDialog, iTween.Hash("y", 1f, "islocal", true, "time", 0.2f));
		}
	}

	/// <summary>
	/// 非表示
	/// </summary>
	public void close()
	{
		//強調していた要素を元に戻す
		Vector3 pos = m_prevSelector.transform.localPosition;
		// Returns the highlighted item to depth -40 and scale 0.7. m_prevSelector is null until a
		// show has matched an item.
		pos.z = SELECTOR_BASE_Z;
		m_prevSelector.transform.localPosition = pos;
		m_prevSelector.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
		
		m_genreGlow.SetActive(false);
		m_main.SetActive(false);
	}

}
