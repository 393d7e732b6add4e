/*
 * Binds one gacha entry in a list. SetInfo stores the gacha id, token, reference id and press
 * handler. The box overload also swaps in a greyed, disabled button when the box is empty or the
 * player lacks the points it costs. Update rewrites the box progress text every frame when that
 * text is assigned. Presses forward the stored id and token to the handler, with 0 for the gacha
 * button and 1 for the list button.
 */
using UnityEngine;

public class GachaList : MonoBehaviour {
	private Consts.GACHA_ID gacha_id = Consts.GACHA_ID.FRIEND;
	private string				m_token = string.Empty;

	System.Action<Consts.GACHA_ID, string, int> onPressedDelegate;

	[SerializeField]
	exSpriteFont	m_gacha_boxprogress_text = null;

	[SerializeField]
	EX2D_Button		m_gacha_button      = null;

	[SerializeField]
	EX2D_Button		m_gacha_button_gray = null;

	int refGachaId = 0;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if(m_gacha_boxprogress_text!=null)
		{
			GachaBoxData data =  EL_Singleton<GameManager>.GetInstance().GetBoxGachaData();
			// Shows remaining and total cards: total 100 with 30 taken formats as 70 and 100. Each
			// "@@" in the localized string becomes two line breaks.
			m_gacha_boxprogress_text.text = string.Format(GameString.GetString("GACHA_BOX_CARD_COUNT"),data.inboxTotalNum-data.inboxGetNum,data.inboxTotalNum).Replace("@@","\n\n");
			m_gacha_boxprogress_text.Commit();
		}
	}

	public void SetInfo(GachaData data, System.Action<Consts.GACHA_ID, string, int> handler)
	{
		gacha_id = (Consts.GACHA_ID)data.id;
		m_token  = data.token;
		onPressedDelegate = handler;
		refGachaId = data.refGachaId;
	}
	
	public void SetInfo(GachaData data, GachaBoxData boxData, System.Action<Consts.GACHA_ID, string, int> handler)
	{
		gacha_id = (Consts.GACHA_ID)data.id;
		m_token  = data.token;
		onPressedDelegate = handler;
		refGachaId = data.refGachaId;

		// Disabled when no cards remain (remaining below 1) or when box points are below the cost
		// of one draw.
		if(boxData.inboxTotalNum-boxData.inboxGetNum<1 || EL_Singleton<PlayersStatus>.GetInstance().GachaBoxPoint < EL_Singleton<GachaManager>.GetInstance().GachaBoxCost())
		{
			m_gacha_button.ButtonEnable       = false;
			m_gacha_button.gameObject.SetActive(false);
			m_gacha_button_gray.gameObject.SetActive(true);
			m_gacha_button_gray.ButtonEnable = false;
		}
		else
		{
			m_gacha_button.ButtonEnable       = true;
			m_gacha_button.gameObject.SetActive(true);
			m_gacha_button_gray.gameObject.SetActive(false);
		}
	}

	void OnPressed( EX2D_Button button )
	{
		if(onPressedDelegate != null)
		{
			// A button named "PremiumFriend" sends PREMIUM_FRIEND in place of the stored id.
			if(button.name.Equals("PremiumFriend"))
			{
				onPressedDelegate(Consts.GACHA_ID.PREMIUM_FRIEND, m_token, 0);
			}
			else
			{
				onPressedDelegate(gacha_id, m_token, 0);
			}
		}
	}
	void OnListPressed( EX2D_Button button )
	{
		if(onPressedDelegate != null)
		{
			// The third argument is 1 here and 0 in OnPressed, so the handler can tell list
			// presses apart.
			onPressedDelegate(gacha_id, m_token, 1);
		}
	}

	void OnOpenDialog() {

	}

	void OnCloseDialog() {

	}
}
