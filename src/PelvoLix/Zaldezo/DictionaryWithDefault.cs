/*
 * Decodes a DICTIONARYDEFAULT record into the inherited dictionary state: entry names with their
 * handles, the owner handle, the extension-dictionary handle and a default handle. Each
 * per-version reader first collects all entry names in the data section, then reads one handle per
 * name in the same order from the handle section. Only at the end does it pair names with handles
 * into entryHandles and entryObjects and register the names in keyPool. From R21 on, names are
 * read with ReadStringWide from a region found by SeekRecordStart, and handles from one found by
 * SeekBitPosition.
 */
using System.Collections.Generic;
using PelvoLix.Zaldezo.Exceptions;

namespace PelvoLix.Zaldezo
{
    /// <summary>
    /// Represents a drawing object of type DICTIONARYDEFAULT, which is a dictionary containing drawing objects.
    /// </summary>
    /// <seealso cref="Dictionary"/>
    /// <seealso cref="DictionaryVar"/>
    public class DictionaryWithDefault : Dictionary
    {
        /// <summary>
        /// Runs after the base constructor, so the object reports DictionaryWithDefault whatever
        /// kind the base assigned.
        /// </summary>
        internal DictionaryWithDefault(Drawing drawing)
            : base(drawing)
        {
            objectKind = ObjectType.DictionaryWithDefault;
        }

