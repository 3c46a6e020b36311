namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Plot rotation of a plot setting, as stored in the file.
	/// </summary>
	public enum PlotRotation
	{
	}
}
