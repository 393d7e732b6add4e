/*
 * Drives one card in the deck, mix or evolution list view. On start it parses the GameObject's
 * name as a card number, looks the card up in the CardManager singleton, and draws its picture,
 * frame, skill and rarity icons, HP, attack and cost. Touch events run a small state machine. A
 * press stores the point and starts a 0.2 second timer; a drag toward lower y, or the timer
 * running out, catches the card, enlarges it and shows a swipe guide. A release far enough below
 * the press asks the manager to remove the card, a plain tap opens the status view, and a wide
 * horizontal swipe in purge mode switches decks.
 */
using System.Collections;
using UnityEngine;

public class CardsL : MonoBehaviour
{
	/// <summary>
	/// Drop in y, from the press point to the current point, that counts as a pull-out swipe. The
	/// remove test on release uses the same value, and the swipe guide is placed with it.
	/// </summary>
	const int CardMoveOnValY = 30;
	/// <summary>
	/// The y distance is multiplied by this in IsPermissibleRangeXMoveOn, and the x distance must
	/// stay below the product.
	/// </summary>
	const float MOVE_ON_PERMISSIBLE_RANGE_RATE_X = 0.7f;/**< D&amp;Dされると判定されるX軸の距離(Y軸の距離 * この値) */

	/// <summary>
	/// Minimum horizontal travel for the purge-mode deck-switch swipe on release.
	/// </summary>
	const float SWIPE_LENGTH = 80;/**< スワイプ判定する最小距離 */
	
    public exSprite     CardBody;
    public GameObject   CardChara;
    public exSprite     CardIconSkill;
    public exSprite     CardIconRarity;

	/// <summary>
	/// Point of the last accepted press; every swipe and remove test measures from it.
	/// </summary>
	Vector3 in_point = Vector3.zero;
	
	bool IsCardCatch = false;
	bool IsPushed = false;	//Pressを受けたかの判定用
	/// <summary>
	/// Becomes 1 once a swipe or the press timer has armed the catch, and ResetCatchParams returns
	/// it to 0. While it is 1, OnCardsHit will not open the status view.
	/// </summary>
	int release_mode = 0;
	
	public exSpriteFont exText_val1;
	public exSpriteFont exText_val2;
	public exSpriteFont exText_val3;
	
	GameObject swipeguide_obj;

	public exSprite     EvolStampIcon;
	
	/// <summary>
	/// Set when the enlarge tween starts and cleared only when the shrink tween completes, so no
	/// new enlarge starts mid-animation.
	/// </summary>
	bool IsCatchAnimOn = false;
	
 	Vector3 DefaultScale;

	/// <summary>
	/// int.Parse throws if the GameObject name is not numeric. The parsed number is mapped through
	/// MixParamPurge before the type lookup.
	/// </summary>
	int GetCardType(){
		string name = gameObject.name;
		
		int _num = int.Parse (name);
		int _attr = EL_Singleton<CardManager>.GetInstance().GetCardsTypes(
			EL_Singleton<CardManager>.GetInstance().MixParamPurge(_num));
		
		return _attr;
	}
	
	/// <summary>
	/// Every per-card lookup in this class goes through this name-to-index mapping.
	/// </summary>
	int GetCardIndex(){
		string name = gameObject.name;
		int _num = int.Parse (name);
		
		return EL_Singleton<CardManager>.GetInstance().MixParamPurge(_num);
	}
	
	string GetCardIndexString(){
		string name = gameObject.name;
		
		return name;
	}
	
	void SetCardImage(){
		int _num = GetCardIndex();
		// Variant 3 of the card texture is used for this view.
		Texture2D tex2 = EL_Singleton<CardManager>.GetInstance().GetTexture2D(_num, 3);
		
		CardChara.renderer.material.mainTexture = tex2;
	}
	
	int getCardSkillType(){
		int _index = GetCardIndex();
		int _type = EL_Singleton<CardManager>.GetInstance().GetCardsSkillTypes(_index);
		
		return _type;
	}
	
	int getCardRarity(){
		int _index = GetCardIndex();
		int _rarity = EL_Singleton<CardManager>.GetInstance().GetCardsRaritys(_index);
		
		return _rarity;
	}

