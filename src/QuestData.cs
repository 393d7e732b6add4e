/*
 * Holds one quest or stage definition read from JSON: ids, titles, messages, rating and BGM
 * settings, a colored catch phrase, two sets of up to ten texture names each with a model type,
 * time zone and weather, up to four talk text and image pairs, and a raid difficulty. json2Data
 * reads id and then calls the virtual setId, which subclasses override to take id4StepGen from a
 * different key. The enums map server integers to field models, time zones and weathers by
 * position. validateData requires a positive id.
 */
using UnityEngine;
using System.Reflection;


[System.Serializable]
public class QuestData : AbstractData
{
	/// <summary>
	/// Values are positional from DUNGEON = 0, so inserting a member shifts every later number; Max
	/// is set explicitly and has to stay one past ORLANDI_BRIDGE by hand.
	/// </summary>
	public enum FIELD_MODEL
	{
		DUNGEON = 0,
		GRASS,
		FOREST,
		HIGHWAY,
		DESERT,
		NIGHT_DESERT,
		ICE,
		WATERSIDE,
		RAID_BATTLE,
								//v2.1追加
		STAIR,					//9:階段
		NIGHT_STAIR,			//10:夜の階段
		RUINS,					//11:遺跡
		CITY,					//12:街
								//v2.5追加
		FOREST_XMAS,			//13:森(クリスマス版)
		SANGOKU,				//14:三国志
		WORLD_ZERO,				//15:異次元消失監獄入口
		TOWER_THUNDER,			//16:入道雲の上にあるカミナリタワー
		SHRINE,					//17:分社(※冬のフィールドで使用)
								//v3.0追加
		TOWER_THUNDER_ROOF,		//18:カミナリタワーの屋上
		BASEBALL_PASSAGE,		//19:球場
		BASEBALL_DOME,			//20:ドーム内（昼）
		BASEBALL_DOME_NIGHT,	//21:ドーム内（夜）
		STREET,					//22:街道
		STREET_FLAMES,			//23:街道（炎）
		FOREST_RUINS,			//24:森（遺跡）
		CHURCH,					//25:教会
		CHURCH_FLAMES,			//26:教会（炎）
		SOCCER,					//27:サッカー
		BEACH,					//28:ビーチ			
		RYOKAN,					//29:温泉施設と旅館
		SK_CITY,				//30:街					(ストーリーモードのイベント/ヨハネ遭遇以降)
		SK_SHINRIN,				//31:森					(ストーリーモードのイベント/ヨハネ遭遇以降)
		SK_CITY_02,				//32:街(城攻め前)			(ストーリーモードのイベント/ヨハネ遭遇以降)
		HILL,					//33:丘
		ORLANDI_BRIDGE,			//34:オルランディ橋
		Max = 35				//★バージョンアップ時は必ず確認すること★
	}

	/// <summary>
	/// Read from b_timeZone and d_timeZone by casting the integer directly, so 0 is None and 4 is
	/// Night.
	/// </summary>
	public enum TimeZone
	{
		None,
		Morning,
		Daytime,
		Evening,
		Night,					//定名はdebug.logで使うため
		Other,
		Max
	}
	
	/// <summary>
	/// Read from b_weather and d_weather by a direct cast; 0 is None, and an out-of-range integer
	/// becomes an unnamed enum value.
	/// </summary>
	public enum Weather
	{
		None = 0,
		Fine,
		Cloudy,
		Rain,
		Thunder,
		Snow,
		Dark,
		SandStorm,
		SnowSmall,
		SnowStorm,
		Sparks,
		ZeroWorld,
		Wind,
		Fireworks,
								//v2.5から追加
		Ghost,
		Max	
	}
	
	//----------------------------------------------------------------------------------------------------
	
	public int				id,			//	4ステップ目で通信するときのリクエストにはクエストIDとしてnotInt型（文字列型）にしないといけない
							id4StepGen,	//	4ステップ目で通信するときのリクエストにはこちらでクエストIDを指定する。型はint
							bossType;	
	
	public string			title,
							stageTitle,
							text;
	
