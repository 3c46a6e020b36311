/*
 * Holds a circular arc decoded from an object record and derives its sweep, length, end points and
 * area. ReadFromBytes picks a layout by file version. Both layouts read the entity data, center,
 * radius, thickness, normal and two angles, then compute the derived values, and end by reading
 * handles at a bit position taken from the record's prefix. The two layouts differ only in how
 * that prefix gives the handle position.
 */
using System;
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
	public class Arc : DrawingEntity
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Point3d center;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double radius;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double thickness;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Point3d normal;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double startAngle;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double endAngle;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double totalAngle;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double arcLength;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double reserved;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Point3d startPoint;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Point3d endPoint;

		public Point3d Center
		{
			get
			{
				return this.center;
			}
		}

		public double Radius
		{
			get
			{
				return this.radius;
			}
		}

		public double Thickness
		{
			get
			{
				return this.thickness;
			}
		}

		public Point3d Normal
		{
			get
			{
				return this.normal;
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

		public double TotalAngle
		{
			get
			{
				return this.totalAngle;
			}
		}

		public double ArcLength
		{
			get
			{
				return this.arcLength;
			}
		}

		public double Area
		{
			get
			{
				// Computed on each call from the sweep and radius through the calculator, then
				// made nonnegative.
				GeometryCalculator calculator = new GeometryCalculator();
				double num = Math.Abs(calculator.CircularSegmentArea(this.totalAngle, this.radius));
				calculator = null;
				return num;
			}
		}

		public Point3d StartPoint
		{
			get
			{
				return this.startPoint;
			}
		}

		public Point3d EndPoint
		{
			get
			{
				return this.endPoint;
			}
		}

		internal Arc(Drawing drawing) : base(drawing)
		{
			this.objectKind = ObjectType.Arc;
		}

		internal override void ReadFromBytes(byte[] data, FileVersion version)
		{
			// R15, R18 and R21 share ReadR15 and R24 and R27 share ReadR24; other versions leave
			// all fields at their defaults.
			if (version == FileVersion.R15)
			{
				this.ReadR15(data);
			}
			else
			{
				if (version == FileVersion.R18)
				{
					this.ReadR15(data);
				}
				else
				{
					if (version == FileVersion.R21)
					{
						this.ReadR15(data);
					}
					else
					{
						if (version == FileVersion.R24)
						{
							this.ReadR24(data);
						}
						else
						{
							if (version == FileVersion.R27)
							{
								this.ReadR24(data);
							}
						}
					}
				}
			}
		}

		private void ReadR15(byte[] data)
		{
			Point3d point3d;
			BitStream stream = new BitStream(data);
			int handleBitPosition;
			int headerLength;
			stream.ReadCompactInt32WithLength(out headerLength);
			stream.ReadCompactSmallInt();
			handleBitPosition = stream.ReadInt32();
			this.ReadEntity(stream);
			this.center = stream.ReadPoint3dDouble();
			this.radius = stream.ReadDoubleTagged();
			this.thickness = stream.ReadOptionalDouble();
			this.normal = stream.ReadOptionalUnitZ();
			this.startAngle = stream.ReadDoubleTagged();
			this.endAngle = stream.ReadDoubleTagged();
			this.totalAngle = this.endAngle - this.startAngle;
			// A negative difference gets one full turn added: start 3π/2 and end π/2 give −π,
			// which becomes π. A difference of −2π or less stays negative.
			if (this.totalAngle < 0.0)
			{
				this.totalAngle += Math.PI * 2.0;
			}
			// The absolute value keeps the length nonnegative even when the radius or the sweep is
			// negative.
			this.arcLength = Math.Abs(this.totalAngle * this.radius);
			point3d = new Point3d();
			// Points use only the center, radius and angle in X and Y, with Z copied from the
			// center; the normal takes no part.
			point3d.X = Math.Cos(this.startAngle) * this.radius + this.center.X;
			point3d.Y = Math.Sin(this.startAngle) * this.radius + this.center.Y;
			point3d.Z = this.center.Z;
			this.startPoint = point3d;
			point3d = new Point3d();
			point3d.X = Math.Cos(this.endAngle) * this.radius + this.center.X;
			point3d.Y = Math.Sin(this.endAngle) * this.radius + this.center.Y;
			point3d.Z = this.center.Z;
			this.endPoint = point3d;
			// Arcs read only the common handles here, without the object handles that the
			// dimension records read.
			stream = this.SeekBitPosition(handleBitPosition, headerLength, data);
			this.ReadHandles(stream);
		}

		private void ReadR24(byte[] data)
		{
			Point3d point3d;
			BitStream stream = new BitStream(data);
			int objectSize;
			int sizeLength;
			objectSize = stream.ReadCompactInt32WithLength(out sizeLength);
			int handleSizeLength;
			int handleBits = (int)stream.ReadVarUInt64WithLength(out handleSizeLength);
			int headerLength = sizeLength + handleSizeLength;
			// Handles fill the end of the record: the byte count times eight, minus the handle bit
			// count, gives their start bit.
			int handleBitPosition = objectSize * 8 - handleBits;
			// Read only to move the stream past it.
			stream.ReadTaggedInt();
			this.ReadEntity(stream);
			this.center = stream.ReadPoint3dDouble();
			this.radius = stream.ReadDoubleTagged();
			this.thickness = stream.ReadOptionalDouble();
			this.normal = stream.ReadOptionalUnitZ();
			this.startAngle = stream.ReadDoubleTagged();
			this.endAngle = stream.ReadDoubleTagged();
			this.totalAngle = this.endAngle - this.startAngle;
			// Same sweep rule as in ReadR15, so the derived values match across versions.
			if (this.totalAngle < 0.0)
			{
				this.totalAngle += Math.PI * 2.0;
			}
			this.arcLength = Math.Abs(this.totalAngle * this.radius);
			point3d = new Point3d();
			point3d.X = Math.Cos(this.startAngle) * this.radius + this.center.X;
			point3d.Y = Math.Sin(this.startAngle) * this.radius + this.center.Y;
			point3d.Z = this.center.Z;
			this.startPoint = point3d;
			point3d = new Point3d();
			point3d.X = Math.Cos(this.endAngle) * this.radius + this.center.X;
			point3d.Y = Math.Sin(this.endAngle) * this.radius + this.center.Y;
			point3d.Z = this.center.Z;
			this.endPoint = point3d;
			stream = this.SeekBitPosition(handleBitPosition, headerLength, data);
			this.ReadHandles(stream);
		}
	}
}
