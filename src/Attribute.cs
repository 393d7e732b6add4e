//属性 (Consts.ATTR_F/W/T)
public enum Attribute
{
	/// <summary>
	/// Each member equals its Consts attribute number, so casts both ways keep the value.
	/// </summary>
	Fire = Consts.ATTR_F,
	Water = Consts.ATTR_W,
	Thunder = Consts.ATTR_T,
}
