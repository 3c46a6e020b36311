/*
 * Decodes a three-point angular dimension from a binary record. Base-class readers supply the
 * shared entity and dimension data, and the four defining points are read here. ReadFromBytes maps
 * R15 and R18 to one decoder and R21 to a second that also reads the override text from the string
 * area. R24 and R27 go to a third that derives its stream sizes differently, and other versions
 * read nothing. The properties return the stored points unchanged.
 */
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
    /// <summary>
    /// Represents a threepointangular dimension.
    /// </summary>
    public class ThreePointAngularDimension : Dimension
    {
        /// <summary>
        /// Exposed as DimensionLineLocation; it is the first of the four points in the record.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point3d _dimensionArcDefinitionPoint;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point3d _extensionLine1Point;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point3d _extensionLine2Point;
        /// <summary>
        /// Exposed as AngleVertex; it is the last of the four points read.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point3d _centerPoint;

        internal ThreePointAngularDimension(Drawing drawing)
            : base(drawing)
        {
            this.objectKind = ObjectType.ThreePointAngularDimension;
        }

        /// <summary>
        /// Gets the location of the dimension line.
        /// </summary>
        public Point3d DimensionLineLocation
        {
            get
            {
                return _dimensionArcDefinitionPoint;
            }
        }

        /// <summary>
        /// Gets the location of the first extension line end point.
        /// </summary>
        public Point3d ExtensionLine1EndPoint
        {
            get
            {
                return _extensionLine1Point;
            }
        }

        /// <summary>
        /// Gets the location of the second extension line end point.
        /// </summary>
        public Point3d ExtensionLine2EndPoint
        {
            get
            {
                return _extensionLine2Point;
            }
        }

        /// <summary>
        /// Gets the location of the angle vertex.
        /// </summary>
        public Point3d AngleVertex
        {
            get
            {
                return _centerPoint;
            }
        }

        internal override void ReadFromBytes(byte[] buffer, FileVersion fileVersion)
        {
            if (fileVersion == FileVersion.R15)
            {
                CreateObjectR14(buffer);
            }
            else if (fileVersion == FileVersion.R18)
            {
                CreateObjectR14(buffer);
            }
            else if (fileVersion == FileVersion.R21)
            {
                CreateObjectR2007(buffer);
            }
            else if (fileVersion == FileVersion.R24)
            {
                CreateObjectR2010(buffer);
            }
            else if (fileVersion == FileVersion.R27)
            {
                CreateObjectR2010(buffer);
            }
        }

        /// <summary>
        /// Used for R15 and R18. It reads the main fields in place, then seeks to the handle area,
        /// and reads no string area.
        /// </summary>
        private void CreateObjectR14(byte[] buffer)
        {
            BitStream or = new BitStream(buffer);
            int mainSizeInBits;
            int headerSize;
            or.ReadCompactInt32WithLength(out headerSize);
            or.ReadCompactSmallInt();
            mainSizeInBits = or.ReadInt32();

            ReadEntity(or);
            ReadVersionedData(or);
            _dimensionArcDefinitionPoint = or.ReadPoint3dDouble();
            // The record stores the second extension line point before the first. Swapping these
            // two reads would swap the two properties.
            _extensionLine2Point = or.ReadPoint3dDouble();
            _extensionLine1Point = or.ReadPoint3dDouble();
            _centerPoint = or.ReadPoint3dDouble();

            // The handle area is found from the header length and main bit size read at the start.
            // Entity handles are read before the dimension's own.
            or = SeekBitPosition(mainSizeInBits, headerSize, buffer);
            ReadHandles(or);
            ReadObjectHandles(or);
        }

        private void CreateObjectR2007(byte[] buffer)
        {
            BitStream or = new BitStream(buffer);
            int mainSizeInBits;
            int headerSize;
            or.ReadCompactInt32WithLength(out headerSize);
            or.ReadCompactSmallInt();
            mainSizeInBits = or.ReadInt32();

            // Read common entity data
            ReadEntity(or);

            ReadVersionedData(or);
            _dimensionArcDefinitionPoint = or.ReadPoint3dDouble();
            _extensionLine2Point = or.ReadPoint3dDouble();
            _extensionLine1Point = or.ReadPoint3dDouble();
            _centerPoint = or.ReadPoint3dDouble();

            // Only this decoder and the R2010 one set textOverride, reading it as a wide string
            // from the string area.
            or = SeekRecordStart(mainSizeInBits, headerSize, buffer);
            textOverride = or.ReadStringWide();

            or = SeekBitPosition(mainSizeInBits, headerSize, buffer);
            ReadHandles(or);
            ReadObjectHandles(or);
        }

        private void CreateObjectR2010(byte[] buffer)
        {
            BitStream or = new BitStream(buffer);
            int objectSize;
            int sizeLength;
            int handleStreamBits;
            int handleSizeLength;
            int headerSize;
            int mainBits;

            objectSize = or.ReadCompactInt32WithLength(out sizeLength);
            handleStreamBits = (int)or.ReadVarUInt64WithLength(out handleSizeLength);
            headerSize = sizeLength + handleSizeLength;
            // The main area is total bits minus handle bits. For example, objectSize 30 gives 240
            // bits, and minus 48 handle bits leaves 192.
            mainBits = objectSize * 8 - handleStreamBits;
            or.ReadTaggedInt();

            // Read common entity data
            ReadEntity(or);

            ReadVersionedData(or);
            _dimensionArcDefinitionPoint = or.ReadPoint3dDouble();
            _extensionLine2Point = or.ReadPoint3dDouble();
            _extensionLine1Point = or.ReadPoint3dDouble();
            _centerPoint = or.ReadPoint3dDouble();

            or = SeekRecordStart(mainBits, headerSize, buffer);
            textOverride = or.ReadStringWide();

            or = SeekBitPosition(mainBits, headerSize, buffer);
            ReadHandles(or);
            ReadObjectHandles(or);
        }
    }
    
}
