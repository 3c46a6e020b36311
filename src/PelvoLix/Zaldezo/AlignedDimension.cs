/*
 * Holds an aligned dimension: two extension-line origins, the dimension line's location and a
 * rotation, filled by decoding an object record. ReadFromBytes picks a decoder by file version.
 * Each decoder reads the common entity and dimension data first, then these fields, and then jumps
 * to the handle data at a bit position taken from the record's prefix. The R21 and R24 layouts
 * also read a text override from a string area before the handles.
 */
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
	public class AlignedDimension : Dimension
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Point3d extensionLine1Origin;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Point3d extensionLine2Origin;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Point3d dimensionLineLocation;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double extensionLineRotation;

		public Point3d ExtensionLine1Origin
		{
			get
			{
				return this.extensionLine1Origin;
			}
		}

		public Point3d ExtensionLine2Origin
		{
			get
			{
				return this.extensionLine2Origin;
			}
		}

		public Point3d DimensionLineLocation
		{
			get
			{
				return this.dimensionLineLocation;
			}
		}

		public double ExtensionLineRotation
		{
			get
			{
				return this.extensionLineRotation;
			}
		}

		internal AlignedDimension(Drawing drawing) : base(drawing)
		{
			this.objectKind = ObjectType.AlignedDimension;
		}

		internal override void ReadFromBytes(byte[] data, FileVersion version)
		{
			// R15 and R18 share one layout and R24 and R27 share another; any other version leaves
			// every field at its default.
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
			int handleBitPosition;
			int headerLength;
			// The returned value is discarded; only the length given through the out parameter is
			// kept, for the seeks below.
			stream.ReadCompactInt32WithLength(out headerLength);
			stream.ReadCompactSmallInt();
			// The bit position where handle data starts, passed to SeekBitPosition once the fields
			// have been read.
			handleBitPosition = stream.ReadInt32();
			this.ReadEntity(stream);
			this.ReadVersionedData(stream);
			this.extensionLine1Origin = stream.ReadPoint3dDouble();
			this.extensionLine2Origin = stream.ReadPoint3dDouble();
			this.dimensionLineLocation = stream.ReadPoint3dDouble();
			this.extensionLineRotation = stream.ReadDoubleTagged();
			stream = this.SeekBitPosition(handleBitPosition, headerLength, data);
			this.ReadHandles(stream);
			this.ReadObjectHandles(stream);
		}

		private void ReadR21(byte[] data)
		{
			BitStream stream = new BitStream(data);
			int handleBitPosition;
			int headerLength;
			stream.ReadCompactInt32WithLength(out headerLength);
			stream.ReadCompactSmallInt();
			handleBitPosition = stream.ReadInt32();
			this.ReadEntity(stream);
			this.ReadVersionedData(stream);
			this.extensionLine1Origin = stream.ReadPoint3dDouble();
			this.extensionLine2Origin = stream.ReadPoint3dDouble();
			this.dimensionLineLocation = stream.ReadPoint3dDouble();
			this.extensionLineRotation = stream.ReadDoubleTagged();
			// Unlike ReadR15, this reads the text override from the string area before moving on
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
			int objectSize;
			int sizeLength;
			objectSize = stream.ReadCompactInt32WithLength(out sizeLength);
			int handleSizeLength;
			int handleBits = (int)stream.ReadVarUInt64WithLength(out handleSizeLength);
			// The lengths reported for both prefixes are added to give the header length that the
			// seeks use.
			int headerLength = sizeLength + handleSizeLength;
			// The handle data fills the record's final bits: a 100-byte object with 96 handle bits
			// gives a start of 800 - 96 = 704.
			int handleBitPosition = objectSize * 8 - handleBits;
			// This tagged value is read only to move the stream forward.
			stream.ReadTaggedInt();
			this.ReadEntity(stream);
			this.ReadVersionedData(stream);
			this.extensionLine1Origin = stream.ReadPoint3dDouble();
			this.extensionLine2Origin = stream.ReadPoint3dDouble();
			this.dimensionLineLocation = stream.ReadPoint3dDouble();
			this.extensionLineRotation = stream.ReadDoubleTagged();
			stream = this.SeekRecordStart(handleBitPosition, headerLength, data);
			this.textOverride = stream.ReadStringWide();
			stream = this.SeekBitPosition(handleBitPosition, headerLength, data);
			this.ReadHandles(stream);
			this.ReadObjectHandles(stream);
		}
	}
}
