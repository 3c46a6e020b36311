namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Resolution units of a raster image definition, as stored in the file.
	/// </summary>
	public enum ImageResolutionUnits
	{
	}
}
