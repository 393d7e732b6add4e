/*
 * Opens and closes a rarity panel for one drawn card from GachaManager's result list;
 * destroyRankUI uses the panel stored by bootRankUI, so it must come after it.
 */
using UnityEngine;
using System.Collections;

public class GachaRankCall : MonoBehaviour {

	[SerializeField]
	GameObject m_rootObj;

	GachaEventRankUI m_rankUI;

	void Start () {
	
	}

	void Update () {
	
	}

	public void bootRankUI(int idx){

		GachaUserCardData userCard;
		 ArrayList resultlist = EL_Singleton<GachaManager>.GetInstance().GetResultList();
		 userCard = (GachaUserCardData)resultlist[idx];


		// レアリティ用UIを開く
		GameObject preObj = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaEventRankUI"));
		preObj.transform.parent = m_rootObj.transform;
		// Negating the root's local position cancels the root's offset when the root has unit
		// scale and no rotation.
		preObj.transform.localPosition = -m_rootObj.transform.localPosition;
		preObj.transform.localScale = Vector3.one;
		m_rankUI = (GachaEventRankUI)preObj.GetComponent(typeof(GachaEventRankUI));

		m_rankUI.OpenRarity((Consts.RARITY)userCard.cardData.rarity);
	}

	public void destroyRankUI(){
		m_rankUI.CloseRarity();
		m_rankUI = null;
	}
}
