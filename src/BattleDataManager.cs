/*
 * Tracks whether the data needed to start a battle has arrived: enemy data, quiz data, and three
 * batches of card images requested through NetworkRequestManager. The set and retrieve methods
 * record the list size and pass setEnemyImage, setUserDeckImage or setSummonImage to
 * requestImageData. Each time one of those callbacks runs, it stores the texture on the item it
 * receives and bumps a counter. When the counter reaches the recorded total, the callback sets the
 * matching flag and calls the caller's receive delegate. initBattleDataManager clears the flags
 * and counters and must run before a new load; checkIsReady2Battle reads all five flags, and a
 * small timer adds up frame time between its start and end calls.
 */
using UnityEngine;
using System.Collections;
using System;

public class BattleDataManager: EL_Singleton<BattleDataManager> {
	
	// Controller
	public bool hasBattleEnemyData;	
	public bool hasQuizData;
	public bool hasEnemyImageData;
	/// <summary>
	/// Set from the list size by setBattleEnemyData and compared with imgEnemyCount to decide when
	/// all enemy images are in.
	/// </summary>
	private int totalEnemyCount;
	private int imgEnemyCount;
	public bool hasDeckImageData;
	/// <summary>
	/// Shared by the small and big deck loads, so starting either one overwrites the total the
	/// other compares against.
	/// </summary>
	private int totalUserDeckCount;
	private int imgDeckCount;
	public bool hasSummonImageData;
	private int summonImgCount;
	
	// タイマ
	private bool isTiming;
	private float time;
	/// <summary>
	/// Cap in seconds; cumulateTime stops adding once time passes it.
	/// </summary>
	private float CUMULATIVE_TIME = 1f;
	
	public BattleEnemyData battleEnemyData;
	public ArrayList quizDataList;

	protected override void Initialize() { }
	
	// Use this for initialization
	public void Start () {
	}
	
	// Update is called once per frame
	public void Update () {
	}
	
	/// <summary>
	/// Resets flags and received-image counters but not the totals, which each request sets anew;
	/// without this call the counters carry over and flags stay true from the previous load.
	/// </summary>
	public void initBattleDataManager() {
		hasBattleEnemyData = false;
		hasQuizData = false;
		hasEnemyImageData = false;
		hasDeckImageData = false;
		hasSummonImageData = false;
		imgEnemyCount = 0;
		imgDeckCount = 0;
		summonImgCount = 0;
	}
	
	/// <summary>
	/// The second argument to requestImageData is 1 here, 0 for the small deck load and 2 for the
	/// big one.
	/// </summary>
	public void setBattleEnemyData(ArrayList battleEnemyDataList, NetworkRequestManager.RecieveImage recieveEnemyImage, NetworkRequestManager.ImageRequestDelegate imageRequestDelegate) {
		if(battleEnemyDataList != null){
			// With a null list the previous totalEnemyCount stays in place and the request is
			// still made.
			totalEnemyCount = battleEnemyDataList.Count;
		}
		   
		// Enemyデータ、カードデータの画像取得
		NetworkRequestManager.GetInstance().requestImageData(battleEnemyDataList, 
                                                             1,
		                                                     NetworkRequestManager.GetInstance().createCardImageRequest, 
		                                                     setEnemyImage, 
		                                                     recieveEnemyImage, imageRequestDelegate,0
		                                                     );
		// Set as soon as the request is issued, not when images arrive; hasEnemyImageData tracks
		// arrival.
		hasBattleEnemyData = true;
	}
	
	public void setBattleQuizData(ArrayList quizDataList) {
		this.quizDataList = quizDataList;
		
		// A null list clears hasQuizData, so passing null undoes an earlier successful set.
		if(quizDataList == null){
			hasQuizData = false;
		}else{
			hasQuizData = true;
		}
	}
	
	// ユーザーのデッキ画像のロード (Small)
	public void retrieveUserDeckImageSmall(ArrayList userDeckDataList, NetworkRequestManager.RecieveImage recieveDeckImageSmall, NetworkRequestManager.ImageRequestDelegate imageRequestDelegate) {
		// Count is read without a null check, so userDeckDataList must not be null.
		totalUserDeckCount = userDeckDataList.Count;
		// Userデッキデータの画像取得
		NetworkRequestManager.GetInstance().requestImageData(userDeckDataList, 
		                                                     0, 
		                                                     NetworkRequestManager.GetInstance().createCardImageRequest, 
		                                                     setUserDeckImage, 
		                                                     recieveDeckImageSmall, imageRequestDelegate,0);
		
	}
	
