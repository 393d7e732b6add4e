/*
 * Loads the gacha lobby: the list of gachas and the free-draw flag. It also reads banners, the
 * user's status, intro text, advertised cards, event info and box info. A negative result sends
 * fixed empty defaults. Otherwise each optional section is parsed only if its field exists, and
 * absent sections become an empty list, an empty string or null. Advertised cards are filtered by
 * validation; banners are not.
 */
using System.Collections;
using UnityEngine;

public class GachaListAction : AbstractNetworkAction
{
    private const string GACHAINFO = "GachaInfo";
    private const string GACHAADSCARD = "AdsCard";
    private const string GACHA_EVENT_INFO = "EventGachaInfo";
    private const string GACHA_EVENT_CARD_LIST = "AdsEventCard";
    public void request2Server()
    {
        this.url = HOST + "/gacha/list";
        this.openConnection();
    }
    
    protected override void doAction(string rawDecryptedData)
    {
        JSONObject jo = this.decrypt2JSON(rawDecryptedData);
        
        int result = (int)jo.GetField(RESULTDATA).n;

        if (result < 0)
        {
            // Failure defaults: false for the free flag, empty lists for gachas, ad cards and
            // banners, and null for the rest.
            NetworkRequestManager.GetInstance().recieveGachaListData(result, false, new ArrayList(), null, null, new ArrayList(), null, new ArrayList(), null);
            return;
        }
        
        // The free flag and the UserStatus field are read without a HasField check, unlike the
        // optional sections.
        bool isFreeGacha = jo.GetField("free").b;
        ArrayList gachaList = JsonManager.parseJson("Gacha", jo);

        ArrayList bannerList = new ArrayList();
        if (jo.HasField("Banner"))
        {
            ArrayList lbList = jo.GetField("Banner").list;
            for (int i = 0; i < lbList.Count; i++)
            {
                GachaBannerData banner = new GachaBannerData();
                banner.json2Data((JSONObject)lbList[i]);
                bannerList.Add((object)banner);
            }
        }

        UserStatusData userStatusData = new UserStatusData();
        userStatusData.json2User(jo.GetField("UserStatus"));
        
        string introText = string.Empty;
        if (jo.HasField(GACHAINFO))
        {
            // The raw string is passed through the Unicode conversion helper before use; without
            // the field the text stays empty.
            introText = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jo.GetField(GACHAINFO).str);
        }
        
        ArrayList adsCards = new ArrayList();
        if (jo.HasField(GACHAADSCARD))
        {
            ArrayList adsCardList = jo.GetField(GACHAADSCARD).list;
            for (int i = 0; i < adsCardList.Count; i++)
            {
                CardData adcd = new CardData();
                adcd.json2CardDataWithId((JSONObject)adsCardList[i]);
                // Invalid ad cards are left out, so the list may be shorter than the JSON array.
                if (adcd.validateData())
                {
                    adsCards.Add((object)adcd);
                }
            }
        }
        GachaEventData eventData = null;
        if (jo.HasField(GACHA_EVENT_INFO))
        {
            eventData = new GachaEventData();
            eventData.json2Gacha(jo.GetField(GACHA_EVENT_INFO));
        }

		GachaBoxData gachaBox = null;
		if (jo.HasField("GachaBoxInfo"))
		{
			gachaBox = new GachaBoxData();
			gachaBox.json2Gacha(jo.GetField("GachaBoxInfo"));
		    gachaBox.printGachaEventData();
		}

        NetworkRequestManager.GetInstance().recieveGachaListData(result, isFreeGacha, gachaList, userStatusData, introText, adsCards, eventData, bannerList, gachaBox);
    }
}
