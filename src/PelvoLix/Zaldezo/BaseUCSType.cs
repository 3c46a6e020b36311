namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Base UCS of an orthographic view: none, the world coordinate system or a named UCS.
	/// </summary>
	public enum BaseUCSType
	{
		None = 0,
		World = 1,
		UCS = 2
	}
}
