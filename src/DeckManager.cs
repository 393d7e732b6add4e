/*
 * Keeps the player's battle deck of up to five Card objects plus a separate support card, and
 * coordinates them through the battle flow. Callers fill the deck with InitCardList, then drive
 * each turn through methods such as SetAttr, Summon, SetupAnswerSkill and GetTarget. Update works
 * through the queued answer skills and summons one at a time, according to state. The support card
 * stays hidden until IsSaverArrive finds a dead slot; then SetupSaverArrived and a chain of iTween
 * completion callbacks animate it into that slot and park the replaced card in escape.
 * SetResurrectionAll reverses that swap, and most party-wide helpers touch only cards whose
 * currentHp is above zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/**
 * デッキを管理するマネージャー
 */
public class DeckManager : EL_Singleton<DeckManager>
{
    /// サポートカード
    public Card saverCard;

    /**
     * サポートと入れ替えで退避したカード
     */
    private Card escape;


    /**
    * 属性
    */
    private int activeAttr;

    /**
     * answerSkillアニメ──ション間隔
     */
    private float ASkillTime;

    /**
     * ステータス
     */
    public enum State
    {

        /// <summary>
        /// Idle makes Update do nothing. AnswerSkill and Summon make it drain _answerSkillList or
        /// _summonList. SaverArrive is set by IsSaverArrive and held until OnSaverArrived returns
        /// to Idle.
        /// </summary>
        Idle,
        AnswerSkill,
        Summon,
        SaverArrive,

        /// <summary>
        /// Max is a count marker; no code in this class assigns it.
        /// </summary>
        Max,
    }
    /// <summary>
    /// Read by Update every frame, and by IsSaverArrive, which returns true for as long as it is
    /// SaverArrive.
    /// </summary>
    public State state;

    /**
     * サポートがまだ登場できるか
     */
    public bool isSaverSavable;

    /// デッキ自体を非表示にする
    public enum DeckHideType
    {
        /// <summary>
        /// HideMove uses each value as an index into offset_y, so the order of these members must
        /// match that array.
        /// </summary>
        GenreSelect,
        Collect,
        Collect_QuestionOut,
        Incollect,
        Incollect_QuestionOut,
        TimeOver,
        TimeOver_QuestionOut,
        /// <summary>
        /// offset_y holds one entry per member above, so Max is not a valid argument to HideMove.
        /// </summary>
        Max,
    }

    /**
     * Summon演出の間隔
     */
    private float SummonTime;
    /// <summary>
    /// The active deck in slot order: slot i is the child named Card(i+1), laid out by
    /// InitCardState. After a support arrives, one slot holds saverCard instead of the original
    /// card.
    /// </summary>
    public List<Card> cards = new List<Card>();
    /// <summary>
    /// Index of the next entry of _summonList that Update will summon; reset by Summon and
    /// InitCardState.
    /// </summary>
    private int summonCount;
    /// <summary>
    /// Living, non-stunned cards of the active attribute, filled by Summon and summoned in order by
    /// Update.
    /// </summary>
    private List<Card> _summonList = new List<Card>();
    /// <summary>
    /// Exposes the queue of cards whose answer skills Update will fire; Update removes each entry
    /// from the front as it fires.
    /// </summary>
    public List<Card> answerSkillList { get { return _answerSkillList; } }
    private List<Card> _answerSkillList = new List<Card>();
    //1属性  2属性 3属性
    private int[,] ATTR = new int[,]{ {1,0,-1,-1},{1,1,-1,-1},{1,2,-1,-1},{2,0,1,-1},{2,0,2,-1},{2,1,2,-1},{3,0,1,2}};
    /// <summary>
    /// Target local y of the deck for each DeckHideType, in enum order; HideMove tweens to
    /// offset_y[(int)type], so Collect, at index 1, moves the deck to y -55.
    /// </summary>
    private float[] offset_y = new float[] { -35, -55, -230, 3.15f, -170, -55, -227 };

    /**
     * サポート登場演出用ウィンドウ
     */
    private GameObject window;
    /// <summary>
    /// alphaWindow is created as a child of window, so destroying window in OnWindowClosed removes
    /// it as well.
    /// </summary>
    private GameObject alphaWindow;

    #region サポート演出中でのフォロー演出用
    
    // 相互フォロー演出GameObject
    private GameObject mutualFollowBonus = null;
    
    #endregion
    
    public List<Card> GetCardList()
    {
        // Returns the live list itself, so changes made by the caller affect the deck.
        return cards;
    }
    /// <summary>
    /// Empty override; the deck is filled later by InitCardList.
    /// </summary>
    protected override void Initialize()
    {
    }

    /**
     * 後付けのdeckData
     */
    public ArrayList deckData { get; private set; }

    /**
     * ボールのラインを非表示にする
     */
    public void Init()
    {
        // Hides the ball line of every deck card and of the support card; saverCard is
        // dereferenced without a null check, so it must be assigned here.
        foreach (Card from in cards)
        {
            from.ball.line.gameObject.SetActive(false);
        }
        saverCard.ball.line.gameObject.SetActive(false);
    }

    /// サポートカードを設定する
    public void SetSaverCard(UserDeckData _saver)
    {
        // A null argument drops the support card, which makes IsSaverArrive return false from then
        // on.
        if (_saver == null)
        {
            this.saverCard = null;
        } else
        {
            this.saverCard.SetUserDeckData(_saver);
            // Records the helper's user id on GameManager, taken from its current helper status
            // data.
            EL_Singleton<GameManager>.GetInstance().currentHelperUserId = EL_Singleton<GameManager>.GetInstance().currentHelpUserStatusData.userId;
            // A saversIndex of -1 means no slot is taken yet: the support stays hidden and
            // isSaverSavable lets it arrive later through IsSaverArrive.
            if (EL_Singleton<PlayersStatus>.GetInstance().saversIndex == -1)
            {
                this.saverCard.gameObject.SetActive(false);
                this.isSaverSavable = true;
                return;
            }
            // Otherwise the support goes straight into the recorded slot, using the same swap as
            // OnSaverArrived: the replaced card moves to escape and is hidden, and isSaverSavable
            // is cleared so no second arrival happens.
            int saversIndex = EL_Singleton<PlayersStatus>.GetInstance().saversIndex;
            this.escape = this.cards[saversIndex];
            this.cards[saversIndex] = null;
            this.cards[saversIndex] = this.saverCard;
            // The support takes the displaced card's local position, so the slot layout does not
            // change.
            this.cards[saversIndex].transform.localPosition = this.escape.transform.localPosition;
            this.escape.gameObject.SetActive(false);
            this.cards[saversIndex].gameObject.SetActive(true);
            this.isSaverSavable = false;
        }
    }

