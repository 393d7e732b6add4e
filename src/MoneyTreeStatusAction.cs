/*
 * Fetches the state of the money tree buttons and its message, writing them into the
 * m_MoneyTreeButtonStatus and m_MoneyTreeDescription fields before calling recieveMoneyTreeButton
 * with the result status. The button states and the message are updated together, and only when
 * both the POSTDATA_ENCRIPTDATA field and the message field exist; otherwise the earlier values
 * stay.
 */
using System;
using UnityEngine;
using System.Text.RegularExpressions;
using Ionic.Zlib;

/// <summary>
/// マネーツリー状態取得アクション
/// </summary>
public class MoneyTreeStatusAction : AbstractNetworkAction
{	
	/// <summary>
    /// Rs はじめ
    /// </summary>
	public virtual void request2Server()
    {
		url = HOST + "/present/moneytreestatus";
		
        Debug.Log("API URL: " + url);
        
        openConnection();
    }
	
	/// <summary>
    /// Http get message to obj
    /// </summary>
    /// <param name="rawDecryptedData">rawDecryptedData</param>
    protected override void doAction(string rawDecryptedData)
    {
		Debug.Log("-------- into doAction in MoneyTreeStatusAction -------");
		Debug.Log("rawDecryptedData : " + rawDecryptedData);
		
		JSONObject jsonObject = decrypt2JSON (rawDecryptedData);
		
		Debug.Log("jsonObject : " + jsonObject);
		
		if( jsonObject.HasField (POSTDATA_ENCRIPTDATA) && jsonObject.HasField("message") )
		{
			// Entries keyed "1" to "4" map to indices 0 to 3; each entry must exist and have a
			// status field, and the array must hold at least four elements.
			m_MoneyTreeButtonStatus[0] = (int)jsonObject.GetField (POSTDATA_ENCRIPTDATA).GetField("1").GetField("status").n;
			m_MoneyTreeButtonStatus[1] = (int)jsonObject.GetField (POSTDATA_ENCRIPTDATA).GetField("2").GetField("status").n;
			m_MoneyTreeButtonStatus[2] = (int)jsonObject.GetField (POSTDATA_ENCRIPTDATA).GetField("3").GetField("status").n;
			m_MoneyTreeButtonStatus[3] = (int)jsonObject.GetField (POSTDATA_ENCRIPTDATA).GetField("4").GetField("status").n;
			
			m_MoneyTreeDescription = DecodeEncodedNonAsciiCharacters2( jsonObject.GetField ("message").str, false );
			// Each @@ in the message becomes a line break, e.g. "A@@B" becomes two lines.
			m_MoneyTreeDescription = m_MoneyTreeDescription.Replace("@@", "" + System.Environment.NewLine);
         }
		
		// RESULTDATA is read as a string here and parsed, so a non-numeric value makes int.Parse
		// throw a FormatException.
		int resultStatus = int.Parse (jsonObject.GetField (RESULTDATA).str);
		
		NetworkRequestManager.GetInstance().recieveMoneyTreeButton(resultStatus);
    }         
    
    /// <summary>
    /// 日本語組み合わせDecode
    /// </summary>
    private static string DecodeEncodedNonAsciiCharacters2(string val, bool enableEncode) { //既にencodeした状態で戻ってくるからデコードも一気に行けると思ったが出来なかったので、このやり方にした
        string returnStr = string.Empty;
        
        if( enableEncode == true ) 
        {
            returnStr = urlDecode (val);
        } 
        else 
        {
            returnStr = val;
        }

        if( string.IsNullOrEmpty(returnStr) )
        {
            return string.Empty;
        }
   
      string returnValue = Regex.Replace(returnStr, @"\\u(?<Value>[a-fA-F0-9]{4})", m => {return ((char)int.Parse(m.Groups["Value"].Value, System.Globalization.NumberStyles.HexNumber)).ToString();});
     
      return returnValue;
   }         
}
