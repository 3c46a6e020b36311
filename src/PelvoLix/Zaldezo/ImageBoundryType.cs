namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Clip boundary type of a raster image.
	/// </summary>
	public enum ImageBoundryType
	{
	}
}
