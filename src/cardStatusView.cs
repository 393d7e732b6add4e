/*
 * Setup writes every label from a SetupInfo, picks the yes/no or close button row by type, and
 * keeps the info and close callback for later. Close, reached from each of the three answer
 * buttons, reports the result and destroys the window. The awake button instead spawns the
 * CardAwakeDialog prefab from the kept info, wrapped by the optional callbacks given to
 * SetAwakeInfoDialogDelegate.
 */
using UnityEngine;
using System;

/// <summary>
/// The card detail window: shows a card's image, level, stats, skills and evolution; closes with a
/// result (0 close or no, 1 yes where a question is asked) and can open the card's awake dialog.
/// </summary>
public class cardStatusView : MonoBehaviour
{
	public enum TYPE
	{
		NORMAL = 0,
		TUTORIAL,
		GACHA_RESULT,
		GACHA_PREVIEW,
		PICTBOOK,
		HELPER_SELECT,
	}

	public delegate void OnCloseCompleteDelegate( int result );

	public class SetupInfo
	{
		public string name;
		public Texture2D card;
		public Texture2D bigImage;
		public int cardNo;
		public int lv_now;
		public int lv_max;
		public int exp_now;
		public int exp_next;
		public int hp;
		public int atk;
		public int cost;
		public int hpAddition;
		public int atkAddition;
		public int costBoost;
		public int elem;
		public int race;
		public int rarity;
		public int evolNum;
		public int evolMax;
		public string breedName;
		public string skill_1;
		public string skill_1_detail;
		public string skill_2;
		public string skill_2_detail;
		public int skill_2_timing;
		public bool isExtra;
		public SkillData[] awakeSkills;
		public int awakeSkillLevel;
	}

	[SerializeField] private GameObject m_chara;
	[SerializeField] private SysFontText m_nameText;
	[SerializeField] private SysFontText m_breedText;
	[SerializeField] private exSpriteFont m_lvLabel;
	[SerializeField] private exSpriteFont m_expLabel;
	[SerializeField] private exSpriteFont m_hpLabel;
	[SerializeField] private exSpriteFont m_atkLabel;
	[SerializeField] private exSpriteFont m_costLabel;
	[SerializeField] private exSpriteFont m_evolLabel;
	[SerializeField] private SysFontText m_skill1Text;
	[SerializeField] private SysFontText m_skill1DetailText;
	[SerializeField] private SysFontText m_skill2Text;
	[SerializeField] private SysFontText m_skill2DetailText;
	[SerializeField] private SysFontText m_messageText;
	[SerializeField] private GameObject m_closeButtons;
	[SerializeField] private GameObject m_yesNoButtons;
	[SerializeField] private GameObject m_awakeButton;

	private SetupInfo m_info;
	private OnCloseCompleteDelegate m_onClose;
	private Action m_onOpenAwakeInfo;
	private Action m_onCloseAwakeInfo;

	// A value below 0 is not known (e.g. a card not owned) and shows as "-".
	static string Num( int value )
	{
		// For example, lv_now 12 and lv_max -1 show as "12/-"; cost and evolution skip this and
		// print raw numbers.
		return value < 0 ? "-" : value.ToString();
	}

	static void SetLabel( exSpriteFont label, string text )
	{
		label.text = text;
		label.Commit();
	}

	public void Setup( SetupInfo info, OnCloseCompleteDelegate onClose, TYPE type, string message = null )
	{
		m_info = info;
		m_onClose = onClose;

		// The big image is preferred, and the card texture is used when there is none.
		m_chara.renderer.material.mainTexture = info.bigImage != null ? info.bigImage : info.card;
		m_nameText.Text = info.name;
		m_breedText.Text = info.breedName;
		SetLabel( m_lvLabel, Num( info.lv_now ) + "/" + Num( info.lv_max ) );
		SetLabel( m_expLabel, Num( info.exp_now ) + "/" + Num( info.exp_next ) );
		// hp 1500 with hpAddition 200 shows "1500+200"; an addition of 0 or less is left out.
		SetLabel( m_hpLabel, info.hp + ( info.hpAddition > 0 ? "+" + info.hpAddition : "" ) );
		SetLabel( m_atkLabel, info.atk + ( info.atkAddition > 0 ? "+" + info.atkAddition : "" ) );
		SetLabel( m_costLabel, info.cost.ToString() );
		SetLabel( m_evolLabel, info.evolNum + "/" + info.evolMax );
		m_skill1Text.Text = info.skill_1;
		m_skill1DetailText.Text = info.skill_1_detail;
		m_skill2Text.Text = info.skill_2;
		m_skill2DetailText.Text = info.skill_2_detail;

		// Only the tutorial asks a question; its text comes with the call.
		bool isQuestion = ( type == TYPE.TUTORIAL );
		m_yesNoButtons.SetActive( isQuestion );
		m_closeButtons.SetActive( !isQuestion );
		m_messageText.Text = message ?? string.Empty;
		// The awake button appears only when the skill array is not empty.
		m_awakeButton.SetActive( info.awakeSkills != null && info.awakeSkills.Length > 0 );
	}

	public void SetAwakeInfoDialogDelegate( Action onOpen, Action onClose )
	{
		m_onOpenAwakeInfo = onOpen;
		m_onCloseAwakeInfo = onClose;
	}

	void OnCloseButton( EX2D_Button button )
	{
		Close( 0 );
	}

	void OnYesButton( EX2D_Button button )
	{
		Close( 1 );
	}

	void OnNoButton( EX2D_Button button )
	{
		Close( 0 );
	}

	void OnAwakeButton( EX2D_Button button )
	{
		// The open callback runs before the dialog exists and the close one when the dialog
		// reports closing; this window stays open throughout.
		if( m_onOpenAwakeInfo != null ) m_onOpenAwakeInfo();
		GameObject obj = (GameObject)Instantiate( Resources.Load( "Prefabs/Card/CardAwakeDialog" ) );
		// Reads the info kept by Setup, so Setup must have run before this button is pressed.
		obj.GetComponent<CardAwakeDialog>().Open( m_info.name, m_info.awakeSkills, m_info.awakeSkillLevel, () => {
			if( m_onCloseAwakeInfo != null ) m_onCloseAwakeInfo();
		} );
	}

	void Close( int result )
	{
		// The result goes out before Destroy, which Unity carries out only after the current
		// update loop.
		if( m_onClose != null ) m_onClose( result );
		Destroy( gameObject );
	}
}
