/*
 * Starts this client's server requests for user decks, new-card flags, picture-book cards and
 * rewards, gacha lists and draws, presents, the user card list and images, card selling, composing
 * and evolving, and following users. Most requests follow one pattern: set the request's status
 * field to RUNNING, store the success delegate in a field, build a list of PostData name/value
 * pairs, call preparePostData and then request2Server on a new Action object, and wrap its
 * WaitForNetworkConnection in an IteratorTasks.Task<WWW> whose OnComplete handles only transport
 * errors. The status is then set to OK and the task is started as a coroutine on gameObject. The
 * matching recieve method invokes the stored delegate once, clears it, and sets the status to
 * RECIEVEDATA. Because each request kind keeps a single delegate field, a second request of the
 * same kind made before the reply replaces the first caller's callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

using IteratorTasks;

public partial class NetworkRequestManager
{
    /// <summary>
    /// Passes the deck list to BattleDataManager.retrieveUserDeckImageSmall, with
    /// recieveDeckImageSmall as the completion callback and the caller's imageRequestDelegate
    /// passed along unchanged. The status reads RUNNING only while the retrieve call runs.
    /// </summary>
    public void requestUserDeckImageSmall(ArrayList userDeckDataList, ImageRequestDelegate imageRequestDelegate)
    {
        requestUserDeckImageSmallStatus = NETWORKREQUESTSTATUS_RUNNING;
        BattleDataManager.GetInstance().retrieveUserDeckImageSmall(
            userDeckDataList,
            recieveDeckImageSmall,
            imageRequestDelegate);

        // OK means the hand-off returned, not that images arrived; RECIEVEDATA is set later by
        // recieveDeckImageSmall.
        requestUserDeckImageSmallStatus = NETWORKREQUESTSTATUS_OK;
    }

    /// <summary>
    /// Ignores both result and imageSizeType, so every outcome, including a failure code, ends with
    /// the small-deck status at RECIEVEDATA.
    /// </summary>
    public void recieveDeckImageSmall(int result, int imageSizeType)
    {
        requestUserDeckImageSmallStatus = NETWORKREQUESTSTATUS_RECIEVEDATA;
    }

    /// <summary>
    /// Same flow as requestUserDeckImageSmall but for big images, with its own status field, so
    /// small and big fetches can be tracked side by side.
    /// </summary>
    public void requestUserDeckImageBig(ArrayList userDeckDataList, ImageRequestDelegate imageRequestDelegate)
    {
        requestUserDeckImageBigStatus = NETWORKREQUESTSTATUS_RUNNING;
        BattleDataManager.GetInstance().retrieveUserDeckImageBig(
            userDeckDataList,
            recieveDeckImageBig,
            imageRequestDelegate);

        requestUserDeckImageBigStatus = NETWORKREQUESTSTATUS_OK;
    }

    /// <summary>
    /// As with the small variant, result and imageSizeType are ignored and the big-deck status
    /// always becomes RECIEVEDATA.
    /// </summary>
    public void recieveDeckImageBig(int result, int imageSizeType)
    {
        requestUserDeckImageBigStatus = NETWORKREQUESTSTATUS_RECIEVEDATA;
    }

    /// <summary>
    /// Saves a deck as a comma-separated card id string ("udc") plus the deck number ("deck"). The
    /// success delegate waits in a field for recieveUserDeckChange. The error delegate is both
    /// given to the action and captured by the transport-error closure below.
    /// </summary>
    public void requestUserDeckChange(int[] userCardIdArray, int deckNo, UserDeckChangeDelegate _userDeckChangeDelegate, UserDeckChangeErrorDelegate _userDeckChangeErrorDelegate)
    {
        requestUserDeckChangeStatus = NETWORKREQUESTSTATUS_RUNNING;
        // Only one pending deck-change callback is kept; a new deck change started before the
        // reply overwrites it.
        userDeckChangeDelegate = _userDeckChangeDelegate;

        UserDeckChangeAction userDeckChangeAction = new UserDeckChangeAction();
        // The action gets its own reference to the error delegate, separate from the copy captured
        // by the OnComplete closure.
        userDeckChangeAction.userDeckChangeErrorDelegate = _userDeckChangeErrorDelegate;

        // ?J?[?h???X?g?\??

        string userCardIdArrayStr = string.Empty;

        // Appends "id," for each card: [12, 7, 30] builds "12,7,30,".
        for (int i = 0; i < userCardIdArray.Length; i++ )
        {
            userCardIdArrayStr += userCardIdArray[i] + ",";
        }
        // Drops the trailing comma, so "12,7,30," becomes "12,7,30". At least one id is required:
        // an empty array leaves the string empty, and Substring(0, -1) throws
        // ArgumentOutOfRangeException before anything is sent.
        userCardIdArrayStr = userCardIdArrayStr.Substring(0, userCardIdArrayStr.Length - 1);

        Debug.Log("userCardIdArrayStr: " + userCardIdArrayStr);

        // POST?????[?h
        ArrayList postDataList = new ArrayList();
        postDataList.Add(new PostData("udc", userCardIdArrayStr));
        // PostData is given an int here and a string above, so PostData accepts both value kinds.
        postDataList.Add(new PostData("deck", deckNo));

        // Post data is handed to the action before request2Server, the same order every request
        // with a body uses in this file.
        userDeckChangeAction.preparePostData(postDataList);

        // ?????N?G?X?g
        userDeckChangeAction.request2Server();

        // OnComplete reacts only when t.Error is set. A task that finishes without an error leaves
        // the status and delegates untouched here, so the normal outcome comes through
        // recieveUserDeckChange.
        IteratorTasks.Task waitForNetworkConnectionTask = new IteratorTasks.Task<WWW>(userDeckChangeAction.WaitForNetworkConnection).OnComplete(
            t =>
            {
                if (t.Error != null)
                {
                    // ExceptionHandler turns the exception into a status code, which replaces the
                    // OK set when the request started.
                    requestUserDeckChangeStatus = ExceptionHandler(t.Error);
                    if (_userDeckChangeErrorDelegate != null)
                    {
                        _userDeckChangeErrorDelegate(requestUserDeckChangeStatus);  // ?C???f???Q?[?g?R?[???o?b?N
                        // Clearing the captured parameter only stops this closure from calling it
                        // a second time; the same delegate stored on userDeckChangeAction is not
                        // cleared, and the success delegate field keeps its value.
                        _userDeckChangeErrorDelegate = null;                        // ?C???f???Q?[?g?N???A
                    }
                }
            }
        );

        // Set before the coroutine starts, so callers see OK as soon as this method returns; the
        // status later moves to RECIEVEDATA, or to an ExceptionHandler code.
        requestUserDeckChangeStatus = NETWORKREQUESTSTATUS_OK;
        // The task runs only as the coroutine is stepped, so nothing in this method waits for the
        // server.
        gameObject.StartCoroutine(waitForNetworkConnectionTask);
    }

    /// <summary>
    /// Fires the stored callback at most once; a second call with no new request finds the field
    /// null and only sets the status.
    /// </summary>
    public void recieveUserDeckChange(int status, int[][] decks, int mainDeckNo)
    {
        if (userDeckChangeDelegate != null)
        {
            userDeckChangeDelegate(status, decks, mainDeckNo);   // ?C???f???Q?[?g?R?[???o?b?N
            userDeckChangeDelegate = null;                  // ?C???f???Q?[?g?N???A
        }
        requestUserDeckChangeStatus = NETWORKREQUESTSTATUS_RECIEVEDATA;
    }

    #region f
    
    /// <summary>
    /// Sends the card ids as one comma-separated "usercardid" value. Unlike the deck change, one
    /// delegate serves both outcomes: on a transport error it gets the ExceptionHandler status and
    /// an empty ArrayList.
    /// </summary>
    public void requestCardNewTagUpdate(List<int> userCardIdList, CardNewTagUpdateDelegate _cardNewTagUpdateDelegate)
    {
        requestCardNewTagUpdateStatus = NETWORKREQUESTSTATUS_RUNNING;
        // Stored in a field rather than captured, so the error closure and recieveCardNewTagUpdate
        // share it, and whichever runs first clears it.
        cardNewTagUpdateDelegate = _cardNewTagUpdateDelegate;

        string userCardIdListStr = string.Empty;

        for (int i = 0; i < userCardIdList.Count; i++)
        {
            userCardIdListStr += userCardIdList[i] + ",";
        }

        // Same rule as the deck change: an empty list makes Substring throw before the action is
        // created.
        userCardIdListStr = userCardIdListStr.Substring(0, userCardIdListStr.Length - 1);

        CardNewTagUpdateAction cardNewTagUpdateAction = new CardNewTagUpdateAction();

        ArrayList postDataList = new ArrayList();
        postDataList.Add(new PostData("usercardid", userCardIdListStr));

        cardNewTagUpdateAction.preparePostData(postDataList);

        cardNewTagUpdateAction.request2Server();

        IteratorTasks.Task waitForNetworkConnectionTask = new IteratorTasks.Task<WWW>(cardNewTagUpdateAction.WaitForNetworkConnection).OnComplete(
            t =>
            {
                if (t.Error != null)
                {
                    requestCardNewTagUpdateStatus = ExceptionHandler(t.Error);
                    if (cardNewTagUpdateDelegate != null)
                    {
                        // An empty ArrayList rather than null is passed, so the handler can
                        // iterate the list without a null check.
                        cardNewTagUpdateDelegate(requestCardNewTagUpdateStatus, new ArrayList());  // ?C???f???Q?[?g?R?[???o?b?N
                        cardNewTagUpdateDelegate = null;                        // ?C???f???Q?[?g?N???A
                    }
                }
            }
        );

        requestCardNewTagUpdateStatus = NETWORKREQUESTSTATUS_OK;
        gameObject.StartCoroutine(waitForNetworkConnectionTask);
    }

    /// <summary>
    /// Forwards result and the card list unchanged, then clears the delegate so a repeated call
    /// cannot invoke it again.
    /// </summary>
    public void recieveCardNewTagUpdate(int result, ArrayList userCardDataList)
    {
        if (cardNewTagUpdateDelegate != null)
        {
            cardNewTagUpdateDelegate(result, userCardDataList);   // ?C???f???Q?[?g?R?[???o?b?N
            cardNewTagUpdateDelegate = null;                  // ?C???f???Q?[?g?N???A
        }
        requestCardNewTagUpdateStatus = NETWORKREQUESTSTATUS_RECIEVEDATA;
    }

    #endregion

    #region ?}?????A
    /// <summary>
    /// Requests the picture-book card list with no post data. Both outcomes use one shared delegate
    /// field, which is invoked at most once.
    /// </summary>
    public void requestPictBookCardList(Action<int,int,List<PictBookCardData>,List<PictBookRewardData>> _delegate)
    {
        requestPictBookCardListStatus = NETWORKREQUESTSTATUS_RUNNING;
        pictBookCardListDelegate = _delegate;
        
        PictBookCardListAction pictBookCardListAction = new PictBookCardListAction();

        pictBookCardListAction.request2Server();    // ?????N?G?X?g

        IteratorTasks.Task waitForNetworkConnectionTask = new IteratorTasks.Task<WWW>(pictBookCardListAction.WaitForNetworkConnection).OnComplete(
            t =>
            {
                if (t.Error != null)
                {
                    requestPictBookCardListStatus = ExceptionHandler(t.Error);
                    if (pictBookCardListDelegate != null)
                    {
                        // The failure form of the callback: the error status, a count of 0 and two
                        // empty lists, so the handler never receives null lists.
                        pictBookCardListDelegate(requestPictBookCardListStatus,0, new List<PictBookCardData>(), new List<PictBookRewardData>());  // ?C???f???Q?[?g?R?[???o?b?N
                        pictBookCardListDelegate = null;                        // ?C???f???Q?[?g?N???A
                    }
                }
            }
        );

        requestPictBookCardListStatus = NETWORKREQUESTSTATUS_OK;
        gameObject.StartCoroutine(waitForNetworkConnectionTask);
    }

    /// <summary>
    /// Passes the count and both lists through as received, then sets RECIEVEDATA whether or not a
    /// delegate was waiting.
    /// </summary>
    public void receivePictBookCardList(int result, int count, List<PictBookCardData> cardList, List<PictBookRewardData> rewardList)
    {
        if (pictBookCardListDelegate != null)
        {
            pictBookCardListDelegate(result, count, cardList, rewardList);   // ?C???f???Q?[?g?R?[???o?b?N
            pictBookCardListDelegate = null;                  // ?C???f???Q?[?g?N???A
        }
        requestPictBookCardListStatus = NETWORKREQUESTSTATUS_RECIEVEDATA;
    }

    /// <summary>
    /// Same shape as the card list request, but the callback takes only the status and a reward
    /// list; no post data is sent.
    /// </summary>
    public void requestPictBookReward(Action<int,List<PictBookRewardData>> _delegate)
    {
        requestPictBookRewardStatus = NETWORKREQUESTSTATUS_RUNNING;
        pictBookRewardDelegate = _delegate;

        PictBookRewardAction pictBookRewardAction = new PictBookRewardAction();

        pictBookRewardAction.request2Server();    // ?????N?G?X?g

        IteratorTasks.Task waitForNetworkConnectionTask = new IteratorTasks.Task<WWW>(pictBookRewardAction.WaitForNetworkConnection).OnComplete(
            t =>
            {
                if (t.Error != null)
                {
                    requestPictBookRewardStatus = ExceptionHandler(t.Error);
                    if (pictBookRewardDelegate != null)
                    {
                        // On a transport error the reward list is empty, never null.
                        pictBookRewardDelegate(requestPictBookRewardStatus, new List<PictBookRewardData>());  // ?C???f???Q?[?g?R?[???o?b?N
                        pictBookRewardDelegate = null;                        // ?C???f???Q?[?g?N???A
                    }
                }
            }
        );

        requestPictBookRewardStatus = NETWORKREQUESTSTATUS_OK;
        gameObject.StartCoroutine(waitForNetworkConnectionTask);
    }

    public void receivePictBookReward(int result, List<PictBookRewardData> rewardList)
    {
        if (pictBookRewardDelegate != null)
        {
            pictBookRewardDelegate(result, rewardList);   // ?C???f???Q?[?g?R?[???o?b?N
            pictBookRewardDelegate = null;                  // ?C???f???Q?[?g?N???A
        }
        requestPictBookRewardStatus = NETWORKREQUESTSTATUS_RECIEVEDATA;
    }
    #endregion

    #region ?K?`?????X?g
    
    /// <summary>
    /// Fetches the gacha list with no post data. The one delegate field serves both the error
    /// closure and recieveGachaListData.
    /// </summary>
    public void requestGachaListData(GachaDataListDelegate _gachaDataListDelegate)
    {
        requestGachaDataListStatus = NETWORKREQUESTSTATUS_RUNNING;
        gachaDataListDelegate = _gachaDataListDelegate;

        GachaListAction gachaListAction = new GachaListAction();

        gachaListAction.request2Server();    // ?????N?G?X?g

        IteratorTasks.Task waitForNetworkConnectionTask = new IteratorTasks.Task<WWW>(gachaListAction.WaitForNetworkConnection).OnComplete(
            t =>
            {
                if (t.Error != null)
                {
                    requestGachaDataListStatus = ExceptionHandler(t.Error);
                    if (gachaDataListDelegate != null)
                    {
                        // The failure form of the callback: free is false, the gacha, card and
                        // banner lists are empty ArrayLists, and the user status, info string,
                        // event data and box data are null, so handlers must null-check those four
                        // values.
                        gachaDataListDelegate(requestGachaDataListStatus, false, new ArrayList(), null, null, new ArrayList(), null, new ArrayList(), null);  // ?C???f???Q?[?g?R?[???o?b?N
                        gachaDataListDelegate = null;                        // ?C???f???Q?[?g?N???A
                    }
                }
            }
        );

        requestGachaDataListStatus = NETWORKREQUESTSTATUS_OK;
        gameObject.StartCoroutine(waitForNetworkConnectionTask);
    }

    /// <summary>
    /// Forwards all nine values in the order received, then clears the delegate and sets
    /// RECIEVEDATA.
    /// </summary>
    public void recieveGachaListData(int result, bool free, ArrayList gachaDataList, UserStatusData userStatusData, string gachaInfo,
                                     ArrayList cardDataArrayList, GachaEventData evGachaData, ArrayList gachaBannerDataList, GachaBoxData gachaBoxData)
    {
        if (gachaDataListDelegate != null)
        {
            gachaDataListDelegate(result, free, gachaDataList, userStatusData, gachaInfo, cardDataArrayList, evGachaData, gachaBannerDataList, gachaBoxData);   // ?C???f???Q?[?g?R?[???o?b?N
            gachaDataListDelegate = null;                  // ?C???f???Q?[?g?N???A
        }
        requestGachaDataListStatus = NETWORKREQUESTSTATUS_RECIEVEDATA;
    }

    #endregion

    #region ?K?`?????s

    /// <summary>
    /// Draws from a gacha, posting the id as "gachaid" and hash as "gachakey". The token is added
    /// as "evTok" only when it is present.
    /// </summary>
    public void requestGachaExe(int gachaId, string token, int hash, GachaExeDelegate _gachaExeDelegate)
    {
        requestGachaExeStatus = NETWORKREQUESTSTATUS_RUNNING;
        gachaExeDelegate = _gachaExeDelegate;

        GachaExeAction gachaExeAction = new GachaExeAction();
        
        // POST?????[?h
        ArrayList postDataList = new ArrayList();
        postDataList.Add(new PostData("gachaid", gachaId));
        postDataList.Add(new PostData("gachakey", hash));

        // Both null and "" skip "evTok", so the server gets two fields in that case and three
        // otherwise.
        if( ! string.IsNullOrEmpty(token) )
        {
            postDataList.Add( new PostData("evTok", token) );
        }

        gachaExeAction.preparePostData(postDataList);    // POST?????[?h?Z?b?g
        gachaExeAction.request2Server();                // ?????N?G?X?g

        IteratorTasks.Task waitForNetworkConnectionTask = new IteratorTasks.Task<WWW>(gachaExeAction.WaitForNetworkConnection).OnComplete(
            t =>
            {
                if (t.Error != null)
                {
                    requestGachaExeStatus = ExceptionHandler(t.Error);
                    if (gachaExeDelegate != null)
                    {
                        // On failure the result list is empty, and the user status and box data
                        // are null.
                        gachaExeDelegate(requestGachaExeStatus, new ArrayList(), null, null);  // ?C???f???Q?[?g?R?[???o?b?N
                        gachaExeDelegate = null;                        // ?C???f???Q?[?g?N???A

                        // Runs after the callback and only inside the branch where the delegate
                        // was still set. It calls Umeng.GA.Buy with a quantity of 1, using the
                        // name and price that UmengAnalytics looks up for the same gachaId.
                        Umeng.GA.Buy(UmengAnalytics.GetInstance().GetGachaName(gachaId), 1, UmengAnalytics.GetInstance().GetGachaPrice(gachaId));
                    }
                }
            });

		// OK is set before the coroutine starts, as in the other requests.
		requestGachaExeStatus = NETWORKREQUESTSTATUS_OK;
		gameObject.StartCoroutine(waitForNetworkConnectionTask);
	}

    /// <summary>
    /// The first parameter, named resultu, is passed to the delegate in the result position.
    /// </summary>
    public void recieveGachaExe(int resultu, ArrayList gachaExeList, UserStatusData userStatusData, GachaBoxData gachaBoxData)
    {
        if (gachaExeDelegate != null)
        {
            gachaExeDelegate(resultu, gachaExeList, userStatusData, gachaBoxData);   // ?C???f???Q?[?g?R?[???o?b?N
            gachaExeDelegate = null;                  // ?C???f???Q?[?g?N???A
        }
        requestGachaExeStatus = NETWORKREQUESTSTATUS_RECIEVEDATA;
    }

    #endregion

    #region ?v???[???g

    /// <summary>
    /// Requests one page of presents, posting userId as "i" and pageId as "pg"; the error path
    /// reports total 0, pageMax 0 and an empty list.
    /// </summary>
    public void requestPresentList(int userId, int pageId, PresentDataListDelegate _presentDataListDelegate)
    {
        requestPresentDataListStatus = NETWORKREQUESTSTATUS_RUNNING;
        presentDataListDelegate = _presentDataListDelegate;

        PresentListAction presentListAction = new PresentListAction();

        // POST?????[?h
        ArrayList postDataList = new ArrayList();
        postDataList.Add(new PostData("i", userId));
        postDataList.Add(new PostData("pg", pageId));

        presentListAction.preparePostData(postDataList);    // POST?????[?h?Z?b?g
        presentListAction.request2Server();                // ?????N?G?X?g

        IteratorTasks.Task waitForNetworkConnectionTask = new IteratorTasks.Task<WWW>(presentListAction.WaitForNetworkConnection).OnComplete(
            t =>
            {
                if (t.Error != null)
                {
                    requestPresentDataListStatus = ExceptionHandler(t.Error);
                    if (presentDataListDelegate != null)
                    {
                        presentDataListDelegate(requestPresentDataListStatus, 0, 0, new ArrayList());  // ?C???f???Q?[?g?R?[???o?b?N
                        presentDataListDelegate = null;                        // ?C???f???Q?[?g?N???A
                    }
                }
            }
        );

        requestPresentDataListStatus = NETWORKREQUESTSTATUS_OK;
        gameObject.StartCoroutine(waitForNetworkConnectionTask);
    }

    /// <summary>
    /// total and pageMax come from the caller of this method and are forwarded unchanged along with
    /// the list.
    /// </summary>
    public void recievePresentDataList(int result, int total, int pageMax, ArrayList presentDataList)
    {
        if (presentDataListDelegate != null)
        {
            presentDataListDelegate(result, total, pageMax, presentDataList);   // ?C???f???Q?[?g?R?[???o?b?N
            presentDataListDelegate = null;                  // ?C???f???Q?[?g?N???A
        }
        requestPresentDataListStatus = NETWORKREQUESTSTATUS_RECIEVEDATA;
    }

    /// <summary>
    /// Accepts presents, posting "i", a comma-joined "presentid" and a "mode" read from the static
    /// PresentMenu.present_receive_mode at call time.
    /// </summary>
    public void requestPresentAccept(int userId, int[] presentIdArray, PresentAcceptDelegate _presentAcceptDelegate)
    {
        requestPresentAcceptDataListStatus = NETWORKREQUESTSTATUS_RUNNING;
        presentAcceptDelegate = _presentAcceptDelegate;

        PresentAcceptAction presentAcceptAction = new PresentAcceptAction();

        // POST?????[?h
        ArrayList postDataList = new ArrayList();
        postDataList.Add(new PostData("i", userId));

        // intArray-->string
        string[] str = new string[presentIdArray.Length];

        // Converts each id to text so string.Join can combine them: [5, 9] becomes ["5", "9"].
        for (int i = 0; i < presentIdArray.Length; i++)
        {
            str[i] = Convert.ToString(presentIdArray[i]);
        }

        // Unlike the trim-the-trailing-comma loops elsewhere, string.Join needs no trimming: [5,
        // 9] gives "5,9", and an empty array gives "" instead of throwing.
        string presentIdArrayStr = string.Join(",", str);

        postDataList.Add(new PostData("presentid", presentIdArrayStr));
        postDataList.Add(new PostData("mode", PresentMenu.present_receive_mode));

        presentAcceptAction.preparePostData(postDataList);    // POST?????[?h?Z?b?g
        presentAcceptAction.request2Server();                // ?????N?G?X?g

        IteratorTasks.Task waitForNetworkConnectionTask = new IteratorTasks.Task<WWW>(presentAcceptAction.WaitForNetworkConnection).OnComplete(
            t =>
            {
                if (t.Error != null)
                {
                    requestPresentAcceptDataListStatus = ExceptionHandler(t.Error);
                    if (presentAcceptDelegate != null)
                    {
                        // The accepted list is an empty ArrayList on a transport error.
                        presentAcceptDelegate(requestPresentAcceptDataListStatus, new ArrayList());  // ?C???f???Q?[?g?R?[???o?b?N
                        presentAcceptDelegate = null;                        // ?C???f???Q?[?g?N???A
                    }
                }
            }
        );

        requestPresentAcceptDataListStatus = NETWORKREQUESTSTATUS_OK;
        gameObject.StartCoroutine(waitForNetworkConnectionTask);
    }

    public void recievePresentAccept(int result, ArrayList presentAcceptList)
    {
        if (presentAcceptDelegate != null)
        {
            presentAcceptDelegate(result, presentAcceptList);   // ?C???f???Q?[?g?R?[???o?b?N
            presentAcceptDelegate = null;                  // ?C???f???Q?[?g?N???A
        }
        requestPresentAcceptDataListStatus = NETWORKREQUESTSTATUS_RECIEVEDATA;
    }

    #endregion
    #region ?J?[?h?????X?g
    /// <summary>
    /// Requests the user's card list, posting hash as "unikey". This is the only request in the
    /// file that gives its task a CancellationTokenSource.
    /// </summary>
    public void requestUserCardList(int userId, int hash, UserCardListDelegate _userCardListDelegate)
    {
        requestUserCardDataListStatus = NETWORKREQUESTSTATUS_RUNNING;
        userCardListDelegate = _userCardListDelegate;

        UserCardListAction userCardListAction = new UserCardListAction();

        // POST?????[?h(??s??/???[???????????A)
        ArrayList postDataList = new ArrayList();
        postDataList.Add(new PostData("unikey", hash));

        userCardListAction.preparePostData(postDataList);    // POST?????[?h?Z?b?g
        userCardListAction.request2Server();                // ?????N?G?X?g

        IteratorTasks.Task waitForNetworkConnectionTask = new IteratorTasks.Task<WWW>(userCardListAction.WaitForNetworkConnection).OnComplete(
            t =>
            {
                if (t.Error != null)
                {
                    requestUserCardDataListStatus = ExceptionHandler(t.Error);
                    if (userCardListDelegate != null)
                    {
                        userCardListDelegate(requestUserCardDataListStatus, new ArrayList());  // ?C???f???Q?[?g?R?[???o?b?N
                        userCardListDelegate = null;                        // ?C???f???Q?[?g?N???A
                    }
                }
            }
        );

        requestUserCardDataListStatus = NETWORKREQUESTSTATUS_OK;
        // ????s?????????^?C?}?[
        waitForNetworkConnectionTask.Cancellation = new CancellationTokenSource();
        // Gives BattleDataManager the same task instance that is started below, so both share its
        // state and its token.
        BattleDataManager.GetInstance().startCoutTime(waitForNetworkConnectionTask);
        
        gameObject.StartCoroutine(waitForNetworkConnectionTask);
    }

    /// <summary>
    /// Forwards the card list, clears the delegate and sets RECIEVEDATA.
    /// </summary>
    public void recieveUserCardList(int result, ArrayList userCardList)
    {
        if (userCardListDelegate != null)
        {
            userCardListDelegate(result, userCardList);   // ?C???f???Q?[?g?R?[???o?b?N
            userCardListDelegate = null;                  // ?C???f???Q?[?g?N???A
        }
        requestUserCardDataListStatus = NETWORKREQUESTSTATUS_RECIEVEDATA;
    }
    #endregion

    #region ?J?[?h?C???[?W????

    /// <summary>
    /// imageSizeType 0 to 3 selects one of four status fields, each set to RUNNING before and OK
    /// after requestImageData. Any other value updates no status field but still goes through
    /// requestImageData.
    /// </summary>
    public void requestUserCardImage(ArrayList userCardDataList, int imageSizeType, ImageRequestDelegate imageRequestDelegate)
    {
		switch(imageSizeType)	// 0:?X???[????;1:???X???Q?;2:???X???O???
		{
			case 0:
	        	requestUserCardSmallImageStatus = NETWORKREQUESTSTATUS_RUNNING;
				break;
			
			case 1:
	        	requestUserCardMiddleImageStatus = NETWORKREQUESTSTATUS_RUNNING;
				break;
			
			case 2:
	        	requestUserCardBigImageStatus = NETWORKREQUESTSTATUS_RUNNING;
				break;
				
			case 3:
	        	requestUserCardMiddleImage2Status = NETWORKREQUESTSTATUS_RUNNING;
				break;
		}
	
	
        // Both counters are reset on every call, so two overlapping image batches share and
        // overwrite one set of counts.
        totalUserCardCount = userCardDataList.Count;
        cardCount = 0;
        
        // Passes createCardImageRequest, setUserCardImage and recieveUserCardImage as callbacks,
        // along with the caller's imageRequestDelegate, for requestImageData to use.
        requestImageData(
            userCardDataList,
            imageSizeType,
            createCardImageRequest,
            setUserCardImage,
            recieveUserCardImage,
            imageRequestDelegate,
            // ?????[?h???J?[?h???X?g???A?C?e???I??????B
            0
            );

		// Marks only that requestImageData has returned; recieveUserCardImage later sets the final
		// status for the same size type.
		switch(imageSizeType)	// 0:?X???[????;1:???X???Q?;2:???X???O???
		{
			case 0:
	        	requestUserCardSmallImageStatus = NETWORKREQUESTSTATUS_OK;
				break;
			
			case 1:
	        	requestUserCardMiddleImageStatus = NETWORKREQUESTSTATUS_OK;
				break;
			
			case 2:
	        	requestUserCardBigImageStatus = NETWORKREQUESTSTATUS_OK;
				break;
				
			case 3:
	        	requestUserCardMiddleImage2Status = NETWORKREQUESTSTATUS_OK;
				break;
		}
    }

    /// <summary>
    /// For each size type 0 to 3, NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR is kept as is and every
    /// other result, including other error codes, becomes RECIEVEDATA. A size type outside 0 to 3
    /// changes nothing.
    /// </summary>
    public void recieveUserCardImage( int result, int imageSizeType )
    {
		switch(imageSizeType)	// 0:?X???[????;1:???X???Q?;2:???X???O???
		{
			case 0:
		        if( result == NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR )
		        {
		            requestUserCardSmallImageStatus = NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR;
		        }
		        else
		        {
		            requestUserCardSmallImageStatus = NETWORKREQUESTSTATUS_RECIEVEDATA;
		        }
				break;
			
			case 1:
		        if( result == NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR )
		        {
		            requestUserCardMiddleImageStatus = NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR;
		        }
		        else
		        {
		            requestUserCardMiddleImageStatus = NETWORKREQUESTSTATUS_RECIEVEDATA;
		        }
				break;
			
			case 2:
		        if( result == NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR )
		        {
		            requestUserCardBigImageStatus = NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR;
		        }
		        else
		        {
		            requestUserCardBigImageStatus = NETWORKREQUESTSTATUS_RECIEVEDATA;
		        }
				break;
			
			case 3:
		        if( result == NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR )
		        {
		            requestUserCardMiddleImage2Status = NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR;
		        }
		        else
		        {
		            requestUserCardMiddleImage2Status = NETWORKREQUESTSTATUS_RECIEVEDATA;
		        }
				break;
		}
    }
    #endregion

    #region ?J?[?h???p

    /// <summary>
    /// Sells cards, posting their ids as one comma-separated "usercardid" value. The success
    /// delegate waits in a field; the error delegate is given to the action and also captured by
    /// the closure.
    /// </summary>
    public void requestCardSell(ArrayList cardIdList, CardSellDelegate _cardSellDelegate, CardSellErrorDelegate _cardSellErrorDelegate)
    {
        requestCardSellStatus = NETWORKREQUESTSTATUS_RUNNING;
        cardSellDelegate = _cardSellDelegate;

        // ?J?[?h???X?g???W???N???X?g???U?v??
        string userCardIdListStr = string.Empty;

        for (int i = 0; i < cardIdList.Count; i++)
        {
            // Elements must be boxed ints: a long, string or other type in the ArrayList throws
            // InvalidCastException here.
            int cardId = (int)cardIdList[i];
            userCardIdListStr += cardId + ",";
        }

        // An empty cardIdList leaves an empty string, and this Substring throws
        // ArgumentOutOfRangeException.
        userCardIdListStr = userCardIdListStr.Substring(0, userCardIdListStr.Length - 1);

        // POST?????[?h
        ArrayList postDataList = new ArrayList();
        postDataList.Add(new PostData("usercardid", userCardIdListStr));

        CardSellAction cardSellAction = new CardSellAction();

        cardSellAction.cardSellErrorDelegate = _cardSellErrorDelegate;

        cardSellAction.preparePostData(postDataList);    // POST?????[?h?Z?b?g
        cardSellAction.request2Server();                // ?????N?G?X?g

        IteratorTasks.Task waitForNetworkConnectionTask = new IteratorTasks.Task<WWW>(cardSellAction.WaitForNetworkConnection).OnComplete(
            t =>
            {
                if (t.Error != null)
                {
                    requestCardSellStatus = ExceptionHandler(t.Error);
                    if (_cardSellErrorDelegate != null)
                    {
                        _cardSellErrorDelegate(requestCardSellStatus); // ?C???f???Q?[?g?R?[???o?b?N
                        // Clears only the closure's captured copy; the cardSellAction still holds
                        // the delegate.
                        _cardSellErrorDelegate = null;                 // ?C???f???Q?[?g?N???A
                    }
                }
            }
        );

        requestCardSellStatus = NETWORKREQUESTSTATUS_OK;
        gameObject.StartCoroutine(waitForNetworkConnectionTask);
    }

    /// <summary>
    /// Has no status parameter: the delegate gets the sales value, the total money and the card
    /// list, and the status always ends at RECIEVEDATA.
    /// </summary>
    public void recieveCardSell(int sales, int totalMoney, ArrayList userCardDataList)
    {
        if (cardSellDelegate != null)
        {
            cardSellDelegate(sales, totalMoney, userCardDataList);   // ?C???f???Q?[?g?R?[???o?b?N
            cardSellDelegate = null;                  // ?C???f???Q?[?g?N???A
        }
        requestCardSellStatus = NETWORKREQUESTSTATUS_RECIEVEDATA;

    }

	/// <summary>
	/// ?J?[?h??????
	/// </summary>
	public void requestCardCompo(int baseUserCardId, ArrayList cardIdList, CardCompoDelegate _cardCompoDelegate, CardCompoErrorDelegate _cardCompoErrorDelegate)
	{
		// Composes cards: the material ids go in "usercardid" and the base card in
		// "baseusercardid". The same int-cast and non-empty rules as card selling apply to
		// cardIdList.
		requestCardCompoStatus = NETWORKREQUESTSTATUS_RUNNING;
		cardCompoDelegate = _cardCompoDelegate;

		// ?J?[?h???X?g???W???N???X?g???U?v??
		string userCardIdListStr = string.Empty;

		for (int i = 0; i < cardIdList.Count; i++)
		{
			int cardId = (int)cardIdList[i];
			userCardIdListStr += cardId + ",";
		}

		// Material ids [3, 4] give "3,4". An empty list throws here, so at least one material card
		// is needed.
		userCardIdListStr = userCardIdListStr.Substring(0, userCardIdListStr.Length - 1);
			
		// POST?????[?h
		ArrayList postDataList = new ArrayList();
		postDataList.Add(new PostData("usercardid", userCardIdListStr));
		postDataList.Add(new PostData("baseusercardid", baseUserCardId));
		
		CardCompoAction cardCompoAction = new CardCompoAction();

		cardCompoAction.cardCompoErrorDelegate = _cardCompoErrorDelegate;

		cardCompoAction.preparePostData(postDataList);    // POST?????[?h?Z?b?g
		cardCompoAction.request2Server();                // ?????N?G?X?g

		IteratorTasks.Task waitForNetworkConnectionTask = new IteratorTasks.Task<WWW>(cardCompoAction.WaitForNetworkConnection).OnComplete(
			t =>
			{
				if (t.Error != null)
				{
					requestCardCompoStatus = ExceptionHandler(t.Error);
					if (_cardCompoErrorDelegate != null)
					{
						// The compose error delegate gets only the ExceptionHandler status; the
						// success delegate field keeps its value.
						_cardCompoErrorDelegate(requestCardCompoStatus);	// ?C???f???Q?[?g?R?[???o?b?N
						_cardCompoErrorDelegate = null;						// ?C???f???Q?[?g?N???A
					}
				}
			}
		);

		requestCardCompoStatus = NETWORKREQUESTSTATUS_OK;
		gameObject.StartCoroutine(waitForNetworkConnectionTask);
	}

    /// <summary>
    /// Forwards the money, composed card, card list, level-up info and awake-skill change (flag
    /// plus old and new level) unchanged, then clears the delegate.
    /// </summary>
    public void recieveCardCompo(int totalMoney, ComposedCardData composedCardData, ArrayList userCardDataList,
		ArrayList levelUpInfoDataArray, bool isAwakeSkillUp, int oldAwakeSkillLevel, int newAwakeSkillLevel)
    {
		if (cardCompoDelegate != null)
		{
			cardCompoDelegate(totalMoney, composedCardData, userCardDataList, levelUpInfoDataArray, isAwakeSkillUp, oldAwakeSkillLevel, newAwakeSkillLevel);   // ?C???f???Q?[?g?R?[???o?b?N
			cardCompoDelegate = null;                  // ?C???f???Q?[?g?N???A
		}
		requestCardCompoStatus = NETWORKREQUESTSTATUS_RECIEVEDATA;
    }
    #endregion

    #region ?J?[?h?i?Ή?
    /// <summary>
    /// Evolves a card with the same post fields and delegate handling as composing ("usercardid"
    /// for materials, "baseusercardid" for the base); only the action type and the callback
    /// arguments differ.
    /// </summary>
    public void requestCardEvolve(int baseUserCardId, ArrayList cardIdList, CardEvolveDelegate _cardEvolveDelegate, CardEvolveErrorDelegate _cardEvolveErrorDelegate)
    {
        requestCardEvolveStatus = NETWORKREQUESTSTATUS_RUNNING;
        cardEvolveDelegate = _cardEvolveDelegate;

        // ?J?[?h???X?g???W???N???X?g???U?v??
        string userCardIdListStr = string.Empty;

        for (int i = 0; i < cardIdList.Count; i++)
        {
            int cardId = (int)cardIdList[i];
            userCardIdListStr += cardId + ",";
        }

        // Requires at least one material id; an empty list makes Substring throw before any action
        // is created.
        userCardIdListStr = userCardIdListStr.Substring(0, userCardIdListStr.Length - 1);

        // POST?????[?h
        ArrayList postDataList = new ArrayList();
        postDataList.Add(new PostData("usercardid", userCardIdListStr));
        postDataList.Add(new PostData("baseusercardid", baseUserCardId));

        CardEvolveAction cardEvolveAction = new CardEvolveAction();

        cardEvolveAction.cardEvolveErrorDelegate = _cardEvolveErrorDelegate;

        cardEvolveAction.preparePostData(postDataList);    // POST?????[?h?Z?b?g
        cardEvolveAction.request2Server();                // ?????N?G?X?g

        IteratorTasks.Task waitForNetworkConnectionTask = new IteratorTasks.Task<WWW>(cardEvolveAction.WaitForNetworkConnection).OnComplete(
            t =>
            {
                if (t.Error != null)
                {
                    requestCardEvolveStatus = ExceptionHandler(t.Error);
                    if (_cardEvolveErrorDelegate != null)
                    {
                        _cardEvolveErrorDelegate(requestCardEvolveStatus);  // ?C???f???Q?[?g?R?[???o?b?N
                        _cardEvolveErrorDelegate = null;                    // ?C???f???Q?[?g?N???A
                    }
                }
            }
        );

        requestCardEvolveStatus = NETWORKREQUESTSTATUS_OK;
        gameObject.StartCoroutine(waitForNetworkConnectionTask);


    }

    /// <summary>
    /// Forwards the money, evolved card and card list, then sets RECIEVEDATA whether or not a
    /// delegate was set.
    /// </summary>
    public void recieveCardEvolve(int totalMoney, ComposedCardData composedCardData, ArrayList userCardDataList)
    {
        if (cardEvolveDelegate != null)
        {
            cardEvolveDelegate(totalMoney, composedCardData, userCardDataList);   // ?C???f???Q?[?g?R?[???o?b?N
            cardEvolveDelegate = null;                  // ?C???f???Q?[?g?N???A
        }
        requestCardEvolveStatus = NETWORKREQUESTSTATUS_RECIEVEDATA;
    }

    #endregion

    #region ???[?U?[?t?H??[

    /// <summary>
    /// Follows users, posting the ids as one comma-separated "friendId" value. Elements are joined
    /// by string concatenation without a cast, so any element type is turned into text.
    /// </summary>
    public void requestAddFollowUser(ArrayList friendIdList, AddFollowUserDelegate _addFollowUserDelegate, AddFollowUserErrorDelegate _addFollowUserErrorDelegate)
    {
        requestAddFollowUserStatus = NETWORKREQUESTSTATUS_RUNNING;
        addFollowUserDelegate = _addFollowUserDelegate;

        // ?t?H??[???[?U?[ID???X?g???W???N???X?g???U?v??
        string friendIdListStr = string.Empty;

        for (int i = 0; i < friendIdList.Count; i++)
        {
            // Ids [101, 205] produce "101,205," before trimming.
            friendIdListStr += friendIdList[i] + ",";
        }

        // An empty friendIdList makes Substring(0, -1) throw ArgumentOutOfRangeException.
        friendIdListStr = friendIdListStr.Substring(0, friendIdListStr.Length - 1);

        FollowUserAction followUserAction = new FollowUserAction();

        // POST?????[?h
        ArrayList postDataList = new ArrayList();
        postDataList.Add(new PostData("friendId", friendIdListStr));

        followUserAction.addFollowUserErrorDelegate = _addFollowUserErrorDelegate;

        followUserAction.preparePostData(postDataList);    // POST?????[?h?Z?b?g
        followUserAction.request2Server();                // ?????N?G?X?g

        IteratorTasks.Task waitForNetworkConnectionTask = new IteratorTasks.Task<WWW>(followUserAction.WaitForNetworkConnection).OnComplete(
            t =>
            {
                if (t.Error != null)
                {
                    requestAddFollowUserStatus = ExceptionHandler(t.Error);
                    if (_addFollowUserErrorDelegate != null)
                    {
                        _addFollowUserErrorDelegate(requestAddFollowUserStatus); // ?C???f???Q?[?g?R?[???o?b?N
                        _addFollowUserErrorDelegate = null;                      // ?C???f???Q?[?g?N???A
                    }
                }
            }
        );

        requestAddFollowUserStatus = NETWORKREQUESTSTATUS_OK;
        gameObject.StartCoroutine(waitForNetworkConnectionTask);

    }

    /// <summary>
    /// Forwards the user status, friend totals and per-friend follow status list unchanged, then
    /// clears the delegate.
    /// </summary>
    public void recieveFollowUser(int status, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData, ArrayList friendFollowStatusDataList)
    {
        if (addFollowUserDelegate != null)
        {
            addFollowUserDelegate(status, userStatusData, friendTotalNumData, friendFollowStatusDataList);   // ?C???f???Q?[?g?R?[???o?b?N
            addFollowUserDelegate = null;                  // ?C???f???Q?[?g?N???A
        }
        requestAddFollowUserStatus = NETWORKREQUESTSTATUS_RECIEVEDATA;
    }

    /// <summary>
    /// Unfollows users, with the same "friendId" string building, empty-list rule and dual
    /// error-delegate handling as requestAddFollowUser.
    /// </summary>
    public void requestDeleteFollowUser(ArrayList friendIdList, DeleteFollowUserDelegate _deleteFollowUserDelegate, DeleteFollowUserErrorDelegate _deleteFollowUserErrorDelegate)
    {
        requestDeleteFollowUserStatus = NETWORKREQUESTSTATUS_RUNNING;
        deleteFollowUserDelegate = _deleteFollowUserDelegate;

        // ?t?H??[???[?U?[ID???X?g???W???N???X?g???U?v??
        string friendIdListStr = string.Empty;

        for (int i = 0; i < friendIdList.Count; i++)
        {
            friendIdListStr += friendIdList[i] + ",";
        }

        friendIdListStr = friendIdListStr.Substring(0, friendIdListStr.Length - 1);

        DeleteFollowUserAction deleteFollowUserAction = new DeleteFollowUserAction();

        // POST?????[?h
        ArrayList postDataList = new ArrayList();
        postDataList.Add(new PostData("friendId", friendIdListStr));

        deleteFollowUserAction.deleteFollowUserErrorDelegate = _deleteFollowUserErrorDelegate;

        deleteFollowUserAction.preparePostData(postDataList);    // POST?????[?h?Z?b?g
        deleteFollowUserAction.request2Server();                // ?????N?G?X?g

        IteratorTasks.Task waitForNetworkConnectionTask = new IteratorTasks.Task<WWW>(deleteFollowUserAction.WaitForNetworkConnection).OnComplete(
            t =>
            {
                if (t.Error != null)
                {
                    requestDeleteFollowUserStatus = ExceptionHandler(t.Error);
                    if (_deleteFollowUserErrorDelegate != null)
                    {
                        _deleteFollowUserErrorDelegate(requestDeleteFollowUserStatus); // ?C???f???Q?[?g?R?[???o?b?N
                        _deleteFollowUserErrorDelegate = null;                      // ?C???f???Q?[?g?N???A
                    }
                }
            }
        );

        requestDeleteFollowUserStatus = NETWORKREQUESTSTATUS_OK;
        gameObject.StartCoroutine(waitForNetworkConnectionTask);
    } // requestDeleteFollowUser

    /// <summary>
    /// Same as recieveFollowUser, minus the follow status list.
    /// </summary>
    public void recieveDeleteFollowUser(int status, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData)
    {
        if (deleteFollowUserDelegate != null)
        {
            deleteFollowUserDelegate(status, userStatusData, friendTotalNumData);   // ?C???f???Q?[?g?R?[???o?b?N
            deleteFollowUserDelegate = null;                  // ?C???f???Q?[?g?N???A
        }
        requestDeleteFollowUserStatus = NETWORKREQUESTSTATUS_RECIEVEDATA;
    }

    /// <summary>
    /// Lists followed users: pageNo is set on the action instead of being sent as post data, and
    /// the error delegate goes to the action and to the closure. listFollowingDelegate is only
    /// stored here and is not invoked by this method.
    /// </summary>
    public void requestListFollowing(int pageNo, ListFriendDelegate _listFollowingDelegate, ListFriendErrorDelegate _listFollowingErrorDelegate)
    {
        requestListFollowingStatus = NETWORKREQUESTSTATUS_RUNNING;
        listFollowingDelegate = _listFollowingDelegate;

        ListFollowingAction listFollowingAction = new ListFollowingAction();
        // Set before request2Server so the action already holds the page number when the request
        // is made.
        listFollowingAction.pageNo = pageNo;
        listFollowingAction.listFriendErrorDelegate = _listFollowingErrorDelegate;

        listFollowingAction.request2Server();

        IteratorTasks.Task waitForNetworkConnectionTask = new IteratorTasks.Task<WWW>(listFollowingAction.WaitForNetworkConnection).OnComplete(
            t =>
            {
                if (t.Error != null)
                {
                    requestListFollowingStatus = ExceptionHandler(t.Error);
                    if (_listFollowingErrorDelegate != null)
                    {
                        _listFollowingErrorDelegate(requestListFollowingStatus); // ?C???f???Q?[?g?R?[???o?b?N
                        _listFollowingErrorDelegate = null;                      // ?C???f???Q?[?g?N???A
                    }
                }
            }
        );

        requestListFollowingStatus = NETWORKREQUESTSTATUS_OK;
        gameObject.StartCoroutine(waitForNetworkConnectionTask);
    } // requestListFollowing

    #endregion
} // class NetworkRequestManager
