//引き継ぎアカウント情報 (type 3:クイズアカウント 4:Googleアカウント)
public class AdvancedUserData : AbstractData
{
	public int type;
	public string googleAccount;
	public string email;
	public bool isPasswordSet;
	public int secretQuestionType;
	public string secretQuestionAnswer;

	public AdvancedUserData()
	{
	}

	/// <summary>
	/// Copies each account field from the JSON key of the same name through the AbstractData
	/// getters. Of the strings, only secretQuestionAnswer also goes through
	/// convertJSONUnicode2UTF8WithoutEncoding, as AreaData does with area names.
	/// </summary>
	public override void json2Data(JSONObject jsonObject)
	{
		googleAccount = getJsonStrField(jsonObject, "googleAccount");
		email = getJsonStrField(jsonObject, "email");
		isPasswordSet = getJsonBoolField(jsonObject, "isPasswordSet");
		secretQuestionType = getJsonIntField(jsonObject, "secretQuestionType");
		secretQuestionAnswer = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "secretQuestionAnswer"));
	}
}
