/*
 * Holds one elliptical arc of a hatch boundary: a center, an end point, a radius ratio, start and
 * end angles and a winding direction. The internal setters fill each field independently, and the
 * properties only read them, so an unset field keeps its default. The two point setters each
 * combine a 2D point with a separate elevation for Z.
 */
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
	public class HatchEllipticalArcSegment : HatchPathSegment
	{

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Point3d center;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Point3d endPoint;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double radiusRatio;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double startAngle;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double endAngle;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool isCounterClockwise;

		/// <summary>
		/// Writes the inherited type tag, because the base constructor leaves it unset.
		/// </summary>
		internal HatchEllipticalArcSegment()
		{
			this.segmentType = SegmentType.HatchEllipticalArcSegment;
		}

		#region Properties

		public Point3d Center
		{
			get
			{
				return this.center;
			}
		}
		public Point3d EndPoint
		{
			get
			{
				return this.endPoint;
			}
		}
		public double RadiusRatio
		{
			get
			{
				return this.radiusRatio;
			}
		}
		public double StartAngle
		{
			get
			{
				return this.startAngle;
			}
		}
		public double EndAngle
		{
			get
			{
				return this.endAngle;
			}
		}
		public bool IsCounterClockwise
		{
			get
			{
				return this.isCounterClockwise;
			}
		}

		#endregion

		#region Internals

		/// <summary>
		/// For example, point (1, 4) with elevation 0 gives (1, 4, 0). Only the elevation argument
		/// sets Z.
		/// </summary>
		internal void SetCenter(Point2d point, double elevation)
		{
			this.center = new Point3d();
			this.center.X = point.X;
			this.center.Y = point.Y;
			this.center.Z = elevation;
		}

		/// <summary>
		/// Built the same way as the center, from a 2D point plus an elevation. The two calls can
		/// receive different elevations, so their Z values need not match.
		/// </summary>
		internal void SetEndPoint(Point2d point, double elevation)
		{
			this.endPoint = new Point3d();
			this.endPoint.X = point.X;
			this.endPoint.Y = point.Y;
			this.endPoint.Z = elevation;
		}

		/// <summary>
		/// Stored without a range check.
		/// </summary>
		internal void SetRadiusRatio(double value)
		{
			this.radiusRatio = value;
		}

		internal void SetStartAngle(double value)
		{
			this.startAngle = value;
		}

		internal void SetEndAngle(double value)
		{
			this.endAngle = value;
		}

		/// <summary>
		/// Zero gives false and any other integer gives true. For example, 2 counts as
		/// counter-clockwise.
		/// </summary>
		internal void SetCounterClockwise(int value)
		{
			if (value == 0)
			{
				this.isCounterClockwise = false;
				return;
			}
			this.isCounterClockwise = true;
		}

		#endregion

	}
}
