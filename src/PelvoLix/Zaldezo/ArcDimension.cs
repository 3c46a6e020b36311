/*
 * Holds an arc-length dimension: a curve point, two extension-line end points, the arc's center,
 * its start and end angles, two flags and the arc's end points. ReadFromBytes maps the file
 * version to one of three decoders. Each one reads entity and dimension data, then these fields in
 * a fixed order, then handles found through a bit position from the record's prefix. The R21 and
 * R24 layouts also read a text override before the handles, and the R24 layout works out the
 * handle position from the object and handle sizes.
 */
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
	public class ArcDimension : Dimension
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Point3d curvePoint;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Point3d extensionLine1EndPoint;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Point3d extensionLine2EndPoint;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Point3d centerPoint;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool isPartial;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double startAngle;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double endAngle;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool hasLeader;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Point3d arcStartPoint;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Point3d arcEndPoint;

		public Point3d CurvePoint
		{
			get
			{
				return this.curvePoint;
			}
		}

		public Point3d ExtensionLine1EndPoint
		{
			get
			{
				return this.extensionLine1EndPoint;
			}
		}

		public Point3d ExtensionLine2EndPoint
		{
			get
			{
				return this.extensionLine2EndPoint;
			}
		}

		public Point3d CenterPoint
		{
			get
			{
				return this.centerPoint;
			}
		}

		public bool IsPartial
		{
			get
			{
				return this.isPartial;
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

		public bool HasLeader
		{
			get
			{
				return this.hasLeader;
			}
		}

		public Point3d ArcStartPoint
		{
			get
			{
				return this.arcStartPoint;
			}
		}

		public Point3d ArcEndPoint
		{
			get
			{
				return this.arcEndPoint;
			}
		}

		internal ArcDimension(Drawing drawing) : base(drawing)
		{
			this.objectKind = ObjectType.ArcDimension;
		}

		internal override void ReadFromBytes(byte[] data, FileVersion version)
		{
			// R15 and R18 share ReadR15 and R24 and R27 share ReadR24; other versions leave every
			// field at its default.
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
						this.ReadR21(data);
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
			BitStream stream = new BitStream(data);
			int flag;
			int handleBitPosition;
			int headerLength;
			// Only the out length is kept; together with the handle bit position below, it steers
			// the seek to the handles.
			stream.ReadCompactInt32WithLength(out headerLength);
			stream.ReadCompactSmallInt();
			handleBitPosition = stream.ReadInt32();
			this.ReadEntity(stream);
			// Dimension data must be read before these fields, because they follow it in the bit
			// stream.
			this.ReadVersionedData(stream);
			this.curvePoint = stream.ReadPoint3dDouble();
			this.extensionLine1EndPoint = stream.ReadPoint3dDouble();
			this.extensionLine2EndPoint = stream.ReadPoint3dDouble();
			this.centerPoint = stream.ReadPoint3dDouble();
			// A single bit: 1 sets the flag and 0 clears it.
			flag = stream.ReadOneBit();
			if (flag == 1)
			{
				this.isPartial = true;
			}
			else
			{
				this.isPartial = false;
			}
			// The angles are stored as read; unlike Arc, no sweep, length or points are derived
			// from them.
			this.startAngle = stream.ReadDoubleTagged();
			this.endAngle = stream.ReadDoubleTagged();
			flag = stream.ReadOneBit();
			if (flag == 1)
			{
				this.hasLeader = true;
			}
			else
			{
				this.hasLeader = false;
			}
			// These two points come right after the leader bit; moving any read here shifts every
			// later field.
			this.arcStartPoint = stream.ReadPoint3dDouble();
			this.arcEndPoint = stream.ReadPoint3dDouble();
			stream = this.SeekBitPosition(handleBitPosition, headerLength, data);
			this.ReadHandles(stream);
			this.ReadObjectHandles(stream);
		}

		private void ReadR21(byte[] data)
		{
			BitStream stream = new BitStream(data);
			int flag;
			int handleBitPosition;
			int headerLength;
			stream.ReadCompactInt32WithLength(out headerLength);
			stream.ReadCompactSmallInt();
			handleBitPosition = stream.ReadInt32();
			this.ReadEntity(stream);
			this.ReadVersionedData(stream);
			this.curvePoint = stream.ReadPoint3dDouble();
			this.extensionLine1EndPoint = stream.ReadPoint3dDouble();
			this.extensionLine2EndPoint = stream.ReadPoint3dDouble();
			this.centerPoint = stream.ReadPoint3dDouble();
			// Same bit-to-flag mapping and field order as in ReadR15.
			flag = stream.ReadOneBit();
			if (flag == 1)
			{
				this.isPartial = true;
			}
			else
			{
				this.isPartial = false;
			}
			this.startAngle = stream.ReadDoubleTagged();
			this.endAngle = stream.ReadDoubleTagged();
			flag = stream.ReadOneBit();
			if (flag == 1)
			{
				this.hasLeader = true;
			}
			else
			{
				this.hasLeader = false;
			}
			this.arcStartPoint = stream.ReadPoint3dDouble();
			this.arcEndPoint = stream.ReadPoint3dDouble();
			// The text override comes from a separate string area, read before the stream is moved
			// to the handles.
			stream = this.SeekRecordStart(handleBitPosition, headerLength, data);
			this.textOverride = stream.ReadStringWide();
			stream = this.SeekBitPosition(handleBitPosition, headerLength, data);
			this.ReadHandles(stream);
			this.ReadObjectHandles(stream);
		}

		private void ReadR24(byte[] data)
		{
			BitStream stream = new BitStream(data);
			int flag;
			int objectSize;
			int sizeLength;
			objectSize = stream.ReadCompactInt32WithLength(out sizeLength);
			int handleSizeLength;
			int handleBits = (int)stream.ReadVarUInt64WithLength(out handleSizeLength);
			int headerLength = sizeLength + handleSizeLength;
			// For a 100-byte object with 96 handle bits, the handles start at bit 704, which are
			// the last 96 bits of the object.
			int handleBitPosition = objectSize * 8 - handleBits;
			// Read only to move the stream past it.
			stream.ReadTaggedInt();
			this.ReadEntity(stream);
			this.ReadVersionedData(stream);
			this.curvePoint = stream.ReadPoint3dDouble();
			this.extensionLine1EndPoint = stream.ReadPoint3dDouble();
			this.extensionLine2EndPoint = stream.ReadPoint3dDouble();
			this.centerPoint = stream.ReadPoint3dDouble();
			flag = stream.ReadOneBit();
			if (flag == 1)
			{
				this.isPartial = true;
			}
			else
			{
				this.isPartial = false;
			}
			this.startAngle = stream.ReadDoubleTagged();
			this.endAngle = stream.ReadDoubleTagged();
			flag = stream.ReadOneBit();
			if (flag == 1)
			{
				this.hasLeader = true;
			}
			else
			{
				this.hasLeader = false;
			}
			this.arcStartPoint = stream.ReadPoint3dDouble();
			this.arcEndPoint = stream.ReadPoint3dDouble();
			// As in ReadR21, the text override is read before the handles.
			stream = this.SeekRecordStart(handleBitPosition, headerLength, data);
			this.textOverride = stream.ReadStringWide();
			stream = this.SeekBitPosition(handleBitPosition, headerLength, data);
			this.ReadHandles(stream);
			this.ReadObjectHandles(stream);
		}
	}
}
