using UnityEngine;

// サウンド管理
public class SoundManager : EL_Singleton<SoundManager> {
	public enum BGM
	{
		Title = 0,  //タイトル
		Main = 1,  //メイン
		Guild = 2, //ギルド
		Dungeon = 3,  //室内ダンジョン
		DungeonOutdoor = 4, //屋外ダンジョン
		DungeonOutdoorNight = 5,  //屋外ダンジョン夜
		Battle = 6,  //通常戦闘
		BossM = 7, //ボスバトル 中ボス
		BossL = 8, //　ボスバトル 　ボス
		PvNDungion = 9,//pvnダンジョン
		PvNBattle = 10,//pvn戦闘
		PvNBoss = 11,//pvnボス
		Gacha = 12,//ガチャ
		DungeonAndroid = 13,//androidダンジョン
		Gacha_10Len = 14,//10連演出用
		SangokuQuest = 15, //三国志　クエスト
		SangokuBattle = 16,//三国志　戦闘
		SangokuBoss = 17,//三国志　ボス
		RaidPortal = 18,//レイド　ポータル画面
		RaidBossM = 19,//レイド　中ボス戦
		RaidBossL = 20,//レイド　ボス戦
	};

	public enum JINGLE
	{
		QuestStart = 0,    //クエスト開始
		QuestClear = 1,	   //クエストクリア
		BattleWin = 2,	   //戦闘勝利（リザルト）
		BattleReinforce = 3,//戦闘増援
		BattleLose = 4,	   //戦闘敗北（リザルト）
		LevelUp = 5,	   //レベルアップ
		GuildRankUp = 6,   //ギルドランクアップ
		StageClear = 7,	   //ステージクリア
		AreaClear = 8,     //エリア制覇
		Dummy009 = 9,      //未使用
	};

	public enum SE
	{
		Decide = 0,         //決定時
		Cancel = 1,         //キャンセル
		Set = 2,            //装備時
		Buy = 3,            //購入
		Treasure_Appear = 4,//宝箱出現時
		Treasure_Open = 5,  //宝箱開封時
		Atk_F = 6,          //単体物理A
		Atk_F_Sp = 7,       //単体物理AS
		Atk_W = 8,          //全体物理A
		Atk_W_Sp = 9,       //全体物理AS
		Atk_T = 10,         //単体魔法A
		Atk_T_Sp = 11,      //単体魔法A
		Recovery = 12,      //回復魔法
		Shield = 13,        //防御魔法
		ActionSkill = 14,   //アクションスキル発動時
		SpecialSkill = 15,  //必殺スキル発動時
		OtherSkill = 16,    //追加効果スキル発動時
		Gacha = 17,         //ガチャ回す時
		Composition = 18,   //合成時
		Evolution = 19,     //進化時
		UI_Move = 20,       //UIの移動時
		Power = 21,         //POWER参加
		Summon = 22,        //クエスト入場時
		Damage = 23,        //プレイヤー攻撃喰らう時
		Kill = 24,          //エネミー倒した時
		Dead = 25,          //死亡時
		ItemGet1 = 26,      //アイテムゲット①
		ItemGet2 = 27,      //アイテムゲット②
		ItemGet3 = 28,      //アイテムゲット③
		Good = 29,          //いいね
		OK_1 = 30,          //開始①
		OK_2 = 31,          //開始②
		OK_3 = 32,          //開始③
		OK_4 = 33,          //開始④
		NG = 34,            //失敗
		Select = 35,        //カーソルハイライト時
		Footstep = 36,      //足音
		Em_Atk_F = 37,      //敵単体物理A
		Em_Atk_W = 38,      //敵全体物理A
		Em_Atk_T = 39,      //敵単体魔法A
		QuizDelete = 40,    //クイズ選択肢消去
		CatVoice1 = 41,     //猫ボイス①
		CatVoice2 = 42,     //猫ボイス②
		TextSkip = 43,      //会話アイコン押下時
		ZoomIn = 44,        //拡大登場
		NewArea = 45,       //新エリア解放
		Greeting = 46,      //挨拶
		GreetingAll = 47,   //全員挨拶
		SendMessage = 48,   //メッセージ送信時
		dummy049 = 49,

