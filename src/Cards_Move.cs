/*
 * Builds the look of one card from its GameObject name, which must parse as an integer card
 * number. The number goes through CardManager.MixParamPurge to get the card index, and CardManager
 * then supplies the character texture, the attribute type, the rarity and the race for that card.
 * Start applies all four to the serialized sprites and renderer once, so a card shows whatever
 * CardManager reports when it is spawned.
 */
using UnityEngine;
/// <summary>
/// カードパーツクラス
/// </summary>
public class Cards_Move : MonoBehaviour
{
    public exSprite CardBody;
    public GameObject CardChara;
    private GameObject MoveCard;
    public exSprite CardIconRarity;
    public exSprite EvolStampIcon;
    private GameObject cardsCover;


    /// <summary>
    /// 属性枠のガワ変更関数
    /// </summary>
    /// <param name="sprite"></param>
    /// <param name="attr"></param>
    public static void ReplaceFrame(exSprite sprite, int attr)
    {
        string filename = string.Empty;
        switch (attr)
        {
            case 0: filename = "own_frame3"; break;
            case 1: filename = "own_frame1"; break;
            case 2: filename = "own_frame2"; break;
            default: break;
        }

        int index = sprite.atlas.GetIndexByName(filename);
        sprite.SetSprite(sprite.atlas, index);
        sprite.Commit();
    }


    /// <summary>
    /// int.Parse throws a FormatException if the object's name is not a plain integer, and the same
    /// holds for GetCardIndex, so every Start step depends on the name.
    /// </summary>
    private int GetCardType()
    {
        string cardIndex = this.gameObject.name;
        int index = int.Parse(cardIndex);
        int type = EL_Singleton<CardManager>.GetInstance().GetCardsTypes(EL_Singleton<CardManager>.GetInstance().MixParamPurge(index));

        return type;
    }

    private int GetCardIndex()
    {
        string cardIndex = this.gameObject.name;
        int index = int.Parse(cardIndex);

        return EL_Singleton<CardManager>.GetInstance().MixParamPurge(index);
    }

    private string GetCardIndexString()
    {
        string cardIndex = this.gameObject.name;

        return cardIndex;
    }

    private void SetCardImage()
    {
        // GetCardIndex has already run MixParamPurge once, and this line passes its result through
        // MixParamPurge again before fetching texture slot 0.
        int index = GetCardIndex();
        Texture2D cardBitmap = EL_Singleton<CardManager>.GetInstance().GetTexture2D(EL_Singleton<CardManager>.GetInstance().MixParamPurge(index), 0);
        CardChara.renderer.material.mainTexture = cardBitmap;
    }

    private int getCardRarity()
    {
        int cardIndex = GetCardIndex();
        int rarity = EL_Singleton<CardManager>.GetInstance().GetCardsRaritys(cardIndex);

        return rarity;
    }

    private void setEX2DIndex(exSprite sprite, string filename)
    {
        // When CardManager reports no card for this index, the sprite is left exactly as it is:
        // neither reskinned nor hidden.
        if (!EL_Singleton<CardManager>.GetInstance().GetIsNoCard(GetCardIndex()))
        {
            // An empty name, as getRarityFileName returns for unmapped rarities, hides the sprite
            // instead of looking the name up in the atlas.
            if (filename != string.Empty)
            {
                sprite.SetSprite(sprite.atlas, sprite.atlas.GetIndexByName(filename));
                sprite.Commit();
            }
            else
            {
                sprite.enabled = false;
                sprite.Commit();
            }
        }
    }

    /// <summary>
    /// Maps rarity 1 to 8 to the atlas names from rare_C up to rare_SS, for example 4 gives
    /// rare_Bplus; any other rarity returns empty so the rarity icon is hidden.
    /// </summary>
    private string getRarityFileName()
    {
        string filename = string.Empty;

        if (getCardRarity() == 1)
        {
            filename = "rare_C";
        }
        else if (getCardRarity() == 2)
        {
            filename = "rare_Cplus";
        }

        else if (getCardRarity() == 3)
        {
            filename = "rare_B";
        }

        else if (getCardRarity() == 4)
        {
            filename = "rare_Bplus";
        }

        else if (getCardRarity() == 5)
        {
            filename = "rare_A";
        }

        else if (getCardRarity() == 6)
        {
            filename = "rare_Aplus";
        }

        else if (getCardRarity() == 7)
        {
            filename = "rare_S";
        }

        else if (getCardRarity() == 8)
        {
            filename = "rare_SS";
        }
        else
        {
            filename = string.Empty;
        }

        return filename;
    }


    /// <summary>
    /// The evolution stamp is shown only for race 1; race 0 and every other value hide it, and a
    /// no-card index leaves it untouched.
    /// </summary>
    private void SetEX2DEvolStampIcon()
    {
        if (!EL_Singleton<CardManager>.GetInstance().GetIsNoCard(GetCardIndex()))
        {
            if (EL_Singleton<CardManager>.GetInstance().GetCardsRace(GetCardIndex()) == 0)
            {
                EvolStampIcon.enabled = false;
                EvolStampIcon.Commit();
            }
            else if (EL_Singleton<CardManager>.GetInstance().GetCardsRace(GetCardIndex()) == 1)
            {
                EvolStampIcon.enabled = true;
                EvolStampIcon.Commit();
            }
            else
            {
                EvolStampIcon.enabled = false;
                EvolStampIcon.Commit();
            }
        }
    }


    /// <summary>
    /// Each step parses the object name on its own, so all of them need the name set to the card
    /// number before Start runs.
    /// </summary>
    private void Start()
    {
        SetCardImage();
        SetCardFrame();
        SetEX2DEvolStampIcon();
        setEX2DIndex(CardIconRarity, getRarityFileName());
    }

    private void Update()
    {
    }




    private void SetCardFrame()
    {
        ReplaceFrame(CardBody, GetCardType());
    }

    private void Close()
    {
        Destroy(this.gameObject);
    }

}
