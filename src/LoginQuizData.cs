//ログインクイズ (QuizDataと同じキー: id, quizText, answer1..4, rht)
public class LoginQuizData : AbstractData
{
	/// <summary>
	/// json2Data always builds exactly this many answers, even when answer fields are missing.
	/// </summary>
	public const int ANSWER_NUM = 4;

	//回答ボタン1つ分
	public class AnswerInfo
	{
		public string text;
		public bool isCorrect;
	}

	//結果送信 (/loginquiz/result) のパラメータ
	public class ResultRequestParam
	{
		public bool IsCorrect;
		public int QuizId;
	}

	public int id;
	public string text;
	/// <summary>
	/// Starts as an empty array, not null.
	/// </summary>
	public AnswerInfo[] answers = new AnswerInfo[0];

	public LoginQuizData()
	{
	}

	public LoginQuizData(JSONObject jsonObject)
	{
		json2Data(jsonObject);
	}

	//rht は正解の位置 (0から。QuizData.correctNoと同じく、無ければanswer1が正解)
	public override void json2Data(JSONObject jsonObject)
	{
		id = getJsonIntField(jsonObject, "id");
		text = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "quizText"));
		int correctNo = getJsonIntField(jsonObject, "rht");
		answers = new AnswerInfo[ANSWER_NUM];
		for (int i = 0; i < ANSWER_NUM; i++) {
			answers[i] = new AnswerInfo();
			answers[i].text = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "answer" + (i + 1)));
			// rht is compared with the 0-based index, so rht 2 marks answer3 correct; a value
			// outside 0..3 marks none.
			answers[i].isCorrect = (correctNo == i);
		}
	}
}
