using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
    /// <summary>
    /// Represents a block attribute definition. Attribute definitions describe the attributes
    /// that block references (INSERT entities) carry. The tag is used to identify the attribute.
    /// </summary>
    public class AttributeDefinition : DrawingEntity
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point3d insertionPoint;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Alignment alignment;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private HorizontalAlignment horizontalAlignment;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private VerticalAlignment verticalAlignment;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isBackward;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isUpsideDown;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double height;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point3d normal;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double obliqueAngle;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double rotation;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double scaleFactor;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string defaultValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private TextStyle style;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ulong styleHandle;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double thickness;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point3d textAlignmentPoint;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string tag;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string prompt;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isInvisible;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isConstant;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isVerify;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isPreset;

        internal AttributeDefinition(
            Drawing drawing)
            : base(drawing)
        {
            // These defaults hold until a read replaces them. scaleFactor is 0 until a read sets
            // it.
            alignment = Alignment.Left;
            horizontalAlignment = HorizontalAlignment.Left;
            verticalAlignment = VerticalAlignment.Baseline;
            obliqueAngle = 0;
            rotation = 0;
            scaleFactor = 0;
            styleHandle = 0;
            objectKind = ObjectType.AttributeDefinition;
        }

        /// <summary>
        /// Gets the insertion point of the attribute.
        /// </summary>
        public Point3d InsertionPoint
        {
            get
            {
                return insertionPoint;
            }
        }

        /// <summary>
        /// Gets the attribute alignment.
        /// </summary>
        public Alignment Alignment
        {
            get
            {
                if (verticalAlignment == VerticalAlignment.Baseline)
                    alignment = (Alignment)horizontalAlignment;
                else if (verticalAlignment == VerticalAlignment.Top)
                    alignment = (Alignment)((int)horizontalAlignment + 6);
                else if (verticalAlignment == VerticalAlignment.Middle)
                    alignment = (Alignment)((int)horizontalAlignment + 9);
                else if (verticalAlignment == VerticalAlignment.Bottom)
                    alignment = (Alignment)((int)horizontalAlignment + 12);
                return alignment;
            }
        }

        /// <summary>
        /// Gets the attribute horizontal alignment.
        /// </summary>
        public HorizontalAlignment HorizontalAlignment
        {
            get
            {
                return horizontalAlignment;
            }
        }

        /// <summary>
        /// Gets the attribute vertical alignment.
        /// </summary>
        public VerticalAlignment VerticalAlignment
        {
            get
            {
                return verticalAlignment;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this attribute is invisible.
        /// </summary>
        public bool IsInvisible
        {
            get
            {
                return isInvisible;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this attribute is constant.
        /// </summary>
        public bool IsConstant
        {
            get
            {
                return isConstant;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this attribute requires verification.
        /// </summary>
        public bool IsVerify
        {
            get
            {
                return isVerify;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this attribute is a preset attribute.
        /// </summary>
        public bool IsPreset
        {
            get
            {
                return isPreset;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this attribute is mirrored horizontally.
        /// </summary>
        public bool IsBackward
        {
            get
            {
                return isBackward;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this attribute is mirrored vertically.
        /// </summary>
        public bool IsUpsideDown
        {
            get
            {
                return isUpsideDown;
            }
        }

        /// <summary>
        /// Gets the height of the text.
        /// </summary>
        public double Height
        {
            get
            {
                return height;
            }
        }

        /// <summary>
        /// Gets the normal vector for this attribute.
        /// </summary>
        public Point3d Normal
        {
            get
            {
                return normal;
            }
        }

        /// <summary>
        /// Gets the oblique angle.
        /// </summary>
        public double ObliqueAngle
        {
            get
            {
                return obliqueAngle;
            }
        }

        /// <summary>
        /// Gets the text rotation.
        /// </summary>
        public double Rotation
        {
            get
            {
                return rotation;
            }
        }

        /// <summary>
        /// Gets the x scale factor.
        /// </summary>
        public double ScaleFactor
        {
            get
            {
                return scaleFactor;
            }
        }

        /// <summary>
        /// Gets the attribute definition's default value.
        /// </summary>
        public string DefaultValue
        {
            get
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Gets the attribute's tag.
        /// </summary>
        public string Tag
        {
            get
            {
                return tag;
            }
        }

        /// <summary>
        /// Gets the attribute definition's prompt.
        /// </summary>
        public string Prompt
        {
            get
            {
                return prompt;
            }
        }

        /// <summary>
        /// Gets the underlying TextStyle entity.
        /// </summary>
        public TextStyle Style
        {
            get
            {
                if (style == null)
                    style = (TextStyle)drawing.GetObjectTable().GetObjectOfType(styleHandle, ObjectType.TextStyle);
                return style;
            }
        }

        /// <summary>
        /// Gets the thickness or the text extrusion along the normal direction; 0=no extrusion.
        /// </summary>
        public double Thickness
        {
            get
            {
                return thickness;
            }
        }

        /// <summary>
        /// Gets the text alignment point.
        /// </summary>
        public Point3d TextAlignmentPoint
        {
            get
            {
                return textAlignmentPoint;
            }
        }

        /// <summary>
        /// Reads the object from the bytes.
        /// </summary>
        /// <param name="bytes">The bytes.</param>
        /// <param name="version">The version.</param>
        internal override void ReadFromBytes(byte[] bytes, FileVersion version)
        {
            // Unlike Attribute, this method does not set isDirty. Any version not listed here
            // leaves every field at its default.
            if (version == FileVersion.R15)
            {
                ReadR15(bytes);
                return;
            }
            if (version == FileVersion.R18)
            {
                ReadR15(bytes);
                return;
            }
            if (version == FileVersion.R21)
            {
                ReadR21(bytes);
                return;
            }
            if (version == FileVersion.R24 || version == FileVersion.R27)
            {
                ReadR24(bytes);
            }
        }

        /// <summary>
        /// Reads the R15 and R18 layout. Unlike Attribute, the data flags, elevation and generation
        /// flags are kept in locals only.
        /// </summary>
        private void ReadR15(byte[] bytes)
        {
            BitStream stream = new BitStream(bytes);

            stream.ReadCompactInt32WithLength(out int headerLength);
            stream.ReadCompactSmallInt();
            int objectSize = stream.ReadInt32(); // Entity object size
            ReadEntity(stream);

            int dataFlags = stream.ReadByte(); // Data flags
            double elevation = 0;

            // Bit 1 set means no elevation is stored, and Z stays 0.
            if ((1 & dataFlags) == 0)
                elevation = stream.ReadDouble(); // Elevation

            // Insertion point
            Point2d point2d = stream.ReadPoint2dRaw();

            insertionPoint = new Point3d();
            insertionPoint.X = point2d.X;
            insertionPoint.Y = point2d.Y;
            insertionPoint.Z = elevation;

            textAlignmentPoint = new Point3d();
            textAlignmentPoint.X = 0;
            textAlignmentPoint.Y = 0;
            textAlignmentPoint.Z = 0;

            // When bit 2 is clear, the alignment point is stored as deltas from the insertion
            // point. Otherwise it stays at the origin.
            if ((2 & dataFlags) == 0) // If the data flags bit is not set
            {
                double x = stream.ReadDoubleDelta(insertionPoint.X);
                double y = stream.ReadDoubleDelta(insertionPoint.Y);
                textAlignmentPoint.X = x;
                textAlignmentPoint.Y = y;
                textAlignmentPoint.Z = elevation;
            }

            normal = stream.ReadOptionalUnitZ(); // Normal vector for this attribute definition

            thickness = stream.ReadOptionalDouble(); // Thickness

            if ((4 & dataFlags) == 0) // If the data flags bit is not set
                obliqueAngle = stream.ReadDouble(); // Oblique angle

            if ((8 & dataFlags) == 0) // If the data flags bit is not set
                rotation = stream.ReadDouble(); // Rotation angle

            height = stream.ReadDouble(); // Height of the text

            scaleFactor = 1;
            // Bit 16 set means the scale is not stored, and it defaults to 1.
            if ((16 & dataFlags) == 0) // x scale factor
                scaleFactor = stream.ReadDouble();

            // Read the text string comprising the default value
            defaultValue = stream.ReadString();

            int generationFlags = 0;
            if ((32 & dataFlags) == 0) // If the data flags bit is not set
                generationFlags = stream.ReadCompactSmallInt(); // Text generation flags

            // With bit 32 set no generation flags are read, so both mirror flags are false.
            if ((2 & generationFlags) == 0)
                isBackward = false;
            else
                isBackward = true;

            if ((4 & generationFlags) == 0)
                isUpsideDown = false;
            else
                isUpsideDown = true;

            // When bit 64 or bit 128 is set, the alignment fields keep their constructor defaults.
            if ((64 & dataFlags) == 0) // If the data flags bit is not set
                horizontalAlignment = (HorizontalAlignment)stream.ReadCompactSmallInt(); // Horizontal alignment type

            if ((128 & dataFlags) == 0) // If the data flags bit is not set
                verticalAlignment = (VerticalAlignment)stream.ReadCompactSmallInt(); // Vertical alignment type

            tag = stream.ReadString();

            // The field length is read and thrown away; only the stream position matters here.
            stream.ReadCompactSmallInt();
            int attributeFlags = stream.ReadByte();

            if ((1 & attributeFlags) != 0)
                isInvisible = true;
            else
                isInvisible = false;

            if ((2 & attributeFlags) != 0)
                isConstant = true;
            else
                isConstant = false;

            if ((4 & attributeFlags) != 0)
                isVerify = true;
            else
                isVerify = false;

            if ((8 & attributeFlags) != 0)
                isPreset = true;
            else
                isPreset = false;

            // In this layout the prompt comes inline after the attribute flags byte.
            prompt = stream.ReadString();

            // The handles are found from the header sizes, not from the current read position.
            stream = SeekBitPosition(objectSize, headerLength, bytes);
            ReadHandles(stream);

            CompactInteger handle = new CompactInteger();
            handle.ReadValue(stream);
            styleHandle = handle.GetValue(); // TextStyle handle
        }

        private void ReadR21(byte[] bytes)
        {
            BitStream stream = new BitStream(bytes);

            stream.ReadCompactInt32WithLength(out int headerLength);
            stream.ReadCompactSmallInt();
            int objectSize = stream.ReadInt32(); // Entity object size
            ReadEntity(stream);

            int dataFlags = stream.ReadByte(); // Data flags
            double elevation = 0;

            if ((1 & dataFlags) == 0)
                elevation = stream.ReadDouble(); // Elevation

            // Insertion point
            Point2d point2d = stream.ReadPoint2dRaw();

            insertionPoint = new Point3d();
            insertionPoint.X = point2d.X;
            insertionPoint.Y = point2d.Y;
            insertionPoint.Z = elevation;

            textAlignmentPoint = new Point3d();
            textAlignmentPoint.X = 0;
            textAlignmentPoint.Y = 0;
            textAlignmentPoint.Z = 0;

            if ((2 & dataFlags) == 0) // If the data flags bit is not set
            {
                double x = stream.ReadDoubleDelta(insertionPoint.X);
                double y = stream.ReadDoubleDelta(insertionPoint.Y);
                textAlignmentPoint.X = x;
                textAlignmentPoint.Y = y;
                textAlignmentPoint.Z = elevation;
            }

            normal = stream.ReadOptionalUnitZ(); // Normal vector for this attribute definition

            thickness = stream.ReadOptionalDouble(); // Thickness

            if ((4 & dataFlags) == 0) // If the data flags bit is not set
                obliqueAngle = stream.ReadDouble(); // Oblique angle

            if ((8 & dataFlags) == 0) // If the data flags bit is not set
                rotation = stream.ReadDouble(); // Rotation angle

            height = stream.ReadDouble(); // Height of the text

            scaleFactor = 1;
            if ((16 & dataFlags) == 0) // x scale factor
                scaleFactor = stream.ReadDouble();

            int generationFlags = 0;
            if ((32 & dataFlags) == 0) // If the data flags bit is not set
                generationFlags = stream.ReadCompactSmallInt(); // Text generation flags

            if ((2 & generationFlags) == 0)
                isBackward = false;
            else
                isBackward = true;

            if ((4 & generationFlags) == 0)
                isUpsideDown = false;
            else
                isUpsideDown = true;

            if ((64 & dataFlags) == 0) // If the data flags bit is not set
                horizontalAlignment = (HorizontalAlignment)stream.ReadCompactSmallInt(); // Horizontal alignment type

            if ((128 & dataFlags) == 0) // If the data flags bit is not set
                verticalAlignment = (VerticalAlignment)stream.ReadCompactSmallInt(); // Vertical alignment type

            stream.ReadCompactSmallInt();
            int attributeFlags = stream.ReadByte();

            if ((1 & attributeFlags) != 0)
                isInvisible = true;
            else
                isInvisible = false;

            if ((2 & attributeFlags) != 0)
                isConstant = true;
            else
                isConstant = false;

            if ((4 & attributeFlags) != 0)
                isVerify = true;
            else
                isVerify = false;

            if ((8 & attributeFlags) != 0)
                isPreset = true;
            else
                isPreset = false;

            stream.ReadOneBit();

            // Read the text strings
            stream = SeekRecordStart(objectSize, headerLength, bytes);
            defaultValue = stream.ReadStringWide();
            tag = stream.ReadStringWide();
            prompt = stream.ReadStringWide();

            stream = SeekBitPosition(objectSize, headerLength, bytes);
            ReadHandles(stream);

            CompactInteger handle = new CompactInteger();
            handle.ReadValue(stream);
            styleHandle = handle.GetValue(); // TextStyle handle
        }

        private void ReadR24(byte[] bytes)
        {
            BitStream stream = new BitStream(bytes);

            int objectSize = stream.ReadCompactInt32WithLength(out int sizeLength);
            int handleStreamBits = (int)stream.ReadVarUInt64WithLength(out int handleLength);
            int headerLength = sizeLength + handleLength;
            // The data size in bits is the object bytes times 8 minus the handle-stream bits. For
            // example, 40 bytes with 72 handle bits gives 248.
            int dataBits = objectSize * 8 - handleStreamBits;

            // This value is read and discarded to reach the entity data.
            stream.ReadTaggedInt();

            ReadEntity(stream);

            int dataFlags = stream.ReadByte(); // Data flags
            double elevation = 0;

            if ((1 & dataFlags) == 0)
                elevation = stream.ReadDouble(); // Elevation

            // Insertion point
            Point2d point2d = stream.ReadPoint2dRaw();

            insertionPoint = new Point3d();
            insertionPoint.X = point2d.X;
            insertionPoint.Y = point2d.Y;
            insertionPoint.Z = elevation;

            textAlignmentPoint = new Point3d();
            textAlignmentPoint.X = 0;
            textAlignmentPoint.Y = 0;
            textAlignmentPoint.Z = 0;

            if ((2 & dataFlags) == 0) // If the data flags bit is not set
            {
                double x = stream.ReadDoubleDelta(insertionPoint.X);
                double y = stream.ReadDoubleDelta(insertionPoint.Y);
                textAlignmentPoint.X = x;
                textAlignmentPoint.Y = y;
                textAlignmentPoint.Z = elevation;
            }

            normal = stream.ReadOptionalUnitZ(); // Normal vector for this attribute definition

            thickness = stream.ReadOptionalDouble(); // Thickness

            if ((4 & dataFlags) == 0) // If the data flags bit is not set
                obliqueAngle = stream.ReadDouble(); // Oblique angle

            if ((8 & dataFlags) == 0) // If the data flags bit is not set
                rotation = stream.ReadDouble(); // Rotation angle

            height = stream.ReadDouble(); // Height of the text

            scaleFactor = 1;
            if ((16 & dataFlags) == 0) // x scale factor
                scaleFactor = stream.ReadDouble();

            int generationFlags = 0;
            if ((32 & dataFlags) == 0) // If the data flags bit is not set
                generationFlags = stream.ReadCompactSmallInt(); // Text generation flags

            if ((2 & generationFlags) == 0)
                isBackward = false;
            else
                isBackward = true;

            if ((4 & generationFlags) == 0)
                isUpsideDown = false;
            else
                isUpsideDown = true;

            if ((64 & dataFlags) == 0) // If the data flags bit is not set
                horizontalAlignment = (HorizontalAlignment)stream.ReadCompactSmallInt(); // Horizontal alignment type

            if ((128 & dataFlags) == 0) // If the data flags bit is not set
                verticalAlignment = (VerticalAlignment)stream.ReadCompactSmallInt(); // Vertical alignment type

            stream.ReadCompactSmallInt();
            int attributeFlags = stream.ReadByte();

            if ((1 & attributeFlags) != 0)
                isInvisible = true;
            else
                isInvisible = false;

            if ((2 & attributeFlags) != 0)
                isConstant = true;
            else
                isConstant = false;

            if ((4 & attributeFlags) != 0)
                isVerify = true;
            else
                isVerify = false;

            if ((8 & attributeFlags) != 0)
                isPreset = true;
            else
                isPreset = false;

            // In this R24 layout one bit and then one byte are consumed after the flags. Attribute
            // reads its extra byte before the field length instead.
            stream.ReadOneBit();
            stream.ReadByte();

            // Read the text strings
            stream = SeekRecordStart(dataBits, headerLength, bytes);
            defaultValue = stream.ReadStringWide();
            tag = stream.ReadStringWide();
            prompt = stream.ReadStringWide();

            stream = SeekBitPosition(dataBits, headerLength, bytes);
            ReadHandles(stream);

            CompactInteger handle = new CompactInteger();
            handle.ReadValue(stream);
            styleHandle = handle.GetValue(); // TextStyle handle
        }
    }
}
