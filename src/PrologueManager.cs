/*
 * Runs the prologue as a chain of callbacks. Once the master fade ends, Update shows the story and
 * then the prologue talk. The end of the talk refreshes the user status, loads the decks and their
 * textures, and changes to the WORLD scene. During the talk, the nickname and first-card events
 * open their panels and store the results in PlayersStatus' register_user_param, and choosing a
 * card sends the registration request. The TalkManager passed to each event is kept in manager,
 * whose Next resumes the talk. Network failures show retry dialogs, and repeated registration
 * failures clear the login info and go to the FATAL scene.
 */
using UnityEngine;
using System.Collections.Generic;

/**
 * プロローグを制御する
 * */
public class PrologueManager : EL_Singleton<PrologueManager> {
	/// <summary>
	/// Registration result meaning the invite code was rejected; it is handled separately from
	/// other negative results.
	/// </summary>
	public const int ERROR_INVITE = -5;	// 招待コードが正しくない時のエラーコード
	public enum STATE{
		INIT,
	}
	/// <summary>
	/// Only INIT is defined; incrementing past it leaves a value that no case matches, so the story
	/// opens only once.
	/// </summary>
	private STATE state;
	[SerializeField]
	private GameObject guild_BG;
	private TalkManager manager;
	/// <summary>
	/// Static counter of consecutive registration failures, shared across instances; it is reset
	/// when giving up or when the player chooses NO.
	/// </summary>
	public static int fuckError = 0;
	protected override void Initialize(){
	}
	// Use this for initialization
	void Start () {
		guild_BG.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
		switch(state){
		case STATE.INIT:
			// Waits for the master fade to finish before starting the story.
			if (FaderManager.GetInstance().isFading(FaderManager.TYPE.MASTER)) break;
			state++;
			OpenStory_1();
			break;
		}
	}
	
	/// <summary>
	/// 最初のストーリー
	/// </summary>
	private void OpenStory_1(){
		guild_BG.SetActive(false);
		
		GameObject obj_story = (GameObject)(Object.Instantiate(Resources.Load("Prefabs/Tutorial/Story")));
		obj_story.transform.parent = transform;
		obj_story.transform.localPosition = Vector3.zero;
		// The story receives OpenTalk as its callback; OpenTalk shows the guild background and the
		// talk.
		obj_story.GetComponent<Story>().Open(OpenTalk);
	}

	/// <summary>
	/// 最初の会話
	/// </summary>
	private void OpenTalk(){
		guild_BG.SetActive(true);
		
		GameObject obj_talk = (GameObject)(Object.Instantiate(Resources.Load("Prefabs/Talk/Talk")));
		obj_talk.transform.parent = transform;
		obj_talk.transform.localPosition = new Vector3(0,0,-410);
		
		// The talk receives this gameObject, and its end callback starts the status, deck and
		// texture loading chain.
		TalkManager.GetInstance().Open("prologue", gameObject, ()=>{
			// ユーザー状態を更新
			PlayersStatus.GetInstance().NetworkRequest_UserStatusData(OnUserStatusDataUpdateComplete);
		});
	}

	/// <summary>
	/// ユーザー名入力イベント
	/// </summary>
	/// <param name="_manager">TalkManager</param>
	private void OnEventNickName(TalkManager _manager){
		// Keeps the talk so that OnInputNickNameCloseComplete can resume it with Next.
		manager = _manager;
		InputNickName(OnInputNickNameCloseComplete);
	}
	/// <summary>
	/// ユーザー名入力の開始処理
	/// </summary>
	/// <param name="handle">CloseCompleteのハンドル</param>
	private void InputNickName(NickName.OnCloseCompleteDelegate handle){
		GameObject obj_nickname = (GameObject)(GameObject.Instantiate(Resources.Load("Prefabs/Tutorial/NickName")));
		obj_nickname.transform.parent = transform;
		obj_nickname.transform.localPosition = new Vector3(0f,0f,-450f);
		// Prefills the panel with any name and invite code already stored for registration.
		obj_nickname.GetComponent<NickName>().Open(PlayersStatus.GetInstance().register_user_param.name,PlayersStatus.GetInstance().register_user_param.invite,handle);
	}
	/// <summary>
	/// ユーザー名登録完了時の処理
	/// </summary>
	/// <param name="_name">ユーザー名</param>
	/// <param name="_invite">招待コード</param>
	private void OnInputNickNameCloseComplete(string _name,string _invite){
		PlayersStatus.GetInstance().register_user_param.name = _name;
		PlayersStatus.GetInstance().register_user_param.invite = _invite;
		// Agreement is recorded as true here, together with the name and invite code.
		PlayersStatus.GetInstance().register_user_param.isAgreement = true;
		manager.Next();
	}
	
