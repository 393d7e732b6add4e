//合成・進化後のカード (json2UserDeckで読む)
public class ComposedCardData : UserDeckData
{
	/// <summary>
	/// Adds no members; every field and all parsing come from UserDeckData.
	/// </summary>
	public ComposedCardData()
	{
	}
}
