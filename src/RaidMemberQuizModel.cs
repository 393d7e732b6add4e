/// <summary>
/// Tells the members whether this player answered the raid quiz.
/// </summary>
public class RaidMemberQuizModel : RaidModelBase
{
	public bool IsAnswer { get; set; }

	public RaidMemberQuizModel()
	{
	}

	public override string Serialize(JSONObject obj)
	{
		if (obj == null)
		{
			obj = new JSONObject(JSONObject.Type.OBJECT);
		}

		// Written as a bool, read back by RaidMemberQuizData with GetBool.
		obj.AddField(PKT_K_MEMBER_QUIZ, IsAnswer);

		return base.Serialize(obj);
	}
}
