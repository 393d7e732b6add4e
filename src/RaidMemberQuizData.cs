/// <summary>
/// Reads whether a crew member has answered the quiz, false when the key is absent; only
/// Deserialize can set the flag.
/// </summary>
public class RaidMemberQuizData : ReceiveDataBase
{
	public RaidMemberQuizData()
	{
	}

	/// <summary>
	/// クイズに回答したかどうか
	/// </summary>
	public bool IsAnswer { get; private set; }

	public override void Deserialize(JSONObject jsonObj)
	{
		IsAnswer = jsonObj.GetBool(WebSocketBase.PKT_K_MEMBER_QUIZ, false);
	}
}
