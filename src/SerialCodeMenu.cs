/*
 * Builds the serial-code input screen: one SerialCodeList row per entry from GameManager, stacked
 * downward inside a swipe container. A row's code button opens an on-screen keyboard, and its
 * result is written back into that row. The send button submits the code to the server, and the
 * result code picks a dialog. While the keyboard, a request or a dialog is up,
 * SetListEnable(false) locks every row's buttons and swiping. Each outcome path unlocks them
 * again; after a successful send this happens only once the user status has been reloaded.
 */
using UnityEngine;
using System.Collections.Generic;

public class SerialCodeMenu : MonoBehaviour
{
	[SerializeField] private GameObject obj_swipe_parent;
	[SerializeField] private exSpriteFont text_not_found;

	/// <summary>
	/// Rows in creation order, so a row's position in this list equals the index it was given in
	/// SetupInfo, which the callbacks use to find it again.
	/// </summary>
	List<SerialCodeList> mSerialCodeList = new List<SerialCodeList>();
	public float list_default_y = 120.0f;
	public float list_line_height = 5.0f;
	/// <summary>
	/// Added to the total content height to give the swipe limit, clamped at 0. Three rows give
	/// 3*(160+5)=495, so 495-400=95. Two rows give 330-400=-70, which clamps to 0 and allows no
	/// scrolling.
	/// </summary>
	public float swipe_max_y_offset = -400.0f;

	/// <summary>
	/// Result codes from requestInputSerial. -1 has no branch of its own, so like any other
	/// unlisted negative value it gets the network-error dialog with retry.
	/// </summary>
	public const int ERROR_CODE_SERVER = -1;
	public const int ERROR_CODE_ALREADY_OTHER = -2;
	public const int ERROR_CODE_ALREADY_MYSELF = -3;
	public const int ERROR_CODE_OVER = -4;
	public const int ERROR_CODE_NOTHING = -5;
	public const int ERROR_CODE_INVALID = -6;
	public const int ERROR_CODE_ONCE = -7;

	// Use this for initialization
	void Start()
	{
		BuildPage();
	}

	private void BuildPage()
	{
		List<SerialData> serialDataList = GameManager.GetInstance().GetSerialDataList();
		float total_height = 0.0f;
		for(int i = 0; i < serialDataList.Count; ++i) {
			SerialCodeList list = ((GameObject)GameObject.Instantiate(Resources.Load("Prefabs/SerialCode/SerialCodeList"))).GetComponent<SerialCodeList>();
			list.gameObject.transform.parent = obj_swipe_parent.transform;
			// Each row sits below the previous one by its height plus the line gap: rows land at y
			// 120, -45, -210 with the defaults.
			list.gameObject.transform.localPosition = new Vector3(0.0f, (list_default_y - total_height), -1.0f);
			list.SetupInfo(i, serialDataList[i], serialDataList[i].title, serialDataList[i].info, OnPressedCode, OnPressedSend);

			mSerialCodeList.Add(list);

			total_height += (float)list.GetHeight();
			total_height += list_line_height;
		}

		// The not-found label is shown only when there are no entries.
		text_not_found.gameObject.SetActive(serialDataList.Count <= 0);

		EX2D_SwipeController.SetSwipeInfo(
			new EX2D_SwipeController.SwipeInfo{
				target = obj_swipe_parent,
				pos_max = new Vector2(0, Mathf.Max(0, (total_height + swipe_max_y_offset))),
			}
		);
	}

	void OnPressedCode(int index, string code, int inputLen)
	{
		SetListEnable(false);

		GameObject obj_keyboard = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/Keyboard"));
		obj_keyboard.transform.parent = this.transform;
		obj_keyboard.transform.localPosition = Vector3.zero;
		Keyboard.OpenInfo open_info = new Keyboard.OpenInfo();
		open_info.default_text = code;
		open_info.text_length_max = inputLen;
		open_info.type = TouchScreenKeyboardType.ASCIICapable;		
		// The callback writes the text back whatever the RESULT value is, then destroys the
		// keyboard and unlocks the list.
		obj_keyboard.GetComponent<Keyboard>().Open(open_info, (Keyboard.RESULT result, string _text) =>
		{
			mSerialCodeList[index].SetCode(_text);

			GameObject.Destroy(obj_keyboard);
			SetListEnable(true);
		});
	}

	void OnPressedSend(int index, int campaignId, string code)
	{
		SetListEnable(false);

		// The request lives in its own method so the retry path of the error dialog can resend the
		// same code.
		requestSend(index, campaignId, code);
	}

