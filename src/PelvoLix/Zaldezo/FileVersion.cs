namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// DWG file format version of a drawing; the release members are ordered, so later releases compare greater.
	/// </summary>
	public enum FileVersion
	{
		Invalid = -1,
		None = 0,
		/// <summary>
		/// AutoCAD 2000 format (AC1015).
		/// </summary>
		R15 = 1,
		/// <summary>
		/// AutoCAD 2004 format (AC1018).
		/// </summary>
		R18 = 2,
		/// <summary>
		/// AutoCAD 2007 format (AC1021).
		/// </summary>
		R21 = 3,
		/// <summary>
		/// AutoCAD 2010 format (AC1024).
		/// </summary>
		R24 = 4,
		/// <summary>
		/// AutoCAD 2013 format (AC1027).
		/// </summary>
		R27 = 5
	}
}
