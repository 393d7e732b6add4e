/*
 * History scene: LoadNetworkData keeps the completion callback and loads page 0.
 * LoadNetworkDataComplete stores the info and list, derives the last page index, updates the page
 * label and then runs the callback. RequestLoadHistory completes at once with result 1, null info
 * and an empty list, so the no-data text is shown.
 */
using UnityEngine;
using System.Collections.Generic;

public class DefenceHistory : IDefenceScene {
	/// <summary>
	/// Entries per page, used to turn the entry count into a last page index.
	/// </summary>
	private static readonly int DATA_PER_PAGE = 10;

	[SerializeField]
	private GameObject m_swipeCtrl;

	[SerializeField]
	private EX2D_Button m_rightArrow;

	[SerializeField]
	private EX2D_Button m_leftArrow;

	[SerializeField]
	private SysFontText m_pageText;

	[SerializeField]
	private SysFontText m_noDataText;

	// ネットワーク連打ガード
	private bool m_isBlock;
	// 現在のページ
	private int m_curPage;
	// 最大ページ数
	private int m_maxPage;
	// 読み込みページ数
	private int m_loadPageNo;


	private DefenceHistoryInfoData m_info;
	private List<DefenceHistoryData> m_historyList;




	public override void Initialize() {
		m_isBlock = false;
		m_curPage = 0;
	}


	public override void OnFadeInCompleted() {
	}


	public override void LoadNetworkData( System.Action act ) {
		m_networkCallBack = act;

		LoadHistory( 0 );
	}

	private void LoadHistory( int pageNo ) {
		m_loadPageNo = pageNo;

		RequestLoadHistory();
	}


	private void RequestLoadHistory() {
		LoadNetworkDataComplete( 1, null, new List<DefenceHistoryData>() );
	}

	private void LoadNetworkDataComplete( int result, DefenceHistoryInfoData info, List<DefenceHistoryData> list ) {
		// A negative result keeps the old data and never runs the callback.
		if( result < 0 ) {
			return;
		}

		m_info = info;
		m_historyList = list;

		if( m_info != null ) {
			// Zero-based last page, e.g. 25 entries give 24/10 = 2, shown as "1/3"; 10 entries
			// give 0.
			m_maxPage = ( m_info.entryCount - 1 ) / DATA_PER_PAGE;
		} else {
			m_maxPage = 0;
		}

		SetPage();

		if( m_networkCallBack != null ) {
			m_networkCallBack();
		}
	}






	private void OnPressedBack( EX2D_Button button ) {
		if( m_isBlock ) {
			return;
		}
		// The guard is never cleared here, so every later press is ignored once the scene change
		// is requested.
		m_isBlock = true;

		EL_Singleton<DefenceManager>.GetInstance().ChangeScene( DefenceManager.Scene.RANKING );
	}



	private void OnPressedPageNext( EX2D_Button button ) {
		if( m_isBlock ) {
			return;
		}
	}


	private void OnPressedPagePrev( EX2D_Button button ) {
		if( m_isBlock ) {
			return;
		}
	}


	private void SetPage() {

		// A last page of 0 also covers exactly one page of data, so the no-data text depends on
		// the entry count.
		if( m_info == null || m_info.entryCount <= 0 ) {
			m_noDataText.gameObject.SetActive( true );
			m_pageText.gameObject.SetActive( false );
		} else {
			m_noDataText.gameObject.SetActive( false );
			m_pageText.gameObject.SetActive( true );
			m_pageText.Text = ( m_curPage + 1 ).ToString() + "/" + ( m_maxPage + 1 ).ToString();
		}
	}
}
