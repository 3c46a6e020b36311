using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
    /// <summary>
    /// Represents a block attribute instance. Block attributes are always associated with block reference
    /// objects (INSERT entities). The block attribute tag is used to identify the attribute.
    /// </summary>
    public class Attribute : DrawingEntity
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
        private string textValue;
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
        private bool isInvisible;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isConstant;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isVerify;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isPreset;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int dataFlags;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double elevation;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int generationFlags;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int fieldLength;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int attributeFlags;

        internal Attribute(
            Drawing drawing)
            : base(drawing)
        {
            // These are the defaults used before any read. scaleFactor stays 0 until a read sets
            // it to 1 or to the stored value.
            alignment = Alignment.Left;
            horizontalAlignment = HorizontalAlignment.Left;
            verticalAlignment = VerticalAlignment.Baseline;
            obliqueAngle = 0;
            rotation = 0;
            scaleFactor = 0;
            styleHandle = 0;
            objectKind = ObjectType.Attribute;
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
                // The combined alignment is the horizontal value plus an offset for each vertical
                // row: Baseline adds 0, Top adds 6, Middle adds 9 and Bottom adds 12. For example,
                // horizontal 1 with Middle gives 10. Any other vertical value returns the last
                // stored alignment, which is Left at first.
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
        /// Gets the attribute's value.
        /// </summary>
        public string Value
        {
            get
            {
                return textValue;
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
        /// Gets the underlying TextStyle entity.
        /// </summary>
        public TextStyle Style
        {
            get
            {
                // The style is looked up on first access and cached. A null result is looked up
                // again on the next access.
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
            // R18 shares the R15 layout and R27 shares the R24 layout. Any other version reads
            // nothing but is still marked dirty.
            if (version == FileVersion.R15)
            {
                ReadR15(bytes);
            }
            else if (version == FileVersion.R18)
            {
                ReadR15(bytes);
            }
            else if (version == FileVersion.R21)
            {
                ReadR21(bytes);
            }
            else if (version == FileVersion.R24 || version == FileVersion.R27)
            {
                ReadR24(bytes);
            }
            isDirty = true;
        }

        /// <summary>
        /// Reads the R15 layout, which R18 shares. Optional fields are present only when their
        /// data-flag bit is clear, so every read below must keep this order.
        /// </summary>
        private void ReadR15(byte[] bytes)
        {
            BitStream stream = new BitStream(bytes);

            stream.ReadCompactInt32WithLength(out int headerLength);
            // This value is read and thrown away. The read is still needed to move the stream to
            // the object size.
            stream.ReadCompactSmallInt();
            int objectSize = stream.ReadInt32(); // Entity object size
            ReadEntity(stream);

            // The data flags are kept in a field so that ToBytes writes the same optional fields
            // that were read here.
            dataFlags = stream.ReadByte(); // Data flags

            elevation = 0;
            // Bit 1 set means no elevation is stored. Elevation then stays 0, and Z of both points
            // is 0.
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

            // Bit 2 set means no alignment point is stored, and it stays at the origin. When it is
            // stored, X and Y are deltas from the insertion point, and Z takes the elevation.
            if ((2 & dataFlags) == 0) // If the data flags bit is not set
            {
                double x = stream.ReadDoubleDelta(insertionPoint.X);
                double y = stream.ReadDoubleDelta(insertionPoint.Y);
                textAlignmentPoint.X = x;
                textAlignmentPoint.Y = y;
                textAlignmentPoint.Z = elevation;
            }

            // The normal and thickness are always read, whatever the data flags say. The stream
            // decides whether their default values apply.
            normal = stream.ReadOptionalUnitZ(); // Normal vector

            thickness = stream.ReadOptionalDouble(); // Thickness

            if ((4 & dataFlags) == 0) // If the data flags bit is not set
                obliqueAngle = stream.ReadDouble(); // Oblique angle

            if ((8 & dataFlags) == 0) // If the data flags bit is not set
                rotation = stream.ReadDouble(); // Rotation angle

            height = stream.ReadDouble(); // Height of the text

            // Bit 16 set means the scale is not stored, and it defaults to 1.
            scaleFactor = 1;
            if ((16 & dataFlags) == 0) // x scale factor
                scaleFactor = stream.ReadDouble();

            // Read the text string comprising the attribute value
            textValue = stream.ReadString();

            // When bit 32 is set no generation flags are stored, so both mirror flags below end up
            // false.
            generationFlags = 0;
            if ((32 & dataFlags) == 0) // If the data flags bit is not set
                generationFlags = stream.ReadCompactSmallInt(); // Text generation flags

            // Generation flag bit 2 marks backward text and bit 4 marks upside-down text. Other
            // bits are kept only in generationFlags.
            if ((2 & generationFlags) == 0)
                isBackward = false;
            else
                isBackward = true;

            if ((4 & generationFlags) == 0)
                isUpsideDown = false;
            else
                isUpsideDown = true;

            // When bit 64 or bit 128 is set, the alignment keeps its current value. On a new
            // object that is Left or Baseline from the constructor.
            if ((64 & dataFlags) == 0) // If the data flags bit is not set
                horizontalAlignment = (HorizontalAlignment)stream.ReadCompactSmallInt(); // Horizontal alignment type

            if ((128 & dataFlags) == 0) // If the data flags bit is not set
                verticalAlignment = (VerticalAlignment)stream.ReadCompactSmallInt(); // Vertical alignment type

            tag = stream.ReadString();

            // The field length and raw attribute flags are stored so ToBytes can write them back
            // unchanged.
            fieldLength = stream.ReadCompactSmallInt();
            attributeFlags = stream.ReadByte();

            // Attribute flag bits 1, 2, 4 and 8 map to invisible, constant, verify and preset.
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

            // The handle section is found from objectSize and headerLength, not from where the
            // data reads stopped. This means a misread field does not shift the handles.
            stream = SeekBitPosition(objectSize, headerLength, bytes);
            ReadHandles(stream);

            // The text style handle follows the common entity handles. Style resolves it only when
            // first accessed.
            CompactInteger handle = new CompactInteger();
            handle.ReadValue(stream);
            styleHandle = handle.GetValue(); // TextStyle handle
        }

        /// <summary>
        /// The R21 layout matches R15 up to the flags. The value and tag strings are not inline;
        /// they are read as wide strings from a separate string area.
        /// </summary>
        private void ReadR21(byte[] bytes)
        {
            BitStream stream = new BitStream(bytes);

            stream.ReadCompactInt32WithLength(out int headerLength);
            stream.ReadCompactSmallInt();
            int objectSize = stream.ReadInt32(); // Entity object size
            ReadEntity(stream);

            int flags = stream.ReadByte(); // Data flags

            double z = 0;
            if ((1 & flags) == 0)
                z = stream.ReadDouble(); // Elevation

            // Insertion point
            Point2d point2d = stream.ReadPoint2dRaw();

            insertionPoint = new Point3d();
            insertionPoint.X = point2d.X;
            insertionPoint.Y = point2d.Y;
            insertionPoint.Z = z;

            textAlignmentPoint = new Point3d();
            textAlignmentPoint.X = 0;
            textAlignmentPoint.Y = 0;
            textAlignmentPoint.Z = 0;

            if ((2 & flags) == 0) // If the data flags bit is not set
            {
                double x = stream.ReadDoubleDelta(insertionPoint.X);
                double y = stream.ReadDoubleDelta(insertionPoint.Y);
                textAlignmentPoint.X = x;
                textAlignmentPoint.Y = y;
                textAlignmentPoint.Z = z;
            }

            normal = stream.ReadOptionalUnitZ(); // Normal vector

            thickness = stream.ReadOptionalDouble(); // Thickness

            if ((4 & flags) == 0) // If the data flags bit is not set
                obliqueAngle = stream.ReadDouble(); // Oblique angle

            if ((8 & flags) == 0) // If the data flags bit is not set
                rotation = stream.ReadDouble(); // Rotation angle

            height = stream.ReadDouble(); // Height of the text

            scaleFactor = 1;
            if ((16 & flags) == 0) // x scale factor
                scaleFactor = stream.ReadDouble();

            int textFlags = 0;
            if ((32 & flags) == 0) // If the data flags bit is not set
                textFlags = stream.ReadCompactSmallInt(); // Text generation flags

            if ((2 & textFlags) == 0)
                isBackward = false;
            else
                isBackward = true;

            if ((4 & textFlags) == 0)
                isUpsideDown = false;
            else
                isUpsideDown = true;

            if ((64 & flags) == 0) // If the data flags bit is not set
                horizontalAlignment = (HorizontalAlignment)stream.ReadCompactSmallInt(); // Horizontal alignment type

            if ((128 & flags) == 0) // If the data flags bit is not set
                verticalAlignment = (VerticalAlignment)stream.ReadCompactSmallInt(); // Vertical alignment type

            // The field length is read only to advance the stream, and R21 does not keep it.
            stream.ReadCompactSmallInt();
            int attrFlags = stream.ReadByte();

            if ((1 & attrFlags) != 0)
                isInvisible = true;
            else
                isInvisible = false;

            if ((2 & attrFlags) != 0)
                isConstant = true;
            else
                isConstant = false;

            if ((4 & attrFlags) != 0)
                isVerify = true;
            else
                isVerify = false;

            if ((8 & attrFlags) != 0)
                isPreset = true;
            else
                isPreset = false;

            // This single bit must be consumed before the reader moves on to the strings.
            stream.ReadOneBit();

            // Read the text string comprising the attribute value
            stream = SeekRecordStart(objectSize, headerLength, bytes);
            textValue = stream.ReadStringWide();
            tag = stream.ReadStringWide();

            stream = SeekBitPosition(objectSize, headerLength, bytes);
            ReadHandles(stream);

            CompactInteger handle = new CompactInteger();
            handle.ReadValue(stream);
            styleHandle = handle.GetValue(); // TextStyle handle
        }

        /// <summary>
        /// In R24 the object size and the handle-stream size come from length-prefixed headers.
        /// They are no longer an Int32 inside the body.
        /// </summary>
        private void ReadR24(byte[] bytes)
        {
            BitStream stream = new BitStream(bytes);

            int objectSize = stream.ReadCompactInt32WithLength(out int sizeLength);
            int handleStreamBits = (int)stream.ReadVarUInt64WithLength(out int handleLength);
            // headerLength is the sum of both prefix lengths, so the seeks below skip both
            // headers.
            int headerLength = sizeLength + handleLength;
            // The data size in bits is the whole object minus the handle stream. For example, 40
            // bytes with 72 handle bits gives 320 - 72 = 248.
            int dataBits = objectSize * 8 - handleStreamBits;

            // This value is read and discarded to reach the common entity data.
            stream.ReadTaggedInt();

            ReadEntity(stream);

            int flags = stream.ReadByte(); // Data flags

            double z = 0;
            if ((1 & flags) == 0)
                z = stream.ReadDouble(); // Elevation

            // Insertion point
            Point2d point2d = stream.ReadPoint2dRaw();

            insertionPoint = new Point3d();
            insertionPoint.X = point2d.X;
            insertionPoint.Y = point2d.Y;
            insertionPoint.Z = z;

            textAlignmentPoint = new Point3d();
            textAlignmentPoint.X = 0;
            textAlignmentPoint.Y = 0;
            textAlignmentPoint.Z = 0;

            if ((2 & flags) == 0) // If the data flags bit is not set
            {
                double x = stream.ReadDoubleDelta(insertionPoint.X);
                double y = stream.ReadDoubleDelta(insertionPoint.Y);
                textAlignmentPoint.X = x;
                textAlignmentPoint.Y = y;
                textAlignmentPoint.Z = z;
            }

            normal = stream.ReadOptionalUnitZ(); // Normal vector

            thickness = stream.ReadOptionalDouble(); // Thickness

            if ((4 & flags) == 0) // If the data flags bit is not set
                obliqueAngle = stream.ReadDouble(); // Oblique angle

            if ((8 & flags) == 0) // If the data flags bit is not set
                rotation = stream.ReadDouble(); // Rotation angle

            height = stream.ReadDouble(); // Height of the text

            scaleFactor = 1;
            if ((16 & flags) == 0) // x scale factor
                scaleFactor = stream.ReadDouble();

            int textFlags = 0;
            if ((32 & flags) == 0) // If the data flags bit is not set
                textFlags = stream.ReadCompactSmallInt(); // Text generation flags

            if ((2 & textFlags) == 0)
                isBackward = false;
            else
                isBackward = true;

            if ((4 & textFlags) == 0)
                isUpsideDown = false;
            else
                isUpsideDown = true;

            if ((64 & flags) == 0) // If the data flags bit is not set
                horizontalAlignment = (HorizontalAlignment)stream.ReadCompactSmallInt(); // Horizontal alignment type

            if ((128 & flags) == 0) // If the data flags bit is not set
                verticalAlignment = (VerticalAlignment)stream.ReadCompactSmallInt(); // Vertical alignment type

            // R24 has one extra byte before the field length that R21 does not have, and it is
            // discarded.
            stream.ReadByte();
            stream.ReadCompactSmallInt();
            int attrFlags = stream.ReadByte();

            if ((1 & attrFlags) != 0)
                isInvisible = true;
            else
                isInvisible = false;

            if ((2 & attrFlags) != 0)
                isConstant = true;
            else
                isConstant = false;

            if ((4 & attrFlags) != 0)
                isVerify = true;
            else
                isVerify = false;

            if ((8 & attrFlags) != 0)
                isPreset = true;
            else
                isPreset = false;

            stream.ReadOneBit();

            // Read the text string comprising the attribute value
            stream = SeekRecordStart(dataBits, headerLength, bytes);
            textValue = stream.ReadStringWide();
            tag = stream.ReadStringWide();

            stream = SeekBitPosition(dataBits, headerLength, bytes);
            ReadHandles(stream);

            CompactInteger handle = new CompactInteger();
            handle.ReadValue(stream);
            styleHandle = handle.GetValue(); // TextStyle handle
        }

        /// <summary>
        /// Writes the object to bytes.
        /// </summary>
        /// <returns>The bytes.</returns>
        private byte[] ToBytes()
        {
            BitStream stream = new BitStream();
            stream.StartWriting();
            stream.WriteCompactSmallInt(2);

            // The bit position where object data starts is recorded, and a zero Int32 is written
            // at that point. Both start and end positions are passed to AppendCrc.
            int section_start_pos = stream.GetBitPosition(); // Object data start
            stream.WriteInt32(0);

            WriteEntity(stream);

            // The data flags that were read decide which optional fields are written, so the
            // output follows the ReadR15 layout.
            stream.WriteByte((byte)dataFlags);

            if ((1 & dataFlags) == 0)
                stream.WriteDouble(elevation);

            stream.WritePoint2dRaw(new Point2d(insertionPoint.X, insertionPoint.Y));

            if ((2 & dataFlags) == 0)
            {
                stream.WriteDoubleDelta(textAlignmentPoint.X, insertionPoint.X);
                stream.WriteDoubleDelta(textAlignmentPoint.Y, insertionPoint.Y);
            }

            stream.WriteOptionalUnitZ(normal);
            stream.WriteOptionalDouble(thickness);

            if ((4 & dataFlags) == 0)
                stream.WriteDouble(obliqueAngle);

            if ((8 & dataFlags) == 0)
                stream.WriteDouble(rotation);

            stream.WriteDouble(height);

            if ((16 & dataFlags) == 0)
                stream.WriteDouble(scaleFactor);

            // The value and tag are written length-prefixed, in the places where ReadR15 reads
            // them.
            stream.WriteLengthPrefixedString(textValue);

            if ((32 & dataFlags) == 0)
                stream.WriteCompactSmallInt(generationFlags);

            if ((64 & dataFlags) == 0)
                stream.WriteCompactSmallInt((int)horizontalAlignment);

            if ((128 & dataFlags) == 0)
                stream.WriteCompactSmallInt((int)verticalAlignment);

            stream.WriteLengthPrefixedString(tag);
            stream.WriteCompactSmallInt(fieldLength);

            stream.WriteByte((byte)attributeFlags);

            // The end position is taken before the handles are written, so the handles fall after
            // the range passed to AppendCrc.
            int section_end_pos = stream.GetBitPosition();
            WriteHandles(stream);

            CompactInteger handle = new CompactInteger();
            // The style handle is written with a fixed width of 5.
            handle.SetWidth(5); // size of handle
            handle.SetValue(styleHandle);
            handle.WriteValue(stream);
            byte[] data = stream.FinishWriting();

            byte[] bytes = AppendCrc(data, section_start_pos, section_end_pos);

            return bytes;
        }
    }
}
