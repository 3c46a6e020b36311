namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Orthographic view type of a view or viewport, as stored in the file.
	/// </summary>
	public enum OrthographicViewType
	{
		/// <summary>
		/// Not orthographic.
		/// </summary>
		None = 0
	}
}
