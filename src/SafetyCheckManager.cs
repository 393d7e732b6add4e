/*
 * Opens a keyboard for the parent password. Cancelling closes this manager. An accepted password
 * is checked by the server, then the parental flag is set to parentMode, and finally the player's
 * status is updated. A negative result at either step shows an error dialog, and closing that
 * dialog destroys this object.
 */
using UnityEngine;

// 保護者パスワード確認 (Prefabs/Advanced/SafetyCheckManager, ConfigManagerの安心モードOFFで開く): 合えば安心モードを切る
public class SafetyCheckManager : MonoBehaviour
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
		// The keyboard is removed before the result is checked, so it goes away on cancel as well
		// as on OK.
		Destroy(obj_keyboard);
		if (result != Keyboard.RESULT.OK)
		{
			Destroy(gameObject);
			return;
		}
		SendPassword(password);
	}

	// 安心モードOFF: パスワードを確かめる (ONのSafetyManagerは設定する)
	protected virtual void SendPassword(string password)
	{
		NetworkRequestManager.GetInstance().requestCheckParentPassword(password, OnCheckPassword);
	}

	// 受け付けられたあとの安心モード
	protected virtual bool parentMode { get { return false; } }

	// 合わないパスワードはサーバーが負の結果で断る: 安心モードはそのまま
	protected void OnCheckPassword(int result, UserStatusData userStatusData)
	{
		if (result < 0)
		{
			Debug.LogWarning("ERROR:" + result);
			DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.CommonDialog.OK, result, (r) => { Destroy(gameObject); });
			return;
		}
		NetworkRequestManager.GetInstance().requestSetParentalPassFlag(parentMode ? 1 : 0, OnSetParentalPassFlag);
	}

	private void OnSetParentalPassFlag(int result)
	{
		if (result < 0)
		{
			Debug.LogWarning("ERROR:" + result);
			DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.CommonDialog.OK, result, (r) => { Destroy(gameObject); });
			return;
		}
		// The local status changes only after the server accepts the flag.
		PlayersStatus.GetInstance().UserParentStatus = parentMode;
		Destroy(gameObject);
	}
}