		Atk_F_Small =50,    //単体小物理A
		Atk_F_Big,          //単体大物理A
		Atk_F_Sp_Small,     //単体小物理AS
		Atk_F_Sp_Big,       //単体大物理AS
		Atk_W_Small,        //全体小物理A
		Atk_W_Big,          //全体大物理A
		Atk_W_Sp_Small,     //全体小物理AS
		Atk_W_Sp_Big,       //全体大物理AS
		Atk_T_Small,        //単体小魔法A
		Atk_T_Big,          //単体大魔法A
		Atk_T_Sp_Small,     //単体小魔法AS
		Atk_T_Sp_Big,       //単体大魔法AS
        GachaOpen = 62,    //ガチャ　　玉箱オープン
        GachaThunder,      //ガチャ　　　牢屋メタル落下
        GachaBreak,        //ガチャ　　　破壊
        GachaFall,         //ガチャ　　　ノーマルカード落下
        GachaCard,         //ガチャ　　　カード表示時
        GachaLogo,         //ガチャ　　　エクセリアロゴ
        GachaCircle,       //ガチャ　　　サークルフラッシュ

		SpecialSkill_PercentAttack,//必殺スキル　割合ダメージ攻撃耐性無視
		SpecialSkill_Delay,//必殺スキル　　確率遅延 遅延
		Gacha10Len_Thunder,  //ガチャ10演出上空雷
		Gacha10Len_Lighting,//ガチャ10演出ライティング
		Gacha10Len_Energy,   //ガチャ10演出エネルギー放出
		Gacha10Len_Break,    //ガチャ10演出牢屋×5崩壊
		Gacha10Len_BreakLast,//ガチャ10演出（牢屋×1崩壊完全に
		Gacha10Len_Fly,       //ガチャ10演出カードが飛翔する時
		BG_Thunder,            //BGメタル降りる時
		Firework,            //花火音
		WeakenAttribute,    //弱体化魔法　　　複数適用
		HPReduceAttackDamage,//反撃魔法　　　単体適用
		Poison,             //毒
		SpecialSkill_AttrNone, //必殺スキルで属性無が選ばれた時
		CardDetailSSIn,     //カード詳細 確認ボタンタップ
		CardDetailSSBig,    //カード詳細 確認ボタン押下 img_SSBig予告表示時
		Max,	//固定
	};

	/// <summary>
	/// 再生中の BGM
	/// </summary>
	private AudioSource currentBGM;
	private string currentBGMFile = string.Empty;
	private float currentBGMVolume = 1.0f;


	private int mLastBgmIndex = -1;

	/// <summary>
	/// 再生中の Jingle
	/// </summary>
	private GameObject currentJingle;
	private string currentJingleFile = string.Empty;
	private bool isBGMVolumeResume;

	// Jingleの再生が終わったあと、一度だけ実行するコールバック
	System.Action callBackJingle;
	public void setJingleCallback(System.Action act){
		callBackJingle = act;
	}


	/// <summary>
	/// 各SEを再生中かどうかを管理するリスト
	/// </summary>
	private GameObject[] playingSEList = new GameObject[ (int)SE.Max ];

	protected override void Initialize()
	{
	}

	/// <summary>
	/// BGMの再生
	/// </summary>
	public void Play( BGM index )
	{
		// Enum values map to file names padded to three digits; for example BossL (8) loads
		// "Sound/BGM/BGM008".
		PlayBGM( string.Format( "Sound/BGM/BGM{0,0:D3}", (int)index ) );
		// The index is recorded only after PlayBGM; a clip that fails to load still updates it.
		mLastBgmIndex = (int)index;
	}
	public void ResumeBGM(){
		// Does nothing until some BGM has been played, since the initial value -1 is skipped.
		if ( mLastBgmIndex > -1 )
			Play( (BGM)mLastBgmIndex );
	}
    
