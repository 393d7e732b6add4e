/*
 * Loads and releases card textures and handles the server replies for card mix, evolution and sale
 * in this part of CardManager. The three middle-image loaders (deck, mix base, evolution base)
 * each pick the cards that need a middle texture. Each stores itself in m_retryLoadMiddleImage and
 * sends one image request whose reply goes to imageDelegate_M2. On success,
 * setMiddleImageToCardDataList copies the downloaded textures from userCardList into
 * m_cardInfoList, and then m_loadImageDelegate runs. Mix, evolution and sale each run a chain:
 * server request, a delegate that replaces userCardList through
 * NetWorkRequestDelegateToUserCardListSet, a user status refresh, then UserCardData_Set and
 * InitCardIconPage to rebuild the list. In every error dialog shown here, a result of 0 moves to
 * the FATAL scene and any other result repeats the step that failed.
 */
using UnityEngine;
using System.Collections;

public partial class CardManager : EL_Singleton<CardManager>
{
//==================================================================
    private void imageDelegate_M2(int status)
//==================================================================
    {
        // Shared completion handler for every middle-image request sent from this file. A negative
        // status opens the network error dialog; any other status spreads the downloaded textures
        // into m_cardInfoList before the caller's m_loadImageDelegate runs.
        Debug.Log("imageDelegate_M2:" + status);

        if (status < 0)
        {
            // The retry path calls whichever loader last stored itself in m_retryLoadMiddleImage,
            // so a deck, mix or evolution load repeats its own card selection instead of resending
            // a fixed list.
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(2, status, delegate (int _result) {
                if (_result == 0) {
                    EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                } else if (m_retryLoadMiddleImage != null) {
                    m_retryLoadMiddleImage();
                } else {
                    Debug.LogError("Delegate is not set!");
                }
            });
        }
        else
        {
            setMiddleImageToCardDataList();
            if (m_loadImageDelegate != null)
            {
                m_loadImageDelegate();
            }
        }

        // This log runs right after the dialog is opened, before the user has chosen retry or
        // quit, so it does not mark the end of error handling.
        Debug.Log("IMAGEDELEGATE HANDLING: " + status);
    }

//==================================================================
    private void loadMiddleImageDeck()
//==================================================================
    {
        // The load type is set before any request because setMiddleImageToCardDataList reads it
        // after the reply; LOAD_DECK matches neither of its branches, so the mix and evolution
        // base records stay untouched.
        m_middleLoadType = MiddleImageLoadType.LOAD_DECK;

        int idx;
        // keepCardIdList holds card IDs whose middle textures must survive, loadCardIdList holds
        // IDs from m_cardInfoList that still lack one, and loadDataList holds the UserCardData
        // entries that will actually be sent.
        ArrayList keepCardIdList = new ArrayList();
        ArrayList loadCardIdList = new ArrayList();
        ArrayList loadDataList = new ArrayList();

        //m_cardInfoListから保持するカードと取得するカードを振り分ける
        if (m_cardInfoList != null)
        {
            for (idx = 0; idx < m_cardInfoList.Length; idx++)
            {
                // Each card is tested against every deck number below MAX_DECK_LIMIT, so one card
                // can land in the keep list for one deck and the load list for another.
                for (int deckNo = 0; deckNo < MAX_DECK_LIMIT; deckNo++)
                {
                    // RefreshDeckOrder stores positions starting at 1, so an order of 0 means the
                    // card is not placed in deck deckNo.
                    if (m_cardInfoList[idx].getDeckOrder(deckNo) == 0)
                    {
                        // A card outside this deck keeps its texture only if it already has one;
                        // cards with no texture need nothing here.
                        if (m_cardInfoList[idx].middleTex != null)
                        {
                            keepCardIdList.Add(m_cardInfoList[idx].cardID);
                        }
                    }
                    else if (m_cardInfoList[idx].middleTex == null)
                    {
                        // Linear search for duplicates: a card ID is queued once, and the continue
                        // below moves only to the next deckNo of the same card.
                        bool isRegistered = false;
                        for (int cnt = 0; cnt < loadCardIdList.Count; cnt++)
                        {
                            if (m_cardInfoList[idx].cardID == (int)loadCardIdList[cnt])
                            {
                                isRegistered = true;
                                break;
                            }
                        }

                        if (isRegistered == true)
                        {
                            continue;
                        }

                        loadCardIdList.Add(m_cardInfoList[idx].cardID);
                    }
                    else
                    {
                        // An in-deck card that already has a texture is kept only when one of the
                        // DECK_CARD_LIMIT slots of deck m_curDeckNo in m_deckSet holds a cardID
                        // equal to this card's id field.
                        for (int slot = 0; slot < DECK_CARD_LIMIT; slot++)
                        {
                            if (m_deckSet[m_curDeckNo, slot].cardID == m_cardInfoList[idx].id)
                            {
                                keepCardIdList.Add(m_cardInfoList[idx].cardID);
                                break;
                            }
                        }
                    }
                }
            }
        }

        //userCardListの不要なテクスチャを外し、取得するデータを集める
        foreach (UserCardData data in userCardList)
        {
            // userCardList entries carry a single deckOrder rather than one per deck; entries with
            // 0 lose their middle2Texture unless their cardId is in keepCardIdList.
            if (data.deckOrder == 0)
            {
                if (data.middle2Texture != null)
                {
                    bool isKeep = false;
                    for (int cnt = 0; cnt < keepCardIdList.Count; cnt++)
                    {
                        if (data.cardId == (int)keepCardIdList[cnt])
                        {
                            isKeep = true;
                            break;
                        }
                    }

                    if (isKeep == true)
                    {
                        continue;
                    }

                    // The entry drops its reference to the texture before
                    // Resources.UnloadUnusedAssets is called further down.
                    data.middle2Texture = null;
                }
            }
            else if (data.middle2Texture == null)
            {
                // In-deck entries without a texture are queued once per cardId, because
                // setMiddleImageToCardDataList later hands one texture to every CardInfo with that
                // cardId.
                bool isRegistered = false;
                for (int cnt = 0; cnt < loadDataList.Count; cnt++)
                {
                    if (data.cardId == ((UserCardData)loadDataList[cnt]).cardId)
                    {
                        isRegistered = true;
                        break;
                    }
                }

                if (isRegistered == true)
                {
                    continue;
                }

                loadDataList.Add(data);
            }
        }

        //m_cardInfoList側で必要なカードを追加する
        for (idx = 0; idx < loadCardIdList.Count; idx++)
        {
            // Adds IDs found missing on the m_cardInfoList side that the userCardList pass did not
            // queue, using the first userCardList entry with that cardId; an ID with no such entry
            // is not queued at all.
            bool isRegistered = false;
            for (int cnt = 0; cnt < loadDataList.Count; cnt++)
            {
                if ((int)loadCardIdList[idx] == ((UserCardData)loadDataList[cnt]).cardId)
                {
                    isRegistered = true;
                    break;
                }
            }

            if (isRegistered == true)
            {
                continue;
            }

            foreach (UserCardData data in userCardList)
            {
                if (data.cardId == (int)loadCardIdList[idx])
                {
                    loadDataList.Add(data);
                    break;
                }
            }
        }

        // Called after the texture references above were cleared and before the new request is
        // sent.
        Resources.UnloadUnusedAssets();

        // With something to load, the retry hook is set first so a failed reply reruns this whole
        // selection; with nothing to load, the textures already held are copied across and the
        // callback fires synchronously.
        if (loadDataList.Count > 0)
        {
            m_retryLoadMiddleImage = loadMiddleImageDeck;
            // Size code 3 is the same code GetTexture2D maps to middleTex.
            NetworkRequestManager.GetInstance().requestUserCardImage(loadDataList, 3, imageDelegate_M2);
        }
        else
        {
            setMiddleImageToCardDataList();
            if (m_loadImageDelegate != null)
            {
                m_loadImageDelegate();
            }
        }
    }

//==================================================================
    private void loadImageMix(int cardID)
//==================================================================
    {
        // The card is kept in m_loadCardID because loadImageMixExec takes no argument, which lets
        // it be stored as the retry delegate and rerun for the same card.
        m_middleLoadType = MiddleImageLoadType.LOAD_MIX;
        m_loadCardID = cardID;
        loadImageMixExec();
    }

//==================================================================
    private void loadImageMixExec()
//==================================================================
    {
        int cardID = m_loadCardID;

        // m_mixBaseTexture caches the middle texture of the last mix base card; switching to
        // another card first releases the old one through unloadTexture, which skips entries that
        // are in a deck.
        if (m_mixBaseTexture.cardID != cardID)
        {
            if (m_mixBaseTexture.tex != null)
            {
                unloadTexture(m_mixBaseTexture.cardID);
            }

            // Collects at most one UserCardData: the first whose cardId equals the requested card,
            // since the isRegistered check rejects later entries with the same cardId.
            ArrayList loadDataList = new ArrayList();
            foreach (UserCardData data in userCardList)
            {
                bool isRegistered = false;
                for (int cnt = 0; cnt < loadDataList.Count; cnt++)
                {
                    if (((UserCardData)loadDataList[cnt]).cardId == data.cardId)
                    {
                        isRegistered = true;
                        break;
                    }
                }

                if (isRegistered == false && data.cardId == cardID)
                {
                    loadDataList.Add(data);
                }
            }

            Resources.UnloadUnusedAssets();

            // If no owned card has that cardId, no request is sent and control falls through to
            // setMiddleImageToCardDataList.
            if (loadDataList.Count > 0)
            {
                m_retryLoadMiddleImage = loadImageMixExec;
                NetworkRequestManager.GetInstance().requestUserCardImage(loadDataList, 3, imageDelegate_M2);
                // The remaining steps run later in imageDelegate_M2 once the request answers.
                return;
            }
        }
        else
        {
            //取得済みのテクスチャを使い回す
            foreach (UserCardData data in userCardList)
            {
                // When the cached base matches, entries whose texture was cleared get the cached
                // texture back without a new download.
                if (data.cardId == m_mixBaseTexture.cardID && data.middle2Texture == null)
                {
                    data.middle2Texture = m_mixBaseTexture.tex;
                }
            }
        }

        setMiddleImageToCardDataList();
        if (m_loadImageDelegate != null)
        {
            m_loadImageDelegate();
        }
    }

//==================================================================
    private void loadImageEvol(int cardID)
//==================================================================
    {
        // Same pattern as loadImageMix, with m_loadCardID shared between the two, so only the most
        // recent request's card is remembered.
        m_middleLoadType = MiddleImageLoadType.LOAD_EVOL;
        m_loadCardID = cardID;
        loadImageEvolExec();
    }

//==================================================================
    private void loadImageEvolExec()
//==================================================================
    {
        int cardID = m_loadCardID;

        // Unlike loadImageMixExec, a match with m_evolBaseTexture.cardID does not put the cached
        // texture back into userCardList; it goes straight to setMiddleImageToCardDataList.
        if (m_evolBaseTexture.cardID != cardID)
        {
            if (m_evolBaseTexture.tex != null)
            {
                unloadTexture(m_evolBaseTexture.cardID);
            }

            ArrayList loadDataList = new ArrayList();
            foreach (UserCardData data in userCardList)
            {
                bool isRegistered = false;
                for (int cnt = 0; cnt < loadDataList.Count; cnt++)
                {
                    if (((UserCardData)loadDataList[cnt]).cardId == data.cardId)
                    {
                        isRegistered = true;
                        break;
                    }
                }

                if (isRegistered == false && data.cardId == cardID)
                {
                    loadDataList.Add(data);
                }
            }

            Resources.UnloadUnusedAssets();

            if (loadDataList.Count > 0)
            {
                m_retryLoadMiddleImage = loadImageEvolExec;
                NetworkRequestManager.GetInstance().requestUserCardImage(loadDataList, 3, imageDelegate_M2);
                return;
            }
        }

        setMiddleImageToCardDataList();
        if (m_loadImageDelegate != null)
        {
            m_loadImageDelegate();
        }
    }

//==================================================================
    private void unloadTexture(int cardID)
//==================================================================
    {
        //m_cardInfoListの情報をリセットする
        if (m_cardInfoList != null)
        {
            // Clears the middle texture of every CardInfo with this cardId unless GetIsInDeck
            // reports it as in a deck; userCardList entries are cleared only when their deckOrder
            // is 0.
            for (int i = 0; i < m_cardInfoList.Length; i++)
            {
                if(m_cardInfoList[i].cardID == cardID
                   && GetIsInDeck(i) == false)
                {
                    m_cardInfoList[i].middleTex = null;
                }
            }
        }
        
        //userCardListの情報をリセットする
        foreach (UserCardData data in userCardList)
        {
            if(data.cardId == cardID
               && data.deckOrder == 0)
            {
                data.middle2Texture = null;
            }
        }
    }

//==================================================================
    private void setMiddleImageToCardDataList()
//==================================================================
    {
        // After the loop, baseID is the userCardList index of the last entry processed, and num is
        // the count of distinct cardIds that had a middle texture.
        int	    baseID = 0;
        int     num = 0;

        ArrayList _confirmCardIdList = new ArrayList();

        //新しくDLしたデータをmiddleTexにセットする
        for( int userCnt = 0;userCnt < userCardList.Count; userCnt++ )
        {
            UserCardData userCard = (UserCardData)userCardList[userCnt];

            // Entries without a middle texture are skipped, so only freshly loaded or retained
            // textures are spread.
            if(userCard.middle2Texture == null)
            {
                continue;
            }

            //既に処理済みの場合は弾く
            bool _flg = false;
            // Each cardId is handled once; a later copy of the same card, even with a different
            // texture, is ignored.
            for (int cnt = 0;cnt < _confirmCardIdList.Count; cnt++ )
            {
                if((int)_confirmCardIdList[cnt] == userCard.cardId)
                {
                    _flg = true;
                    break;
                }
            }

            if(_flg == true)
            {
                continue;
            }

            // Every CardInfo with that cardId receives the same texture, so several owned copies
            // of one card share it.
            for(int i = 0; i < m_cardInfoList.Length; i++)
            {
                if(userCard.cardId == m_cardInfoList[i].cardID)
                {
                    m_cardInfoList[i].middleTex = userCard.middle2Texture;
                }
            }

            //MIX・EVOL用
            baseID = userCnt;
            num += 1;

            //処理済みデータとして格納
            _confirmCardIdList.Add(userCard.cardId);
        }

        // For a mix load, the base record takes the entry at baseID. With one textured cardId that
        // is the card just loaded; with more, num above 1 only logs a warning and the last
        // processed entry wins. With none, baseID stays 0 and index 0 is used.
        if(m_middleLoadType == MiddleImageLoadType.LOAD_MIX)
        {
            if(num > 1)
            {
                Debug.LogWarning("Middle Texture Num : " + num);
            }

            m_mixBaseTexture.cardID = ((UserCardData)userCardList[baseID]).cardId;
            m_mixBaseTexture.tex = ((UserCardData)userCardList[baseID]).middle2Texture;
        }
        else if(m_middleLoadType == MiddleImageLoadType.LOAD_EVOL)
        {
            if(num > 1)
            {
                Debug.LogWarning("Middle Texture Num : " + num);
            }

            // The evolution record is looked up through EvolSetCardID[0] with getUserCardIdx
            // rather than baseID; getUserCardIdx returns 0 when the id is not found.
            m_evolBaseTexture.cardID = ((UserCardData)userCardList[getUserCardIdx(EvolSetCardID[0])]).cardId;
            m_evolBaseTexture.tex = ((UserCardData)userCardList[getUserCardIdx(EvolSetCardID[0])]).middle2Texture;
        }
    }

//==================================================================
    private void NetWorkRequestDelegateToInit( int _mode, bool isLoadCheck = true )
//==================================================================
    {
        //--------------------------
        // モードの変更
        //--------------------------
        MenuModeDump = _mode;

        // If isLoadCheck is false the small-texture scan is skipped and the list is initialised
        // directly.
        bool isLoadImage = false;

        if (isLoadCheck == true)
        {
            // One owned card without a small texture is enough to make the whole small-image
            // request go out.
            foreach(UserCardData card in userCardList)
            {
                if(card.smallTexture == null)
                {
                    isLoadImage = true;
                    break;
                }
            }
        }

        //MenuMode LOADで初期化
        if( isLoadImage == true )
        {
            // UserCardData_Set runs before the request here, so m_cardInfoList is built with the
            // small textures present before the download.
            UserCardData_Set();
            CardManagerNetworkRequest_UserCardImageData_S(GoCardListInit);
        }
        else
        {
            UserCardData_Set();
            GoCardListInit();
        }
    }

//==================================================================
    private void NetWorkRequestDelegateToUserCardListSet( ArrayList userCardDataList )
//==================================================================
    {
        //NetWorkRequestDelegateToUserCardListSetの後にos画像用にイメージのセットをいれる

        for (int idx = 0; userCardList != null && idx < userCardList.Count; idx++)
        {
            // Carries textures from the old list into the new server list by matching cardId, so a
            // refresh does not force new downloads. Only empty slots in the new data are filled,
            // so the first old entry with a texture for a cardId wins.
            UserCardData preData = (UserCardData)userCardList[idx];

            for (int prest = 0; userCardDataList != null && prest < userCardDataList.Count; prest++)
            {
                UserCardData newData = (UserCardData)userCardDataList[prest];
                if( newData.cardId == preData.cardId )
                {
                    if(newData.smallTexture == null && preData.smallTexture != null)
                    {
                        newData.smallTexture = preData.smallTexture;
                    }

                    if (newData.middle2Texture == null && preData.middle2Texture != null)
                    {
                        newData.middle2Texture = preData.middle2Texture;
                    }
                }
            }
        }

        // The new list replaces userCardList and CardsCount, but m_cardInfoList is not rebuilt
        // here; the mix, evolution and sale chains reach UserCardData_Set later.
        userCardList = userCardDataList;
        CardsCount = userCardList.Count;
    }
    
