/// <summary>
/// Reads the quiz number and correct-answer count from a packet, each zero when its key is absent.
/// </summary>
public class RaidQuizAnswerData : ReceiveDataBase
{
	public int no;
	public int collectNum;

	public RaidQuizAnswerData()
	{
	}

	public override void Deserialize(JSONObject jsonObj)
	{
		no = jsonObj.GetInt(WebSocketBase.PKT_K_RAID_QUIZ_NO, 0);
		collectNum = jsonObj.GetInt(WebSocketBase.PKT_K_RAID_QUIZ_COLLECT_NUM, 0);
	}
}
