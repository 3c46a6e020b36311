namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Whether a viewport's UCS is a named UCS or held unnamed in the viewport.
	/// </summary>
	public enum UCSType
	{
		Unnamed = 0,
		Named = 1
	}
}
