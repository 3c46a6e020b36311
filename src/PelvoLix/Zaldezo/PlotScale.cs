namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Standard scale of a plot setting, as stored in the file.
	/// </summary>
	public enum PlotScale
	{
	}
}
