/*
 * Cycles a gacha's featured cards on a 3D card object and shows each card's name, HP, attack and
 * skill texts beside it. Initialize picks which GameManager lists to read by gacha type, fills the
 * event or box banner texts, shows the first card and starts a loop. In each round,
 * CardReplaceNext advances info_index and a coroutine waits for the "sweep_ani" sprite animation
 * to stop. The texts are then hidden, iTween spins the card 360 degrees and the card is swapped at
 * the halfway point. On completion the sweep plays, the texts reappear and the next round is
 * queued. Pressing the card downloads its big image and opens a status view, with GachaManager
 * holding the input lock until that view closes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GachaCardReplace : MonoBehaviour {

	/// <summary>
	/// MAX counts the three scale kinds and is the exclusive upper bound when CardReplaceNext picks
	/// one at random.
	/// </summary>
	public enum TYPE
	{
		XY_SCALE,
		X_SCALE,
		Y_SCALE,
		MAX,
	}

	/// <summary>
	/// Chooses which GameManager card and texture lists are read; CRYSTAL takes the default branch
	/// in GetCardDataList and GetCardTexList.
	/// </summary>
	public enum GachaType
	{
		CRYSTAL,
		EVENT,
		BOX,
		MAX
	};

	[SerializeField] private exSpriteBorder			m_bg;

	[SerializeField] private Camera					m_objCamera3D;
	[SerializeField] private GameObject				obj_card;

	[SerializeField] private SysFontText			text_name;	// キャラクター名
	[SerializeField] private SysFontText			text_hp;	// HP
	[SerializeField] private SysFontText			text_att;	// 攻撃力
	[SerializeField] private SysFontText			text_a_skill;	// ANSWER スキル
	[SerializeField] private SysFontText			text_s_skill;	// SP スキル
	[SerializeField] private GameObject				m_exAnimObj;

	[SerializeField] private GameObject				m_ribbonObj;
	[SerializeField] private SysFontText			m_eventText; //テキスト
	[SerializeField] private SysFontText			m_eventDateText; //期限
	[SerializeField] private GameObject				m_detailsText;
	[SerializeField] private GameObject				m_triangle;

	public float					card_replace_range_sec = 0.3f;
	public float					anim_time_sec = 0.25f;
	public float					anim_open_delay_sec = 0.5f;

	private TYPE					type;
	private GachaType				m_gachaType;
	/// <summary>
	/// Index of the card the current or next spin swaps to; it is advanced before each spin and
	/// wraps to 0.
	/// </summary>
	private int						info_index;
	/// <summary>
	/// Index last passed to UpdateInfo; OnCardPressed uses it to pick the card to preview.
	/// </summary>
	private int						currentCardIndex;
	
	private Vector3					default_localScale;

	/// <summary>
	/// A clone of a shared card texture, owned by this component; it is destroyed before each
	/// replacement and in OnDestroy, so only one copy is alive at a time.
	/// </summary>
	private Texture2D				texture_card;
	/// <summary>
	/// Makes sure the mid-spin swap in OnCardReplaceCloseUpdate runs once per spin.
	/// </summary>
	private bool					m_textureUpdate;

	private exSpriteAnimation		m_exAnim;

	/// <summary>
	/// Extra seconds waited after the sweep animation stops and before the spin begins.
	/// </summary>
	private float					m_delayTime = (0.1f);

	void OnDestroy()
	{
		Utils.DestroyTexture( ref texture_card );
	}

	void Update()
	{
		updateCardPosition();
	}

	public void AddHeightBG( float size )
	{
		m_bg.height	+= size;
	}

	/// <summary>
	/// Runs every frame and projects a fixed screen point through the 3D camera, so the card stays
	/// at that screen spot even if the camera moves.
	/// </summary>
	private void updateCardPosition()
	{
		Vector3 pos = new Vector3( 138.2f, 127.5f, 115.0f );
		pos = m_objCamera3D.ScreenToWorldPoint( pos );
		obj_card.transform.position = pos;
	}

	public void Initialize( GachaType type)
	{
		m_gachaType = type;
		default_localScale	= obj_card.transform.localScale;
		obj_card.transform.position = m_objCamera3D.ScreenToWorldPoint( Vector3.zero );
		if(m_gachaType == GachaType.EVENT)
		{
			EventGachaInitialize();
		}
		if (m_gachaType == GachaType.BOX)
		{
			BoxGachaInitialize();
		}
		// Both indexes start at 0, so card 0 is shown first; CardReplaceNext then moves to 1. With
		// three cards, the order is 0, 1, 2, 0 and so on.
		UpdateInfo( 0 );
		CardReplaceNext();
	}

	/// <summary>
	/// イベントガチャである場合の初期化
	/// </summary>
	private void EventGachaInitialize()
	{
		//テキスト
		m_eventText.Text = EL_Singleton<GameManager>.GetInstance().GetEventGachaData().description;
		//期限テキスト
		m_eventDateText.Text = string.Format( GameString.GetString("GACHA_EVENT_END"), EL_Singleton<GameManager>.GetInstance().GetEventGachaData().toDate);
		//リボンテクスチャ
		m_ribbonObj.renderer.material.mainTexture = EL_Singleton<GameManager>.GetInstance().GetEventGachaRibbonTexture();
	}

	private void BoxGachaInitialize()
	{
		//期限テキスト
		m_eventDateText.Text = EL_Singleton<GameManager>.GetInstance().GetBoxGachaData().countDownWords;
	}

	private ArrayList GetCardDataList()
	{
		if(m_gachaType == GachaType.EVENT)
		{
			return EL_Singleton<GameManager>.GetInstance().GetEventGachaCardDataList();
		}
		else if (m_gachaType == GachaType.BOX)
		{
			return EL_Singleton<GameManager>.GetInstance().GetBoxGachaCardDataList();
		}
		else
		{
			return EL_Singleton<GameManager>.GetInstance().GetGachaCardDataList();
		}
	}

	private Texture2D[] GetCardTexList()
	{
		if(m_gachaType == GachaType.EVENT)
		{
			return EL_Singleton<GameManager>.GetInstance().GetEventGachaCardDataTexture();
		}
		else if (m_gachaType == GachaType.BOX)
		{
			return EL_Singleton<GameManager>.GetInstance().GetBoxGachaCardDataTexture();
		}
		else
		{
			return EL_Singleton<GameManager>.GetInstance().GetGachaCardDataTexture();		
		}	
	}


	/// <summary>
	/// Returns without changing anything when the card list is null or empty or the texture list is
	/// null. The texts are read from cardDataList[info_index] and the texture from
	/// cardTexList[index]; callers pass 0 at start, when info_index is also 0, and info_index
	/// later.
	/// </summary>
	private void UpdateInfo( int index )
	{
		ArrayList cardDataList = GetCardDataList();
		Texture2D[] cardTexList = GetCardTexList();

		if( cardDataList == null || cardDataList.Count <= 0 || cardTexList == null )
		{
			return;
		}
		currentCardIndex = index;
		CardData card = (CardData)cardDataList[info_index];
		text_name.Text = card.name;	// キャラクター名
		text_hp.Text = string.Empty+card.maxHealth.ToString();	// HP
		text_att.Text = string.Empty+card.maxAttack.ToString();	// 攻撃力

		if (card.answerSkillData == null)
		{
			text_a_skill.Text = GameString.GetString("GACHA_SKILL_NONE");	// ANSWER スキル
		}	
		else
		{
			text_a_skill.Text = card.answerSkillData.name;	// ANSWER スキル		

		}

		if (card.spSkillData == null)
		{
			text_s_skill.Text = GameString.GetString("GACHA_SKILL_NONE");	// SP スキル	
		}
		else
		{
			text_s_skill.Text = card.spSkillData.name;	// SP スキル	
		}
		

		// Frees the previous clone before instantiating a new copy, so the shared texture in the
		// GameManager array is never assigned to the material directly.
		Utils.DestroyTexture( ref texture_card );
		texture_card = (Texture2D)Object.Instantiate(cardTexList[index]);
		obj_card.renderer.material.mainTexture = texture_card;

	}

	private void CardReplaceNext()
	{
		ArrayList cardDataList = GetCardDataList();
		// With zero or one card there is nothing to rotate to, so the loop stops here and the card
		// stays still.
		if( cardDataList == null || cardDataList.Count <= 1 )
		{
			return;
		}

		info_index++;
		if( info_index >= cardDataList.Count )
		{
			info_index = 0;
		}
		// The int overload of Random.Range excludes its upper bound, so this yields 0, 1 or 2.
		type = (TYPE)Random.Range( 0, (int)TYPE.MAX );
		CardReplaceDelay();
	}


	//	遅延処理
	private void CardReplaceDelay()
	{
		StartCoroutine( "waitCardLightAnim",m_delayTime );
	}

	/// <summary>
	/// Polls every 0.2 seconds while the sweep is playing, so a spin never starts during it, and
	/// then waits the given extra time.
	/// </summary>
	private IEnumerator waitCardLightAnim( float time )
	{
		while( m_exAnimObj.GetComponent<exSpriteAnimation>().IsPlaying( "sweep_ani" ))
		{
			yield return new WaitForSeconds( 0.2f );
		}
		yield return new WaitForSeconds( time );
		OnCardReplaceDelayComplete();
	}
	
	void OnCardReplaceDelayComplete()
	{
		// Hides the texts 0.5 seconds into the 1.6-second spin; with the symmetric easeInOutQuart
		// curve the 180-degree swap comes at 0.8 seconds, after they are gone.
		StartCoroutine( "inactiveSpec",0.5f );

		CardReplaceClose();
	}

	private IEnumerator inactiveSpec( float time )
	{
		yield return new WaitForSeconds( time );
		SetActiveSpec( false );
	}
	

	public void CardReplaceClose()
	{
		switch(type)
		{
		case TYPE.XY_SCALE:
			break;

		case TYPE.X_SCALE:
			break;

		case TYPE.Y_SCALE:
			break;
		}

		//iTween
		m_textureUpdate	= false;
		// Resets the rotation so the 360-degree add starts from 0 and the 180-degree test in the
		// update callback is measured from a known angle.
		obj_card.transform.localRotation =  Quaternion.identity;
		iTween.RotateAdd( obj_card, iTween.Hash( "y", 360f, "islocal", true, "time", 1.6f ,"onupdate","OnCardReplaceCloseUpdate" ,"onupdatetarget",this.gameObject, "oncomplete", "OnCardReplaceCloseComplete", "oncompletetarget", this.gameObject ,"easetype",iTween.EaseType.easeInOutQuart) );
	}

	/// <summary>
	/// Called on every iTween tick. eulerAngles.y runs from 0 to 360, so it stays below 180 until
	/// halfway. When the turn wraps back to 0 at the end, the flag is already set.
	/// </summary>
	void OnCardReplaceCloseUpdate()
	{
		if( m_textureUpdate == false )
		{
			if( obj_card.transform.localRotation.eulerAngles.y >= 180.0f )
			{
				UpdateInfo( info_index );
				m_textureUpdate = true;
			}
		}
	}

	void OnCardReplaceCloseComplete()
	{
		switch(type)
		{
		case TYPE.XY_SCALE:
			break;

		case TYPE.X_SCALE:
			break;

		case TYPE.Y_SCALE:
			break;
		}

		OnCardReplaceOpenComplete();
	}
	/// <summary>
	/// Ends each round. CardReplaceNext queues the next one, and its coroutine waits for the sweep
	/// started here to finish.
	/// </summary>
	void OnCardReplaceOpenComplete()
	{
		m_exAnimObj.GetComponent<exSpriteAnimation>().Play( "sweep_ani" );
		SetActiveSpec( true );
		CardReplaceNext();
	}

	/// <summary>
	/// m_triangle is toggled only when m_detailsText is assigned.
	/// </summary>
	private void SetActiveSpec( bool isEnable )
	{
		text_name.renderer.enabled = isEnable;
		text_hp.renderer.enabled = isEnable;
		text_att.renderer.enabled = isEnable;
		text_a_skill.renderer.enabled = isEnable;
		text_s_skill.renderer.enabled = isEnable;
		if (m_detailsText != null)
		{
			m_detailsText.renderer.enabled = isEnable;
			m_triangle.renderer.enabled = isEnable;
		}
	}

	// 当たり判定用ボタンが押された時の処理
	private void OnCardPressed()
	{
		//ボタンが押されているようであれば、リターンする
		if (EL_Singleton<GachaManager>.GetInstance().canPressButton == false)
		{
			return;
		}

		// The index is copied into a local so the download callback opens the card that was
		// pressed, even if the rotation moves on before the image arrives.
		ArrayList cardDataList = GetCardDataList();
		int cardIndex = currentCardIndex;
		CardData card = (CardData)cardDataList[cardIndex];
		string[] paths = new string[]{ Cards.GetImagePath( card.bigImg ) };

		//ボタンの入力のロックはガチャ共通なので、GachaManagerでやる
		EL_Singleton<GachaManager>.GetInstance().OnOpenGachaPreviewStatus();

		// 大きい画像を取得してからステータスビューを生成する
		NetworkRequestManager.GetInstance().requestImagesByPath( paths, ( int result, Texture2D[] textureArray ) =>
		{
			// An empty result still opens the view, using a 1x1 placeholder, so the preview lock
			// is released when the view closes.
			if( textureArray.Length >= 1 )
			{
				ShowStatus( cardIndex, textureArray[0] );
			}
			else
			{
				ShowStatus( cardIndex, new Texture2D( 1, 1 ) );
			}
		}, 0 );
	}

	/// <summary>
	/// 指定した番号のカードのステータスビューを生成する
	/// </summary>
	private void ShowStatus( int cardIndex, Texture2D bigImage )
	{
		// Checks the index against both lists. On failure it frees the downloaded image and
		// releases the preview lock taken in OnCardPressed.
		ArrayList cardDataList = GetCardDataList();
		Texture2D[] cardTexList = GetCardTexList();

		if( cardDataList == null || cardDataList.Count <= 0 ||
		    cardDataList.Count <= cardIndex ||
		    cardTexList == null || cardTexList.Length <= 0 || 
		    cardTexList.Length <= cardIndex )
		{
			Utils.DestroyTexture( ref bigImage );
			EL_Singleton<GachaManager>.GetInstance().OnCloseGachaPreviewStatus();
			return;
		}

		CardData card = (CardData)cardDataList[cardIndex];

		// ステータス画面 生成
		GameObject status = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Card/cardstatusview"));
		status.transform.parent	        =	EL_Singleton< GachaManager >.GetInstance().gameObject.transform;
		status.transform.localPosition	=	new Vector3( 0.0f, 0.0f, -400f );  // Screenとするとエラー…とりあえずマジックナンバー
		status.transform.localScale		=	Vector3.one;
		
		// 情報セットアップ
		cardStatusView.SetupInfo setup_info = new cardStatusView.SetupInfo();

		setup_info.lv_now				=	-1;
		setup_info.lv_max				=	-1;
		setup_info.exp_now				=	-1;
		setup_info.exp_next				=	-1;
		
		setup_info.hp					=	card.maxHealth;
		setup_info.atk					=	card.maxAttack;
		setup_info.cost					=	card.cost;
		
		setup_info.cardNo				=	0;
		setup_info.elem					=	card.attr;

		setup_info.evolNum              =   card.evoNow;
		setup_info.evolMax              =   card.evoMax;

		setup_info.name					=	card.name;	
		setup_info.card					=	cardTexList[cardIndex];	
		setup_info.bigImage             =   bigImage;
		
		setup_info.breedName            =   card.breedName;
		setup_info.awakeSkillLevel	    =   0;
		setup_info.awakeSkills          =   card.AwakeSkills;
		
		setup_info.hpAddition			=	0;
		setup_info.atkAddition			=	0;
		setup_info.costBoost            =   0;
		
		setup_info.rarity				=	card.rarity;
		// Rarity 9 or higher marks the card as extra; for example, 8 gives false and 9 gives true.
		setup_info.isExtra              =   (card.rarity>=9);
		
		if (card.answerSkillData != null)
		{
			setup_info.skill_1				=	card.answerSkillData.name;
			setup_info.skill_1_detail		=	card.answerSkillData.text;
		}           // ANSWER スキル
		else
		{
			setup_info.skill_1				=	GameString.GetString("GACHA_SKILL_NONE");
			setup_info.skill_1_detail       =   string.Empty;
		}           // ANSWER スキル

		if (card.spSkillData != null)
		{
			setup_info.skill_2				=	card.spSkillData.name;		
			setup_info.skill_2_detail		=	card.spSkillData.text;
			setup_info.skill_2_timing       =   (int)card.spSkillData.timing;
		}		// SPスキル	
		else
		{
			setup_info.skill_2				=	GameString.GetString("GACHA_SKILL_NONE");		
			setup_info.skill_2_detail       =   string.Empty;
			setup_info.skill_2_timing       =   0;
		}		// SPスキル	
		
	
		// スーパーアンサー用情報
		setup_info.race                 =   0;

		// セットアップ
		status.GetComponent<cardStatusView>().Setup( setup_info, ( int result ) => 
		                                            {
			//アンロードする
			Utils.DestroyTexture( ref bigImage );
			// On the success path, the image is freed and the lock released only here, when the
			// status view reports it has closed.
			EL_Singleton<GachaManager>.GetInstance().OnCloseGachaPreviewStatus();
		}, cardStatusView.TYPE.GACHA_PREVIEW, null );
	}

}
