namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Shade plot mode of a plot setting, as stored in the file.
	/// </summary>
	public enum ShadePlotMode
	{
	}
}
