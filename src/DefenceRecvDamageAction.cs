/// <summary>
/// Fetches the member turn result from defenders/mamberturnresult and reports it through
/// ReceiveDefenceRecvDamage. It passes null on a negative result; otherwise it passes a
/// DefenceRecvDamageData read from the whole reply. The data object is created only after the
/// result check passes.
/// </summary>
public class DefenceRecvDamageAction : AbstractNetworkAction
{
	public DefenceRecvDamageAction()
	{
	}
	
	public void request2Server()
	{
		url = AbstractNetworkAction.HOST + "/defenders/mamberturnresult";
		
		openConnection();
	}
	
	protected override void doAction(string rawDecryptedData)
	{
		JSONObject jsonObject = decrypt2JSON(rawDecryptedData);
		
		// result
		int result = (int)jsonObject.GetField(RESULTDATA).n;

		
		if (result < 0) {
			NetworkRequestManager.GetInstance().ReceiveDefenceRecvDamage(result, null);
			return;
		}
		
		DefenceRecvDamageData dataInfo = new DefenceRecvDamageData ();

		// data information decode
		dataInfo.json2Data (jsonObject);

		NetworkRequestManager.GetInstance().ReceiveDefenceRecvDamage(result, dataInfo);
		
	}
}
