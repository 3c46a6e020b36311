namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Hatch pattern type, as stored in the file.
	/// </summary>
	public enum PatternType
	{
		UserDefined = 0
	}
}
