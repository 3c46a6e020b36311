/*
 * Decodes a trace entity: thickness, elevation, four 2D vertices and a normal, read after the
 * shared entity data and followed by the entity handles. The record has no string area, so R15,
 * R18 and R21 share one decoder. R24 and R27 use a second decoder that differs only in how the
 * header sizes are read, and other versions read nothing. The properties return the decoded values
 * unchanged.
 */
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
    /// <summary>
    /// Represents a Trace.
    /// </summary>
    public class Trace : DrawingEntity
    {
        /// <summary>
        /// Read through ReadOptionalDouble rather than as a tagged double like the elevation;
        /// exposed as Thickness.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _thickness;
        /// <summary>
        /// Read last in the main area through ReadOptionalUnitZ, after the four vertices.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point3d _normal;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _elevation;
        /// <summary>
        /// The record carries only X and Y for each vertex, with one separate elevation value.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point2d _vertex1;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point2d _vertex2;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point2d _vertex3;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point2d _vertex4;

        internal Trace(Drawing drawing)
            : base(drawing)
        {
            this.objectKind = ObjectType.Trace;
        }

        /// <summary>
        /// Gets the width.
        /// </summary>
        public double Thickness
        {
            get
            {
                return _thickness;
            }
        }

        /// <summary>
        /// Gets the elevation.
        /// </summary>
        public double Elevation
        {
            get
            {
                return _elevation;
            }
        }

        /// <summary>
        /// Gets the normal.
        /// </summary>
        public Point3d Normal
        {
            get
            {
                return _normal;
            }
        }

        /// <summary>
        /// Gets the fist vertex.
        /// </summary>
        public Point2d Vertex1
        {
            get
            {
                return _vertex1;
            }
        }

        /// <summary>
        /// Gets the second vertex.
        /// </summary>
        public Point2d Vertex2
        {
            get
            {
                return _vertex2;
            }
        }

        /// <summary>
        /// Gets the third vertex.
        /// </summary>
        public Point2d Vertex3
        {
            get
            {
                return _vertex3;
            }
        }

        /// <summary>
        /// Gets the fourth vertex.
        /// </summary>
        public Point2d Vertex4
        {
            get
            {
                return _vertex4;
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
                // R21 also uses the R14 decoder; only the R2010 layout changes the header.
                CreateObjectR14(buffer);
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

        private void CreateObjectR14(byte[] buffer)
        {
            BitStream or = new BitStream(buffer);
            int mainSizeInBits;
            int headerSize;
            or.ReadCompactInt32WithLength(out headerSize);
            or.ReadCompactSmallInt();
            mainSizeInBits = or.ReadInt32();

            // Read common entity data
            ReadEntity(or);

            // Field order is fixed: thickness, elevation, the four vertices, then the normal. Any
            // change shifts every later read.
            _thickness = or.ReadOptionalDouble();
            _elevation = or.ReadDoubleTagged();
            _vertex1 = or.ReadPoint2dRaw();
            _vertex2 = or.ReadPoint2dRaw();
            _vertex3 = or.ReadPoint2dRaw();
            _vertex4 = or.ReadPoint2dRaw();
            _normal = or.ReadOptionalUnitZ();

            // The handle area is reached by seeking from the header length and main size read at
            // the start, not by reading on.
            or = SeekBitPosition(mainSizeInBits, headerSize, buffer);
            ReadHandles(or);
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
            // For example, objectSize 25 gives 200 bits, and with 40 handle bits, mainBits is 160.
            mainBits = objectSize * 8 - handleStreamBits;
            or.ReadTaggedInt();

            // Read common entity data
            ReadEntity(or);

            _thickness = or.ReadOptionalDouble();
            _elevation = or.ReadDoubleTagged();
            _vertex1 = or.ReadPoint2dRaw();
            _vertex2 = or.ReadPoint2dRaw();
            _vertex3 = or.ReadPoint2dRaw();
            _vertex4 = or.ReadPoint2dRaw();
            _normal = or.ReadOptionalUnitZ();

            or = SeekBitPosition(mainBits, headerSize, buffer);
            ReadHandles(or);
        }
    }
}
