namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Horizontal text alignment, as stored in the file.
	/// </summary>
	public enum HorizontalAlignment
	{
		Left = 0
	}
}
