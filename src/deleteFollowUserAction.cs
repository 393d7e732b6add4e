/*
 * Removes a followed user and reports the outcome. doAction first lets errorHandling check the
 * secondary result. When that returns false, the result, the first UserStatus entry and the
 * optional friend totals go to recieveDeleteFollowUser. When it returns true, the static
 * requestDeleteFollowUserStatus is set to 2. The error delegate is called at most once per
 * response and is cleared after each call, so it has to be set again before the next request.
 */
using System.Collections;
using UnityEngine;

public class DeleteFollowUserAction : AbstractNetworkAction
{
	#region

	// フレンド解除の処理結果
	public const int RESULT2_ERROR_DELETE_SOMETING = -1;

	// フレンド解除の処理結果
	public const int RESULT2_ERROR_DELETE_SELF = -4;

	// フレンド解除の処理結果
	public const int RESULT2_ERROR_DELETE_WRONG_ID = -5;

	// アラート画面で設定してくださいの表示を出す日
	public const int RESULT2_ERROR_DELETEONCEAODAY = -6;

	#endregion

	public NetworkRequestManager.DeleteFollowUserErrorDelegate deleteFollowUserErrorDelegate;

	public DeleteFollowUserAction()
	{
	}

	public void request2Server() {
		url = AbstractNetworkAction.HOST + "/friend/deletefollow";
		
		openConnection();
	}

	protected override void doAction(string rawDecryptedData) {
		JSONObject jsonObject = decrypt2JSON(rawDecryptedData);

		bool has2ResultError = errorHandling(jsonObject);

		if (has2ResultError == false) {
			// get result
			int result = (int)jsonObject.GetField(RESULTDATA).n;
			ArrayList userStatusArray = JsonManager.parseJson("UserStatus", jsonObject);

			FriendTotalNumData numData = null;
			if (jsonObject.HasField("FriendTopData")) {
				numData = new FriendTotalNumData();
				numData.json2Data(jsonObject.GetField("FriendTopData"));
			}

			// The reply must carry at least one UserStatus entry, because entry 0 is cast and
			// passed on.
			NetworkRequestManager.GetInstance().recieveDeleteFollowUser(result, (UserStatusData)userStatusArray[0], numData);
		}
		else {
			NetworkRequestManager.requestDeleteFollowUserStatus = 2;
		}

	}

	/// <summary>
	/// Returns true only for the four listed secondary codes. A missing secondary result or any
	/// other value, such as -2, returns false, so doAction treats the reply as a success.
	/// </summary>
	protected bool errorHandling(JSONObject jsonObject) {
		if (jsonObject.HasField(SECONDARY_RESULTDATA)) {
			int result = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
			Debug.Log("RESULT2_ERROR_DELETE_SOMETING66666666666666");
			switch (result) {
				case RESULT2_ERROR_DELETE_SOMETING:
					if (deleteFollowUserErrorDelegate != null) {
						deleteFollowUserErrorDelegate(RESULT2_ERROR_DELETE_SOMETING);
						deleteFollowUserErrorDelegate = null;
					}
					return true;

				case RESULT2_ERROR_DELETE_SELF:
					if (deleteFollowUserErrorDelegate != null) {
						deleteFollowUserErrorDelegate(RESULT2_ERROR_DELETE_SELF);
						deleteFollowUserErrorDelegate = null;
					}
					return true;

				case RESULT2_ERROR_DELETE_WRONG_ID:
					if (deleteFollowUserErrorDelegate != null) {
						deleteFollowUserErrorDelegate(RESULT2_ERROR_DELETE_WRONG_ID);
						deleteFollowUserErrorDelegate = null;
					}
					return true;
				// The once-a-day code still reports the deletion through recieveDeleteFollowUser
				// before calling the delegate, but only when a delegate is set. With no delegate,
				// nothing is reported and doAction just sets the status to 2.
				case RESULT2_ERROR_DELETEONCEAODAY:
					if (deleteFollowUserErrorDelegate != null) {
						// get result
						int resultData = (int)jsonObject.GetField(RESULTDATA).n;
						ArrayList userStatusArrays = JsonManager.parseJson("UserStatus", jsonObject);

						FriendTotalNumData numDicts = null;
						if (jsonObject.HasField("FriendTopData")) {
							numDicts = new FriendTotalNumData();
							numDicts.json2Data(jsonObject.GetField("FriendTopData"));
						}

						NetworkRequestManager.GetInstance().recieveDeleteFollowUser(resultData, (UserStatusData)userStatusArrays[0], numDicts);

						deleteFollowUserErrorDelegate(RESULT2_ERROR_DELETEONCEAODAY);
						deleteFollowUserErrorDelegate = null;
					}
					return true;
				default:
					return false;
			}//end switch
		}

		return false;
	}

}
