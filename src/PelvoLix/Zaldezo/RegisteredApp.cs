/*
 * Turns the raw bytes of one registered application record into a RegisteredApp, choosing one of
 * five readers by FileVersion. Each reader walks a BitStream in a fixed order: header values, the
 * object's own handle into uniqueId, optional extended data, a reactor count, the name, then a run
 * of handles. In that run the reactor handles are skipped and the extension dictionary handle is
 * kept. R15 and R18 read the name from the main stream. R21, R24 and R27 read it as a wide string
 * from a second stream, then read the handles from a third. Versions other than these five leave
 * the object unchanged.
 */
namespace PelvoLix.Zaldezo
{
    using System.Diagnostics;

    /// <summary>Represents a registered AppId.</summary>
    public class RegisteredApp : DrawingObject
    {
        /// <summary>
        /// Backing field for Name; it is assigned only inside the ReadR* methods, so it stays null
        /// until ReadFromBytes runs with one of the five handled versions.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string name;
        /// <summary>
        /// Only tags the object kind; all content, including the name and uniqueId, arrives later
        /// through ReadFromBytes.
        /// </summary>
        internal RegisteredApp(Drawing drawing)
            : base(drawing)
        {
            this.objectKind = global::PelvoLix.Zaldezo.ObjectType.RegisteredApp;
        }

