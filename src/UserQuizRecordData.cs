/// <summary>
/// Holds one user's quiz tally for one genre: the number of quizzes taken and the number answered
/// correctly. json2Data reads each field from a key of the same name. validateData accepts the
/// record only when id is positive, so an absent or zero id rejects it.
/// </summary>
public class UserQuizRecordData : AbstractData
{
	public int id;
	public int userId;
	public int genreId;
	public int quizCount;
	public int correctCount;
	
	public UserQuizRecordData ()
	{
	}
	
	public override void json2Data (JSONObject jsonObject)
	{
		id = getJsonIntField (jsonObject, "id");
		userId = getJsonIntField (jsonObject, "userId");
		genreId = getJsonIntField (jsonObject, "genreId");
		// For example, a quizCount of 10 and a correctCount of 7 are stored as they are; no ratio
		// is computed here.
		quizCount = getJsonIntField (jsonObject, "quizCount");
		correctCount = getJsonIntField (jsonObject, "correctCount");
	}
	
	public void printData ()
	{
		UnityEngine.Debug.Log ("id: " + id + ", userId: " + userId + ", genreId: " + genreId + ", quizCount: "
			+ quizCount + ", correctCount: " + correctCount);
	}
	
	public override bool validateData ()
	{
		// This check looks only at id; zero counts still pass.
		if (id > 0) {
			return true;
		} else {
			return false;
		}
	}
}
