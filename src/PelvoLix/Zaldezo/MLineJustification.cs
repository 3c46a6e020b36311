namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Justification of a multiline, as stored in the file.
	/// </summary>
	public enum MLineJustification
	{
	}
}
