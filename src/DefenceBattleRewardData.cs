//防衛戦バトル結果の報酬バナー ("dfresult")
public class DefenceBattleRewardData : AbstractData
{
	public string banner;	//defenders/banner/<banner>.png

	public DefenceBattleRewardData()
	{
	}

	public void Json2Data(JSONObject jsonObject)
	{
		// Reads only the banner string from the reply's JSON into the field.
		banner = getJsonStrField(jsonObject, "banner");
	}
}
