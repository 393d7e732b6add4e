/*
 * Plays a dropped treasure item's drop animation, then flies a coin or card effect from the item's
 * screen position to the matching counter on the UI camera. Update waits for the drop animation,
 * starts three tweens, and their completion, or destruction of the item, calls CommitAndDestroy,
 * which counts a card once and removes the effect.
 */
using UnityEngine;

public class TreasureItem : MonoBehaviour {
	public const int TYPE_CARD = 2;
	public const int TYPE_COIN = 4;

	[SerializeField]
	private GameObject Coin;

	[SerializeField]
	private GameObject Card;

	[SerializeField]
	private GameObject Anim;

	private const float STOK_ANIMATION_TIME = 0.6f;


	private int type;

	public enum STATE
	{
		NONE = 0,
		DROP_ANIMATION_END_WAIT,
		STOK_ANIMATION_MOVE,
		STOK_ANIMATION_END_WAIT,
	    MAX_NUM
	}
	public  STATE m_State = STATE.NONE;
	private Animation m_DropAnim;
	private GameObject m_StokObj;
	private bool m_isCommited = false;

	/// <summary>
	/// TYPE_CARD shows the card; any other value, TYPE_COIN included, shows the coin.
	/// </summary>
	public void SetType(int _type){
		type = _type;
		Card.SetActive(false);
		Coin.SetActive(false);
		if(type == TYPE_CARD){
			Card.SetActive(true);
		}else{
			Coin.SetActive(true);
		}
	}

    void Start()
	{
		m_State = STATE.DROP_ANIMATION_END_WAIT;

		if (Anim == null){ 
			Debug.LogError("TreasureItem : Anim is null.");
		}
		else{
			m_DropAnim = Anim.GetComponent<Animation>();
		}
	}

	void Update()
	{
		switch (m_State){
		case STATE.NONE:
		case STATE.STOK_ANIMATION_MOVE:
		case STATE.STOK_ANIMATION_END_WAIT:
			break;
		
		case STATE.DROP_ANIMATION_END_WAIT:
			// Runs once when the drop animation stops, since the state leaves
			// DROP_ANIMATION_END_WAIT at once; without a DropManager, no effect is created.
			if ( m_DropAnim.isPlaying != true ){
				m_State = STATE.STOK_ANIMATION_MOVE;
	    		
	    		if(EL_Singleton<DropManager>.GetInstance()){
	    			if(type == TYPE_CARD){
				    	//	ストックモーション作成
						m_StokObj = Instantiate(Resources.Load ("Prefabs/Battle/Effect/TreasureEffectCard")) as GameObject;
					}else{
				    	//	ストックモーション作成
						m_StokObj = Instantiate(Resources.Load ("Prefabs/Battle/Effect/TreasureEffectMoney")) as GameObject;
					}

					GameManager gmInstance = EL_Singleton<GameManager>.GetInstance();
					DropManager dmInstance = EL_Singleton<DropManager>.GetInstance();
					m_StokObj.GetComponent<exSprite>().renderCamera = gmInstance.UICamera;
	    			m_StokObj.transform.localScale = new Vector3(3.0f, 3.0f, 3.0f);
	    			// Converts the item's position from battle camera space to the UI camera's
	    			// world, then places the effect 40 units higher and 3 in front of the card
	    			// counter.
	    			Vector2 screenPos = gmInstance.BattleCamera.WorldToScreenPoint(transform.position);
	    			Vector3 wPos = gmInstance.UICamera.ScreenToWorldPoint(screenPos);
	    			wPos.y += 40.0f;
	    			wPos.z = dmInstance.card.transform.position.z - 3f;
	    			m_StokObj.transform.position = wPos;
	    			m_StokObj.transform.rotation = Quaternion.identity;
					Vector3 stokPos;
					if(type == TYPE_CARD){
						stokPos = dmInstance.card.transform.position;
					}else{
						stokPos = dmInstance.money.transform.position;
					}
	    			iTween.MoveTo(m_StokObj, iTween.Hash(
						"x", stokPos.x, 
						"y", stokPos.y, 
						"time", STOK_ANIMATION_TIME));
	    			iTween.ScaleTo(m_StokObj, iTween.Hash("x", 1.0f, "y", 1.0f, "z", 1.0f, "time", STOK_ANIMATION_TIME)); 
	    			// Over 0.6 seconds the effect shrinks from scale 3 to 1 while turning from 360
	    			// to -360 degrees, two full turns.
	    			iTween.ValueTo(gameObject, iTween.Hash(
	    				"from", 360.0f, "to", -360.0f, "time",
						STOK_ANIMATION_TIME, "easetype", iTween.EaseType.linear,
						"onupdate", "OnRotateUpdate",
						"oncomplete", "OnCompleteStok"));
	    		}
			}
			break;
		}
	}

	void OnRotateUpdate(float rot)
	{
		if(m_StokObj){
			m_StokObj.transform.rotation = Quaternion.Euler(new Vector3(0.0f,0.0f, rot));
		}
	}

	void OnCompleteStok(){
		CommitAndDestroy();
	}

	public void OnDestroy()
	{
		CommitAndDestroy();
	}
	
	/// <summary>
	/// Both completion and OnDestroy call this, so m_isCommited keeps a card from being counted
	/// twice.
	/// </summary>
	public void CommitAndDestroy(){
		if(type == TYPE_CARD){
			if(!m_isCommited){
				EL_Singleton<DropManager>.GetInstance().CommitCardCount();
				m_isCommited = true;
			}
		}
		if (m_StokObj != null){
			Destroy(m_StokObj);
			m_StokObj = null;
		}
	}
}
