/*
 * Reads a filled solid: a thickness, an elevation, four raw 2D vertices and an extrusion normal,
 * followed by the common handles. R15, R18 and R21 share one reader, and R24 and R27 share
 * another. The two readers parse an identical body and differ only in how dataStart and
 * handleStart are derived. Each field is assigned only during reading, so every property returns
 * its default value until ReadFromBytes runs with one of the listed versions.
 */
namespace PelvoLix.Zaldezo
{
    using System.Diagnostics;

    /// <summary>Represents a filled triangle or quadrilateral.</summary>
    public class Solid : DrawingEntity
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double thickness;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double elevation;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point3d normal;
        /// <summary>
        /// The four corners are stored as Point2d.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point2d vertex1;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point2d vertex2;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point2d vertex3;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point2d vertex4;
        internal Solid(Drawing drawing) : base(drawing) { this.objectKind = global::PelvoLix.Zaldezo.ObjectType.Solid; }

        /// <summary>Gets the solid's first 2D point.</summary>
        public Point2d Vertex1 { get { return this.vertex1; } }
        /// <summary>Gets the solid's second 2D point.</summary>
        public Point2d Vertex2 { get { return this.vertex2; } }
        /// <summary>Gets the solid's third 2D point.</summary>
        public Point2d Vertex3 { get { return this.vertex3; } }
        /// <summary>Gets the solid's fourth 2D point.</summary>
        public Point2d Vertex4 { get { return this.vertex4; } }
        /// <summary>Gets the thickness.</summary>
        public double Thickness { get { return this.thickness; } }
        /// <summary>Gets the elevation.</summary>
        public double Elevation { get { return this.elevation; } }
        /// <summary>Gets the extrusion direction.</summary>
        public Point3d Normal { get { return this.normal; } }
        /// <summary>
        /// Only R24 and R27 use the size-prefixed header reader; versions outside the five listed
        /// leave every field at its default.
        /// </summary>
        internal override void ReadFromBytes(byte[] data, FileVersion version)
        {
            if (version == FileVersion.R15)
            {
                ReadR15(data);
                return;
            }
            if (version == FileVersion.R18)
            {
                ReadR15(data);
                return;
            }
            if (version == FileVersion.R21)
            {
                ReadR15(data);
                return;
            }
            if (version == FileVersion.R24)
            {
                ReadR24(data);
                return;
            }
            if (version == FileVersion.R27)
            {
                ReadR24(data);
            }
        }
        private void ReadR15(byte[] data)
        {
            BitStream dataReader;
            int handleStart, dataStart;
            dataReader = new BitStream(data);
            dataReader.ReadCompactInt32WithLength(out dataStart);
            dataReader.ReadCompactSmallInt();
            handleStart = dataReader.ReadInt32();
            this.ReadEntity(dataReader);
            // Thickness uses ReadOptionalDouble while elevation uses the tagged double encoding;
            // each field's read method must match its encoding, or every later read shifts.
            this.thickness = dataReader.ReadOptionalDouble();
            this.elevation = dataReader.ReadDoubleTagged();
            // The vertices are read one after another with ReadPoint2dRaw, in the order of the
            // Vertex1 to Vertex4 properties.
            this.vertex1 = dataReader.ReadPoint2dRaw();
            this.vertex2 = dataReader.ReadPoint2dRaw();
            this.vertex3 = dataReader.ReadPoint2dRaw();
            this.vertex4 = dataReader.ReadPoint2dRaw();
            // The normal is read with ReadOptionalUnitZ, a separate encoding from the
            // ReadPoint3dDouble calls in other entities.
            this.normal = dataReader.ReadOptionalUnitZ();
            // Handles are read from a new stream positioned by handleStart and dataStart, so the
            // data reads do not need to end exactly at the handle section.
            dataReader = this.SeekBitPosition(handleStart, dataStart, data);
            this.ReadHandles(dataReader);
        }
        private void ReadR24(byte[] data)
        {
            BitStream dataReader;
            int objectSize, sizeLength;
            objectSize = (dataReader = new BitStream(data)).ReadCompactInt32WithLength(out sizeLength);
            int handleSizeLength;
            int handleSize = (int)dataReader.ReadVarUInt64WithLength(out handleSizeLength);
            int dataStart = sizeLength + handleSizeLength;
            // For example, an objectSize of 36 and a handleSize of 64 give 36 * 8 - 64 = 224 for
            // handleStart.
            int handleStart = objectSize * 8 - handleSize;
            dataReader.ReadTaggedInt();
            this.ReadEntity(dataReader);
            this.thickness = dataReader.ReadOptionalDouble();
            this.elevation = dataReader.ReadDoubleTagged();
            this.vertex1 = dataReader.ReadPoint2dRaw();
            this.vertex2 = dataReader.ReadPoint2dRaw();
            this.vertex3 = dataReader.ReadPoint2dRaw();
            this.vertex4 = dataReader.ReadPoint2dRaw();
            this.normal = dataReader.ReadOptionalUnitZ();
            dataReader = this.SeekBitPosition(handleStart, dataStart, data);
            this.ReadHandles(dataReader);
        }
    }
}
