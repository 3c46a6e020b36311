namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Colour index of an entity colour; indices without a name pass through as numbers.
	/// </summary>
	public enum EntityColor
	{
		ByBlock = 0,
		Red = 1,
		Yellow = 2,
		Green = 3,
		Cyan = 4,
		Blue = 5,
		Magenta = 6,
		White = 7,
		ByLayer = 256,
	}
}
