namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Path type of a leader.
	/// </summary>
	public enum LeaderType
	{
	}
}
