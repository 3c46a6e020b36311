/*
 * Decodes one text style table record from a binary drawing buffer and exposes the decoded values
 * through read-only properties. ReadFromBytes picks one of five decoders by file version. Each
 * decoder walks a BitStream field by field in a fixed order, storing values through the internal
 * setters and the inherited uniqueId, hasXData and extension-dictionary fields. The oldest layout
 * reads strings and handles inline from one stream. The newer layouts read the fixed fields first,
 * then open a second stream at the string area for the name and font files and a third at the
 * handle area. A version with no matching branch leaves every field at its default.
 */
using System;
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
    /// <summary>
    /// Represents a textstyle.
    /// </summary>
    public class TextStyle : DrawingObject
    {
        /// <summary>
        /// Set only by SetName, which every decoder calls, so it is null until ReadFromBytes has
        /// run for a handled version.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _name;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _vertical;
        /// <summary>
        /// Taken from the first of the two single flag bits read just before the height. It has no
        /// public property and is reached only through GetIsShapeFile.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _isShapeFile;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _height;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _width;
        /// <summary>
        /// Stored exactly as read. The decoders do no unit conversion, so the value is in whatever
        /// unit the buffer holds.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _oblique;
        /// <summary>
        /// Fourth tagged double of the record. It is read after the flag byte, not together with
        /// height, width and oblique.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _last;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _fontFile;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _bigFontFile;
        /// <summary>
        /// Backed by bit value 4 of the generation flag byte and exposed as IsUpsideDown.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _generationFlagsFlipY;
        /// <summary>
        /// Backed by bit value 2 of the same generation flag byte and exposed as IsBackward.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _generationFlagsMirrorX;

        internal TextStyle(Drawing drawing)
            : base(drawing)
        {
            // Records the kind in the inherited objectKind field, after the base constructor has
            // run with the owning drawing.
            this.objectKind = ObjectType.TextStyle;
        }

        /// <summary>
        /// Gets the name of the text style.
        /// </summary>
        public String Name
        {
            get
            {
                return _name;
            }
        }

        /// <summary>
        /// Gets whether the text style is vertical.
        /// </summary>
        public bool IsVertical
        {
            get
            {
                return _vertical;
            }
        }

        /// <summary>
        /// Gets whether the text style is reverse (mirror) drawn.
        /// </summary>
        public bool IsBackward
        {
            get
            {
                return _generationFlagsMirrorX;
            }
        }

        /// <summary>
        /// Gets whether the text style is upside down.
        /// </summary>
        public bool IsUpsideDown
        {
            get
            {
                return _generationFlagsFlipY;
            }
        }

        /// <summary>
        /// Internal only, so shape-file state is not part of the public surface.
        /// </summary>
        internal bool GetIsShapeFile()
        {
            return _isShapeFile;
        }

        /// <summary>
        /// Gets the fixed height of the text style.
        /// </summary>
        public double Height
        {
            get
            {
                return _height;
            }
        }

        /// <summary>
        /// Gets the width factor of the text style.
        /// </summary>
        public double Width
        {
            get
            {
                return _width;
            }
        }

        /// <summary>
        /// Gets the oblique angle in radians of the text style.
        /// </summary>
        public double ObliqueAngle
        {
            get
            {
                return _oblique;
            }
        }

        /// <summary>
        /// Gets the height last used of the text style.
        /// </summary>
        public double LastHeight
        {
            get
            {
                return _last;
            }
        }

        /// <summary>
        /// Gets the font file of the text style.
        /// </summary>
        public string FontFile
        {
            get
            {
                return _fontFile;
            }
        }

        /// <summary>
        /// Gets the big font file of the text style.
        /// </summary>
        public string BigFontFile
        {
            get
            {
                return _bigFontFile;
            }
        }

        /// <summary>
        /// The setters are internal and do no checking. The decoders below call them, and calling
        /// ReadFromBytes again with a handled version overwrites each value.
        /// </summary>
        internal void SetName(String value)
        {
            _name = value;
        }
        internal void SetIsVertical(bool value)
        {
            _vertical = value;
        }
        internal void SetIsShapeFile(bool value)
        {
            _isShapeFile = value;
        }
        internal void SetHeight(double value)
        {
            _height = value;
        }
        internal void SetWidth(double value)
        {
            _width = value;
        }
        internal void SetObliqueAngle(double value)
        {
            _oblique = value;
        }
        internal void SetLastHeight(double value)
        {
            _last = value;
        }
        internal void SetFontFile(string value)
        {
            _fontFile = value;
        }
        internal void SetBigFontFile(string value)
        {
            _bigFontFile = value;
        }
        internal void SetIsBackward(bool value)
        {
            _generationFlagsMirrorX = value;
        }
        internal void SetIsUpsideDown(bool value)
        {
            _generationFlagsFlipY = value;
        }

        /// <summary>
        /// Dispatches on exact version equality: R15 goes to the R14 decoder and R18 to the R2004
        /// one. Any other version matches no branch, reads nothing and throws nothing.
        /// </summary>
        internal override void ReadFromBytes(byte[] buffer, FileVersion fileVersion)
        {
            if (fileVersion == FileVersion.R15)
            {
                CreateObjectR14(buffer);
            }
            else if (fileVersion == FileVersion.R18)
            {
                CreateObjectR2004(buffer);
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
                CreateObjectR2013(buffer);
            }
        }

        /// <summary>
        /// Reads everything from one stream in file order, including the strings and trailing
        /// handles. Every read must stay in this sequence, because dropping or reordering one
        /// shifts all later fields.
        /// </summary>
        private void CreateObjectR14(byte[] buffer)
        {
            BitStream or;
            CompactInteger handle;
            int xDataSize;
            int numReactors;
            int i;
            int bitExtra;

            or = new BitStream(buffer);
            // The leading size values are read only to advance the stream. This layout never
            // seeks, so they are not kept.
            or.ReadCompactInt32();
            or.ReadCompactSmallInt();
            or.ReadInt32();

            handle = new CompactInteger();
            handle.ReadValue(or);
            // The first handle in the record is the record's own id.
            uniqueId = handle.GetValue();

            // Read the xdata
            xDataSize = or.ReadCompactSmallInt();
            // A size of zero means no extended data follows. Otherwise ReadExtendedData consumes
            // it from the same stream before the reactor count is read.
            if (xDataSize == 0)
            {
                hasXData = false;
            }
            else
            {
                this.ReadExtendedData(xDataSize, or);
                hasXData = true;
            }

            // Read the total number of reactors
            numReactors = or.ReadSmallTagged();

            // In this layout the name sits inline in the main stream, between the reactor count
            // and the flag bits.
            this.SetName(or.ReadString());

            // These three values are consumed and discarded, but they must still be read to reach
            // the flag bits.
            or.ReadOneBit();
            or.ReadCompactSmallInt();
            or.ReadOneBit();

            // Any nonzero bit marks the style as a shape-file style, and zero clears it.
            bitExtra = or.ReadOneBit();
            if (bitExtra == 0)
            {
                this.SetIsShapeFile(false);
            }
            else
            {
                this.SetIsShapeFile(true);
            }

            bitExtra = or.ReadOneBit();
            if (bitExtra == 0)
            {
                this.SetIsVertical(false);
            }
            else
            {
                this.SetIsVertical(true);
            }

            // Height, width factor and oblique angle follow as three tagged doubles in that order.
            this.SetHeight(or.ReadDoubleTagged());
            this.SetWidth(or.ReadDoubleTagged());
            this.SetObliqueAngle(or.ReadDoubleTagged());

            // The byte is tested by mask, so value 2 sets backward and value 4 sets upside down
            // independently. For example, 6 sets both, 4 sets only upside down, and 1 sets neither
            // because that bit is never tested.
            bitExtra = or.ReadByte();
            if ((bitExtra & 2) == 0)
            {
                this.SetIsBackward(false);
            }
            else
            {
                this.SetIsBackward(true);
            }
            if ((bitExtra & 4) == 0)
            {
                this.SetIsUpsideDown(false);
            }
            else
            {
                this.SetIsUpsideDown(true);
            }

            // The last-used height comes after the flag byte and before the two font file strings.
            this.SetLastHeight(or.ReadDoubleTagged());

            // Font file and big font file are read inline as narrow strings, in that order.
            this.SetFontFile(or.ReadString());
            this.SetBigFontFile(or.ReadString());

            // This handle is read and its value ignored. Reading it moves the stream on to the
            // reactor handles.
            handle.ReadValue(or);
            handle.GetValue();

            // Handle reactors
            for (i = 0; i < numReactors; i++)
            {
                // One handle is skipped per reactor counted earlier, so a count of zero skips
                // none.
                handle.ReadValue(or);
                handle.GetValue();
            }

            // Read XDictionary handle
            handle.ReadValue(or);
            // In this layout the dictionary handle is always present in the stream. A value of 0
            // stands for none, and any other value is kept as extensionDictionaryHandle.
            if (handle.GetValue() == 0)
            {
                hasExtensionDictionary = false;
            }
            else
            {
                extensionDictionaryHandle = handle.GetValue();
                hasExtensionDictionary = true;
            }

            // The last handle is consumed without being stored.
            handle.ReadValue(or);
            handle.GetValue();
        }

        /// <summary>
        /// Same layout as the R14 decoder, except for a presence bit after the reactor count. That
        /// bit decides whether an extension dictionary handle is in the stream at all. Handle
        /// values other than the own id and the dictionary are not kept.
        /// </summary>
        private void CreateObjectR2004(byte[] buffer)
        {
            BitStream or;
            CompactInteger handle;
            int xDataSize;
            int numReactors;
            int i;
            int bitExtra;
            bool dictionaryPresent;

            or = new BitStream(buffer);
            or.ReadCompactInt32();
            or.ReadCompactSmallInt();
            or.ReadInt32();

            handle = new CompactInteger();
            handle.ReadValue(or);
            uniqueId = handle.GetValue();

            // Read the xdata
            xDataSize = or.ReadCompactSmallInt();
            if (xDataSize == 0)
            {
                hasXData = false;
            }
            else
            {
                this.ReadExtendedData(xDataSize, or);
                hasXData = true;
            }

            // Read the total number of reactors
            numReactors = or.ReadSmallTagged();

            // The bit is inverted: 0 means a dictionary handle follows later, and 1 means it is
            // absent and no handle is read for it.
            if (or.ReadOneBit() == 0)
            {
                dictionaryPresent = true;
            }
            else
            {
                dictionaryPresent = false;
            }

            this.SetName(or.ReadString());

            or.ReadOneBit();
            or.ReadCompactSmallInt();
            or.ReadOneBit();

            bitExtra = or.ReadOneBit();
            if (bitExtra == 0)
            {
                this.SetIsShapeFile(false);
            }
            else
            {
                this.SetIsShapeFile(true);
            }

            bitExtra = or.ReadOneBit();
            if (bitExtra == 0)
            {
                this.SetIsVertical(false);
            }
            else
            {
                this.SetIsVertical(true);
            }

            this.SetHeight(or.ReadDoubleTagged());
            this.SetWidth(or.ReadDoubleTagged());
            this.SetObliqueAngle(or.ReadDoubleTagged());

            bitExtra = or.ReadByte();
            if ((bitExtra & 2) == 0)
            {
                this.SetIsBackward(false);
            }
            else
            {
                this.SetIsBackward(true);
            }
            if ((bitExtra & 4) == 0)
            {
                this.SetIsUpsideDown(false);
            }
            else
            {
                this.SetIsUpsideDown(true);
            }

            this.SetLastHeight(or.ReadDoubleTagged());

            this.SetFontFile(or.ReadString());
            this.SetBigFontFile(or.ReadString());

            // The handles from here on are only read to advance the stream; only the dictionary
            // handle is stored.
            handle.ReadValue(or);

            // Handle reactors
            for (i = 0; i < numReactors; i++)
            {
                handle.ReadValue(or);
            }

            // Read XDictionary handle
            if (dictionaryPresent)
            {
                // Read only when the presence bit was 0. Unlike the R14 layout there is no zero
                // test, so whatever value is read is stored and the dictionary is marked present.
                handle.ReadValue(or);
                extensionDictionaryHandle = handle.GetValue();
                hasExtensionDictionary = true;
            }
            else
            {
                hasExtensionDictionary = false;
            }

            handle.ReadValue(or);
        }

        /// <summary>
        /// From this layout on, the main stream holds only the numeric and flag fields. The three
        /// strings live in a string area reached by SeekRecordStart, and the handles in an area
        /// reached by SeekBitPosition, both computed from mainSizeInBits and headerSize.
        /// </summary>
        private void CreateObjectR2007(byte[] buffer)
        {
            BitStream or;
            CompactInteger handle;
            int mainSizeInBits;
            int headerSize;
            int xDataSize;
            int numReactors;
            int i;
            int bitExtra;
            bool dictionaryPresent;

            or = new BitStream(buffer);
            // headerSize receives the length reported by the compact-int read. Together with
            // mainSizeInBits, it lets the seek helpers locate the string and handle areas.
            or.ReadCompactInt32WithLength(out headerSize);
            or.ReadCompactSmallInt();
            // The bit size of the main area, kept for both seeks further down.
            mainSizeInBits = or.ReadInt32();

            handle = new CompactInteger();
            handle.ReadValue(or);
            uniqueId = handle.GetValue();

            // Read the xdata
            xDataSize = or.ReadCompactSmallInt();
            if (xDataSize == 0)
            {
                hasXData = false;
            }
            else
            {
                this.ReadExtendedData(xDataSize, or);
                hasXData = true;
            }

            // Read the total number of reactors
            numReactors = or.ReadSmallTagged();

            if (or.ReadOneBit() == 0)
            {
                dictionaryPresent = true;
            }
            else
            {
                dictionaryPresent = false;
            }

            // Unlike the older layouts, no name string and no bit pair surround this compact
            // integer. Only the integer is skipped before the flag bits.
            or.ReadCompactSmallInt();

            bitExtra = or.ReadOneBit();
            if (bitExtra == 0)
            {
                this.SetIsShapeFile(false);
            }
            else
            {
                this.SetIsShapeFile(true);
            }

            bitExtra = or.ReadOneBit();
            if (bitExtra == 0)
            {
                this.SetIsVertical(false);
            }
            else
            {
                this.SetIsVertical(true);
            }

            this.SetHeight(or.ReadDoubleTagged());
            this.SetWidth(or.ReadDoubleTagged());
            this.SetObliqueAngle(or.ReadDoubleTagged());

            bitExtra = or.ReadByte();
            if ((bitExtra & 2) == 0)
            {
                this.SetIsBackward(false);
            }
            else
            {
                this.SetIsBackward(true);
            }
            if ((bitExtra & 4) == 0)
            {
                this.SetIsUpsideDown(false);
            }
            else
            {
                this.SetIsUpsideDown(true);
            }

            this.SetLastHeight(or.ReadDoubleTagged());

            // A fresh stream positioned at the string area replaces the current one. Name, font
            // file and big font file are read there as wide strings, in that order.
            or = SeekRecordStart(mainSizeInBits, headerSize, buffer);
            this.SetName(or.ReadStringWide());
            this.SetFontFile(or.ReadStringWide());
            this.SetBigFontFile(or.ReadStringWide());

            // The stream is replaced again to start at the handle area. The handle sequence from
            // here matches the R2004 decoder.
            or = SeekBitPosition(mainSizeInBits, headerSize, buffer);
            handle.ReadValue(or);

            // Handle reactors
            for (i = 0; i < numReactors; i++)
            {
                handle.ReadValue(or);
            }

            // Read XDictionary handle
            if (dictionaryPresent)
            {
                handle.ReadValue(or);
                extensionDictionaryHandle = handle.GetValue();
                hasExtensionDictionary = true;
            }
            else
            {
                hasExtensionDictionary = false;
            }

            handle.ReadValue(or);
        }

        /// <summary>
        /// The record header changes here: sizes come as a byte size and a handle-stream bit count,
        /// and the main area length is derived from them. The body then follows the R2007 decoder.
        /// </summary>
        private void CreateObjectR2010(byte[] buffer)
        {
            BitStream or;
            CompactInteger handle;
            int objectSize;
            int sizeLength;
            int handleStreamBits;
            int handleSizeLength;
            int headerSize;
            int mainBits;
            int xDataSize;
            int numReactors;
            int i;
            int bitExtra;
            bool dictionaryPresent;

            or = new BitStream(buffer);
            // objectSize is the value and sizeLength the length of its encoding; the handle-stream
            // bit count below is read the same way.
            objectSize = or.ReadCompactInt32WithLength(out sizeLength);
            handleStreamBits = (int)or.ReadVarUInt64WithLength(out handleSizeLength);
            // headerSize is the combined length of both size encodings. It is passed to the seek
            // helpers in place of the R2007 header length.
            headerSize = sizeLength + handleSizeLength;
            // The main area is the total bits minus the handle-stream bits. For example,
            // objectSize 40 gives 320 bits, and with handleStreamBits 64, mainBits is 256.
            mainBits = objectSize * 8 - handleStreamBits;
            // This tagged integer is read only to move past it.
            or.ReadTaggedInt();

            handle = new CompactInteger();
            handle.ReadValue(or);
            uniqueId = handle.GetValue();

            // Read the xdata
            xDataSize = or.ReadCompactSmallInt();
            if (xDataSize == 0)
            {
                hasXData = false;
            }
            else
            {
                this.ReadExtendedData(xDataSize, or);
                hasXData = true;
            }

            // Read the total number of reactors
            numReactors = or.ReadSmallTagged();

            if (or.ReadOneBit() == 0)
            {
                dictionaryPresent = true;
            }
            else
            {
                dictionaryPresent = false;
            }

            or.ReadCompactSmallInt();

            bitExtra = or.ReadOneBit();
            if (bitExtra == 0)
            {
                this.SetIsShapeFile(false);
            }
            else
            {
                this.SetIsShapeFile(true);
            }

            bitExtra = or.ReadOneBit();
            if (bitExtra == 0)
            {
                this.SetIsVertical(false);
            }
            else
            {
                this.SetIsVertical(true);
            }

            this.SetHeight(or.ReadDoubleTagged());
            this.SetWidth(or.ReadDoubleTagged());
            this.SetObliqueAngle(or.ReadDoubleTagged());

            bitExtra = or.ReadByte();
            if ((bitExtra & 2) == 0)
            {
                this.SetIsBackward(false);
            }
            else
            {
                this.SetIsBackward(true);
            }
            if ((bitExtra & 4) == 0)
            {
                this.SetIsUpsideDown(false);
            }
            else
            {
                this.SetIsUpsideDown(true);
            }

            this.SetLastHeight(or.ReadDoubleTagged());

            or = SeekRecordStart(mainBits, headerSize, buffer);
            this.SetName(or.ReadStringWide());
            this.SetFontFile(or.ReadStringWide());
            this.SetBigFontFile(or.ReadStringWide());

            or = SeekBitPosition(mainBits, headerSize, buffer);
            handle.ReadValue(or);

            // Handle reactors
            for (i = 0; i < numReactors; i++)
            {
                handle.ReadValue(or);
            }

            // Read XDictionary handle
            if (dictionaryPresent)
            {
                handle.ReadValue(or);
                extensionDictionaryHandle = handle.GetValue();
                hasExtensionDictionary = true;
            }
            else
            {
                hasExtensionDictionary = false;
            }

            handle.ReadValue(or);
        }

        /// <summary>
        /// Identical to the R2010 decoder, except for one extra bit read and discarded after the
        /// dictionary presence bit.
        /// </summary>
        private void CreateObjectR2013(byte[] buffer)
        {
            BitStream or;
            CompactInteger handle;
            int objectSize;
            int sizeLength;
            int handleStreamBits;
            int handleSizeLength;
            int headerSize;
            int mainBits;
            int xDataSize;
            int numReactors;
            int i;
            int bitExtra;
            bool dictionaryPresent;

            or = new BitStream(buffer);
            objectSize = or.ReadCompactInt32WithLength(out sizeLength);
            handleStreamBits = (int)or.ReadVarUInt64WithLength(out handleSizeLength);
            headerSize = sizeLength + handleSizeLength;
            mainBits = objectSize * 8 - handleStreamBits;
            or.ReadTaggedInt();

            handle = new CompactInteger();
            handle.ReadValue(or);
            uniqueId = handle.GetValue();

            // Read the xdata
            xDataSize = or.ReadCompactSmallInt();
            if (xDataSize == 0)
            {
                hasXData = false;
            }
            else
            {
                this.ReadExtendedData(xDataSize, or);
                hasXData = true;
            }

            // Read the total number of reactors
            numReactors = or.ReadSmallTagged();

            if (or.ReadOneBit() == 0)
            {
                dictionaryPresent = true;
            }
            else
            {
                dictionaryPresent = false;
            }

            // This extra bit is what distinguishes this layout from R2010. Omitting it would
            // misalign the flag bits and everything read after them.
            or.ReadOneBit();
            or.ReadCompactSmallInt();

            bitExtra = or.ReadOneBit();
            if (bitExtra == 0)
            {
                this.SetIsShapeFile(false);
            }
            else
            {
                this.SetIsShapeFile(true);
            }

            bitExtra = or.ReadOneBit();
            if (bitExtra == 0)
            {
                this.SetIsVertical(false);
            }
            else
            {
                this.SetIsVertical(true);
            }

            this.SetHeight(or.ReadDoubleTagged());
            this.SetWidth(or.ReadDoubleTagged());
            this.SetObliqueAngle(or.ReadDoubleTagged());

            bitExtra = or.ReadByte();
            if ((bitExtra & 2) == 0)
            {
                this.SetIsBackward(false);
            }
            else
            {
                this.SetIsBackward(true);
            }
            if ((bitExtra & 4) == 0)
            {
                this.SetIsUpsideDown(false);
            }
            else
            {
                this.SetIsUpsideDown(true);
            }

            this.SetLastHeight(or.ReadDoubleTagged());

            or = SeekRecordStart(mainBits, headerSize, buffer);
            this.SetName(or.ReadStringWide());
            this.SetFontFile(or.ReadStringWide());
            this.SetBigFontFile(or.ReadStringWide());

            or = SeekBitPosition(mainBits, headerSize, buffer);
            handle.ReadValue(or);

            // Handle reactors
            for (i = 0; i < numReactors; i++)
            {
                handle.ReadValue(or);
            }

            // Read XDictionary handle
            if (dictionaryPresent)
            {
                handle.ReadValue(or);
                extensionDictionaryHandle = handle.GetValue();
                hasExtensionDictionary = true;
            }
            else
            {
                hasExtensionDictionary = false;
            }

            handle.ReadValue(or);
        }
    }
}