	void requestSend(int index, int campaignId, string code)
	{
		NetworkRequestManager.GetInstance().requestInputSerial(campaignId, code, (int result) =>
		{
			// Both "already used" results share one message; every error dialog here unlocks the
			// list when it closes.
			if(result == ERROR_CODE_ALREADY_OTHER ||
			   result == ERROR_CODE_ALREADY_MYSELF) {
				GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
				DialogManager.GetInstance().SetDialogInfo(DialogManager.SINGLE, null, GameString.GetString("SERIAL_CODE_ERROR_ALREADY"));
				DialogManager.GetInstance().SetAutoDestroy(true);

				DialogManager.GetInstance().SetOnCloseCompleteDelegate((int _result) => {
					SetListEnable(true);
				});
			}
			else if(result == ERROR_CODE_OVER) {
				GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
				DialogManager.GetInstance().SetDialogInfo(DialogManager.SINGLE, null, GameString.GetString("SERIAL_CODE_ERROR_OVER"));
				DialogManager.GetInstance().SetAutoDestroy(true);

				DialogManager.GetInstance().SetOnCloseCompleteDelegate((int _result) => {
					SetListEnable(true);
				});
			}
			else if(result == ERROR_CODE_NOTHING) {
				GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
				DialogManager.GetInstance().SetDialogInfo(DialogManager.SINGLE, null, GameString.GetString("SERIAL_CODE_ERROR_UNDER"));
				DialogManager.GetInstance().SetAutoDestroy(true);

				DialogManager.GetInstance().SetOnCloseCompleteDelegate((int _result) => {
					SetListEnable(true);
				});
			}
			else if(result == ERROR_CODE_INVALID) {
				GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
				DialogManager.GetInstance().SetDialogInfo(DialogManager.SINGLE, null, GameString.GetString("SERIAL_CODE_ERROR_INVALID"));
				DialogManager.GetInstance().SetAutoDestroy(true);

				DialogManager.GetInstance().SetOnCloseCompleteDelegate((int _result) => {
					SetListEnable(true);
				});
			}
			else if(result == ERROR_CODE_ONCE) {
				GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
				DialogManager.GetInstance().SetDialogInfo(DialogManager.SINGLE, null, GameString.GetString("SERIAL_ERROR_CODE_ONCE"));
				DialogManager.GetInstance().SetAutoDestroy(true);

				DialogManager.GetInstance().SetOnCloseCompleteDelegate((int _result) => {
					SetListEnable(true);
				});
			}
			else if(result < 0) {
				// A dialog result of 0 unlocks the list. Any other value calls requestSend again
				// with the same row, campaign and code, and the list stays locked.
				DialogManager.GetInstance().InvokeNetworkErrorDialog(
					DialogManager.HAVE_RETRY,
					result,
					(int _result) => {
						if(_result == 0) {
							SetListEnable(true);
						} else {
							requestSend(index, campaignId, code);
						}
					}
				);
			}
			else {
				// Any non-negative result counts as success: the row's code is cleared, and after
				// the dialog closes the user status is fetched again before the list is unlocked.
				mSerialCodeList[index].SetCode(string.Empty);

				GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
				DialogManager.GetInstance().SetDialogInfo(DialogManager.SINGLE, null, string.Format(GameString.GetString("SERIAL_CODE_SUCCESS"), 0));
				DialogManager.GetInstance().SetAutoDestroy(true);

				DialogManager.GetInstance().SetOnCloseCompleteDelegate((int _result) => {
					PlayersStatus.GetInstance().NetworkRequest_UserStatusData(OnUserStatusDataComplete);
				});
			}
		});
	}

	void OnUserStatusDataComplete(int result)
	{
		// A failed status reload offers retry; 0 unlocks the list, and any other choice repeats
		// the reload with this same callback.
		if(result < 0) {
			DialogManager.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.HAVE_RETRY,
				result,
				(int _result) => {
					if(_result == 0) {
						SetListEnable(true);
					} else {
						PlayersStatus.GetInstance().NetworkRequest_UserStatusData(OnUserStatusDataComplete);
					}
				}
			);
		} else {
			SetListEnable(true);
		}
	}

	public void SetButtonEnable(bool isEnable)
	{
		for (int i=0; i<mSerialCodeList.Count; i++)
		{
			// Locks or unlocks both buttons of every row built so far.
			mSerialCodeList[i].SetButtonEnable(isEnable);
		}

	}

	public void SetListEnable(bool isEnable)
	{
		SetButtonEnable(isEnable);
		// Swiping is toggled together with the buttons, so the list cannot scroll while input is
		// locked.
		EX2D_SwipeController.SetEnable(isEnable, this.gameObject);
	}
}
