namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Vertical text alignment, as stored in the file.
	/// </summary>
	public enum VerticalAlignment
	{
		Baseline = 0,
		Bottom = 1,
		Middle = 2,
		Top = 3
	}
}
