/*
 * Drives one card in the owned-card list used for sell, mix and evolution-material selection.
 * Initialize draws the frame, rarity badge and picture from the CardManager singleton, using the
 * number in the GameObject's name. In evolution mode it uses the material data instead, waits in
 * Update until the manager's material images have loaded, and keeps a cover over every card the
 * manager marks unavailable each frame. A card can be pulled 80 units toward lower y and released
 * to remove it from the mix or sell selection. Purge and evolution modes disable dragging, and a
 * tap only undoes the press effects.
 */
using UnityEngine;

public class CardsSell : MonoBehaviour
{
	/// <summary>
	/// Drop in y from the press point that is needed both to catch the card while moving and to
	/// remove it on release.
	/// </summary>
	const int CardMoveOnValY = 80;
	
	public exSprite     CardBody;
	public GameObject   CardChara;
	public exSprite     CardIconRarity;

	/// <summary>
	/// Hidden by Initialize; shown only for evolution-mode cards the manager marks FAVORITE.
	/// </summary>
	[SerializeField]
    exSprite m_favoriteIcon;
	
	Vector3 in_point;
	
	bool IsCardCatch = false;
	/// <summary>
	/// Set to 1 by a qualifying swipe, and nothing in this class sets it back to 0. After the first
	/// swipe, any later move with no catch sets IsCardCatch without the distance test.
	/// </summary>
	int release_mode = 0;
	
	GameObject swipeguide_obj;

	/// <summary>
	/// Makes the material image load in Update happen only once.
	/// </summary>
	bool CARDS_EVOL_IMAGE_LOAD_COMPLETE = false;

	public exSprite     EvolStampIcon;
	
	/// <summary>
	/// Instance built by setCover; IsSetCardCover tracks whether it exists.
	/// </summary>
	GameObject cardsCover;
	bool IsSetCardCover = false;
	
	bool IsCatchAnimOn = false;
	
 	Vector3 DefaultScale;
	
	int GetCardType(){
		string name = gameObject.name;
		
		int _num = int.Parse (name);
		int _attr = 
			EL_Singleton<CardManager>.GetInstance().GetCardsTypes(
				EL_Singleton<CardManager>.GetInstance().MixParamPurge(_num));
		
		return _attr;
	}
	
	/// <summary>
	/// The GameObject name is parsed with int.Parse, which throws if it is not numeric, and the
	/// result is mapped through MixParamPurge.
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
	
