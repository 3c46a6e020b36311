namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Colour index of an entity colour.
	/// </summary>
	public enum EntityColor
	{
	}
}