    //ユーザーが所持しているカードのINDEX取得　既にこのTEX取得済みの場合
    private int getUserCardIdxFilterSmallTex( int id )
    {
        // Searches by the id field, not cardId, and only among entries that already have a small
        // texture; it returns 0 when nothing matches, the same value as a match at index 0.
        int idx = 0;
        foreach (UserCardData data in userCardList)
        {
            if( data.smallTexture != null && data.id == id )
            {
                return idx;
            }
            idx += 1;
        }
        return 0;
    }

    //ユーザーが所持しているカードのINDEX取得　既にこのTEX取得禁止
    private int getUserCardIdx( int id )
    {
        // Index of the first userCardList entry whose id field equals id; it returns 0 when none
        // matches, the same value as a match at index 0.
        int idx = 0;
        foreach (UserCardData data in userCardList)
        {
            if( data.id == id )
            {
                return idx;
            }
            idx += 1;
        }
        return 0;
    }

    //CARDINFO取得情報
    private int getCardInfoIdx( int id )
    {
        // Index into m_cardInfoList by id field; it returns 0 when not found, which is the blank
        // CardInfo that UserCardData_Set puts at index 0.
        for( int data = 0;data < m_cardInfoList.Length;data++ )
        {
            if (m_cardInfoList[data].id == id) 
            {
                return data;
            }
        }
        return 0;
    }
    
//==================================================================
    public ArrayList getAfterlevelData()
//==================================================================
    {
        return afterlevelData;
    }
//==================================================================
    public void CardManagerNetworkRequest_Mix()
//==================================================================
    {
        // Sends the mix with MixBase_CardID and MixSozaiList_CardID. DelegateMixError resends this
        // same call on retry, so those fields must stay unchanged until the chain finishes.
        NetworkRequestManager.GetInstance().requestCardCompo(MixBase_CardID, MixSozaiList_CardID, DelegateMix, DelegateMixError);
    }

//==================================================================
    private void DelegateMixError(int state)
//==================================================================
    {
        Debug.LogError("error:" + state);
        
        // A retry resends the whole mix request, not just the part that failed.
        EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(2, state, delegate (int _result)
        {
            if (_result == 0) {
                //タイトル→ログイン画面に行くしかない
                EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
            } else {
                CardManagerNetworkRequest_Mix();
            }
        });
    }

//==================================================================
    private void DelegateMix(int result, ComposedCardData composed, ArrayList userCardDataList, ArrayList levelUpInfoDataArray, bool isAwakeSkillUp, int oldAwakeSkillLevel, int newAwakeSkillLevel)
//==================================================================
    {
        Debug.Log("RESULT:" + result);

        // Set before the result check, so even a failed reply marks the icons for refresh.
        m_refreshIcon = true;
        
        // A negative result, or a missing composed card or list, is handled like a transport error
        // and goes to DelegateMixError.
        if (result < 0 || composed == null || userCardDataList == null)
        {
            DelegateMixError(result);
        }
        else
        {
            // On success, result is the player's new money total.
            UserMoney = result;
            
            NetWorkRequestDelegateToUserCardListSet(userCardDataList);
            
            // AfterMixCardData is an untyped list in a fixed order: health, attack, level,
            // experience, nowLvExp, nextExp, maxLv. Readers must use the same order.
            ArrayList work = new ArrayList();
            	work.Add(composed.health);
            	work.Add(composed.attack);
            	work.Add(composed.level);
            	work.Add(composed.experience);
            	work.Add(composed.nowLvExp);
            	work.Add(composed.nextExp);
            	work.Add(composed.maxLv);
            AfterMixCardData = work;
            
            afterlevelData = levelUpInfoDataArray;
            
            // The status refresh comes before any screen change; the chain continues in
            // getUserStatus_MixDelegate.
            EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(getUserStatus_MixDelegate);
        }
    }
    