        /// <summary>
        /// Chooses the reader by exact version match. Any other version returns without touching
        /// the entry maps or handles.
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
                ReadR18(data);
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
                ReadR27(data);
                return;
            }
        }

        /// <summary>
        /// Names and their handles come in two separate passes. The names sit in the data section,
        /// while their handles follow the owner and extension-dictionary handles in the handle
        /// section.
        /// </summary>
        private void ReadR15(byte[] data)
        {
            BitStream reader;
            CompactInteger handleReference;
            int size;
            string dicName;
            int numEntries;
            int i;
            ulong handleValue;
            List<string> dicNames;
            // Parallel lists: dicNameValues[i] is the handle for dicNames[i]. Both loops must
            // therefore run numEntries times and in the same order for the pairing at the end to
            // be right.
            List<ulong> dicNameValues;

            dicNames = new List<string>();
            dicNameValues = new List<ulong>();
            reader = new BitStream(data);
            reader.ReadCompactInt32();
            reader.ReadCompactSmallInt();
            reader.ReadInt32();
            handleReference = new CompactInteger();
            handleReference.ReadValue(reader);
            uniqueId = handleReference.GetValue();

            size = reader.ReadCompactSmallInt();

            if (size == 0)
                hasXData = false;
            else
            {
                ReadExtendedData(size, reader);
                hasXData = true;
            }

            // size is reused as the number of handles to skip after the owner handle; numEntries
            // is the number of named entries that follow.
            size = reader.ReadSmallTagged();
            numEntries = reader.ReadSmallTagged();

            // A compact small int and a byte are read and discarded before the names start.
            reader.ReadCompactSmallInt();
            reader.ReadByte();

            for (i = 0; i < numEntries; i++)
            {
                dicName = reader.ReadString();
                dicNames.Add(dicName);
            }

            handleReference.ReadValue(reader);
            // The owner handle uses the same width-based resolution as DictionaryVar: widths 6, 8,
            // 10 and 12 are relative to uniqueId, and other widths are taken as absolute. The
            // result goes to ownHandle.
            switch (handleReference.GetWidth())
            {
                case 6:
                    handleValue = uniqueId + 1;
                    break;
                case 8:
                    handleValue = uniqueId - 1;
                    break;
                case 10:
                    handleValue = uniqueId + handleReference.GetValue();
                    break;
                case 12:
                    handleValue = uniqueId - handleReference.GetValue();
                    break;
                default:
                    handleValue = handleReference.GetValue();
                    break;
            }
            ownHandle = handleValue;

            // These handles are read only to get past them to the extension-dictionary handle.
            for (i = 0; i < size; i++)
                handleReference.ReadValue(reader);

            // R15 always reads this handle, and zero means there is no extension dictionary.
            handleReference.ReadValue(reader);
            if (handleReference.GetValue() == 0)
                hasExtensionDictionary = false;
            else
            {
                extensionDictionaryHandle = handleReference.GetValue();
                hasExtensionDictionary = true;
            }

            // One handle per name, stored exactly as read. Unlike the owner handle, entry handles
            // get no width-based relative resolution.
            for (i = 0; i < numEntries; i++)
            {
                handleReference.ReadValue(reader);
                dicNameValues.Add(handleReference.GetValue());
            }

            // The handle after the entries becomes defaultHandle, with zero stored as is.
            handleReference.ReadValue(reader);
            defaultHandle = handleReference.GetValue();

            // New maps replace any entries from an earlier read, so reading twice does not merge
            // the two sets of entries into these maps.
            entryHandles = new System.Collections.Generic.Dictionary<string, ulong>();
            entryObjects = new System.Collections.Generic.Dictionary<string, DrawingObject>();
            for (i = 0; i < dicNames.Count; i++)
            {
                // Entries with an empty name or a zero handle are dropped. A repeated name makes
                // Dictionary.Add throw ArgumentException, which ends the read.
                if (dicNames[i] != string.Empty && dicNameValues[i] != 0)
                {
                    entryHandles.Add(dicNames[i], dicNameValues[i]);
                    // Each kept name starts with a null object; only its handle is known after
                    // reading.
                    entryObjects.Add(dicNames[i], null);
                    // keyPool receives the same kept names, in the same order as the two maps.
                    keyPool.AddFromPool(dicNames[i]);
                }
            }
        }

        /// <summary>
        /// Adds the owner bit that also appears in DictionaryVar's R18 reader. It decides whether
        /// an extension-dictionary handle is read before the entry handles.
        /// </summary>
        private void ReadR18(byte[] data)
        {
            BitStream reader;
            CompactInteger handleReference;
            int size;
            string dicName;
            int numEntries;
            int i;
            bool isHardOwner;
            ulong handleValue;
            List<string> dicNames;
            List<ulong> dicNameValues;

            dicNames = new List<string>();
            dicNameValues = new List<ulong>();
            reader = new BitStream(data);
            reader.ReadCompactInt32();
            reader.ReadCompactSmallInt();
            reader.ReadInt32();
            handleReference = new CompactInteger();
            handleReference.ReadValue(reader);
            uniqueId = handleReference.GetValue();

            size = reader.ReadCompactSmallInt();

            if (size == 0)
                hasXData = false;
            else
            {
                ReadExtendedData(size, reader);
                hasXData = true;
            }

            size = reader.ReadSmallTagged();
            // A 0 bit means an extension-dictionary handle will be read later, in the handle
            // section.
            if (reader.ReadOneBit() == 0)
                isHardOwner = true;
            else
                isHardOwner = false;
            // Here the entry count follows the owner bit, rather than directly following the
            // handle count as in R15.
            numEntries = reader.ReadSmallTagged();

            reader.ReadCompactSmallInt();
            reader.ReadByte();

            for (i = 0; i < numEntries; i++)
            {
                dicName = reader.ReadString();
                dicNames.Add(dicName);
            }

            handleReference.ReadValue(reader);
            switch (handleReference.GetWidth())
            {
                case 6:
                    handleValue = uniqueId + 1;
                    break;
                case 8:
                    handleValue = uniqueId - 1;
                    break;
                case 10:
                    handleValue = uniqueId + handleReference.GetValue();
                    break;
                case 12:
                    handleValue = uniqueId - handleReference.GetValue();
                    break;
                default:
                    handleValue = handleReference.GetValue();
                    break;
            }
            ownHandle = handleValue;

            for (i = 0; i < size; i++)
                handleReference.ReadValue(reader);

            // When the flag is false, no handle is consumed, so the entry handles start right
            // after the skipped handles.
            if (isHardOwner)
            {
                handleReference.ReadValue(reader);
                extensionDictionaryHandle = handleReference.GetValue();
                hasExtensionDictionary = true;
            }
            else
                hasExtensionDictionary = false;

            // Entry handles are read in name order, which keeps the parallel lists aligned.
            for (i = 0; i < numEntries; i++)
            {
                handleReference.ReadValue(reader);
                dicNameValues.Add(handleReference.GetValue());
            }

            handleReference.ReadValue(reader);
            defaultHandle = handleReference.GetValue();

            entryHandles = new System.Collections.Generic.Dictionary<string, ulong>();
            entryObjects = new System.Collections.Generic.Dictionary<string, DrawingObject>();
            for (i = 0; i < dicNames.Count; i++)
            {
                if (dicNames[i] != string.Empty && dicNameValues[i] != 0)
                {
                    entryHandles.Add(dicNames[i], dicNameValues[i]);
                    entryObjects.Add(dicNames[i], null);
                    keyPool.AddFromPool(dicNames[i]);
                }
            }
        }

        /// <summary>
        /// Adds the R21 split between regions: names are read from a rebuilt reader at the string
        /// data, and handles from another at the handle section.
        /// </summary>
        private void ReadR21(byte[] data)
        {
            BitStream reader;
            CompactInteger handleReference;
            int size;
            int numBytesToEval;
            string dicName;
            int numEntries;
            int i;
            bool isHardOwner;
            ulong handleValue;
            int startPos;
            List<string> dicNames;
            List<ulong> dicNameValues;

            dicNames = new List<string>();
            dicNameValues = new List<ulong>();
            reader = new BitStream(data);
            // startPos receives the encoded length of the leading size field, later passed to both
            // seek helpers.
            reader.ReadCompactInt32WithLength(out startPos);
            reader.ReadCompactSmallInt();

            // Kept as numBytesToEval for the two seeks, rather than discarded as in R15 and R18.
            numBytesToEval = reader.ReadInt32();
            handleReference = new CompactInteger();
            handleReference.ReadValue(reader);
            uniqueId = handleReference.GetValue();

            size = reader.ReadCompactSmallInt();

            if (size == 0)
                hasXData = false;
            else
            {
                ReadExtendedData(size, reader);
                hasXData = true;
            }

            size = reader.ReadSmallTagged();
            if (reader.ReadOneBit() == 0)
                isHardOwner = true;
            else
                isHardOwner = false;

            numEntries = reader.ReadSmallTagged();
            reader.ReadCompactSmallInt();
            reader.ReadByte();

            // The fields before the names are read from the first reader; the names themselves
            // come from this new one.
            reader = SeekRecordStart(numBytesToEval, startPos, data);

            for (i = 0; i < numEntries; i++)
            {
                // Wide strings from this version on, read back to back for numEntries names.
                dicName = reader.ReadStringWide();
                dicNames.Add(dicName);
            }

            // A new reader at the handle section. The string reader cannot be used because the
            // handles are not placed after the names.
            reader = SeekBitPosition(numBytesToEval, startPos, data);
            handleReference.ReadValue(reader);
            switch (handleReference.GetWidth())
            {
                case 6:
                    handleValue = uniqueId + 1;
                    break;
                case 8:
                    handleValue = uniqueId - 1;
                    break;
                case 10:
                    handleValue = uniqueId + handleReference.GetValue();
                    break;
                case 12:
                    handleValue = uniqueId - handleReference.GetValue();
                    break;
                default:
                    handleValue = handleReference.GetValue();
                    break;
            }
            ownHandle = handleValue;

            for (i = 0; i < size; i++)
                handleReference.ReadValue(reader);

            if (isHardOwner)
            {
                handleReference.ReadValue(reader);
                extensionDictionaryHandle = handleReference.GetValue();
                hasExtensionDictionary = true;
            }
            else
                hasExtensionDictionary = false;

            for (i = 0; i < numEntries; i++)
            {
                handleReference.ReadValue(reader);
                dicNameValues.Add(handleReference.GetValue());
            }

            handleReference.ReadValue(reader);
            defaultHandle = handleReference.GetValue();

            entryHandles = new System.Collections.Generic.Dictionary<string, ulong>();
            entryObjects = new System.Collections.Generic.Dictionary<string, DrawingObject>();
            for (i = 0; i < dicNames.Count; i++)
            {
                if (dicNames[i] != string.Empty && dicNameValues[i] != 0)
                {
                    entryHandles.Add(dicNames[i], dicNameValues[i]);
                    entryObjects.Add(dicNames[i], null);
                    keyPool.AddFromPool(dicNames[i]);
                }
            }
        }

        /// <summary>
        /// R24 derives both seek arguments from a variable-length handle-stream size instead of
        /// R21's 32-bit field.
        /// </summary>
        private void ReadR24(byte[] data)
        {
            BitStream reader;
            CompactInteger handleReference;
            int size;
            string dicName;
            int numEntries;
            int i;
            bool isHardOwner;
            ulong handleValue;
            int objectSize;
            int objectSizeLength;
            int handleStreamSizeLength;
            int handleStreamBits;
            int newSize;
            int endPos;
            List<string> dicNames;
            List<ulong> dicNameValues;

            dicNames = new List<string>();
            dicNameValues = new List<ulong>();
            reader = new BitStream(data);
            objectSize = reader.ReadCompactInt32WithLength(out objectSizeLength);

            handleStreamBits = (int)reader.ReadVarUInt64WithLength(out handleStreamSizeLength);
            // endPos is the sum of the two header fields' encoded lengths, for example 2 + 1 = 3.
            // It plays the role that startPos plays in R21.
            endPos = objectSizeLength + handleStreamSizeLength;
            // The size is multiplied by 8 and the handle-stream bits are subtracted; for example,
            // 40 and 64 give 256.
            newSize = objectSize * 8 - handleStreamBits;

            // A tagged int is read only to move past it, before the object's handle.
            reader.ReadTaggedInt();
            handleReference = new CompactInteger();
            handleReference.ReadValue(reader);
            uniqueId = handleReference.GetValue();

            size = reader.ReadCompactSmallInt();

            if (size == 0)
                hasXData = false;
            else
            {
                ReadExtendedData(size, reader);
                hasXData = true;
            }

            size = reader.ReadSmallTagged();
            if (reader.ReadOneBit() == 0)
                isHardOwner = true;
            else
                isHardOwner = false;

            numEntries = reader.ReadSmallTagged();
            reader.ReadCompactSmallInt();
            reader.ReadByte();

            // Names are read from a reader placed by SeekRecordStart with the derived arguments.
            reader = SeekRecordStart(newSize, endPos, data);

            for (i = 0; i < numEntries; i++)
            {
                dicName = reader.ReadStringWide();
                dicNames.Add(dicName);
            }

            // Handles are read from a reader placed by SeekBitPosition with the same arguments.
            reader = SeekBitPosition(newSize, endPos, data);
            handleReference.ReadValue(reader);
            switch (handleReference.GetWidth())
            {
                case 6:
                    handleValue = uniqueId + 1;
                    break;
                case 8:
                    handleValue = uniqueId - 1;
                    break;
                case 10:
                    handleValue = uniqueId + handleReference.GetValue();
                    break;
                case 12:
                    handleValue = uniqueId - handleReference.GetValue();
                    break;
                default:
                    handleValue = handleReference.GetValue();
                    break;
            }
            ownHandle = handleValue;

            for (i = 0; i < size; i++)
                handleReference.ReadValue(reader);

            if (isHardOwner)
            {
                handleReference.ReadValue(reader);
                extensionDictionaryHandle = handleReference.GetValue();
                hasExtensionDictionary = true;
            }
            else
                hasExtensionDictionary = false;

            for (i = 0; i < numEntries; i++)
            {
                handleReference.ReadValue(reader);
                dicNameValues.Add(handleReference.GetValue());
            }

            handleReference.ReadValue(reader);
            defaultHandle = handleReference.GetValue();

            entryHandles = new System.Collections.Generic.Dictionary<string, ulong>();
            entryObjects = new System.Collections.Generic.Dictionary<string, DrawingObject>();
            for (i = 0; i < dicNames.Count; i++)
            {
                if (dicNames[i] != string.Empty && dicNameValues[i] != 0)
                {
                    entryHandles.Add(dicNames[i], dicNameValues[i]);
                    entryObjects.Add(dicNames[i], null);
                    keyPool.AddFromPool(dicNames[i]);
                }
            }
        }

        /// <summary>
        /// Same as ReadR24, except for one extra bit read after the owner flag and before the entry
        /// count.
        /// </summary>
        private void ReadR27(byte[] data)
        {
            BitStream reader;
            CompactInteger handleReference;
            int size;
            string dicName;
            int numEntries;
            int i;
            bool isHardOwner;
            ulong handleValue;
            int objectSize;
            int objectSizeLength;
            int handleStreamSizeLength;
            int handleStreamBits;
            int newSize;
            int endPos;
            List<string> dicNames;
            List<ulong> dicNameValues;

            dicNames = new List<string>();
            dicNameValues = new List<ulong>();
            reader = new BitStream(data);
            objectSize = reader.ReadCompactInt32WithLength(out objectSizeLength);

            handleStreamBits = (int)reader.ReadVarUInt64WithLength(out handleStreamSizeLength);
            endPos = objectSizeLength + handleStreamSizeLength;
            newSize = objectSize * 8 - handleStreamBits;

            reader.ReadTaggedInt();
            handleReference = new CompactInteger();
            handleReference.ReadValue(reader);
            uniqueId = handleReference.GetValue();

            size = reader.ReadCompactSmallInt();

            if (size == 0)
                hasXData = false;
            else
            {
                ReadExtendedData(size, reader);
                hasXData = true;
            }

            size = reader.ReadSmallTagged();
            if (reader.ReadOneBit() == 0)
                isHardOwner = true;
            else
                isHardOwner = false;

            // The extra R27 bit is consumed and ignored. Skipping it is what lines up the entry
            // count that follows.
            reader.ReadOneBit();
            numEntries = reader.ReadSmallTagged();
            reader.ReadCompactSmallInt();
            reader.ReadByte();

            reader = SeekRecordStart(newSize, endPos, data);

            for (i = 0; i < numEntries; i++)
            {
                dicName = reader.ReadStringWide();
                dicNames.Add(dicName);
            }

            reader = SeekBitPosition(newSize, endPos, data);
            handleReference.ReadValue(reader);
            switch (handleReference.GetWidth())
            {
                case 6:
                    handleValue = uniqueId + 1;
                    break;
                case 8:
                    handleValue = uniqueId - 1;
                    break;
                case 10:
                    handleValue = uniqueId + handleReference.GetValue();
                    break;
                case 12:
                    handleValue = uniqueId - handleReference.GetValue();
                    break;
                default:
                    handleValue = handleReference.GetValue();
                    break;
            }
            ownHandle = handleValue;

            for (i = 0; i < size; i++)
                handleReference.ReadValue(reader);

            if (isHardOwner)
            {
                handleReference.ReadValue(reader);
                extensionDictionaryHandle = handleReference.GetValue();
                hasExtensionDictionary = true;
            }
            else
                hasExtensionDictionary = false;

            // As in every version, one handle is read per name, whether or not that name is
            // dropped later.
            for (i = 0; i < numEntries; i++)
            {
                handleReference.ReadValue(reader);
                dicNameValues.Add(handleReference.GetValue());
            }

            handleReference.ReadValue(reader);
            defaultHandle = handleReference.GetValue();

            entryHandles = new System.Collections.Generic.Dictionary<string, ulong>();
            entryObjects = new System.Collections.Generic.Dictionary<string, DrawingObject>();
            // The same filtering as the other readers: empty names and zero handles are left out
            // of both maps and keyPool.
            for (i = 0; i < dicNames.Count; i++)
            {
                if (dicNames[i] != string.Empty && dicNameValues[i] != 0)
                {
                    entryHandles.Add(dicNames[i], dicNameValues[i]);
                    entryObjects.Add(dicNames[i], null);
                    keyPool.AddFromPool(dicNames[i]);
                }
            }
        }
    }
}
