namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Kind of a hatch boundary segment; line to spline carry the DWG edge type numbers.
	/// </summary>
	public enum SegmentType
	{
		HatchLineSegment = 1,
		HatchCircularArcSegment = 2,
		HatchEllipticalArcSegment = 3,
		HatchSplineSegment = 4,
		HatchPolylineSegment = 5
	}
}
