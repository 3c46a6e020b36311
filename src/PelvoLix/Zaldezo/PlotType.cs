namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Plot area type of a plot setting, as stored in the file.
	/// </summary>
	public enum PlotType
	{
	}
}
