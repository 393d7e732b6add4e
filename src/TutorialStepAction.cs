/// <summary>
/// Stores a finished tutorial step, posted under the field t, through the tutorial update endpoint
/// and passes the primary result code to NetworkRequestManager.
/// </summary>
public class TutorialStepAction : AbstractNetworkAction
{
	public const string POSTDATA_FINISHEDSTEP	= "t";
	
	public TutorialStepAction() : base()
	{
	}

	public void request2Server()
	{
		url = AbstractNetworkAction.HOST + "/user/updatetutorial";
		openConnection();
	}
	
	protected override void doAction( string rawDecryptedData )
	{
		JSONObject dataJSON = decrypt2JSON(rawDecryptedData);
		int resultu	= (int)dataJSON.GetField( AbstractNetworkAction.RESULTDATA ).n;
		
		NetworkRequestManager.GetInstance().recieveStoreFinishedTutorialStep( resultu );
	}
}
