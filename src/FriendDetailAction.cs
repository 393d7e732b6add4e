/*
 * Fetches one friend's detail page and unpacks the reply into the pieces the manager's receiver
 * takes. A negative result sends a fixed set of empty defaults. Otherwise the user, status, quiz
 * records, battle record and PvN results are parsed in turn, then the follow and message flags.
 * The optional greeting flag and best genre fall back to false and -1 when missing. Records are
 * filtered by whether their printed JSON contains the text "null".
 */
using System;
using System.Collections;
using UnityEngine;

public class FriendDetailAction : AbstractNetworkAction
{
    public const string BATTLE_RECORD = "BattleRecord";
    public const string QUIZ_RECORD = "QuizRecord";
    public const string USERDATA = "User";
    public const string USERFOLLOWINGNUM = "userFollowingNum";
    public const string FOLLOWING = "following";
    public const string FOLLOWER = "followering";
    public const string PVN_RECORD = "PvnRecord";
    public const string MESSAGEPOSSIBLE = "messagePossibility";
    public const string GREETING = "greetingFlag";
    public const string BEST_GENRE_ID = "bestGenreId";

    public void request2Server()
    {
        this.url = HOST + "/friend/frienddetails";
        this.openConnection();
    }
    
    protected override void doAction(string rawDecryptedData)
    {
        JSONObject jo = this.decrypt2JSON(rawDecryptedData);
        // On a negative result the receiver gets nulls, a zero following count, false flags, an
        // empty PvN list and a best genre of -1.
        int result = (int)jo.GetField(RESULTDATA).n;
        if (result < 0)
        {
            NetworkRequestManager.GetInstance().recieveFriendDetail(result, null, null, null, null, 0, false, false, new ArrayList(), false, false, -1);
            return;
        }
        
        UserData userData = new UserData();
        userData.json2Data(jo.GetField(USERDATA));
        
        UserStatusData userStatusData = new UserStatusData();
        userStatusData.json2User(jo.GetField("UserStatus"));

        ArrayList userQuizRecords = new ArrayList();
        ArrayList quizRecordList = jo.GetField(QUIZ_RECORD).list;
        for (int i = 0; i < quizRecordList.Count; i++)
        {
            JSONObject quizRecord = (JSONObject)quizRecordList[i];
            string subString = quizRecord.print();
            // The check is on the whole printed record, so a record is skipped if "null" appears
            // anywhere in it, including inside one field.
            if (!subString.Contains("null"))
            {
                UserQuizRecordData uqRecord = new UserQuizRecordData();
                uqRecord.json2Data(quizRecord);
                userQuizRecords.Add((object)uqRecord);
            }
        }

        UserBattleRecordData userBattleRecord = new UserBattleRecordData();
        JSONObject battleRecord = jo.GetField(BATTLE_RECORD);
        string testString = battleRecord.print();
        // Same text test as for quiz records; a failing battle record is passed on as null, not as
        // an empty object.
        if (!testString.Contains("null"))
        {
            userBattleRecord.json2Data(battleRecord);
        }
        else
        {
            userBattleRecord = null;
        }
        
        ArrayList pvnRecordList = new ArrayList();
        if (jo.HasField(PVN_RECORD))
        {
            ArrayList prList = jo.GetField(PVN_RECORD).list;
            for (int i = 0; i < prList.Count; i++)
            {
                // Records are numbered by position from 1: a list [5, 0, 7] becomes (1, 5), (2, 0)
                // and (3, 7).
                PvnRecordData prData = new PvnRecordData(i + 1, (int)((JSONObject)prList[i]).n);
                pvnRecordList.Add((object)prData);
            }
        }

        // These four fields are read without a HasField check, unlike the greeting flag and best
        // genre below.
        int userFollowingNum = (int)jo.GetField(USERFOLLOWINGNUM).n;
        bool following = jo.GetField(FOLLOWING).b;
        bool followering = jo.GetField(FOLLOWER).b;
        bool messagePossibility = jo.GetField(MESSAGEPOSSIBLE).b;
        bool isShowGreetingIcon = false;
        if (jo.HasField(GREETING))
        {
            isShowGreetingIcon = jo.GetField(GREETING).b;
        }
        // Stays -1 when the reply has no best genre field.
        int bestGenreId = -1;
        if (jo.HasField(BEST_GENRE_ID))
        {
			bestGenreId = jo.GetInt(BEST_GENRE_ID, 0);
        }
        NetworkRequestManager.GetInstance().recieveFriendDetail(result, userData, userStatusData, userQuizRecords, userBattleRecord, userFollowingNum, following, followering, pvnRecordList, messagePossibility, isShowGreetingIcon, bestGenreId);
    }
}