    /// <summary>
    /// MIX後のユーザーデータ取得コールバック
    /// </summary>
//==================================================================
    private void getUserStatus_MixDelegate(int result)
//==================================================================
    {
        
        // On success, the next step downloads images by path instead of through
        // requestUserCardImage.
        Debug.Log(result);
        
        if (result < 0) 
        {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(2, result,delegate(int _result) {
                if (_result == 0) {
                    EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                } else {
                    EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(getUserStatus_MixDelegate);
                }
            });
        } 
        else 
        {
            //ここにMIX前のカードを用意する
            string [] ImageNames = new string[dump_mix_before_count];
            // Paths come from the first dump_mix_before_count names in
            // beforeMixCardsMiddleName_dump; the retry in OnMixMiddleImagesByPathComplete rebuilds
            // the same array.
            for(int i = 0;i < dump_mix_before_count;i++)
            {
                ImageNames[i] = Cards.GetImagePath(beforeMixCardsMiddleName_dump[i]);
            }
            //TEX取得処理
            NetworkRequestManager.GetInstance().requestImagesByPath(ImageNames, OnMixMiddleImagesByPathComplete, 0 );
        }
    }
    /// <summary>
    /// Receives the textures for those paths. On failure the retry requests the images again rather
    /// than rerunning the status call, since the status step already succeeded.
    /// </summary>
    private void OnMixMiddleImagesByPathComplete(int result, Texture2D [] textureArray )
    {
        if( result < 0 )
        {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(2, result,delegate(int _result) {
                if (_result == 0) {
                    EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                } else {
                    //ここにMIX前のカードを用意する
                    string [] ImageNames = new string[dump_mix_before_count];
                    for(int i = 0;i < dump_mix_before_count;i++)
                    {
                        ImageNames[i] = Cards.GetImagePath(beforeMixCardsMiddleName_dump[i]);
                    }
                    //TEX取得処理
                    NetworkRequestManager.GetInstance().requestImagesByPath(ImageNames, OnMixMiddleImagesByPathComplete, 0 );
                }
            });
            // Returning here keeps CardsMiddleTex_Dump and the fade untouched until a later
            // attempt succeeds.
            return;
        }
        
        //テクスチャは更新する
        CardsMiddleTex_Dump = textureArray;

        //フェードアウトが終わったら開始
		EL_Singleton<FaderManager>.GetInstance().FadeOut_Master(OnMixFadeOutComplete);
    }
    /// <summary>
    /// Runs only after FadeOut_Master finishes. It clears the mix selections, sets MenuModeDump to
    /// 2, and rebuilds m_cardInfoList from the userCardList replaced in DelegateMix.
    /// </summary>
    private void OnMixFadeOutComplete()
    {
        MixBaseClear();
        MixSubClear();
        IsMixAction = false;
        MenuModeDump = 2;
        
        //高速化のため入れる
        MixMovInit();
        
        //カードリスト初期化
        UserCardData_Set();
        // The icon page is rebuilt from the new m_cardInfoList.
        InitCardIconPage(true);
    }
    
//==================================================================
    public Texture2D get_afterEvoltex_middle()
//==================================================================
    {
        return afterEvoltex_middle;
    }

//==================================================================
    public Texture2D get_afterEvoltex_big()
//==================================================================
    {
        return afterEvoltex_big;
    }
    
//==================================================================
    public string get_after_evol_cardname()
//==================================================================
    {
        return after_evol_cardname;
    }

/// <summary>
/// 進化リクエスト成功時のデリゲート
/// </summary>
/// <param name="result">所持金</param>
/// <param name="composed"></param>
/// <param name="userCardDataList"></param>
//==================================================================
    private void DelegateEvol(int result, ComposedCardData composed, ArrayList userCardDataList)
//==================================================================
    {
		// This handler reads result and composed without checking them; request failures are
		// handled through DelegateEvolError.
		Debug.Log("----------===DelegateEvol===-------------");

        // The icon refresh flag and the new money total are set before any other step.
        m_refreshIcon = true;
        
        UserMoney = result;
        
            //common
    		Debug.Log(composed.middleImg);
    		Debug.Log(composed.middleTexture);
    		Debug.Log(composed.bigImg);
    		Debug.Log(composed.bigTexture);
    		
        //improvement
        if(m_cardInfoList[EvolSet[0]].favorite > 0)
        {
            // The favorite flag is cleared through SetFavorite on the base entry EvolSet[0] and
            // set in PlayersStatus for composed.id, so it follows the evolved card.
            SetFavorite(EvolSet[0], false);
            EL_Singleton<PlayersStatus>.GetInstance().setFavoriteCard(composed.id, true);
        }
    		
    		// The evolved card's name and image names are kept for later screens;
    		// get_after_evol_cardname returns the name.
    		after_evol_cardname = composed.name;
	        evolbigImagename_dump = composed.bigImg;
	        evolMiddleImagename_dump = composed.middleImg;
        
        //userCardListのUPDATE
        NetWorkRequestDelegateToUserCardListSet(userCardDataList);
        
        //deckのcomposedを利用して各情報を埋める
        bool updated = false;
        
        // Every deck slot, in every deck, whose id equals composed.id is replaced with composed,
        // which the assignment shows can stand in as UserDeckData.
        UserDeckData[][] deckInfo = GameManager.GetInstance().GetUserMultiDeckData();
        foreach( UserDeckData[] user in deckInfo )
        {
            for( int icon = 0;icon < user.Length;icon++ )
            {
                UserDeckData deckInfoData = user[icon];
                if( deckInfoData.id == composed.id )
                {
                    user[icon] = composed;
                    updated = true;
                }
            }
        }
        
        //進化したカードがデッキ内だった場合はデッキDATAを更新後、SmallTextureをDLする
        if(updated == true)
        {
            // The updated decks are saved, then the small image is fetched. loadEvolSmallImage
            // ends by requesting the user status, so returning here avoids a second status
            // request.
            GameManager.GetInstance().SetUserMultiDeckData(deckInfo);
            // SCARDを持ってるデータだけテクスチャを更新
            m_evolCardID = composed.cardId;
            loadEvolSmallImage();
            return;
        }
                
        
        //userStatus更新
        EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(getUserStatus_EvolDelegate);
    }