        /// <summary>Gets the value of the Name property of the <see cref="T:RegisteredApp"/> object.</summary>
        public string Name { get { return this.name; } }
        /// <summary>
        /// Chains equality checks rather than a switch. For example, R18 goes to ReadR18 and
        /// returns at once. A version matching none of the checks falls through without reading
        /// anything.
        /// </summary>
        internal override void ReadFromBytes(byte[] data, FileVersion version)
        {
            if (version == FileVersion.R15)
            {
                this.ReadR15(data);
                return;
            }
            if (version == FileVersion.R18)
            {
                this.ReadR18(data);
                return;
            }
            if (version == FileVersion.R21)
            {
                this.ReadR21(data);
                return;
            }
            if (version == FileVersion.R24)
            {
                this.ReadR24(data);
                return;
            }
            if (version == FileVersion.R27)
            {
                this.ReadR27(data);
            }
        }
        /// <summary>
        /// The R15 layout has no flag bit for the extension dictionary. Instead, the handle after
        /// the reactor handles is always read, and a nonzero value is taken as the dictionary.
        /// </summary>
        private void ReadR15(byte[] data)
        {
            int extendedDataSize;
            int reactorCount;
            int xrefIndex;
            int index;
            CompactInteger objectHandleReader;
            BitStream dataReader = new BitStream(data);
            // These three header values are read only to advance the stream to the object handle;
            // dropping any one would shift every later field.
            dataReader.ReadCompactInt32();
            dataReader.ReadCompactSmallInt();
            dataReader.ReadInt32();
            objectHandleReader = new CompactInteger();
            // The first compact handle in the record is the object's own, stored as uniqueId; the
            // same CompactInteger is reused for every later handle.
            objectHandleReader.ReadValue(dataReader);
            this.uniqueId = objectHandleReader.GetValue();
            // A size of zero means no extended data follows. Otherwise ReadExtendedData consumes
            // it from this same reader, so the reactor count is read right after it.
            extendedDataSize = dataReader.ReadCompactSmallInt();
            if (extendedDataSize == 0)
            {
                this.hasXData = false;
            }
            else
            {
                this.ReadExtendedData(extendedDataSize, dataReader);
                this.hasXData = true;
            }
            // reactorCount sets how many handles the loop below skips; with zero or a negative
            // count the loop body never runs.
            reactorCount = dataReader.ReadSmallTagged();
            this.name = dataReader.ReadString();
            // The bit, byte and compact value around the name are read to keep the stream aligned
            // with the handles that follow.
            dataReader.ReadOneBit();
            xrefIndex = dataReader.ReadCompactSmallInt();
            xrefIndex--;
            dataReader.ReadOneBit();
            dataReader.ReadByte();
            // This handle precedes the reactors and its value is not kept.
            objectHandleReader.ReadValue(dataReader);
            // With reactorCount 3, three handles are read and each overwrites the last, so none is
            // retained.
            for (index = 0; index < reactorCount; index++)
            { objectHandleReader.ReadValue(dataReader); }
            objectHandleReader.ReadValue(dataReader);
            // A value of 0 sets hasExtensionDictionary to false, and the stored handle is left as
            // it was. Any other value, such as 0x1F, becomes extensionDictionaryHandle.
            if (objectHandleReader.GetValue() == 0UL)
            {
                this.hasExtensionDictionary = false;
            }
            else
            {
                this.extensionDictionaryHandle = objectHandleReader.GetValue();
                this.hasExtensionDictionary = true;
            }
            // The trailing handle is read last and its value is not stored.
            objectHandleReader.ReadValue(dataReader);
        }
        /// <summary>
        /// Matches ReadR15 except that a bit right after the reactor count decides whether a
        /// dictionary handle is present. When that bit says no, no handle is consumed for it.
        /// </summary>
        private void ReadR18(byte[] data)
        {
            int extendedDataSize;
            int reactorCount;
            int xrefIndex;
            int index;
            CompactInteger objectHandleReader;
            bool hasDictionary;
            BitStream dataReader = new BitStream(data);
            dataReader.ReadCompactInt32();
            dataReader.ReadCompactSmallInt();
            dataReader.ReadInt32();
            objectHandleReader = new CompactInteger();
            objectHandleReader.ReadValue(dataReader);
            this.uniqueId = objectHandleReader.GetValue();
            extendedDataSize = dataReader.ReadCompactSmallInt();
            if (extendedDataSize == 0)
            {
                this.hasXData = false;
            }
            else
            {
                this.ReadExtendedData(extendedDataSize, dataReader);
                this.hasXData = true;
            }
            reactorCount = dataReader.ReadSmallTagged();
            // The bit is inverted: 0 means a dictionary handle follows the reactors, and 1 means
            // none does.
            if (dataReader.ReadOneBit() == 0)
            {
                hasDictionary = true;
            }
            else
            {
                hasDictionary = false;
            }
            this.name = dataReader.ReadString();
            dataReader.ReadOneBit();
            xrefIndex = dataReader.ReadCompactSmallInt();
            xrefIndex--;
            dataReader.ReadOneBit();
            dataReader.ReadByte();
            objectHandleReader.ReadValue(dataReader);
            for (index = 0; index < reactorCount; index++)
            { objectHandleReader.ReadValue(dataReader); }
            // When hasDictionary is false, no handle is read here, so the read that follows takes
            // the next handle in the stream.
            if (hasDictionary)
            {
                objectHandleReader.ReadValue(dataReader);
                this.extensionDictionaryHandle = objectHandleReader.GetValue();
                this.hasExtensionDictionary = true;
            }
            else
            {
                this.hasExtensionDictionary = false;
            }
            objectHandleReader.ReadValue(dataReader);
        }
        /// <summary>
        /// Fields in the main stream end before the name. The name and the handles are read from
        /// separate streams built from data using handleStart and dataStart.
        /// </summary>
        private void ReadR21(byte[] data)
        {
            int handleStart;
            int extendedDataSize;
            int reactorCount;
            int xrefIndex;
            int index;
            CompactInteger objectHandleReader;
            bool hasDictionary;
            BitStream dataReader = new BitStream(data);
            int dataStart;
            // Only the encoded length of this first value is kept, as dataStart; the decoded value
            // is discarded.
            dataReader.ReadCompactInt32WithLength(out dataStart);
            dataReader.ReadCompactSmallInt();
            // handleStart is passed to both SeekRecordStart and SeekBitPosition below.
            handleStart = dataReader.ReadInt32();
            objectHandleReader = new CompactInteger();
            objectHandleReader.ReadValue(dataReader);
            this.uniqueId = objectHandleReader.GetValue();
            extendedDataSize = dataReader.ReadCompactSmallInt();
            if (extendedDataSize == 0)
            {
                this.hasXData = false;
            }
            else
            {
                this.ReadExtendedData(extendedDataSize, dataReader);
                this.hasXData = true;
            }
            reactorCount = dataReader.ReadSmallTagged();
            if (dataReader.ReadOneBit() == 0)
            {
                hasDictionary = true;
            }
            else
            {
                hasDictionary = false;
            }
            xrefIndex = dataReader.ReadCompactSmallInt();
            xrefIndex--;
            dataReader.ReadByte();
            // The reader is replaced here, so the name must be read before the next replacement;
            // swapping the two seeks would read handles where the string is expected.
            dataReader = this.SeekRecordStart(handleStart, dataStart, data);
            this.name = dataReader.ReadStringWide();
            // A second fresh stream, built from the same handleStart and dataStart, supplies the
            // handle run in the same order as R18.
            dataReader = this.SeekBitPosition(handleStart, dataStart, data);
            objectHandleReader.ReadValue(dataReader);
            for (index = 0; index < reactorCount; index++)
            { objectHandleReader.ReadValue(dataReader); }
            if (hasDictionary)
            {
                objectHandleReader.ReadValue(dataReader);
                this.extensionDictionaryHandle = objectHandleReader.GetValue();
                this.hasExtensionDictionary = true;
            }
            else
            {
                this.hasExtensionDictionary = false;
            }
            objectHandleReader.ReadValue(dataReader);
        }
        /// <summary>
        /// The header differs from R21: an object size and a handle size come first, and both
        /// offsets are computed from them instead of being read directly.
        /// </summary>
        private void ReadR24(byte[] data)
        {
            int handleStart;
            int extendedDataSize;
            int reactorCount;
            int xrefIndex;
            int index;
            CompactInteger objectHandleReader;
            bool hasDictionary;
            BitStream dataReader = new BitStream(data);
            int objectSize, sizeLength;
            objectSize = dataReader.ReadCompactInt32WithLength(out sizeLength);
            int handleSizeLength;
            // dataStart adds the encoded lengths of the first two values, for example 2 + 1 = 3.
            // handleStart is objectSize times 8 minus handleSize, for example 40 * 8 - 96 = 224.
            int handleSize = (int)dataReader.ReadVarUInt64WithLength(out handleSizeLength);
            int dataStart = sizeLength + handleSizeLength;
            handleStart = objectSize * 8 - handleSize;
            // Read only to move past it before the object handle.
            dataReader.ReadTaggedInt();
            objectHandleReader = new CompactInteger();
            objectHandleReader.ReadValue(dataReader);
            this.uniqueId = objectHandleReader.GetValue();
            extendedDataSize = dataReader.ReadCompactSmallInt();
            if (extendedDataSize == 0)
            {
                this.hasXData = false;
            }
            else
            {
                this.ReadExtendedData(extendedDataSize, dataReader);
                this.hasXData = true;
            }
            reactorCount = dataReader.ReadSmallTagged();
            if (dataReader.ReadOneBit() == 0)
            {
                hasDictionary = true;
            }
            else
            {
                hasDictionary = false;
            }
            xrefIndex = dataReader.ReadCompactSmallInt();
            xrefIndex--;
            dataReader.ReadByte();
            dataReader = this.SeekRecordStart(handleStart, dataStart, data);
            this.name = dataReader.ReadStringWide();
            dataReader = this.SeekBitPosition(handleStart, dataStart, data);
            objectHandleReader.ReadValue(dataReader);
            for (index = 0; index < reactorCount; index++)
            { objectHandleReader.ReadValue(dataReader); }
            if (hasDictionary)
            {
                objectHandleReader.ReadValue(dataReader);
                this.extensionDictionaryHandle = objectHandleReader.GetValue();
                this.hasExtensionDictionary = true;
            }
            else
            {
                this.hasExtensionDictionary = false;
            }
            objectHandleReader.ReadValue(dataReader);
        }
        /// <summary>
        /// Identical to ReadR24 except for one extra bit after the dictionary flag; without reading
        /// it, the compact value, the byte and every later field would be misaligned.
        /// </summary>
        private void ReadR27(byte[] data)
        {
            int handleStart;
            int extendedDataSize;
            int reactorCount;
            int xrefIndex;
            int index;
            CompactInteger objectHandleReader;
            bool hasDictionary;
            BitStream dataReader = new BitStream(data);
            int objectSize, sizeLength;
            objectSize = dataReader.ReadCompactInt32WithLength(out sizeLength);
            int handleSizeLength;
            int handleSize = (int)dataReader.ReadVarUInt64WithLength(out handleSizeLength);
            int dataStart = sizeLength + handleSizeLength;
            handleStart = objectSize * 8 - handleSize;
            dataReader.ReadTaggedInt();
            objectHandleReader = new CompactInteger();
            objectHandleReader.ReadValue(dataReader);
            this.uniqueId = objectHandleReader.GetValue();
            extendedDataSize = dataReader.ReadCompactSmallInt();
            if (extendedDataSize == 0)
            {
                this.hasXData = false;
            }
            else
            {
                this.ReadExtendedData(extendedDataSize, dataReader);
                this.hasXData = true;
            }
            reactorCount = dataReader.ReadSmallTagged();
            if (dataReader.ReadOneBit() == 0)
            {
                hasDictionary = true;
            }
            else
            {
                hasDictionary = false;
            }
            // This bit is specific to R27 and is read only to advance the stream.
            dataReader.ReadOneBit();
            xrefIndex = dataReader.ReadCompactSmallInt();
            xrefIndex--;
            dataReader.ReadByte();
            dataReader = this.SeekRecordStart(handleStart, dataStart, data);
            this.name = dataReader.ReadStringWide();
            dataReader = this.SeekBitPosition(handleStart, dataStart, data);
            objectHandleReader.ReadValue(dataReader);
            for (index = 0; index < reactorCount; index++)
            { objectHandleReader.ReadValue(dataReader); }
            if (hasDictionary)
            {
                objectHandleReader.ReadValue(dataReader);
                this.extensionDictionaryHandle = objectHandleReader.GetValue();
                this.hasExtensionDictionary = true;
            }
            else
            {
                this.hasExtensionDictionary = false;
            }
            objectHandleReader.ReadValue(dataReader);
        }
    }
}