	/// <summary>
	/// Uses variant 0 of the texture; the index is passed through MixParamPurge once more before
	/// the lookup.
	/// </summary>
	void SetCardImage(){
		int _num = GetCardIndex();
		Texture2D tex2 = 
			EL_Singleton<CardManager>.GetInstance().GetTexture2D(
				EL_Singleton<CardManager>.GetInstance().MixParamPurge(_num), 0);
		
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
	/// An empty name disables the sprite instead of selecting one.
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
	/// Skill types 1 to 3 map to icons; any other value gives an empty name.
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
	
	//-----======[進化素材制御スクリプト]=====-----
	int getEvolSozaiRarity(){
		int _rarity = EL_Singleton<CardManager>.GetInstance().getEvolSozaiRarity(GetCardIndex());
		
		Debug.Log("getEvolSozaiRarity : " + _rarity);
		
		return _rarity;
	}
	
	/// <summary>
	/// Same 1 to 8 mapping onto C through SS as getRarityFileName, but driven by the material
	/// rarity.
	/// </summary>
	string getRarityFileNameEvolParts(){
		string _str = string.Empty;
		
		if (getEvolSozaiRarity() == 1) {
			_str = "rare_C";
		}
		else if (getEvolSozaiRarity() == 2) {
			_str = "rare_Cplus";
		}
		else if (getEvolSozaiRarity() == 3) {
			_str = "rare_B";
		}
		else if (getEvolSozaiRarity() == 4) {
			_str = "rare_Bplus";
		}
		else if (getEvolSozaiRarity() == 5) {
			_str = "rare_A";
		}
		else if (getEvolSozaiRarity() == 6) {
			_str = "rare_Aplus";
		}
		else if (getEvolSozaiRarity() == 7) {
			_str = "rare_S";
		}
		else if (getEvolSozaiRarity() == 8) {
			_str = "rare_SS";
		}
		else {
			_str = string.Empty;
		}
		
		return _str;
	}
	
	//------------------------
	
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
	
	//-----======[進化素材制御スクリプト]=====-----
	void SetCardImageEvolParts(){
		
		Debug.Log ("-----=====SetCardImageEvolParts=====-----");
		
		int _i = GetCardIndex();
		Debug.Log ("c_num:" + _i);
		
		Texture2D tex2;
		// The array is read at index minus one, so card index 1 uses element 0. Update calls this
		// only after the manager reports loading done.
		tex2 = EL_Singleton<CardManager>.GetInstance().evol_sozai_textureArray[_i - 1];
		
		CardChara.renderer.material.mainTexture = tex2;
	}
	
	/// <summary>
	/// For a real card, evolution mode always shows the stamp; other modes show it only for race 1.
	/// </summary>
	void SetEX2DEvolStampIcon(){
		if (!EL_Singleton<CardManager>.GetInstance().GetIsNoCard(GetCardIndex())) {
			if(EL_Singleton<CardManager>.GetInstance().GetMode() == (int)CardManager.CARD_MODE.EVOL){
				//進化素材リストの決定バー
				EvolStampIcon.enabled = true;
				EvolStampIcon.Commit();
			}
			else if(EL_Singleton<CardManager>.GetInstance().GetCardsRace(GetCardIndex()) == 0){
				//進化素材リストの項目スプライト
				EvolStampIcon.enabled = false;
				EvolStampIcon.Commit();
			}
			else if (EL_Singleton<CardManager>.GetInstance().GetCardsRace(GetCardIndex()) == 1) {
				//進化済みの描画
				EvolStampIcon.enabled = true;
				EvolStampIcon.Commit();
			}
			else {							//通常
				//通常
				EvolStampIcon.enabled = false;
				EvolStampIcon.Commit();
			}
		}
	}
	
	void Start()
	{
		Initialize ();			
	}
	
	/// <summary>
	/// Public so the card can be redrawn after Start. The type stays 0 in evolution mode because
	/// SetCardFrame then takes the attribute from the material data.
	/// </summary>
	public void Initialize(){		
		//-----======[進化素材制御スクリプト]=====-----
		int _type = 0;
		
		m_favoriteIcon.renderer.enabled = false;
		//お気に入りマークを非表示に設定しておく
		//表示したい場合はm_favoriteIconのenabledをtrue
		
		if (EL_Singleton<CardManager>.GetInstance().GetMode() != (int)CardManager.CARD_MODE.EVOL)	//進化素材ではない場合
		{
			_type = GetCardType();
		}
		
		SetCardFrame(CardBody, _type);
		Debug.Log ("cardsell start");
		
//========================================================
		if(EL_Singleton<CardManager>.GetInstance().GetMode() == (int)CardManager.CARD_MODE.EVOL){
			// Builds the evolution cover immediately instead of waiting for the first Update.
			setCovers();
		}
		SetEX2DEvolStampIcon();
	}
	
	/// <summary>
	/// In evolution mode, loads the material image on the first frame the manager reports it ready.
	/// It then reruns setCovers every frame so the cover follows changes in the manager's state.
	/// </summary>
	void Update()
	{
		//-----======[進化素材制御スクリプト]=====-----
		if (EL_Singleton<CardManager>.GetInstance().GetMode() == (int)CardManager.CARD_MODE.EVOL)
		{
			if(!CARDS_EVOL_IMAGE_LOAD_COMPLETE && EL_Singleton<CardManager>.GetInstance().EVOL_IMAGE_LOAD_COMPLETE)
			{
				CARDS_EVOL_IMAGE_LOAD_COMPLETE = true;
				
				SetCardImageEvolParts();
			}
			
			//------===[カード詳細リストへの対応のためここに配置]====------
			setCovers();
		} 
		//------------------------
	}





	/// <summary>
	/// While the manager marks the index unavailable, builds at most one cover. The prefab depends
	/// on its param: DECK, FAVORITE (which also shows the favorite mark), or any other value. Once
	/// the mark is gone, the cover is destroyed.
	/// </summary>
	void setCovers(){
		bool flg = false;
		int _index;
		
		if(EL_Singleton<CardManager>.GetInstance().GetMode () != (int)CardManager.CARD_MODE.EVOL){
			m_favoriteIcon.renderer.enabled = false;
		}
		else{
			_index = GetCardIndex();
			if(EL_Singleton<CardManager>.GetInstance().getEvolIsNone (_index)){
				if(!IsSetCardCover){
					flg = false;
					if(EL_Singleton<CardManager>.GetInstance().getEvolCardParam(_index) == CardManager.EVOL_CARD_PARAM.DECK){
						cardsCover = setCover("CardList_CoverDeck");
						m_favoriteIcon.renderer.enabled = false;
					}
					else if(EL_Singleton<CardManager>.GetInstance().getEvolCardParam(_index) == CardManager.EVOL_CARD_PARAM.FAVORITE){
						cardsCover = setCover("CardList_CoverDisable");
						m_favoriteIcon.renderer.enabled = true;
					}
					else{
						cardsCover = setCover("CardList_Cover_EvolNone");
						m_favoriteIcon.renderer.enabled = false;
					}
				}
			}
			else{
				m_favoriteIcon.renderer.enabled = false;
				flg = true;
			}
 		}
		// An existing cover is re-parented and repositioned on each call, before the clearing
		// below.
		if(IsSetCardCover){
			setCoverPos(cardsCover);
		}
		if(flg){
			CoverClear(cardsCover);
		}
	}
	
	GameObject setCover(string _str=""){
		// Setting the flag first keeps setCovers from building a second cover.
		IsSetCardCover = true;
		return (GameObject)Instantiate (Resources.Load ("Prefabs/Card/_Parts/" + _str) );
	}
	
	void setCoverPos(GameObject _obj){
		_obj.transform.parent = gameObject.transform;
		// The cover sits 10 above the card centre and 50 closer on z, and its local scale is reset
		// to one after parenting.
		_obj.transform.position = new Vector3(gameObject.transform.position.x, 
		                                      gameObject.transform.position.y + 10,
		                                      gameObject.transform.position.z - 50);
		_obj.transform.localScale = Vector3.one;
	}
	
	void CoverClear(GameObject _obj){
		// Clearing the flag lets a later unavailable state build a new cover.
		IsSetCardCover = false;
		Destroy(_obj);
	}
	
	void SetCardFrame(exSprite sprite, int attr)
	{
		int _i = GetCardIndex();
		Debug.Log ("cnum:" + _i);
		
		string _str = string.Empty;
		// Outside evolution mode the picture and normal rarity are set here. In evolution mode the
		// material rarity is used, and the incoming attribute is replaced by the material
		// attribute at index minus one.
		if(EL_Singleton<CardManager>.GetInstance().GetMode() != (int)CardManager.CARD_MODE.EVOL){
			SetCardImage();
			setEX2DIndex(CardIconRarity, getRarityFileName());
		}
		else{
			setEX2DIndex(CardIconRarity, getRarityFileNameEvolParts());
			attr = EL_Singleton<CardManager>.GetInstance().getEvolSozaiAttr(_i - 1);
		}
		
		// The attribute picks one of three own_frame sprites; an unmatched value leaves the name
		// empty.
		switch(attr)
		{
		case (int)CardManager.CARD_TYPE.DOMINON:
			_str = "own_frame3";
			break;
		case (int)CardManager.CARD_TYPE.JEWEL:
			_str = "own_frame1";
			break;
		case (int)CardManager.CARD_TYPE.MYSTERY:
			_str = "own_frame2";
			break;
		default:
			break; 
		}
		
		int i = sprite.atlas.GetIndexByName(_str);
		sprite.SetSprite(sprite.atlas, i, false);
		sprite.Commit();

	}
	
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
	
	void CardCatchTween_CompleteHandler2()
	{
		Debug.Log ("|----CardCatchTween_CompleteHandler----|");
		Debug.Log ("|------------------------------------------|");
		// Clearing the flag lets the next press enlarge the card again.
		IsCatchAnimOn = false;
	}
	
	void OnButtonPressed (Vector3 dest)
	{
		// 操作できない状態だったら不許可
		if(EL_Singleton<CardManager>.GetInstance().isTouchLocked()){
			return;
		}
		if(EL_Singleton<CardManager>.GetInstance().GetIsSubmitBack())
		{
			return;
		}
		
		//ドラッグ不可能ならここで処理を抜ける
		switch (EL_Singleton<CardManager>.GetInstance().GetMode())
		{
		// Purge and evolution modes ignore presses entirely.
		case (int)CardManager.CARD_MODE.PURGE:
			break;
		case (int)CardManager.CARD_MODE.EVOL:
			break;
		default:
			// Tutorial status 20 blocks dragging, returning before in_point is stored.
			if(EL_Singleton<CardTutorial>.GetInstance().getTutorialStatus() == 20){
				return;
			}
			
			in_point = dest;
			// Enlarging and the guide happen at press time, not at catch time. The card is scaled
			// 1.2 from its current scale, and the guide sits 20 below the card and 40 closer on z.
			if(!IsCatchAnimOn)
			{
				DefaultScale = gameObject.transform.localScale;
				IsCatchAnimOn = true;	
				CardCatchScaleTween(DefaultScale.x * 1.2f, DefaultScale.y * 1.2f);
				swipeguide_obj = (GameObject)Instantiate (Resources.Load ("Prefabs/Card/_Parts/swipeguide"));
				swipeguide_obj.transform.parent = gameObject.transform;
				swipeguide_obj.transform.position = new Vector3(gameObject.transform.position.x,
																gameObject.transform.position.y - 20,
																gameObject.transform.position.z - 40);
			}
			break;
		}
	}
	
	void OnButtonMoved (Vector3 dest)
	{
		// 操作できない状態だったら不許可
		if(EL_Singleton<CardManager>.GetInstance().isTouchLocked()){
			return;
		}
		if(EL_Singleton<CardManager>.GetInstance().GetIsSubmitBack())
		{
			return;
		}

		//ドラッグ不可能ならここで処理を抜ける
		switch (EL_Singleton<CardManager>.GetInstance().GetMode())
		{
		case (int)CardManager.CARD_MODE.PURGE:
			break;
		case (int)CardManager.CARD_MODE.EVOL:
			break;
		default:
			// Example: a press at y 500 and a move to y 410 give 500 >= 490, which arms the catch;
			// y 430 would not.
			if(!IsCardCatch && in_point.y >= dest.y + CardMoveOnValY)
			{
				// スワイプ判定
				release_mode = 1;
			}
			
			if(!IsCardCatch)
			{
				if (release_mode == 1) {
 					IsCardCatch = true;
				}
			}
			break;
		}
	}
	
	/// <summary>
	/// Release does not check submit-back, so it always restores the scale and removes the guide.
	/// </summary>
	void OnButtonReleased (Vector3 dest)
	{
		// 操作できない状態だったら不許可
		if(EL_Singleton<CardManager>.GetInstance().isTouchLocked()){
			return;
		}
		
		switch (EL_Singleton<CardManager>.GetInstance().GetMode())
		{
		case (int)CardManager.CARD_MODE.PURGE:
			break;
		case (int)CardManager.CARD_MODE.MIX:
			if(EL_Singleton<CardTutorial>.GetInstance().getTutorialStatus() == 20){
				break;
			}
			
			if(IsCardCatch)
			{
				IsCardCatch = false;
				
				// The release point itself must still be 80 below the press.
				if(in_point.y >= dest.y + CardMoveOnValY)
				{
					EL_Singleton<CardManager>.GetInstance().CardMixCardRemove(in_point, gameObject.name);
				}
			}
			break;
		case (int)CardManager.CARD_MODE.EVOL:
			break;
		case (int)CardManager.CARD_MODE.SELL:
			if(IsCardCatch)
			{
				IsCardCatch = false;	
				if(in_point.y >= dest.y + CardMoveOnValY)
				{
					EL_Singleton<CardManager>.GetInstance().CardSellCardRemove(in_point, gameObject.name);
				}
			}
			break;
		default:
			break;
		}
		// Runs in every mode; the shrink starts only if the press enlarged the card.
		if(IsCatchAnimOn)
		{
			CardCatchScaleTween2 (DefaultScale.x, DefaultScale.y);
		}
		
		if (swipeguide_obj) {
			Destroy (swipeguide_obj);
		}
	}
	
	void OnCardsHit (EX2D_Button button)
	{
		// 操作できない状態だったら不許可
		if(EL_Singleton<CardManager>.GetInstance().isTouchLocked()){
			return;
		}
		// A tap destroys the guide and shrinks the card back, but it resets neither IsCardCatch
		// nor release_mode.
		if (swipeguide_obj) {
			Destroy (swipeguide_obj);
		}
		if(IsCatchAnimOn)
		{
			CardCatchScaleTween2 (DefaultScale.x, DefaultScale.y);
		}
	}
}
