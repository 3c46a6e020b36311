namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Render mode of a viewport, as stored in the file.
	/// </summary>
	public enum RenderMode
	{
	}
}
