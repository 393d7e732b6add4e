//カードの属性 (Consts.ATTR_F/W/T)。RewardCardが枠を選ぶ
public class eElement
{
	/// <summary>
	/// These alias the Consts attribute values, so each compares equal to its Consts counterpart.
	/// </summary>
	public const int ELEMENT_EYE = Consts.ATTR_F;
	public const int ELEMENT_HORN = Consts.ATTR_W;
	public const int ELEMENT_TAIL = Consts.ATTR_T;
}