	/// <summary>
	/// ジングルの再生
	/// </summary>
	public void Play( JINGLE index )
	{
		PlayJingle( string.Format( "Sound/Jingle/JIN{0,0:D3}", (int)index ) );
	}

	public void PlayV( int index )
	{
		Debug.Log("pppppppppppppppppp=" + index);
		// Voice files are padded to five digits; for example index 42 loads "Sound/voice/00042".
		PlayVoice( string.Format( "Sound/voice/{0,0:D5}", index ) );
	}
    
	/// <summary>
	/// SEの再生
	/// </summary>
	/// <param name="index">関数のインデックス</param>
	/// <param name="sub_index">下付きのインデックス</param>
	/// <returns></returns>
	public bool Play( SE index, int sub_index = -1 )
	{
		string path = string.Format( "Sound/SE/SE{0,0:D3}", (int)index );
		// A sub index adds a suffix; SE 3 with sub index 2 loads "Sound/SE/SE003_2".
		if ( sub_index >= 0 )
			path = path + "_" + sub_index;

		GameObject SE_Obj = PlaySE( path );
		if ( SE_Obj != null ){
			// Only the latest object for each SE kind is tracked, so an earlier copy of the same
			// sound keeps playing but is no longer tracked.
			playingSEList[(int)index] = SE_Obj;
			return true;
		}
		return false;
	}

	public void StopAllSE(){
        for (int i = 0; i < playingSEList.Length; ++i){
			if (playingSEList[i] != null)
                Destroy(playingSEList[i]);
		}
    }

	public bool IsPlayingSE( SoundManager.SE id )
	{
		// The entry becomes null when its object is destroyed (Unity's overloaded equality), so
		// this reads false once the one-shot ends.
		return playingSEList[(int)id] != null;
	}

	/// <summary>
	/// 再生SEの変更
	/// </summary>
	/// <param name="index">再生したいエフェクト</param>
	public void PitchChangePlay(SE index){
		string path = string.Format("Sound/SE/SE{0,0:D3}", (int)index);
		PlaySE(path, true);
	}

	/// <summary>
	/// SEの再生
	/// </summary>
	/// <param name="index"></param>
	/// <param name="sub_index"></param>
	/// <returns></returns>
	public bool PlayPitch( SE index,float pitch = 1.0f, int sub_index = -1 )
	{
		string path = string.Format( "Sound/SE/SE{0,0:D3}", (int)index );
		if ( sub_index >= 0 )
			path = path + "_" + sub_index;

		GameObject SE_Obj = PlaySE( path );
		if ( SE_Obj != null ){
			// This pitch overrides the reset to 1.0 that PlaySE already applied.
			SE_Obj.audio.pitch = pitch;
			playingSEList[(int)index] = SE_Obj;
			return true;
		}
		return false;
	}
    
	/// <summary>
	/// 再生中のBGMの停止
	/// </summary>
	public void StopBGM(){
		Debug.Log("Stop"+currentBGMFile);
		//停止
		if (currentBGM != null)
		{
			Destroy(currentBGM.gameObject);
			currentBGM = null;
		}
		currentBGMFile = string.Empty;
	}
    
