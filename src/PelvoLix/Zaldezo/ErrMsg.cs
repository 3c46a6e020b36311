namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Exception messages of the dictionary.
	/// </summary>
	internal static class ErrMsg
	{
		/// <summary>
		/// The dictionary holds no entry under the key that was looked up.
		/// </summary>
		public const string DIC_KEY_NOT_FOUND = "Dictionary key not found.";
	}
}
