/*
 * Builds card image paths and drives one card icon in the card list. The static part records each
 * image name's size type as CardData parses it; GetImagePath uses that type to build
 * "card/<size>/<name>.png". An instance is bound by setup to one card number of CardManager's card
 * info, with 0 meaning an empty slot. From the manager it reads the texture, frame, level and NEW
 * flag, and records shown NEW cards in manager.m_shownNewCardIds. A tap is routed to the manager's
 * drop method for the current mode, the same as dropping the card there.
 */
using System.Collections.Generic;
using UnityEngine;

//カード一覧のカードアイコン、およびカード画像のパスと枠
public class Cards : MonoBehaviour
{
	//属性ビット (Consts.CARD_ATTR_BIT_*)
	public enum CardAttribute
	{
		FIRE = Consts.CARD_ATTR_BIT_F,
		WATER = Consts.CARD_ATTR_BIT_W,
		WOOD = Consts.CARD_ATTR_BIT_T,
	}

	//RequestImageActionの IMGSIZEDIR と同じ順
	private static readonly string[] IMAGE_DIR = { "small", "middle", "big", "middle2" };

	//カードデータから分かった画像名ごとのサイズ種別 (CardData.IMAGE_*)
	private static Dictionary<string, int> imageSizes = new Dictionary<string, int>();

	public exSprite     CardBody;
	public GameObject   CardChara;
	public exSpriteFont exText_lv;
	public GameObject   CardIconNew;

	//表示中のカード番号 (CardManagerのカード情報の番号。0は空き)
	private int index;

	public static void SetImageSize(string imgName, int imageSizeType)
	{
		if (!string.IsNullOrEmpty(imgName)) {
			// Empty or null names are not stored, and a later call for the same name replaces its
			// type.
			imageSizes[imgName] = imageSizeType;
		}
	}

	//"card/<サイズ>/<名前>.png"。サイズの分からない名前はsmall
	public static string GetImagePath(string imgName)
	{
		int size;
		// An unregistered name falls back to small; for example "abc" gives "card/small/abc.png".
		// A null name also takes small, and because null concatenates as empty text the path
		// becomes "card/small/.png".
		if (imgName == null || !imageSizes.TryGetValue(imgName, out size)) {
			size = CardData.IMAGE_SMALL;
		}
		return "card/" + IMAGE_DIR[size] + "/" + imgName + ".png";
	}

	//エクストラカードの絵 (middle2)
	public static string GetExtraImagePath(string middleImg)
	{
		return "card/" + IMAGE_DIR[CardData.IMAGE_MIDDLE2] + "/" + middleImg + ".png";
	}

	//属性に合った枠に差し替える
	public static void ReplaceFrame(exSprite sprite, int attr, int rarity)
	{
		sprite.SetSprite(sprite.atlas, sprite.atlas.GetIndexByName(Utils.GetFrameName(attr, rarity)));
		sprite.Commit();
	}

	public void initialize()
	{
		index = 0;
	}

	//カード部品と同じく、オブジェクト名は表示中のカード番号。0は空き枠 (絵・枠・レベルなし)
	public void setup(int index)
	{
		this.index = index;
		gameObject.name = index.ToString();
		CardManager manager = EL_Singleton<CardManager>.GetInstance();
		CardChara.SetActive(index != 0);
		CardBody.gameObject.SetActive(index != 0);
		// The NEW flag is read and shown even for slot 0, before the early return below.
		bool isNew = manager.getCardsNEWs(index) == 1;
		CardIconNew.SetActive(isNew);
		exText_lv.text = (index != 0) ? manager.getCardsLVs(index).ToString() : string.Empty;
		exText_lv.Commit();
		if (index == 0) {
			return;
		}
		CardChara.renderer.material.mainTexture = manager.GetTexture2D(index, 0);
		ReplaceFrame(CardBody, manager.GetCardsTypes(index), manager.GetCardsRaritys(index));
		//NEWを見せたカードは画面を閉じる時にサーバへ送る
		int id = manager.GetCardsUniqueID(index);
		// The Contains check keeps each unique id in the list once, even when the same icon is set
		// up repeatedly.
		if (isNew && !manager.m_shownNewCardIds.Contains(id)) {
			manager.m_shownNewCardIds.Add(id);
		}
	}

	//タップ: いまのモードのドロップボックスへ落としたのと同じ (デッキは空いている最初の枠 NOSET_n へ)
	void OnCardsHit(EX2D_Button button)
	{
		CardManager manager = EL_Singleton<CardManager>.GetInstance();
		// Taps are ignored on empty slots, while the manager locks touch, or while a submit-back
		// is pending.
		if (index == 0 || manager.isTouchLocked() || manager.GetIsSubmitBack()) {
			return;
		}
		string name = index.ToString();
		switch (manager.GetMode()) {
		case CardManager.CARD_MODE_SETDECK:
			// The deck slots NOSET_0 to NOSET_4 are searched in order, and the first one found
			// receives the card as slot i + 1, counting from 1. If none exists, the tap does
			// nothing.
			for (int i = 0; i < 5; i++) {
				if (GameObject.Find("NOSET_" + i) != null) {
					manager.DropBoxDeckCardSet(transform.position, name, i + 1);
					break;
				}
			}
			break;
		case CardManager.CARD_MODE_MIX:
			manager.DropBoxMixCardSet(transform.position, name);
			break;
		case CardManager.CARD_MODE_EVOL:
			manager.DropBoxEvolCardSet(name);
			break;
		case CardManager.CARD_MODE_SELL:
			manager.DropBoxSellCardSet(transform.position, name);
			break;
		}
	}

	public int getIndex()
	{
		return index;
	}
}
