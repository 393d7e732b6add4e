/*
 * Main shop screen, kept as a singleton, showing the card count, a crystal badge and buttons to
 * buy crystals, raise the card limit and recover. Init sets it up: it clears the block flag,
 * writes the card text, shows the top and bottom menus, places a background prefab at local z 100
 * and sets the badge. The card-limit and recovery buttons each open an OK/Cancel confirmation and,
 * on OK, call requestUsingCrystal with a different numeric argument. The server result then
 * selects a success, shortage, limit or error dialog. A shortage offers to open the purchase list,
 * and any unlisted result goes to the fatal scene once the retry-only error dialog closes.
 */
using UnityEngine;

public class ShopMain : EL_Singleton<ShopMain>
{
	private GameObject shopContainer = null;

	[SerializeField]
	private GameObject m_rootObj = null;
	
	/// <summary>
	/// Every button handler checks this first and ignores the press while it is true.
	/// </summary>
	private bool m_isBlock = false;

	[SerializeField] private exSpriteFont m_cardText;

	/// <summary>
	/// Badges indexed by shopStatus - 1; at most one of them is enabled at a time.
	/// </summary>
	[SerializeField] private exSprite[] m_crystalBadge;
	[SerializeField] private exSprite m_crystalBadgeRight;


	protected override void Initialize()
	{

	}

	public void Init()
	{
		m_isBlock = false;
		SetCardText();

		GameManager.GetInstance().InvokeTopMenu(true);
		GameManager.GetInstance().InvokeBottomMenu(BottomMenuManager.ID.SHOP,false);

		// 背景
		GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Card/CardBack"));
		obj.transform.parent = this.gameObject.transform;
		obj.transform.localPosition = new Vector3(0f, 0f, 100f);
		obj.transform.localScale = Vector3.one;
		SetCrystalBadge();
	}

	private void SetCrystalBadge()
	{
		// A null or empty badge array leaves all badges, including the right one, untouched.
		if(m_crystalBadge != null)
		{
			if(m_crystalBadge.Length > 0)
			{
				int shopStatus = PlayersStatus.GetInstance().shopStatus;
				// With shopStatus 2 and three badges, only index 1 and the right badge are
				// enabled. A status of 0 or above the array length disables every badge, including
				// the right one.
				if(shopStatus > 0 && shopStatus <= m_crystalBadge.Length){
					for (int i = 0; i < m_crystalBadge.Length; ++i)
					{
						int id = shopStatus - 1;
						if(i == id)
						{
							m_crystalBadge[i].enabled = true;
						}
						else
						{
							m_crystalBadge[i].enabled = false;
						}
					}
					m_crystalBadgeRight.enabled = true;
				}else{
					for(int i = 0; i < m_crystalBadge.Length; ++i)
					{
						m_crystalBadge[i].enabled = false;
					}
					m_crystalBadgeRight.enabled = false;
				}
			}
		}
	}

	private void Close()
	{
		// Closing destroys the whole shop object, including the background and any purchase list
		// parented under it.
		GameObject.Destroy(this.gameObject);
	}


#region EventListener
	/// <summary>
	/// 閉じるボタン押下
	/// </summary>
	/// <param name="btn">Button.</param>
	private void OnClose(EX2D_Button btn)
	{
		if (m_isBlock) return;

		Close();
	}

	/// <summary>
	/// 購入ボタン押下
	/// </summary>
	/// <param name="btn">Button.</param>
	private void OnBuy(EX2D_Button btn)
	{
		if (m_isBlock) return;

		OpenShopDialog();
	}

	/// <summary>
	/// カード上限UPボタン押下
	/// </summary>
	/// <param name="btn">Button.</param>
	private void OnCardUp(EX2D_Button btn)
	{
		if (m_isBlock) return;

		RequestCardUp();
	}

	/// <summary>
	/// 回復ボタン押下
	/// </summary>
	/// <param name="btn">Button.</param>
	private void OnRecover(EX2D_Button btn)
	{
		if (m_isBlock) return;
		
		RequestRecover();
	}
#endregion EventListener
	


	/// <summary>
	/// カード上限UPシーケンス開始
	/// </summary>
	private void RequestCardUp()
	{
		//		限界開放ボタンを選択すると、
		//「カード所持数をアップさせますか？」
		//と確認ダイアログを開きます。

		string title = GameString.GetString("CARD_LIMIT_UP_DIALOG_TITLE");
		// The confirmation body shows the player's current crystal count.
		string body = string.Format(GameString.GetString("CARD_LIMIT_UP_DIALOG_BODY"), PlayersStatus.GetInstance().Crystal);
		
		GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
		DialogManager.GetInstance().SetDialogInfo(DialogManager.OK_CANCEL, title, body);
		DialogManager.GetInstance().SetAutoDestroy(true);
		DialogManager.GetInstance().SetOnCloseCompleteDelegate((int ret) =>
		                                                       {
			if (ret == DialogManager.DIALOG_RESULT_OK)
			{
				// This class sends argument 2 for the card-limit raise and 3 for recovery; any
				// close other than OK sends nothing.
				NetworkRequestManager.GetInstance().requestUsingCrystal(2, OnCardUpComplete);
			}
		});
	}

	/// <summary>
	/// カード回復シーケンス開始
	/// </summary>
	private void RequestRecover()
	{
		GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
		DialogManager.GetInstance().SetDialogInfo(DialogManager.OK_CANCEL, null, string.Format(GameString.GetString("SHOP_RECOVER_CHECK"), PlayersStatus.GetInstance().Crystal));
		DialogManager.GetInstance().SetAutoDestroy(true);
		DialogManager.GetInstance().SetOnCloseCompleteDelegate((int ret) =>
		                                                       {
			if (ret == DialogManager.DIALOG_RESULT_OK)
			{
				NetworkRequestManager.GetInstance().requestUsingCrystal(3, OnRecoverComplete);
			}
		});
	}