    //パイロットの画像容量が大きい時に進化させると、進化後にユーザステータスが届いてVIRTUAL状態になってしまう
//==================================================================
    private void loadEvolSmallImage()
//==================================================================
    {
        // Scans all decks for slots with cardId m_evolCardID. If any slot already has a small
        // texture it is reused for all of them; otherwise the slots found are sent for download.
        Texture2D loadImage = null;
        
        ArrayList loadData = new ArrayList();
        
        UserDeckData[][] deckInfo = GameManager.GetInstance().GetUserMultiDeckData();
        foreach( UserDeckData[] user in deckInfo )
        {
            for( int icon = 0;icon < user.Length;icon++ )
            {
                UserDeckData deckInfoData = user[icon];
                if( deckInfoData.cardId == m_evolCardID )
                {
                    if (deckInfoData.smallTexture != null)
                    {
                        loadImage = deckInfoData.smallTexture;
                        // The break leaves only the inner loop, so later decks are still scanned,
                        // but loadImage stays set and decides the branch below.
                        break;
                    }

                    // Slots seen before a textured one are added here but are ignored once
                    // loadImage is set.
                    loadData.Add(deckInfoData);
                }
            }
        }
        
        if(loadImage == null)
        {
            // Size code 0 matches what GetTexture2D maps to smallTex. If no slot matched, the list
            // sent is empty.
            NetworkRequestManager.GetInstance().requestUserCardImage(loadData, 0, delegateLoadEvolSamllImage);
        }
        else
        {
            foreach (UserDeckData[] user in deckInfo)
            {
                foreach (UserDeckData deckInfoData in user)
                {
                    if (deckInfoData.cardId == m_evolCardID)
                    {
                        deckInfoData.smallTexture = loadImage;
                    }
                }
            }
            // The shared texture is written to every matching slot before the decks are saved and
            // the status is refreshed.
            GameManager.GetInstance().SetUserMultiDeckData(deckInfo);
            
            EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(getUserStatus_EvolDelegate);
        }
    }
    
//==================================================================
    private void delegateLoadEvolSamllImage(int result)
//==================================================================
    {
        // On failure the retry reruns the whole slot scan in loadEvolSmallImage.
        if (result < 0)
        {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(2, result, delegate (int _result) {
                if (_result == 0) {
                    EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                } else {
                    loadEvolSmallImage();
                }
            });
            return;
        }
        
        // The texture is taken from the first userCardList entry with cardId m_evolCardID that has
        // a small texture, not from the deck data that was sent.
        Texture2D smallImage = null;
        foreach (UserCardData data in userCardList)
        {
            if(data.cardId == m_evolCardID && data.smallTexture != null)
            {
                smallImage = data.smallTexture;
                break;
            }
        }
        
        
        // If no such entry exists the decks stay as they are, and the status refresh still runs.
        if(smallImage != null)
        {
            UserDeckData[][] deckInfo = GameManager.GetInstance().GetUserMultiDeckData();
            foreach( UserDeckData[] user in deckInfo )
            {
                foreach( UserDeckData deckInfoData in user )
                {
                    if( deckInfoData.cardId == m_evolCardID )
                    {
                        deckInfoData.smallTexture = smallImage;
                    }
                }
            }
            GameManager.GetInstance().SetUserMultiDeckData(deckInfo);
        }
        
        EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(getUserStatus_EvolDelegate);
    }
    
//==================================================================
    private void getUserStatus_EvolDelegate(int result)
//==================================================================
    {
        // On failure the retry repeats only the status request.
        if (result < 0)
        {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(2, result, delegate (int _result) {
                if (_result == 0) {
                    EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                } else {
                    EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(getUserStatus_EvolDelegate);
                }
            });
            return;
        }
        
        // IsCardEvolEffect is raised before the evolution selections are cleared, MenuModeDump
        // becomes 3, and the list is rebuilt.
        IsCardEvolEffect = true;

        EvolBaseClear();
        EvolSubClear();

        //EVOL演出に移行
        MenuModeDump = 3;
        
        //カードリスト初期化
        UserCardData_Set();
        InitCardIconPage(true);

        Debug.Log("RESULT:" + result);   
    }
#region SERVER_CALL_EVOL
    private void DelegateEvolError(int state)
    {
        // A retry calls CardManagerNetworkRequest_Evol again with the current EvolBase_CardID and
        // EvolSozaiList_CardID, so those must not change while the dialog is open.
        Debug.LogError("Fatal error:" + state);
        
        EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(2, state, delegate (int _result) {
            if (_result == 0) {
                //タイトル→ログイン画面に行くしかない
                EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
            } else {
                CardManagerNetworkRequest_Evol();
			}
        });
        
    }

//==================================================================
    public void CardManagerNetworkRequest_Evol()
//==================================================================
    {
        // Logs the base and each material ID before sending; with an empty material list only the
        // base is logged.
        Debug.Log("EvolBase_CardID ---- :" + EvolBase_CardID);
        for(int cnt = 0;cnt < EvolSozaiList_CardID.Count;cnt++)
        {
            Debug.Log(cnt + "EvolSozaiList_CardID ---- :" + EvolSozaiList_CardID[cnt]);
        }
        
        NetworkRequestManager.GetInstance().requestCardEvolve(EvolBase_CardID, EvolSozaiList_CardID, DelegateEvol, DelegateEvolError);
    }
#endregion
    
#region SERVER_CALL_SELL
/// <summary>
/// 売却リクエスト成功時のデリゲート
/// </summary>
/// <param name="result">所持金</param>
/// <param name="userCardDataList"></param>
	
//==================================================================
    private void DelegateSell(int count, int result, ArrayList userCardDataList)
//==================================================================
    {
        // Stores the new money total and swaps in the card list. m_cardInfoList is rebuilt only
        // after the status refresh, in getUserStatus_SellDelegate.
        Debug.Log("RESULT:" + result);
               
        m_refreshIcon = true;
        
        UserMoney = result;

        //userCardListのUPDATE
        NetWorkRequestDelegateToUserCardListSet(userCardDataList);

        //userStatus更新
        EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(getUserStatus_SellDelegate);
    }
    
