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

	//表示中のカード番号 (CardManagerのカード情報の番号。0は空き)
	private int index;

	public static void SetImageSize(string imgName, int imageSizeType)
	{
		if (!string.IsNullOrEmpty(imgName)) {
			imageSizes[imgName] = imageSizeType;
		}
	}

	//"card/<サイズ>/<名前>.png"。サイズの分からない名前はsmall
	public static string GetImagePath(string imgName)
	{
		int size;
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

	public void setup(int index)
	{
		this.index = index;
	}

	public int getIndex()
	{
		return index;
	}
}
