/*
 * Requests PvN match opponents and reports them together with an optional rank-up comment and the
 * user's status. On a negative result the callback gets a null comment, an empty list and a null
 * status.
 */
using System.Collections;

public class PvnMatchingAction : AbstractNetworkAction
{
	public const string MATCHUSERS	= "matchUsers";	// 拠点マッチングリスト
	public const string USERSTATUS	= "userStatus";	// ユーザーステータス

	public void request2Server ()
	{
		url = HOST + "/pvn/getmatching";
		openConnection ();
	}

	protected override void doAction (string rawDecryptedData)
	{
		JSONObject resultJson = decrypt2JSON (rawDecryptedData);
		int resultu = (int)resultJson.GetField (RESULTDATA).n; 
		// if result is negative, finish receiving.
		if (resultu < 0) {
			NetworkRequestManager.GetInstance ().recievePvnMatchUser (resultu, null, new ArrayList(), null);
			return;
		}
		
		// Stays empty, not null, when the reply has no rankUpComment.
		string rankUpComment = string.Empty;
		if( resultJson.HasField( "rankUpComment" ) )
		{
			rankUpComment = AbstractData.convertJSONUnicode2UTF8WithoutEncoding( resultJson.GetField( "rankUpComment" ).str );
		}
		ArrayList matchUserDatas = new ArrayList();
		// On success, matchUsers and userStatus are expected in the reply, and each match user is
		// parsed and printed before it is added.
		ArrayList jsonMatchUserList = resultJson.GetField (MATCHUSERS).list;
		for (int i = 0; i < jsonMatchUserList.Count; i++) {
			JSONObject data = (JSONObject)jsonMatchUserList [i];
			PvnMatchUserData matchUserData = new PvnMatchUserData();
			matchUserData.json2Data (data);
			matchUserData.printStageData();
			matchUserDatas.Add( matchUserData );
		}
			
		UserStatusData userStatus = new UserStatusData ();
		userStatus.json2User (resultJson.GetField (USERSTATUS));
		
		NetworkRequestManager.GetInstance ().recievePvnMatchUser (resultu, rankUpComment, matchUserDatas, userStatus);
	}
}
