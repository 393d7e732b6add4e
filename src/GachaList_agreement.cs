/*
 * Hides the agreement links during the tutorial. Each handler instantiates the notification
 * prefab, then asks NotificationManager to open a help path under AbstractNetworkAction.HOST with
 * a localized title.
 */
using UnityEngine;

public class GachaList_agreement : MonoBehaviour {

	// Use this for initialization
	void Start () {
		gameObject.SetActive(!EL_Singleton<GachaManager>.GetInstance().IsTutorial());
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnPressedTermCrystal() {
		// The prefab is created before the NotificationManager call on the next line, in each of
		// the three handlers.
		Instantiate(Resources.Load("Prefabs/System/Notification"));

		EL_Singleton<NotificationManager>.GetInstance().Open(AbstractNetworkAction.HOST + "/help/termscrystal", GameString.GetString("SYS_TERM_CRYSTAL"));
	}

	void OnPressedTermSpecifi() {
		Instantiate(Resources.Load("Prefabs/System/Notification"));

		EL_Singleton<NotificationManager>.GetInstance().Open(AbstractNetworkAction.HOST + "/help/commercialtransactions", GameString.GetString("SYS_TERM_SPECIFI"));
	}

	void OnPressedTermSettlement() {
		Instantiate(Resources.Load("Prefabs/System/Notification"));
		
		EL_Singleton<NotificationManager>.GetInstance().Open(AbstractNetworkAction.HOST + "/help/paymenthelp/", GameString.GetString("SYS_TERM_SETTLEMENT"));
	}

}
