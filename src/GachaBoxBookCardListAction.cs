/*
 * Asks for the card list of the current gacha box and forwards it as typed entries. The request
 * posts the box reference id from GachaManager before opening the connection. The reply's
 * cardGachaBox array is converted one entry per card. The receiver gets the result, the list's
 * count and the list itself, or 0 and an empty list on a negative result.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class GachaBoxBookCardListAction : AbstractNetworkAction
{
    private readonly string CARD_GACHA_BOX = "cardGachaBox";
    public void request2Server()
    {
        this.url = HOST + "/gacha/gachaboxlist";
        ArrayList postData = new ArrayList();
        // The box reference id is read from GachaManager when the request is built, so it must be
        // set there beforehand.
        postData.Add(new PostData("refGachaId", GachaManager.GetInstance().GachaBoxRefId()));
        // Post data has to be prepared before openConnection, which follows.
        preparePostData(postData);
        this.openConnection();
    }
    
    protected override void doAction(string rawDecryptedData)
    {
        JSONObject jo = this.decrypt2JSON(rawDecryptedData);
        
        int result = (int)jo.GetField(RESULTDATA).n;
        if (result < 0)
        {
            NetworkRequestManager.GetInstance().receiveGachaBoxBookCardList(result, 0, new List<GachaBoxBookCardData>());
            return;
        }
        
        PictBookInfo pictBook = new PictBookInfo();
        List<GachaBoxBookCardData> pictBookList = new List<GachaBoxBookCardData>();

        pictBook.json2PictBookInfo(jo);

        // Without a cardGachaBox field the list stays empty and the count passed on is 0.
        if (jo.HasField(CARD_GACHA_BOX))
        {
            JSONObject cardList = jo.GetField(CARD_GACHA_BOX);
            foreach (JSONObject data in cardList.list)
            {
                GachaBoxBookCardData gachaBoxBookCardData = new GachaBoxBookCardData();
                gachaBoxBookCardData.json2GachaBoxBookCardData(data);
                pictBookList.Add(gachaBoxBookCardData);
                gachaBoxBookCardData.printPictBookCardData();
            }
        }
        // The count is taken from the list itself, so it always matches the entries passed.
        NetworkRequestManager.GetInstance().receiveGachaBoxBookCardList(result, pictBookList.Count, pictBookList);
    }
}
