namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Paper units of a plot setting, as stored in the file.
	/// </summary>
	public enum PlotPaperUnits
	{
	}
}
