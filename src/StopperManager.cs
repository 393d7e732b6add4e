/*
 * Age entry opens on Start, and a confirmed age is sent with SetAge. Only a non-negative reply
 * leads to the stopper flag request, and a status of 1 updates the local setting and shows an
 * auto-closing notice.
 */
using UnityEngine;

// 課金ストッパー設定 (Prefabs/Advanced/StopperManager, ConfigManagerのSTOPPER ONで開く): 年齢を登録してからストッパーをONにする
public class StopperManager : MonoBehaviour
{
	void Start()
	{
		// 年月入力はこのプレハブのAge。閉じるとこのオブジェクトごと消える
		GetComponent<Age>().Open(OnAgeClosed);
	}

	private void OnAgeClosed(int result, int year, int month)
	{
		// もどる: 何も送らない (ConfigManagerが毎フレームボタンを描き直す)
		if (result < 0) { return; }
		// 年齢が受け付けられたときだけストッパーをONにする (断られるとSetAgeは-1を渡す)
		Game.User.Info.SetAge(year, month, (r) => {
			if (r < 0) { return; }
			NetworkRequestManager.GetInstance().requestSetStopperFlag(1, OnSetStopperFlag);
		});
	}

	// ConfigManagerのOFF側と同じく、1だけが成功
	private void OnSetStopperFlag(int status)
	{
		if (status == 1)
		{
			PlayersStatus.GetInstance().SetConfigStatus_STOPPER(1);
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			DialogManager.GetInstance().SetDialogInfo(DialogManager.CommonDialog.OK, GameString.GetString("STOPPER_TITLE"), GameString.GetString("STOPPER_ON"));
			DialogManager.GetInstance().SetAutoDestroy(true);
		}
		else
		{
			Debug.LogWarning("ERROR:" + status);
			// The error dialog gets no callback, so nothing is resent and the local flag stays as
			// it was.
			DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.CommonDialog.OK, status, null);
		}
	}
}
