/*
 * Sends game-server requests for friend counts, tutorial steps and cards, crystal use, purchase
 * checks, continuing, parental passwords, option flags and the purchase item list, and downloads
 * batches of images. Each request method follows one pattern: set its status field to 0, store the
 * caller's delegate in a single field, build an action with optional post data, call
 * request2Server, wrap WaitForNetworkConnection in a task whose completion handler reports only
 * errors, set status 1 and start the task as a coroutine on gameObject. The matching recieve
 * method delivers the success result, clears the delegate so it fires once, and sets status 2. The
 * image methods start one task per image, share counters across their completion handlers, and
 * decide at the last completion whether to report success, retry the whole batch on timeout, or
 * raise a network error dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class NetworkRequestManager {

    // 1.友達情報取得処理 ////////////////////////////////////////////////////////////////////////////
    public void requestFollowerFollowingNum(FollowerFollowingNumDelegate _followerFollowingNumDelegate) {
		// Status runs 0 while the request is being built, 1 once the coroutine is about to start,
		// and 2 after recieverequestFollowerFollowingNum; on failure it holds the code returned by
		// ExceptionHandler instead.
		requestFollowerFollowingNumStatus = 0;

        // Only one delegate per request kind is kept, so a second call made before the first
        // finishes replaces it and only the latest caller is answered.
        this.followerFollowingNumDelegate = _followerFollowingNumDelegate;

    	FriendTotalNumAction act = new FriendTotalNumAction();
    	// request2Server is called before the waiting task is built; the task itself only wraps
    	// WaitForNetworkConnection.
    	act.request2Server();
		
        // The handler acts only when t.Error is set; on success it does nothing, and the data
        // reaches the caller through recieverequestFollowerFollowingNum.
        IteratorTasks.Task task = new IteratorTasks.Task<WWW>(act.WaitForNetworkConnection).OnComplete(
            t => {
                if (t.Error != null) {
                    // The mapped error code is both stored as the status and passed to the
                    // delegate, so callers and status pollers see the same value.
                    requestFollowerFollowingNumStatus = ExceptionHandler(t.Error);
                    if (followerFollowingNumDelegate != null) {
                        followerFollowingNumDelegate(requestFollowerFollowingNumStatus, null);
                        // Clearing after the call keeps a later recieve call from invoking the
                        // same delegate a second time.
                        followerFollowingNumDelegate = null;
                    }
                }
            }
        );
		// -----------------------
		requestFollowerFollowingNumStatus = 1;
		// -----------------------
		gameObject.StartCoroutine(task);
    }
	
	/// <summary>
	/// Success path: forwards the result and data, clears the delegate, then marks status 2 even
	/// when no delegate was waiting.
	/// </summary>
	public void recieverequestFollowerFollowingNum(int result, FriendTotalNumData friendTotalNumData) {        
		if (followerFollowingNumDelegate != null) {
            followerFollowingNumDelegate(result, friendTotalNumData);
            followerFollowingNumDelegate = null;
        }
		requestFollowerFollowingNumStatus = 2;
    }
	
    // 2.チュートリアルアクション終了報告 /////////////////////////////////////////////////////////////
    public void storeFinishedTutorialStep(int step, TutorialStepDelegate _tutorialStepDelegate) {
        // Same status cycle as the other requests: 0 now, 1 before the coroutine starts, 2 in
        // recieveStoreFinishedTutorialStep or an ExceptionHandler code on failure.
        storeFinishedTutorialStepStatus = 0;

        this.tutorialStepDelegate = _tutorialStepDelegate;

        TutorialStepAction act = new TutorialStepAction();
        ArrayList postDataList = new ArrayList();
        // The finished step number is posted under the key "t".
        postDataList.Add(new PostData("t", step));
    	act.preparePostData(postDataList);
    	act.request2Server();
		
        // Only errors are handled here; a successful response is reported through
        // recieveStoreFinishedTutorialStep.
        IteratorTasks.Task task = new IteratorTasks.Task<WWW>(act.WaitForNetworkConnection).OnComplete(
            t => {
                if (t.Error != null) {
                    storeFinishedTutorialStepStatus = ExceptionHandler(t.Error);
                    if (tutorialStepDelegate != null) {
                        // This delegate takes only a status code, so the error code alone is
                        // reported.
                        tutorialStepDelegate(storeFinishedTutorialStepStatus);
                        tutorialStepDelegate = null;
                    }
                }
            }
        );
		// -----------------------
		storeFinishedTutorialStepStatus = 1;
		// -----------------------
		gameObject.StartCoroutine(task);
    }

    /// <summary>
    /// Reports the result code once, clears the delegate and sets status 2.
    /// </summary>
    public void recieveStoreFinishedTutorialStep(int result) {        
        if (tutorialStepDelegate != null) {
    		tutorialStepDelegate(result);
            tutorialStepDelegate = null;
        }
		storeFinishedTutorialStepStatus = 2;
    }

    // 3.チュートリアル選択カード一覧取得処理 ////////////////////////////////////////////////////////

    public void requestTutorialChoosingCardList(TutorialChoosingCardDelegate _tutorialChoosingCardDelegate) {
		// Starts the tutorial card list request with status 0; the delegate is answered either by
		// the error handler below or by recieveTutorialChoosingCard.
		requestTutorialChoosingCardStatus = 0;

        this.tutorialChoosingCardDelegate = _tutorialChoosingCardDelegate;

        GetTutorialChoosingCardsAction act = new GetTutorialChoosingCardsAction();
    	act.request2Server();

        IteratorTasks.Task task = new IteratorTasks.Task<WWW>(act.WaitForNetworkConnection).OnComplete(
            t => {
                if (t.Error != null) {
                    requestTutorialChoosingCardStatus = ExceptionHandler(t.Error);
                    if (tutorialChoosingCardDelegate != null) {
                        // On error the caller gets an empty ArrayList rather than null, so it can
                        // iterate the list without a null check.
                        tutorialChoosingCardDelegate(requestTutorialChoosingCardStatus, new ArrayList());
                        tutorialChoosingCardDelegate = null;
                    }
                }
            }
        );
		// -----------------------
		requestTutorialChoosingCardStatus = 1;
		// -----------------------
		gameObject.StartCoroutine(task);
    }

    /// <summary>
    /// Forwards the server result and card list, clears the delegate and sets status 2.
    /// </summary>
    public void recieveTutorialChoosingCard(int result, ArrayList userCardDataList) {        
        if (tutorialChoosingCardDelegate != null) {
    		tutorialChoosingCardDelegate(result, userCardDataList);
            tutorialChoosingCardDelegate = null;
        }
		requestTutorialChoosingCardStatus = 2;
    }
	
	// 4.チュートリアルバトル情報取得処理 //////////////////////////////////////////////////////////////
    public void requestTutorialBossEnemy(TutorialBossEnemyDelegate _tutorialBossEnemyDelegate) {
		// Starts the tutorial boss request; completion comes from the error handler or
		// recieveTutorialBossEnemy.
		requestTutorialBossEnemyStatus = 0;

        this.tutorialBossEnemyDelegate = _tutorialBossEnemyDelegate;
		
		GetTutorialBossCardsAction act = new GetTutorialBossCardsAction();
		act.request2Server();
		
        IteratorTasks.Task task = new IteratorTasks.Task<WWW>(act.WaitForNetworkConnection).OnComplete(
            t => {
                if (t.Error != null) {
                    requestTutorialBossEnemyStatus = ExceptionHandler(t.Error);
                    if (tutorialBossEnemyDelegate != null) {
                        // On error the card list is empty and the enemy data is null, so callers
                        // must check the enemy data before use.
                        tutorialBossEnemyDelegate(requestTutorialBossEnemyStatus, new ArrayList(), null);
                        tutorialBossEnemyDelegate = null;
                    }
                }
            }
        );
		// -----------------------
		requestTutorialBossEnemyStatus = 1;
		// -----------------------
		gameObject.StartCoroutine(task);
    }
	
	/// <summary>
	/// Delivers both the card list and the enemy data in one call, then clears the delegate and
	/// sets status 2.
	/// </summary>
	public void recieveTutorialBossEnemy(int result, ArrayList userCardDataList, BattleEnemyData battleEnemyData) {        
        if (tutorialBossEnemyDelegate != null) {
    		tutorialBossEnemyDelegate(result, userCardDataList, battleEnemyData);
            tutorialBossEnemyDelegate = null;
        }
		requestTutorialBossEnemyStatus = 2;
    }

    // 5.クリスタル消費処理 /////////////////////////////////////////////////////////////////////
    public void requestUsingCrystal(int actionType, UsingCrystalDelegate _usingCrystalDelegate) {
		// This request keeps its state in usingCrystalDelegateStatus and follows the same 0, 1, 2
		// cycle as the others.
		usingCrystalDelegateStatus = 0;

        this.usingCrystalDelegate = _usingCrystalDelegate;
		
		UsingCrystalAction act = new UsingCrystalAction();
		ArrayList postDataList = new ArrayList();
		// The action type chosen by the caller is posted as "actionId"; the same value also names
		// the analytics item on the error path.
		postDataList.Add(new PostData("actionId", actionType));
        // The player's two notification settings are read from the PlayersStatus singleton at call
        // time and posted with the request.
        postDataList.Add(new PostData("notifGrimore", EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_NOTIFGRIMORE()));
        postDataList.Add(new PostData("notifRecover", EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_NOTIFACTIONFULL()));
		act.preparePostData(postDataList);
		act.request2Server();
				
        IteratorTasks.Task task = new IteratorTasks.Task<WWW>(act.WaitForNetworkConnection).OnComplete(
            t => {
                if (t.Error != null) {
                    usingCrystalDelegateStatus = ExceptionHandler(t.Error);
                    if (usingCrystalDelegate != null) {
                        usingCrystalDelegate(usingCrystalDelegateStatus, null);
                        // The analytics Buy call below runs only on this error branch and only
                        // when a delegate was still waiting, after that delegate has been called
                        // and cleared.
                        usingCrystalDelegate = null;
                        
                        //クリスタルの課金情報保存
                        Umeng.GA.Buy(EL_Singleton<UmengAnalytics>.GetInstance().GetItemName(actionType), 1, 3);
                    }
                }
            }
        );
		// -----------------------
		usingCrystalDelegateStatus = 1;
		// -----------------------
		gameObject.StartCoroutine(task);
    }

    /// <summary>
    /// Success path for crystal use: forwards the updated user status, clears the delegate and sets
    /// status 2.
    /// </summary>
    public void recieveUsingCrystal(int result, UserStatusData userStatusData) {        
        if (usingCrystalDelegate != null) {
    		usingCrystalDelegate(result, userStatusData);
            usingCrystalDelegate = null;
        }
		usingCrystalDelegateStatus = 2;
    }
    
    // 6.年齢制限確認処理 /////////////////////////////////////////////////////////////////////
    public void requestCheckPurchase(string productId, int stopperFlag, int isAndroid, CheckPurchaseDelegate _checkPurchaseDelegate) {
        // Starts the purchase check with status 0; completion comes from the error handler or
        // recieveCheckPurchase.
        checkPurchaseStatus = 0;

        this.checkPurchaseDelegate = _checkPurchaseDelegate;
        
        CheckPurchaseAction act = new CheckPurchaseAction();
        ArrayList postDataList = new ArrayList();
        // productId, stopperFlag and isAndroid are posted unchanged under their own names.
        postDataList.Add(new PostData("productId", productId));
        postDataList.Add(new PostData("stopperFlag", stopperFlag));
        postDataList.Add(new PostData("isAndroid", isAndroid));
        act.preparePostData(postDataList);
        act.request2Server();
                
        IteratorTasks.Task task = new IteratorTasks.Task<WWW>(act.WaitForNetworkConnection).OnComplete(
            t => {
                if (t.Error != null) {
                    checkPurchaseStatus = ExceptionHandler(t.Error);
                    if (checkPurchaseDelegate != null) {
                        // On error the caller receives null instead of AgeLimitData.
                        checkPurchaseDelegate(checkPurchaseStatus, null);
                        checkPurchaseDelegate = null;
                    }
                }
            }
        );
        // -----------------------
        checkPurchaseStatus = 1;
        // -----------------------
        gameObject.StartCoroutine(task);
    }

    /// <summary>
    /// Forwards the AgeLimitData result once, clears the delegate and sets status 2.
    /// </summary>
    public void recieveCheckPurchase(int result, AgeLimitData ageLimitData) {        
        if (checkPurchaseDelegate != null) {
            checkPurchaseDelegate(result, ageLimitData);
            checkPurchaseDelegate = null;
        }
        checkPurchaseStatus = 2;
    }

	// 7.ゲームオーバー継続処理 /////////////////////////////////////////////////////////////////////
    public void requestCheckContinue(CheckContinueDelegate _checkContinueDelegate) {
        // Starts the continue check; the request carries no post data.
        checkContinueStatus = 0;

        this.checkContinueDelegate = _checkContinueDelegate;
        
        CheckContinueAction act = new CheckContinueAction();
        act.request2Server();
                
        IteratorTasks.Task task = new IteratorTasks.Task<WWW>(act.WaitForNetworkConnection).OnComplete(
            t => {
                if (t.Error != null) {
                    checkContinueStatus = ExceptionHandler(t.Error);
                    if (checkContinueDelegate != null) {
                        // On error the caller receives null user status data.
                        checkContinueDelegate(checkContinueStatus, null);
                        checkContinueDelegate = null;
                    }
                }
            }
        );
        // -----------------------
        checkContinueStatus = 1;
        // -----------------------
        gameObject.StartCoroutine(task);
    }

    /// <summary>
    /// Forwards the user status once, clears the delegate and sets status 2.
    /// </summary>
    public void recieveCheckContinue(int result, UserStatusData userStatusData) {        
        if (checkContinueDelegate != null) {
            checkContinueDelegate(result, userStatusData);
            checkContinueDelegate = null;
        }
        checkContinueStatus = 2;
    }

    // 8.親パスワード設定処理 ////////////////////////////////////////////////////////////////////
    public void requestSetParentPassword(string password, string confirmPassword, string newPassword, int parentPassFlag, ParentalPasswordDelegate _parentalPasswordDelegate) {
        // Shares parentalPasswordStatus and parentalPasswordDelegate with
        // requestCheckParentPassword, so only one of the two can be pending at a time; both finish
        // in recieveParentalPassword.
        parentalPasswordStatus = 0;

        this.parentalPasswordDelegate = _parentalPasswordDelegate;

        ParentalPasswordAction act = new ParentalPasswordAction();
		// type 0 marks this action as the setting request; the check request uses type 1 on the
		// same action class.
		act.type = 0;

        ArrayList postDataList = new ArrayList();
        // All four values are posted as given, including the flag that turns the parental password
        // on or off.
        postDataList.Add(new PostData("password", password));
        postDataList.Add(new PostData("confirmPassword", confirmPassword));
        postDataList.Add(new PostData("newPassword", newPassword));
        postDataList.Add(new PostData("parentPassFlag", parentPassFlag));
        act.preparePostData(postDataList);
        act.request2Server();

        IteratorTasks.Task task = new IteratorTasks.Task<WWW>(act.WaitForNetworkConnection).OnComplete(
            t => {
                if (t.Error != null) {
                    parentalPasswordStatus = ExceptionHandler(t.Error);
					if (parentalPasswordDelegate != null) {
						parentalPasswordDelegate(parentalPasswordStatus, null);
						parentalPasswordDelegate = null;
					}
                }
            }
        );
		// -----------------------
		parentalPasswordStatus = 1;
		// -----------------------
		gameObject.StartCoroutine(task);
    }

	/// <summary>
	/// Completes both the set and the check password requests, since they share one delegate and
	/// one status field.
	/// </summary>
	public void recieveParentalPassword(int result, UserStatusData userStatusData) {        
		if (parentalPasswordDelegate != null) {
			parentalPasswordDelegate(result, userStatusData);
            parentalPasswordDelegate = null;
        }
		parentalPasswordStatus = 2;
    }
	
	// 9.親パスワード確認処理 ////////////////////////////////////////////////////////////////////
    public void requestCheckParentPassword(string password, ParentalPasswordDelegate _parentalPasswordDelegate) {
        // Reuses the parental password status and delegate, so starting it replaces any delegate
        // left by requestSetParentPassword.
        parentalPasswordStatus = 0;

        this.parentalPasswordDelegate = _parentalPasswordDelegate;

        ParentalPasswordAction act = new ParentalPasswordAction();
		// type 1 marks a check; only the password is posted.
		act.type = 1;

        ArrayList postDataList = new ArrayList();
        postDataList.Add(new PostData("password", password));
        act.preparePostData(postDataList);
        act.request2Server();

        IteratorTasks.Task task = new IteratorTasks.Task<WWW>(act.WaitForNetworkConnection).OnComplete(
            t => {
                if (t.Error != null) {
                    parentalPasswordStatus = ExceptionHandler(t.Error);
					if (parentalPasswordDelegate != null) {
						parentalPasswordDelegate(parentalPasswordStatus, null);
                        parentalPasswordDelegate = null;
                    }
                }
            }
        );
		// -----------------------
		parentalPasswordStatus = 1;
		// -----------------------
		gameObject.StartCoroutine(task);
    }
    
    // 10.オプション利用設定処理 ////////////////////////////////////////////////////////////////////
    public void requestSetOptionSettings(int stopperFlag, int parentalPasswordFlag, SetOptionSettingsDelegate _setOptionSettingsDelegate) {
        // Shares setOptionSettingsStatus and setOptionSettingsDelegate with
        // requestSetParentalPassFlag and requestSetStopperFlag; all three finish in
        // recieveSetOptionSettings.
        setOptionSettingsStatus = 0;

        this.setOptionSettingsDelegate = _setOptionSettingsDelegate;

        SetOptionSettingsAction act = new SetOptionSettingsAction();
        ArrayList postDataList = new ArrayList();
        // This variant posts both flags in one request; the two methods below each post only one
        // flag through their own action types.
        postDataList.Add(new PostData("parentPassFlag", parentalPasswordFlag));
        postDataList.Add(new PostData("stopperFlag", stopperFlag));
        act.preparePostData(postDataList);
        act.request2Server();

        IteratorTasks.Task task = new IteratorTasks.Task<WWW>(act.WaitForNetworkConnection).OnComplete(
            t => {
                if (t.Error != null) {
                    setOptionSettingsStatus = ExceptionHandler(t.Error);
                    if (setOptionSettingsDelegate != null) {
                        setOptionSettingsDelegate(setOptionSettingsStatus);
                        setOptionSettingsDelegate = null;
                    }
                }
            }
        );
        // -----------------------
        setOptionSettingsStatus = 1;
        // -----------------------
        gameObject.StartCoroutine(task);
    }

    /// <summary>
    /// Completes whichever of the three option requests set the shared delegate, then sets status
    /// 2.
    /// </summary>
    public void recieveSetOptionSettings(int result) {        
        if (setOptionSettingsDelegate != null) {
            setOptionSettingsDelegate(result);
            setOptionSettingsDelegate = null;
        }
        setOptionSettingsStatus = 2;
    }

    // オプション利用設定処理 (保護者パスフラグON/OFF) ////////////////////////////////////////////////
    public void requestSetParentalPassFlag(int parentPassFlag, SetOptionSettingsDelegate _setOptionSettingsDelegate) {
        // Same shared option state as requestSetOptionSettings, but the action posts only
        // parentPassFlag.
        setOptionSettingsStatus = 0;

        this.setOptionSettingsDelegate = _setOptionSettingsDelegate;

        SetParentalPassFlagAction act = new SetParentalPassFlagAction();
        ArrayList postDataList = new ArrayList();
        postDataList.Add(new PostData("parentPassFlag", parentPassFlag));
        act.preparePostData(postDataList);
        act.request2Server();

        IteratorTasks.Task task = new IteratorTasks.Task<WWW>(act.WaitForNetworkConnection).OnComplete(
            t => {
                if (t.Error != null) {
                    setOptionSettingsStatus = ExceptionHandler(t.Error);
                    if (setOptionSettingsDelegate != null) {
                        setOptionSettingsDelegate(setOptionSettingsStatus);
                        setOptionSettingsDelegate = null;
                    }
                }
            }
        );
        // -----------------------
        setOptionSettingsStatus = 1;
        // -----------------------
        gameObject.StartCoroutine(task);
    }

    // オプション利用設定処理 (課金ダイアログ表示ON/OFF) ////////////////////////////////////////////
    public void requestSetStopperFlag(int stopperFlag, SetOptionSettingsDelegate _setOptionSettingsDelegate) {
        // Same shared option state again; the action posts only stopperFlag.
        setOptionSettingsStatus = 0;

        this.setOptionSettingsDelegate = _setOptionSettingsDelegate;

        SetStopperFlagAction act = new SetStopperFlagAction();
        ArrayList postDataList = new ArrayList();
        postDataList.Add(new PostData("stopperFlag", stopperFlag));
        act.preparePostData(postDataList);
        act.request2Server();

        IteratorTasks.Task task = new IteratorTasks.Task<WWW>(act.WaitForNetworkConnection).OnComplete(
            t => {
                if (t.Error != null) {
                    setOptionSettingsStatus = ExceptionHandler(t.Error);
                    if (setOptionSettingsDelegate != null) {
                        setOptionSettingsDelegate(setOptionSettingsStatus);
                        setOptionSettingsDelegate = null;
                    }
                }
            }
        );
        // -----------------------
        setOptionSettingsStatus = 1;
        // -----------------------
        gameObject.StartCoroutine(task);
    }
    
    // 11.商品一覧取得処理 ///////////////////////////////////////////////////////////////////////
    public void requestListPurchaseItem(ListPurchaseItemDelegate _responceDelegate) {
        // Starts the purchase item list request; completion comes from the error handler or
        // recieveListPurchaseItem.
        requestListPurchaseItemStatus = 0;

        this.listPurchaseItemDelegate = _responceDelegate;

        ListPurhcaseItemAction act = new ListPurhcaseItemAction();
        act.request2Server();

        IteratorTasks.Task task = new IteratorTasks.Task<WWW>(act.WaitForNetworkConnection).OnComplete(
            t => {
                if (t.Error != null) {
                    requestListPurchaseItemStatus = ExceptionHandler(t.Error);
                    if (listPurchaseItemDelegate != null) {
                        // On error both the item list and the link string are null.
                        listPurchaseItemDelegate(requestListPurchaseItemStatus, null, null);
                        listPurchaseItemDelegate = null;
                    }
                }
            }
        );
        // -----------------------
        requestListPurchaseItemStatus = 1;
        // -----------------------
        gameObject.StartCoroutine(task);
    }

    /// <summary>
    /// Forwards the item list and link string once, clears the delegate and sets status 2.
    /// </summary>
    public void recieveListPurchaseItem(int result, List<PurchaseItemData> purchaseItemList, string ItemLinkCon) {
        if (listPurchaseItemDelegate != null) {
            listPurchaseItemDelegate(result, purchaseItemList, ItemLinkCon);
            listPurchaseItemDelegate = null;
        }
        requestListPurchaseItemStatus = 2;
    }
    
    // リクエスト：画像取得 /////////////////////////////////////////////
    public bool requestImageData(ArrayList imageDataList, int imageSizeType, CreateImageRequest createImageRequest, SetImage setImage, RecieveImage recieveImage, ImageRequestDelegate imageRequestDelegate, int reqRetryCnt = 0) {
        // Starts one download task per item, hands each texture to setImage, and reports the batch
        // outcome through imageRequestDelegate once the last task completes; true means the batch
        // was started.
        Debug.Log("Network Request : requestImageData()");
        
		// A null or empty list starts no tasks: status becomes 2 and the delegate receives -20000,
		// so imageRequestDelegate must not be null.
		if (imageDataList == null || imageDataList.Count <= 0) {
			requestImageStatus = 2;
            imageRequestDelegate(-20000);
            return false;
        }     
		// -----------------------
		requestImageStatus = 0;
		// -----------------------  
		
		IteratorTasks.Task[] imageRequestTaskList = new IteratorTasks.Task[imageDataList.Count];
		// These three locals are captured by every completion handler: index counts finished
		// handlers, retrievedCount counts textures passed to setImage, and exception holds the
		// prioritised error for the whole batch.
		int index = 0;         
		int retrievedCount = 0;
        int exception = 0;
		for (int i = 0; i < imageDataList.Count; i++) {
			// The factory builds the action for each item and size; a null action means that item
			// gets no task.
			RequestImageAction requestImageAct = createImageRequest(imageDataList[i], imageSizeType);
			if (requestImageAct == null) continue;
			// The item position is stored on the action so its handler can find its own entry in
			// imageDataList.
			requestImageAct.index = i;
			IteratorTasks.Task imageTask = new IteratorTasks.Task<WWW>(requestImageAct.WaitForNetworkConnection).OnComplete(
                t => {
                    // An image counts as failed when it has no texture or the task reports an
                    // error; requestImageAct is declared in the loop body, so each handler sees
                    // only its own action.
                    if ((requestImageAct != null && requestImageAct.imgTexture == null) || t.Error != null) {
                        Debug.Log("requestImageData, could not find image [" + requestImageAct.imgName + "], will retry request.");
                        if (t.Error != null) {
                            requestImageStatus = ExceptionHandler(t.Error);
                            // Merges this error into the batch error with
                            // GetImageExceptionFromPrio, so a later error can replace -1121 but
                            // not another code.
                            exception = GetImageExceptionFromPrio(exception, requestImageStatus);
                            // For an image whose name is empty or only ".png", a -1119 batch error
                            // is raised to -1120, so an image with no name is reported with its
                            // own code.
                            if (requestImageAct.imgName == ".png" || requestImageAct.imgName == String.Empty) {
                                if (exception == -1119) {
                                    exception = -1120;
                                }
                            }
                        }
                        // A texture that arrived despite an error is still used when retryCount is
                        // below 2 and the batch error is 0 or -1121; otherwise the image is only
                        // logged.
                        if (requestImageAct.retryCount < 2 && requestImageAct.imgTexture != null) {
                            if (exception == 0 || exception == -1121) {
                                Debug.Log("requestImageData, could not find image [" + requestImageAct.imgName + "], error retry count: " + requestImageAct.retryCount);
                                setImage(1, requestImageAct.imgTexture, imageDataList[requestImageAct.index], imageSizeType, recieveImage);
                                if (requestImageAct.imgTexture != null) {
                                    retrievedCount++;
                                }
                            } else {
                                Debug.LogError("requestImageData, could not find image [" + requestImageAct.imgName + "] after retrying. Error retry count: " + requestImageAct.retryCount);
                            }
                        } else {
                            Debug.LogError("requestImageData, could not find image [" + requestImageAct.imgName + "] after retrying. Error retry count: " + requestImageAct.retryCount);
                        }
                    } else {
                        // Normal path: the texture goes to setImage and counts toward the batch
                        // only if it is not null.
                        setImage(1, requestImageAct.imgTexture, imageDataList[requestImageAct.index], imageSizeType, recieveImage);
                        if (requestImageAct.imgTexture != null) {
                            retrievedCount++;
                        }
                    }

                    // Every handler calls this, passing the shared locals by ref so index and
                    // retrievedCount carry over to later handlers; the retry lambda reads
                    // reqRetryCnt after it has been incremented.
                    int result = checkImageRecieveResult(ref index, ref retrievedCount, imageDataList.Count, ref requestImageStatus, ref imageRequestDelegate, ref reqRetryCnt, exception, () => {
                        requestImageData(imageDataList, imageSizeType, createImageRequest, setImage, recieveImage, imageRequestDelegate, reqRetryCnt);
                        return;
                    });
                    if (result != 0) {
                        // -1121 shows dialog type 1 and then reports status 2 to the caller
                        // without retrying.
                        if (result == -1121) {
                            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(1, -1121, (_result) => {
                                requestImageStatus = 2;
                                imageRequestDelegate(requestImageStatus);
                                return;
                            });
                        } else {
                            // For -1120 and -1119 a record of the code and this handler's image
                            // name is posted before the dialog is shown.
                            if (result == -1120 || result == -1119) {
                                EL_Singleton<AsyncManager>.GetInstance().PostSubData(AsyncManager.PostType.IMAGE_ERROR, result.ToString() + "," + requestImageAct.imgName);
                            }
                            // Dialog type 2: a dialog result of 0 changes to the FATAL scene; any
                            // other result reruns the whole batch with reqRetryCnt, which
                            // checkImageRecieveResult has already reset to 0.
                            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(2, result, (_result) => {
                                if (_result == 0) {
                                    EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                                } else {
                                    requestImageData(imageDataList, imageSizeType, createImageRequest, setImage, recieveImage, imageRequestDelegate, reqRetryCnt);
                                }
                                return;
                            });
                        }
                    }
                }
            );
			imageRequestTaskList[i] = imageTask;
		}

        // All tasks run under one WhenAll coroutine; each handler still fires on its own as its
        // task completes.
        if (imageRequestTaskList.Length > 0) {
            // -----------------------
            requestImageStatus = 1;
            // -----------------------
            gameObject.StartCoroutine(IteratorTasks.Task.WhenAll(imageRequestTaskList));
            return true;
        }
        return false;
    }

    /// <summary>
    /// Called once per finished image task; does nothing until the last one, then reports success,
    /// starts an automatic retry, or returns a failure code for the caller's dialog.
    /// </summary>
    public int checkImageRecieveResult(ref int index, ref int retrievedCount, int totalImgCount, ref int requestImageStatus, ref ImageRequestDelegate imageRequestDelegate, ref int reqRetryCnt, int exception, OnRetryRequestImageDelegate onRetry) {
        // While the batch is incomplete retrievedCount lags the total, so status holds
        // IMAGENOTFOUNDERROR until a fully successful batch sets 2.
        if (retrievedCount != totalImgCount) {
            requestImageStatus = NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR;
        }
        // すべての画像取得完了時に実行
        if (++index >= totalImgCount) {
            // Example: 3 images with 2 retrieved and no error still fails, because the counts
            // differ.
            bool cannotRetrieveImages = (retrievedCount != totalImgCount || exception != 0);

            // Only a timeout triggers an automatic retry of the whole batch. Any other failure, or
            // a short count with no error, returns its code at once so the caller shows a dialog.
            if (cannotRetrieveImages) {
                Debug.Log("requestImageData*****************************************************************reqRetryCnt: " + reqRetryCnt);
                // Timeouts retry at most twice: reqRetryCnt goes 0 to 1 to 2, so the third batch
                // that times out returns the timeout code.
                if (reqRetryCnt < 2 && exception == NetworkRequestManager.NETWORKREQUESTSTATUS_TIMEOUT) {
                    reqRetryCnt++;
                    onRetry();
                } else {
                    // Resetting here gives the next batch started from the error dialog a fresh
                    // budget of automatic retries.
                    reqRetryCnt = 0;
                    
                    // 画像が見つからない
                    int retStatus = -1114;
                    // -1121, -1119, -1120 and the timeout code are returned as they are; any other
                    // failure, including a short count with no error, becomes -1114.
                    if (exception == -1121) {
                        retStatus = exception;
                    }
                    if (exception == -1119 || exception == NETWORKREQUESTSTATUS_TIMEOUT || exception == -1120) {
                        retStatus = exception;
                    }
                    return retStatus;
                }
                // A batch that is retrying returns 0, so the caller shows no dialog for it.
                return 0;
            }

            // 結果を返す
            requestImageStatus = 2;
            // Every image arrived with no error: status 2 is passed to the delegate.
            imageRequestDelegate(requestImageStatus);
        }
        return 0;
    }
    
    // リクエスト：画像取得（パス指定）
    public void requestImagesByPath(List<string> imagePathArray, RecievedAllTextures recievedAllTextures, int reqRetryCnt = 0) {
        // Converts the list and forwards it with the same callback and retry count.
        requestImagesByPath(imagePathArray.ToArray (), recievedAllTextures, reqRetryCnt);
    }
    public void requestImagesByPath(string[] imagePathArray, RecievedAllTextures recievedAllTextures, int reqRetryCnt = 0) {
        // Downloads each path into a texture array indexed like the input and hands the whole
        // array to recievedAllTextures; it returns nothing, so callers learn the outcome only
        // through that callback.
        Debug.Log("Network Request : requestImagesByPath()");
        
        // An empty array starts no tasks and reports -20000 with a null texture array.
        if (imagePathArray.Length <= 0) {
            requestImageStatus = 2;
            recievedAllTextures(-20000, null);
            return;
        }
        // -----------------------
        requestImageStatus = 0;
        // -----------------------
        
        int totalImgCount = imagePathArray.Length;

        // These counters are shared by every handler, as in requestImageData.
        int retrievedCount = 0;
        int index = 0;       
        int exception = 0;

        IteratorTasks.Task[] imageRequestTaskList = new IteratorTasks.Task[totalImgCount];
        // Slots are filled by each task's position, so the array keeps the order of the input
        // paths.
        Texture2D[] texture2DList = new Texture2D[totalImgCount];
        for (int i = 0; i < imagePathArray.Length; i++) {
            // Unlike requestImageData, this builds each action from its path and calls
            // request2Server here.
            RequestImageAction requestImageAct = new RequestImageAction();
            requestImageAct.setImagePath(imagePathArray[i]);
            requestImageAct.index = i;
            requestImageAct.request2Server();
            // The task is stored before the handler is attached, so the handler can check
            // imageTask.IsCanceled.
            IteratorTasks.Task imageTask = new IteratorTasks.Task<WWW>(requestImageAct.WaitForNetworkConnection);
            imageTask.OnComplete(t => {
                if ((requestImageAct != null && requestImageAct.imgTexture == null) || t.Error != null) {
                    Debug.Log("requestImagesByPath, could not find image [" + requestImageAct.imgName + "], will retry request.");
                    if (t.Error != null) {
                        requestImageStatus = ExceptionHandler(t.Error);
                        Debug.Log("prev exception: " + exception + ", next exception: " + requestImageStatus);
                        exception = GetImageExceptionFromPrio(exception, requestImageStatus);
                        if (requestImageAct.imgName == ".png" || requestImageAct.imgName == String.Empty) {
                            if (exception == -1119) {
                                exception = -1120;
                            }
                        }
                    }
                    // A texture that arrived despite an error is kept and counted when retryCount
                    // is below 2; unlike requestImageData, the batch error is not checked here.
                    if (requestImageAct.retryCount < 2 && requestImageAct.imgTexture != null) {
                        Debug.Log("requestImagesByPath, could not find image [" + requestImageAct.imgName + "], index: " + index + ", error retry count: " + requestImageAct.retryCount);
                        texture2DList[requestImageAct.index] = requestImageAct.imgTexture;
                        if (requestImageAct.imgTexture != null) {
                            retrievedCount++;
                        }
                    } else if (imageTask.IsCanceled) {
                        Debug.Log("requestImagesByPath is Canceled.");
                    } else {
                        Debug.LogError("requestImagesByPath, cound not find image [" + requestImageAct.imgName + "] after retrying. index: " + index + ", retrievedCount: " + retrievedCount);
                        // A placeholder texture fills the slot so callers get no empty entry, but
                        // it is not counted, so the batch is still reported as short.
                        texture2DList[requestImageAct.index] = RequestImageAction.getDummyTexture();
                    }
                } else {
                    texture2DList[requestImageAct.index] = requestImageAct.imgTexture;
                    if (requestImageAct.imgTexture != null) {
                        retrievedCount++;
                    }
                }

                // checkAndResult also gets the texture array; a nonzero result is treated as a
                // failure code and handled with the same dialogs as in requestImageData.
                int result = checkAndResult(ref index, ref retrievedCount, imagePathArray.Length, ref requestImageStatus, ref texture2DList, ref recievedAllTextures, ref reqRetryCnt, exception, () => {
                    requestImagesByPath(imagePathArray, recievedAllTextures, reqRetryCnt);
                    return;
                });
                if (result != 0) {
                    if (result == -1121) {
                        // After the type 1 dialog the caller gets status 2 and the texture array,
                        // which may contain placeholder textures or empty slots.
                        EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(1, result, (_result) => {
                            requestImageStatus = 2;
                            recievedAllTextures(requestImageStatus, texture2DList);
                            return;
                        });
                    } else {
                        if (result == -1120 || result == -1119) {
                            EL_Singleton<AsyncManager>.GetInstance().PostSubData(AsyncManager.PostType.IMAGE_ERROR, result.ToString() + "," + requestImageAct.imgName);
                        }
                        EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(2, result, (_result) => {
                            if (_result == 0) {
                                EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                            } else {
                                // Any dialog result other than 0 reruns the whole batch of paths.
                                requestImagesByPath(imagePathArray, recievedAllTextures, reqRetryCnt);
                            }
                            return;
                        });
                    }
                }
            });
            imageRequestTaskList[i] = imageTask;
        }
        if (imageRequestTaskList.Length > 0) {
            // -----------------------
            requestImageStatus = 1;
            // -----------------------
            gameObject.StartCoroutine(IteratorTasks.Task.WhenAll(imageRequestTaskList));
        }
    }

    /// <summary>
    /// Picks the batch error: the first nonzero code sticks, except -1121, which any later nonzero
    /// code replaces. Example: 0 then -1121 gives -1121; then -1119 gives -1119; then the timeout
    /// code leaves -1119.
    /// </summary>
    private int GetImageExceptionFromPrio(int prev, int next) {
        if (prev == 0) {
            return next;
        }
        if (prev == -1121 && next != 0) {
            return next;
        }
        return prev;
    }
}
