/*
 * Fetches the stamp card state and turns the response into the order, day and go-around counters,
 * the list of valid stamp presents and the stamp item lists, which it passes to
 * NetworkRequestManager. Negative results short-circuit with zeroed counters and empty lists.
 */
using System.Collections;

public class StampGetAction : AbstractNetworkAction
{
	public const string STAMPDATA = "StampData";
	
	public StampGetAction() : base(){}

	public void request2Server()
	{
        url = AbstractNetworkAction.HOST + "/stamp/stamp";
		openConnection();
	}
	
	protected override void doAction( string rawDecryptedData )
	{
		JSONObject dataJSON = decrypt2JSON(rawDecryptedData);

		LoginQuizData loginquizdata = null;
		
		int resultu = 0;
		// When a secondary result exists it alone decides failure, and the primary result is not
		// checked for being negative; otherwise the primary result decides.
		if(dataJSON.HasField(SECONDARY_RESULTDATA))
		{
			int result2 = (int)dataJSON.GetField( SECONDARY_RESULTDATA ).n;
			
			if ( result2 < 0 )
			{
				NetworkRequestManager.GetInstance().recieveStampGet( result2, 0, 0, new ArrayList(), new ArrayList(), 0 );
				return;
			}
		}
		else
		{
			resultu	= (int)dataJSON.GetField( RESULTDATA ).n;
			
			if ( resultu < 0 )
			{
				NetworkRequestManager.GetInstance().recieveStampGet( resultu, 0, 0, new ArrayList(), new ArrayList(), 0 );
				return;
			}
		}
		

		// The primary result is read again here, so a success reported through the secondary
		// result still passes the primary value on.
		resultu	= (int)dataJSON.GetField( RESULTDATA ).n;
		int stampOder 		= (int)dataJSON.GetField( "stampOder" ).n;
		int stampDay		= (int)dataJSON.GetField( "stampDay" ).n;
		int stampGoAround	= (int)dataJSON.GetField( "stampGoAround" ).n;	

		ArrayList myStampDataList = new ArrayList();
		if(dataJSON.HasField(STAMPDATA))
		{
			ArrayList stampPresentDataList = dataJSON.GetField( STAMPDATA ).list;
			for(int i = 0; i < stampPresentDataList.Count; i++)
			{
				StampPresentData stampPresentData = new StampPresentData();
				stampPresentData.json2Data( (JSONObject)(stampPresentDataList[i]) ); //データに不備があるものが来た場合弾く処理
				// Entries that fail validateData are dropped rather than passed on.
				if(stampPresentData.validateData())
				{myStampDataList.Add(stampPresentData);}
			}
		}
		
		ArrayList stampDataList = new ArrayList();
		if (dataJSON.HasField("StampAllData"))
		{
			// Only the first element of StampAllData is read; each of its children becomes one
			// StampItemListData.
			JSONObject stampAllData = (JSONObject)(dataJSON.GetField("StampAllData").list[0]);
			ArrayList stampDataTypeList = stampAllData.list;
			
			for (int i = 0; i < stampDataTypeList.Count; i++ )
			{
				JSONObject stampDataType = (JSONObject)(stampDataTypeList[i]);
				StampItemListData stampItemListData = new StampItemListData();
				stampItemListData.json2Data( stampDataType );
				stampDataList.Add(stampItemListData);
			}
		}
		
		NetworkRequestManager.GetInstance().recieveStampGet( resultu , stampOder, stampDay, myStampDataList, stampDataList, stampGoAround);
	}
}
