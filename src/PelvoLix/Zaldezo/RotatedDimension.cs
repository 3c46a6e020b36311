/*
 * Reads a rotated linear dimension. The common entity fields come first, then shared dimension
 * data through ReadVersionedData, then two extension line origins, the dimension line location and
 * two tagged angles, and finally the handles through ReadHandles and ReadObjectHandles. R15 and
 * R18 share a reader. R21 and the R24/R27 reader also read the inherited textOverride as a wide
 * string from a second stream before the handles. The three readers differ otherwise only in how
 * dataStart and handleStart are obtained.
 */
namespace PelvoLix.Zaldezo
{
    using System.Diagnostics;

    /// <summary>Represents a Dimension Linear Entity with a rotation value added to the dimension line.</summary>
    public class RotatedDimension : Dimension
    {
        /// <summary>
        /// The five fields below are assigned only by the ReadR* methods and keep their default
        /// values until ReadFromBytes runs.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point3d extensionLine1Origin;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point3d extensionLine2Origin;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point3d dimensionLineLocation;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double extensionLineRotation;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double dimensionLineRotation;
        internal RotatedDimension(Drawing drawing) : base(drawing)
        {
            this.objectKind = global::PelvoLix.Zaldezo.ObjectType.RotatedDimension;
        }

        /// <summary>Gets the dimension line extension's 3D point of origin.</summary>
        public Point3d ExtensionLine1Origin { get { return this.extensionLine1Origin; } }
        /// <summary>Gets the dimension line extension's 3D point of origin.</summary>
        public Point3d ExtensionLine2Origin { get { return this.extensionLine2Origin; } }
        /// <summary>Gets the 3D point of origin where both dimension lines start.</summary>
        public Point3d DimensionLineLocation { get { return this.dimensionLineLocation; } }
        /// <summary>
        /// Gets the angle (in degrees) between the first extension line origin and the second extension line origin.
        /// </summary>
        public double ExtensionLineRotation { get { return this.extensionLineRotation; } }
        /// <summary>Gets the rotational angle (in degrees) of the dimension line.</summary>
        public double DimensionLineRotation { get { return this.dimensionLineRotation; } }
        /// <summary>
        /// R18 uses the R15 reader, which does not read textOverride; R21 uses its own reader; R27
        /// uses the R24 reader.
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
                ReadR21(data);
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
        /// Reads must follow the order entity, versioned data, three points, two angles;
        /// ReadVersionedData has to consume its part before the first origin is read.
        /// </summary>
        private void ReadR15(byte[] data)
        {
            BitStream dataReader;
            int handleStart, dataStart;
            dataReader = new BitStream(data);
            dataReader.ReadCompactInt32WithLength(out dataStart);
            dataReader.ReadCompactSmallInt();
            handleStart = dataReader.ReadInt32();
            this.ReadEntity(dataReader);
            this.ReadVersionedData(dataReader);
            extensionLine1Origin = dataReader.ReadPoint3dDouble();
            extensionLine2Origin = dataReader.ReadPoint3dDouble();
            dimensionLineLocation = dataReader.ReadPoint3dDouble();
            // Both angles use the tagged double encoding; the properties describe them as degrees.
            extensionLineRotation = dataReader.ReadDoubleTagged();
            dimensionLineRotation = dataReader.ReadDoubleTagged();
            // ReadHandles and ReadObjectHandles share one reader, so the common handles must be
            // consumed before the dimension's own.
            dataReader = this.SeekBitPosition(handleStart, dataStart, data);
            this.ReadHandles(dataReader);
            ReadObjectHandles(dataReader);
        }
        private void ReadR21(byte[] data)
        {
            BitStream dataReader;
            int handleStart, dataStart;
            dataReader = new BitStream(data);
            dataReader.ReadCompactInt32WithLength(out dataStart);
            dataReader.ReadCompactSmallInt();
            handleStart = dataReader.ReadInt32();
            this.ReadEntity(dataReader);
            ReadVersionedData(dataReader);
            extensionLine1Origin = dataReader.ReadPoint3dDouble();
            extensionLine2Origin = dataReader.ReadPoint3dDouble();
            dimensionLineLocation = dataReader.ReadPoint3dDouble();
            extensionLineRotation = dataReader.ReadDoubleTagged();
            dimensionLineRotation = dataReader.ReadDoubleTagged();
            // textOverride sits outside the main stream. It is read from a separate stream before
            // the handle stream replaces the reader.
            dataReader = this.SeekRecordStart(handleStart, dataStart, data);
            this.textOverride = dataReader.ReadStringWide();
            dataReader = this.SeekBitPosition(handleStart, dataStart, data);
            this.ReadHandles(dataReader);
            ReadObjectHandles(dataReader);
        }
        private void ReadR24(byte[] data)
        {
            BitStream dataReader;
            int objectSize, sizeLength;
            objectSize = (dataReader = new BitStream(data)).ReadCompactInt32WithLength(out sizeLength);
            int handleSizeLength;
            int handleSize = (int)dataReader.ReadVarUInt64WithLength(out handleSizeLength);
            int dataStart = sizeLength + handleSizeLength;
            // For example, an objectSize of 64 and a handleSize of 160 give 64 * 8 - 160 = 352 for
            // handleStart.
            int handleStart = objectSize * 8 - handleSize;
            dataReader.ReadTaggedInt();
            this.ReadEntity(dataReader);
            ReadVersionedData(dataReader);
            extensionLine1Origin = dataReader.ReadPoint3dDouble();
            extensionLine2Origin = dataReader.ReadPoint3dDouble();
            dimensionLineLocation = dataReader.ReadPoint3dDouble();
            extensionLineRotation = dataReader.ReadDoubleTagged();
            dimensionLineRotation = dataReader.ReadDoubleTagged();
            dataReader = this.SeekRecordStart(handleStart, dataStart, data);
            this.textOverride = dataReader.ReadStringWide();
            dataReader = this.SeekBitPosition(handleStart, dataStart, data);
            this.ReadHandles(dataReader);
            ReadObjectHandles(dataReader);
        }
    }
}
