/*
 * Triggers the money tree action for one button and reports the result status together with that
 * button's id. request2Server remembers the id in ButtonId so that doAction can pass it back.
 * Before reporting, doAction stores the decoded desc text in the m_MoneyTreeResultDescription
 * field.
 */
using System;
using UnityEngine;
using System.Text.RegularExpressions;
using Ionic.Zlib;

/// <summary>
/// マネーツリー実行アクション
/// </summary>
public class MoneyTreeAction : AbstractNetworkAction
{			
	private int ButtonId;
	
	/// <summary>
    /// Rs はじめ
    /// </summary>
	public virtual void request2Server(int _ButtonId)
    {
		this.ButtonId = _ButtonId;
	    url = HOST + "/present/moneytree/buttonid/" + ButtonId;
        Debug.Log("API URL: " + url);
        openConnection();
    }
	
	/// <summary>
    /// Http get message to obj
    /// </summary>
    /// <param name="rawDecryptedData">rawDecryptedData</param>
    protected override void doAction(string rawDecryptedData)
    {
    	Debug.Log("-------- into doAction in MoneyTreeAction -------");
		Debug.Log("rawDecryptedData : " + rawDecryptedData);
		
		JSONObject jsonObject = decrypt2JSON (rawDecryptedData);
		
		Debug.Log("jsonObject : " + jsonObject);
		
		// The description is replaced only when both desc and status are present; otherwise the
		// previous value stays.
		if (jsonObject.HasField ( "desc" ) && jsonObject.HasField ( "status" )) 
		{
			m_MoneyTreeResultDescription = DecodeEncodedNonAsciiCharacters2( jsonObject.GetField ( "desc" ).str, false );
		}
		
		int resultStatus = (int)jsonObject.GetField (RESULTDATA).n;
		
		NetworkRequestManager.GetInstance().recieveMoneyTree(resultStatus, ButtonId);
    } 
    
    /// <summary>
    /// 日本語組み合わせDecode
    /// </summary>
    private static string DecodeEncodedNonAsciiCharacters2(string val, bool enableEncode) { //既にencodeした状態で戻ってくるからデコードも一気に行けると思ったが出来なかったので、このやり方にした
        string returnStr = string.Empty;
        // With enableEncode true the value is first run through urlDecode; null or empty input
        // returns an empty string.
        if( enableEncode == true ) {
            returnStr = urlDecode (val);
        } else {
            returnStr = val;
        }

        if( string.IsNullOrEmpty(returnStr) ) {
            return string.Empty;
        }
   
      string returnValue = Regex.Replace(returnStr, @"\\u(?<Value>[a-fA-F0-9]{4})", m => {return ((char)int.Parse(m.Groups["Value"].Value, System.Globalization.NumberStyles.HexNumber)).ToString();});
     
      return returnValue;
   }     
}
