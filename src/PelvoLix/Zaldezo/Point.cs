/*
 * Decodes a point entity's coordinate, thickness, normal and X axis angle from raw record bytes.
 * ReadFromBytes sends R15, R18 and R21 data to ReadR15, and R24 and R27 data to ReadR24. Both
 * readers take the common entity part through ReadEntity, then the four point values from the main
 * stream, then jump with SeekBitPosition to the handle section for ReadHandles.
 */
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Point.
	/// </summary>
	public class Point : DrawingEntity
	{
		internal Point(Drawing d)
			: base(d)
		{
			this.objectKind = ObjectType.Point;
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		Point3d coordinate;
		/// <summary>
		/// Coordinate.
		/// </summary>
		public Point3d Coordinate
		{
			get { return this.coordinate; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		double thickness;
		/// <summary>
		/// Thickness.
		/// </summary>
		public double Thickness
		{
			get { return this.thickness; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		Point3d normal;
		/// <summary>
		/// Normal.
		/// </summary>
		public Point3d Normal
		{
			get { return this.normal; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		double xAxisAngle;
		/// <summary>
		/// X axis angle (X axis relative to plane/block axis).
		/// </summary>
		public double XAxisAngle
		{
			get { return this.xAxisAngle; }
		}

		/// <summary>
		/// Any other version returns without reading, so the fields keep their prior values.
		/// </summary>
		internal override void ReadFromBytes(byte[] bytes, FileVersion version)
		{
			if (version == FileVersion.R15)
			{
				this.ReadR15(bytes);
				return;
			}
			if (version == FileVersion.R18)
			{
				this.ReadR15(bytes);
				return;
			}
			if (version == FileVersion.R21)
			{
				this.ReadR15(bytes);
				return;
			}
			if (version == FileVersion.R24)
			{
				this.ReadR24(bytes);
				return;
			}
			if (version == FileVersion.R27)
			{
				this.ReadR24(bytes);
				return;
			}
		}

		void ReadR15(byte[] bytes)
		{
			BitStream bitStream = new BitStream(bytes);
			int bitPosition, sizeLength;
			bitStream.ReadCompactInt32WithLength(out sizeLength);
			bitStream.ReadCompactSmallInt();
			// This Int32 is kept as bitPosition and, together with sizeLength, is passed to
			// SeekBitPosition once the point data has been read.
			bitPosition = bitStream.ReadInt32();
			ReadEntity(bitStream);

			this.coordinate = bitStream.ReadPoint3dDouble();
			this.thickness = bitStream.ReadOptionalDouble();
			this.normal = bitStream.ReadOptionalUnitZ();
			this.xAxisAngle = bitStream.ReadDoubleTagged();

			bitStream = SeekBitPosition(bitPosition, sizeLength, bytes);
			ReadHandles(bitStream);
		}

		void ReadR24(byte[] bytes)
		{
			BitStream bitStream = new BitStream(bytes);
			int size, sizeLength;

			size = bitStream.ReadCompactInt32WithLength(out sizeLength);
			int handleSizeLength;
			int handleSize = (int)bitStream.ReadVarUInt64WithLength(out handleSizeLength);
			int headerLength = sizeLength + handleSizeLength;
			// bitPosition is the record size in bits minus the handle-section size; for example,
			// 50 bytes and 24 bits give 376.
			int bitPosition = size * 8 - handleSize;
			bitStream.ReadTaggedInt();
			ReadEntity(bitStream);

			this.coordinate = bitStream.ReadPoint3dDouble();
			this.thickness = bitStream.ReadOptionalDouble();
			this.normal = bitStream.ReadOptionalUnitZ();
			this.xAxisAngle = bitStream.ReadDoubleTagged();

			bitStream = SeekBitPosition(bitPosition, headerLength, bytes);
			ReadHandles(bitStream);
		}
	}
}
