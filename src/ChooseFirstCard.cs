/*
 * Shows the first-card choice dialog. Open scales the panel in from zero, spawns one list row per
 * tutorial card from GameManager and gives each row OpenCardDetail as its press callback. A press
 * in MAIN state opens a card status view, and confirming it runs Close. Close scales the panel out
 * and then passes the chosen card's cardId to the delegate stored by Open. The STATE field gates
 * presses so that only one detail view is open at a time. Update spawns a sweep effect once a
 * second, cycling over three row positions.
 */
using UnityEngine;

/**
 * 起動時 初回ログイン時に使うカード選択ダイアログを表示する
 * */
public class ChooseFirstCard : MonoBehaviour {
	public delegate void OnCloseCompleteDelegate(int card_id);
	/// <summary>
	/// Set by Open and invoked only from OnCloseComplete; if Open was given no handler, closing
	/// reports nothing.
	/// </summary>
	private OnCloseCompleteDelegate onCloseCompleteDelegate;
	public enum STATE{
		NONE = 0,
		OPEN,
		MAIN,
		DETAIL,
		CLOSE
	}
	private STATE state = STATE.NONE;	// 現在の状態
	/// <summary>
	/// Index of the card whose detail view is open; it is read again when that view confirms, to
	/// choose the card passed to Close.
	/// </summary>
	private int card_index;
	// Use this for initialization
	void Start () {
	
	}
	// Update is called once per frame
	private float delta_time;
	/// <summary>
	/// Cycles through 1, 2 and 3 so each second's sweep lands on the next row: after 3 it wraps to
	/// 0 and is then incremented to 1.
	/// </summary>
	public int card_shine_id;
	void Update () {
		// Fires at most once per second of game time; delta_time starts at 0, so the first sweep
		// appears once Time.time passes 1.
		if(Time.time > delta_time+1f){
			delta_time = Time.time;
			if(card_shine_id >= 3)
				card_shine_id =0;
			card_shine_id++;
			GameObject obj_glowring = (GameObject) (Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/CardSweep")));
			obj_glowring.transform.parent = this.transform;
			// The y offset steps by 180 to match the rows laid out in Open: id 1 gives -250 (row
			// 2), id 2 gives -70 (row 1) and id 3 gives 110 (row 0).
			obj_glowring.transform.localPosition = new Vector3(-149.5795f, -250f + 180f*(card_shine_id-1), -10);
			obj_glowring.transform.localScale = new Vector3(1.815859f, 1.361246f, 0.9f);
			obj_glowring.transform.localRotation = Quaternion.Euler(0,0,90f);
		}
	}
	
	/**
	 * カード選択ダイアログを開く
	 * */
	public void Open(OnCloseCompleteDelegate handle){
		onCloseCompleteDelegate = handle;
		state = STATE.OPEN;
		// Vector3.forward leaves x and y at 0, so the panel starts invisible and iTween grows it
		// to full size over 0.25 s; presses during this animation are ignored until OnOpenComplete
		// sets MAIN.
		this.transform.localScale = Vector3.forward;
		iTween.ScaleTo(this.gameObject,iTween.Hash("x",1,"y",1,"islocal",true,"time",0.25f,"oncomplete","OnOpenComplete"));
		
		var cardList = GameManager.GetInstance().GetTutorialChoosingCardList();
		var cardTexture = GameManager.GetInstance().GetTutorialChoosingCardTexture();
		// The card list and the texture list are indexed in parallel, so the texture list needs at
		// least as many entries as there are cards.
		GameObject[] obj = new GameObject[cardList.Count];
		for(int i = 0; i < obj.Length; i++){
			obj[i] = (GameObject) (Object.Instantiate(Resources.Load("Prefabs/Tutorial/ChooseFirstCardList")));
			obj[i].transform.parent = transform;
			// Rows stack downward 180 units apart starting from y 110; for example, the third row
			// (i = 2) sits at -250.
			obj[i].transform.localPosition = new Vector3(0,110f-180f*i,-1);
			obj[i].transform.localScale = Vector3.one;
			
			// The description key is suffixed with the row index, so a string
			// TUTORIAL_CHOOSE_FIRST_CARD_0, _1 and so on is needed for every card.
			string description = GameString.GetString ("TUTORIAL_CHOOSE_FIRST_CARD_"+i);
			
			obj[i].GetComponent<ChooseFirstCardList>().Open(i, (UserCardData)(cardList[i]), cardTexture[i], description, OpenCardDetail);
		}
	}
	private void OnOpenComplete(){
		state = STATE.MAIN;
	}
	
	private void OpenCardDetail(int _card_index){
		// Ignores presses while the panel is opening, while a detail view is already shown, or
		// while the panel is closing.
		if (state != STATE.MAIN)
			return;
		card_index = _card_index;
		state = STATE.DETAIL;
		
		var userData = (UserCardData)(GameManager.GetInstance().GetTutorialChoosingCardList()[card_index]);
		
		var texture = GameManager.GetInstance().GetTutorialChoosingCardTexture()[card_index];
		
		GameObject obj_detail = (GameObject)(Object.Instantiate(Resources.Load("Prefabs/Card/cardstatusview")));
		// The detail view is parented beside this panel rather than under it, so it is unaffected
		// by this panel's scaling, and it is placed 30 units lower in z.
		obj_detail.transform.parent = this.gameObject.transform.parent;
		obj_detail.transform.localPosition = new Vector3(0,0,this.transform.localPosition.z-30);
		obj_detail.transform.localScale = Vector3.one;
		
		cardStatusView.SetupInfo info = new cardStatusView.SetupInfo();
		info.name = userData.name;
		info.skill_1 = userData.answerSkillData.name;
		info.skill_2 = userData.spSkillData.name;
		info.skill_1_detail = userData.answerSkillData.text;
		info.skill_2_detail = userData.spSkillData.text;
		info.skill_2_timing	= (int)userData.spSkillData.timing;
		info.lv_now = userData.level;
		info.lv_max = userData.maxLv;
		info.exp_now = userData.nowLvExp;
		// Shows the experience still needed; for example, nextExp 150 and nowLvExp 40 give 110.
		info.exp_next = userData.nextExp - userData.nowLvExp;
		info.hp = (int)userData.health;
		info.atk = (int)userData.attack;
		info.cost = userData.cost;
		info.card = texture;
		info.bigImage = null;
		info.evolNum = userData.evoNow;
		info.evolMax = userData.evoMax;
		info.elem = userData.attr;
		info.breedName = userData.breedName;
		info.awakeSkillLevel = userData.awakeSkillLevel;
		info.awakeSkills = userData.AwakeSkills;
		// ステータス上昇
		info.hpAddition = userData.healthAddition;
		info.atkAddition = userData.attackAddition;
		info.costBoost = userData.costBonus;
		info.rarity = userData.rarity;
		
		// The view opens in TUTORIAL mode with the confirmation text and reports its result
		// through OnCardDetailCloseComplete.
		obj_detail.GetComponent<cardStatusView>().Setup(info, OnCardDetailCloseComplete, cardStatusView.TYPE.TUTORIAL, GameString.GetString("TUTORIAL_CHOOSE_FIRST_CARD_CONF"));
	}
	private void OnCardDetailCloseComplete(int result){
		// Result 1 confirms the choice; any other value returns to MAIN so that another row can be
		// pressed.
		if(result == 1){// yes
			// クローズへ遷移
			Close(card_index);
		}else{
			// キャンセル
			state = STATE.MAIN;
		}
	}
	
	
	public void Close(int card_index){
		state = STATE.CLOSE;
		// Resets to full scale before shrinking x and y to 0; the index travels as
		// oncompleteparams to OnCloseComplete.
		this.transform.localScale = Vector3.one;
		iTween.ScaleTo(this.gameObject,iTween.Hash("x",0,"y",0,"islocal",true,"time",0.25f,"oncomplete","OnCloseComplete","oncompleteparams",card_index));
	}
	private void OnCloseComplete(int card_index){
		if(onCloseCompleteDelegate != null){
			var cardList = GameManager.GetInstance().GetTutorialChoosingCardList();
			// Converts the row index back into the card's cardId, which is the value the caller
			// receives.
			UserCardData card = (UserCardData)(cardList[card_index]);
			onCloseCompleteDelegate(card.cardId);
		}
	}
}
