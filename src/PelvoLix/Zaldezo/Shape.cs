/*
 * Reads an inserted shape: an insertion point, scale, rotation, width factor, obliqueness,
 * thickness, a shape number and a normal. After the common handles it reads a handle that
 * identifies its Shapefile. The Shapefile object is not loaded during reading. The getter looks it
 * up in the drawing's object table by that handle on first access and caches the result. R15, R18
 * and R21 share one reader, and R24 and R27 share another. The two readers differ only in how the
 * handle section offsets are obtained.
 */
namespace PelvoLix.Zaldezo
{
    using System.Diagnostics;

    /// <summary>Represents a compiled AutoCAD shape.</summary>
    public class Shape : DrawingEntity
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int shapeNumber;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double obliqueAngle;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double rotation;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double scaleFactor;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double widthFactor;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double thickness;
        /// <summary>
        /// Cache for the Shapefile getter; it is null until the getter first runs.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Shapefile shapefile;
        /// <summary>
        /// Raw handle read after the common handles and used as the lookup key by the Shapefile
        /// getter.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ulong shapefileHandle;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point3d insertionPoint;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point3d normal;
        /// <summary>
        /// Set from the handle: true for any nonzero value and false for zero.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool hasShapefile;
        internal Shape(Drawing drawing) : base(drawing) { this.objectKind = global::PelvoLix.Zaldezo.ObjectType.Shape; }
        /// <summary>Gets the insertion Point of the inserted shape.</summary>
        public Point3d InsertionPoint { get { return this.insertionPoint; } }
        /// <summary>Gets the Normal of the drawing entity.</summary>
        public Point3d Normal { get { return this.normal; } }
        /// <summary>Gets the reange of values tha represent the amount of obliqueness of the inserted shape.</summary>
        public double ObliqueAngle { get { return this.obliqueAngle; } }
        /// <summary>Gets the rotational angle of the inserted shape.</summary>
        public double Rotation { get { return this.rotation; } }
        /// <summary>
        /// Gets the factor by which the inserted shape will be scaled in the drawing.
        /// </summary>
        public double ScaleFactor { get { return this.scaleFactor; } }
        /// <summary>
        /// Gets the factor by which the inserted shape will be scaled in the x-axis in the drawing.
        /// </summary>
        public double WidthFactor { get { return this.widthFactor; } }
        /// <summary>
        /// Indicates whether this inserted shape has a <see cref="Shapefile"/> object.
        /// </summary>
        public bool HasShapefile { get { return this.hasShapefile; } }
        /// <summary>Gets the shape number of the inserted shape.</summary>
        public int ShapeNumber { get { return this.shapeNumber; } }
        /// <summary>
        /// Gets the <see cref="Shapefile"/> object for this inserted shape.
        /// </summary>
        public Shapefile Shapefile
        {
            // The first access looks the handle up with type Shapefile and stores the result. If
            // the lookup returns null, the cache stays null and the lookup repeats on the next
            // access.
            get
            {
                if (this.shapefile == null)
                {
                    this.shapefile = (Shapefile)this.drawing.GetObjectTable().GetObjectOfType(this.shapefileHandle, ObjectType.Shapefile);
                }
                return this.shapefile;
            }
        }
        /// <summary>Gets the thickness of the inserted shape.</summary>
        public double Thickness { get { return this.thickness; } }

        /// <summary>
        /// R15, R18 and R21 go to ReadR15, and R24 and R27 go to ReadR24; other versions read
        /// nothing.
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
        /// <summary>
        /// The fixed order is insertion point, scale factor, rotation, width factor, oblique angle,
        /// thickness, shape number, normal. Reordering these reads would assign values to the wrong
        /// properties.
        /// </summary>
        private void ReadR15(byte[] data)
        {
            CompactInteger objectHandleReader;
            BitStream dataReader;
            int handleStart, dataStart;
            dataReader = new BitStream(data);
            dataReader.ReadCompactInt32WithLength(out dataStart);
            dataReader.ReadCompactSmallInt();
            handleStart = dataReader.ReadInt32();
            this.ReadEntity(dataReader);
            this.insertionPoint = dataReader.ReadPoint3dDouble();
            this.scaleFactor = dataReader.ReadDoubleTagged();
            this.rotation = dataReader.ReadDoubleTagged();
            this.widthFactor = dataReader.ReadDoubleTagged();
            this.obliqueAngle = dataReader.ReadDoubleTagged();
            this.thickness = dataReader.ReadDoubleTagged();
            // The shape number is a compact small int, read between the doubles and the normal.
            this.shapeNumber = dataReader.ReadCompactSmallInt();
            this.normal = dataReader.ReadPoint3dDouble();
            // Handles come from a new stream positioned by handleStart and dataStart, independent
            // of where the data reads ended.
            dataReader = this.SeekBitPosition(handleStart, dataStart, data);
            this.ReadHandles(dataReader);
            // The handle right after the common handles is the Shapefile reference.
            objectHandleReader = new CompactInteger();
            objectHandleReader.ReadValue(dataReader);
            this.shapefileHandle = objectHandleReader.GetValue();
            // A handle of 0 means no Shapefile, and any other value, such as 0x2A, sets
            // hasShapefile; the Shapefile getter does not check this flag.
            if (this.shapefileHandle != 0UL)
            {
                this.hasShapefile = true;
            }
            else
            {
                this.hasShapefile = false;
            }
        }
        /// <summary>
        /// The body is the same as ReadR15; only the header differs. Object size and handle size
        /// are read first, then a tagged int is discarded.
        /// </summary>
        private void ReadR24(byte[] data)
        {
            CompactInteger objectHandleReader;
            BitStream dataReader;
            int sizeLength, objectSize;
            objectSize = (dataReader = new BitStream(data)).ReadCompactInt32WithLength(out sizeLength);
            int handleSizeLength;
            int handleSize = (int)dataReader.ReadVarUInt64WithLength(out handleSizeLength);
            int dataStart = sizeLength + handleSizeLength;
            // For example, an objectSize of 30 and a handleSize of 48 give 30 * 8 - 48 = 192 for
            // handleStart.
            int handleStart = objectSize * 8 - handleSize;
            dataReader.ReadTaggedInt();
            this.ReadEntity(dataReader);
            this.insertionPoint = dataReader.ReadPoint3dDouble();
            this.scaleFactor = dataReader.ReadDoubleTagged();
            this.rotation = dataReader.ReadDoubleTagged();
            this.widthFactor = dataReader.ReadDoubleTagged();
            this.obliqueAngle = dataReader.ReadDoubleTagged();
            this.thickness = dataReader.ReadDoubleTagged();
            this.shapeNumber = dataReader.ReadCompactSmallInt();
            this.normal = dataReader.ReadPoint3dDouble();
            dataReader = this.SeekBitPosition(handleStart, dataStart, data);
            this.ReadHandles(dataReader);
            objectHandleReader = new CompactInteger();
            objectHandleReader.ReadValue(dataReader);
            this.shapefileHandle = objectHandleReader.GetValue();
            if (this.shapefileHandle != 0UL)
            {
                this.hasShapefile = true;
            }
            else
            {
                this.hasShapefile = false;
            }
        }
    }
}