	/// <summary>
	/// An empty name disables the sprite, which is how the icon helpers hide icons for unmapped
	/// values.
	/// </summary>
	void setEX2DIndex(exSprite sprite, string filename)
	{
		if (filename != string.Empty)
		{
			sprite.SetSprite(sprite.atlas, sprite.atlas.GetIndexByName(filename), false);
			sprite.Commit();
		}
		else
			sprite.enabled = false;
	}

	/// <summary>
	/// Skill types 1, 2 and 3 map to the attack, recovery and defense icons. Any other value,
	/// including 0, yields an empty name, so the icon is hidden.
	/// </summary>
	string getSkillIconFileName(){
		string _str = string.Empty;
		
		if (getCardSkillType() == 1)    	    //0:なし,1:攻撃
		{
			_str = "icon_skill_attack";
		}
		else if (getCardSkillType() == 2)     //0:なし,2:HP回復
		{
			_str = "icon_skill_recovery";
		}
		else if (getCardSkillType() == 3)     //0:なし,3:護衛
		{
			_str = "icon_skill_defense";
		}
		else                   
		{
			_str = string.Empty;
		}

		return _str;
	}
	
	/// <summary>
	/// Rarities 1 to 8 map in order onto the C through SS badges; for example, 6 gives rare_Aplus.
	/// Values outside that range hide the badge.
	/// </summary>
	string getRarityFileName(){
		string _str = string.Empty;
		
		if (getCardRarity() == 1) {
			_str = "rare_C";
		}
		else if (getCardRarity() == 2) {
			_str = "rare_Cplus";
		}
		else if (getCardRarity() == 3) {
			_str = "rare_B";
		}
		else if (getCardRarity() == 4) {
			_str = "rare_Bplus";
		}
		else if (getCardRarity() == 5) {
			_str = "rare_A";
		}
		else if (getCardRarity() == 6) {
			_str = "rare_Aplus";
		}
		else if (getCardRarity() == 7) {
			_str = "rare_S";
		}
		else if (getCardRarity() == 8) {
			_str = "rare_SS";
		}
		else {
			_str = string.Empty;
		}
		
		return _str;
	}
	
	/// <summary>
	/// Does nothing for an empty slot. Otherwise the stamp is shown only for race 1 and hidden for
	/// every other race.
	/// </summary>
	void setEX2DEvolStampIcon(){
		if (!EL_Singleton<CardManager>.GetInstance().GetIsNoCard(GetCardIndex())) {
			if(EL_Singleton<CardManager>.GetInstance().GetCardsRace(GetCardIndex()) == 0){
				//進化素材
				EvolStampIcon.GetComponent<exSprite>().enabled = false;
				EvolStampIcon.GetComponent<exSprite>().Commit();
			}
			else if (EL_Singleton<CardManager>.GetInstance().GetCardsRace(GetCardIndex()) == 1) {
				//進化済み
				EvolStampIcon.GetComponent<exSprite>().enabled = true;
				EvolStampIcon.GetComponent<exSprite>().Commit();
			}
			else {
				//通常
				EvolStampIcon.GetComponent<exSprite>().enabled = false;
				EvolStampIcon.GetComponent<exSprite>().Commit();
			}
		}
	}
	
	void Start()
	{
		SetCardImage();
		SetCardFrame(this.CardBody, GetCardType());
		this.exText_val1.GetComponentInChildren<exSpriteFont>().text = EL_Singleton<CardManager>.GetInstance().getCardsHPs(GetCardIndex()).ToString();
		this.exText_val1.GetComponentInChildren<exSpriteFont>().Commit();
		this.exText_val2.GetComponentInChildren<exSpriteFont>().text = EL_Singleton<CardManager>.GetInstance().getCardsATKs(GetCardIndex()).ToString();
		this.exText_val2.GetComponentInChildren<exSpriteFont>().Commit();
		this.exText_val3.GetComponentInChildren<exSpriteFont>().text = EL_Singleton<CardManager>.GetInstance().getCardsCosts(GetCardIndex()).ToString();
		this.exText_val3.GetComponentInChildren<exSpriteFont>().Commit();
		setEX2DEvolStampIcon();
	}
	
	void Update()
	{
	
	}
	
