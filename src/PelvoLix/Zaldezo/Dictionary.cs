/*
 * Maps string keys to drawing objects read from a dictionary record. Each version-specific reader
 * collects the key strings and their handle references, works out the owner handle, notes any
 * extension dictionary, and fills entryHandles and entryObjects in step, with every object slot
 * starting as null. The indexer resolves a key's handle through the drawing's object table the
 * first time that key is asked for, then caches the object in entryObjects. Keys exposes the
 * accepted names, in file order, through a StringList that the readers fill via its IEntityPool
 * side.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
    /// <summary>
    /// A dictionary - maps a name (a string) to a drawing DrawingObject
    /// </summary>
    public class Dictionary : DrawingObject
    {
        #region private fields

        /// <summary>
        /// Maps each key to its referenced handle. It always holds the same keys as entryObjects,
        /// because the readers add to both together, and it is rebuilt from scratch by every read.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal System.Collections.Generic.Dictionary<string, ulong> entryHandles;

        /// <summary>
        /// Maps each key to its resolved object. A null value means the handle for that key has not
        /// yet been looked up in the object table.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal System.Collections.Generic.Dictionary<string, DrawingObject> entryObjects;

        /// <summary>
        /// The owner handle, taken from the first handle read after the key strings. It may be
        /// relative to uniqueId, depending on the width code.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ulong ownHandle;

        /// <summary>
        /// The accepted names in record order, after entries with an empty name or a zero handle
        /// have been dropped.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal StringList keyList;

        /// <summary>
        /// The same instance as keyList, viewed as a pool, so the readers can append names even
        /// though StringList offers no public add.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal IEntityPool<string> keyPool;

        /// <summary>
        /// Used only by GetValueWithDefaultSupport, as the handle of the object returned for keys
        /// that are not present.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ulong defaultHandle;

        /// <summary>
        /// Null until the first missing-key lookup resolves defaultHandle. After that the same
        /// object is reused.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal DrawingObject defaultObject;

        #endregion

        #region internal constructors

        internal Dictionary(Drawing drawingObject)
            : base(drawingObject)
        {
            // Starts as a plain dictionary. Default handling applies only when ObjectType reports
            // DictionaryWithDefault.
            this.objectKind = ObjectType.Dictionary;
            this.defaultObject = null;
            this.keyList = new StringList();
            // Both fields refer to one StringList, so names added through keyPool appear in Keys.
            this.keyPool = this.keyList;
        }

        #endregion

        /// <summary>
        /// Returns the names of all the objects in this dictionary.
        /// The order of names returned is the order the names appear in the
        /// dictionary in the drawing file.  This does not guarantee that the
        /// names are in an "alphabetic" order.
        /// </summary>
        public StringList Keys
        {
            get
            {
                return this.keyList;
            }
        }

        /// <summary>
        /// Returns the drawing object with the matching name (if it is in the dictionary).
        /// </summary>
        public DrawingObject this[string key]
        {
            get
            {
                return GetValue(key);
            }
        }

        /// <summary>
        /// Chooses the lookup by ObjectType. A plain dictionary throws for a missing key, while
        /// DictionaryWithDefault hands back its default object instead.
        /// </summary>
        private DrawingObject GetValue(string key)
        {
            DrawingObject obj = null;

            if (this.ObjectType == ObjectType.DictionaryWithDefault)
            {
                obj = GetValueWithDefaultSupport(key);
            }
            else
            {
                obj = GetValueWithoutDefaultSupport(key);
            }
            return obj;
        }

        private DrawingObject GetValueWithoutDefaultSupport(string key)
        {
            DrawingObject obj = null;
            // The framework's KeyNotFoundException is caught and replaced with the Zaldezo
            // exception carrying the DIC_KEY_NOT_FOUND message, so callers see only the library's
            // own type.
            try
            {
                obj = this.entryObjects[key];
            }
            catch (System.Collections.Generic.KeyNotFoundException)
            {
                throw new PelvoLix.Zaldezo.Exceptions.KeyNotFoundException(ErrMsg.DIC_KEY_NOT_FOUND);
            }
            // A null slot means the key has not been resolved yet. Its handle is looked up in the
            // object table and the result is cached, so later calls skip the table. If the table
            // returns null, the slot stays null and the lookup repeats on the next call.
            if (obj == null)
            {
                obj = this.drawing.GetObjectTable().GetObject(this.entryHandles[key]);
                this.entryObjects[key] = obj;
            }
            return obj;
        }

        private DrawingObject GetValueWithDefaultSupport(string key)
        {
            DrawingObject obj = null;
            try
            {
                obj = this.entryObjects[key];
            }
            catch (System.Collections.Generic.KeyNotFoundException)
            {
                // The default object is resolved once and shared by every missing key. It is not
                // stored under the missing key, so each miss goes through this catch again.
                if (this.defaultObject == null)
                {
                    this.defaultObject = this.drawing.GetObjectTable().GetObject(this.defaultHandle);
                }
                obj = this.defaultObject;
            }
            // Keys that exist get the same lazy resolve-and-cache step as in the plain lookup.
            if (obj == null)
            {
                obj = this.drawing.GetObjectTable().GetObject(this.entryHandles[key]);
                this.entryObjects[key] = obj;
            }
            return obj;
        }

        #region internal methods

        /// <summary>
        /// Converts handle of an object to its key in this dictionary
        /// </summary>
        internal string FindNameByHandle(ulong val)
        {
            // A linear scan over all entries that returns the first key whose handle equals val,
            // or an empty string if none does. For example, with A mapped to 0x2F and B to 0x30,
            // val 0x30 gives B, and val 0x31 gives an empty string.
            string ret = string.Empty;
            foreach (KeyValuePair<string, ulong> kvp in this.entryHandles)
            {
                if (kvp.Value == val)
                {
                    ret = kvp.Key;
                    break;
                }
            }
            return ret;
        }

        internal DrawingObject FindEntryByIndex(long val)
        {
            return null;
        }

        /// <summary>
        /// Each version has its own reader. Any other version returns without changing the keys,
        /// handles or caches.
        /// </summary>
        internal override void ReadFromBytes(byte[] data, FileVersion versionNo)
        {
            if (versionNo == FileVersion.R15)
            {
                ReadR15(data);
            }
            else if (versionNo == FileVersion.R18)
            {
                ReadR18(data);
            }
            else if (versionNo == FileVersion.R21)
            {
                ReadR21(data);
            }
            else if (versionNo == FileVersion.R24)
            {
                ReadR24(data);
            }
            else if (versionNo == FileVersion.R27)
            {
                ReadR27(data);
            }
        }

        /// <summary>
        /// In R15, the key strings are narrow and sit inline in the same stream as everything else,
        /// and the handles follow directly, so no seeking is needed.
        /// </summary>
        private void ReadR15(byte[] data)
        {
            int hasXdata;

            List<string> keyStrings = new List<string>();
            List<ulong> valHands = new List<ulong>();

            BitStream dwgReader = new BitStream(data);
            // The size, a small value and a 32-bit value at the head are read only to move past
            // them.
            dwgReader.ReadCompactInt32();
            dwgReader.ReadCompactSmallInt();
            dwgReader.ReadInt32();

            CompactInteger opHandle = new CompactInteger();
            // The object's own handle. Besides being stored, it is the base for relative owner
            // handles computed below.
            opHandle.ReadValue(dwgReader);
            this.uniqueId = opHandle.GetValue();

            // A nonzero value tells ReadExtendedData how to consume the extended data. The value
            // is not stored apart from the hasXData flag.
            hasXdata = dwgReader.ReadCompactSmallInt();
            if (hasXdata == 0)
            {
                this.hasXData = false;
            }
            else
            {
                ReadExtendedData(hasXdata, dwgReader);
                this.hasXData = true;
            }

            // The reactor count says how many reactor handles to skip later. The entry count says
            // how many key strings, and later how many handles, to read, which keeps keyStrings
            // and valHands the same length.
            int numOfReactors = dwgReader.ReadSmallTagged();
            int numOfValHands = dwgReader.ReadSmallTagged();
            // Two values read only to advance the stream before the key strings.
            dwgReader.ReadCompactSmallInt();
            dwgReader.ReadByte();

            int cnt;
            string s;
            for (cnt = 0; cnt < numOfValHands; cnt++)
            {
                s = dwgReader.ReadString();
                keyStrings.Add(s);
            }

            opHandle.ReadValue(dwgReader);
            // The width code decides how the owner handle is stored. Codes 0x6 and 0x8 mean one
            // above or one below uniqueId, 0xA and 0xC add or subtract the value read, and any
            // other code takes the value as the handle itself. For example, uniqueId 0x40 with
            // code 0xC and value 3 gives 0x3D.
            switch (opHandle.GetWidth())
            {
                case 0x6:
                    this.ownHandle = this.uniqueId + 1;
                    break;
                case 0x8:
                    this.ownHandle = this.uniqueId - 1;
                    break;
                case 0xA:
                    this.ownHandle = this.uniqueId + opHandle.GetValue();
                    break;
                case 0xC:
                    this.ownHandle = this.uniqueId - opHandle.GetValue();
                    break;
                default:
                    this.ownHandle = opHandle.GetValue();
                    break;
            }

            // Reactor handles are read only so the stream reaches the next handle. They are not
            // kept.
            for (cnt = 0; cnt < numOfReactors; cnt++)
            {
                opHandle.ReadValue(dwgReader);
            }

            // In R15 this handle is always present, and a value of zero means there is no
            // extension dictionary.
            opHandle.ReadValue(dwgReader);
            if (opHandle.GetValue() == 0)
                this.hasExtensionDictionary = false;
            else
            {
                this.extensionDictionaryHandle = opHandle.GetValue();
                this.hasExtensionDictionary = true;
            }
            // Entry handles come in the same order as the key strings, so index i in valHands
            // belongs to keyStrings[i].
            for (cnt = 0; cnt < numOfValHands; cnt++)
            {
                opHandle.ReadValue(dwgReader);
                valHands.Add(opHandle.GetValue());
            }

            this.entryHandles = new System.Collections.Generic.Dictionary<string, ulong>();
            this.entryObjects = new System.Collections.Generic.Dictionary<string, DrawingObject>();

            // Only pairs with a non-empty key and a non-zero handle are kept, and each object slot
            // starts as null for lazy lookup. A key that appears twice in the record makes Add
            // throw ArgumentException.
            for (int i = 0; i < keyStrings.Count; i++)
            {
                if (keyStrings[i] != string.Empty && valHands[i] != 0)
                {
                    this.entryHandles.Add(keyStrings[i], valHands[i]);
                    this.entryObjects.Add(keyStrings[i], null);
                    this.keyPool.AddFromPool(keyStrings[i]);
                }
            }
        }

        /// <summary>
        /// Same layout as R15, except that a flag bit after the reactor count decides whether an
        /// extension dictionary handle is stored at all.
        /// </summary>
        private void ReadR18(byte[] data)
        {
            int hasXdata;

            List<string> keyStrings = new List<string>();
            List<ulong> valHands = new List<ulong>();

            BitStream dwgReader = new BitStream(data);
            dwgReader.ReadCompactInt32();
            dwgReader.ReadCompactSmallInt();
            dwgReader.ReadInt32();

            CompactInteger opHandle = new CompactInteger();
            opHandle.ReadValue(dwgReader);
            this.uniqueId = opHandle.GetValue();

            hasXdata = dwgReader.ReadCompactSmallInt();
            if (hasXdata == 0)
            {
                this.hasXData = false;
            }
            else
            {
                ReadExtendedData(hasXdata, dwgReader);
                this.hasXData = true;
            }

            int numOfReactors = dwgReader.ReadSmallTagged();
            bool hasXDictionary;
            // A 0 bit means an extension dictionary handle is stored among the handles, and a 1
            // bit means none is.
            if (dwgReader.ReadOneBit() == 0)
            {
                hasXDictionary = true;
            }
            else
            {
                hasXDictionary = false;
            }

            int numOfValHands = dwgReader.ReadSmallTagged();
            dwgReader.ReadCompactSmallInt();
            dwgReader.ReadByte();

            int cnt;
            string s;
            for (cnt = 0; cnt < numOfValHands; cnt++)
            {
                s = dwgReader.ReadString();
                keyStrings.Add(s);
            }

            opHandle.ReadValue(dwgReader);
            switch (opHandle.GetWidth())
            {
                case 0x6:
                    this.ownHandle = this.uniqueId + 1;
                    break;
                case 0x8:
                    this.ownHandle = this.uniqueId - 1;
                    break;
                case 0xA:
                    this.ownHandle = this.uniqueId + opHandle.GetValue();
                    break;
                case 0xC:
                    this.ownHandle = this.uniqueId - opHandle.GetValue();
                    break;
                default:
                    this.ownHandle = opHandle.GetValue();
                    break;
            }

            for (cnt = 0; cnt < numOfReactors; cnt++)
            {
                opHandle.ReadValue(dwgReader);
            }

            // The handle is read only when flagged. Reading it unconditionally would make every
            // entry handle after it come from the wrong position.
            if (hasXDictionary)
            {
                opHandle.ReadValue(dwgReader);
                this.extensionDictionaryHandle = opHandle.GetValue();
                this.hasExtensionDictionary = true;
            }
            else
            {
                this.hasExtensionDictionary = false;
            }
            for (cnt = 0; cnt < numOfValHands; cnt++)
            {
                opHandle.ReadValue(dwgReader);
                valHands.Add(opHandle.GetValue());
            }

            // The maps are recreated, so reading the record again replaces earlier entries.
            // keyList is not cleared, however, so those names are appended again.
            this.entryHandles = new System.Collections.Generic.Dictionary<string, ulong>();
            this.entryObjects = new System.Collections.Generic.Dictionary<string, DrawingObject>();

            for (int i = 0; i < keyStrings.Count; i++)
            {
                if (keyStrings[i] != string.Empty && valHands[i] != 0)
                {
                    this.entryHandles.Add(keyStrings[i], valHands[i]);
                    this.entryObjects.Add(keyStrings[i], null);
                    this.keyPool.AddFromPool(keyStrings[i]);
                }
            }
        }


        /// <summary>
        /// From R21 on, keys are wide strings kept in a separate string area, and handles in a
        /// handle area. The reader seeks to each area in turn, using the headerLength and bitSize
        /// read from the record head.
        /// </summary>
        private void ReadR21(byte[] data)
        {
            int hasXdata;

            List<string> keyStrings = new List<string>();
            List<ulong> valHands = new List<ulong>();

            BitStream dwgReader = new BitStream(data);
            int headerLength;
            dwgReader.ReadCompactInt32WithLength(out headerLength);
            dwgReader.ReadCompactSmallInt();
            int bitSize = dwgReader.ReadInt32();

            CompactInteger opHandle = new CompactInteger();
            opHandle.ReadValue(dwgReader);
            this.uniqueId = opHandle.GetValue();

            hasXdata = dwgReader.ReadCompactSmallInt();
            if (hasXdata == 0)
            {
                this.hasXData = false;
            }
            else
            {
                ReadExtendedData(hasXdata, dwgReader);
                this.hasXData = true;
            }

            int numOfReactors = dwgReader.ReadSmallTagged();
            bool hasXDictionary;
            if (dwgReader.ReadOneBit() == 0)
            {
                hasXDictionary = true;
            }
            else
            {
                hasXDictionary = false;
            }

            int numOfValHands = dwgReader.ReadSmallTagged();
            dwgReader.ReadCompactSmallInt();
            dwgReader.ReadByte();

            // A new reader is positioned at the string area by SeekRecordStart. Reading the keys
            // at the current position would pick up unrelated bits.
            dwgReader = SeekRecordStart(bitSize, headerLength, data);
            int cnt;
            string s;
            for (cnt = 0; cnt < numOfValHands; cnt++)
            {
                s = dwgReader.ReadStringWide();
                keyStrings.Add(s);
            }

            // A second seek moves to the handle area. There the owner handle comes first, then the
            // reactors, then the optional extension dictionary handle, then the entry handles.
            dwgReader = SeekBitPosition(bitSize, headerLength, data);
            opHandle.ReadValue(dwgReader);
            switch (opHandle.GetWidth())
            {
                case 0x6:
                    this.ownHandle = this.uniqueId + 1;
                    break;
                case 0x8:
                    this.ownHandle = this.uniqueId - 1;
                    break;
                case 0xA:
                    this.ownHandle = this.uniqueId + opHandle.GetValue();
                    break;
                case 0xC:
                    this.ownHandle = this.uniqueId - opHandle.GetValue();
                    break;
                default:
                    this.ownHandle = opHandle.GetValue();
                    break;
            }

            for (cnt = 0; cnt < numOfReactors; cnt++)
            {
                opHandle.ReadValue(dwgReader);
            }

            if (hasXDictionary)
            {
                opHandle.ReadValue(dwgReader);
                this.extensionDictionaryHandle = opHandle.GetValue();
                this.hasExtensionDictionary = true;
            }
            else
            {
                this.hasExtensionDictionary = false;
            }
            for (cnt = 0; cnt < numOfValHands; cnt++)
            {
                opHandle.ReadValue(dwgReader);
                valHands.Add(opHandle.GetValue());
            }

            this.entryHandles = new System.Collections.Generic.Dictionary<string, ulong>();
            this.entryObjects = new System.Collections.Generic.Dictionary<string, DrawingObject>();

            // Applies the same filter as the older readers: an empty key or a zero handle drops
            // the pair, and a repeated key throws on Add.
            for (int i = 0; i < keyStrings.Count; i++)
            {
                if (keyStrings[i] != string.Empty && valHands[i] != 0)
                {
                    this.entryHandles.Add(keyStrings[i], valHands[i]);
                    this.entryObjects.Add(keyStrings[i], null);
                    this.keyPool.AddFromPool(keyStrings[i]);
                }
            }
        }

        /// <summary>
        /// Follows the same flow as ReadR21, but here the header gives the record size and the
        /// handle stream size separately, and bitSize and headerLength are computed from them.
        /// </summary>
        private void ReadR24(byte[] data)
        {
            int hasXdata;

            List<string> keyStrings = new List<string>();
            List<ulong> valHands = new List<ulong>();

            BitStream dwgReader = new BitStream(data);

            int sizeOfDwgInBytes, sizeLength;
            sizeOfDwgInBytes = dwgReader.ReadCompactInt32WithLength(out sizeLength);

            int handleSizeLength;
            // The header carries the handle stream length in bits, and subtracting it from the
            // record's total bits gives the end of the data part. For example, sizeOfDwgInBytes
            // 100 with handleStreamBits 96 gives bitSize 800-96 = 704.
            int handleStreamBits = (int)dwgReader.ReadVarUInt64WithLength(out handleSizeLength);
            int headerLength = sizeLength + handleSizeLength;
            int bitSize = sizeOfDwgInBytes * 8 - handleStreamBits;

            // A tagged value read only to advance the stream to the object's handle.
            dwgReader.ReadTaggedInt();

            CompactInteger opHandle = new CompactInteger();
            opHandle.ReadValue(dwgReader);
            this.uniqueId = opHandle.GetValue();

            hasXdata = dwgReader.ReadCompactSmallInt();
            if (hasXdata == 0)
            {
                this.hasXData = false;
            }
            else
            {
                ReadExtendedData(hasXdata, dwgReader);
                this.hasXData = true;
            }

            int numOfReactors = dwgReader.ReadSmallTagged();
            bool hasXDictionary;
            if (dwgReader.ReadOneBit() == 0)
            {
                hasXDictionary = true;
            }
            else
            {
                hasXDictionary = false;
            }

            int numOfValHands = dwgReader.ReadSmallTagged();
            dwgReader.ReadCompactSmallInt();
            dwgReader.ReadByte();

            // The key strings are read from the string area, not from the main stream, exactly as
            // in ReadR21.
            dwgReader = SeekRecordStart(bitSize, headerLength, data);
            int cnt;
            string s;
            for (cnt = 0; cnt < numOfValHands; cnt++)
            {
                s = dwgReader.ReadStringWide();
                keyStrings.Add(s);
            }

            dwgReader = SeekBitPosition(bitSize, headerLength, data);
            opHandle.ReadValue(dwgReader);
            switch (opHandle.GetWidth())
            {
                case 0x6:
                    this.ownHandle = this.uniqueId + 1;
                    break;
                case 0x8:
                    this.ownHandle = this.uniqueId - 1;
                    break;
                case 0xA:
                    this.ownHandle = this.uniqueId + opHandle.GetValue();
                    break;
                case 0xC:
                    this.ownHandle = this.uniqueId - opHandle.GetValue();
                    break;
                default:
                    this.ownHandle = opHandle.GetValue();
                    break;
            }

            for (cnt = 0; cnt < numOfReactors; cnt++)
            {
                opHandle.ReadValue(dwgReader);
            }

            if (hasXDictionary)
            {
                opHandle.ReadValue(dwgReader);
                this.extensionDictionaryHandle = opHandle.GetValue();
                this.hasExtensionDictionary = true;
            }
            else
            {
                this.hasExtensionDictionary = false;
            }
            for (cnt = 0; cnt < numOfValHands; cnt++)
            {
                opHandle.ReadValue(dwgReader);
                valHands.Add(opHandle.GetValue());
            }

            this.entryHandles = new System.Collections.Generic.Dictionary<string, ulong>();
            this.entryObjects = new System.Collections.Generic.Dictionary<string, DrawingObject>();

            for (int i = 0; i < keyStrings.Count; i++)
            {
                if (keyStrings[i] != string.Empty && valHands[i] != 0)
                {
                    this.entryHandles.Add(keyStrings[i], valHands[i]);
                    this.entryObjects.Add(keyStrings[i], null);
                    this.keyPool.AddFromPool(keyStrings[i]);
                }
            }
        }

        /// <summary>
        /// Identical to ReadR24 except for one extra bit read after the extension dictionary flag.
        /// </summary>
        private void ReadR27(byte[] data)
        {
            int hasXdata;

            List<string> keyStrings = new List<string>();
            List<ulong> valHands = new List<ulong>();

            BitStream dwgReader = new BitStream(data);

            int sizeOfDwgInBytes, sizeLength;
            sizeOfDwgInBytes = dwgReader.ReadCompactInt32WithLength(out sizeLength);

            int handleSizeLength;
            int handleStreamBits = (int)dwgReader.ReadVarUInt64WithLength(out handleSizeLength);
            int headerLength = sizeLength + handleSizeLength;
            int bitSize = sizeOfDwgInBytes * 8 - handleStreamBits;

            dwgReader.ReadTaggedInt();

            CompactInteger opHandle = new CompactInteger();
            opHandle.ReadValue(dwgReader);
            this.uniqueId = opHandle.GetValue();

            hasXdata = dwgReader.ReadCompactSmallInt();
            if (hasXdata == 0)
            {
                this.hasXData = false;
            }
            else
            {
                ReadExtendedData(hasXdata, dwgReader);
                this.hasXData = true;
            }

            int numOfReactors = dwgReader.ReadSmallTagged();
            bool hasXDictionary;
            if (dwgReader.ReadOneBit() == 0)
            {
                hasXDictionary = true;
            }
            else
            {
                hasXDictionary = false;
            }

            // This extra bit is read and discarded. Without this read, the entry count and every
            // field after it would be taken one bit early.
            dwgReader.ReadOneBit();

            int numOfValHands = dwgReader.ReadSmallTagged();
            dwgReader.ReadCompactSmallInt();
            dwgReader.ReadByte();

            dwgReader = SeekRecordStart(bitSize, headerLength, data);
            int cnt;
            string s;
            for (cnt = 0; cnt < numOfValHands; cnt++)
            {
                s = dwgReader.ReadStringWide();
                keyStrings.Add(s);
            }

            // The owner, reactor, extension dictionary and entry handles are read in the same
            // order as in the other readers.
            dwgReader = SeekBitPosition(bitSize, headerLength, data);
            opHandle.ReadValue(dwgReader);
            switch (opHandle.GetWidth())
            {
                case 0x6:
                    this.ownHandle = this.uniqueId + 1;
                    break;
                case 0x8:
                    this.ownHandle = this.uniqueId - 1;
                    break;
                case 0xA:
                    this.ownHandle = this.uniqueId + opHandle.GetValue();
                    break;
                case 0xC:
                    this.ownHandle = this.uniqueId - opHandle.GetValue();
                    break;
                default:
                    this.ownHandle = opHandle.GetValue();
                    break;
            }

            for (cnt = 0; cnt < numOfReactors; cnt++)
            {
                opHandle.ReadValue(dwgReader);
            }

            if (hasXDictionary)
            {
                opHandle.ReadValue(dwgReader);
                this.extensionDictionaryHandle = opHandle.GetValue();
                this.hasExtensionDictionary = true;
            }
            else
            {
                this.hasExtensionDictionary = false;
            }
            for (cnt = 0; cnt < numOfValHands; cnt++)
            {
                opHandle.ReadValue(dwgReader);
                valHands.Add(opHandle.GetValue());
            }

            this.entryHandles = new System.Collections.Generic.Dictionary<string, ulong>();
            this.entryObjects = new System.Collections.Generic.Dictionary<string, DrawingObject>();

            // Keeps only named pairs with a non-zero handle, fills the lazy cache with null slots,
            // and appends each accepted name to Keys.
            for (int i = 0; i < keyStrings.Count; i++)
            {
                if (keyStrings[i] != string.Empty && valHands[i] != 0)
                {
                    this.entryHandles.Add(keyStrings[i], valHands[i]);
                    this.entryObjects.Add(keyStrings[i], null);
                    this.keyPool.AddFromPool(keyStrings[i]);
                }
            }
        }
        #endregion
    }
}
