/*
 * Loads the tutorial boss battle: the player's cards and the enemies. On a negative result the
 * receiver gets an empty card list and null. Otherwise the parsed enemy list is wrapped in a new
 * BattleEnemyData before being handed on with the cards.
 */
using System.Collections;

public class GetTutorialBossCardsAction : AbstractNetworkAction
{
    public void request2Server()
    {
        this.url = HOST + "/tutorial/battle";
        this.openConnection();
    }
    
    protected override void doAction(string rawDecryptedData)
    {
        JSONObject jo = this.decrypt2JSON(rawDecryptedData);
        
        int result = (int)jo.GetField(RESULTDATA).n;
        if (result < 0)
        {
            NetworkRequestManager.GetInstance().recieveTutorialBossEnemy(result, new ArrayList(), null);
            return;
        }

        ArrayList userCards = JsonManager.parseJson("UserCard", jo);
        ArrayList enemies = JsonManager.parseJson("Enemies", jo);

        BattleEnemyData battleEnemyData = new BattleEnemyData();
        // The enemy list is assigned as parsed, with no filtering.
        battleEnemyData.enemyDataList = enemies;
        
        NetworkRequestManager.GetInstance().recieveTutorialBossEnemy(result, userCards, battleEnemyData);
    }
}
