/*
 * Polls the defence-battle state and turns the reply into typed data.
 * DefenceMainDataAction.request2Server points the shared url at HOST plus /defenders/info and
 * opens the connection. When the response arrives, doAction decrypts it and reads the result code.
 * On a negative code it passes no main data and empty lists along. Otherwise it fills
 * DefenceMainData, one DefenceEnemyData per "info" entry tagged with the room ID, one
 * DefenceLogData per "board" entry, and the reward data. NetworkReceive then hands everything to
 * NetworkRequestManager, and subclasses can override it to route the callback elsewhere.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DefenceMainData : AbstractData
{
    public int result;

    public long roomID;
    public DateTime nowTime;
    public bool isFirstTry;
    public string questMessage;
    public List<string> fieldTextures;

    public int plOrder;
    public int plPoint;
    public int teamOrder;
    public int teamPoint;
    public int intervalSec;

    public String url;
    //日付
    public String dailyLimitText;

    /// <summary>
    /// Fills fields in place from the top-level reply object; text fields go through
    /// convertJSONUnicode2UTF8WithoutEncoding so escaped Unicode in the JSON becomes readable
    /// strings.
    /// </summary>
    public void Json2Data(JSONObject jsonObject)
    {
        result = getJsonIntField(jsonObject, "result");
        roomID = getJsonLongField(jsonObject, "roomId");
        dailyLimitText = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "lmt"));

        DateTime? dt = getJsonDateTime(jsonObject, "nowTime");
        // nowTime is only assigned when the field parses to a date; otherwise it keeps its
        // previous value, which is DateTime's default on a new object.
        if (dt != null)
        {
            nowTime = (DateTime)dt;
        }
        intervalSec = getJsonIntField(jsonObject, "interval");

        isFirstTry = getJsonBoolField(jsonObject, "first");
        questMessage = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "questMsg"));

        url = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "rewardAndRuleUrl"));

        // The player and team blocks are optional; if one is absent its order and point stay 0 on
        // a fresh object.
        if (jsonObject.HasField("player"))
        {
            JSONObject json = jsonObject.GetField("player");
            plOrder = getJsonIntField(json, "order");
            plPoint = getJsonIntField(json, "point");
        }

        if (jsonObject.HasField("team"))
        {
            JSONObject json = jsonObject.GetField("team");
            teamOrder = getJsonIntField(json, "order");
            teamPoint = getJsonIntField(json, "point");
        }
    }

    public void PrintData()
    {
        Debug.Log("result: " + result.ToString() +
                  ", nowTime: " + nowTime.ToString("yyyy:MM:dd(ddd) HH:mm:ss") +
                  ", isFirst: " + isFirstTry +
                  ", questMsg: " + questMessage +
                  ", plOrder: " + plOrder.ToString() +
                  ", plPoint: " + plPoint.ToString() +
                  ", teamOrder: " + teamOrder.ToString() +
                  ", teamPoint: " + teamPoint.ToString());
    }

    /// <summary>
    /// Accepts any parsed data, so missing fields are never rejected here and only show up as
    /// default values.
    /// </summary>
    public override bool validateData()
    {
        return true;
    }
}

/// <summary>
/// 防衛戦状態チェックのAPI処理
/// </summary>
public class DefenceMainDataAction : AbstractNetworkAction
{
    public virtual void request2Server()
    {
        url = HOST + "/defenders/info";
        openConnection();
    }

    protected override void doAction(String rawDecryptedData)
    {
        DefenceMainData mainData = new DefenceMainData();
        DefenceRewardData rewardData = new DefenceRewardData();
        List<DefenceEnemyData> enemiesData = new List<DefenceEnemyData>();
        List<DefenceLogData> logsData = new List<DefenceLogData>();
        
        int result = 1;
        JSONObject decryptedJSON = decrypt2JSON(rawDecryptedData);
        // The result code is read straight from the RESULTDATA field before anything else, so a
        // reply without it cannot reach the parsing below.
        result = (int)(decryptedJSON.GetField(RESULTDATA).n);

        // 解析エラー
        if (result < 0)
        {
            // Even on failure the lists and reward object are non-null and empty, so receivers can
            // iterate them without null checks; only the main data is null.
            NetworkReceive(result, null, enemiesData, logsData, rewardData);
            return;
        }

        // 最初に受け渡すステータスデータをパース
        mainData.Json2Data(decryptedJSON);

        // 敵情報を（10件）受け取る
        JSONObject jsonInfo = null;
        if (decryptedJSON.HasField("info"))
        {
            jsonInfo = decryptedJSON.GetField("info");
            foreach (JSONObject json in jsonInfo.list)
            {
                DefenceEnemyData enemyData = new DefenceEnemyData();
                enemyData.Json2Data(json);
                // Enemy entries carry the room ID taken from the top-level reply, so each one can
                // be used without the main data.
                enemyData.roomID = mainData.roomID;
                enemiesData.Add(enemyData);
            }
        }

        // 防衛戦ログ（10件）受け取る
        JSONObject jsonBoard = null;
        if (decryptedJSON.HasField("board"))
        {
            jsonBoard = decryptedJSON.GetField("board");
            foreach (JSONObject json in jsonBoard.list)
            {
                DefenceLogData logData = new DefenceLogData();
                logData.Json2Data(json);
                logsData.Add(logData);
            }
        }

        // Reward data is read from the same top-level object as the main data, not from a nested
        // field.
        rewardData.json2Data(decryptedJSON);


        NetworkReceive(result, mainData, enemiesData, logsData, rewardData);
    }

    /// <summary>
    /// コールバック用の関数。抽象化しておく。
    /// </summary>
    protected virtual void NetworkReceive(int result, DefenceMainData _main, List<DefenceEnemyData> _enemies, List<DefenceLogData> _logs, DefenceRewardData _reward)
    {
        NetworkRequestManager.GetInstance().ReceiveDefenceMain(result, _main, _enemies, _logs, _reward);
    }

   
    /// <summary>
    /// Releases the underlying web request through disposeWWW; calling it cancels or frees whatever
    /// request2Server opened.
    /// </summary>
    public void DisposeConnect()
    {
        disposeWWW();
    }
}