	public int				requiredAction;			// RitualtoId	0: すぐにセレクトモードに移動、1: それぞれの儀式画面に移行
	public int				step;
	public string			msg1;
	public int				progressMsg1;
	public string			msg2;
	public int				progressMsg2;
								//v2.5追加
	public int				requiredRating;		//★ v2.5以降は必ず使用せよ ★BASEクラスからDungeonEventクラスへ移動。全てのクラスで使うようにした。
	public int				bgmId;				// bgmId
	public string			pvnRatingInfo;		//インフォメーション(攻略ヒント＠９景品交換)
	public string			eventStr;			//v3.2開放 イベント中は専用のキャッチコピー
	public int				eventCol_r,			//キャッチコピーの色(r)
							eventCol_g,			//キャッチコピーの色(g)
							eventCol_b;			//キャッチコピーの色(b)
	/// <summary>
	/// Starts at 24, but json2Data always overwrites it from the "stageBtn" key.
	/// </summary>
	public int				stageBtn = 24;		//ステージボタンの位置(パラメータを補正する必要があったWorldZero以降の分)
		
	/// <summary>
	/// Holds up to ten texture file names. A slot stays null when its JSON entry is empty or a lone
	/// comma, so the filled slots need not be contiguous.
	/// </summary>
	public string	[]	b_texture = new string[10];
	/// <summary>
	/// Allocated with ten slots, which json2Data leaves null.
	/// </summary>
	public Texture2D[]	bTexture2dList = new Texture2D[10];

	/// <summary>
	/// bTexNum counts the b_texture slots that json2Data filled; it is never reset, so it only
	/// grows.
	/// </summary>
	public int				b_modelType,			
							bTexNum;
	public TimeZone			b_TimeZone;
	public Weather			b_Weather;

	public string	[]	d_texture = new string[10];
	public Texture2D[]	dTexture2dList = new Texture2D[10];

	public int				d_modelType,			
							dTexNum;
	public TimeZone			d_TimeZone;
	public Weather			d_Weather;

	public string			talkText1;
	public string			talkImg1;

	public string			talkText2;
	public string			talkImg2;

	public string			talkText3;
	public string			talkImg3;

	public string			talkText4;
	public string			talkImg4;

								//RaidBattle情報
	public int				raidDif;			//難易度([easy:0,normal:1, hard:2, ultra:3, challenge:4]

								//state
	public int				state;				// living state for quest treasure 

	public QuestData(){}
	
