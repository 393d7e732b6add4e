/*
 * Shows the crystal draw entry. While the gacha tutorial is active, it attaches an upward finger
 * to the button and hides the button text.
 */
using UnityEngine;

public class GachaList_crystal : MonoBehaviour
{
	[SerializeField]
	private GameObject obj_button;
	[SerializeField]
	private GameObject obj_button_text;

	private void Start()
	{
		bool isTutorial = EL_Singleton<GachaManager>.GetInstance().IsTutorial();
		if (isTutorial) {
			GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Tutorial/Finger"));
			obj.transform.parent = obj_button.transform;
			obj.transform.localPosition = new Vector3(0f, 0f, -100f);
			obj.GetComponent<Finger>().Setup(Finger.TYPE.UP, true);
		}
		// The text stays hidden for the whole tutorial.
		if (obj_button_text != null) obj_button_text.SetActive(!isTutorial);
	}

	private void Update()
	{
	}
}
