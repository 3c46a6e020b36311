/*
 * Decodes a jogged dimension's extra geometry from an object's raw bytes: a center point, a curve
 * point, a center location override and a jog location. The base class handles the common
 * dimension data. ReadFromBytes picks a decoder by file version. Each decoder reads a size header,
 * then the shared entity and dimension fields through base methods, then the four points, and then
 * moves to the handle data to read references. The R21 and R24 decoders also read a wide-string
 * text override, after repositioning with SeekRecordStart.
 */
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
    public class JoggedDimension : Dimension
	{

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Point3d centerPoint;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Point3d curvePoint;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Point3d centerLocationOverride;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Point3d jogLocation;

		internal JoggedDimension(Drawing drawing) : base(drawing)
		{
			// Sets the object kind so code holding the base type can identify this as a jogged
			// dimension.
			this.objectKind = ObjectType.JoggedDimension;
		}

		#region Properties

		public Point3d CenterPoint
		{
			get
			{
				return this.centerPoint;
			}
		}
		public Point3d CurvePoint
		{
			get
			{
				return this.curvePoint;
			}
		}
		public Point3d CenterLocationOverride
		{
			get
			{
				return this.centerLocationOverride;
			}
		}
		public Point3d JogLocation
		{
			get
			{
				return this.jogLocation;
			}
		}

		#endregion

		#region Internals

		/// <summary>
		/// R15 and R18 share one layout, and R24 and R27 share another. A version that matches no
		/// branch reads nothing and leaves every field at its default.
		/// </summary>
		internal override void ReadFromBytes(byte[] data, FileVersion version)
		{
			if (version == FileVersion.R15)
			{
				this.ReadR15(data);
				return;
			}
			if (version == FileVersion.R18)
			{
				this.ReadR15(data);
				return;
			}
			if (version == FileVersion.R21)
			{
				this.ReadR21(data);
				return;
			}
			if (version == FileVersion.R24)
			{
				this.ReadR24(data);
				return;
			}
			if (version == FileVersion.R27)
			{
				this.ReadR24(data);
			}
		}

		private void ReadR15(byte[] data)
		{
			BitStream reader = new BitStream(data);
			int dataBits;
			int offset;
			// Only the out value is used here. It becomes offset, which is later passed to
			// SeekBitPosition to locate the handle data.
			reader.ReadCompactInt32WithLength(out offset);
			// Read and discarded, to move the stream past this value.
			reader.ReadCompactSmallInt();
			dataBits = reader.ReadInt32();
			// Order matters: base entity fields come first, then dimension fields, then the points
			// below. Each read advances the same stream.
			this.ReadEntity(reader);
			this.ReadVersionedData(reader);
			this.centerPoint = reader.ReadPoint3dDouble();
			this.curvePoint = reader.ReadPoint3dDouble();
			// A tagged double sits between the curve point and the override point. It is read only
			// so that the next point starts at the right bit.
			reader.ReadDoubleTagged();
			this.centerLocationOverride = reader.ReadPoint3dDouble();
			this.jogLocation = reader.ReadPoint3dDouble();
			// Handle reads use the stream SeekBitPosition returns for dataBits and offset, instead
			// of continuing from where the last point read ended.
			reader = this.SeekBitPosition(dataBits, offset, data);
			this.ReadHandles(reader);
			this.ReadObjectHandles(reader);
		}

		private void ReadR21(byte[] data)
		{
			BitStream reader = new BitStream(data);
			int dataBits, offset;
			reader.ReadCompactInt32WithLength(out offset);
			reader.ReadCompactSmallInt();
			dataBits = reader.ReadInt32();
			this.ReadEntity(reader);
			this.ReadVersionedData(reader);
			this.centerPoint = reader.ReadPoint3dDouble();
			this.curvePoint = reader.ReadPoint3dDouble();
			reader.ReadDoubleTagged();
			this.centerLocationOverride = reader.ReadPoint3dDouble();
			this.jogLocation = reader.ReadPoint3dDouble();
			// The text override is read at a position found from the same two numbers. The reader
			// is therefore repositioned before ReadStringWide, and again before the handles.
			reader = this.SeekRecordStart(dataBits, offset, data);
			this.textOverride = reader.ReadStringWide();
			reader = this.SeekBitPosition(dataBits, offset, data);
			this.ReadHandles(reader);
			this.ReadObjectHandles(reader);
		}

		private void ReadR24(byte[] data)
		{
			BitStream reader = new BitStream(data);
			int dataBits, sizeLength, handleBits, objectSize, offset;
			// objectSize counts bytes, and sizeLength receives the length of its own field.
			objectSize = reader.ReadCompactInt32WithLength(out sizeLength);
			handleBits = (int)reader.ReadVarUInt64WithLength(out offset);
			// offset becomes the combined length of both size prefixes, which the later seeks
			// need.
			offset += sizeLength;
			// The data area is the whole object minus the handle bits. For example, objectSize 40
			// and handleBits 64 give 40 * 8 - 64 = 256 bits.
			dataBits = objectSize * 8 - handleBits;
			// Sits where the older layout has ReadCompactSmallInt, and its value is not kept.
			reader.ReadTaggedInt();
			this.ReadEntity(reader);
			this.ReadVersionedData(reader);
			this.centerPoint = reader.ReadPoint3dDouble();
			this.curvePoint = reader.ReadPoint3dDouble();
			reader.ReadDoubleTagged();
			this.centerLocationOverride = reader.ReadPoint3dDouble();
			this.jogLocation = reader.ReadPoint3dDouble();
			reader = this.SeekRecordStart(dataBits, offset, data);
			this.textOverride = reader.ReadStringWide();
			// As in ReadR21, the reader is repositioned a second time so the handles are read from
			// where dataBits and offset point.
			reader = this.SeekBitPosition(dataBits, offset, data);
			this.ReadHandles(reader);
			this.ReadObjectHandles(reader);		
		}

		#endregion

	}
}