    public void InitCardList(ArrayList cardDataList)
    {
        // Each entry is cast to UserDeckData and needs a matching child named Card1, Card2 and so
        // on; a missing child makes FindChild return null, and the GetComponent call on it throws.
        int count = cardDataList.Count;
        this.cards.Clear();
        for (int i = 0; i < count; i++)
        {
            Card component = transform.FindChild("Card" + (i + 1).ToString()).GetComponent<Card>();
            component.SetUserDeckData((UserDeckData)cardDataList[i]);
            this.cards.Add(component);
        }
        // InitCardState runs after the list is filled because it lays out cards by
        // this.cards.Count.
        this.InitCardState();
        // deckData keeps the raw list for GetAdditionSingleColor.
        this.deckData = cardDataList;
    }
    /**
     * カードの状態と配置を初期化する
     */
    private void InitCardState()
    {
        // Deactivates Card1 to Card5, all of which must exist as children.
        for (int i = 0; i < 5; i++)
        {
            transform.FindChild("Card" + (i + 1).ToString()).gameObject.SetActive(false);
        }
        // Clears both queues and the summon timing, so nothing queued for a previous deck is
        // played.
        this._answerSkillList.Clear();
        this._summonList.Clear();
        this.SummonTime = 0f;
        this.summonCount = 0;
        // Cards are spread symmetrically around x 0; with 4 cards the step is 96, giving -144,
        // -48, 48 and 144. A count outside 1 to 5 leaves positions untouched.
        switch (this.cards.Count)
        {
            case 1:
                this.cards[0].SetupPosition(new Vector3(0f, 0f, 0f));
                return;
            case 2:
                this.cards[0].SetupPosition(new Vector3(-90f, 0f, 0f));
                this.cards[1].SetupPosition(new Vector3(90f, 0f, 0f));
                return;
            case 3:
                this.cards[0].SetupPosition(new Vector3(-120f, 0f, 0f));
                this.cards[1].SetupPosition(new Vector3(0f, 0f, 0f));
                this.cards[2].SetupPosition(new Vector3(120f, 0f, 0f));
                return;
            case 4:
                this.cards[0].SetupPosition(new Vector3(-144f, 0f, 0f));
                this.cards[1].SetupPosition(new Vector3(-48f, 0f, 0f));
                this.cards[2].SetupPosition(new Vector3(48f, 0f, 0f));
                this.cards[3].SetupPosition(new Vector3(144f, 0f, 0f));
                return;
            case 5:
                this.cards[0].SetupPosition(new Vector3(-180f, 0f, 0f));
                this.cards[1].SetupPosition(new Vector3(-90f, 0f, 0f));
                this.cards[2].SetupPosition(new Vector3(0f, 0f, 0f));
                this.cards[3].SetupPosition(new Vector3(90f, 0f, 0f));
                this.cards[4].SetupPosition(new Vector3(180f, 0f, 0f));
                break;
            default:
                return;
        }
    }
    public void SetDeckCardInfo(int index, Texture2D small, Texture2D big, int hp, int attack, int attr, int rare, SkillData aSkillData, SkillData spSkillData)
    {

    }
    /// 右から左へ出現する演出
    public void CardApear(float _delay = 0f)
    {
        // Drops the whole deck by 80 and pushes each card 480 to the right, then tweens each card
        // back to its original x, so the cards slide in from the right.
        this.transform.localPosition -= Vector3.up * 80f;
        for (int i = 0; i < this.cards.Count; i++)
        {
            this.cards[i].gameObject.transform.localPosition += Vector3.right * 480f;
            // Delays are staggered by 0.1 per slot on top of a 0.5 base plus _delay: with _delay
            // 0, card index 3 starts at 0.8 s and lands at 1.3 s. Each landing calls
            // OnAppearComplete with that card.
            iTween.MoveTo(this.cards[i].gameObject, iTween.Hash(
                "x", this.cards[i].transform.localPosition.x - 480f,
                "islocal", true,
                "time", 0.5f,
                "delay", 0.5f + 0.1f * i + _delay,
                "easetype", iTween.EaseType.easeInOutQuad,
                "oncomplete", "OnAppearComplete",
                "oncompletetarget", this.gameObject,
                "oncompleteparams", this.cards[i]));

        }
    }

    /// デッキの出現を強制的に完了させる
    public void ApearComplete()
    {
        // Jumps each card's running tweens to their end state, to skip the slide-in started by
        // CardApear.
        this.cards.ForEach(delegate(Card c)
        {
            iTween.Complete(c.gameObject);
        });
    }

    /**
     * 出現アニメーションが終了した時呼ばれる
     */
    private void OnAppearComplete(Card obj)
    {
        // Runs once per card when its slide-in ends; the card arrives through oncompleteparams.
        obj.ValidateDamageShake();
    }


    public void FirstUpdateByTurn()
    {
        // Forwards the start of the turn to every card, dead or alive.
        cards.ForEach(delegate(Card c)
        {
            c.FirstUpdateByTurn();
        });
    }

