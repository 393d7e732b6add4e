/*
 * Wraps one UserCardData for the card-edit screens. Most properties read straight through to the
 * wrapped card, while image names, skill fields and a UserDeckData are copied out once at
 * construction. Favorite state and textures are not held here: they are read and written through
 * the PlayersStatus and EditCardTextureManager singletons, keyed by id and cardID respectively.
 * Per-deck order slots, a selection flag and a list of inventory cells live only in this object.
 * Setting smallTex registers the texture and then redraws every registered cell.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class EditCardInfo
{
	/// <summary>
	/// Ten slots indexed by deck number. A value above zero is the card's order in that deck and
	/// zero means absent, which IsInAnyDeck relies on. Deck numbers outside 0 to 9 throw.
	/// </summary>
	private int[] deckParam = new int[10];//採用したデッキ(保険)
	/// <summary>
	/// Cells that asked to be redrawn when the small texture changes.
	/// EntryRefreshCharaOnUpdateSmallTex fills the list and OnRefreshChara walks it.
	/// </summary>
	private List<InventoryCardCell> m_inventoryCells = new List<InventoryCardCell>();

	public EditCardInfo(UserCardData originalData)
	{
		Original = originalData;
		Initialize(Original);
	}

	/// <summary>
	/// Resets the two flags and forgets the registered cells, but keeps the deck order slots and
	/// the copied skill and deck data.
	/// </summary>
	public void Clear()
	{
		IsSelected = false;
		IsSettableFavorite = true;
		m_inventoryCells.Clear();
	}

	private void Initialize(UserCardData data)
	{
		// First, get all detailed status.
		imageNameBig = Original.getBigImageName();
		imageNameMiddle = Original.getMiddleImageName();
		// When a skill is missing, only its type is set, to 30. Its name and text stay null, and
		// skillTimingSP stays 0.
		if (Original.answerSkillData != null)
		{
			skillTypeAS = Original.answerSkillData.type;
			skillNameAS = Original.answerSkillData.name;
			skillTextAS = Original.answerSkillData.text;
		}
		else
		{
			skillTypeAS = 30;
		}
		if (Original.spSkillData != null)
		{
			skillTypeSP = Original.spSkillData.type;
			skillNameSP = Original.spSkillData.name;
			skillTextSP = Original.spSkillData.text;
			skillTimingSP = (int)Original.spSkillData.timing;
		}
		else
		{
			skillTypeSP = 30;
		}

		// Past card info from json class
		JSONObject jsonDeck = Original.LastUserDeckJSONObject;

		// A fresh UserDeckData is filled from the card's last-deck JSON each time the constructor
		// runs. Nothing here refreshes it afterwards.
		DeckData = new UserDeckData();
		DeckData.json2UserDeck(jsonDeck);

		// Then, initialize other params.
		IsSettableFavorite = true;
		IsSelected = false;
		m_inventoryCells.Clear();
	}

	public UserDeckData DeckData { get; private set; }
	public UserCardData Original { get; private set; }

	public string name
	{
		get
		{
			return Original.name;
		}
	}

	public int id
	{
		get
		{
			return Original.id;
		}
	}

	public int cardID
	{
		get
		{
			return Original.cardId;
		}
	}

	public int baseCharaId
	{
		get
		{
			return Original.baseCharaId;
		}
	}

	public int charaID
	{
		get
		{
			return Original.charaId;
		}
	}

	public int type
	{
		get
		{
			return Original.attr;
		}
	}

	public int rarity
	{
		get
		{
			return Original.rarity;
		}
	}

	public int nowLv
	{
		get
		{
			return Original.level;
		}
	}

	public int maxLv
	{
		get
		{
			return Original.maxLv;
		}
	}

	public int nowHp
	{
		get
		{
			return (int)Original.health;
		}
	}

	public int maxHp
	{
		get
		{
			return Original.maxHealth;
		}
	}

	public int attack
	{
		get
		{
			return (int)Original.attack;
		}
	}

	public int cost
	{
		get
		{
			return Original.cost;
		}
	}

	public int price
	{
		get
		{
			return Original.price;
		}
	}

	/// <summary>
	/// Stored as a bool in PlayersStatus and exposed as 1 or 0. The setter treats any value above
	/// zero as favorite, and does nothing at all while IsSettableFavorite is false.
	/// </summary>
	public int favorite
	{
		get
		{
			return EL_Singleton<PlayersStatus>.GetInstance().chkFavoriteCard(id) ? 1 : 0;
		}

		set
		{
			if (IsSettableFavorite)
			{
				EL_Singleton<PlayersStatus>.GetInstance().setFavoriteCard(id, (value > 0) ? true : false);
			}
		}
	}

	public int race
	{
		get
		{
			return Original.race;
		}
	}

	public int isNew
	{
		get
		{
			return Original.status;
		}
	}

	public string imageNameBig { get; private set; }
	public string imageNameMiddle { get; private set; }

	public int skillTypeSP { get; private set; }
	public int skillTypeAS { get; private set; }
	public string skillNameSP { get; private set; }
	public string skillNameAS { get; private set; }
	public string skillTextSP { get; private set; }
	public string skillTextAS { get; private set; }
	public int skillTimingSP { get; private set; }

	//進化合成に必要なカード情報
	public float compoCostRatio
	{
		get
		{
			return Original.compoCostRatio;
		}
	}

	public int finalCompoExp
	{
		get
		{
			return Original.final_compoExp;
		}
	}

	public int finalAttrCompoExp
	{
		get
		{
			return Original.final_attributeExp;
		}
	}


	//進化情報
	public int evolNextID
	{
		get
		{
			return Original.nextEvoCardId;
		}
	}

	public int evolMax
	{
		get
		{
			return Original.evoMax;
		}
	}

	public int evolNo
	{
		get
		{
			return Original.evoNow;
		}
	}

	//必要金額
	public int evolMoney
	{
		get
		{
			return Original.nextEvoMoney;
		}
	}

	public int[] evolSozai
	{
		get
		{
			return Original.requiredCardIdArray;
		}
	}

	public string[] evolSozaiName
	{
		get
		{
			return Original.requiredCardNameArray;
		}
	}

	public int[] evolSozaiAttr
	{
		get
		{
			return Original.requiredCardAttrArray;
		}
	}

	//レアリティ
	public int[] evolSozaiRarity
	{
		get
		{
			return Original.requiredCardRarelityArray;
		}
	}

    //種族情報
    public string breedName
    {
        get
        {
            return Original.breedName;
        }
    }
    public int breedNum
    {
        get
        {
            return Original.breedNum;
        }
    }

    //覚醒情報
    public int awakeProb
    {
        get
        {
            return Original.awakeProb;
        }
    }
    public int awakeSkillLevel
    {
        get
        {
            return Original.awakeSkillLevel;
        }
    }
    public SkillData[] awakeSkills
    {
        get
        {
            return Original.AwakeSkills;
        }
    }
	
	/// <summary>
	/// Textures are shared per cardID rather than per id, so two owned copies of the same card see
	/// the same texture.
	/// </summary>
	public Texture2D smallTex
	{
		get
		{
			return EL_Singleton<EditCardTextureManager>.GetInstance().Load(cardID, EditCardTextureManager.Size.SMALL);
		}

		// After registering, redraws the cells added through EntryRefreshCharaOnUpdateSmallTex.
		// The middle-size setters below do not redraw anything.
		set
		{
			EL_Singleton<EditCardTextureManager>.GetInstance().Register(cardID, value, EditCardTextureManager.Size.SMALL);

			OnRefreshChara();
		}
	}

	public Texture2D middleTex
	{
		get
		{
			return EL_Singleton<EditCardTextureManager>.GetInstance().Load(cardID, EditCardTextureManager.Size.MIDDLE);
		}

		set
		{
			EL_Singleton<EditCardTextureManager>.GetInstance().Register(cardID, value, EditCardTextureManager.Size.MIDDLE);
		}
	}

	public Texture2D middleTexWithFrame
	{
		get
		{
			return EL_Singleton<EditCardTextureManager>.GetInstance().Load(cardID, EditCardTextureManager.Size.MIDDLE_FRAME);
		}

		set
		{
			EL_Singleton<EditCardTextureManager>.GetInstance().Register(cardID, value, EditCardTextureManager.Size.MIDDLE_FRAME);
		}
	}

	public void setDeckOrder(int deckNo, int deckOrder)
	{
		deckParam[deckNo] = deckOrder;
	}

	public int getDeckOrder(int deckNo)
	{
		return deckParam[deckNo];
	}

	/// <summary>
	/// Replaces the array, so every deck slot returns to zero.
	/// </summary>
	public void resetDeckOrder()
	{
		deckParam = new int[10];
	}
	
	//総合経験値
	public int totalExp
	{
		get
		{
			return Original.experience;
		}
	}

	//次のレベルに上がるために必要なEXP
	public int nextExp
	{
		get
		{
			return Original.nextExp;
		}
	}

	//現在のレベルに上がるために必要なEXP
	public int nowExp
	{
		get
		{
			return Original.nowLvExp;
		}
	}

	/// <summary>
	/// Experience still needed for the next level: nextExp 300 and totalExp 250 give 50. It returns
	/// 0 only when nowLv exceeds maxLv; at nowLv equal to maxLv the subtraction still runs.
	/// </summary>
	public int getNextRestExp()
	{
		if (nowLv > maxLv)
		{
			return 0;
		}

		return nextExp - totalExp;
	}

	/// <summary>
	/// Experience gained within the current level: totalExp 250 and nowExp 200 give 50.
	/// </summary>
	public int getNextTotalExp()
	{
		if (nowLv > maxLv)
		{
			return 0;
		}

		return totalExp - nowExp;
	}

	/// <summary>
	/// Size of the current level's experience band: nextExp 300 and nowExp 200 give 100.
	/// </summary>
	public int getNextMaxExp(int no)
	{
    if (nowLv > maxLv)
		{
			return 0;
		}

		return nextExp - nowExp;
	}

	/// <summary>
	/// Scans the ten deck slots and stops at the first one holding a positive order.
	/// </summary>
	public bool IsInAnyDeck()
	{
		for (int deckNoIndex = 0; deckNoIndex < 10; ++deckNoIndex)
		{
			if (getDeckOrder(deckNoIndex) > 0)
			{
				return true;
			}
		}
		return false;
	}

	public bool IsSettableFavorite { get; set; }

	public bool IsSelected { get; set; }

	/// <summary>
	/// Adding the same cell twice is ignored, so each change redraws a cell once.
	/// </summary>
	public void EntryRefreshCharaOnUpdateSmallTex(InventoryCardCell cell)
	{
		if (m_inventoryCells.Contains(cell) == true)
		{
			return;
		}

		m_inventoryCells.Add(cell);
	}

	/// <summary>
	/// Walks backward so that dropping null or destroyed cells during the loop does not skip the
	/// entries still to visit.
	/// </summary>
	private void OnRefreshChara()
	{
		for (int cellIndex = m_inventoryCells.Count - 1; cellIndex >= 0; -- cellIndex)
		{
			var cell = m_inventoryCells[cellIndex];
			if (cell == null)
			{
				m_inventoryCells.Remove(cell);
				continue;
			}

			cell.RefreshChara();
		}
	}
}
