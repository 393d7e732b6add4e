/*
 * Holds an enemy's state: its ID, hit points, movement symbol, difficulty and appearance window.
 * Json2Data fills these from a JSON object through AbstractData helpers, while roomID, isSceneOver
 * and savedRouteNo are not set there. PrintData logs the values.
 */
using System;
using UnityEngine;

public class DefenceEnemyData : AbstractData
{
	public int enemyID;
	public long roomID;
	public int hp;
	public int maxHp;

	public enum SymbolType
	{
		BOSS = 1,
		SKY = 2,
		LAND = 3,
		LAND_RARE = 4
	}
	public SymbolType moveType;

	public enum DifficultType
	{
		EASY = 1,
		NORMAL = 2,
		HARD = 3,
		VERY_HARD = 4,
		HELL = 5,
		MAX = 6,
		/// <summary>
		/// NUM equals HELL, so it is 5, the number of values from EASY to HELL. MAX is 6, one past
		/// them.
		/// </summary>
		NUM = HELL,
	}
	public DifficultType difficultType;

	public DateTime startTime;	// 出現開始時間
	public DateTime endTime;	// 出現終了時間
	public bool isSceneOver;
	public int savedRouteNo;

	public DefenceEnemyData ()
	{

	}

	public void Json2Data(JSONObject jsonObject)
	{
		enemyID = getJsonIntField(jsonObject, "esid");
		hp = getJsonIntField(jsonObject, "hp");
		maxHp = getJsonIntField(jsonObject, "maxhp");
		// Raw ints are cast straight to the enums, so a number outside the declared members is
		// kept as is.
		moveType = (SymbolType)getJsonIntField(jsonObject, "symbol");
		difficultType = (DifficultType)getJsonIntField(jsonObject, "dfclt");

		DateTime? tmpStartTime = getJsonDateTime(jsonObject, "startTime");
		// A null result keeps the earlier value, which on a new object is DateTime's default.
		if (tmpStartTime != null)
		{
			startTime = (DateTime)tmpStartTime;
		}

		DateTime? tmpEndTime = getJsonDateTime(jsonObject, "endTime");
		if (tmpEndTime != null)
		{
			endTime = (DateTime)tmpEndTime;
		}
	}

	public void PrintData()
	{
		Debug.Log("enemyID: " + enemyID + ", hp: " + hp + ", maxHp: " + maxHp + ", moveType: " + moveType + ", difficult: " + difficultType +
			", symbol: " + moveType + ", startTime:" + startTime.ToString("yyyy:MM:dd(ddd) HH:mm:ss") + ", endTime:" + endTime.ToString("yyyy:MM:dd(ddd) HH:mm:ss"));
	}

	/// <summary>
	/// Always reports the data as valid.
	/// </summary>
	public override bool validateData()
	{
		return true;
	}
}
