namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// The extended data keys under which a drawing stores an entity's dimension style overrides:
	/// in the data of the ACAD application, a 1000 string "DSTYLE", then a 1002 "{" that opens the
	/// list of group code and value pairs, closed by a 1002 "}".
	/// </summary>
	internal static class Str
	{
		/// <summary>
		/// The registered application name of the overrides' extended data.
		/// </summary>
		public const string AcadTable = "ACAD";

		/// <summary>
		/// The 1000 string that marks the dimension style overrides.
		/// </summary>
		public const string CdrDimension = "DSTYLE";

		/// <summary>
		/// The 1002 control string that opens the list of overrides.
		/// </summary>
		public const string MultipleEntryPointer = "{";
	}
}