    /// <summary>
    /// 売却後のユーザーデータ取得コールバック
    /// </summary>
//==================================================================
    private void getUserStatus_SellDelegate(int result)
//==================================================================
    {
        Debug.Log("RESULT:" + result); 
            
        if (result < 0)
        {
            // On failure the retry repeats only the status request; the sale itself is not resent.
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(2, result, delegate (int _result) {
                if (_result == 0) {
                    EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                } else {
                    EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(getUserStatus_SellDelegate);
                }
            });
        } 
        else 
        {
            // The sound flag is raised and the sale selections reset before MenuModeDump becomes 4
            // and the list is rebuilt; IsSellAction is cleared last.
            SELL_SOUND = true;
            
            SellParamInit();  
            MenuModeDump = 4;
            
            //カードリスト初期化
            UserCardData_Set();
            InitCardIconPage(true);

            IsSellAction = false;
        }   
    }
    
//==================================================================
    private void DelegateSellError(int state)
//==================================================================
    {
        Debug.LogError("Fatal error:" + state);

        // A retry resends the sale with the current SellCardList_CardID.
        EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(2, state, delegate (int _result) {
            if (_result == 0) {
                //タイトル→ログイン画面に行くしかない
                EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
            } else {
                CardManagerNetworkRequest_Sell();
			}
        });
    }

//==================================================================
    public void CardManagerNetworkRequest_Sell()
//==================================================================
    {
        // The reply goes to DelegateSell on success or DelegateSellError on failure.
        NetworkRequestManager.GetInstance().requestCardSell(SellCardList_CardID, DelegateSell, DelegateSellError);
    }
#endregion

