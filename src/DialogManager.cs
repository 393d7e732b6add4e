/*
 * Holds a reference to the dialog most recently attached and routes open, callback and close
 * requests to it, raising events when a dialog opens or finishes closing. The Invoke helpers
 * instantiate the dialog prefab, whose Awake attaches the new dialog here, so the calls after it
 * act on that instance. Attaching a new dialog closes the previous one with RESULT_NO.
 */
using UnityEngine;
using System;

public class DialogManager : EL_Singleton<DialogManager>
{
	public delegate void OnOpenDialogDelegate();
	public event OnOpenDialogDelegate OnOpenDialogEvent;
	
	public delegate void OnCloseDialogDelegate();
	public event OnCloseDialogDelegate OnCloseDialogEvent;
	//----------------------------------
	private Dialog dialog;
	
	/// <summary>
	/// TYPE_NETWORK makes Dialog.Open destroy the dialog without showing it.
	/// </summary>
	public const int TYPE_OK =1;
	public const int TYPE_YESNO =2;
	public const int TYPE_NETWORK =3;
	public const int TYPE_RANDOM_PRESENT =4;
	public const int RESULT_NO	=0;
	public const int RESULT_YES	=1;
	// Names that callers from other versions use for the same types and results.
	public const int NETWORK_ERROR_TYPE_RETRY = TYPE_YESNO;
	public const int NETWORK_ERROR_TYPE_NO_RETRY = TYPE_OK;
	public const int HAVE_RETRY = TYPE_YESNO;
	public const int ONLY_RETRY = TYPE_OK;
	public const int SINGLE = TYPE_OK;
	public const int TYPE_ONE_BUTTON = TYPE_OK;
	public const int OK_CANCEL = TYPE_YESNO;
	public const int RETRY_STATUS_CANCEL = RESULT_NO;
	public const int RETRY_STATUS_RETRY = RESULT_YES;
	public const int RESULT_CANCEL = RESULT_NO;
	public const int DIALOG_RESULT_OK = RESULT_YES;
	/// <summary>
	/// These nested classes give more names, and each of them resolves to TYPE_OK, TYPE_YESNO,
	/// RESULT_NO or RESULT_YES.
	/// </summary>
	public static class TYPE { public const int OK = TYPE_OK, YESNO = TYPE_YESNO, YES_NO = TYPE_YESNO, AUTOMATIC_LOGIN = TYPE_YESNO; }
	public static class Type { public const int OK = TYPE_OK, YESNO = TYPE_YESNO; }
	public static class DialogType { public const int ONE_BUTTON = TYPE_OK, TYPE_YES_ONLY = TYPE_OK; }
	public static class DIALOG_TYPE { public const int OK = TYPE_OK, OK_CANCEL = TYPE_YESNO, General_1B = TYPE_OK, General_2B = TYPE_YESNO, Communication_State_B = TYPE_YESNO; }
	public static class DIALOGTYPE { public const int ERROR = TYPE_YESNO, RETRY = TYPE_YESNO, WARNNING_YESNO = TYPE_YESNO; }
	public static class DIALOG_STYLE { public const int YESNO = TYPE_YESNO; }
	public static class CommonDialog { public const int OK = TYPE_OK, YES_NO = TYPE_YESNO, NO = RESULT_NO, YES = RESULT_YES; }
	public static class NetworkErrorType { public const int RETRY_CANCEL = TYPE_YESNO; }
	public static class PARAM_TYPE { public const int LOGIN_QUIZ = TYPE_YESNO, MONEYTREE = TYPE_YESNO; }
	public static class SINCE { public const int MESSAGE = TYPE_OK; }
	public static class Result { public const int NO = RESULT_NO, YES = RESULT_YES; }
	//----------------------------------------
	// Use this for initialization
	protected override void Initialize(){
	}
	//========================================
	void Update()
	{
	}

	/// <summary>
	/// Dialogのオブジェクトを渡す
	/// </summary>
	public void Attach(Dialog _dialog)
	{
		if (dialog != null) {
			dialog.Close(RESULT_NO);
		}
		
		dialog = _dialog;
	}
	
	
	/// <summary>
	/// Dialogの種類とメッセージを渡す
	/// </summary>
	public void SetDialogInfo(int _type, string _header, string _text)
	{
		// With no attached dialog nothing is opened, but OnOpenDialogEvent still fires.
		if (dialog != null) {
			dialog.Open(_type, _header, _text);
		}
		
		if (OnOpenDialogEvent != null)
		{
			OnOpenDialogEvent();
		}
	}
	public Dialog GetDialog()
	{
		return dialog;
	}

