namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// The two-bit plot-style flag of an entity.
	/// </summary>
	public enum EntityFlags
	{
		/// <summary>
		/// Plot style by layer.
		/// </summary>
		None = 0,
		/// <summary>
		/// Plot style by block.
		/// </summary>
		Custom = 1,
		/// <summary>
		/// A plot style handle follows.
		/// </summary>
		HandlePresent = 3
	}
}
