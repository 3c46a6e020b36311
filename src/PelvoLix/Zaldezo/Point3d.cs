using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Point [x, y, z].
	/// </summary>
	public class Point3d
	{
		/// <summary>
		/// Initializes a new instance of the Point3d class.
		/// </summary>
		public Point3d()
			: base()
		{ }

		/// <summary>
		/// Initializes a new instance of the Point3d class defining the coordinates of the point.
		/// </summary>
		/// <param name="X">The X coordinate of the point.</param>
		/// <param name="Y">The Y coordinate of the point.</param>
		/// <param name="Z">The Z coordinate of the point.</param>
		public Point3d(double X, double Y, double Z)
		{
			this.x = X;
			this.y = Y;
			this.z = Z;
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

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		double z;
		/// <summary>
		/// The Z coordinate value.
		/// </summary>
		public double Z
		{
			get { return this.z; }
			set { this.z = value; }
		}

		/// <summary>
		/// Same layout as the two-value text, with an extra separator and the Z value before the
		/// closing text.
		/// </summary>
		public override string ToString()
		{
			string point = StringLookup.GetString(-704700520) + this.x.ToString(StringLookup.GetString(-704700532)) + StringLookup.GetString(-704700537) + this.y.ToString(StringLookup.GetString(-704700532)) + StringLookup.GetString(-704701353) + this.z.ToString(StringLookup.GetString(-704700532)) + StringLookup.GetString(-704700550);
			return point;
		}
	}
}
