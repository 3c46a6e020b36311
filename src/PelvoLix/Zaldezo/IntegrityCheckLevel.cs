namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// How much checksum and CRC validation is done while reading; None (0) skips all checks.
	/// </summary>
	public enum IntegrityCheckLevel
	{
		None = 0,
		Deep = 1
	}
}