	/// <summary>
	/// Picks the frame by card type; an unmatched type leaves the name empty before the atlas
	/// lookup. It also sets the skill and rarity icons, so those icons are drawn only through this
	/// call.
	/// </summary>
	void SetCardFrame(exSprite sprite, int attr)
	{
		string _str = string.Empty;
		
		switch(attr)
		{
		case (int)CardManager.CARD_TYPE.DOMINON:
			_str = "card_frame3";
			break;
		case (int)CardManager.CARD_TYPE.JEWEL:
			_str = "card_frame1";
			break;
		case (int)CardManager.CARD_TYPE.MYSTERY:
			_str = "card_frame2";
			break;
		default:
			break; 
		}
		
		int i = sprite.atlas.GetIndexByName(_str);
		sprite.SetSprite(sprite.atlas, i, false);
		sprite.Commit();
		
		setEX2DIndex(CardIconSkill, getSkillIconFileName());
		setEX2DIndex(CardIconRarity, getRarityFileName());
	}

	/// <summary>
	/// The oncomplete handler is found by method name, so renaming it silently breaks the callback.
	/// </summary>
	void CardCatchScaleTween(float in_y = 0f, float in_x = 0f)
	{
		//タップ時の大きさ変更
		iTween.ScaleTo (gameObject, iTween.Hash (
        	"y", in_y,
			"x", in_x,
        	"time", 0.1f,
        	"easeType", iTween.EaseType.easeOutBack,
			"oncomplete", "CardCatchTween_CompleteHandler",
			"oncompletetarget", gameObject));
	}
	
	void CardCatchTween_CompleteHandler()
	{
		Debug.Log ("|----CardCatchTween_CompleteHandler----|");
		Debug.Log ("|------------------------------------------|");
	}
	
	void CardCatchScaleTween2(float in_y = 0f, float in_x = 0f)
	{
		//タップ終了時の大きさ変更
		iTween.ScaleTo (gameObject, iTween.Hash (
        	"y", in_y,
			"x", in_x,
        	"time", 0.1f,
        	"easeType", iTween.EaseType.easeOutBack,
			"oncomplete", "CardCatchTween_CompleteHandler2",
			"oncompletetarget", gameObject));
	}
	
	/// <summary>
	/// Clearing the flag here lets SwipeGuideEnable enlarge the card again and lets OnCardsHit open
	/// the status view.
	/// </summary>
	void CardCatchTween_CompleteHandler2()
	{
		Debug.Log ("|----CardCatchTween_CompleteHandler----|");
		Debug.Log ("|------------------------------------------|");
		IsCatchAnimOn = false;
	}
	
	//////////////////////////////////////////////////////////

	void OnButtonPressed (Vector3 dest)
	{
		// 操作できない状態だったら不許可
		if(EL_Singleton<CardManager>.GetInstance().isTouchLocked()){
			return;
		}
		Debug.Log ("CardsL OnButtonPressed : " + GetCardIndex());

		// Presses are ignored while the manager reports submit-back or while a status view is
		// open.
		if(EL_Singleton<CardManager>.GetInstance().GetIsSubmitBack())
		{
			return;
		}

		if(EL_Singleton<CardManager>.GetInstance().getIsCardStatusView()) {
			return;
		}
		////////////////////////////////////////
		StopCoroutine("OnButtonPressTimer");
		// The timer is stopped by name before restarting, so only one press timer runs; the name
		// must match the StartCoroutine string.
		in_point = dest;
		
		StartCoroutine("OnButtonPressTimer");
		
		// OnCardsHit requires this flag and clears it.
		IsPushed = true;
	}
	
	/// <summary>
	/// Arms the catch, then replays a move at the press point itself. That move covers zero
	/// distance, so only the armed release_mode makes OnButtonMoved catch the card.
	/// </summary>
	IEnumerator OnButtonPressTimer()
	{
		yield return new WaitForSeconds (0.2f);	//自動ドラッグ化タイミング

		Debug.Log ("OnButtonPressTimer  END");
		release_mode = 1;
		OnButtonMoved (in_point);
	}

