/*
 * Drives a profile popup that shows either another player's profile or the local player's own,
 * with follow, cheer, message and comment actions. Three public Open overloads turn their
 * different inputs into one call to the private Open, which fills the labels, computes six
 * quiz-genre scores and scales the popup in. OnOpenAnimComplete then tweens the radar icons
 * outward, and OnRaderChartUpdate rebuilds a fan mesh from their positions as they move. A STATE
 * field gates the handlers, and SetState switches which buttons accept input in each state.
 * Handlers call FriendManager, NetworkRequestManager and DialogManager and report back through
 * stored delegates; Close scales the popup out, destroys it and invokes the close callback.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Reached through EL_Singleton, so every Open overload and isEnable work on the one shared
/// instance; Initialize is the override that places it in the GUI hierarchy.
/// </summary>
public class ProfileManager : EL_Singleton<ProfileManager>
{
    // メンバー宣言
    [SerializeField] private SysFontText text_name = null;
    [SerializeField] private SysFontText text_level = null;
    [SerializeField] private SysFontText text_rank = null;
    [SerializeField] private SysFontText text_comment = null;
    [SerializeField] private SysFontText text_hp = null;
    [SerializeField] private SysFontText text_atk = null;
    [SerializeField] private SysFontText text_user_id = null;
    [SerializeField] private SysFontText text_tournament_rank1_num = null;
    [SerializeField] private SysFontText text_tournament_rank2_num = null;
    [SerializeField] private SysFontText text_tournament_rank3_num = null;

    [SerializeField] private SysFontText m_textExp = null; // 経験値テキスト
    [SerializeField] private SysFontText m_textBP = null; // BPテキスト
    [SerializeField] private SysFontText m_textRankTitle = null; // RANKテキスト

    /// <summary>
    /// Per-genre score in the range 0 to 1, indexed by GENRE_ID_LOCAL; the private Open fills it
    /// and OnOpenAnimComplete reads it to place the radar icons.
    /// </summary>
    private float[] radarchart_score = new float[6];
    /// <summary>
    /// Distance of a radar icon from the centre at score 0; score 1 reaches radarchart_length_max,
    /// and values in between are linear, e.g. 20 + (70 - 20) * 0.5 = 45 for score 0.5.
    /// </summary>
    public float radarchart_length_min = 20f;
    public float radarchart_length_max = 70f;
    /// <summary>
    /// Duration of each icon's outward tween; the polygon keeps up because it is rebuilt on every
    /// update of icon 0's tween.
    /// </summary>
    public float radarchart_anim_time_sec = 0.5f;

    [SerializeField] private GameObject obj_friend = null;
    [SerializeField] private GameObject obj_myself = null;
    /// <summary>
    /// Mutual-follow mark, shown only when the follow goes both ways.
    /// </summary>
    [SerializeField] private GameObject obj_mutual = null;
    [SerializeField] private GameObject obj_text_field = null;

    [SerializeField] private GameObject m_objExpGauge = null; // 経験値ゲージ
    [SerializeField] private GameObject m_objExpIcon = null; // 経験値アイコン

    [SerializeField] private GameObject button_cheer_enable = null;
    [SerializeField] private GameObject button_cheer_disable = null;
    [SerializeField] private GameObject button_follow_enable = null;
    [SerializeField] private GameObject button_follow_disable = null;
    [SerializeField] private GameObject button_follow_remove_enable = null;
    [SerializeField] private GameObject button_follow_remove_disable = null;
    [SerializeField] private GameObject button_send_message = null;
    [SerializeField] private GameObject button_text_field = null;
    [SerializeField] private GameObject button_text_field_send = null;
    [SerializeField] private GameObject button_text_field_decide = null;
    [SerializeField] private GameObject button_comment = null;
    [SerializeField] private GameObject button_invite = null;
    [SerializeField] private GameObject button_close = null;
    [SerializeField] private GameObject button_achievement = null;
    [SerializeField] private GameObject icon_frame = null;
    [SerializeField] private GameObject icon_chara = null;
    [SerializeField] private GameObject icon_ss_card_effect = null;
    /// <summary>
    /// FRIEND or MYSELF; decides which confirm dialog OnPressedTextFieldSend shows and which length
    /// limit the keyboard gets.
    /// </summary>
    private ProfileManager.TYPE type = ProfileManager.TYPE.FRIEND;
    /// <summary>
    /// Starts as DISABLE, which isEnable reads as closed; every Open overload returns early unless
    /// the state is still DISABLE.
    /// </summary>
    private STATE state = ProfileManager.STATE.DISABLE;

	/// <summary>
	/// Only read while isUseOpenParam is true; being a struct it is stored as a copy, though its
	/// ArrayList fields still refer to the caller's lists.
	/// </summary>
	private OpenParam	m_friendParam;      // フレンドデータ(ファイル保存)
    /// <summary>
    /// Set by each Open overload; the cheer, follow, unfollow and message handlers branch on it to
    /// pick m_friendParam or friend_data as the target user.
    /// </summary>
    private bool		isUseOpenParam; // FriendDataが使用されていたら false

    /// <summary>
    /// Set only by the FriendData overload, which also reads greetingFlag from it, so that overload
    /// needs a non-null argument.
    /// </summary>
    private FriendData friend_data = null;
    /// <summary>
    /// Filled from the first list entry after a successful follow request.
    /// </summary>
    private FriendFollowStatusData friend_follow_status_data = null;

    /// <summary>
    /// Set by the two friend overloads; the self overload leaves them as they were, and each is
    /// invoked only when non-null.
    /// </summary>
    private OnCheerDelegate onCheerDelegate = null;
    private OnFollowOnDelegate onFollowOnDelegate = null;
    private OnFollowOffDelegate onFollowOffDelegate = null;
    private OnCloseCompleteDelegate onCloseCompleteDelegate = null;

    /// <summary>
    /// Holder of the MeshFilter whose mesh OnRaderChartUpdate rebuilds; when null the icons still
    /// move but no polygon is drawn.
    /// </summary>
    public GameObject radarchart_graph = null;

    /// <summary>
    /// Indexed 0 to 5 by OnOpenAnimComplete and OnRaderChartUpdate, one icon per GENRE_ID_LOCAL
    /// slot.
    /// </summary>
    public GameObject[] radarchart_icon = null;

    /// <summary>
    /// Slot order of radarchart_score and radarchart_icon; MAX equals six, the length of
    /// radarchart_score.
    /// </summary>
    private enum GENRE_ID_LOCAL
    {
        ANIME = 0,
        BUNKEI,
        RIKEI,
        ZATSUGAKU,
        SPORTS,
        GEINO,

        MAX
    }

    /// <summary>
    /// Genre ids as they arrive in UserQuizRecordData.genreId; the order differs from
    /// GENRE_ID_LOCAL, e.g. GEINO is 0 here but slot 5 locally.
    /// </summary>
    private enum GENRE_ID_SERVER
    {
        GEINO = 0,
        ANIME,
        BUNKEI,
        RIKEI,
        ZATSUGAKU,
        SPORTS,
    }

    [SerializeField] private SysFontText text_field = null;
    /// <summary>
    /// Text typed through the keyboard; it is reused as the keyboard's default text and cleared
    /// only after a successful message send or comment update.
    /// </summary>
    private string text_input = string.Empty;
    private GameObject obj_keyboard = null;

    /// <summary>
    /// One sprite per favourite-genre id; the private Open shows at most the one at bestGenreId.
    /// </summary>
    [SerializeField] private exSprite[]	bestGenreSprites;

    /// <summary>
    /// Degree helpers for the radar layout: 60 degrees becomes about 1.047 radians, so DEGSIN(60)
    /// is about 0.866.
    /// </summary>
    private float DEG2RAD(int deg) { return (float)(deg * System.Math.PI / 180d); }
    private float DEGSIN(int deg) { return (float)System.Math.Sin(DEG2RAD(deg)); }
    private float DEGCOS(int deg) { return (float)System.Math.Cos(DEG2RAD(deg)); }

    /// <summary>
    /// Reparents the popup under the GUI manager at a fixed local z, then adjusts the invite and
    /// achievement buttons.
    /// </summary>
    protected override void Initialize()
    {
        this.gameObject.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
        this.gameObject.transform.localPosition = new Vector3(0, 0, -510);
        // HideInvitationBlock sets visibility from this same check, so on this path it deactivates
        // the invite button.
        if (!CheckRegisterAction.IsEnableInvite())
        {
            HideInvitationBlock();
        }
        // The achievement button is only switched on here, never off; for any other purchase type
        // it keeps the state it has in the prefab.
        if (button_achievement != null && Native.GetPurchaseType() == 0)
        {
            button_achievement.SetActive(true);
        }
    }

    private void Update()
    {
    }
    /// <summary>
    /// プロフィール画面が開いているかどうか
    /// </summary>
	/// <returns>The enable().</returns>
    public static bool isEnable()
    {
        // アンロードされてるかすでに終了中の時は問答無用で false
        return EL_Singleton<ProfileManager>.GetInstance() != null && EL_Singleton<ProfileManager>.GetInstance().state != STATE.DISABLE;
    }
	
	/// <summary>
	/// 招待ブロックを非表示
	/// </summary>
	public void HideInvitationBlock()
	{
		// Sets the invite button's visibility to the current IsEnableInvite result, so this shows
		// the button when invites are allowed and hides it otherwise.
		this.button_invite.SetActive( CheckRegisterAction.IsEnableInvite() );
	}
	
	/// <summary>
	/// 開く(FriendよりOpenParamで渡される時のみ)
	/// </summary>
	/// <param name="param">送られてくるプロフィール情報を保存しているパラメータ</param>
	/// <param name="handle_cheer">応援を送ればコール</param>
	/// <param name="handle_follow_on">フォローすればコール</param>
	/// <param name="handle_follow_off">フォロー解除すればコール</param>
	/// <param name="handle_close">コールバック</param>
	public void Open(OpenParam param, OnCheerDelegate handle_cheer, OnFollowOnDelegate handle_follow_on, OnFollowOffDelegate handle_follow_off, OnCloseCompleteDelegate handle_close = null)
	{
		
		// A call while the popup is in any state other than DISABLE, including while closing, is
		// ignored and stores no callbacks.
		if (isEnable())
		{
			return;
		}
		// Marks the OpenParam path so later handlers read the target's name, id and ban flag from
		// m_friendParam.
		this.isUseOpenParam			= true;
		this.m_friendParam			= param;
			
		this.type = ProfileManager.TYPE.FRIEND;
		obj_friend.SetActive(true);
		obj_myself.SetActive(false);
		// The mutual mark needs both isFollow and isFollower.
		obj_mutual.SetActive(param.isFollow && param.isFollower);
		// Cheer is offered only to a followed user not yet greeted; isFollow true with isGreeting
		// true gives the greyed cheer button.
		bool cheerflg = (param.isFollow && !param.isGreeting);
		// NONE hides both objects of a pair, so a followed user shows only the unfollow button and
		// a non-followed user only the follow button.
		SetButton(BUTTON_TYPE.FOLLOW, param.isFollow ? BUTTON_STATE.NONE : BUTTON_STATE.ENABLE);
		SetButton(BUTTON_TYPE.FOLLOW_REMOVE, param.isFollow ? BUTTON_STATE.ENABLE : BUTTON_STATE.NONE);
		SetButton(BUTTON_TYPE.CHEER, cheerflg ? BUTTON_STATE.ENABLE : BUTTON_STATE.DISABLE);
		// Messaging requires mutual follow plus messagePossibility.
		button_send_message.SetActive(param.isFollow && param.isFollower && param.messagePossibility);
		// The friend view uses the send button inside the text field, the self view the decide
		// button.
		button_text_field_send.SetActive(true);
		button_text_field_decide.SetActive(false);
		
		this.onCheerDelegate		= handle_cheer;
		this.onFollowOnDelegate		= handle_follow_on;
		this.onFollowOffDelegate	= handle_follow_off;
		// Passes null for EXP_DATA, so the experience and BP section is skipped; pvnRecord must
		// hold at least three PvnRecordData entries, read as the rank 1, 2 and 3 counts.
		this.Open
		(
			  param.name
			, param.level
			, param.rankName
			, null
			, param.comment
			, param.leaderCardAttr
			, param.leaderTexture
			, param.leaderHealth
			, param.leaderAttack
			, param.leaderRarity
			, ((PvnRecordData)param.pvnRecord[0]).num
			, ((PvnRecordData)param.pvnRecord[1]).num
			, ((PvnRecordData)param.pvnRecord[2]).num
			, param.quizRecord
			, param.bestGenreId
			, handle_close
		);
	}
	
	/// <summary>
	/// 開く
	/// </summary>
	/// <param name="_friend_data">フレンド情報</param>
	/// <param name="leader_chara_texture">リーダーキャラクターの画像</param>
	/// <param name="userData">ユーザーデータ</param>
	/// <param name="userStatusData">ユーザーステータス</param>
	/// <param name="userQuizRecordDataList">ユーザークイズレコードデータリスト</param>
	/// <param name="userBattleRecordData">ユーザー対戦レコードデータ</param>
	/// <param name="friendFollowingNum">フレンドフォロー数</param>
	/// <param name="isFollowing">フォローしているかどうか</param>
	/// <param name="isFollower">フォロワーかどうか</param>
	/// <param name="pvnRecordDataList">パラレルバトルレコードデータリスト</param>
	/// <param name="messagePossibility">メッセージをおくできるかどうか</param>
	/// <param name="handle_cheer">応援を送った際のコールバック</param>
	/// <param name="handle_follow_on">フォローした時のコールバック</param>
	/// <param name="handle_follow_off">フォロー解除した時のコールバック</param>
	/// <param name="handle_close">コールバック</param>
	public void Open(FriendData _friend_data, Texture2D leader_chara_texture, UserData userData, UserStatusData userStatusData, ArrayList userQuizRecordDataList,
		UserBattleRecordData userBattleRecordData, int friendFollowingNum, bool isFollowing, bool isFollower, ArrayList pvnRecordDataList, bool messagePossibility, int bestGenreId, OnCheerDelegate handle_cheer,
		OnFollowOnDelegate handle_follow_on, OnFollowOffDelegate handle_follow_off, OnCloseCompleteDelegate handle_close = null)
	{
		// Same guard as the other overloads: nothing happens while a popup is open or closing.
		if (isEnable())
		{
			return;
		}
		
		// friend_data, set just below, becomes the target for later handlers instead of
		// m_friendParam.
		this.isUseOpenParam			= false;
			
        this.type = ProfileManager.TYPE.FRIEND;
        obj_friend.SetActive(true);
        obj_myself.SetActive(false);
        obj_mutual.SetActive(isFollowing && isFollower);
        friend_data = _friend_data;
        SetButton(BUTTON_TYPE.FOLLOW, isFollowing ? BUTTON_STATE.NONE : BUTTON_STATE.ENABLE);
        SetButton(BUTTON_TYPE.FOLLOW_REMOVE, isFollowing ? BUTTON_STATE.ENABLE : BUTTON_STATE.NONE);
        // greetingFlag plays the role that isGreeting plays in the OpenParam overload.
        bool cheerflg = (isFollowing && !_friend_data.greetingFlag);
        SetButton(BUTTON_TYPE.CHEER, cheerflg ? BUTTON_STATE.ENABLE : BUTTON_STATE.DISABLE);
        button_send_message.SetActive(isFollowing && isFollower && messagePossibility);
        button_text_field_send.SetActive(true);
        button_text_field_decide.SetActive(false);
        this.onCheerDelegate = handle_cheer;
        this.onFollowOnDelegate = handle_follow_on;
        this.onFollowOffDelegate = handle_follow_off;
        // Name, level, comment and card attribute come from the FriendData, the rank name from
        // userStatusData, and HP, attack and rarity from userData; pvnRecordDataList needs three
        // entries.
        Open
		(
		 	   friend_data.name
			 , friend_data.level
			 , userStatusData.pvnRankName
			 , null
			 , friend_data.appealComment
			 , friend_data.leaderCardAttr
			 , leader_chara_texture
			 , userData.leaderCardHealth
			 , userData.leaderCardAttack
			 , userData.leaderCardRarity
			 , ((PvnRecordData)pvnRecordDataList[0]).num
			 , ((PvnRecordData)pvnRecordDataList[1]).num
			 , ((PvnRecordData)pvnRecordDataList[2]).num
			 , userQuizRecordDataList
			 , bestGenreId
			 , handle_close
        );
    }

    //自分自身
    public void Open(PlayersStatus player_status, UserDeckData leader_user_deck_data, UserData userData, UserStatusData userStatusData, ArrayList userQuizRecordDataList,
                     UserBattleRecordData userBattleRecordData, int friendFollowingNum, bool isFollowing, bool isFollower, ArrayList pvnRecordDataList, bool messagePossibility, int bestGenreId, OnCloseCompleteDelegate handle = null)
    {
		if (isEnable())
		{
			return;
		}
        // Only the self view builds EXP_DATA, which is what makes the private Open fill the gauge,
        // experience and BP texts.
        EXP_DATA exp_data = new EXP_DATA();

		this.isUseOpenParam			= false;
			
        // MYSELF switches the text field to the comment-update flow with the profile comment
        // length limit.
        this.type = ProfileManager.TYPE.MYSELF;
        obj_friend.SetActive(false);
        obj_myself.SetActive(true);
        obj_mutual.SetActive(false);
        button_text_field_send.SetActive(false);
        button_text_field_decide.SetActive(true);

        // Experience is made relative to the current level's start: experience 1500, level start
        // 1000 and next 2000 give 500 of 1000.
        exp_data.nowExp = userStatusData.experience - userStatusData.nowLvStartExp;
        exp_data.nextExp = userStatusData.nextExp - userStatusData.nowLvStartExp;
        exp_data.nowBP = userStatusData.battlePoint;
        exp_data.nextBP = userStatusData.nextBattlePoint;
        // Level max is an exact equality test against maxLv.
        exp_data.levelMax = (userStatusData.level == userStatusData.maxLv);
        exp_data.pvnMax = userStatusData.pvnMax;
        // Only the self view writes the user id label; the friend overloads leave it as it was.
        text_user_id.Text = player_status.InviteCode;
        // No cheer or follow delegates are stored on this path; handle becomes the close callback.
        Open(
			player_status.UserName
			, player_status.Level
			, player_status.UserRankName
			, exp_data
			, player_status.Comment
			, leader_user_deck_data.attr
			, leader_user_deck_data.smallTexture
			, userData.leaderCardHealth
			, userData.leaderCardAttack
			, leader_user_deck_data.rarity
			, ((PvnRecordData)pvnRecordDataList[0]).num
			, ((PvnRecordData)pvnRecordDataList[1]).num
			, ((PvnRecordData)pvnRecordDataList[2]).num
			, userQuizRecordDataList
			, bestGenreId
			, handle
		);
	}
	/// <summary>
	/// プロフィール画面を開く.
	/// </summary>
	/// <param name="_name">ユーザー名</param>
	/// <param name="_level">レベル</param>
	/// <param name="_guild_rank">称号</param>
	/// <param name="expData">取得経験値</param>
	/// <param name="_comment">アピールコメント</param>
	/// <param name="leader_card_attr">リーダーカード属性</param>
	/// <param name="leader_chara_texture">リーダーキャラクターの画像テクスチャ</param>
	/// <param name="leader_chara_hp">リーダーキャラクターのHP</param>
	/// <param name="leader_chara_atk">リーダーキャラクターの攻撃力</param>
	/// <param name="tournament_rank1_num">パラレルバトルランキング1位取得数</param>
	/// <param name="tournament_rank2_num">パラレルバトルランキング2位取得数</param>
	/// <param name="tournament_rank3_num">パラレルバトルランキング3位取得数</param>
	/// <param name="userQuizRecordDataList">ユーザークイズレコードデータリスト</param>
	/// <param name="handle">ハンドル.コールバック</param>
    private void Open(string _name, int _level, string _guild_rank, EXP_DATA expData, string _comment, int leader_card_attr, Texture2D leader_chara_texture, int leader_chara_hp, int leader_chara_atk, int leader_chara_rarity,
					int tournament_rank1_num, int tournament_rank2_num, int tournament_rank3_num, ArrayList userQuizRecordDataList,int bestGenreId,OnCloseCompleteDelegate handle = null)
    {
        // Re-checked here because this is the shared path of all three overloads.
        if (isEnable())
        {
            return;
        }
        // OPEN falls into SetState's default branch, so every button is inert during the opening
        // animation.
        SetState(STATE.OPEN);

        onCloseCompleteDelegate = handle;
        text_name.Text = _name;
        // Level label is the localized prefix followed directly by the number.
        text_level.Text = GameString.GetString("SYS_LV") + _level;
        text_comment.Text = _comment;
        text_hp.Text = string.Format(GameString.GetString("GACHA_HP"), leader_chara_hp);
        text_atk.Text = string.Format(GameString.GetString("GACHA_ATK"), leader_chara_atk);
        text_tournament_rank1_num.Text = string.Format(GameString.GetString("PVN_RANKIN_NUM"), tournament_rank1_num);
        text_tournament_rank2_num.Text = string.Format(GameString.GetString("PVN_RANKIN_NUM"), tournament_rank2_num);
        text_tournament_rank3_num.Text = string.Format(GameString.GetString("PVN_RANKIN_NUM"), tournament_rank3_num);

        // expData is null for friend views, so this block runs only for the self view.
        if (expData != null) {
            // 経験値、BP
            float rate = (float) expData.nowExp / expData.nextExp;
            text_rank.Text = _guild_rank;
            // Once pvnMax is set the BP text shows MAX instead of current and next values.
            if (expData.pvnMax) {
                m_textBP.Text = GameString.GetString("SYS_RANK_POINT") + " MAX";
            }
            else {
                // Builds the label, a space, then current and next BP with group separators, e.g.
                // 12,345/20,000 after the label.
                string str = string.Empty;
                str += GameString.GetString("SYS_RANK_POINT") + " ";
                setCommaVal(expData.nowBP , ref str);
                str += "/";
                setCommaVal(expData.nextBP, ref str);
                m_textBP.Text = str;
            }
            if (expData.levelMax) {
                m_textExp.Text = "MAX";
            }
            else {
                string str = string.Empty;
                setCommaVal(expData.nowExp , ref str);
                str += "/";
                setCommaVal(expData.nextExp, ref str);
                m_textExp.Text = str;
            }
            m_textRankTitle.Text = GameString.GetString("SYS_RANK");
            // Scaling only x makes the gauge width proportional to rate while its height stays
            // unchanged.
            m_objExpGauge.transform.localScale = new Vector3(rate, 1, 1);
            // Places the experience icon left of the text using an estimated 16 units per
            // character plus a 40-unit gap; 1,234/5,000 has 11 characters, so the icon sits 11 / 2
            // * 16 + 40 = 128 units left of the text's x.
            m_objExpIcon.transform.localPosition = new Vector3(m_textExp.transform.localPosition.x - m_textExp.Text.Length / 2f * 16f - 40f, m_objExpIcon.transform.localPosition.y, m_objExpIcon.transform.localPosition.z);
        }

        // Clears all six scores so genres missing from the list show as 0 instead of stale values.
        for (int i = 0; i < radarchart_score.Length; i++)
        {
            radarchart_score[i] = 0;
        }
        for (int i = 0; i < userQuizRecordDataList.Count; i++)
        {
            UserQuizRecordData data = (UserQuizRecordData)userQuizRecordDataList[i];
            // Score is the correct-answer ratio clamped to 0..1; 7 of 10 gives 0.7, and a genre
            // with no quizzes gives 0 without dividing.
            float score = data.quizCount > 0 ? Mathf.Clamp01((float)data.correctCount / data.quizCount) : 0f;
            // An id that matches no case leaves index at 0, so its score goes to the ANIME slot; a
            // genre listed twice keeps the later score.
            int index = 0;
            switch ((GENRE_ID_SERVER)data.genreId)
            {
              case GENRE_ID_SERVER.ANIME:    index = (int)GENRE_ID_LOCAL.ANIME;       break;
              case GENRE_ID_SERVER.BUNKEI:   index = (int)GENRE_ID_LOCAL.BUNKEI;      break;
              case GENRE_ID_SERVER.RIKEI:    index = (int)GENRE_ID_LOCAL.RIKEI;       break;
              case GENRE_ID_SERVER.ZATSUGAKU:index = (int)GENRE_ID_LOCAL.ZATSUGAKU;   break;
              case GENRE_ID_SERVER.SPORTS:   index = (int)GENRE_ID_LOCAL.SPORTS;      break; 
              case GENRE_ID_SERVER.GEINO:    index = (int)GENRE_ID_LOCAL.GEINO;       break;
            }
            radarchart_score[index] = score;
        }
        // Shows the leader card art, a frame chosen by attribute and rarity, and the extra effect
        // only for rarity 9 or more.
        icon_chara.renderer.material.mainTexture = leader_chara_texture;
        Cards.ReplaceFrame(icon_frame.GetComponent<exSprite>(),leader_card_attr,leader_chara_rarity);
        icon_ss_card_effect.SetActive(leader_chara_rarity >= 9); 
        Debug.Log( _name + "> attr:" + leader_card_attr + " rarity:" + leader_chara_rarity );

        // Starting with y scale 0 makes the popup unfold vertically; iTween calls
        // OnOpenAnimComplete on this object when the 0.3 second tween ends.
        this.gameObject.transform.localScale = new Vector3(1, 0, 1);
        iTween.ScaleTo(this.gameObject, iTween.Hash
        (
            "scale", Vector3.one,
            "islocal", true,
            "easetype", iTween.EaseType.easeInOutQuad,
            "time", 0.3f,
            "oncomplete", "OnOpenAnimComplete"
        ));
        // The text field always starts hidden; it opens through the comment or message buttons.
        obj_text_field.SetActive(false);
        
        // 好きな項目のスプライトを表示する
        foreach( exSprite sprite in this.bestGenreSprites )
        {
        	sprite.gameObject.SetActive( false );
        }
        // A bestGenreId outside the sprite range, e.g. -1, leaves every favourite-genre sprite
        // hidden.
        if( bestGenreId >= 0 && bestGenreId < this.bestGenreSprites.Length )
        {
        	this.bestGenreSprites[ bestGenreId ].gameObject.SetActive( true );
        }

        // Masks the menu behind the popup and turns off swiping on it; Close undoes both.
        FaderManager.GetInstance().FadeOut_MaskingMenu(null);
        EX2D_SwipeController.SetEnable(false, this.gameObject);
    }

    private void OnOpenAnimComplete()
    {
        // EXEC turns the main buttons on only now, after the open animation.
        SetState(STATE.EXEC);
        for (int i = 0; i < radarchart_score.Length; i++)
        {
            // Angle 60 * i puts icon 0 straight up (sin 0 = 0, cos 0 = 1) and steps clockwise by
            // 60 degrees; the radius is the score mapped between length_min and length_max.
            float x = DEGSIN(60 * i) * ( ( radarchart_length_max - radarchart_length_min )* radarchart_score[i] + radarchart_length_min);
            float y = DEGCOS(60 * i) * ( ( radarchart_length_max - radarchart_length_min )* radarchart_score[i] + radarchart_length_min);
            // Each icon is reset to the centre first, keeping its z, so the tween always grows
            // outward from the origin.
            radarchart_icon[i].gameObject.transform.localPosition = new Vector3(0, 0, radarchart_icon[i].gameObject.transform.localPosition.z);
            // Only icon 0's tween calls OnRaderChartUpdate; all six tweens share duration and
            // easing, so rebuilding on its updates keeps the polygon in step with every icon.
            iTween.MoveTo(
                radarchart_icon[i].gameObject,
                iTween.Hash
                (
                    "x", x,
                    "y", y,
                    "islocal", true,
                    "time", radarchart_anim_time_sec,
                    "onupdate", i==0 ? "OnRaderChartUpdate" : string.Empty,
                    "onupdatetarget", this.gameObject,
                    "easetype", iTween.EaseType.easeOutQuad
                ));
        }
    }

    private void OnRaderChartUpdate()
    {

        if (radarchart_graph != null)
        {
            // Clear drops the previous arrays before the new vertices are assigned, so no old
            // triangle index can point past the new vertex list.
            var mesh = radarchart_graph.GetComponent<MeshFilter>().mesh;
            mesh.Clear();

            // Vertex 0 is the centre and vertices 1 to 6 follow icons 0 to 5, each shifted by the
            // same fixed x and y offset and with z halved.
            mesh.vertices = new Vector3[] {
                            new Vector3(0, 0, 0),
                            new Vector3((radarchart_icon[0].gameObject.transform.localPosition.x - 11.27f), (radarchart_icon[0].gameObject.transform.localPosition.y - 1.52f), (radarchart_icon[0].gameObject.transform.localPosition.z / 2)),
                            new Vector3((radarchart_icon[1].gameObject.transform.localPosition.x - 11.27f), (radarchart_icon[1].gameObject.transform.localPosition.y - 1.52f), (radarchart_icon[1].gameObject.transform.localPosition.z / 2)),
                            new Vector3((radarchart_icon[2].gameObject.transform.localPosition.x - 11.27f), (radarchart_icon[2].gameObject.transform.localPosition.y - 1.52f), (radarchart_icon[2].gameObject.transform.localPosition.z / 2)),
                            new Vector3((radarchart_icon[3].gameObject.transform.localPosition.x - 11.27f), (radarchart_icon[3].gameObject.transform.localPosition.y - 1.52f), (radarchart_icon[3].gameObject.transform.localPosition.z / 2)),
                            new Vector3((radarchart_icon[4].gameObject.transform.localPosition.x - 11.27f), (radarchart_icon[4].gameObject.transform.localPosition.y - 1.52f), (radarchart_icon[4].gameObject.transform.localPosition.z / 2)),
                            new Vector3((radarchart_icon[5].gameObject.transform.localPosition.x - 11.27f), (radarchart_icon[5].gameObject.transform.localPosition.y - 1.52f), (radarchart_icon[5].gameObject.transform.localPosition.z / 2))
            };

            // Colors and uv need one entry per vertex, seven in all.
            mesh.colors = new Color[] {
                        Color.white,
                        Color.white,
                        Color.white,
                        Color.white,
                        Color.white,
                        Color.white,
                        Color.white
            };

            mesh.uv = new Vector2[] {
                         Vector2.zero,
                         Vector2.one,
                         Vector2.one,
                         Vector2.one,
                         Vector2.one,
                         Vector2.one,
                         Vector2.one
            };

            // Six triangles fan out from the centre, the last one (0, 6, 1) closing the hexagon;
            // they are assigned after the vertices so every index is valid.
            mesh.triangles = new int[] {
                       0, 1, 2,
                       0, 2, 3,
                       0, 3, 4,
                       0, 4, 5,
                       0, 5, 6,
                       0, 6, 1
            };

        }
    }

    public void Close()
    {
        // Ignored once DISABLE; while in CLOSE this test still passes, so a repeated call restarts
        // the shrink tween.
        if (!isEnable())
        {
            return;
        }
        // CLOSE turns every button off through SetState's default branch.
        SetState(STATE.CLOSE);
        this.gameObject.transform.localScale = Vector3.one;
        iTween.ScaleTo(this.gameObject, iTween.Hash
        (
            "scale", Vector3.zero,
            "islocal", true,
            "time", 0.2f,
            "oncomplete", "OnCloseAnimComplete"
        ));
        FaderManager.GetInstance().FadeIn_MaskingMenu(null);
        // Restores the mask and swiping that the private Open turned off.
        EX2D_SwipeController.SetEnable(true, this.gameObject);
    }

    private void OnCloseAnimComplete()
    {
        // DISABLE is set before Destroy so isEnable is false at once; Unity destroys the object at
        // the end of the frame, so the close callback below still runs.
        SetState(STATE.DISABLE);
        UnityEngine.Object.Destroy(this.gameObject);
        if (onCloseCompleteDelegate != null)
        {
            onCloseCompleteDelegate();
        }
    }

    /// <summary>
    /// NONE hides both objects of a pair, ENABLE shows only the active one and DISABLE only the
    /// greyed one; MESSAGE has a single object, so DISABLE and NONE both hide it.
    /// </summary>
    public void SetButton(BUTTON_TYPE _button_type, BUTTON_STATE _button_state)
    {
        // 応援ボタン
        switch (_button_type)
        {
        case BUTTON_TYPE.CHEER:
            button_cheer_enable.SetActive(_button_state == BUTTON_STATE.ENABLE);
            button_cheer_disable.SetActive(_button_state == BUTTON_STATE.DISABLE);
            break;
        case BUTTON_TYPE.MESSAGE:
            button_send_message.SetActive(_button_state == BUTTON_STATE.ENABLE);
            break;
        case BUTTON_TYPE.FOLLOW:
            button_follow_enable.SetActive(_button_state == BUTTON_STATE.ENABLE);
            button_follow_disable.SetActive(_button_state == BUTTON_STATE.DISABLE);
            break;
        case BUTTON_TYPE.FOLLOW_REMOVE:
            button_follow_remove_enable.SetActive(_button_state == BUTTON_STATE.ENABLE);
            button_follow_remove_disable.SetActive(_button_state == BUTTON_STATE.DISABLE);
            break;
        }
    }

    private void OnLineAnimUpdate()
    {
    }

    private void OnPressedOK(EX2D_Button button)
    {
        // Closing is accepted only in EXEC, so it does nothing while the text field, a dialog or a
        // request is in progress.
        if (state != STATE.EXEC)
        {
            return;
        }
        Close();
    }

#region[実績ボタン押下時]

    private void OnPressedAchievement(EX2D_Button button)
    {
        // Runs in any state, since it does not check state.
        GooglePlayGameService.GetInstance().ShowAchievements();
    }

#endregion


    private void OnPressedCheerEnable(EX2D_Button button)
    {        
        // Taps are dropped while FriendManager is not READY.
        if (FriendManager.GetInstance().GetState() != FriendManager.STATE.READY)
        {
            return;
        }
        SoundManager.GetInstance().Play(SoundManager.SE.Decide);
		// OpenParam views pass name, id and ban flag; FriendData views pass the whole record.
		if( isUseOpenParam ){
	        FriendManager.GetInstance().RequestSendGreeting(m_friendParam.name, m_friendParam.userId,m_friendParam.isBan, OnSendGreetingComplete);
		}else{
	        FriendManager.GetInstance().RequestSendGreeting(friend_data, false, OnSendGreetingComplete);
		}
    }

    private void OnSendGreetingComplete(int result, int pointTotal)
    {
        // ボタン有効化
        if (result >= 0)
        {
            // Any non-negative result greys the cheer button; the delegate below is called for
            // every result, failures included.
            SetButton(BUTTON_TYPE.CHEER, BUTTON_STATE.DISABLE);
        }

        if (onCheerDelegate != null)
        {
            onCheerDelegate(result, pointTotal);
        }
    }

    private void OnPressedFollowEnable(EX2D_Button button)
    {
        if (FriendManager.GetInstance().GetState() != FriendManager.STATE.READY)
        {
            return;
        }
        SoundManager.GetInstance().Play(SoundManager.SE.Decide);
		if( isUseOpenParam ){
	        FriendManager.GetInstance().RequestAddFollowUser(m_friendParam.name, m_friendParam.userId, m_friendParam.isBan, OnAddFollowUserComplete);
		}else{
	        FriendManager.GetInstance().RequestAddFollowUser(friend_data, OnAddFollowUserComplete);
		}
    }

    private void OnAddFollowUserComplete(int result, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData, ArrayList friendFollowStatusDataList)
    {
        // Only a positive result updates the buttons; zero or negative just forwards to the
        // delegate.
        if (result > 0)
        {
            // Only the first status entry is read, so the list must be non-empty whenever the
            // result is positive.
            friend_follow_status_data = (FriendFollowStatusData)friendFollowStatusDataList[0];
            // ボタン有効化
            SetButton(BUTTON_TYPE.FOLLOW, BUTTON_STATE.DISABLE);
            // Cheer is enabled only if this user has not been greeted yet; otherwise it keeps its
            // previous state.
            if (!friend_follow_status_data.isGreeting)
            {
                SetButton(BUTTON_TYPE.CHEER, BUTTON_STATE.ENABLE);
            }
            // Messaging and the mutual mark depend on whether the user follows back.
            SetButton(BUTTON_TYPE.MESSAGE, friend_follow_status_data.isFollower ? BUTTON_STATE.ENABLE : BUTTON_STATE.DISABLE);
            obj_mutual.SetActive(friend_follow_status_data.isFollower);
        }

        if (onFollowOnDelegate != null)
        {
            onFollowOnDelegate(result, userStatusData, friendTotalNumData, friendFollowStatusDataList);
        }
    }

    private void OnPressedFollowRemoveEnable(EX2D_Button button)
    {
        if (FriendManager.GetInstance().GetState() != FriendManager.STATE.READY)
        {
            return;
        }
        SoundManager.GetInstance().Play(SoundManager.SE.Decide);

		if( isUseOpenParam ){
	        FriendManager.GetInstance().RequestDeleteFollowUser(m_friendParam.name, m_friendParam.userId, OnDeleteFollowUserComplete);
		}else{
            FriendManager.GetInstance().RequestDeleteFollowUser(friend_data, OnDeleteFollowUserComplete);
		}
    }

    private void OnDeleteFollowUserComplete(int result, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData)
    {
        // After a positive result the cheer and message actions are shut, since both need an
        // active follow.
        if (result > 0)
        {
            // ボタン有効化
            SetButton(BUTTON_TYPE.FOLLOW_REMOVE, BUTTON_STATE.DISABLE);
            SetButton(BUTTON_TYPE.CHEER, BUTTON_STATE.DISABLE);
            SetButton(BUTTON_TYPE.MESSAGE, BUTTON_STATE.DISABLE);
            obj_mutual.SetActive(false);
        }

        if (onFollowOffDelegate != null)
        {
            onFollowOffDelegate(result, userStatusData, friendTotalNumData);
        }
    }

    private void OnPressedMessage(EX2D_Button button)
    {
        // SEND blocks all buttons while the age check runs; a negative result returns to EXEC,
        // otherwise the text field opens in TEXT_FIELD.
        SetState(STATE.SEND);
        Game.User.Info.CheckAge((result) =>
        {
            if (result < 0)
            {
                SetState(STATE.EXEC);
                return;
            }

            this.obj_text_field.SetActive(true);
            SetState(STATE.TEXT_FIELD);
        });
    }

    private void OnPressedInviteCode(EX2D_Button button)
    {
        // INVITE blocks the popup's buttons until the invite dialog's callback sets EXEC again.
        SetState(STATE.INVITE);

        var obj = Instantiate(Resources.Load("Prefabs/Friend/FriendInvoke")) as GameObject;
        // Parented to this popup slightly in front along z, so destroying the popup also destroys
        // it.
        obj.transform.parent		= base.transform;
        obj.transform.localPosition = new Vector3(0, 0, -10);
        // The reward type comes from PlayersStatus, not from the displayed profile.
        int type = EL_Singleton<PlayersStatus>.GetInstance().EnableInviteReward;
        obj.GetComponent<FriendInvoke>().Open(type, delegate (){
            SetState(STATE.EXEC);
        });
    }

    private void OnPressedComment(EX2D_Button button)
    {
        // Opens the comment editor directly; unlike the message path there is no age check.
        this.obj_text_field.SetActive(true);
        SetState(STATE.TEXT_FIELD);
    }

    private void OnPressedTextFieldClose(EX2D_Button button)
    {
        TextFieldClose();
    }

    private void TextFieldClose()
    {
        // Only valid from TEXT_FIELD; OnTextFieldComplete sets that state first so this guard
        // passes.
        if (state != STATE.TEXT_FIELD)
            return;
        this.obj_text_field.SetActive(false);
        SetState(STATE.EXEC);
    }

    private void OnPressedTextFieldSend(EX2D_Button button)
    {
        // Ignored unless the text field is open and idle in TEXT_FIELD.
        if (state != STATE.TEXT_FIELD)
            return;
        switch (type)
        {
            case TYPE.FRIEND:
                // An empty message plays the cancel sound and stays in TEXT_FIELD.
                if (text_input.Length <= 0)
                {
                    SoundManager.GetInstance().Play(SoundManager.SE.Cancel);
                    return;
                }
                SoundManager.GetInstance().Play(SoundManager.SE.Decide);
                // SEND blocks the buttons until the dialog's close callback runs.
                SetState(STATE.SEND);

                Instantiate(Resources.Load("Prefabs/System/Dialog"));
                DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE.YESNO, null, GameString.GetString("FRIEND_MESSAGE_CONF"));
                DialogManager.GetInstance().SetAutoDestroy(true);
                DialogManager.GetInstance().SetOnCloseCompleteDelegate(OnMessageConfirmComplete);
                break;
            case TYPE.MYSELF:
                // The comment path has no empty check, so an empty comment reaches the confirm
                // dialog.
                SoundManager.GetInstance().Play(SoundManager.SE.Decide);
                SetState(STATE.SEND);
                Instantiate(Resources.Load("Prefabs/System/Dialog"));
                DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE.YESNO, null, GameString.GetString("PROFILE_COMMENT_CONF"));
                DialogManager.GetInstance().SetAutoDestroy(true);
                DialogManager.GetInstance().SetOnCloseCompleteDelegate(OnCommentConfirmComplete);
                break;
        }
    }

    private void OnMessageConfirmComplete(int result)
    {
        // Any result other than 1 from the YES/NO dialog returns to the open text field with the
        // typed text kept.
        if (result != 1)
        {
            OnTextFieldComplete(0);
            return;
        }
        // requestSendMessage takes an array of ids; here it holds just the viewed user.
        int[] user_ids = new int[1];
		if( isUseOpenParam ){
	        user_ids[0] = m_friendParam.userId;
		}else{
	        user_ids[0] = friend_data.userId;
		}
        NetworkRequestManager.GetInstance().requestSendMessage(user_ids, this.text_input, OnMessageComplete);
        Debug.Log("requestSendMessage");
    }

    private void OnMessageComplete(int result)
    {
        Debug.Log("OnMessageComplete:" + result);
        // On a negative result the text is kept and the field stays open after the error dialog,
        // since OnTextFieldComplete closes only on positive results.
        if (result < 0)
        {
            Debug.LogError("Fatal error:" + result);
            Instantiate(Resources.Load("Prefabs/System/Dialog"));
            DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE.OK, null, GameString.GetString("FRIEND_MESSAGE_ERROR"));
            DialogManager.GetInstance().SetAutoDestroy(true);
            DialogManager.GetInstance().SetOnCloseCompleteDelegate((int _result) => {
                OnTextFieldComplete(result);
            });
            return;
        }
        Instantiate(Resources.Load("Prefabs/System/Dialog"));
        DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE.OK, null, GameString.GetString("FRIEND_MESSAGE_SUCCESS"));
        DialogManager.GetInstance().SetAutoDestroy(true);
        // Text is cleared on any non-negative result, but the field closes only when the result is
        // above 0.
        DialogManager.GetInstance().SetOnCloseCompleteDelegate((int _result) => {
            this.text_input = string.Empty;
            text_field.Text = string.Empty;
            OnTextFieldComplete(result);
        });
    }

    private void OnCommentConfirmComplete(int result)
    {
        if (result != 1)
        {
            OnTextFieldComplete(0);
            return;
        }
        // Sends the text as the new profile comment; the local copies are updated only after the
        // success dialog closes.
        NetworkRequestManager.GetInstance().requestUserCommentUpdate(this.text_input, OnCommentComplete);
        Debug.Log("requestUserCommentUpdate");
    }

    private void OnCommentComplete(int result)
    {
        Debug.Log("OnCommentComplete:" + result);
        if (result < 0)
        {
            Debug.LogError("Fatal error:" + result);
            Instantiate(Resources.Load("Prefabs/System/Dialog"));
            DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE.OK, null, GameString.GetString("PROFILE_COMMENT_ERROR"));
            DialogManager.GetInstance().SetAutoDestroy(true);
            DialogManager.GetInstance().SetOnCloseCompleteDelegate((int _result) => {
                OnTextFieldComplete(result);
            });
            return;
        }
        Instantiate(Resources.Load("Prefabs/System/Dialog"));
        DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE.OK, null, GameString.GetString("PROFILE_COMMENT_SUCCESS"));
        DialogManager.GetInstance().SetAutoDestroy(true);
        DialogManager.GetInstance().SetOnCloseCompleteDelegate((int _result) => {
            // プレイヤ情報にコメントを登録
            EL_Singleton<PlayersStatus>.GetInstance().Comment = this.text_input;
            this.text_comment.Text = this.text_input;
            this.text_input = string.Empty;
            text_field.Text = string.Empty;
            OnTextFieldComplete(result);
        });
    }

    private void OnTextFieldComplete(int result)
    {
        // Setting TEXT_FIELD first turns the text field buttons back on and lets TextFieldClose's
        // guard pass, which moves to EXEC for results above 0.
        SetState(STATE.TEXT_FIELD);
        if (result > 0)
        {
            TextFieldClose();
        }
    }

    private void OnPressedTextField(EX2D_Button button)
    {
        // TEXT_FIELD_INPUT turns every popup button off while the keyboard is up.
        SetState(STATE.TEXT_FIELD_INPUT);
        obj_keyboard = (UnityEngine.GameObject)(UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Keyboard")));
        obj_keyboard.transform.parent = this.obj_text_field.transform;
        obj_keyboard.transform.localPosition = Vector3.zero;

        // The self view is limited by the profile comment length, the friend view by the message
        // length.
        int max_length = type == TYPE.MYSELF ? Consts.PROFILE_COMMENT_LENGTH_MAX : Consts.FRIEND_MESSAGE_LENGTH_MAX;

        // キーボード開く
        var info = new Keyboard.OpenInfo()
        {
            default_text = this.text_input,
            text_length_max = max_length,
            multiline = true,
        };
        // Whatever the keyboard result, the returned text becomes the new input and the keyboard
        // object is destroyed.
        obj_keyboard.GetComponent<Keyboard>().Open(info, (Keyboard.RESULT result, string _text) => {
            SetState(STATE.TEXT_FIELD);
            this.text_input = _text;
            text_field.Text = _text;
            UnityEngine.Object.Destroy(obj_keyboard);
            obj_keyboard = null;
        });
    }

    private void SetState(STATE _state)
    {
        // State is stored before the switch; the switch only sets ButtonEnable flags, leaving
        // which objects are visible to SetButton.
        this.state = _state;
        switch (this.state)
        {
        // EXEC turns the main actions and close on and the text-field buttons off; both objects of
        // each pair get the same flag.
        case STATE.EXEC:
            button_cheer_enable.GetComponent<EX2D_Button>().ButtonEnable = true;
            button_cheer_disable.GetComponent<EX2D_Button>().ButtonEnable = true;
            button_follow_enable.GetComponent<EX2D_Button>().ButtonEnable = true;
            button_follow_disable.GetComponent<EX2D_Button>().ButtonEnable = true;
            button_follow_remove_enable.GetComponent<EX2D_Button>().ButtonEnable = true;
            button_follow_remove_disable.GetComponent<EX2D_Button>().ButtonEnable = true;
            button_send_message.GetComponent<EX2D_Button>().ButtonEnable = true;
            button_text_field.GetComponent<EX2D_Button>().ButtonEnable = false;
            button_text_field_send.GetComponent<EX2D_Button>().ButtonEnable = false;
            button_text_field_decide.GetComponent<EX2D_Button>().ButtonEnable = false;
            button_comment.GetComponent<EX2D_Button>().ButtonEnable = true;
            button_invite.GetComponent<EX2D_Button>().ButtonEnable = true;
            button_close.GetComponent<EX2D_Button>().ButtonEnable = true;
            break;
        // TEXT_FIELD is the inverse: only the text field buttons respond.
        case STATE.TEXT_FIELD:
            button_cheer_enable.GetComponent<EX2D_Button>().ButtonEnable = false;
            button_cheer_disable.GetComponent<EX2D_Button>().ButtonEnable = false;
            button_follow_enable.GetComponent<EX2D_Button>().ButtonEnable = false;
            button_follow_disable.GetComponent<EX2D_Button>().ButtonEnable = false;
            button_follow_remove_enable.GetComponent<EX2D_Button>().ButtonEnable = false;
            button_follow_remove_disable.GetComponent<EX2D_Button>().ButtonEnable = false;
            button_send_message.GetComponent<EX2D_Button>().ButtonEnable = false;
            button_text_field.GetComponent<EX2D_Button>().ButtonEnable = true;
            button_text_field_send.GetComponent<EX2D_Button>().ButtonEnable = true;
            button_text_field_decide.GetComponent<EX2D_Button>().ButtonEnable = true;
            button_comment.GetComponent<EX2D_Button>().ButtonEnable = false;
            button_invite.GetComponent<EX2D_Button>().ButtonEnable = false;
            button_close.GetComponent<EX2D_Button>().ButtonEnable = false;
            break;
        // Every other state (OPEN, TEXT_FIELD_INPUT, INVITE, SEND, CLOSE, DISABLE) turns all these
        // buttons off.
        default:
            button_cheer_enable.GetComponent<EX2D_Button>().ButtonEnable = false;
            button_cheer_disable.GetComponent<EX2D_Button>().ButtonEnable = false;
            button_follow_enable.GetComponent<EX2D_Button>().ButtonEnable = false;
            button_follow_disable.GetComponent<EX2D_Button>().ButtonEnable = false;
            button_follow_remove_enable.GetComponent<EX2D_Button>().ButtonEnable = false;
            button_follow_remove_disable.GetComponent<EX2D_Button>().ButtonEnable = false;
            button_send_message.GetComponent<EX2D_Button>().ButtonEnable = false;
            button_text_field.GetComponent<EX2D_Button>().ButtonEnable = false;
            button_text_field_send.GetComponent<EX2D_Button>().ButtonEnable = false;
            button_text_field_decide.GetComponent<EX2D_Button>().ButtonEnable = false;
            button_comment.GetComponent<EX2D_Button>().ButtonEnable = false;
            button_invite.GetComponent<EX2D_Button>().ButtonEnable = false;
            button_close.GetComponent<EX2D_Button>().ButtonEnable = false;
            break;
        }
    }

    /// <summary>
    /// 一桁数の調査するメソッド
    /// </summary>
    private int getCommaNum(int val){
        // Counts how many times val can be divided by 1000 and stay above zero: 1234567 gives 2,
        // 999 gives 0, and zero or negative input gives 0.
        int num = 0;
        while(true){
            val /= 1000;
            if(val>0){
                num++;
            }else break;
        }
        return num;
    }

    private void setCommaVal(int val, ref string str){
        // Appends the number with the current culture's group separators, e.g. 12345 as 12,345
        // under an English culture; the caller sees the result through ref.
        str += val.ToString("#,0");
    }

    /// <summary>
    /// Input bundle for the OpenParam overload of Open.
    /// </summary>
    public struct OpenParam
    {
        public int userId;
        public string name;
        public int level;
        public string rankName;
        public string comment;
        public int leaderCardAttr;
        public Texture2D leaderTexture;
        public int leaderHealth;
        public int leaderAttack;
        public int leaderRarity;
        public bool isBan;
        public bool isFollow;
        public bool isFollower;
        public bool isGreeting;
        public bool messagePossibility;
        public int bestGenreId; // 好きな項目ID
        /// <summary>
        /// pvnRecord must hold at least three PvnRecordData entries; quizRecord holds
        /// UserQuizRecordData items.
        /// </summary>
        public ArrayList pvnRecord;
        public ArrayList quizRecord;
    }

    /// <summary>
    /// Progress values for the self view; nowExp and nextExp are relative to the current level's
    /// start.
    /// </summary>
    public class EXP_DATA
    {
        public int nowExp;
        public int nextExp;
        public int nowBP;
        public int nextBP;
        public bool levelMax;
        public bool pvnMax;
    }

    #region enum
    public enum TYPE
    {
        FRIEND,
        MYSELF,
    }
    /// <summary>
    /// Only DISABLE counts as closed for isEnable; every other value blocks new Open calls.
    /// </summary>
    public enum STATE
    {
        DISABLE,
        OPEN,
        EXEC,
        TEXT_FIELD,
        TEXT_FIELD_INPUT,
        INVITE,
        SEND,
        CLOSE,
    }
    public enum BUTTON_TYPE
    {
        CHEER = 0,
        MESSAGE,
        FOLLOW,
        FOLLOW_REMOVE,
    }
    /// <summary>
    /// NONE hides a button pair entirely, unlike DISABLE, which shows its greyed variant.
    /// </summary>
    public enum BUTTON_STATE
    {
        NONE = 0,
        ENABLE,
        DISABLE,
    }
    #endregion
    #region delegate
    /// <summary>
    /// Invoked from OnCloseAnimComplete after Destroy has been requested.
    /// </summary>
    public delegate void OnCloseCompleteDelegate();
    /// <summary>
    /// Receives the greeting result and point total unchanged, success or failure.
    /// </summary>
    public delegate void OnCheerDelegate(int result, int pointTotal);
    public delegate void OnFollowOnDelegate(int result, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData, ArrayList friendFollowStatusDataList);
    public delegate void OnFollowOffDelegate(int result, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData);
    #endregion
}
