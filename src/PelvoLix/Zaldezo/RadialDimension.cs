/*
 * Decodes a radial dimension entity from a raw record buffer, choosing a parser by file version.
 * Each parser reads the shared entity and dimension data through base-class helpers, then a center
 * point, a curve point and a leader length, all in this fixed bit order. It then opens a fresh
 * stream at the handle section to read the common handles. The R21 and R24 parsers also read a
 * wide-string text override from a separate stream before the handles.
 */
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
	public class RadialDimension : Dimension
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		Point3d field_CenterPoint;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		Point3d field_CurvePoint;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		double field_LeaderLength;

		internal RadialDimension(Drawing drawingParent) : base(drawingParent)
		{
			base.objectKind = ObjectType.RadialDimension;
		}

		public Point3d CenterPoint { get { return field_CenterPoint; } }
		public Point3d CurvePoint { get { return field_CurvePoint; } }
		public double LeaderLength { get { return field_LeaderLength; } }

		internal override void ReadFromBytes(byte[] dataPointer, FileVersion version)
		{
			// R15 and R18 share one parser and R24 and R27 share another; any other version
			// matches no case, so every field keeps its default.
			switch (version)
			{
				case FileVersion.R15:
					Parse_R15(dataPointer);
					break;
				case FileVersion.R18:
					Parse_R15(dataPointer);
					break;
				case FileVersion.R21:
					Parse_R21(dataPointer);
					break;
				case FileVersion.R24:
					Parse_R24(dataPointer);
					break;
				case FileVersion.R27:
					Parse_R24(dataPointer);
					break;
			}
		}

		void Parse_R15(byte[] dataPointer)
		{
			BitStream strmObj = new BitStream(dataPointer);

			int mainHandlePosition, mainHandleSize;
			// The returned value is discarded; only the out value is kept, and it later becomes
			// the size argument of SeekBitPosition.
			strmObj.ReadCompactInt32WithLength(out mainHandleSize);
			strmObj.ReadCompactSmallInt();
			mainHandlePosition = strmObj.ReadInt32();
			ReadEntity(strmObj);
			// The dimension-specific points follow the entity and dimension data in the bit
			// stream, so these two calls must run first.
			ReadVersionedData(strmObj);

			// specific deal
			field_CenterPoint = strmObj.ReadPoint3dDouble();
			field_CurvePoint = strmObj.ReadPoint3dDouble();
			field_LeaderLength = strmObj.ReadDoubleTagged();

			// The reassigned stream starts at the handle section, which is why the handle reads
			// come only after all data fields are read.
			strmObj = SeekBitPosition(mainHandlePosition, mainHandleSize, dataPointer);
			ReadHandles(strmObj);
			ReadObjectHandles(strmObj);
		}

		void Parse_R21(byte[] dataPointer)
		{
			BitStream strmObj = new BitStream(dataPointer);

			int mainHandlePosition, mainHandleSize;
			strmObj.ReadCompactInt32WithLength(out mainHandleSize);
			strmObj.ReadCompactSmallInt();
			mainHandlePosition = strmObj.ReadInt32();
			ReadEntity(strmObj);
			ReadVersionedData(strmObj);

			// specific deal
			field_CenterPoint = strmObj.ReadPoint3dDouble();
			field_CurvePoint = strmObj.ReadPoint3dDouble();
			field_LeaderLength = strmObj.ReadDoubleTagged();

			strmObj = SeekRecordStart(mainHandlePosition, mainHandleSize, dataPointer);
			// Read from its own stream opened at the record start, before the stream is moved
			// again to the handle section.
			textOverride = strmObj.ReadStringWide();
			strmObj = SeekBitPosition(mainHandlePosition, mainHandleSize, dataPointer);
			ReadHandles(strmObj);
			ReadObjectHandles(strmObj);
		}

		void Parse_R24(byte[] dataPointer)
		{
			BitStream strmObj = new BitStream(dataPointer);

			int dataPosition;
			int mainHandlePosition = (int)strmObj.ReadCompactInt32WithLength(out dataPosition);
			int mainHandleSize;
			int mainHandlePositionBit = (int)strmObj.ReadVarUInt64WithLength(out mainHandleSize);
			int handlePosition = dataPosition + mainHandleSize;
			// Turns a byte position into a bit position minus the extra bit count; for example a
			// returned 100 and a bit value 3 give 100 * 8 - 3 = 797.
			int handleBitPosition = mainHandlePosition * 8 - mainHandlePositionBit;

			// main of entity
			strmObj.ReadTaggedInt();
			ReadEntity(strmObj);
			ReadVersionedData(strmObj);

			// specific deal
			field_CenterPoint = strmObj.ReadPoint3dDouble();
			field_CurvePoint = strmObj.ReadPoint3dDouble();
			field_LeaderLength = strmObj.ReadDoubleTagged();

			// Both seeks take the derived bit position and end position, not the raw header values
			// used in the older layouts.
			strmObj = SeekRecordStart(handleBitPosition, handlePosition, dataPointer);
			textOverride = strmObj.ReadStringWide();
			strmObj = SeekBitPosition(handleBitPosition, handlePosition, dataPointer);
			ReadHandles(strmObj);
			ReadObjectHandles(strmObj);
		}
	}
}
