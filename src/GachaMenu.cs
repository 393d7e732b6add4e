/*
 * Builds the scrolling gacha menu page when the component starts, and handles presses on its rows.
 * If the bottom menu reports gacha as disabled, BuildPage shows a dialog and returns to the world
 * scene. Otherwise it stacks banners, then one row per gacha entry from GameManager, downward by a
 * running height, and each group shares one header panel. The final height sets the swipe limits.
 * Row presses arrive in OnPressedList, which starts a draw or opens the box book, and
 * OnPlayComplete either moves on or re-arms the menu through the shared state field.
 */
using UnityEngine;
using System.Collections;

public class GachaMenu : MonoBehaviour
{
	/// <summary>
	/// Layout values in local units: list_default_y is the y of the first item, and each
	/// list_height_* is added to the running offset after an item of that kind, so the next item
	/// sits that much lower.
	/// </summary>
	float list_default_y				= 220;
	float list_height_baner				= 100;
	float list_height_mate				= 316;
	float list_height_crystalCard_old	= 352;
	float list_height_crystalMenu		= 353;
	float list_height_crystal			= 104;
	float list_height_card10			= 64;
	float list_height_eventMenu			= 491;
	float list_height_agreement			= 32;
	/// <summary>
	/// Added to the final running height to get the swipe range at the end of BuildPage.
	/// </summary>
	float swipe_max_y_offset			= -400;

	/// <summary>
	/// Advanced once when the box header is created; the header background itself grows per box row
	/// through AddHeightBG.
	/// </summary>
	float list_height_boxMenu			= 407;		// ガチャBOX表示用、高さ毎回違う（個数での変動あり）

	/* マジックナンバー。末尾の高さに影響を与えます。*/
	float list_height_spacer			= 24;

	/// <summary>
	/// MAIN accepts a draw press; PLAY blocks further draws until OnPlayComplete reports a result
	/// of zero or less.
	/// </summary>
	private enum STATE
	{
		MAIN = 0,
		PLAY,
	}
	private STATE state;

	/// <summary>
	/// Banner slots are allocated only when the banner list is non-empty. Each index counts the
	/// slots filled so far and is also the next free slot.
	/// </summary>
	private GameObject[] gacha_banner_list = null;
	private int gacha_banner_list_index = 0;
	private GameObject[] gacha_list = null;
	private int gacha_list_index = 0;

	/// <summary>
	/// Group header panels, each created at most once per build by the first entry of its group;
	/// later entries of that group are placed beneath it.
	/// </summary>
	private GameObject m_gachaCrystalMenu = null;
	private GameObject m_gachaEventMenu = null;
	private GameObject m_gachaAgreement = null;
	private GameObject m_gachaBoxMenu = null;

	public GameObject swipe_parent = null;

    /// <summary>
    /// Per-menu copies of GameManager's banner textures, released in OnDestroy and before each
    /// rebuild.
    /// </summary>
    private Texture2D[] gachaBannerDataTexture;//ガチャバナー用画像情報


    void OnDestroy()
    {
        Utils.DestroyTexture(ref gachaBannerDataTexture);
    }

	private void Start()
	{
		this.BuildPage();
	}

	private void BuildPage()
	{
		BottomMenuManager bottomMenu = EL_Singleton<BottomMenuManager>.GetInstance();
		// When gacha is disabled, the page shows the GACHA_OMIT message in a self-destroying
		// dialog that sends the player to the world scene on close, and builds nothing else.
		if (bottomMenu != null && bottomMenu.CheckButtonEnableGacha() == false) {
			Object gachaLocl = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1, null, GameString.GetString("GACHA_OMIT"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int result)
			{
				EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.WORLD);
			});