	void SwipeGuideEnable()
	{
		// In mix mode at tutorial status 20, the card is not enlarged and no guide appears,
		// although IsCardCatch has already been set.
		if(EL_Singleton<CardManager>.GetInstance().GetMode() == (int)CardManager.CARD_MODE.MIX &&
	   		EL_Singleton<CardTutorial>.GetInstance().getTutorialStatus() == 20){
			return;
		}
		
		StopCoroutine("OnButtonPressTimer");	//アイコン拡大後自動ドラッグを停止
		
		if(!IsCatchAnimOn)
		{
			// Enlarges to 1.2 times the scale at catch time, so a scale of 1 becomes 1.2.
			DefaultScale = gameObject.transform.localScale;
			IsCatchAnimOn = true;	
			CardCatchScaleTween(DefaultScale.x * 1.2f, DefaultScale.y * 1.2f);
			swipeguide_obj = (GameObject)Instantiate(Resources.Load("Prefabs/Card/_Parts/swipeguide"));
			swipeguide_obj.transform.parent = gameObject.transform;
			// The guide sits CardMoveOnValY + 10 = 40 units below the card centre and 40 units
			// closer on z.
			swipeguide_obj.transform.position = new Vector3(gameObject.transform.position.x,
															gameObject.transform.position.y - CardMoveOnValY - 10,
															gameObject.transform.position.z - 40);
		}
	}
	
	void OnButtonMoved (Vector3 dest)
	{
		// 操作できない状態だったら不許可
		if(EL_Singleton<CardManager>.GetInstance().isTouchLocked()){
			return;
		}
		Debug.Log ("CardsL OnButtonMoved : " + GetCardIndex());

		if(EL_Singleton<CardManager>.GetInstance().GetIsSubmitBack())
		{
			return;
		}

		if(EL_Singleton<CardManager>.GetInstance().getIsCardStatusView()) {
			return;
		}
		////////////////////////////////////
		
		StopCoroutine("OnButtonPressTimer");
		
		switch (EL_Singleton<CardManager>.GetInstance().GetMode())
		{
		case (int)CardManager.CARD_MODE.PURGE:
			// Example: a press at y 500 and a move to y 465 give 500 >= 495, so the drop test
			// passes. Purge mode also requires the gesture to be mostly vertical, so sideways deck
			// swipes do not grab the card.
			if(!IsCardCatch && in_point.y >= dest.y + CardMoveOnValY && IsPermissibleRangeXMoveOn(dest))
			{
				// スワイプ判定
				release_mode = 1;
			}
			
			if(!IsCardCatch)
			{
				// The catch happens once per gesture; later moves skip it because IsCardCatch is
				// already true.
				if (release_mode == 1) {
 					IsCardCatch = true;
					SwipeGuideEnable();
				}
			}
			break;
		case (int)CardManager.CARD_MODE.MIX:
			if(!IsCardCatch && in_point.y >= dest.y + CardMoveOnValY)
			{
				// スワイプ判定
				release_mode = 1;
			}
			
			if(!IsCardCatch)
			{
				if (release_mode == 1) {
 					IsCardCatch = true;
					SwipeGuideEnable();
				}
			}
			break;
		case (int)CardManager.CARD_MODE.EVOL:
			if(!IsCardCatch && in_point.y >= dest.y + CardMoveOnValY)
			{
				// スワイプ判定
				release_mode = 1;
			}
			
			if(!IsCardCatch)
			{
				if (release_mode == 1) {
 					IsCardCatch = true;
					SwipeGuideEnable();
				}
			}
			break;
		case (int)CardManager.CARD_MODE.SELL:
			break;
		default:
			break;
		}
	}

	//在庫整理の左右スワイプによるアイテム掴み防止用の判定
	bool IsPermissibleRangeXMoveOn(Vector3 releasePos)
	{
		// Example: dx 25 and dy -40 give 40 * 0.7 = 28 > 25, so the move counts as vertical; dx 30
		// would not.
		Vector3 dist = releasePos - in_point;
		
		return Mathf.Abs(dist.y) * MOVE_ON_PERMISSIBLE_RANGE_RATE_X > Mathf.Abs(dist.x);
	}
	
