//カード関連の定数
public class Const
{
	//レアリティ (Consts.RARITYと同じ値)
	public enum CardTypeCardRarity
	{
		SS = (int)Consts.RARITY.SS,
	}
}