	//derived from AbstractData class-------------------------------------------
	public override void json2Data( JSONObject jsonObject )
	{
		id					= getJsonIntField( jsonObject, "id" );
		// This is a virtual call: QuestData reads id4StepGen from "qsi" and
		// QuestDataForEventDungeon reads it from "qdi", so the runtime type decides the key.
		setId( jsonObject );
		bossType			= getJsonIntField( jsonObject, "bossType" );
		
		title				= convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "title" ) );
		text 				= convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "text" ) );
		
		requiredAction		= getJsonIntField( jsonObject, "requiredAction" );
		step				= getJsonIntField( jsonObject, "step" );
		
		msg1				= convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "msg1" ) );	
		msg2				= convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "msg2" ) );
		progressMsg1		= getJsonIntField( jsonObject, "progressMsg1" );
		progressMsg2		= getJsonIntField( jsonObject, "progressMsg2" );

		state				= getJsonIntField( jsonObject, "state" );
		
															//v2.5追加
		pvnRatingInfo		= convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "pvnRatingInfo" ) );	//PvNのインフォメーション
		eventStr			= convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "cpStr" ) );				//v3.2開放 イベント中だけ読む要素
		// cpStrColor is optional; when strColor is null, the three color parts keep their previous
		// values, which are 0 on a new object.
		JSONObject			strColor	= (JSONObject)jsonObject.GetField( "cpStrColor" );
		if( strColor != null ){
			//色情報がある
			eventCol_r		= getJsonIntField( strColor, "r" );
			eventCol_g		= getJsonIntField( strColor, "g" );
			eventCol_b		= getJsonIntField( strColor, "b" );
		}
		stageBtn			= getJsonIntField( jsonObject, "stageBtn" );
		Debug.Log("stageBtn: "+stageBtn );

		requiredRating		= getJsonIntField( jsonObject, "requiredRating" );
		bgmId 				= getJsonIntField( jsonObject, "bgmId" );

		//b_texture
		b_modelType			= getJsonIntField( jsonObject, "b_modelType" );
		// The loop tries the keys b_texture1 to b_texture10. For example, a value "rock" in
		// b_texture3 is stored as "rock.png" in b_texture[2].
		for( int i = 0; i < 10; ++i ){
			string		texStr = getJsonStrField( jsonObject, "b_texture" + ( i+1 ) );
			string		str =  convertJSONUnicode2UTF8WithoutEncoding( texStr );
			// A null value, an empty value and a single comma all count as no texture.
			if( str != null && str   != string.Empty && str != "," ){
				b_texture[i] = str + ".png";
				bTexNum++;
			}
		}
		b_TimeZone			= (TimeZone)getJsonIntField( jsonObject, "b_timeZone" );
		b_Weather			= (Weather)getJsonIntField( jsonObject, "b_weather" );
		
		//d_texture
		d_modelType			= getJsonIntField( jsonObject, "d_modelType" );
		// Follows the same rule as the b_texture loop, filling d_texture and dTexNum from the keys
		// d_texture1 to d_texture10.
		for( int i = 0; i < 10; ++i ){
			string	str =  convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "d_texture" + ( i+1 ) ) );
			if( str != null && str   != string.Empty && str != "," ){
				d_texture[i] = str + ".png";
				dTexNum++;
			}
		}
		d_TimeZone			= (TimeZone)getJsonIntField( jsonObject, "d_timeZone" );
		d_Weather			= (Weather)getJsonIntField( jsonObject, "d_weather" );

		// Each talk image is read only when its matching talkText key exists, so an image without
		// text is ignored.
		if( jsonObject.HasField( "talkText1" ) ){
			talkText1 = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "talkText1" ) );
			if( jsonObject.HasField( "talkImg1" ) ){
				talkImg1 = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "talkImg1" ) );
			}
		}

		if( jsonObject.HasField( "talkText2" ) ){
			talkText2 = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "talkText2" ) );
			if( jsonObject.HasField( "talkImg2" ) ){
				talkImg2 = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "talkImg2" ) );
			}
		}

		if( jsonObject.HasField( "talkText3" ) ){
			talkText3 = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "talkText3" ) );
			if( jsonObject.HasField( "talkImg3" ) ){
				talkImg3 = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "talkImg3" ) );
			}
		}

		if( jsonObject.HasField( "talkText4" ) ){
			talkText4 = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "talkText4" ) );
			if( jsonObject.HasField( "talkImg4" ) ){
				talkImg4 = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "talkImg4" ) );
			}
		}

									//RaidBattle情報
		if(jsonObject.HasField("dif" ) ){
			// raidDif is set only when "dif" is present; otherwise it keeps its current value.
			raidDif			= getJsonIntField( jsonObject, "dif" );
		}
	}

				
	/// <summary>
	/// Overridable hook that json2Data calls right after reading id; this version takes id4StepGen
	/// from "qsi".
	/// </summary>
	public virtual void setId( JSONObject jsonObject )
	{
		id4StepGen		= getJsonIntField( jsonObject, "qsi" );
	}

	
	//derived from IData class--------------------------------------------------
	public override bool validateData()
	{
		// A quest with an id of 0 or below is invalid, whatever its other fields hold.
		if( id > 0 ){
			return true;
		}else{
			return false;
		}
	}
	
	//from QuestData------------------------------------------------------------
	public virtual void printQuest()
	{
		// Logs a subset of the fields; overriding subclasses call this first and then log their
		// own fields.
		Debug.Log( "id: "+ id + ", ittle: " + title + ", text: " + text + ", id4StepGen: " + id4StepGen + ", requiredRating: " + requiredRating + ", bgmId: " + bgmId
		          + ",pvnRatingInfo:"+pvnRatingInfo );
	}
}
