namespace PelvoLix.Zaldezo
{
    using global::System.Collections.Generic;
    using global::System.Diagnostics;

    /// <summary>
    /// A user coordinate system table record read from a drawing file: its name, origin, axis
    /// directions and elevation, and the orthographic settings kept with it.
    /// </summary>
    public class UCS : DrawingObject
    {
        [DebuggerBrowsable(state: DebuggerBrowsableState.Never)]
        private string name;

        [DebuggerBrowsable(state: DebuggerBrowsableState.Never)]
        private Point3d origin;

        [DebuggerBrowsable(state: DebuggerBrowsableState.Never)]
        private Point3d xAxisVector;

        [DebuggerBrowsable(state: DebuggerBrowsableState.Never)]
        private Point3d yAxisVector;

        [DebuggerBrowsable(state: DebuggerBrowsableState.Never)]
        private double elevation;

        [DebuggerBrowsable(state: DebuggerBrowsableState.Never)]
        private OrthographicViewType orthographicViewType;

        /// <summary>
        /// Type of each orthographic entry, in file order. Entry i of orthographicOrigins belongs
        /// to entry i here.
        /// </summary>
        [DebuggerBrowsable(state: DebuggerBrowsableState.Never)]
        private List<OrthographicViewType> orthographicTypes;

        [DebuggerBrowsable(state: DebuggerBrowsableState.Never)]
        private List<Point3d> orthographicOrigins;

        [DebuggerBrowsable(state: DebuggerBrowsableState.Never)]
        private ulong baseUcsHandle;

        [DebuggerBrowsable(state: DebuggerBrowsableState.Never)]
        private ulong namedUcsHandle;

        internal UCS(Drawing drawing) : base(drawing)
        {
            this.orthographicTypes = new List<OrthographicViewType>();
            this.orthographicOrigins = new List<Point3d>();
            objectKind = ObjectType.UCS;
        }

        public string Name
        {
            get
            {
                return this.name;
            }
        }

        public Point3d Origin
        {
            get
            {
                return this.origin;
            }
        }

        public Point3d XAxisVector
        {
            get
            {
                return this.xAxisVector;
            }
        }

        public Point3d YAxisVector
        {
            get
            {
                return this.yAxisVector;
            }
        }

        public double Elevation
        {
            get
            {
                return this.elevation;
            }
        }

        public OrthographicViewType OrthographicViewType
        {
            get
            {
                return this.orthographicViewType;
            }
        }

        /// <summary>
        /// Dispatches on the file version. Any version not listed leaves every field at its
        /// default, with no error.
        /// </summary>
        internal override void ReadFromBytes(byte[] data, FileVersion version)
        {
            if (version == FileVersion.R15)
            {
                this.ReadR15(data);
            }
            else if (version == FileVersion.R18)
            {
                this.ReadR18(data);
            }
            else if (version == FileVersion.R21)
            {
                this.ReadR21(data);
            }
            else if (version == FileVersion.R24)
            {
                this.ReadR24(data, version);
            }
            else if (version == FileVersion.R27)
            {
                this.ReadR24(data, version);
            }
        }

        /// <summary>
        /// Pre-R18 layout: the name is in the main data stream just after the reactor count, and the
        /// extension dictionary handle is always stored.
        /// </summary>
        private void ReadR15(byte[] data)
        {
            BitStream stream = new BitStream(data);
            stream.ReadCompactInt32WithLength(out var dataSize);
            stream.ReadCompactSmallInt();
            var handleBits = stream.ReadInt32();
            var handle = new CompactInteger();
            this.ReadHandleAndExtendedData(stream, handle);
            int reactorCount = stream.ReadSmallTagged();
            this.name = stream.ReadString();
            // The 64-flag, the xref index and the xref-dependent bit are read only to keep the
            // cursor aligned.
            stream.ReadOneBit();
            stream.ReadCompactSmallInt();
            stream.ReadOneBit();
            this.ReadCoordinateSystem(stream);
            stream = this.SeekBitPosition(handleBits, dataSize, data);
            // The owner (the UCS control object) and the reactors are not kept.
            handle.ReadValue(stream);
            for (int i = 0; i < reactorCount; i++)
            {
                handle.ReadValue(stream);
            }
            // In this layout the extension dictionary handle is always present; zero means there
            // is none.
            handle.ReadValue(stream);
            if (handle.GetValue() == 0L)
            {
                hasExtensionDictionary = false;
            }
            else
            {
                extensionDictionaryHandle = handle.GetValue();
                hasExtensionDictionary = true;
            }
            this.ReadUcsHandles(stream, handle);
        }