	/// <summary>
	/// 規約同意入力の開始処理
	/// </summary>
	private void InputAgreement(){
		GameObject obj_check = (GameObject)(GameObject.Instantiate(Resources.Load("Prefabs/Tutorial/Agreement")));
		obj_check.transform.parent = transform;
		obj_check.transform.localPosition = new Vector3(0f,0f,-450f);
		obj_check.GetComponent<Agreement>().Open(OnInputAgreementCloseComplete);
	}
	/// <summary>
	/// 規約同意入力時の結果
	/// </summary>
	/// <param name="result">ダイアログ結果</param>
	/// <param name="_isAgreement">規約結果(場合によっては役に立たないかも)</param>
	private void OnInputAgreementCloseComplete(int result, bool _isAgreement){
		// A non-negative result stores the agreement flag and resumes the talk; a negative one
		// reopens name entry.
		if (result >= 0 ){
			PlayersStatus.GetInstance().register_user_param.isAgreement = _isAgreement;
			InputExit();
			
		}else{// キャンセルは押せない
			InputNickName(OnInputNickNameCloseComplete);
		}
	}
	
	/// <summary>
	/// Exit
	/// </summary>
	private void InputExit(){
		manager.Next();
	}
	
	
	// カード選択イベント
	private void OnEventChooseFirstCard(TalkManager _manager){
		// イベントを受け取る
		manager = _manager;
		
		GameObject obj_main = (GameObject)(Instantiate(Resources.Load("Prefabs/Tutorial/ChooseFirstCard")));
		obj_main.transform.parent = gameObject.transform;
		obj_main.transform.localPosition = new Vector3(0, 0, -450);
		// The chosen card id is stored before registerUser reads it back from register_user_param.
		obj_main.GetComponent<ChooseFirstCard>().Open((card_id)=>{
			PlayersStatus.GetInstance().register_user_param.card_id = card_id;
			// カード情報を送信
			registerUser();
		});
	}
	
	// アカウント作成
	private void registerUser(){
		var userData = PlayersStatus.GetInstance();
		
		var hasMarket = Native.hasKtBHome();	// マーケットアプリが存在するか
		var referrer = Native.GetInstallReferrer();	// リファラー取得
		
		Debug.Log("inviteinviteinviteinviteinviteinvite= " + userData.register_user_param.invite);
		Debug.Log("namenamenamenamenamename= " + userData.register_user_param.name);
		// Arguments come from register_user_param, filled by the name and card steps; the result
		// arrives in OnRegisterUserComplete.
		NetworkRequestManager.GetInstance ().registerUser (userData.register_user_param.name, userData.register_user_param.isAgreement, true, 0, 0, userData.register_user_param.invite,hasMarket, userData.register_user_param.card_id, referrer, OnRegisterUserComplete);
	}
	