    //等倍：0　AA時：3
//==================================================================
    public Texture2D GetTexture2D( int in_id, int in_size )
//==================================================================
    {
        // in_id is an index into m_cardInfoList, where index 0 is the blank entry and owned cards
        // start at 1. An index at or past the length returns null.
        if (in_id >= m_cardInfoList.Length)
        {
            return null;
        }

        // Size 3 returns middleTex; size 0 and any other value return smallTex.
        switch (in_size)
        {
        case 0:
            return m_cardInfoList[in_id].smallTex;
        case 3:
            return m_cardInfoList[in_id].middleTex;
        default:
            return m_cardInfoList[in_id].smallTex;
        }
    }

    //等倍：0　AA時：3
//==================================================================
    public Texture2D GetTextureEvolSozai( int in_id, int in_size )
//==================================================================
    {
        if( in_id >= m_cardInfoList.Length )
        {
            return null;
        }

        // Both branches return smallTex, so material icons use the small texture whatever in_size
        // is.
        if( 0 == in_size )
        {
            return m_cardInfoList[in_id].smallTex;
        }else{
            return m_cardInfoList[in_id].smallTex;
        }
    }
    
//==================================================================
    private void UserCardData_Set()
//==================================================================
    {
        // Rebuilds m_cardInfoList from userCardList. Element 0 is an empty CardInfo and element i
        // copies userCardList[i-1]; for example, 5 cards give an array of length 6 with the cards
        // at 1 to 5.
        Debug.Log("UserCardData_Set");
        float	sTime	= Time.realtimeSinceStartup;

        // The array size comes from getCardsCount(), so userCardList must hold at least that many
        // entries.
        m_cardInfoList = new CardInfo[getCardsCount()+1];
        m_cardInfoList[0] = new CardInfo();
        for( int i = 1; i <= getCardsCount(); i++ )
        {
            UserCardData data = (UserCardData) userCardList[ i-1 ];

            m_cardInfoList[i]			= new CardInfo();
            m_cardInfoList[i].name		= data.name;
            m_cardInfoList[i].id		= data.id;
            m_cardInfoList[i].cardID	= data.cardId;
            m_cardInfoList[i].charaID	= data.charaId;
            m_cardInfoList[i].rarity	= data.rarity;
            m_cardInfoList[i].type		= data.attr; //ATTRIBUTE
            m_cardInfoList[i].cost		= data.cost;
            m_cardInfoList[i].race		= data.race;
            m_cardInfoList[i].isNew		= data.status;
            m_cardInfoList[i].breedName		= data.breedName;
            m_cardInfoList[i].nowLv		= data.level;
            m_cardInfoList[i].maxLv		= data.maxLv;
            m_cardInfoList[i].nowHp		= data.health;
            m_cardInfoList[i].maxHp		= data.maxHealth;
            m_cardInfoList[i].attack	= data.attack;
            m_cardInfoList[i].totalExp	= data.experience;
            m_cardInfoList[i].nextExp	= data.nextExp;
            m_cardInfoList[i].nowExp	= data.nowLvExp;
            m_cardInfoList[i].price		= data.price;
            // Favorites are read from PlayersStatus on each rebuild, so they survive the rebuild
            // even though CardInfo objects are replaced.
            m_cardInfoList[i].favorite	    = PlayersStatus.GetInstance().chkFavoriteCard(data.id) == true ? 1 : 0;
            
            // Mix, evolution and sale markers are reset to 0 on every rebuild, so any selection
            // stored in them is lost.
            m_cardInfoList[i].mixParam = 0;
            m_cardInfoList[i].evolParam = 0;
            m_cardInfoList[i].sellParam = 0;
            
        //==================================================== 
        //compocost
        //**************************************************** 
            m_cardInfoList[i].compoCostRatio = data.compoCostRatio;
            m_cardInfoList[i].finalCompoExp = data.final_compoExp;
            m_cardInfoList[i].finalAttrCompoExp = data.final_attributeExp;

            m_cardInfoList[i].imageNameBig = data.getBigImageName();
            m_cardInfoList[i].imageNameMiddle = data.getMiddleImageName();

        //==================================================== 
        //詳細テクスチャ
        //****************************************************
            m_cardInfoList[i].smallTex = data.smallTexture;
            m_cardInfoList[i].middleTex = data.middle2Texture;
            
        //==================================================== 
        //アンサースキル
        //****************************************************
            if( data.answerSkillData != null )
            {
                m_cardInfoList[i].skillTypeAS   = data.answerSkillData.type;
                m_cardInfoList[i].skillNameAS   = data.answerSkillData.name;
                m_cardInfoList[i].skillTextAS   = data.answerSkillData.text;
            }
            else
            {
                // A card without this skill gets SKILL_TYPE_INVALID, and its skill name and text
                // keep their default values.
                m_cardInfoList[i].skillTypeAS   = SKILL_TYPE_INVALID;   // カードスキル無し
            }
            
            
        //==================================================== 
        //必殺技
        //****************************************************
            if( data.spSkillData != null )
            {
                m_cardInfoList[i].skillTypeSP   = data.spSkillData.type;
                m_cardInfoList[i].skillNameSP   = data.spSkillData.name;
                m_cardInfoList[i].skillTextSP   = data.spSkillData.text;
                m_cardInfoList[i].skillTimingSP = data.spSkillData.timing;
            }else{
                m_cardInfoList[i].skillTypeSP   = SKILL_TYPE_INVALID;   // カードスキル無し
            }
            
            
        //==================================================== 
        //進化関係ステータス
        //****************************************************
            m_cardInfoList[i].evolNextID	= data.nextEvoCardId;
            m_cardInfoList[i].evolMax		= data.evoMax;
            m_cardInfoList[i].evolNo		= data.evoNow;
            m_cardInfoList[i].evolMoney		= data.nextEvoMoney;
            m_cardInfoList[i].evolSozai		= data.requiredCardIdArray;
            m_cardInfoList[i].evolSozaiName	= data.requiredCardNameArray;
            m_cardInfoList[i].evolSozaiAttr	= data.requiredCardAttrArray;
            m_cardInfoList[i].evolSozaiRarity	= data.requiredCardRarelityArray;
            
        //==================================================== 
        //用意してるデッキ情報
        //****************************************************
            JSONObject work = data.LastUserDeckJSONObject;
            
            // Each card gets its own UserDeckData parsed from LastUserDeckJSONObject.
            m_cardInfoList[i].userDeckData = new UserDeckData();
            m_cardInfoList[i].userDeckData.json2UserDeck( work );
        }

        // Runs last because it matches decks against the id fields filled in above.
        RefreshDeckOrder();
        
        float	eTime	= Time.realtimeSinceStartup;
        // Elapsed time is converted from seconds to milliseconds.
        Debug.Log( "card info copy time : " + ((eTime - sTime) * 1000f) + "ms" );
    }

//==================================================================
    private void RefreshDeckOrder()
//==================================================================
    {
        // Clears every deck order, including the blank entry at index 0, then gives each card
        // found in a deck position slot+1 for that deck. For example, the card in slot 0 of deck 2
        // gets order 1 in deck 2.
        for (int id = 0; id < m_cardInfoList.Length; id++)
        {
            m_cardInfoList[id].resetDeckOrder();
        }

        for (int deckNo = 0; deckNo < MAX_DECK_LIMIT; deckNo++)
        {
            // The cost is decks × slots × cards, since each slot is matched by a linear search
            // over m_cardInfoList.
            UserDeckData[] deckData = GameManager.GetInstance().GetUserDeck(deckNo);
            for (int deckOrder = 0; deckOrder < deckData.Length; deckOrder++)
            {
                UserDeckData data = deckData[deckOrder];
                for (int id = 0; id < m_cardInfoList.Length; id++)
                {
                    if (data.id == m_cardInfoList[id].id)
                    {
                        m_cardInfoList[id].setDeckOrder(deckOrder + 1, deckNo);
                        break;
                    }
                }
            }
        }
    }
    
/// <summary>
/// ソートボタン押下時
/// </summary>
	//==================================================================
    public void openSortDialog() 
	//==================================================================
    {
        // Returns early while the tutorial status is at or below 21, during a submit-back, or
        // while touch is locked.
        if (CardTutorial.GetInstance().getTutorialStatus() <= 21) {
        	return;
    	}   
		if(CardManager.GetInstance().GetIsSubmitBack())
			return;
   		
    	if(CardManager.GetInstance().isTouchLocked() )
    	{
        	return;
        }
  
        // Back input stays disabled until closeSortDialog turns it on again.
        m_isBackEnable = false;
        
        // Any existing dialog is destroyed first, so at most one sort dialog exists.
        if (m_sortDialog != null) {
            Destroy( m_sortDialog);
        } 
        // The dialog is loaded from Resources and parented under this object, and its CardSortCtrl
        // is initialised after placement.
        m_sortDialog = (GameObject)Instantiate(Resources.Load("Prefabs/Card/SortDialog"));                
        m_sortDialog.transform.parent = gameObject.transform;               
        m_sortDialog.transform.localPosition = new Vector3(0,0,-361);
        m_sortDialog.transform.localScale = Vector3.one;

        ((CardSortCtrl)m_sortDialog.GetComponent(typeof(CardSortCtrl))).initialize();        
    }   

