/*
 * Builds the enemy list of one battle from a JSON array, making one EnemyData per element and
 * keeping only those that pass validateData.
 */
using System.Collections;

//1バトル分の敵 (EnemyDataのリスト)
public class BattleEnemyData : AbstractData
{
	public ArrayList enemyDataList = new ArrayList();

	public BattleEnemyData()
	{
	}

	//敵の配列。正しくない敵は除く
	public override void json2Data(JSONObject jsonObject)
	{
		// The list is replaced, not appended to, so a second call drops earlier enemies. A reply
		// that is not an array leaves the list empty.
		enemyDataList = new ArrayList();
		if (jsonObject.type != JSONObject.Type.ARRAY) {
			return;
		}
		foreach (JSONObject enemyJson in jsonObject.list) {
			EnemyData enemy = new EnemyData();
			enemy.json2Card(enemyJson);
			if (enemy.validateData()) {
				enemyDataList.Add(enemy);
			}
		}
	}

	public void printData()
	{
		foreach (EnemyData enemy in enemyDataList) {
			enemy.printEnemyData();
		}
	}
}