	private void OnRecoverComplete(int result, UserStatusData userStatusData)
	{
		// Unlike OnCardUpComplete, a result of 0 counts as success here.
		if(result >= 0)
		{
			// The returned status is applied before the success dialog and sound.
			PlayersStatus.GetInstance().SetUserStatusData(userStatusData, true);
			
			GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			DialogManager.GetInstance().SetDialogInfo(DialogManager.SINGLE,  null, GameString.GetString("STAGE_HEAL_MP"));
			DialogManager.GetInstance().SetAutoDestroy(true);
			
			SoundManager.GetInstance().Play(SoundManager.SE.Recovery);
		}
		else if(result == -1)
		{
			//ダイアログ【「王様パワー」が足りません。クリスタルショップへ行きますか？】 OK/キャンセルボタン
			//【OK】ショップを開きます。
			
			GameObject obj3 = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			DialogManager.GetInstance().SetDialogInfo(DialogManager.OK_CANCEL, null, GameString.GetString("STAGE_NO_CRYSTAL"));
			DialogManager.GetInstance().SetAutoDestroy(true);
			DialogManager.GetInstance().SetOnCloseCompleteDelegate((int ret) =>
			                                                       {
				if (ret == DialogManager.DIALOG_RESULT_OK)
				{
					OpenShopDialog();
				}
			});
		}
		else if(result == -3)
		{
			//ダイアログ【すでに「魔力」は満タンです。】
			GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			DialogManager.GetInstance().SetDialogInfo(DialogManager.SINGLE,  null, GameString.GetString("SHOP_RECOVER_MAX_MP"));
			DialogManager.GetInstance().SetAutoDestroy(true);
		}
		else
		{
			// Whatever the retry-only dialog returns, its callback logs the error and moves to the
			// fatal scene.
			DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.ONLY_RETRY, result,
			                                                     (int ret) =>
			{
				Debug.LogError("Fatal error:");
				GameManager.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
			});
		}
	}

	private void OnCardUpComplete(int result, UserStatusData userStatusData)
	{
		// Only a positive result counts as success; 0 falls through to the network-error branch.
		if(result > 0)
		{
			// The returned status is applied only when present; the card text below is rebuilt
			// either way.
			if (userStatusData != null)
			{
				PlayersStatus.GetInstance().SetUserStatusData(userStatusData, true);
			}

			string title = GameString.GetString("CARD_LIMIT_UP_DIALOG_TITLE");
			string body = GameString.GetString("CARD_LIMIT_UP_SUCCESS");

			GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			DialogManager.GetInstance().SetDialogInfo(DialogManager.SINGLE, title, body);
			DialogManager.GetInstance().SetAutoDestroy(true);

			// カードを増加
			SetCardText();
		}
		else if(result == -1)
		{
			//ダイアログ【「王様パワー」が足りません。クリスタルショップへ行きますか？】 OK/キャンセルボタン
			//【OK】ショップを開きます。

			string title = GameString.GetString("CARD_LIMIT_UP_DIALOG_TITLE");
			string body = GameString.GetString("CARD_LIMIT_UP_CRYSTAL_ERROR");
			
			GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			DialogManager.GetInstance().SetDialogInfo(DialogManager.OK_CANCEL, title, body);
			DialogManager.GetInstance().SetAutoDestroy(true);
			DialogManager.GetInstance().SetOnCloseCompleteDelegate((int ret) =>
			{
				if (ret == DialogManager.DIALOG_RESULT_OK)
				{
					OpenShopDialog();
				}
			});
		}
		else if(result == -2)
		{
			//ダイアログ【これ以上、所持できるカード数をアップさせることはできません。】
			string title = GameString.GetString("CARD_LIMIT_UP_DIALOG_TITLE");
			string body = GameString.GetString("CARD_LIMIT_UP_CARDLIMIT_ERROR");
			
			GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			DialogManager.GetInstance().SetDialogInfo(1, title, body);
			DialogManager.GetInstance().SetAutoDestroy(true);
		}
		else
		{
			DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.ONLY_RETRY, result,
			                                                     (int ret) =>
			                                                     {
				Debug.LogError("Fatal error:");
				GameManager.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
			});
		}
	}


	/// <summary>
	/// 購入ウィンドウの表示
	/// </summary>
	public void OpenShopDialog()
	{
		// The purchase list is parented under the shop at z -450, and ShopManager.Init runs right
		// after it is instantiated and parented.
		GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Shop/ShopList"));
		obj.transform.parent = this.gameObject.transform;
		obj.transform.localPosition = new Vector3(0,0, -450f);

		ShopManager.GetInstance().Init();
	}
	
	private void SetCardText()
	{
		m_cardText.text = string.Empty;
		// With 40 cards, a max of 60 and 10 VIP extra cards this shows "40/50+10"; with no extra
		// cards it shows "40/60".
		if(PlayersStatus.GetInstance().VipDeckExtraCards == 0){
			m_cardText.text = PlayersStatus.GetInstance().UserNowCard.ToString() + "/" + PlayersStatus.GetInstance().UserMaxCard.ToString();
		}else{
			int baseMaxCard = PlayersStatus.GetInstance().UserMaxCard - PlayersStatus.GetInstance().VipDeckExtraCards;
			m_cardText.text = PlayersStatus.GetInstance().UserNowCard.ToString() + "/" + baseMaxCard + "+" + PlayersStatus.GetInstance().VipDeckExtraCards;
		}
		m_cardText.Commit();
	}
}
