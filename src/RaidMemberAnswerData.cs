/// <summary>
/// Reads the answered genre number from a packet, zero when the key is missing.
/// </summary>
public class RaidMemberAnswerData : ReceiveDataBase
{
	public int answerNo;

	public RaidMemberAnswerData()
	{
	}

	public override void Deserialize(JSONObject jsonObj)
	{
		answerNo = jsonObj.GetInt(WebSocketBase.PKT_K_ANSWER_NO, 0);
	}
}
