namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Line spacing style of multiline text, as stored in the file.
	/// </summary>
	public enum LineSpacingStyle
	{
	}
}