	/// <summary>
	/// カード確定後処理
	/// </summary>
	/// <param name="result">ダイアログ結果</param>
	private void OnRegisterUserComplete(int result){
		Debug.Log("OnRegisterUserComplete:" + result);
		//エラーチェック
		if (result == ERROR_INVITE){
			Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE.YES_NO, null, GameString.GetString("TUTORIAL_INVITE_ERROR"));
			DialogManager.GetInstance().SetAutoDestroy(true);
			
			DialogManager.GetInstance().SetOnCloseCompleteDelegate((int _result)=>{
				// 招待IDが間違っているので、他の設定お願いする(無視させる)
				if (_result == DialogManager.RESULT_YES){
					Debug.Log("DialogManager.RESULT_YES ");
					InputNickName(OnReInputNickNameCloseComplete);
				}
				else {
					Debug.Log("DialogManager.RESULT_NO ");
					var userData = PlayersStatus.GetInstance();
					var hasMarket = Native.hasKtBHome();	// マーケットアプリが存在するか
					var referrer = Native.GetInstallReferrer();	// リファラー取得
					NetworkRequestManager.GetInstance ().registerUser (userData.register_user_param.name, userData.register_user_param.isAgreement, true, 0, 0, string.Empty,hasMarket, userData.register_user_param.card_id, referrer, OnRegisterUserComplete);
				}
			});
		}else if (result < 0) {
			Debug.Log("Fatal error:" + result);
			fuckError ++;
			// エラー処理
			if(fuckError > 5){
				fuckError = 0;
				Platform.Instance.clearLoginInfo();
				EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
				return;
			}
			// YES retries registerUser; NO resets the counter and goes to FATAL.
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE.YES_NO, result, (_result)=>{
				if (_result == DialogManager.RESULT_NO){
					fuckError = 0;
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
				}else{
					registerUser();
				}
			});
		}else{
			// Any non-negative result counts as success and resumes the talk.
			manager.Next();
		}
	}
	
	/// <summary>
	/// 招待IDが正しくなかった場合にユーザー名を再入力するイベント
	/// </summary>
	/// <param name="_name">ユーザー名</param>
	/// <param name="_invite">招待コード</param>
	private void OnReInputNickNameCloseComplete(string _name,string _invite){
		PlayersStatus.GetInstance().register_user_param.name = _name;
		PlayersStatus.GetInstance().register_user_param.invite = _invite;
		// Skips manager.Next and goes straight back to registration with the new values.
		registerUser();
	}
	
	/// <summary>
	/// ユーザー状態データ取得完了
	/// </summary>
	/// <param name="result">ネットワークコネクションのエラーコード</param>
	private void OnUserStatusDataUpdateComplete(int result) {
		// エラーチェック
		if (result < 0) {
			Debug.LogError("Fatal error:" + result);
			
			// エラー処理
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE.OK,  result,  delegate(int _result){
				// The OK dialog always repeats the status request, so this step retries until it
				// succeeds.
				EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(OnUserStatusDataUpdateComplete);
			});
						
		} else {
			// デッキの情報を取得
			NetworkRequestManager.GetInstance().requestUserMultiDeckData(AbstractNetworkAction.userId, OnUserDeckDataComplete);
		}
	}
	
	/// <summary>
	/// ユーザーデッキ情報の取得完了
	/// </summary>
	/// <param name="result">ネットワーク処理のエラーコード</param>
	/// <param name="mainDeckNo">メインデッキ番号(失敗なら0)</param>
	/// <param name="decks">ユーザーのデッキ</param>
	private void OnUserDeckDataComplete(int result, int mainDeckNo, UserDeckData[][] decks) {
		// エラーチェック
		if (result < 0 || mainDeckNo < 0 || decks == null || decks.Length <= 0) {
			Debug.LogError("Fatal error:" + result);
			// NO goes to FATAL; YES repeats the deck request.
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE.YES_NO,  result,  delegate(int _result){
				if (_result == DialogManager.RESULT_NO){
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
				} else {
					NetworkRequestManager.GetInstance().requestUserMultiDeckData(AbstractNetworkAction.userId, OnUserDeckDataComplete);
				}
			});

			return;
		}

		// 情報の設定
		GameManager.GetInstance().SetUserMultiDeckData(decks);
		GameManager.GetInstance().SetMainDeckNo(mainDeckNo);
		// The number of decks is stored as the maximum deck count.
		GameManager.GetInstance().SetMaxDeckNum(decks.Length);

		var paths = new List<string>();
		foreach (UserDeckData[] userDeckArray in decks) {
			foreach (UserDeckData userDeck in userDeckArray) {
				var path = Cards.GetImagePath(userDeck.smallImg);
				// Collects each distinct small image path once; for example, two decks that share
				// one card image request it only once.
				if (!paths.Contains(path)){
					paths.Add(path);
				}
			}
		}
		
		// テクスチャを取得
		NetworkRequestManager.GetInstance().requestImagesByPath(paths.ToArray(), OnUserDeckTextureComplete);
	}
	/// <summary>
	/// ユーザーデッキのテクスチャ取得完了
	/// </summary>
	/// <param name="result">ネットワーク処理のエラーコード</param>
	/// <param name="textureArray">読み込んだ画像</param>
	private void OnUserDeckTextureComplete(int result, Texture2D[] textureArray) {
		// エラーチェック
		if (result < 0 || textureArray == null || textureArray.Length <= 0) {
			Debug.LogError("OnUserDeckTextureComplete:" + result);

			// テクスチャ読み込み失敗でもとりあえず次に進む
		}
		// A texture failure is only logged, and the code continues with whatever textures arrived.
		var decks = GameManager.GetInstance().GetUserMultiDeckData();
		if (textureArray != null){
			foreach(Texture2D texture in textureArray){
				for(int i = 0; i < decks.Length;i ++){
					foreach(UserDeckData userDeck in decks[i]){
						var path = userDeck.smallImg;
						// Matching is by substring of the texture name, so a texture is assigned
						// to every deck entry whose smallImg appears in that name.
						if (texture.name.Contains(path)){
							userDeck.smallTexture = texture;
						}
					}
				}
			}
		}
		
		
		GameManager.GetInstance().SetUserMultiDeckData(decks);
        // When FriendMask is set, a warning dialog has to be closed before the game moves to the
        // world scene.
        if (PlayersStatus.GetInstance().FriendMask){
            Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
            DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE.OK, null, GameString.GetString("TUTORIAL_UNDER_AGE_WORNING"));
            DialogManager.GetInstance().SetAutoDestroy(true);
            DialogManager.GetInstance().SetOnCloseCompleteDelegate((int _result)=>{
                OpenStory_2();
            });
        }else{
            OpenStory_2();
        }
	}
	private void OpenStory_2(){
		EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.WORLD);
	}
}
