namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Names that the DWG format reserves.
	/// </summary>
	internal static class AutoCAD
	{
		/// <summary>
		/// The names of the standard linetypes that every drawing holds in its linetype table.
		/// Linetype lookups by name are not case-sensitive.
		/// </summary>
		internal static class LineType
		{
			/// <summary>
			/// The linetype of an entity that takes its layer's linetype.
			/// </summary>
			public const string ByLayer = "ByLayer";

			/// <summary>
			/// The linetype of an entity that takes the linetype of the block reference it is drawn in.
			/// </summary>
			public const string ByBlock = "ByBlock";

			/// <summary>
			/// The solid linetype.
			/// </summary>
			public const string Continuous = "Continuous";
		}
	}
}
