using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
    /// <summary>
    /// Represents an angular dimension defined by two lines.
    /// </summary>
    public class TwoLineAngularDimension : Dimension
    {
        /// <summary>
        /// A point on the dimension arc, stored in the entity's own coordinate system.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point2d _arcPoint;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point3d _extensionLine1StartPoint;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point3d _extensionLine1EndPoint;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point3d _extensionLine2StartPoint;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point3d _extensionLine2EndPoint;

        internal TwoLineAngularDimension(Drawing drawing)
            : base(drawing)
        {
            this.objectKind = ObjectType.TwoLineAngularDimension;
        }

        /// <summary>
        /// Gets the point on the dimension arc.
        /// </summary>
        public Point2d ArcPoint
        {
            get
            {
                return _arcPoint;
            }
        }

        /// <summary>
        /// Gets the start point of the first line.
        /// </summary>
        public Point3d ExtensionLine1StartPoint
        {
            get
            {
                return _extensionLine1StartPoint;
            }
        }

        /// <summary>
        /// Gets the end point of the first line.
        /// </summary>
        public Point3d ExtensionLine1EndPoint
        {
            get
            {
                return _extensionLine1EndPoint;
            }
        }

        /// <summary>
        /// Gets the start point of the second line.
        /// </summary>
        public Point3d ExtensionLine2StartPoint
        {
            get
            {
                return _extensionLine2StartPoint;
            }
        }

        /// <summary>
        /// Gets the end point of the second line.
        /// </summary>
        public Point3d ExtensionLine2EndPoint
        {
            get
            {
                return _extensionLine2EndPoint;
            }
        }

        /// <summary>
        /// R15 and R18 share one layout, and so do R24 and R27. Any other version leaves the points
        /// at their defaults.
        /// </summary>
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
        /// In this layout there is no string stream, and the text override is not read here.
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
            ReadPoints(or);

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

            ReadEntity(or);
            ReadVersionedData(or);
            ReadPoints(or);

            // The text override is stored in the string stream, so it is read through a
            // repositioned reader.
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
            mainBits = objectSize * 8 - handleStreamBits;
            or.ReadTaggedInt();

            ReadEntity(or);
            ReadVersionedData(or);
            ReadPoints(or);

            or = SeekRecordStart(mainBits, headerSize, buffer);
            textOverride = or.ReadStringWide();

            or = SeekBitPosition(mainBits, headerSize, buffer);
            ReadHandles(or);
            ReadObjectHandles(or);
        }

        /// <summary>
        /// The stream order is the arc point (two raw doubles), then the first line's start and
        /// end, the second line's start, and last the second line's end.
        /// </summary>
        private void ReadPoints(BitStream or)
        {
            _arcPoint = or.ReadPoint2dRaw();
            _extensionLine1StartPoint = or.ReadPoint3dDouble();
            _extensionLine1EndPoint = or.ReadPoint3dDouble();
            _extensionLine2StartPoint = or.ReadPoint3dDouble();
            _extensionLine2EndPoint = or.ReadPoint3dDouble();
        }
    }
}
