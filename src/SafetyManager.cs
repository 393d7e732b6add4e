using UnityEngine;

// 保護者パスワード設定 (Prefabs/Advanced/SafetyManager, ConfigManagerの安心モードONで開く): 設定できたら安心モードにする
public class SafetyManager : MonoBehaviour
{
	private GameObject obj_keyboard;

	void Start()
	{
		obj_keyboard = (GameObject)Instantiate(Resources.Load("Prefabs/System/Keyboard"));
		obj_keyboard.transform.parent = transform;
		obj_keyboard.transform.localPosition = Vector3.zero;
		Keyboard.OpenInfo info = new Keyboard.OpenInfo();
		info.type = TouchScreenKeyboardType.ASCIICapable;
		obj_keyboard.GetComponent<Keyboard>().Open(info, OnPassword);
	}

	private void OnPassword(Keyboard.RESULT result, string password)
	{
		Destroy(obj_keyboard);
		if (result != Keyboard.RESULT.OK)
		{
			Destroy(gameObject);
			return;
		}
		NetworkRequestManager.GetInstance().requestSetParentPassword(password, password, password, 1, OnSetPassword);
	}

	private void OnSetPassword(int result, UserStatusData userStatusData)
	{
		if (result < 0)
		{
			Debug.LogWarning("ERROR:" + result);
			DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.CommonDialog.OK, result, (r) => { Destroy(gameObject); });
			return;
		}
		NetworkRequestManager.GetInstance().requestSetParentalPassFlag(1, OnSetParentalPassFlag);
	}

	private void OnSetParentalPassFlag(int result)
	{
		if (result < 0)
		{
			Debug.LogWarning("ERROR:" + result);
			DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.CommonDialog.OK, result, (r) => { Destroy(gameObject); });
			return;
		}
		PlayersStatus.GetInstance().UserParentStatus = true;
		Destroy(gameObject);
	}
}
