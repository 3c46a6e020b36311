namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Combined text alignment: the horizontal value, plus 6 for top, 9 for middle or 12 for bottom.
	/// </summary>
	public enum Alignment
	{
		Left = 0
	}
}
