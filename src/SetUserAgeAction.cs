/*
 * Sends the user's birth year and month and keeps the server's result code for the caller to read
 * through Result.
 */
using System.Collections;

public class SetUserAgeAction : AbstractNetworkAction
{
	public const int RESULT_ERROR_BRANK = -1;
	public const int RESULT_ERROR_INVALID_TYPE = -2;
	public const int RESULT_ERROR_INVALID_VALUE = -3;
	public const int RESULT_SUCCESS = 2;
	public const int RESULT_ALREADY = 3;
	
	/// <summary>
	/// Posting and opening the connection both happen in the constructor, so creating the object
	/// sends the request.
	/// </summary>
	public SetUserAgeAction(int year, int month) : base()
	{
		ArrayList pData = new ArrayList();
		pData.Add(new PostData("y", year) );
		pData.Add(new PostData("m", month) );

		preparePostData(pData);
		url = AbstractNetworkAction.HOST + "/user/setuserage";
		openConnection();
	}

	private int m_Result = -50000;
	public int Result
	{
		get { return m_Result; } 
	}
	
	protected override void doAction( string rawDecryptedData )
	{
        JSONObject dataJSON = decrypt2JSON(rawDecryptedData);
		
		m_Result = dataJSON.GetInt(AbstractNetworkAction.RESULTDATA, RESULT_DATAERROR);
		
		// A secondary result, when present, overrides the primary one; a missing primary result
		// falls back to RESULT_DATAERROR.
		m_Result = dataJSON.GetInt(AbstractNetworkAction.SECONDARY_RESULTDATA, m_Result);
	}
}