	public void SetOnCloseCompleteDelegate(Action<int> handle)
	{
		// Without a dialog a non-null handler runs at once with RESULT_NO, so a waiting caller
		// still gets a result.
		if (dialog != null)
		{
			dialog.SetOnCloseCompleteDelegate(handle);
		} else if (handle != null)
		{
			handle.Invoke(RESULT_NO);
		}
	}

	public void SetAutoDestroy(bool _isAutoDestroy)
	{
	}
	
    public void Destroy()
	{
	}
	
	public void DestroyAll()
	{
		if (dialog == null)
		{
			return;
		}

		// Clearing the handler first means the caller's callback does not run. The shrink tween
		// still plays and OnCloseDialogEvent still fires at its end.
		dialog.SetOnCloseCompleteDelegate(null);
		dialog.Close(RESULT_NO);
	}

	public Dialog InvokeNetworkErrorDialog(int type, int errorCode, Action<int> onCompleteHandle)
	{
		// Instantiating runs Dialog.Awake, which calls Attach, so the next three calls act on this
		// new dialog. The returned value is that same component.
		var go = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
		var dialog = go.GetComponent<Dialog>();
		SetDialogInfo(type, GameString.GetString("NETWORK_ERROR_H"), GetNetworkErrorMessage(type, errorCode));
		SetAutoDestroy(true);
		SetOnCloseCompleteDelegate(onCompleteHandle);
		
		return dialog;
	}

	public Dialog InvokeMaintenanceMessageDialog(int type, int errorCode, Action<int> onCompleteHandle)
	{
		var go = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
		var dialog = go.GetComponent<Dialog>();
		SetDialogInfo(type, GameString.GetString("SERVER_MAINTENANCE_H"), GameString.GetString("SERVER_MAINTENANCE_MSG"));
		SetAutoDestroy(true);
		SetOnCloseCompleteDelegate(onCompleteHandle);

		return dialog;
	}

	private string GetNetworkErrorMessage(int type, int errorCode)
	{
		// A timeout picks a timeout message. The YESNO type selects the YESNO string and any other
		// type selects the OK string.
		if (errorCode == (int)Game.Error.Code.NETWORKREQUESTSTATUS_TIMEOUT)
		{
			return (GameString.GetString(type == TYPE_YESNO ? "NETWORK_ERROR_TIMEOUT_YESNO" : "NETWORK_ERROR_TIMEOUT_OK"));
		}
		// An image cache failure shows its own warning, with no code appended.
		if ( errorCode == (int)Game.Error.Code.IMAGE_CACHE_FAILED) {
			return GameString.GetString ( "SYS_CACHE_WARNING" );
		}
		if (errorCode == (int)Game.Error.Code.NETWORKREQUESTSTATUS_DECRYPTIONERROR ||
			errorCode == (int)Game.Error.Code.NETWORKREQUESTSTATUS_SYSTEMERROR)
		{
			// For these two codes the displayed number is the code divided by 10000 in integer
			// division, so the remainder is dropped.
			errorCode = errorCode / 10000;
		}//マッチングエラー × 10000で端末のエラー文言になります

		// Any other code is shown unchanged through the SYS_ERROR_CODE format, after the network
		// error text.
		return (GameString.GetString(type == TYPE_YESNO ? "NETWORK_ERROR_YESNO" : "NETWORK_ERROR_OK") + string.Format(GameString.GetString("SYS_ERROR_CODE"), errorCode));
	}

	public void InvokeCommonErrorDialog(int type, int errorCode, Action<int> onCompleteHandle)
	{
		// Unlike the other helpers, this returns nothing; the new instance is reached through the
		// attached field.
		GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
		
		// The message joins the type's error string, a newline and the formatted code.
		SetDialogInfo(type, GameString.GetString("SYS_ERROR_H"), GameString.GetString(type == TYPE_YESNO ? "SYS_ERROR_YESNO" : "SYS_ERROR_OK") + "\n" + string.Format(GameString.GetString("SYS_ERROR_CODE"), errorCode));
		SetAutoDestroy(true);
		SetOnCloseCompleteDelegate(onCompleteHandle);
	}
	
	public void OnDialogClosed()
	{
		// Dialog.OnCloseComplete calls this after the callback has run.
		if (OnCloseDialogEvent != null)
		{
			OnCloseDialogEvent();
		}
	}
}
