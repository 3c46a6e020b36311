namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// How a spline is defined, from the spline scenario flag.
	/// </summary>
	public enum SplineType
	{
		ControlPoints = 1,
		FitPoints = 2
	}
}
