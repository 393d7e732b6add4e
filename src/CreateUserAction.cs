/*
 * Registers a new user. request2Server puts the device id, the public fields, and any birthday and
 * attribution values into POST data, then opens a connection to register/create. doAction then
 * reads the reply. On a negative result it reports the secondary result when one is present and
 * stops without storing anything. On success it saves the guest token to PlayerPrefs, sets the
 * shared static userId, and keeps the network hash in CryptoPrefs and sKy before it reports the
 * result. Set the public fields before request2Server, because they are read only there.
 */
using System.Collections;
using UnityEngine;

public class CreateUserAction : AbstractNetworkAction
{
	#region Constants

	public const string POSTDATA_DEVICEID = "d";
	public const int UTYPE_IOS = 6;

	#endregion

	public string name = "hoge";
	public bool agreement;
	public bool above18;
	public int birthYear;
	public int birthMonth;
	public string inviteCode;
	public bool hasKtB;
	public int chosenCardId;
	public UserFromAttributeData userFromAttributeData;

	public void request2Server()
	{
		string uniqueDeviceId = NetworkNative.getUniqueDeviceId ();
		
		// Preparing POST data
		ArrayList postDataList = new ArrayList();

		postDataList.Add( new PostData(POSTDATA_DEVICEID, uniqueDeviceId) );
		postDataList.Add( new PostData("name", name) );
		postDataList.Add( new PostData("agreement", agreement) );
		postDataList.Add( new PostData("above18", above18) );
		postDataList.Add( new PostData("inviteCode", inviteCode) );
		postDataList.Add( new PostData("preRegistCode", hasKtB) );
		postDataList.Add( new PostData("chosenCardId", chosenCardId) );
		// The birthday is sent only when either part is positive. Year 1990 and month 4 format as
		// "1990-04", and year 0 with month 5 gives "0000-05".
		if (birthYear > 0 || birthMonth > 0) {
			string birthday = string.Format("{0,0:D4}-{1,0:D2}", birthYear, birthMonth) ;
			postDataList.Add( new PostData("birthday", birthday) );
		}
		if (userFromAttributeData != null) {
			postDataList.Add( new PostData("fromCode", userFromAttributeData.fromCode) );
			postDataList.Add( new PostData("fromParam", userFromAttributeData.fromParam) );
			postDataList.Add( new PostData("fromAffiliate", userFromAttributeData.fromAffiliate) );
		}
		
		preparePostData(postDataList);
		
		// Perform action
		url = AbstractNetworkAction.HOST + "/register/create";
		
		openConnection();
	}
	
	protected override void doAction(string rawDecryptedData)
	{
		JSONObject jsonObject = decrypt2JSON(rawDecryptedData);
		
		// get result
		int result = (int)jsonObject.GetField(RESULTDATA).n;
		// A negative result skips all the storage below. When a secondary result is sent, it
		// replaces the primary one as the code passed to recieveRegisterUser.
		if (result < 0) {
			// if got secondary result, update result to secondary
			if (jsonObject.HasField(SECONDARY_RESULTDATA)) {
				int result2 = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
				result = result2;
			}
			NetworkRequestManager.GetInstance().recieveRegisterUser(result);
			return;
		}
		// get token, then save it!
		JSONObject tokenField = jsonObject.GetField(GUESTUSERTOKEN);
		if (tokenField != null) {
			Debug.Log("tokenField received");
			PlayerPrefs.SetString(GUESTUSERTOKEN, tokenField.str);
			// A registration id is created only after a token has arrived in this reply.
			NetworkNative.createRegistrationId();
		}

		JSONObject userIdField = jsonObject.GetField(USERID);
		if (userIdField != null) {
			Debug.Log("userIdField: " + (int)userIdField.n);
			AbstractNetworkAction.userId = (int)userIdField.n;
		}
		JSONObject nHashField = jsonObject.GetField(NETWORKHASH);
		if (nHashField != null) {
			Debug.Log("nHashField received");
			CryptoPrefs.SetString(NETWORKHASH, nHashField.str);
			// The hash is saved through CryptoPrefs and also held in sKy for use in this process.
			sKy = nHashField.str;
			CryptoPrefs.Save();
		}
		
		// save user data
		PlayerPrefs.Save();	
		NetworkRequestManager.GetInstance().recieveRegisterUser(result);
	}
}