	/// <summary>
	/// Release checks neither submit-back nor the status view, so a caught card is always released.
	/// </summary>
	void OnButtonReleased (Vector3 dest)
	{
		// 操作できない状態だったら不許可
		if(EL_Singleton<CardManager>.GetInstance().isTouchLocked()){
			return;
		}
		
		Debug.Log ("CardsL OnButtonReleased : " + GetCardIndex());
		
		//自動ドラッグタイマーを停止
		StopCoroutine("OnButtonPressTimer");
		
		switch (EL_Singleton<CardManager>.GetInstance().GetMode())
		{
		case (int)CardManager.CARD_MODE.PURGE:
			if(IsCardCatch)
			{
				IsCardCatch = false;
				
				// The release point itself must still be 30 below the press, so dragging back up
				// before letting go cancels removal.
				if(in_point.y >= dest.y + CardMoveOnValY)
				{
					EL_Singleton<CardManager>.GetInstance().CardDeckCardRemove(in_point, gameObject.name);
				}
			}
			else
			{
				////////////////////////////////////////////////////////
				// スワイプ判定
				Vector3 lenVector = dest - in_point;
				
				float lenX = Mathf.Abs(lenVector.x);
				float lenY = Mathf.Abs(lenVector.y);
				
				// Example: dx 120 and dy 30 count as a right swipe and call OnDeckNoChangePrev; dx
				// -120 calls OnDeckNoChangeNext.
				if (lenX > lenY && lenX > SWIPE_LENGTH){
					if (lenVector.x >= 0){
						EL_Singleton<CardManager>.GetInstance().OnDeckNoChangePrev();
					}
					else{
						EL_Singleton<CardManager>.GetInstance().OnDeckNoChangeNext();
					}
				}
			}
			break;
		case (int)CardManager.CARD_MODE.MIX:
			//カード強化中は、リリース中断
			if(EL_Singleton<CardTutorial>.GetInstance().getTutorialStatus() == 20){
				break;
			}
			
			if(IsCardCatch)
			{
				IsCardCatch = false;
				
				if(in_point.y >= dest.y + CardMoveOnValY)
				{
					EL_Singleton<CardManager>.GetInstance().CardMixCardRemove(in_point, gameObject.name);
				}
			}
			break;
		case (int)CardManager.CARD_MODE.EVOL:
			if(IsCardCatch)
			{
				IsCardCatch = false;
				
				if(in_point.y >= dest.y + CardMoveOnValY)
				{
					EL_Singleton<CardManager>.GetInstance().CardEvolCardRemove(in_point, gameObject.name);
				}
			}
			break;
		case (int)CardManager.CARD_MODE.SELL:
			break;
		default:
			break;
		}
		// Runs in every mode, including sell and the tutorial skip, so catch state, guide and
		// scale are restored after every release.
		ResetCatchParams();
	}
	
	void OnCardsHit (EX2D_Button button)
	{
		// 操作できない状態だったら不許可
		if(EL_Singleton<CardManager>.GetInstance().isTouchLocked()){
			return;
		}

		//リリースモードでない WITH  掴みモードでない WITH  アニメ処理中ではない WITH 押してます
		if(release_mode != 1 && 
		   !IsCardCatch &&
		   !IsCatchAnimOn &&
		   IsPushed)
		{
			int _index_temp;
			
			//進化モードなら、進化ベースカードのステータスを表示
			if(EL_Singleton<CardManager>.GetInstance().GetMode() == (int)CardManager.CARD_MODE.EVOL)
			{
				// In evolution mode the status shown belongs to the evolution base card, not to
				// this card.
				_index_temp = EL_Singleton<CardManager>.GetInstance().getEvolBaseIndex();
			}
			else
			{
				_index_temp = GetCardIndex();
			}
			
			//カードをロングプレスしたらステータスリストを表示
			int _card_lv = EL_Singleton<CardManager>.GetInstance().getCardsLVs(_index_temp);
			
			//レベルが0のカードはステータスを開かない
			if(_card_lv == 0)
			{
				//何もしない
			}
			else
			{
				EL_Singleton<CardManager>.GetInstance().CardManager_SEPlay(1);
				EL_Singleton<CardManager>.GetInstance().cardStatusViewInit(_index_temp);
			}
		}
		// The reset runs whether or not a view opened. If OnButtonReleased has already run,
		// release_mode is back to 0, and a dragged card is then held back only by IsCatchAnimOn
		// until the shrink tween ends.
		ResetCatchParams();
		IsPushed = false;
	}
	
	void ResetCatchParams()
	{
		StopCoroutine("OnButtonPressTimer");	//アイコン拡大後自動ドラッグを停止
		
		if(IsCardCatch)
		{
			IsCardCatch = false;
		}
		
		if (swipeguide_obj) {
			Destroy (swipeguide_obj);
		}
		
		if(IsCatchAnimOn)
		{
			// IsCatchAnimOn stays true until this shrink tween's handler runs.
			CardCatchScaleTween2 (DefaultScale.x, DefaultScale.y);
		}
		
		//強化終了時に初期化
		release_mode = 0;
	}
}