    /**
     * AnswerSkillとSummonを順番に処理する
     */
    private void Update()
    {
        // Update serves one queue at a time, chosen by state; Idle skips all work.
        if (this.state == State.Idle)
        {
            return;
        }
        if (this.state == State.AnswerSkill)
        {
            // An empty queue ends the phase, which also covers a SetupAnswerSkill call that queued
            // nothing.
            if (this._answerSkillList.Count == 0)
            {
                this.state = State.Idle;
                return;
            }
            // ASkillTime counts down in frame time. It starts at 0.5 from SetupAnswerSkill and is
            // reset to 0.2 after each skill, so with three cards the skills fire at about 0.5, 0.7
            // and 0.9 s.
            this.ASkillTime -= Time.deltaTime;
            if (this.ASkillTime < 0f)
            {
                this.ASkillTime = 0.2f;
                // Skills fire in the order SetupAnswerSkill queued them, which is slot order.
                this._answerSkillList[0].SetupAnswerSkill();
                this._answerSkillList.Remove(this._answerSkillList[0]);
            }
        }
        if (this.state == State.Summon)
        {
            if (this._summonList.Count == 0)
            {
                this.state = State.Idle;
                return;
            }
            // SummonTime starts at 0, so the first card is summoned on the first Summon frame and
            // each later one 0.3 s after the previous.
            this.SummonTime -= Time.deltaTime;
            if (this.SummonTime <= 0f)
            {
                this.SummonTime = 0.3f;
                // Row n-1 of this table holds the start positions for a summon of n cards, centred
                // on x 0; with 3 summoners they start at x -140, 0 and 140, y 1780.
                Vector3[][] array = new Vector3[][]
				{
					new Vector3[]
					{
						new Vector3(0f, 1780f, -100f)
					},
					new Vector3[]
					{
						new Vector3(-100f, 1780f, -100f),
						new Vector3(100f, 1780f, -100f)
					},
					new Vector3[]
					{
						new Vector3(-140f, 1780f, -100f),
						new Vector3(0f, 1780f, -100f),
						new Vector3(140f, 1780f, -100f)
					},
					new Vector3[]
					{
						new Vector3(-165f, 1780f, -100f),
						new Vector3(-55f, 1780f, -100f),
						new Vector3(55f, 1780f, -100f),
						new Vector3(170f, 1780f, -100f)
					},
					new Vector3[]
					{
						new Vector3(-180f, 1740f, -100f),
						new Vector3(-90f, 1740f, -100f),
						new Vector3(0f, 1740f, -100f),
						new Vector3(90f, 1740f, -100f),
						new Vector3(180f, 1740f, -100f)
					}
				};
                // The row is picked by the queue size, which stays fixed because entries are not
                // removed here; summonCount walks along that row.
                this._summonList[this.summonCount].Summon(array[this._summonList.Count - 1][this.summonCount]);
                this.summonCount++;
                // After the last card the state goes straight back to Idle, while the answer-skill
                // branch instead waits for its list to empty.
                if (this.summonCount >= this._summonList.Count)
                {
                    this.state = State.Idle;
                }
            }
        }
    }
    /**
     * ダメージ事前計算
     */
    public void CalculateContructDamages()
    {
        // Asks each card, alive or dead, to precompute its damage.
        foreach (Card c in this.cards)
        {
            c.CalculateContructDamage();
        }
    }
    /// 攻撃対象を1人抽出する
    public Card GetTarget()
    {
        // array collects the indices of living cards; num counts how many are filled.
        int[] array = new int[this.cards.Count];
        int num = 0;
        for (int i = 0; i < this.cards.Count; i++)
        {
            Card card = this.cards[i];
            if (card.param.currentHp > 0)
            {
                // The first living card with a Provoking buff, in slot order, is returned at once
                // and ends the search.
                if (card.GetBuff(Card.BuffType.Provoking) != null)
                {
                    return card;
                }
                array[num] = i;
                num++;
            }
        }
        // With no living card the result is null, which callers must handle.
        if (num == 0)
        {
            return null;
        }
        if (num == 1)
        {
            return this.cards[array[0]];
        }
        // Random.Range with int bounds excludes the upper bound, so each living card has an equal
        // 1/num chance.
        return this.cards[array[UnityEngine.Random.Range(0, num)]];
    }

    /**
    * 敵が範囲攻撃する時の対象の抽出
    */
    public Card[] GetTargets()
    {
        // Living cards in slot order; the result is empty when all are dead.
        List<Card> list = new List<Card>();
        foreach (Card card in this.cards)
        {
            if (card.param.currentHp > 0)
            {
                list.Add(card);
            }
        }
        return list.ToArray();
    }

    public Card[] GetRandomTargets(int num)
    {
        List<Card> list = new List<Card>(this.GetTargets());
        // Returns null rather than an empty array when nobody is alive.
        if (list.Count <= 0)
        {
            return null;
        }
        // When more cards are alive than requested, a Provoking card is set aside, count minus num
        // others are removed at random, and the provoker is added back, so it is always included.
        // With 5 alive, num 3 and one provoker, 2 of the other 4 are removed, leaving 2 plus the
        // provoker.
        if (list.Count > num)
        {
            int num2 = list.Count - num;
            Card card = null;
            foreach (Card current in list)
            {
                if (current.GetBuff(Card.BuffType.Provoking) != null)
                {
                    card = current;
                    // The break right after Remove is needed, because continuing a foreach over a
                    // list that has been modified throws.
                    list.Remove(current);
                    break;
                }
            }
            for (int i = 0; i < num2; i++)
            {
                list.RemoveAt(UnityEngine.Random.Range(0, list.Count));
            }
            if (card != null)
            {
                list.Add(card);
            }
        }
        return list.ToArray();
    }
    /// アクティブ属性のカードをSummonする
    public void Summon()
    {
        // Resets the summon queue and its timers so that Update starts from the first entry.
        this.summonCount = 0;
        this.SummonTime = 0f;
        this._summonList.Clear();
        for (int i = 0; i < this.cards.Count; i++)
        {
            if (this.cards[i].param.currentHp > 0)
            {
                // ATTR row activeAttr is {count, attr, attr, attr}, padded with -1, and j runs
                // over columns 1 to count. Row 3 is {2,0,1,-1}, so cards of attribute 0 or 1
                // match.
                for (int j = 1; j < this.ATTR[this.activeAttr, 0] + 1; j++)
                {
                    if (this.cards[i].param.attr == this.ATTR[this.activeAttr, j])
                    {
                        // Stunned cards match but are not queued; the break skips the rest of the
                        // row in both cases.
                        Card.Buff buff = this.cards[i].GetBuff(Card.BuffType.Stun);
                        if (buff == null)
                        {
                            this._summonList.Add(this.cards[i]);
                        }
                        break;
                    }
                }
            }
        }
        // With an empty queue the state goes to Idle at once, so Update never indexes the position
        // table for zero cards.
        if (this._summonList.Count > 0)
        {
            this.state = State.Summon;
            return;
        }
        this.state = State.Idle;
    }

    /// 決められた高さに移動
    public void HideDeck(DeckHideType type)
    {
        // Forwards to HideMove.
        this.HideMove(type);
    }

    /**
    * AnswerSkillを初期化する
    */
    public void InitAnswerSkill()
    {
        // Only living cards reset their answer skill.
        this.cards.ForEach(delegate(Card c)
        {
            if (c.param.currentHp > 0)
            {
                c.InitAnswerSkill();
            }
        });
    }
    /**
    * プレイヤーが攻撃した
    */
    public void InitAttack(float percent)
    {
        // Passes percent to each living card.
        foreach (Card card in this.cards)
        {
            if (card.param.currentHp > 0)
            {
                card.InitAttack(percent);
            }
        }
    }

