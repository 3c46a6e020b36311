using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Point [x, y (z defaulted to 0.0)].
	/// </summary>
	public class Point2d
	{
		/// <summary>
		/// Initializes a new instance of the Point2d class.
		/// </summary>
		public Point2d()
			: base()
		{ }

		/// <summary>
		/// Initializes a new instance of the Point2d class defining the coordinates of the point.
		/// </summary>
		/// <param name="X">The X coordinate of the point.</param>
		/// <param name="Y">The Y coordinate of the point.</param>
		public Point2d(double X, double Y)
		{
			this.x = X;
			this.y = Y;
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		double x;
		/// <summary>
		/// The X coordinate value.
		/// </summary>
		public double X
		{
			get { return this.x; }
			set { this.x = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		double y;
		/// <summary>
		/// The Y coordinate value.
		/// </summary>
		public double Y
		{
			get { return this.y; }
			set { this.y = value; }
		}

		/// <summary>
		/// Builds the text from lookup strings with the same number format for both coordinates;
		/// the format text comes from the lookup, not from the current culture default.
		/// </summary>
		public override string ToString()
		{
			string point = StringLookup.GetString(-704700520) + this.x.ToString(StringLookup.GetString(-704700532)) + StringLookup.GetString(-704700537) + this.y.ToString(StringLookup.GetString(-704700532)) + StringLookup.GetString(-704700550);
			return point;
		}
	}
}