			return;
		}

		System.Collections.ArrayList gachaBannerList = EL_Singleton<GameManager>.GetInstance().GetGachaBannerDataList();
		Texture2D[] gachaBannerTexture = EL_Singleton<GameManager>.GetInstance().GetGachaBannerDataTexture();

        // Frees any earlier copies before cloning again, so a rebuild doesn't keep the old
        // textures alive.
        Utils.DestroyTexture(ref gachaBannerDataTexture);
        if ( gachaBannerList != null && gachaBannerList.Count > 0 )
		{
			// Each texture is cloned with Instantiate so this page owns copies it can destroy.
			// Banner i uses texture i.
			gachaBannerDataTexture = new Texture2D[gachaBannerTexture.Length];
			for( int i = 0 ; i < gachaBannerDataTexture.Length ; i++ )
			{
				gachaBannerDataTexture[i] = (Texture2D)Instantiate( gachaBannerTexture[i] );
			}
			gacha_banner_list = new GameObject[gachaBannerList.Count];
		}


		System.Collections.ArrayList gachaList = EL_Singleton<GameManager>.GetInstance().GetGachaDataList();
		// One slot per gacha entry. PREMIUM_FRIEND entries never fill a slot, and FRIEND entries
		// fill none in tutorial, so trailing slots can stay null.
		gacha_list = new GameObject[gachaList.Count];

		// Every item goes to y = list_default_y - pos_y. Example with one banner, then FRIEND,
		// then CRYSTAL in the grouped layout: banner at 220, pos_y 100; FRIEND at 120, pos_y 416;
		// the spacer makes 440, header at -220, pos_y 793, row at -573, pos_y 897.
		float pos_y = 0;
		// Indexes GameManager's icon textures and advances only for rows that set an icon, so
		// icons are used in list order by grouped CRYSTAL, CARD_10, EVENT, EVENT_10 and BOX rows.
		int gachaIcon = 0;
		int tmpListIndex = 0;

		// Tutorial hides the banners and the FRIEND row, but the FRIEND cost is still passed to
		// GachaManager.
		bool enableTutorial = EL_Singleton<GachaManager>.GetInstance().IsTutorial();
		// Decides for the whole build whether CRYSTAL uses the old single row or the grouped
		// header layout.
		bool enableCard10 = checkEnableCard_10(gachaList);
		if (!enableTutorial) {
		for( int i = 0 ; i < gachaBannerList.Count ; i++ )
		{
			gacha_banner_list[gacha_banner_list_index] = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaList_banner"));
			gacha_banner_list[gacha_banner_list_index].transform.parent = swipe_parent.transform;
			gacha_banner_list[gacha_banner_list_index].transform.localPosition = new Vector3(0,list_default_y-pos_y,-1);
			gacha_banner_list[gacha_banner_list_index].GetComponent<GachaList_banner>().Setup( gachaBannerDataTexture[i] );

			gacha_banner_list_index++;
			pos_y += list_height_baner;
			}
		}

		foreach (GachaData data in gachaList)
		{
			// Costs go to GachaManager whether or not a row is drawn, so PREMIUM_FRIEND is priced
			// without any row.
			switch ((Consts.GACHA_ID)data.id)
			{
				case Consts.GACHA_ID.FRIEND:
					EL_Singleton<GachaManager>.GetInstance().SetMateGachaCost(data.costFriendPoint);
					if(!enableTutorial){
						// The spacer is added only between gacha rows, never before the first one;
						// banners use their own index and don't count.
						if(gacha_list_index != 0){
							pos_y += list_height_spacer;
						}
						gacha_list[gacha_list_index] = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaList_mate"));
						gacha_list[gacha_list_index].transform.parent = swipe_parent.transform;
						gacha_list[gacha_list_index].transform.localPosition = new Vector3(0,list_default_y-pos_y,-1);
						gacha_list[gacha_list_index].GetComponent<GachaList>().SetInfo(data,OnPressedList);
						gacha_list[gacha_list_index].GetComponent<GachaList_mate>().SetInfo(EL_Singleton<GameManager>.GetInstance().IsGachaFree());

						gacha_list_index++;
						pos_y += list_height_mate;
					}
					break;
				case Consts.GACHA_ID.PREMIUM_FRIEND:
					EL_Singleton<GachaManager>.GetInstance().SetGacharemiumFriendCost(data.costFriendPoint);
					break;

				case Consts.GACHA_ID.CRYSTAL:
					// The spacer is added before any header is created, so the gap sits above the
					// header.
					if(gacha_list_index != 0){
						pos_y += list_height_spacer;
					}
					EL_Singleton<GachaManager>.GetInstance().SetRareGachaCost(data.costCrystal);
					if(!enableCard10){
						gacha_list[gacha_list_index] = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaList_crystal_OLD"));
						gacha_list[gacha_list_index].transform.parent = swipe_parent.transform;
						gacha_list[gacha_list_index].transform.localPosition = new Vector3(0,list_default_y-pos_y,-1);
						gacha_list[gacha_list_index].GetComponent<GachaList>().SetInfo(data,OnPressedList);

						gacha_list_index++;
						pos_y += list_height_crystalCard_old;
					}
					else
					{	//「通常ガチャ」の説明を一番上に表示
						// Whichever of CRYSTAL or CARD_10 comes first creates the shared header;
						// the other reuses it.
						if(m_gachaCrystalMenu == null){
							m_gachaCrystalMenu = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaList_crystalCard"));
							m_gachaCrystalMenu.transform.parent = swipe_parent.transform;
							m_gachaCrystalMenu.transform.localPosition = new Vector3(0,list_default_y-pos_y,-1);
							m_gachaCrystalMenu.GetComponent<GachaCardReplace>().Initialize(GachaCardReplace.GachaType.CRYSTAL);

							pos_y += list_height_crystalMenu;
						}
						gacha_list[gacha_list_index] = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaList_crystal"));
						gacha_list[gacha_list_index].transform.parent = swipe_parent.transform;
						gacha_list[gacha_list_index].transform.localPosition = new Vector3(0,list_default_y-pos_y,-1);
						gacha_list[gacha_list_index].GetComponent<GachaList>().SetInfo(data,OnPressedList);
						gacha_list[gacha_list_index].GetComponent<GachaList_Icon>().SetIconTexture(EL_Singleton<GameManager>.GetInstance().GetGachaIconTexture()[gachaIcon]);
						gachaIcon++;

						gacha_list_index++;
						pos_y += list_height_crystal;
					}
					break;

				case Consts.GACHA_ID.CARD_10:
					// CARD_10 adds no spacer, so it sits directly below the previous row or
					// header.
					if(m_gachaCrystalMenu == null){
						m_gachaCrystalMenu = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaList_crystalCard"));
						m_gachaCrystalMenu.transform.parent = swipe_parent.transform;
						m_gachaCrystalMenu.transform.localPosition = new Vector3(0,list_default_y-pos_y,-1);
						m_gachaCrystalMenu.GetComponent<GachaCardReplace>().Initialize(GachaCardReplace.GachaType.CRYSTAL);

						pos_y += list_height_crystalMenu;
					}

						// A positive gachaTen count picks the event ten-pull prefab and also
						// passes the gachaTen cost; both branches pass the crystal cost.
						if(EL_Singleton<PlayersStatus>.GetInstance().gachaTen>0)
						{	// ガチャイベント10連＋ガチャイベント０連
							EL_Singleton<GachaManager>.GetInstance().Set10LenGachaCost(data.costCrystal);
							EL_Singleton<GachaManager>.GetInstance().Set0LenJuanCost(data.costGachaTen);
							gacha_list[gacha_list_index] = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaList_event10LenJuan"));
						}else{	// 通常ガチャ10連
							EL_Singleton<GachaManager>.GetInstance().Set10LenGachaCost(data.costCrystal);
							gacha_list[gacha_list_index] = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaList_10card"));
						}
						gacha_list[gacha_list_index].transform.parent = swipe_parent.transform;
						gacha_list[gacha_list_index].transform.localPosition = new Vector3(0,list_default_y-pos_y,-1);
						gacha_list[gacha_list_index].GetComponent<GachaList>().SetInfo(data,OnPressedList);
						gacha_list[gacha_list_index].GetComponent<GachaList_Icon>().SetIconTexture(EL_Singleton<GameManager>.GetInstance().GetGachaIconTexture()[gachaIcon]);
						gachaIcon++;

						gacha_list_index++;
						pos_y += list_height_card10;

					break;
				case Consts.GACHA_ID.EVENT:
					Debug.Log("Prefabs/Gacha/GachaList_eventCard"+1);
					if(gacha_list_index != 0){
						pos_y += list_height_spacer;
					}

					EL_Singleton<GachaManager>.GetInstance().SetEventGachaCost(data.costCrystal);
					// EVENT and EVENT_10 share one header under the same rule, and each of their
					// rows grows its background by list_height_crystal.
					if(m_gachaEventMenu == null){
						m_gachaEventMenu = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaList_eventCard"));
						m_gachaEventMenu.transform.parent = swipe_parent.transform;
						m_gachaEventMenu.transform.localPosition = new Vector3(0,list_default_y-pos_y,-1);
						m_gachaEventMenu.GetComponent<GachaCardReplace>().Initialize(GachaCardReplace.GachaType.EVENT);

						pos_y += list_height_eventMenu;
					}

					gacha_list[gacha_list_index] = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaList_event"));
					gacha_list[gacha_list_index].transform.parent = swipe_parent.transform;
					gacha_list[gacha_list_index].transform.localPosition = new Vector3(0,list_default_y-pos_y,-1);
					gacha_list[gacha_list_index].GetComponent<GachaList>().SetInfo(data,OnPressedList);
					gacha_list[gacha_list_index].GetComponent<GachaList_Icon>().SetIconTexture(EL_Singleton<GameManager>.GetInstance().GetGachaIconTexture()[gachaIcon]);
					m_gachaEventMenu.GetComponent<GachaCardReplace>().AddHeightBG(list_height_crystal);

					gachaIcon++;
					gacha_list_index++;
					pos_y += list_height_crystal;

					break;

				case Consts.GACHA_ID.EVENT_10:
					if(gacha_list_index != 0){
						pos_y += list_height_spacer;
					}

					EL_Singleton<GachaManager>.GetInstance().SetEvent10LenGachaCost(data.costCrystal);
					if(m_gachaEventMenu == null){
						m_gachaEventMenu = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaList_eventCard"));
						m_gachaEventMenu.transform.parent = swipe_parent.transform;
						m_gachaEventMenu.transform.localPosition = new Vector3(0,list_default_y-pos_y,-1);
						m_gachaEventMenu.GetComponent<GachaCardReplace>().Initialize(GachaCardReplace.GachaType.EVENT);

						pos_y += list_height_eventMenu;
					}

					gacha_list[gacha_list_index] = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaList_event10Len"));
					gacha_list[gacha_list_index].transform.parent = swipe_parent.transform;
					gacha_list[gacha_list_index].transform.localPosition = new Vector3(0,list_default_y-pos_y,-1);
					gacha_list[gacha_list_index].GetComponent<GachaList>().SetInfo(data,OnPressedList);
					gacha_list[gacha_list_index].GetComponent<GachaList_Icon>().SetIconTexture(EL_Singleton<GameManager>.GetInstance().GetGachaIconTexture()[gachaIcon]);
					m_gachaEventMenu.GetComponent<GachaCardReplace>().AddHeightBG(list_height_crystal);

					gachaIcon++;
					gacha_list_index++;
					pos_y += list_height_card10;
					break;
				case Consts.GACHA_ID.BOX:
					if(gacha_list_index != 0){
						pos_y += list_height_spacer;
					}

	Debug.Log("Prefabs/Gacha/GachaList_boxCard"+1);

					EL_Singleton<GachaManager>.GetInstance().SetGachaBoxCost(data.costGachaBox);
					EL_Singleton<GachaManager>.GetInstance().SetGachaBoxRefId(data.refGachaId);
					if(m_gachaBoxMenu == null){
						m_gachaBoxMenu = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaList_boxCard"));
						m_gachaBoxMenu.transform.parent = swipe_parent.transform;
						m_gachaBoxMenu.transform.localPosition = new Vector3(0,list_default_y-pos_y,-1);
						m_gachaBoxMenu.GetComponent<GachaCardReplace>().Initialize(GachaCardReplace.GachaType.BOX);

						pos_y += list_height_boxMenu;	// ボックス用に再利用。
					}

						gacha_list[gacha_list_index] = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaList_box"));
					gacha_list[gacha_list_index].transform.parent = swipe_parent.transform;
					gacha_list[gacha_list_index].transform.localPosition = new Vector3(0,list_default_y-pos_y,-1);
					// Box rows also receive the box gacha data through a three-argument SetInfo.
					gacha_list[gacha_list_index].GetComponent<GachaList>().SetInfo(data,EL_Singleton<GameManager>.GetInstance().GetBoxGachaData(), OnPressedList);
					gacha_list[gacha_list_index].GetComponent<GachaList_Icon>().SetIconTexture(EL_Singleton<GameManager>.GetInstance().GetGachaIconTexture()[gachaIcon]);
					m_gachaBoxMenu.GetComponent<GachaCardReplace>().AddHeightBG( 20 );

					gachaIcon++;
					gacha_list_index++;
					// Box rows advance by a fixed 124 and grow the header background by 20.
					pos_y += 124;
					break;
			}
		}

		m_gachaAgreement = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaList_agreement"));
		m_gachaAgreement.transform.parent = swipe_parent.transform;
		// The agreement footer goes at the final pos_y; its x of -1000 sets it far left of the
		// other items at x 0.
		m_gachaAgreement.transform.localPosition = new Vector3(-1000,list_default_y-(pos_y),-1);

		// The y limits are pos_y - 400 clamped around zero: with pos_y 897 the range is 0 to 497;
		// with pos_y 300 it is -100 to 0.
		EX2D_SwipeController.SetSwipeInfo (new EX2D_SwipeController.SwipeInfo {
			target = swipe_parent,
				pos_max = new Vector2(0,Mathf.Max(0, pos_y+swipe_max_y_offset)),
				pos_min = new Vector2(0,Mathf.Min(0, pos_y+swipe_max_y_offset)),
		});

		// A one-shot flag: it is cleared here, and the shop list then opens over the GUI root.
		if (EL_Singleton<GameManager>.GetInstance ().GachaOnShop) {
			EL_Singleton<GameManager>.GetInstance ().GachaOnShop = false;
			GameObject shopList = (GameObject)Instantiate (Resources.Load ("Prefabs/Shop/ShopList"));
			shopList.transform.parent = EL_Singleton<GameManager>.GetInstance ().GuiManager.gameObject.transform;
			shopList.transform.localPosition = new Vector3 (0, 0, -450);
			EL_Singleton<ShopManager>.GetInstance ().Init (null);
		}
	}

	private void Update ()
	{
	}

	/**
	 * エクストラカード*/
	private bool checkEnableCard_10(System.Collections.ArrayList gachaList)
	{
		// Returns true for any entry whose id is 3; an empty list gives false.
		foreach (GachaData data in gachaList) {
			if (data.id == 3) {
				return	true;
			}
		}
		// 見つからない…
		return	false;
	}

	/// <summary>
	/// Raises the pressed list event.
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="subId">Sub identifier.</param>
	/// <param name="btnType">Button type.</param>
	private void OnPressedList (Consts.GACHA_ID id, string subId, int btnType)
	{
		// btnType 0 starts a draw; any other value opens the box book.
		if (btnType == 0) {
			/* ガチャ実行 */
			if ((int)this.state != (int)GachaMenu.STATE.MAIN) {
				return;
			}

			this.state = GachaMenu.STATE.PLAY;

			bool isTutorial = EL_Singleton<GachaManager>.GetInstance ().IsTutorial ();
			EL_Singleton<GachaManager>.GetInstance ().Play (id, subId, EL_Singleton<GameManager>.GetInstance ().IsGachaFree (), isTutorial, OnPlayComplete); 
		} else {
			// box
			EL_Singleton<FaderManager>.GetInstance ().FadeOut (FaderManager.TYPE.MASKING_MENU, 0.2f, Color.black);
			// The box path leaves state unchanged.
			EL_Singleton<GachaManager>.GetInstance ().ChangeScene (GachaManager.SCENE.BOXBOOK, false);

			return;
		}
	}

    /// <summary>
    /// ガチャ実行(空間演出関連)
    /// </summary>
    /// <param name="result">Result.</param>
    private void OnPlayComplete(int result)
	{
		// A positive result keeps state at PLAY while the scene changes; otherwise state returns
		// to MAIN so another draw can start.
		if( result > 0 )
		{
			// A skip setting of 0 shows the draw animation scene; any other value goes straight to
			// results.
			if( EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_SKIP_GACHA_ANIME() == 0 )
			{	// アニメ「あり」
				EL_Singleton<GachaManager>.GetInstance().ChangeScene( GachaManager.SCENE.EVENT, false );
			}
			else
			{	// アニメ「なし」
				EL_Singleton<GachaManager>.GetInstance().ChangeScene( GachaManager.SCENE.RESULT, false );
			}
		}
		else
		{
			this.state = GachaMenu.STATE.MAIN;
		}
	}
}
