/*
 * Decodes an ellipse or elliptical-arc entity from a binary record and exposes its geometry as
 * read-only properties. ReadFromBytes picks one of two readers by file version. Each reader
 * decodes the record header, the shared entity data, the center, major axis, normal, radius ratio
 * and two angles, in stream order. From these it derives the minor axis, both radii, the closed
 * flag and the start and end points, then seeks to the handle section and reads the handles. Area
 * and the derived properties stay at their defaults until a successful ReadFromBytes.
 */
using System;
using System.Diagnostics;
namespace PelvoLix.Zaldezo
{
	public class Ellipse : DrawingEntity
	{
		#region fields
		[System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private		Point3d center;

		[System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private		Point3d normal;

		[System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private		double radiusRatio;

		[System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private		double startAngle;

		[System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private		double endAngle;

		/// <summary>
		/// Offset from the center rather than an absolute point: the readers add it to the center
		/// to find the end of the major axis.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private		Point3d majorAxis;

		[System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private		Point3d minorAxis;

		/// <summary>
		/// Planar length of majorAxis. Its Z is ignored because both points are passed to
		/// Distance3D with Z set to 0.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private		double majorRadius;

		[System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private		double minorRadius;

		/// <summary>
		/// Set by the readers from the angle sweep, and can be overridden through SetClosed. Area
		/// and the end point depend on it.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private		bool closed;

		/// <summary>
		/// Not stored in the record; the readers compute it from the center, radii, start angle and
		/// the rotation of the major axis.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private		Point3d startPoint;

		[System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private		Point3d endPoint;

		#endregion

		#region constructors

		/// <summary>
		/// Base constructor
		/// </summary>
		internal Ellipse(Drawing	drawing) : base(drawing)
		{
			base.objectKind = ObjectType.Ellipse;
		}

		internal	bool	GetClosed()
		{
			return this.closed;
		}

		/// <summary>
		/// Changes only the flag. The endPoint computed during reading is left as it was, but Area
		/// switches formula on the next call.
		/// </summary>
		internal	void	SetClosed(bool	value)
		{
			this.closed = value;
		}

		#endregion

		#region public properties
		
		/// <summary>
		/// Area
		/// </summary>
		public	double	Area
		{
			get
			{
				GeometryCalculator	calculator ;
				double	area ;
				// A closed ellipse uses the full-ellipse formula π·a·b; for example, radii 4 and 1
				// give about 12.566.
				if (this.closed)
				{
					area = Math.PI * this.majorRadius * this.minorRadius ;
					return area ;
				}
				// An open arc is approximated as a circle whose radius is the geometric mean of
				// the two radii; radii 4 and 1 give radius 2.
				double	radius = Math.Sqrt(this.majorRadius * this.minorRadius) ;
				double	sweep = this.endAngle - this.startAngle ;
				// Wraps a sweep that crosses zero. Start 5.5 and end 0.5 give -5.0, which becomes
				// about 1.283 after adding 2π.
				if (sweep < 0.0)
				{
					sweep += Math.PI * 2.0 ;
				}
				calculator = new	GeometryCalculator() ;
				area = calculator.CircularSegmentArea(sweep, radius) ;
				calculator = null ;
				return area ;
			}
		}

		/// <summary>
		/// Center
		/// </summary>
		public	Point3d	Center
		{
			get
			{
				return this.center ;
			}
		}

		/// <summary>
		/// Normal axis direction
		/// </summary>
		public	Point3d	Normal
		{
			get
			{
				return this.normal ;
			}
		}

		/// <summary>
		/// Radius ratio
		/// </summary>
		public	double	RadiusRatio
		{
			get
			{
				return this.radiusRatio ;
			}
		}

		/// <summary>
		/// Start angle
		/// </summary>
		public	double	StartAngle
		{
			get
			{
				return this.startAngle ;
			}
		}

		/// <summary>
		/// End angle
		/// </summary>
		public	double	EndAngle
		{
			get
			{
				return this.endAngle ;
			}
		}

		/// <summary>
		/// Vector to specify a major axis
		/// </summary>
		public	Point3d	MajorAxis
		{
			get
			{
				return this.majorAxis ;
			}
		}

		/// <summary>
		/// Vector to specify a minor axis
		/// </summary>
		public	Point3d	MinorAxis
		{
			get
			{
				return this.minorAxis ;
			}
		}

		/// <summary>
		/// Major radius
		/// </summary>
		public	double	MajorRadius
		{
			get
			{
				return this.majorRadius ;
			}
		}

		/// <summary>
		/// Minor radius
		/// </summary>
		public	double	MinorRadius
		{
			get
			{
				return this.minorRadius ;
			}
		}

		/// <summary>
		/// Start Point
		/// </summary>
		public	Point3d	StartPoint
		{
			get
			{
				return this.startPoint ;
			}
		}

		/// <summary>
		/// End Point
		/// </summary>
		public	Point3d	EndPoint
		{
			get
			{
				return this.endPoint ;
			}
		}
		#endregion
		#region internal members

		internal override void ReadFromBytes(byte[] data, FileVersion version)
		{
			// R15, R18 and R21 share the older layout; R24 and R27 use Read2010. Any other version
			// reads nothing and leaves every field at its default.
			if (version == FileVersion.R15)
			{
				this.ReadPre2010(data) ;
			}
			else
			{
				if (version == FileVersion.R18)
				{
					this.ReadPre2010(data) ;
				}
				else if (version == FileVersion.R21)
				{
					this.ReadPre2010(data) ;
				}
				else if (version == FileVersion.R24)
				{
					this.Read2010(data) ;
				}
				else if (version == FileVersion.R27)
				{
					this.Read2010(data) ;
				}
			}
		}
		#endregion
		#region private methods

		private	void	ReadPre2010(byte[]	data)
		{
			BitStream	 reader = new 	BitStream(data) ;
			int 	startBit ;
			// The stream is sequential, so these header reads must come first. startBit receives
			// the bit length of the size field and, together with handleOffset, later locates the
			// handle section.
			reader.ReadCompactInt32WithLength(out startBit) ;
			reader.ReadCompactSmallInt() ;
			int 	handleOffset = reader.ReadInt32() ;
			// Shared entity data precedes the ellipse-specific values. The geometry reads below
			// depend on the reader being left exactly past it.
			this.ReadEntity(reader) ;
			this.center = reader.ReadPoint3dDouble() ;
			this.majorAxis = reader.ReadPoint3dDouble() ;
			this.normal = reader.ReadPoint3dDouble() ;
			this.radiusRatio = reader.ReadDoubleTagged() ;
			this.minorAxis = new	Point3d() ;
			// The minor axis is the major axis turned a quarter turn, (-y, x), and scaled by the
			// ratio. Major axis (2, 0) with ratio 0.5 gives (0, 1). Z is taken from the center,
			// not from the axis.
			this.minorAxis.X = this.majorAxis.Y * this.radiusRatio * -1.0 ;
			this.minorAxis.Y = this.majorAxis.X * this.radiusRatio ;
			this.minorAxis.Z = this.center.Z ;
			GeometryCalculator	calculator = new 	GeometryCalculator() ;
			Point2d	axisEnd = new	Point2d() ;
			axisEnd.X = this.center.X + this.majorAxis.X ;
			axisEnd.Y = this.center.Y + this.majorAxis.Y ;
			// Major axis (3, 4) gives a major radius of 5; with ratio 0.5 the minor radius is 2.5.
			double	majorLength = calculator.Distance3D(this.center.X, this.center.Y, 0.0, axisEnd.X, axisEnd.Y, 0.0) ;
			this.majorRadius = majorLength ;
			this.minorRadius = majorLength * this.radiusRatio ;
			axisEnd = null ;
			calculator = null ;
			this.startAngle = reader.ReadDoubleTagged() ;
			this.endAngle = reader.ReadDoubleTagged() ;
			double	sweep = this.endAngle - this.startAngle ;
			// A sweep above 6.28 radians, just under 2π, counts as a full ellipse. Start 0 and end
			// 6.2832 is closed; start 0 and end 6.2 is open.
			if (sweep > 6.28)
			{
				this.closed = true ;
			}
			else
			{
				this.closed = false ;
			}
			Point3d	unrotated ;
			unrotated = new	Point3d() ;
			// The point is first placed on an axis-aligned ellipse, measured from the center in
			// the negative direction, and is then rotated around the center below.
			unrotated.X = this.center.X - Math.Cos(this.startAngle) * this.majorRadius ;
			unrotated.Y = this.center.Y - Math.Sin(this.startAngle) * this.minorRadius ;
			unrotated.Z = this.center.Z ;
			// The quadrant of the major axis picks the rotation. Axis (2, 0) gives atan 0 and
			// takes the third branch, so rotation is π. An X of 0 makes the ratio infinite, so
			// atan gives π/2. When both components are ≤ 0, no branch matches and the absolute
			// value is kept.
			double	rotation = Math.Abs(Math.Atan(this.majorAxis.Y / this.majorAxis.X)) ;
			if (this.majorAxis.X > 0.0 && this.majorAxis.Y > 0.0)
			{
				rotation = Math.PI + rotation ;
			}
			else if (this.majorAxis.X <= 0.0 && this.majorAxis.Y > 0.0)
			{
				rotation = 1.5 * Math.PI + Math.PI / 2 - rotation ;
			}
			else if (this.majorAxis.X > 0.0 && this.majorAxis.Y <= 0.0)
			{
				rotation = Math.PI - rotation ;
			}
			Point3d	rotated = new	Point3d() ;
			// Standard 2D rotation about the center. With center (0, 0), major radius 2, start
			// angle 0 and rotation π, the unrotated point (-2, 0) becomes (2, 0), the end of the
			// major axis.
			rotated.X = this.center.X + (unrotated.X - this.center.X) * Math.Cos(rotation) - (unrotated.Y - this.center.Y) * Math.Sin(rotation) ;
			rotated.Y = this.center.Y + (unrotated.Y - this.center.Y) * Math.Cos(rotation) + (unrotated.X - this.center.X) * Math.Sin(rotation) ;
			rotated.Z = unrotated.Z ;
			this.startPoint = rotated ;
			unrotated = null ;
			// Only an open arc needs its own end point. The same unrotate-then-rotate steps are
			// applied to endAngle.
			if (!this.closed)
			{
				unrotated = new	Point3d() ;
				unrotated.X = this.center.X - Math.Cos(this.endAngle) * this.majorRadius ;
				unrotated.Y = this.center.Y - Math.Sin(this.endAngle) * this.minorRadius ;
				unrotated.Z = this.center.Z ;
				rotation = Math.Abs(Math.Atan(this.majorAxis.Y / this.majorAxis.X)) ;
				if (this.majorAxis.X > 0.0 && this.majorAxis.Y > 0.0)
				{
					rotation = Math.PI + rotation ;
				}
				else if (this.majorAxis.X <= 0.0 && this.majorAxis.Y > 0.0)
				{
					rotation = 1.5 * Math.PI + Math.PI / 2 - rotation ;
				}
				else if (this.majorAxis.X > 0.0 && this.majorAxis.Y <= 0.0)
				{
					rotation = Math.PI - rotation ;
				}
				rotated = new	Point3d() ;
				rotated.X = this.center.X + (unrotated.X - this.center.X) * Math.Cos(rotation) - (unrotated.Y - this.center.Y) * Math.Sin(rotation) ;
				rotated.Y = this.center.Y + (unrotated.Y - this.center.Y) * Math.Cos(rotation) + (unrotated.X - this.center.X) * Math.Sin(rotation) ;
				rotated.Z = unrotated.Z ;
				this.endPoint = rotated ;
				unrotated = null ;
			}
			else
			{
				// For a closed ellipse the end point is a separate object with the start point's
				// coordinates. Because Point3d is a reference type, this keeps later changes to
				// one point from showing in the other.
				this.endPoint = new	Point3d() ;
				this.endPoint.X = this.startPoint.X ;
				this.endPoint.Y = this.startPoint.Y ;
				this.endPoint.Z = this.startPoint.Z ;
			}
			// The geometry reads end wherever the entity data leaves the stream, so the reader is
			// repositioned from the header values before the handles are decoded.
			reader = this.SeekBitPosition(handleOffset, startBit, data) ;
			this.ReadHandles(reader) ;
		}

		private	void	Read2010(byte[]	data)
		{
			BitStream	 reader = new 	BitStream(data) ;
			int 	sizeLength ;
			// In this layout the header carries the object size in bytes and the handle-section
			// length in bits. Each read also reports how many bits its own field took.
			int 	objectSize = reader.ReadCompactInt32WithLength(out sizeLength) ;
			int 	handleLength ;
			int 	handleBits = (int)reader.ReadVarUInt64WithLength(out handleLength) ;
			// The handle section is found from the end of the object. An object of 40 bytes with
			// 64 handle bits gives a handle offset of 320 - 64 = 256.
			int 	startBit = sizeLength + handleLength ;
			int 	handleOffset = objectSize * 8 - handleBits ;
			// Read only to advance past a tagged value that sits between the header and the entity
			// data; its result is not kept.
			reader.ReadTaggedInt() ;
			this.ReadEntity(reader) ;
			this.center = reader.ReadPoint3dDouble() ;
			this.majorAxis = reader.ReadPoint3dDouble() ;
			this.normal = reader.ReadPoint3dDouble() ;
			this.radiusRatio = reader.ReadDoubleTagged() ;
			this.minorAxis = new	Point3d() ;
			this.minorAxis.X = this.majorAxis.Y * this.radiusRatio * -1.0 ;
			this.minorAxis.Y = this.majorAxis.X * this.radiusRatio ;
			this.minorAxis.Z = this.center.Z ;
			GeometryCalculator	calculator = new 	GeometryCalculator() ;
			Point2d	axisEnd ;
			axisEnd = new 	Point2d() ;
			axisEnd.X = this.center.X + this.majorAxis.X ;
			axisEnd.Y = this.center.Y + this.majorAxis.Y ;
			double	majorLength = calculator.Distance3D(this.center.X, this.center.Y, 0.0, axisEnd.X, axisEnd.Y, 0.0) ;
			this.majorRadius = majorLength ;
			this.minorRadius = majorLength * this.radiusRatio ;
			axisEnd = null ;
			calculator = null ;
			this.startAngle = reader.ReadDoubleTagged() ;
			this.endAngle = reader.ReadDoubleTagged() ;
			double	sweep = this.endAngle - this.startAngle ;
			// Same closed test as the older layout: a sweep above 6.28 radians means a full
			// ellipse.
			if (sweep > 6.28)
			{
				this.closed = true ;
			}
			else
			{
				this.closed = false ;
			}
			Point3d	unrotated ;
			unrotated = new	Point3d() ;
			unrotated.X = this.center.X - Math.Cos(this.startAngle) * this.majorRadius ;
			unrotated.Y = this.center.Y - Math.Sin(this.startAngle) * this.minorRadius ;
			unrotated.Z = this.center.Z ;
			// Same quadrant rule as in ReadPre2010. The two readers must keep these formulas
			// identical so start and end points agree across file versions.
			double	rotation = Math.Abs(Math.Atan(this.majorAxis.Y / this.majorAxis.X)) ;
			if (this.majorAxis.X > 0.0 && this.majorAxis.Y > 0.0)
			{
				rotation = Math.PI + rotation ;
			}
			else if (this.majorAxis.X <= 0.0 && this.majorAxis.Y > 0.0)
			{
				rotation = 1.5 * Math.PI + Math.PI / 2 - rotation ;
			}
			else if (this.majorAxis.X > 0.0 && this.majorAxis.Y <= 0.0)
			{
				rotation = Math.PI - rotation ;
			}
			Point3d	rotated = new	Point3d() ;
			rotated.X = this.center.X + (unrotated.X - this.center.X) * Math.Cos(rotation) - (unrotated.Y - this.center.Y) * Math.Sin(rotation) ;
			rotated.Y = this.center.Y + (unrotated.Y - this.center.Y) * Math.Cos(rotation) + (unrotated.X - this.center.X) * Math.Sin(rotation) ;
			rotated.Z = unrotated.Z ;
			this.startPoint = rotated ;
			unrotated = null ;
			if (!this.closed)
			{
				unrotated = new	Point3d() ;
				unrotated.X = this.center.X - Math.Cos(this.endAngle) * this.majorRadius ;
				unrotated.Y = this.center.Y - Math.Sin(this.endAngle) * this.minorRadius ;
				unrotated.Z = this.center.Z ;
				rotation = Math.Abs(Math.Atan(this.majorAxis.Y / this.majorAxis.X)) ;
				if (this.majorAxis.X > 0.0 && this.majorAxis.Y > 0.0)
				{
					rotation = Math.PI + rotation ;
				}
				else if (this.majorAxis.X <= 0.0 && this.majorAxis.Y > 0.0)
				{
					rotation = 1.5 * Math.PI + Math.PI / 2 - rotation ;
				}
				else if (this.majorAxis.X > 0.0 && this.majorAxis.Y <= 0.0)
				{
					rotation = Math.PI - rotation ;
				}
				rotated = new	Point3d() ;
				rotated.X = this.center.X + (unrotated.X - this.center.X) * Math.Cos(rotation) - (unrotated.Y - this.center.Y) * Math.Sin(rotation) ;
				rotated.Y = this.center.Y + (unrotated.Y - this.center.Y) * Math.Cos(rotation) + (unrotated.X - this.center.X) * Math.Sin(rotation) ;
				rotated.Z = unrotated.Z ;
				this.endPoint = rotated ;
				unrotated = null ;
			}
			else
			{
				this.endPoint = new	Point3d() ;
				this.endPoint.X = this.startPoint.X ;
				this.endPoint.Y = this.startPoint.Y ;
				this.endPoint.Z = this.startPoint.Z ;
			}
			// Uses the offset computed from the end of the object. The handles must be read last
			// because SeekBitPosition returns a new reader positioned at the handle section.
			reader = this.SeekBitPosition(handleOffset, startBit, data) ;
			this.ReadHandles(reader) ;
		}
		#endregion
    }
}
