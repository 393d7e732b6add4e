/*
 * Fetches the cards offered for choosing in the tutorial. The cards are parsed only for a positive
 * result; any other result is passed with an empty list.
 */
using System.Collections;

public class GetTutorialChoosingCardsAction : AbstractNetworkAction
{
    public void request2Server()
    {
        this.url = HOST + "/tutorial/cardinfo";
        this.openConnection();
    }
    
    protected override void doAction(string rawDecryptedData)
    {
        JSONObject jo = this.decrypt2JSON(rawDecryptedData);
        
        int result = (int)jo.GetField(RESULTDATA).n;
        ArrayList displayCards = new ArrayList();
        // Result 0 counts as failure here too and yields the empty list.
        if (result > 0)
        {
            displayCards = JsonManager.parseJson("UserCard", jo);
        }

        NetworkRequestManager.GetInstance().recieveTutorialChoosingCard(result, displayCards);
    }
}