    /// <summary>
    /// SortDialogを閉じる
    /// </summary>
	//==================================================================
    public void closeSortDialog() 
	//==================================================================
    {
        // Also clears the field, so a later openSortDialog finds no dialog to destroy.
        Destroy( m_sortDialog);
        m_sortDialog = null;

        m_isBackEnable = true;
    }
    
    /// <summary>
    /// 現在のソートの昇順・降順を返す
    /// </summary>
/// <returns>昇順か降順か</returns>
	//==================================================================
    public bool getSortAscending() 
	//==================================================================
    {
        return m_ascending;
    }
    
    /// <summary>
    /// 現在のソートの昇順・降順をセットする
    /// </summary>
/// <returns>前回と変更があったかどうか</returns>
	//==================================================================
    public bool setSortAscending( bool isAscending )
	//==================================================================
    {
        // Nothing is written to PlayersStatus when the value is unchanged; the return value tells
        // the caller whether a change happened.
        if (m_ascending == isAscending) {
            return false;
        }

        m_ascending = isAscending;
        
        PlayersStatus.GetInstance().SetCardAscendingMode(isAscending);
        
        return true;
    }
    
    /// <summary>
    /// デッキ編集画面から帰ってきたときに表示を更新
    /// </summary>
	//==================================================================
    public void SortInit() 
	//==================================================================
    {
        // sortObject runs only when isCardSortInit is false; the flag is then cleared, so the next
        // call sorts again.
        if(!isCardSortInit)
        {
            sortObject();
        }

        isCardSortInit = false;
        IsSortStart = false;

        // The card list is reset before the evolution-mode sort reset and the icon page rebuild.
        CardList_Init(true);
        
        // When GetMode() returns 3, SortEvolReSet is applied before the icons are rebuilt.
        if(GetMode() == 3)
        {
            SortEvolReSet();
        }

        // The icon page is rebuilt with argument false, unlike the true used after mix, evolution
        // and sale; the touch lock is cleared afterwards.
        InitCardIconPage(false);
        
        //編集後解除
        m_touchLock = false;
    }
}
