//ワールド画面のイベントバナー
public class BannerData : AbstractData
{
	//押したときの遷移先
	public enum LinkType
	{
		EventDungeon,
		Gacha,
		News,
		Shop,
		Guild,
	}

	public LinkType type;
	public string bannerImage;	//area/banner/<bannerImage>.png

	public BannerData()
	{
	}

	public override void json2Data(JSONObject jsonObject)
	{
		// The integer is cast straight to LinkType in declaration order, from 0 EventDungeon to 4
		// Guild; other numbers give an unnamed value.
		type = (LinkType)getJsonIntField(jsonObject, "type");
		bannerImage = getJsonStrField(jsonObject, "bannerImage");
	}
}
