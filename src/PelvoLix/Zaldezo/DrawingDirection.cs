namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Drawing direction of multiline text, as stored in the file.
	/// </summary>
	public enum DrawingDirection
	{
	}
}
