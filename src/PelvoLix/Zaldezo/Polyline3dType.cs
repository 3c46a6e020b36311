namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Curve type of a 3D polyline.
	/// </summary>
	public enum Polyline3dType
	{
	}
}
