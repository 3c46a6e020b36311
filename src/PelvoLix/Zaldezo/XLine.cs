using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// XLine (construction line) entity: a point it passes through and a direction vector; it runs
	/// without end in both directions. The common entity handles follow.
	/// </summary>
	public class XLine : DrawingEntity
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		Point3d field_BasePoint;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		Point3d field_DirectionVector;

		internal XLine(Drawing drawingParent) : base(drawingParent)
		{
			base.objectKind = ObjectType.XLine;
		}

		public Point3d BasePoint { get { return field_BasePoint; } }
		public Point3d DirectionVector { get { return field_DirectionVector; } }

		internal override void ReadFromBytes(byte[] dataPointer, FileVersion version)
		{
			// R18 and R21 read as R15, and R27 reads as R24. Any other version leaves the line
			// unread.
			switch (version)
			{
				case FileVersion.R15:
					Parse_R15(dataPointer);
					break;
				case FileVersion.R18:
					Parse_R15(dataPointer);
					break;
				case FileVersion.R21:
					Parse_R15(dataPointer);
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
			strmObj.ReadCompactInt32WithLength(out mainHandleSize);
			strmObj.ReadCompactSmallInt();
			mainHandlePosition = strmObj.ReadInt32();
			ReadEntity(strmObj);

			field_BasePoint = strmObj.ReadPoint3dDouble();
			field_DirectionVector = strmObj.ReadPoint3dDouble();

			// The handles are read from a separate stream at the handle section.
			strmObj = SeekBitPosition(mainHandlePosition, mainHandleSize, dataPointer);
			ReadHandles(strmObj);
		}

		void Parse_R24(byte[] dataPointer)
		{
			BitStream strmObj = new BitStream(dataPointer);

			int dataPosition;
			int mainHandlePosition = (int)strmObj.ReadCompactInt32WithLength(out dataPosition);
			int mainHandleSize;
			int mainHandlePositionBit = (int)strmObj.ReadVarUInt64WithLength(out mainHandleSize);
			int handlePosition = dataPosition + mainHandleSize;
			int handleBitPosition = mainHandlePosition * 8 - mainHandlePositionBit;

			strmObj.ReadTaggedInt();
			ReadEntity(strmObj);

			field_BasePoint = strmObj.ReadPoint3dDouble();
			field_DirectionVector = strmObj.ReadPoint3dDouble();

			strmObj = SeekBitPosition(handleBitPosition, handlePosition, dataPointer);
			ReadHandles(strmObj);
		}
	}
}