	/// <summary>
	/// 再生中のBGMの再生
	/// </summary>
	/// <param name="path">Path.</param>
	private void PlayBGM(string path)
	{
		//存在チェック
		if (currentBGMFile.Equals(path)) return;
		
		AudioClip clip = (AudioClip)Resources.Load(path);
		// A missing clip leaves the current BGM playing.
		if (clip == null) return;

		//停止
		if (currentBGM != null)
		{
			//音源の先に実音源の参照を持つなら、ブリッジ音源を削除し、
			//実音源をアンロードする
			if (currentBGM.clip != null){
                // The old clip is unloaded before its source is destroyed, so only one BGM clip
                // stays in memory.
                Resources.UnloadAsset(currentBGM.clip);
				currentBGM.clip = null;
			}
			Destroy(currentBGM.gameObject);
			currentBGM = null;
		}

		Debug.Log("Play" + path);
		//再生
		currentBGMFile = path;
        currentBGM = ((GameObject)Instantiate(Resources.Load("Prefabs/Sound/BGM"))).GetComponent<AudioSource>();
		currentBGM.transform.parent = transform;
		currentBGM.clip = clip;
		currentBGM.Play();
		// The stored volume is applied again so the new source keeps any lowered or raised level.
		SetBGMVolume(currentBGMVolume);
		
		//BGMのConfigの制御
		BGM_Config_Controll(currentBGM.gameObject);
	}
    
	/// <summary>
	/// BGMの音量の変更
	/// </summary>
	public void SetBGMVolume(float _volume)
	{
		currentBGMVolume = _volume;
		if (currentBGM != null){
			// The stored value is kept unclamped; only the AudioSource sees a value in 0 to 1.
			currentBGM.volume = Mathf.Clamp01(currentBGMVolume);
        }
	}
    
	/// <summary>
	/// ジングルの再生
	/// </summary>
	/// <param name="path">Path.</param>
	private void PlayJingle(string path)
	{
		// SEOFFの時はmanagerがSEの処理をしない。
		if(EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_SE()
			== (int)(PlayersStatus.CONFIG_LATEST.CONFIG_ON)) {
   			// SEがOFFなら何もしない
			return;
		}
		
		//存在チェック
		if (currentJingleFile.Equals(path)) return;
        
		AudioClip clip = (AudioClip)Resources.Load(path);
		if (clip == null) return;
        
		//停止
		if (currentJingle != null)
		{
			// Cutting off a running jingle sets this flag, so that jingle's completion handler
			// leaves the volume low and skips the callback.
			isBGMVolumeResume = true;
			
			Destroy(currentJingle);
			currentJingle = null;
		}
		else {
			isBGMVolumeResume = false;
		}
		
		Debug.Log("Play"+path);
		//再生
		currentJingleFile = path;
		currentJingle = (GameObject)Instantiate(Resources.Load( "Prefabs/Sound/Jingle" ));
		currentJingle.transform.parent = transform;
		OneShotSE oneShotSE = currentJingle.GetComponent<OneShotSE>();
		oneShotSE.SE = clip;

		// Jingleが流れている間はBGMの音量を「下げる」
		SetBGMVolume(0.0f);
		
		// OnCompleteJingle処理の中で
		// 音量を上げる
		oneShotSE.SetCompleteDelegate(this.OnCompleteJingle);
		
		//Jingleの再生Configの制御
		SE_Config_Controll(currentJingle);
	}
	
	/// <summary>
	/// Jingleの再生が終わった時の処理
	/// </summary>
	private void OnCompleteJingle(){
		// The first completion after a replacement only clears the flag; the replacing jingle's
		// own completion then puts the volume back.
		if(isBGMVolumeResume == false){
			SetBGMVolume(1.0f);
		}
		else {
			isBGMVolumeResume = false;
		}
		currentJingle = null;
		currentJingleFile = string.Empty;
	
		// The callback runs once and is then cleared.
		if (callBackJingle != null && isBGMVolumeResume == false){
			callBackJingle();
			callBackJingle = null;
		}
	}