    /**
    * アニメーションで下に移動
    * @param type DeckHideType
    */
    public void HideMove(DeckHideType type)
    {
        // Completing the deck's running tween first makes it jump to its earlier target, so two
        // moves never overlap.
        iTween.Complete(this.gameObject);
        // Moves the deck to offset_y[(int)type] in 0.5 s; x is untouched.
        iTween.MoveTo(this.gameObject, iTween.Hash(new object[]
		{
			"y",
			this.offset_y[(int)type],
			"time",
			0.5f,
			"islocal",
			true,
			"easetype",
			iTween.EaseType.easeInOutQuart
		}));
    }

    /**
     * サポートanswerスキルの構築
     */
    public void SetupAnswerSkill(QuizManager.TimeState timeState)
    {
        // The first skill fires 0.5 s after this call; Update spaces the later ones 0.2 s apart.
        this.ASkillTime = 0.5f;
        this.cards.ForEach(delegate(Card c)
        {
            // A card is queued only if it is alive, has answer skill data and is Active or
            // SpecialSkill, the quiz time state is Normal, and CanInvokeAnswerSkill accepts the
            // current combo count.
            if (c.param.currentHp > 0 && c.param.answerSkillData != null)
            {
                if (c.state == Card.State.Active || c.state == Card.State.SpecialSkill)
                {
                    if (timeState == QuizManager.TimeState.Normal && c.CanInvokeAnswerSkill(EL_Singleton<QuestManager>.GetInstance().comboNum))
                    {
                        // Entries are appended, so anything left from an earlier call stays ahead
                        // of them.
                        this._answerSkillList.Add(c);
                    }
                }
            }
        });
        // The state is set even when nothing was queued; Update then returns to Idle on its next
        // frame.
        this.state = State.AnswerSkill;
    }

    /**
     * アクティブになるカードのリストを取得
     * 
     * @param int attr 指定の属性の組み合わせのカードをアクティブにする
     * @return actice_list ACTIVEになっているカードへのリスト
     * 
     */
    public List<Card> GetActiveCardList(int attr)
    {
        List<Card> active_list = new List<Card>();
        // Applies the same filter as SetAttr and Summon to any row of ATTR: alive, attribute in
        // the row, not stunned. The return inside the delegate only ends the check for this card
        // and moves on to the next one.
        cards.ForEach(delegate(Card c){
            //HPが0の時はスルー
            Debug.Log("###### GetActiveCardList currentHp : "+c.param.currentHp);
            if (c.param.currentHp > 0)
            {
                Debug.Log("###### GetActiveCardList ATTR : " + ATTR[attr, 0] + 1);

                // i walks the row's attribute columns; row 6, {3,0,1,2}, checks attributes 0, 1
                // and 2.
                for (int i = 0; i < ATTR[attr,0]; i++)
                {
                    Debug.Log("###### GetActiveCardList c.param.att : "+c.param.attr + " / ATTR : "+ATTR[attr,1+i]);
                    if (c.param.attr == ATTR[attr, 1+i])
                    {
                        Card.Buff stun_buff = c.GetBuff(Card.BuffType.Stun);

                        Debug.Log("###### GetActiveCardList stun : "+stun_buff);
                        //スタンじゃない
                        if (stun_buff == null)
                        {
                            active_list.Add(c);
                            return ;
                        }
                    }
                }
            }            
        });
        return active_list;
    }
    

    /**
     * ACTIVEになっている属性をセット
     */
    public void SetAttr(int attr)
    {
        // Summon later reads the row stored here.
        this.activeAttr = attr;
        for (int i = 0; i < this.cards.Count; i++)
        {
            //HPが0の時はスルー
            if (this.cards[i].param.currentHp > 0)
            {
                for (int j = 1; j < this.ATTR[this.activeAttr, 0] + 1; j++)
                {
                    if (this.cards[i].param.attr == this.ATTR[this.activeAttr, j])
                    {
                        Card.Buff buff = this.cards[i].GetBuff(Card.BuffType.Stun);
                        if (buff == null)
                        {
                            // Living, non-stunned cards of the chosen attributes are switched to
                            // attack-active. Other cards keep their current setting, and
                            // SetAllIdle is the way to clear it.
                            this.cards[i].SetAttackActive(true, true);
                        }
                        break;
                    }
                }
            }
        }
    }

    /**
     * アクティブが存在するか
     */
    public bool hasAttackActive()
    {
        // True if any living card reports isAttackActive.
        for (int i = 0; i < cards.Count; i++)
        {
            if (cards[i].param.currentHp > 0)
            {
                if (cards[i].isAttackActive())
                {
                    return true;
                }
            }
        }
        return false;
    }

    /**
     * すべて非アクティブする
     */
    public void SetAllIdle()
    {
        // Clears attack-active on living cards only; dead cards keep their setting.
        for (int i = 0; i < this.cards.Count; i++)
        {
            //HPが0の時はスルー
            if (this.cards[i].param.currentHp > 0)
            {
                this.cards[i].SetAttackActive(false, true);
            }
        }
    }

    public void SetGenreLine(int attr, Vector3 pos)
    {
        for (int i = 0; i < this.cards.Count; i++)
        {
            //HPが0の時はスルー
            if (this.cards[i].param.currentHp > 0)
            {
                // Draws a genre line to pos from each living card whose attribute is in ATTR row
                // attr; unlike SetAttr, stun does not matter here.
                for (int j = 1; j < this.ATTR[attr, 0] + 1; j++)
                {
                    if (this.cards[i].param.attr == this.ATTR[attr, j])
                    {
                        this.cards[i].SetGenreLine(pos);
                        break;
                    }
                }
            }
        }
    }

    /**
     * ゲームオーバーか
     */
    public bool IsGameOver()
    {
        // An empty deck counts as game over, because no card has HP left.
        foreach (Card c in this.cards)
        {
            if (c.param.currentHp > 0f)
            {
                return false;
            }
        }
        return true;
    }

    public bool IsAttackFinished()
    {
        // True once every card, dead ones included, is back in Idle; this is the same check as
        // IsAllIdle.
        foreach (Card c in cards)
        {
            if (c.state != Card.State.Idle)
            {
                return false;
            }
        }
        return true;
    }