	// ユーザーのデッキ画像のロード (Big)
	public void retrieveUserDeckImageBig(ArrayList userDeckDataList, NetworkRequestManager.RecieveImage recieveDeckImageBig, NetworkRequestManager.ImageRequestDelegate imageRequestDelegate) {
		// Results go to setSummonImage and hasSummonImageData, not the deck image counter, while
		// sharing totalUserDeckCount with the small load.
		totalUserDeckCount = userDeckDataList.Count;
		// Userデッキデータの画像取得
		NetworkRequestManager.GetInstance().requestImageData(userDeckDataList, 
		                                                     2, 
		                                                     NetworkRequestManager.GetInstance().createCardImageRequest, 
		                                                     setSummonImage, 
		                                                     recieveDeckImageBig, imageRequestDelegate,0);
		
	}
	
	// EnemyCardのイメージセット
	public void setEnemyImage(int result, Texture2D texture, object imgData, int imageSizeType, NetworkRequestManager.RecieveImage recieveImage) {
		EnemyData enemyData = (EnemyData)imgData;
		enemyData.setTextureBySizeType(texture, imageSizeType);
		
		imgEnemyCount++;
		// Uses >=, so every call at or past the total notifies again. Example: with a total of 3,
		// the third call sets the flag and calls recieveImage, and a fourth would call it once
		// more; with a total of 0 the first call already notifies.
		if(imgEnemyCount >= totalEnemyCount){
			hasEnemyImageData = true;
            recieveImage(result, imageSizeType);
		}
		
	}
	
	public void setUserDeckImage(int result, Texture2D texture, object imgData, int imageSizeType, NetworkRequestManager.RecieveImage recieveImage) {
		UserDeckData userDeckData = (UserDeckData)imgData;
		userDeckData.setTextureBySizeType(texture, imageSizeType);
		
		imgDeckCount++;
		// Same counting rule as the enemy images, against totalUserDeckCount.
		if(imgDeckCount >= totalUserDeckCount){
			hasDeckImageData = true;
			recieveImage(result, imageSizeType);
		}
		
	}
	
	public void setSummonImage(int result, Texture2D texture, object imgData, int imageSizeType, NetworkRequestManager.RecieveImage recieveImage) {
		UserDeckData userDeckData = (UserDeckData)imgData;
		userDeckData.setTextureBySizeType(texture, imageSizeType);
		
		summonImgCount++;
		if(summonImgCount >= totalUserDeckCount){
			hasSummonImageData = true;
			recieveImage(result, imageSizeType);
		}
		
	}
	
	public bool checkIsReady2Battle() {
		// All five flags are required; on success it also sets the shared
		// NetworkRequestManager.requestBattleStatus to 2, so the check has a side effect.
		if(hasBattleEnemyData && hasQuizData && hasEnemyImageData && hasDeckImageData && hasSummonImageData){
			NetworkRequestManager.requestBattleStatus = 2;
			return true;
		}
		return false;
	}
	
	public bool checkDeckImageRecieved() {
		// Only the two deck image flags; enemy and quiz data are not checked here.
		if(hasDeckImageData && hasSummonImageData){
			return true;
		}
		return false;
	}
	
	// カウント開始
	public void startCoutTime(IteratorTasks.Task task) {
		// The task argument is not read; only the flag and timer are reset.
		isTiming = true; 
		time = 0f;		
	}

	// カウントする
	public void cumulateTime() {
		// Adds Time.deltaTime per call while under CUMULATIVE_TIME; once time exceeds it the next
		// call stops timing. A value exactly equal to CUMULATIVE_TIME matches neither branch.
		if(isTiming && time < CUMULATIVE_TIME)
		{
			time += Time.deltaTime;
				Debug.LogError("cumulating time: " + time);
			
		}else if(isTiming && time > CUMULATIVE_TIME) {
			Debug.LogError("Throwing Exception");
			isTiming = false;
		}

	}
	
	// カウント終了
	public void endCoutTime() {		
		Debug.LogError("cumulating time: " + time);
			
		// Clears both fields so the next startCoutTime begins from zero.
		isTiming = false;
		time = 0f;
	}

}
