namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// How a backup is made when a drawing is saved.
	/// </summary>
	public enum BackupMethod
	{
		None = 0
	}
}
