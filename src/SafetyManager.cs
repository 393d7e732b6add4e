/*
 * Sets the guardian password by sending the entered value as all three password arguments, with
 * flag 1, to the shared check.
 */
using UnityEngine;

// 保護者パスワード設定 (Prefabs/Advanced/SafetyManager, ConfigManagerの安心モードONで開く): 設定できたら安心モードにする
public class SafetyManager : SafetyCheckManager
{
	protected override void SendPassword(string password)
	{
		NetworkRequestManager.GetInstance().requestSetParentPassword(password, password, password, 1, OnCheckPassword);
	}

	protected override bool parentMode { get { return true; } }
}
