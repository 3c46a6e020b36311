namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Exception messages of the text style list.
	/// </summary>
	internal static class Res
	{
		/// <summary>
		/// No text style has the unique id that was looked up.
		/// </summary>
		public const string TextStyleItemByUniqueIdExceptionMessage = "No text style has this unique id.";

		/// <summary>
		/// No text style has the name that was looked up.
		/// </summary>
		public const string SearchKeyNotFound = "Search key not found.";

		/// <summary>
		/// More than one text style has the name that was looked up.
		/// </summary>
		public const string TextStyleDuplicateKeyException = "More than one text style has this name.";
	}
}