    /// サポートが現れたかを検査
    public bool IsSaverArrive()
    {
        // Without a support card there is never an arrival.
        if (this.saverCard == null)
        {
            return false;
        }
        // Keeps returning true for the whole arrival animation, until OnSaverArrived sets Idle.
        if (this.state == State.SaverArrive)
        {
            return true;
        }
        for (int i = 0; i < this.cards.Count; i++)
        {
            // The first dead slot in order triggers the arrival, but only while isSaverSavable is
            // set. Clearing it here limits the support to one arrival until SetResurrectionAll
            // re-arms it.
            if (this.isSaverSavable && this.cards[i].param.currentHp <= 0)
            {
                // ここで出現する予定の座席とサポートの座席を入れ替えているので、
                // たった1回の出現しか行われない
                this.isSaverSavable = false;
                this.SetupSaverArrived(i);
                this.state = State.SaverArrive;
                return true;
            }
        }
        return false;
    }

    /// サポート到着演出
    public void SetupSaverArrived(int index)
    {
        // The slot index is stored on PlayersStatus, where OnWindowOpened and SetResurrectionAll
        // read it back.
        EL_Singleton<PlayersStatus>.GetInstance().saversIndex = index;
        // The window is placed under the GUI manager and opens by scaling its y from 0 to 1 over
        // 0.3 s; OnWindowOpened then continues the arrival.
        this.window = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/FlactalWindow"));
        this.window.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
        this.window.transform.localPosition = new Vector3(0f, 150f, -100f);
        this.alphaWindow = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/AlphaWindow"));
        this.alphaWindow.transform.parent = this.window.transform;
        this.alphaWindow.transform.localPosition = new Vector3(100f, 0f, -10f);
        // Shows the helper's name followed by the localized HELPER_APPEAR string.
        this.alphaWindow.GetComponentInChildren<SysFontText>().Text = EL_Singleton<GameManager>.GetInstance().currentHelpUserStatusData.name + " " + GameString.GetString("HELPER_APPEAR");
        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.JINGLE.BattleReinforce);
        this.saverCard.gameObject.SetActive(true);
        // The support is shown inside the window, offset to the left and toward the camera, at 1.5
        // scale, with its HP background hidden until it lands.
        this.saverCard.transform.parent = this.window.transform;
        this.saverCard.transform.position = new Vector3(this.window.transform.position.x - 100f, this.window.transform.position.y - 15f, this.window.transform.position.z - 30f);
        this.saverCard.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
        this.saverCard.CardHPBG.gameObject.SetActive(false);
        this.window.transform.localScale = new Vector3(1f, 0f, 1f);
        iTween.ScaleTo(this.window.gameObject, iTween.Hash(new object[]
		{
			"y",
			1f,
			"time",
			0.3f,
			"oncomplete",
			"OnWindowOpened",
			"oncompletetarget",
			this.gameObject,
			"easetype",
			iTween.EaseType.linear
		}));
    }

    private void OnWindowOpened()
    {
        // Moves the support back under the deck's transform, so the move below uses the target
        // slot's deck-local position.
        this.saverCard.transform.parent = base.transform;
        // After a 1 s pause the support moves over 0.5 s onto the dead card's slot. At the same
        // time it shrinks to scale 1 and spins from 360 to 0 degrees over 0.4 s through
        // OnRotateUpdate. When the move completes, OnSaverArrived is called with the slot index.
        iTween.MoveTo(this.saverCard.gameObject, iTween.Hash(new object[]
		{
			"position",
			this.cards[EL_Singleton<PlayersStatus>.GetInstance().saversIndex].transform.localPosition,
			"islocal",
			true,
			"time",
			0.5f,
			"delay",
			1f,
			"easetype",
			iTween.EaseType.easeInOutQuad,
			"oncomplete",
			"OnSaverArrived",
			"oncompleteparams",
			EL_Singleton<PlayersStatus>.GetInstance().saversIndex,
			"oncompletetarget",
			this.gameObject
		}));
        iTween.ScaleTo(this.saverCard.gameObject, iTween.Hash(new object[]
		{
			"scale",
			Vector3.one,
			"time",
			0.4f,
			"delay",
			1f,
			"easetype",
			iTween.EaseType.linear
		}));
        iTween.ValueTo(this.gameObject, iTween.Hash(new object[]
		{
			"from",
			360f,
			"to",
			0,
			"delay",
			1f,
			"time",
			0.4f,
			"easetype",
			iTween.EaseType.linear,
			"onupdate",
			"OnRotateUpdate",
			"oncomplete",
			"OnRotateComplete"
		}));

        //相互フォロー演出
        if(EL_Singleton<PlayersStatus>.GetInstance().isSaverFollow ==1 && EL_Singleton<PlayersStatus>.GetInstance().isSaverFollower == 1 ) {
            // Only when isSaverFollow and isSaverFollower are both 1 is a bonus effect added to
            // the support. It shrinks from 2x to 1x in 0.2 s, then to zero between 0.6 and 0.8 s.
            // That is before the move ends at 1.5 s, so saverCard is still set when
            // OnMutualFollowEffectDeleted runs.
            this.mutualFollowBonus = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/MutualFollowBonus"));
            this.mutualFollowBonus.transform.parent = this.saverCard.transform;
            this.mutualFollowBonus.transform.localPosition = new Vector3(0f, 70f, 0f);
            this.mutualFollowBonus.transform.localScale = Vector3.one * 2f;
            iTween.ScaleTo(this.mutualFollowBonus, iTween.Hash(new object[]
            {
                "scale",
                Vector3.one,
                "time",
                0.2f
            }));
            iTween.ScaleTo(this.mutualFollowBonus, iTween.Hash(new object[]
            {
                "scale",
                Vector3.zero,
                "time",
                0.2f,
                "delay",
                0.6f,
                "easetype",
                iTween.EaseType.easeInQuint,
                "oncomplete",
                "OnMutualFollowEffectDeleted",
                "oncompletetarget",
                this.gameObject
            }));

            //このタイミングでサポートの必殺スキル発動、始まったターンから発動するように調整
            Card card = saverCard.GetComponent<Card>();
            // Starts the support's special-skill charge effect at the same moment.
            card.SetupSpecialSkillChargeEffect();
        }
    }
   
    private void OnMutualFollowEffectDeleted()
    {
        // Runs once the bonus effect has shrunk away. It sets currentSPTurn to the skill's timing
        // value, so the support's special skill is ready at once, then shows the ready effect.
        Card card = saverCard.GetComponent<Card>();
        
        // サポートの必殺スキル始まっている筈
        card.param.currentSPTurn = card.param.spSkillData.timing;  //強制的に必殺発動
        card.SetupSpSkillOkEffect();
    }

    private void OnRotateUpdate(float _val)
    {

        // Unity's object-to-bool check skips the update once saverCard is null or destroyed.
        if (this.saverCard)
        {
            this.saverCard.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, _val));
        }
    }

    private void OnSaverArrived(int index)
    {
        // Completes the swap: the support takes the slot, the dead card is kept in escape and
        // hidden, and saverCard is cleared so IsSaverArrive returns false afterwards.
        this.saverCard.CardHPBG.gameObject.SetActive(true);
        this.state = State.Idle;
        this.escape = this.cards[index];
        this.cards[index] = null;
        this.cards[index] = this.saverCard;
        // Enables damage shake and resets the spin rotation, now that the support sits in the
        // deck.
        this.cards[index].isDamageShakeEnable = true;
        this.cards[index].transform.localRotation = Quaternion.identity;
        this.saverCard = null;
        this.escape.gameObject.SetActive(false);
        
        // 相互フォロー演出Object削除
        if(this.mutualFollowBonus != null) {
            // Removes the bonus effect if it is still attached to the card.
            UnityEngine.Object.Destroy(this.mutualFollowBonus);
            this.mutualFollowBonus = null;
        }

        // This tween holds the window's y scale at 1 for 0.3 s, then calls OnWindowClosed, which
        // destroys the window.
        iTween.ScaleTo(this.window.gameObject, iTween.Hash(new object[]
		{
			"y",
			1f,
			"time",
			0.3f,
			"easetype",
			iTween.EaseType.linear,
			"oncomplete",
			"OnWindowClosed",
			"oncompletetarget",
			this.gameObject
		}));
    }

    private void OnWindowClosed()
    {
        // The reference is cleared after Destroy so the next arrival creates a fresh window.
        UnityEngine.Object.Destroy(this.window);
        this.window = null;
    }
    //某カードを回復する
    public void Recover(Card card, int type, int param, int _attr, bool is_super_skill)
    {
        // A type of 1 means param is a percentage of max health: health 2000 and param 25 heal
        // 500. Any other type uses param as a flat amount. Integer division truncates.
        if (type == 1)
        {
            param = (int)card.param.health * param / 100;
        }
        // Builds the entry "treat,id,amount,id,is_super_skill&", with the card id written twice;
        // it is appended to QuestManager.batteLog and printed.
        string log = string.Concat(new object[]
		{
			"treat,",
			card.param.id,
			",",
			param,
			",",
			card.param.id,
			",",
			is_super_skill,
			"&"
		});
        EL_Singleton<QuestManager>.GetInstance().batteLog += log;
        Debug.Log(log);
        card.RecoverHp(param, _attr, is_super_skill);
    }
    public void RecoverParty(int type, int param, int _attr, bool is_super_skill)
    {
        // Heals each living card only; dead cards are not revived.
        this.cards.ForEach(delegate(Card c)
        {
            if (c.param.currentHp > 0)
            {
                this.Recover(c, type, param, _attr, is_super_skill);
            }
        });
    }
    //某カードを守備力アップする
    public void Guard(Card card, int attr, int type, int param)
    {
        // Forwards to the card's own guard handling.
        card.AddGuard(attr, type, param);
    }
    public void GuardParty(int attr, int type, int param)
    {
        // Applies only to living cards.
        this.cards.ForEach(delegate(Card c)
        {
            if (c.param.currentHp > 0)
            {
                this.Guard(c, attr, type, param);
            }
        });
    }

    public void AttackUpParty(int attr, float percentage, int value)
    {
        // Adds to the answer-skill attack bonuses of cards whose attribute Utils.ContainsAttr
        // finds in attr and whose state is not Idle. HP is not checked, and repeated calls add up.
        foreach (Card card in this.cards)
        {
            if (Utils.ContainsAttr(attr, card.param.attr) && card.state != Card.State.Idle)
            {
                card.attackUpPercentageAS += percentage;
                card.attackUpValueAS += value;
            }
        }
    }

    /**
     * サポートanswer時のアップ演出
     */
    public void AttackUpPartyEffect(int attr)
    {
        // Shows the attack-up effect on the same cards that AttackUpParty changes.
        foreach (Card card in this.cards)
        {
            if (Utils.ContainsAttr(attr, card.param.attr) && card.state != Card.State.Idle)
            {
                card.AnswerAttackUpEffect();
            }
        }
    }

    /**
     * スペシャルAttackブースト
     */
    public void SetupSpecialAttackBoost(int targetAttr, int attackValue, int valueType, int attackAttr, int turn)
    {
        // A duration of 0 turns applies nothing.
        if (turn == 0)
        {
            return;
        }
        foreach (Card card in this.cards)
        {
            if (card.param.currentHp <= 0)
            {
                continue;
            }
            // targetAttr is a bit mask over attributes. Shift binds tighter than &, so this tests
            // bit attr: targetAttr 5 (bits 0 and 2) matches attributes 0 and 2.
            if ((1 << card.param.attr & targetAttr) != 0)
            {
                card.AttackUpEffect();
                card.SetupBuff(Card.BuffType.AttackBoost, (float)attackValue, valueType, attackAttr, turn);
            }
        }
    }
    /// 1体にSpecialAttackBoost
    public void SetupSpecialAttackBoost(Card card, int attackValue, int valueType, int attackAttr, int turn)
    {
        // Dead cards get no boost, and this single-card form shows no effect animation.
        if (card.param.currentHp <= 0)
        {
            return;
        }
        card.SetupBuff(Card.BuffType.AttackBoost, (float)attackValue, valueType, attackAttr, turn);
    }
 
    /**
     * スペシャル防御ブースト
     * @params target_attr 対象の属性
     * @params guard_value ガード%
     * @params value_type  オーバーフロー or 足しきり
     */
    public void SetupSpecialGuard(int target_attr, int guard_value, int value_type, int guard_attr, int turn)
    {
        // A duration of 0 turns applies nothing.
        if (turn == 0)
        {
            return;
        }
        foreach (Card c in this.cards)
        {
            if (c.param.currentHp <= 0)
            {
                continue;
            }
            // Same bit-mask test as SetupSpecialAttackBoost; each matched living card gets a
            // shield effect attached to it and a Guard buff.
            if ((1 << c.param.attr & target_attr) != 0)
            {
                GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/SS_shield"));
                gameObject.transform.parent = c.transform;
                gameObject.transform.localPosition = new Vector3(0f, 0f, -1f);
                gameObject.transform.localScale = Vector3.one;
                gameObject.transform.rotation = c.transform.rotation;
                c.SetupBuff(Card.BuffType.Guard, (float)guard_value, value_type, guard_attr, turn);
            }
        }
    }
    /**
     * スペシャル回復
     * @params targetAttr 対象の属性
     * @params regenerationValue 回復量
     * @params valueType  オーバーフロー or 足しきり
     */
    public void SetupSpecialRegeneration(int targetAttr, int regenerationValue, int valueType, int turn)
    {
        // A duration of 0 turns applies nothing.
        if (turn == 0)
        {
            return;
        }
        foreach (Card card in this.cards)
        {
            if (card.param.currentHp <= 0)
            {
                continue;
            }
            // Matched living cards get a Regeneration buff; 7 is passed as the attribute argument
            // in every case.
            if ((1 << card.param.attr & targetAttr) != 0)
            {
                card.RegenerationEffect();
                card.SetupBuff(Card.BuffType.Regeneration, (float)regenerationValue, valueType, 7, turn);
            }
        }
    }

    public void DestroyBuffAll()
    {
        foreach (Card card in this.cards)
        {
            // Skips null slots and cards that have no buffs.
            if (!(card == null))
            {
                if (card.buffs.Count <= 0)
                {
                }
                else
                {
                    card.DestroyBuffs();
                }
            }
        }
    }

    /**
     * 攻撃状態の人がいるか
     */
    public bool IsAttacker()
    {
        // True if any living card is in the Active state.
        foreach (Card c in this.cards)
        {
            if (c.param.currentHp > 0)
            {
                if (c.state == Card.State.Active)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public void SetDefaultPos(float _time)
    {
        // Tweens each living card back to its default position over _time seconds.
        foreach (Card card in this.cards)
        {
            if (card.param.currentHp > 0)
            {
                card.SetDefaultPos(_time, iTween.EaseType.easeOutQuad);
            }
        }
    }

    public void AddCollect(int num)
    {
        // Passes num to AddCollect on each living card.
        foreach (Card c in this.cards)
        {
            if (c.param.currentHp > 0)
            {
                c.AddCollect(num);
            }
        }
    }
    //カードの位置を取得する

    public int GetIndex(Card card)
    {
        // Slot index of card in cards, using Unity equality, or -1 if it is absent.
        int num = 0;
        foreach (Card x in this.cards)
        {
            if (x == card)
            {
                return num;
            }
            num++;
        }
        return -1;
    }

    /**
     * 全カードを復活させる
     */
    public void SetResurrectionAll()
    {
        // Special skills are readied first, for escape and saverCard as well, before anything is
        // swapped.
        SetSpecialSkillActive();

        foreach (Card card in this.cards)
        {
            // Every card in the deck is revived at full health, including the support if it holds
            // a slot.
            card.SetResurrection((int)card.param.health,false);
        }
        // If a support holds a slot, the swap is undone. The displaced card is revived and
        // returned to its slot, and the support goes back to saverCard, hidden and reset.
        // saversIndex returns to -1 and isSaverSavable is set, so the support can arrive again.
        if (this.escape != null)
        {
            this.escape.SetAttackActive(true, false);
            this.escape.SetResurrection((int)this.escape.param.health,false);
            int saversIndex = EL_Singleton<PlayersStatus>.GetInstance().saversIndex;
            EL_Singleton<PlayersStatus>.GetInstance().saversIndex = -1;
            this.saverCard = this.cards[saversIndex];
            this.cards[saversIndex] = null;
            this.cards[saversIndex] = this.escape;
            this.escape = null;
            //サポートカードはNORMAL状態に
            this.saverCard.SetResurrection((int)saverCard.param.health, true);
            this.saverCard.gameObject.SetActive(false);
            this.cards[saversIndex].gameObject.SetActive(true);
            this.cards[saversIndex].state = Card.State.Idle;
            // Resets the restored card's inner cardObject to its rest offset of y 10.
            this.cards[saversIndex].cardObject.transform.localPosition = new Vector3(0f, 10f, 0f);
            this.escape = null;
            this.isSaverSavable = true;
        }
    }

    /// 必殺をOKにする
    private void SetSpecialSkillActive()
    {
        // Covers deck cards, escape and saverCard, so any card that can later be on the field is
        // ready.
        foreach (Card card in this.cards)
        {
            card.ForceActiveSpecialSkill();
            card.SetSpSkillOk(false);
        }
        if (this.escape != null)
        {
            this.escape.ForceActiveSpecialSkill();
            this.escape.SetSpSkillOk(false);
        }
        if (this.saverCard != null)
        {
            this.saverCard.ForceActiveSpecialSkill();
            this.saverCard.SetSpSkillOk(false);
        }
    }

    /// レイドコンティニュー
    public void SetRaidMemberContinue()
    {
        // Heals each living card by 25 percent of its max health (type 1), then readies special
        // skills.
        this.RecoverParty(1, 25, 7, false);
        this.SetSpecialSkillActive();
    }

    /**
     * 生きているカードを取得する
     */
    public List<Card> GetAliveCards()
    {
        // Builds a new list on each call, so changing it does not change the deck.
        List<Card> list = new List<Card>();
        foreach (Card card in this.cards)
        {
            if (card.param.currentHp > 0)
            {
                list.Add(card);
            }
        }
        return list;
    }


    /**
     * カードの"ASKILL"ラベルアニメーションを削除する
     */
    public void DestroyASLabelAnimation()
    {
        // Removes the ASKILL label animation from every card in the deck.
        foreach (Card c in this.GetCardList())
        {
            c.DestroyAsLabelAnimation();
        }
    }

    /// カードの位置を強制的に切り替え、ターゲットラインを消す
    public void ForceReversePosition()
    {
        // After every card's position is flipped, the target line coroutines are stopped.
        foreach (Card current in this.cards)
        {
            current.ForceReversePosition();
        }
        this.DestroyTargetLines();
    }

    /**
     * 何かしらの必殺が発動中か
     */
    public bool IsSpSKillNowActive()
    {
        // True if any card, dead or alive, is in the SpecialSkill state.
        foreach (Card current in this.cards)
        {
            if (current.state == Card.State.SpecialSkill)
            {
                return true;
            }
        }
        return false;
    }

    /// 指定した属性へ打つことで、達成できる攻撃力を算出する
    public int GetAttackPower(int attr)
    {
        // Sums the base attack of the cards GetActiveCardList selects for ATTR row attr; two
        // matching living cards with attack 1200 and 800 give 2000. Buffs are not included.
        List<Card> activeCardList = this.GetActiveCardList(attr);
        int num = 0;
        foreach (Card card in activeCardList)
        {
            if (card.param.currentHp > 0)
            {
                UserDeckData param = card.param;
                if (param != null)
                {
                    num += (int)param.attack;
                }
            }
        }
        return num;
    }


    /**
     * カードからターゲットラインを引く
     */
    public void CreateTargetLines(Card ignore_card)
    {
        // Starts OnSetupTargetLine by name on each living card except ignore_card. Starting it by
        // name is what lets DestroyTargetLines stop it with StopCoroutine(string).
        foreach (Card c in this.cards)
        {
            if (c == ignore_card)
            {
                continue;
            }
            if (c.param.currentHp <= 0)
            {
                continue;
            }
            c.StartCoroutine("OnSetupTargetLine");
        }
    }

    public void DestroyTargetLines()
    {
        foreach (Card c in this.cards)
        {
            // Stops the coroutine by name on every card, dead ones included.
            c.StopCoroutine("OnSetupTargetLine");
        }
    }
    public void CompleteAllITween()
    {
        foreach (Card card in cards)
        {
            // Jumps every card's running tweens to their end state.
            iTween.Complete(card.gameObject);
        }
    }

    /**
     * カード達に全然動きがない時
     */
    public bool IsAllIdle()
    {
        foreach (Card card in cards)
        {
            if (card.state != Card.State.Idle)
            {
                return false;
            }
        }
        return true;
    }

    /**
     * カード達の全てのボタン判定情報を切り替える
     * 
     */
    public void SetEnableAllCardButton(bool is_active)
    {
        // Toggles the EX2D_Button component's enabled flag on living cards; null cards and cards
        // without param are skipped.
        foreach (Card card in cards)
        {
            if (card == null) continue;
            if (card.param == null) continue;
            if (card.param.currentHp > 0)
            {
                card.CardBody.GetComponent<EX2D_Button>().enabled = is_active;
            }
        }
    }

    public void SetEnableAllCardButton_Click(bool is_active)
    {
        // Selects the same cards as SetEnableAllCardButton, but sets ButtonEnable instead of the
        // component's enabled flag.
        foreach (Card card in cards)
        {
            if (card == null) continue;
            if (card.param == null) continue;
            if (card.param.currentHp > 0)
            {
                card.CardBody.GetComponent<EX2D_Button>().ButtonEnable = is_active;
            }
        }
    }

    public bool PoisonCardExists()
    {
        // True if any non-null living card has a Poison buff.
        foreach (Card card in cards)
        {
            if (card != null)
            {
                if (card.GetHP() > 0)
                {
                    Card.Buff buff = card.GetBuff(Card.BuffType.Poison);
                    if (buff != null)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    public void PoisonDamage()
    {
        // Calls PoisonDamage on every non-null living card.
        foreach (Card card in cards)
        {
            if (card != null)
            {
                if (card.GetHP() > 0)
                {
                    Card.Buff buff = card.GetBuff(Card.BuffType.Poison);
                    if (card != null)
                    {
                        card.PoisonDamage();
                    }
                }
            }
        }
    }

    public bool RegenerationCardExists()
    {
        // True if any non-null living card has a Regeneration buff.
        foreach (Card card in cards)
        {
            if (card != null)
            {
                if (card.GetHP() > 0)
                {
                    Card.Buff buff = card.GetBuff(Card.BuffType.Regeneration);
                    if (buff != null)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    public void DoRegeneration()
    {
        // Calls DoRegeneration on every non-null living card.
        foreach (Card card in cards)
        {
            if (card != null)
            {
                if (card.GetHP() > 0)
                {
                    Card.Buff buff = card.GetBuff(Card.BuffType.Poison);
                    if (card != null)
                    {
                        card.DoRegeneration();
                    }
                }
            }
        }
    }


    /**
     * カード達の内、死んでいるのがいくつあるか
     * @return int 死んでいるカード数
     */
    public int GetDeadCount()
    {
        int cnt = 0;
        // escape holds the card displaced by the support and counts as one dead card; one
        // displaced card plus one other dead slot gives 2.
        if (escape != null)
        {
            cnt++;
        }
        // Counts deck slots at zero HP or below, read through the singleton instance.
        foreach (Card card in EL_Singleton<DeckManager>.GetInstance().cards)
        {
            if (card.param.currentHp <= 0)
            {
                cnt++;
            }
        }
        return cnt;
    }

    public int[] GetAdditionSingleColor()
    {
        int num = 0;
        int num2 = 0;
        int num3 = 0;
        // Reads the deckData set by InitCardList, so this must run after it; a support's arrival
        // does not change deckData.
        foreach (UserDeckData userDeckData in EL_Singleton<DeckManager>.GetInstance().deckData)
        {
            if (userDeckData.AwakeSkills != null)
            {
                foreach (SkillData skillData in Utils.GetValidAwakeSkills(userDeckData))
                {
                    // Type 4 awake skills add their param, param2 and param3 to three separate
                    // totals.
                    if (skillData.type == 4)
                    {
                        num += skillData.param;
                        num2 += skillData.param2;
                        num3 += skillData.param3;
                    }
                }
            }
        }
        // The support's skills count only while saverCard is set, that is, before OnSaverArrived
        // clears it.
        if (this.saverCard != null && this.saverCard.param != null && this.saverCard.param.AwakeSkills != null)
        {
            foreach (SkillData skillData2 in Utils.GetValidAwakeSkills(this.saverCard.param))
            {
                if (skillData2.type == 4)
                {
                    num += skillData2.param;
                    num2 += skillData2.param2;
                    num3 += skillData2.param3;
                }
            }
        }
        // Builds an array with one 0 for each unit of the first total, then 1s and 2s for the
        // other two; totals of 2, 0 and 1 give [0, 0, 2].
        List<int> list = new List<int>();
        for (int i = 0; i < num; i++)
        {
            list.Add(0);
        }
        for (int j = 0; j < num2; j++)
        {
            list.Add(1);
        }
        for (int k = 0; k < num3; k++)
        {
            list.Add(2);
        }
        return list.ToArray();
    }

    public void RaidBuffCountPlayerAttacked()
    {
        // Forwards the player-attack count to every non-null card.
        foreach (Card card in this.cards)
        {
            if (card != null)
            {
                card.RaidBuffCountPlayerAttacked();
            }
        }
    }

    public void RaidBuffCountEnemyAttacked()
    {
        // Forwards the enemy-attack count to every non-null card.
        foreach (Card card in this.cards)
        {
            if (card != null)
            {
                card.RaidBuffCountEnemyAttacked();
            }
        }
    }
}
