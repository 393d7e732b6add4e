/*
 * Fetches the login quiz reward list, turns each entry into a RewardData, splits the list into
 * achieved and pending rewards, downloads icons for card rewards among the first five pending
 * ones, then opens the reward window. Show starts this chain, each network callback starts the
 * next step, and the stored m_loadRewardAction runs at the end and is cleared. A network error
 * opens a dialog whose retry repeats only the failed step. Closing the window cancels ongoing
 * path-based image loads and destroys this object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LoginQuizRewardManager : EL_Singleton<LoginQuizRewardManager>
{
	/// <summary>
	/// Set back to IDLE when the window opens.
	/// </summary>
	private LoadState m_loadState = LoadState.IDLE;
	private List<RewardData> m_rewardDataList = new List<RewardData>();
	private List<RewardData> m_rewardCompList = new List<RewardData>();
	private List<RewardData> m_rewardIncompList = new List<RewardData>();
	private int m_correctTotal = 0;
	private Action m_loadRewardAction = null;
	/// <summary>
	/// Icons for card rewards among the first pending entries, in list order; null when none were
	/// requested.
	/// </summary>
	private Texture2D[] m_topRewardTexList = null;

	protected override void Initialize(){}

	public class RewardData
	{
		public enum Type
		{
			CARD = 0,
			CRYSTAL,
			MONEY,
			MATE,
			MAX
		}
		public bool m_isAchieve;
		public int m_rewardNum;
		public string m_rewardMainText;
		public string m_rewardSubText;
		public CardData m_cardData;
		public Type m_type;
	}

	public void Show()
	{
		loadRewardData(bootRewardDialog);
	}

	private void loadRewardData(Action _act = null)
	{
		// Kept so a retry from the error dialog can run the same completion action.
		m_loadRewardAction = _act;

		NetworkRequestManager.GetInstance().requestLoginQuizReward( loadRewardDataComplete );
	}

	private void loadRewardDataComplete(int result, int correctTotal, List<LoginQuizRewardData> rewardList)
	{
		if(result < 0)
		{
			// Retry (1) restarts the whole load with the same action; any other choice leaves the
			// action unrun.
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.PARAM_TYPE.LOGIN_QUIZ,result, (_result) => {
				//_result:0(Cansel) 1(Retry)
				if(_result == 1) loadRewardData(m_loadRewardAction);
			});
			return;
		}

		m_correctTotal = correctTotal;

		m_rewardDataList.Clear();
		for(int i=0;i<rewardList.Count;i++)
		{
			RewardData data = new RewardData();
			data.m_cardData = rewardList[i].cardData;
			data.m_isAchieve = rewardList[i].isGetReward;
			data.m_rewardNum = rewardList[i].correctCount;
			data.m_rewardMainText = rewardList[i].mainText;
			// Sub text is always empty here.
			data.m_rewardSubText = string.Empty;
			data.m_type = getRewardType(rewardList[i]);
			m_rewardDataList.Add( data );
		}

		decompRewardList();
		loadTopRewardTexture();
	}

	private RewardData.Type getRewardType(LoginQuizRewardData data)
	{
		// Checks run in order, so a card beats crystals, crystals beat friend points, and friend
		// points beat gold; anything else is logged and treated as MONEY.
		if(data.cardData != null)
		{
			return RewardData.Type.CARD;
		}
		else if(data.rewardCrystal > 0)
		{
			return RewardData.Type.CRYSTAL;
		}
		else if(data.rewardFriendPt > 0)
		{
			return RewardData.Type.MATE;
		}
		else if(data.rewardGoldPt > 0)
		{
			return RewardData.Type.MONEY;
		}
		Debug.LogError("Unknown Reward Type! ID:"+data.id);
		return RewardData.Type.MONEY;
	}

	private void decompRewardList()
	{
		m_rewardCompList.Clear();
		m_rewardIncompList.Clear();

		foreach(var data in m_rewardDataList)
		{
			if(data.m_isAchieve){
				m_rewardCompList.Add(data);
			}else{
				m_rewardIncompList.Add(data);
			}
		}
	}

	private void loadTopRewardTexture()
	{
		List<string> uriList = new List<string>();
		// Looks only at the first five pending rewards and only those with card data. Example:
		// pending [card, crystal, card] yields two URIs.
		for(int i=0;i<5 && i<m_rewardIncompList.Count;i++)
		{
			if(m_rewardIncompList[i].m_cardData != null){
				uriList.Add( Utils.GetCardIconPath(m_rewardIncompList[i].m_cardData.smallImg) );
			}
		}

		if(uriList.Count > 0)
		{
			NetworkRequestManager.GetInstance().requestImagesByPath( uriList, loadTopRewardTextureComplete, 0 );
		}else{
			// With no URIs it completes at once with a null array, so the window still opens.
			loadTopRewardTextureComplete(0,null);
		}
	}

	private void loadTopRewardTextureComplete(int result, Texture2D[] texList)
	{
		if(result < 0)
		{
			// Retry here repeats only the icon download, keeping the reward lists already built.
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.PARAM_TYPE.LOGIN_QUIZ,result, (_result) => {
				//_result:0(Cansel) 1(Retry)
				if(_result == 1) loadTopRewardTexture();
			});
			return;
		}

		m_topRewardTexList = texList;
		if(m_loadRewardAction!=null)
		{
			// Cleared after running, so a later completion does not open a second window.
			m_loadRewardAction();
			m_loadRewardAction = null;
		}
	}

	private void bootRewardDialog()
	{
		// The window is parented to this object, so destroying this object in OnFinish removes it
		// too.
		var obj = ((GameObject)Instantiate(Resources.Load("Prefabs/LoginQuiz/LoginQuizRewardWindow")));
		obj.transform.parent = this.gameObject.transform;
		obj.transform.localPosition	= Vector3.zero;
		obj.transform.localScale 	= Vector3.one;
		var window = (LoginQuizRewaradWindow)obj.GetComponent(typeof(LoginQuizRewaradWindow));
		window.initialize(m_correctTotal,m_topRewardTexList,m_rewardCompList,m_rewardIncompList);
		window.SetOnClose( OnFinish );
		m_loadState = LoadState.IDLE;
	}

	private void OnFinish()
	{
		NetworkRequestManager.GetInstance().cancelImageByPathSuccessively();

		Destroy(this.gameObject);
	}

	public enum LoadState
	{
		IDLE=0,LOADING
	}
}
