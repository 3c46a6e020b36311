namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Curve type of a 2D polyline.
	/// </summary>
	public enum PolylineType
	{
	}
}
