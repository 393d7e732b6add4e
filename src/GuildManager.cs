/*
 * Runs the guild main screen and its event ranking and history sub-screens. Init fills the master
 * and rank panel from GameManager and loads the master image. ChangeScene switches sub-screens
 * through BootScene, with or without the master fade. A ranking page is loaded in two steps, data
 * and then images, before the ranking scene shows. A battle press chains matching, the opponents'
 * leader card images and the PvN step request, then prepares the quest and enters it. m_isBusy is
 * set by the presses that start work and cleared by BootScene or by cancelling an error dialog, so
 * one chain runs at a time.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

//試練の部屋 (GUILD_MAIN、プレハブ Prefabs/Guild/GuildMain): ギルドマスターと自分のランク、対戦相手のマッチングとPvN開始、イベントランキングと履歴
public class GuildManager : EL_Singleton<GuildManager>
{
	public enum SCENE
	{
		MAIN,
		EVENT_RANKING,
		EVENT_HISTORY,
	}

	//値は PvnEventRankingAction.RankingTarget と同じ並び
	public enum RankingType
	{
		DAILY,
		TOTAL,
	}

	[SerializeField]
	private GameObject m_mainRoot;
	[SerializeField]
	private GameObject m_rankingRoot;
	[SerializeField]
	private SysFontText m_masterNameText;
	[SerializeField]
	private SysFontText m_masterMessageText;
	[SerializeField]
	private GameObject m_masterImage;
	[SerializeField]
	private SysFontText m_rankTitleText;
	[SerializeField]
	private SysFontText m_rankText;
	[SerializeField]
	private SysFontText m_battlePointText;
	[SerializeField]
	private GameObject m_eventBanner;
	//ランキング: イベント名・自分の順位・1ページ分の順位表
	[SerializeField]
	private SysFontText m_rankingTitleText;
	[SerializeField]
	private SysFontText m_ownRankText;
	[SerializeField]
	private SysFontText m_rankingListText;
	[SerializeField]
	private GameObject[] m_rankingIcons;
	[SerializeField]
	private GameObject m_rankingBanner;

	private SCENE m_scene = SCENE.MAIN;
	private GameObject m_historyObj;
	private bool m_isBusy;
	private Texture2D m_masterTexture;

	private RankingType m_rankingType;
	private int m_rankingPage;
	private PvnEventRankInfoData m_rankInfo;
	private PvnEventRankData m_ownRank;
	private List<PvnEventRankData> m_rankList;
	/// <summary>
	/// Leader card icons in ranking row order, followed by the ranking banner when one was
	/// requested (see loadRankingImg).
	/// </summary>
	private Texture2D[] m_rankingTextures;

	protected override void Initialize()
	{
	}

	public void Init()
	{
		GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
		GuildMasterData master = gameManager.GetGuildMasterData();
		PvnData pvn = gameManager.GetPvnData();
		m_masterNameText.Text = master.guildMasterName;
		m_masterMessageText.Text = master.guildMasterMsg;
		m_rankTitleText.Text = pvn.title;
		m_rankText.Text = pvn.name;
		// Reads as the player's guild rank point over the PvN data's nextBattlePoint, for example
		// "120 / 300".
		m_battlePointText.Text = EL_Singleton<PlayersStatus>.GetInstance().GuildRankPoint + " / " + pvn.nextBattlePoint;

		Texture2D banner = gameManager.GetPvnEvLogoBanner();
		// The event banner needs both event data and a loaded banner.
		m_eventBanner.SetActive(gameManager.GetPvnEvData() != null && banner != null);
		if (banner != null)
		{
			m_eventBanner.renderer.material.mainTexture = banner;
		}
		ChangeScene(SCENE.MAIN, true);
		//チュートリアル: トーナメントクリア後に試練の部屋を見たら、ガチャの段へ
		if (EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId() == Consts.TUTORIAL_ID.TOURNAMENT_CLEAR && EL_Singleton<PlayersStatus>.GetInstance().GetTutorialIdSub() == 0)
		{
			EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(Consts.TUTORIAL_ID.TOURNAMENT_CLEAR, 1);
		}

		if (!string.IsNullOrEmpty(master.guildMasterImg))
		{
			string[] path = new string[] { GuildMasterData.GUILDMASTERIMAGE_PATH + "/" + master.guildMasterImg + ".png" };
			// The image arrives later. The old texture is destroyed before the new one replaces
			// it, and OnDestroy frees whatever is still held.
			NetworkRequestManager.GetInstance().requestImagesByPath(path, (int result, Texture2D[] textures) => {
				if (result >= 0 && textures != null && textures.Length > 0 && textures[0] != null)
				{
					Utils.DestroyTexture(ref m_masterTexture);
					m_masterTexture = textures[0];
					m_masterImage.renderer.material.mainTexture = m_masterTexture;
				}
			});
		}
	}

	private void OnDestroy()
	{
		Utils.DestroyTexture(ref m_masterTexture);
		Utils.DestroyTexture(ref m_rankingTextures);
	}

	//isImmediate でなければフェードをはさむ
	public void ChangeScene(SCENE scene, bool isImmediate)
	{
		if (isImmediate)
		{
			BootScene(scene);
			return;
		}
		// Without isImmediate, the switch happens while the master fader is covered, and the fade
		// in starts right after.
		EL_Singleton<FaderManager>.GetInstance().FadeOut_Master(delegate {
			BootScene(scene);
			EL_Singleton<FaderManager>.GetInstance().FadeIn_Master();
		});
	}

	private void BootScene(SCENE scene)
	{
		// The history screen is told where it was opened from, so the old scene is read before
		// m_scene is overwritten. Coming from the ranking gives RANKING; coming from anywhere else
		// gives MAIN_MENU.
		GuildEventRankHistory.Type historyType = m_scene == SCENE.EVENT_RANKING ? GuildEventRankHistory.Type.RANKING : GuildEventRankHistory.Type.MAIN_MENU;
		m_scene = scene;
		m_isBusy = false;
		if (m_historyObj != null)
		{
			// The history object is kept only while the history scene shows; every scene change
			// destroys it.
			Destroy(m_historyObj);
			m_historyObj = null;
		}
		m_mainRoot.SetActive(scene == SCENE.MAIN);
		m_rankingRoot.SetActive(scene == SCENE.EVENT_RANKING);
		switch (scene)
		{
		case SCENE.EVENT_RANKING:
			ShowRanking();
			break;
		case SCENE.EVENT_HISTORY:
			m_historyObj = (GameObject)Instantiate(Resources.Load("Prefabs/Guild/GuildEventHistory"));
			m_historyObj.transform.parent = transform;
			m_historyObj.transform.localPosition = new Vector3(0.0f, 0.0f, -10.0f);
			m_historyObj.GetComponent<GuildEventRankHistory>().initialize(historyType);
			break;
		}
	}

	//1ページ分のイベントランキングを読む
	public void loadRankingData(RankingType type, int pageNo, Action onComplete)
	{
		m_rankingType = type;
		m_rankingPage = pageNo;
		NetworkRequestManager.GetInstance().requestPvnEventRanking((PvnEventRankingAction.RankingTarget)type, pageNo,
			(int result, bool isComplete, PvnEventRankInfoData info, PvnEventRankData own, List<PvnEventRankData> list) => {
				if (result < 0)
				{
					// Retry loads the same page again with the same completion. Cancelling clears
					// m_isBusy and leaves the current screen as it was.
					EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.NETWORK_ERROR_TYPE_RETRY, result, (int _result) => {
						if (_result == DialogManager.RETRY_STATUS_RETRY)
						{
							loadRankingData(type, pageNo, onComplete);
						}
						else
						{
							m_isBusy = false;
						}
					});
					return;
				}
				m_rankInfo = info;
				m_ownRank = own;
				// A null list is stored as empty so that loadRankingImg and ShowRanking can count
				// it.
				m_rankList = list != null ? list : new List<PvnEventRankData>();
				if (onComplete != null)
				{
					onComplete();
				}
			});
	}

	//ランキングのリーダーカードのアイコンとランキングバナーを読む
	public void loadRankingImg(Action onComplete)
	{
		List<string> paths = new List<string>();
		foreach (PvnEventRankData rank in m_rankList)
		{
			paths.Add(Utils.GetCardIconPath(rank.leaderCardImg));
		}
		bool hasBanner = m_rankInfo != null && !string.IsNullOrEmpty(m_rankInfo.rankbannerImg);
		if (hasBanner)
		{
			// The banner path goes after all the icon paths, so its texture lands at index
			// m_rankList.Count.
			paths.Add("pvn/banner/" + m_rankInfo.rankbannerImg + ".png");
		}
		if (paths.Count == 0)
		{
			// With nothing to load, the old textures are freed and the ranking shows without
			// images.
			Utils.DestroyTexture(ref m_rankingTextures);
			if (onComplete != null) onComplete();
			return;
		}
		NetworkRequestManager.GetInstance().requestImagesByPath(paths.ToArray(), (int result, Texture2D[] textures) => {
			Utils.DestroyTexture(ref m_rankingTextures);
			// A failed image request still completes, with no textures, so the ranking still
			// opens.
			m_rankingTextures = result >= 0 ? textures : null;
			if (onComplete != null) onComplete();
		});
	}

	private void ShowRanking()
	{
		m_rankingTitleText.Text = m_rankInfo != null ? m_rankInfo.title : "";
		m_ownRankText.Text = m_ownRank != null ? m_ownRank.rankOrder + " " + m_ownRank.name + " " + m_ownRank.pvnEventPoint : "-";
		string rows = "";
		for (int i = 0; i < m_rankList.Count; i++)
		{
			PvnEventRankData rank = m_rankList[i];
			// One line per ranked player, for example "1. NAME Lv.50 12000".
			rows += (i > 0 ? "\n" : "") + rank.rankOrder + ". " + rank.name + " Lv." + rank.lv + " " + rank.pvnEventPoint;
		}
		m_rankingListText.Text = rows;
		for (int i = 0; i < m_rankingIcons.Length; i++)
		{
			// An icon shows only when this page has a row at that index and a texture exists for
			// it; every other icon slot is hidden.
			Texture2D icon = (m_rankingTextures != null && i < m_rankList.Count && i < m_rankingTextures.Length) ? m_rankingTextures[i] : null;
			m_rankingIcons[i].SetActive(icon != null);
			if (icon != null)
			{
				m_rankingIcons[i].renderer.material.mainTexture = icon;
			}
		}
		// With 10 rows and a banner there are 11 textures, and the banner is index 10. Without a
		// banner the index runs past the array, and the banner is hidden.
		int bannerIndex = m_rankList.Count;
		Texture2D banner = (m_rankingTextures != null && bannerIndex < m_rankingTextures.Length) ? m_rankingTextures[bannerIndex] : null;
		m_rankingBanner.SetActive(banner != null);
		if (banner != null)
		{
			m_rankingBanner.renderer.material.mainTexture = banner;
		}
	}

	private void OpenRanking(RankingType type, int pageNo)
	{
		if (m_isBusy)
		{
			return;
		}
		m_isBusy = true;
		// The order is data, then images, then the scene. Paging while the ranking is already
		// shown swaps it without a fade.
		loadRankingData(type, pageNo, () => loadRankingImg(() => ChangeScene(SCENE.EVENT_RANKING, m_scene == SCENE.EVENT_RANKING)));
	}

	private void OnPressedRanking(EX2D_Button button)
	{
		OpenRanking(RankingType.DAILY, 1);
	}

	private void OnPressedRankingDaily(EX2D_Button button)
	{
		OpenRanking(RankingType.DAILY, 1);
	}

	private void OnPressedRankingTotal(EX2D_Button button)
	{
		OpenRanking(RankingType.TOTAL, 1);
	}

	private void OnPressedRankingNext(EX2D_Button button)
	{
		OpenRanking(m_rankingType, m_rankingPage + 1);
	}

	private void OnPressedRankingPrev(EX2D_Button button)
	{
		// Prev stops at page 1; Next has no limit here.
		if (m_rankingPage > 1)
		{
			OpenRanking(m_rankingType, m_rankingPage - 1);
		}
	}

	private void OnPressedHistory(EX2D_Button button)
	{
		if (m_isBusy)
		{
			return;
		}
		m_isBusy = true;
		ChangeScene(SCENE.EVENT_HISTORY, false);
	}

	private void OnPressedRankingBack(EX2D_Button button)
	{
		if (m_isBusy)
		{
			return;
		}
		m_isBusy = true;
		ChangeScene(SCENE.MAIN, false);
	}

	//対戦: 相手を探し、PvNのステップデッキを取ってクエストへ
	private void OnPressedBattle(EX2D_Button button)
	{
		// A battle starts only from the main sub-screen and only when no other chain is running.
		if (m_isBusy || m_scene != SCENE.MAIN)
		{
			return;
		}
		m_isBusy = true;
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Decide);
		RequestMatching();
	}

	private void RequestMatching()
	{
		NetworkRequestManager.GetInstance().requestPvnMatching(OnMatchingComplete);
	}

	private void OnMatchingComplete(int result, string rankUpComment, ArrayList matchUserDataList, UserStatusData userStatusData)
	{
		// An empty match list goes through the same retry dialog as a failed request, and retry
		// asks for a new match.
		if (result < 0 || matchUserDataList == null || matchUserDataList.Count == 0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.NETWORK_ERROR_TYPE_RETRY, result, (int _result) => {
				if (_result == DialogManager.RETRY_STATUS_RETRY)
				{
					RequestMatching();
				}
				else
				{
					m_isBusy = false;
				}
			});
			return;
		}
		GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
		EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData(userStatusData, true);
		gameManager.SetPvnRankUpComment(rankUpComment);
		gameManager.SetPvnMatchUserDataList(matchUserDataList);
		// One leader card image path per opponent, in list order, so textures[i] belongs to
		// opponent i.
		string[] paths = new string[matchUserDataList.Count];
		for (int i = 0; i < matchUserDataList.Count; i++)
		{
			paths[i] = Cards.GetImagePath(((PvnMatchUserData)matchUserDataList[i]).leaderCard.smallImg);
		}
		// The step request follows the image load whatever the image result is.
		NetworkRequestManager.GetInstance().requestImagesByPath(paths, (int imgResult, Texture2D[] textures) => {
			gameManager.SetPvnMatchUserTexture(textures);
			RequestPvnStep();
		});
	}

	private void RequestPvnStep()
	{
		GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
		NetworkRequestManager.GetInstance().requestPvnStep(gameManager.GetPvnData().questDataForPvn, AbstractNetworkAction.userId, gameManager.GetMainDeckNo(), OnPvnStepComplete);
	}

	//StageManager のクエスト開始と同じ準備 (助っ人なし): PvN とイベントダンジョンが使う
	public static void PrepareQuestWithoutHelper(UserStatusData userStatusData, QuestStepData data, ArrayList userDeckDataList, ArrayList quizDataList, QuestData quest, GameManager.QUEST_MODE mode)
	{
		// Stores the returned status and resets the saved quest state. It then clears every helper
		// field so that no earlier helper carries into this quest, hands the step, decks, quizzes,
		// quest and mode to GameManager, and marks the game to go in-game. Buffs are cleared and
		// the player data is saved last, after all of this is set.
		PlayersStatus players = EL_Singleton<PlayersStatus>.GetInstance();
		players.SetUserStatusData(userStatusData, true);
		players.SetupLastExpData();
		players.saversIndex = -1;
		players.quizLog.Clear();
		players.ResetPvnMySaveData();

		GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
		gameManager.SetCurrentQuestStepData(data);
		gameManager.currentHelper = null;
		gameManager.currentHelperJSONObject = null;
		gameManager.currentHelpUserStatusData = null;
		gameManager.currentHelpUserStatusJSONObject = null;
		gameManager.SetUserDeckDataList(userDeckDataList);
		gameManager.SetCurrentQuizDataList(quizDataList);
		gameManager.SetCurrentQuestData(quest);
		gameManager.SetQuestMode(mode);
		gameManager.SetGotoInGame(true);

		players.ClearBuffData();
		players.SaveMultiDeckData();
		players.SaveAllPlayerStatus(false);
	}

	private void OnPvnStepComplete(int resultu, QuestStepData data, UserCardData helperLeaderCard, ArrayList userDeckDataList, ArrayList quizDataList,
		UserStatusData userStatusData, UserStatusData helpUserStatusData, bool isHelperFollow, bool isHelperFollower, List<DefenceQuestMemberData> questMember)
	{
		if (resultu < 0)
		{
			// Retry sends the step again with the current main deck. Cancelling frees the screen
			// for another press, while the opponents already stored stay on GameManager.
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.NETWORK_ERROR_TYPE_RETRY, resultu, (int _result) => {
				if (_result == DialogManager.RETRY_STATUS_RETRY)
				{
					RequestPvnStep();
				}
				else
				{
					m_isBusy = false;
				}
			});
			return;
		}

		//PvNは助っ人なし
		GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
		PvnData pvn = gameManager.GetPvnData();
		// The PvN quest takes the PvN title as its stage title before preparation.
		pvn.questDataForPvn.stageTitle = pvn.title;
		PrepareQuestWithoutHelper(userStatusData, data, userDeckDataList, quizDataList, pvn.questDataForPvn, GameManager.QUEST_MODE.PVN);

		gameManager.ChangeScene(GameManager.SceneState.QUEST);
		EL_Singleton<SoundManager>.GetInstance().StopBGM();
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.JINGLE.QuestStart);
	}
}
