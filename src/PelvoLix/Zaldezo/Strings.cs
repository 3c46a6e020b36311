namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Exception messages of the block list.
	/// </summary>
	internal static class Strings
	{
		/// <summary>
		/// No block has the unique id or the name that was looked up.
		/// </summary>
		public const string ObjectNotFoundKeyNotFound = "Object not found: key not found.";

		/// <summary>
		/// More than one block has the name that was looked up.
		/// </summary>
		public const string SeveralObjectsFoundWithSameName = "Several objects found with the same name.";
	}
}