	/// <summary>
	/// SEの再生
	/// </summary>
	/// <param name="path">Path.</param>
	private GameObject PlaySE(string path,bool PitchChange= false)
	{
		// SEOFFの時はmanagerがSEの処理をしない。
		if(EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_SE()
			== (int)(PlayersStatus.CONFIG_LATEST.CONFIG_ON)) {
   			// SEがOFFなら何もしない
			return null;
		}
		
		AudioClip clip = (AudioClip)Resources.Load(path);
		if (clip == null) return null;

		//再生
        GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Sound/SE"));
		obj.gameObject.transform.parent = transform;
		obj.GetComponent<OneShotSE>().SE = clip;
		
		//SEのConfigの制御
		SE_Config_Controll(obj);

		//ピッチを変えるSEの例外
		if(!PitchChange){
			SE_Pitch_Reset(obj);
		}
		else {
			SE_RandomPitch_Controll(obj);
		}

		return obj;
	}
    
	/// <summary>
	/// ボイスの再生
	/// </summary>
	/// <param name="path">Path.</param>
	private void PlayVoice(string path)
	{
		// SEOFFの時はmanagerがSEの処理をしない。
		if(EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_SE()
			== (int)(PlayersStatus.CONFIG_LATEST.CONFIG_ON)) {
			// SEがOFFなら何もしない
			return;
		}
		
		//存在チェック
		if (currentJingleFile.Equals(path)) return;

		AudioClip clip = (AudioClip)Resources.Load(path);
		if (clip == null) return;
		
		//停止
		if (currentJingle != null)
		{
			// A voice does not lower the BGM, so a jingle it cuts off puts the volume back and runs
			// its callback in its own completion handler.
			isBGMVolumeResume = false;
			
			Destroy(currentJingle);
			currentJingle = null;
		}
		else {
			isBGMVolumeResume = false;
		}
		
		//再生
		currentJingleFile = path;
        currentJingle = (GameObject)Instantiate(Resources.Load( "Prefabs/Sound/Jingle" ));

		currentJingle.transform.parent = transform;
		OneShotSE oneShotSE = currentJingle.GetComponent<OneShotSE>();
		oneShotSE.SE = clip;
		
		oneShotSE.SetCompleteDelegate(this.OnCompleteVoice);
		
		//Jingleの再生Configの制御
		SE_Config_Controll(currentJingle);
		
		Debug.Log("PlayVoicePlayVoicePlayVoicePlayVoice="+6);
	}

	/// <summary>
	/// ボイスの再生が終わった時の処理
	/// </summary>
	private void OnCompleteVoice(){
		currentJingle = null;
		currentJingleFile = string.Empty;
	}
    
	public GameObject getCurrentBGM(){
		// Throws when no BGM is playing, because currentBGM is null then.
		return currentBGM.gameObject;
	}

	public void BGM_Config_Controll(GameObject in_obj){
		
		if(EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_BGM()
			== (int)(PlayersStatus.CONFIG_LATEST.CONFIG_OFF)) {
			//　BGMONの時何もしない
			//プレイヤーからデータ着信しない時はONにする
			if(currentBGM != null) {
				currentBGM.mute = false;
			}	
		}
		else {
			if((currentBGM != null)){
				currentBGM.mute = true;
			}
		}
	}

	private void SE_Config_Controll(GameObject in_obj){
		if(EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_SE()
			== (int)(PlayersStatus.CONFIG_LATEST.CONFIG_OFF)) {
			//　SEONの時何もしない
			//プレイヤーからデータ着信しない時はONにする
			if(in_obj != null) {
				in_obj.audio.mute = false;   
			}
		}
		else {
			if(in_obj != null){
				in_obj.audio.mute = true;
			}
		}	
	}

	private void SE_Pitch_Reset(GameObject in_obj){
		if(in_obj != null){
			in_obj.audio.pitch = 1.0f; 
		}	
	}

	private void SE_RandomPitch_Controll(GameObject in_obj){
		if(in_obj != null){
			// Pitch is picked from 0.95 to 1.15.
			float floatval = Random.Range(0.95f, 1.15f);
			Debug.Log("floatval:"+floatval);
			in_obj.audio.pitch = floatval; 
		}	
	}
}