        /// <summary>
        /// Same as R15, except that a bit after the reactor count tells whether an extension
        /// dictionary handle is stored.
        /// </summary>
        private void ReadR18(byte[] data)
        {
            BitStream stream = new BitStream(data);
            stream.ReadCompactInt32WithLength(out var dataSize);
            stream.ReadCompactSmallInt();
            var handleBits = stream.ReadInt32();
            var handle = new CompactInteger();
            this.ReadHandleAndExtendedData(stream, handle);
            int reactorCount = stream.ReadSmallTagged();
            // An inverted flag: a 0 bit means the extension dictionary handle is stored.
            bool hasDictionaryHandle = stream.ReadOneBit() == 0;
            this.name = stream.ReadString();
            stream.ReadOneBit();
            stream.ReadCompactSmallInt();
            stream.ReadOneBit();
            this.ReadCoordinateSystem(stream);
            stream = this.SeekBitPosition(handleBits, dataSize, data);
            this.ReadOwnerHandles(stream, handle, reactorCount, hasDictionaryHandle);
            this.ReadUcsHandles(stream, handle);
        }

        /// <summary>
        /// From R21 on, the name is no longer in the main stream; it is read as a wide string from
        /// the string region after the main fields.
        /// </summary>
        private void ReadR21(byte[] data)
        {
            BitStream stream = new BitStream(data);
            stream.ReadCompactInt32WithLength(out var dataSize);
            stream.ReadCompactSmallInt();
            var handleBits = stream.ReadInt32();
            var handle = new CompactInteger();
            this.ReadHandleAndExtendedData(stream, handle);
            int reactorCount = stream.ReadSmallTagged();
            bool hasDictionaryHandle = stream.ReadOneBit() == 0;
            stream.ReadCompactSmallInt();
            this.ReadCoordinateSystem(stream);
            // The string region is located from the same bit position as the handle region, so
            // the name is read before re-seeking for the handles.
            stream = this.SeekRecordStart(handleBits, dataSize, data);
            this.name = stream.ReadStringWide();
            stream = this.SeekBitPosition(handleBits, dataSize, data);
            this.ReadOwnerHandles(stream, handle, reactorCount, hasDictionaryHandle);
            this.ReadUcsHandles(stream, handle);
        }

        /// <summary>
        /// R24 computes the handle and string positions from the stored bit length of the handle
        /// region instead of a stored int. R27 has one more bit after the extension dictionary flag.
        /// </summary>
        private void ReadR24(byte[] data, FileVersion version)
        {
            BitStream stream = new BitStream(data);
            int objectSize = stream.ReadCompactInt32WithLength(out var sizeLength);
            int lengthInBits = (int)stream.ReadVarUInt64WithLength(out var handleSizeLength);
            int startOffset = sizeLength + handleSizeLength;
            int handleBits = objectSize * 8 - lengthInBits;
            stream.ReadTaggedInt();
            var handle = new CompactInteger();
            this.ReadHandleAndExtendedData(stream, handle);
            int reactorCount = stream.ReadSmallTagged();
            bool hasDictionaryHandle = stream.ReadOneBit() == 0;
            if (version == FileVersion.R27)
            {
                stream.ReadOneBit();
            }
            stream.ReadCompactSmallInt();
            this.ReadCoordinateSystem(stream);
            stream = this.SeekRecordStart(handleBits, startOffset, data);
            this.name = stream.ReadStringWide();
            stream = this.SeekBitPosition(handleBits, startOffset, data);
            this.ReadOwnerHandles(stream, handle, reactorCount, hasDictionaryHandle);
            this.ReadUcsHandles(stream, handle);
        }

        /// <summary>
        /// The UCS fields, the same in every layout: origin, X and Y directions, elevation, the
        /// orthographic view type, and a counted run of orthographic entries (a type and an
        /// origin each).
        /// </summary>
        private void ReadCoordinateSystem(BitStream stream)
        {
            this.origin = stream.ReadPoint3dDouble();
            this.xAxisVector = stream.ReadPoint3dDouble();
            this.yAxisVector = stream.ReadPoint3dDouble();
            this.elevation = stream.ReadDoubleTagged();
            this.orthographicViewType = (OrthographicViewType)stream.ReadCompactSmallInt();
            int entryCount = stream.ReadCompactSmallInt();
            for (int i = 0; i < entryCount; i++)
            {
                this.orthographicTypes.Add((OrthographicViewType)stream.ReadCompactSmallInt());
                this.orthographicOrigins.Add(stream.ReadPoint3dDouble());
            }
        }

        /// <summary>
        /// The handles after the extension dictionary: the external reference block (not kept),
        /// then the base UCS and the named UCS. A zero base handle means the world coordinate
        /// system.
        /// </summary>
        private void ReadUcsHandles(BitStream stream, CompactInteger handle)
        {
            handle.ReadValue(stream);
            handle.ReadValue(stream);
            this.baseUcsHandle = handle.GetValue();
            handle.ReadValue(stream);
            this.namedUcsHandle = handle.GetValue();
        }
    }
}
