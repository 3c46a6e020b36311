namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// How a name or type list filters a selection.
	/// </summary>
	public enum FilterMethod
	{
		/// <summary>
		/// The list is ignored and everything is returned.
		/// </summary>
		ReturnAll = 0,
		/// <summary>
		/// Only items in the list are returned.
		/// </summary>
		Inclusive = 1,
		/// <summary>
		/// Items in the list are left out.
		/// </summary>
		Exclusive = 2
	}
}
