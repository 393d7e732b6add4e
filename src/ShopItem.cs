/*
 * One purchasable entry in a scrolling shop list. It shows the item name and tax-included price,
 * each written to both a text and its shadow copy. A press passes the item's PurchaseItemData to
 * the callback given in Init. Init also picks which of two buttons is visible by comparing the
 * player's VIP level with the item's required level, and the locked variant is always left
 * disabled.
 */
using UnityEngine;

public class ShopItem : ScrollListItem
{
	[SerializeField]
	private SysFontText m_nameText = null;

	[SerializeField]
	private SysFontText m_nameTextShadow = null;

	[SerializeField]
	private SysFontText m_valueText = null;

	[SerializeField]
	private SysFontText m_valueTextShadow = null;

	[SerializeField]
	private EX2D_Button m_buyButton = null;

	[SerializeField]
	private EX2D_Button m_buyLockButton = null;

	[SerializeField]
	private exSprite m_icon = null;

	[SerializeField]
	private GameObject m_iconDownload = null;
		

#region PrivateMembers
	[SerializeField]
	private PurchaseItemData m_purchaseItemData = null;
	
	[SerializeField]
	private int m_itemIndex = 0;

#endregion

	public System.Action<PurchaseItemData> onBuyButtonClickCallback = null;

	public void Init(int index, PurchaseItemData data, System.Action<PurchaseItemData> callback)
	{
		m_itemIndex = index;
		m_purchaseItemData = data;
		onBuyButtonClickCallback = callback;

		SetMessage(data);
		// Exactly one of the two buttons is active. With needVipLevel 2, VIP level 2 shows the buy
		// button and VIP level 1 shows the locked one.
		m_buyButton.gameObject.SetActive(PlayersStatus.GetInstance().VipLevel >= m_purchaseItemData.needVipLevel);
		m_buyLockButton.gameObject.SetActive(PlayersStatus.GetInstance().VipLevel < m_purchaseItemData.needVipLevel);
		m_buyLockButton.ButtonEnable = false;
	}

	public void SetEnable(bool isEnable){
		// Only the normal buy button is affected; the locked button stays disabled.
		this.m_buyButton.ButtonEnable = isEnable;
	}

	public void SetIcon(exSprite icon)
	{
		m_icon = icon;
	}

	public void SetDownloadIcon(Texture texture)
	{
	}

	public void SetMessage(PurchaseItemData data)
	{
		// The price is inserted into a localized format string, and the same string goes to both
		// the text and its shadow.
		string priceString = string.Format(GameString.GetString("ITEM_PRICE_FORMAT_IN_TAX"), data.priceIncludeTax);
		
		m_nameText.Text = data.name;
		m_nameTextShadow.Text = data.name;
		m_valueText.Text = priceString;
		m_valueTextShadow.Text = priceString;
	}

	public void ClearMessage()
	{
		m_nameText.Text = string.Empty;
		m_nameTextShadow.Text = string.Empty;
		m_valueText.Text = string.Empty;
		m_valueTextShadow.Text = string.Empty;
	}

	public void OnButtonPressed_Item(EX2D_Button button)
	{
		Debug.Log("OnButtonPressed" + m_itemIndex);
		// Passes the data stored by Init, so the receiver knows which item was chosen.
		onBuyButtonClickCallback(m_purchaseItemData);
	}
}
