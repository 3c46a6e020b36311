namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Hatch style, as stored in the file.
	/// </summary>
	public enum HatchStyle
	{
	}
}
