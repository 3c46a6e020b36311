/*
 * Decodes one block definition record from a drawing's binary data into a Block: its name,
 * description, flags, base point, and handles to its layout and related objects, alongside an
 * EntityDatabase for its contents. ReadFromBytes dispatches on the file version to one of five
 * readers. Each reader walks a BitStream in the record's fixed field order, then reads handle
 * references through one reused CompactInteger. The R21, R24 and R27 readers fetch strings from a
 * separate region via SeekRecordStart and handles via SeekBitPosition, while the R15 and R18 paths
 * read everything in one pass. The Layout property resolves layoutHandle lazily through the
 * drawing's object table, so it gives a useful answer only after a read has run.
 */
using System.Diagnostics;

namespace PelvoLix.Zaldezo {
    public class Block: DrawingObject {

        #region Private properties

        #region layout
        /// <summary>
        /// Cache for the Layout property; stays null until first access, then holds whatever the
        /// object table returned for layoutHandle.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Layout layout;
        #endregion

        #region name
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string name;
        #endregion

        #region description
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string description;
        #endregion

        #region isAnonymous
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isAnonymous;
        #endregion

        #region isLayout
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isLayout;
        #endregion

        #region layoutHandle
        /// <summary>
        /// Stays 0 when isLayout is false, since every reader assigns it only in the nonzero
        /// branch.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ulong layoutHandle;
        #endregion

        #region isXRef
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isXRef;
        #endregion

        #region xRefDatabase
        /// <summary>
        /// The R15 and R18 paths read this as a narrow inline string; the later versions read it as
        /// a wide string from the string region.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string xRefDatabase;
        #endregion

        #region origin
        /// <summary>
        /// Base point, read as three doubles by every reader.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point3d origin;
        #endregion

        #region hasNonConstantAttributes
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool hasNonConstantAttributes;
        #endregion

        #region isXRefOverlay
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isXRefOverlay;
        #endregion

        #region endBlkRef
        /// <summary>
        /// Assigned only by ReadR13 and only when neither the xref bit nor the overlay bit is set;
        /// every other path leaves it 0, which GetOwnerHandle then returns.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ulong endBlkRef;
        #endregion

        #region reactorHandle
        /// <summary>
        /// Follows the same rule as endBlkRef: it is the handle after it in the R13 layout, exposed
        /// through GetExtensionDictionaryHandle and separate from the base
        /// extensionDictionaryHandle.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ulong reactorHandle;
        #endregion

        #region entities
        /// <summary>
        /// Created in the constructor, so Entities is never null, even before any record has been
        /// read.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private EntityDatabase entities;
        #endregion

        #endregion
    
        #region Constructor

        internal Block(Drawing d): base(d) {
            base.objectKind = Zaldezo.ObjectType.Block;
            // The entity database receives this block as its owner, together with the drawing
            // passed to the base constructor.
            entities = new EntityDatabase(this, drawing);
        }
        #endregion

        #region Internal methods

        #region GetOwnerHandle
        /// <summary>
        /// Returns endBlkRef, which holds a value only after ReadR13 on a block that is neither an
        /// xref nor an overlay; otherwise it is 0.
        /// </summary>
        internal ulong GetOwnerHandle() {
            return endBlkRef;
        }
        #endregion

        #region GetExtensionDictionaryHandle
        /// <summary>
        /// Returns reactorHandle under the same conditions as GetOwnerHandle; the other file
        /// versions yield 0.
        /// </summary>
        internal ulong GetExtensionDictionaryHandle() {
            return reactorHandle;
        }
        #endregion

        #endregion

        #region Public properties

        #region Entities
        public EntityDatabase Entities {
            get { return entities; }
        }
        #endregion

        #region Name
        public string Name {
            get { return name; }
        }
        #endregion

        #region Description
        public string Description {
            get { return description; }
        }
        #endregion

        #region IsAnonymous
        public bool IsAnonymous {
            get { return isAnonymous; }
        }
        #endregion
        
        #region HasNonConstantAttributes
        public bool HasNonConstantAttributes {
            get { return hasNonConstantAttributes; }
        }
        #endregion
        
        #region IsXRefOverlay
        public bool IsXRefOverlay {
            get { return isXRefOverlay; }
        }
        #endregion
        
        #region IsLayout
        public bool IsLayout {
            get { return isLayout; }
        }
        #endregion

        #region Layout
        public Layout Layout {
            get {
                // The lookup runs on the first read and runs again on later reads for as long as
                // the result stays null. Layout depends on ReadFromBytes having set layoutHandle;
                // for a block that is not a layout, handle 0 is passed.
                if (layout == null)
                    layout = (Layout)drawing.GetObjectTable().GetObjectOfType(layoutHandle, ObjectType.Layout);
                return layout;
            }
        }
        #endregion

        #region IsXRef
        public bool IsXRef {
            get { return isXRef; }
        }
        #endregion
        
        #region XRefDatabase
        public string XRefDatabase {
            get { return xRefDatabase; }
        }
        #endregion

        #region Origin
        public Point3d Origin {
            get { return origin; }
        }
        #endregion
        #endregion

        #region Read

        #region R15
        /// <summary>
        /// Dispatches by version; R15 data is parsed by ReadR13. Any version not listed falls
        /// through the switch and leaves every field at its default.
        /// </summary>
        internal override void ReadFromBytes(byte[] data, FileVersion version) {
            switch(version) {
                case FileVersion.R15:
                    ReadR13(data);
                    break;
                case FileVersion.R18:
                    ReadR18(data);
                    break;
                case FileVersion.R21:
                    ReadR21(data);
                    break;
                case FileVersion.R24:
                    ReadR24(data);
                    break;
                case FileVersion.R27:
                    ReadR27(data);
                    break;
            }
        }
        
        /// <summary>
        /// Parses strictly in stream order, so every read is needed to keep later fields aligned,
        /// including the discarded ones; a missing or extra read shifts all values after it. Here
        /// the strings are inline narrow strings, and the handles follow the main data in the same
        /// stream without a seek.
        /// </summary>
        void ReadR13(byte[] data) {
            int i, numReactors, xDataSize, numInserts, previewSize;
            int anonymousFlag, nonConstantFlag, xRefFlag, overlayFlag;
            BitStream bitCodes;
            CompactInteger fileCodes;
            int tempInt;
            
            bitCodes = new BitStream(data);
            // The three leading values are read only to move past the header; their results are
            // not kept.
            bitCodes.ReadCompactInt32();
            bitCodes.ReadCompactSmallInt();
            bitCodes.ReadInt32();

            // One CompactInteger is reused for every handle. Each ReadValue overwrites the
            // previous value, so GetValue has to be called before the next read.
            fileCodes = new CompactInteger();
            fileCodes.ReadValue(bitCodes);
            uniqueId = fileCodes.GetValue();

            // A size of zero means no extended data follows. Any other value hands the stream to
            // ReadExtendedData, which must consume exactly that much for the following reads to
            // line up.
            xDataSize = bitCodes.ReadCompactSmallInt();
            if (xDataSize == 0) {
                hasXData = false;
            } else {
                ReadExtendedData(xDataSize, bitCodes);
                hasXData = true;
            }

            // Used only as the number of reactor handles skipped later in the handle section.
            numReactors = bitCodes.ReadSmallTagged();

            name = bitCodes.ReadString();

            // These reads only advance the stream; tempInt is decremented but never used
            // afterwards.
            bitCodes.ReadOneBit();
            tempInt = bitCodes.ReadCompactSmallInt();
            --tempInt;
            bitCodes.ReadOneBit();
            // The flags come in a fixed order: anonymous, non-constant attributes, xref, overlay.
            // Each bit maps nonzero to true. xRefFlag and overlayFlag stay as ints because the
            // handle section branches on them later.
            anonymousFlag = bitCodes.ReadOneBit();
            isAnonymous = anonymousFlag != 0 ? true : false;
            nonConstantFlag = bitCodes.ReadOneBit();
            hasNonConstantAttributes = nonConstantFlag != 0 ? true : false;
            xRefFlag = bitCodes.ReadOneBit();
            isXRef = xRefFlag != 0 ? true : false;
            overlayFlag = bitCodes.ReadOneBit();
            isXRefOverlay = overlayFlag != 0 ? true : false;
            bitCodes.ReadOneBit();
            origin = bitCodes.ReadPoint3dDouble();
            xRefDatabase = bitCodes.ReadString();

            // The insert count is the number of nonzero bytes before a terminating zero byte; for
            // example, bytes 1,1,1,0 give 3. That count later decides how many insert handles are
            // skipped.
            numInserts = 0;
            while (bitCodes.ReadByte() != 0) {
                numInserts++;
            }

            description = bitCodes.ReadString();
            // Preview data is skipped byte by byte; only its length matters here.
            previewSize = bitCodes.ReadSmallTagged();
            for (i = 0; i < previewSize; ++i) {
                bitCodes.ReadByte();
            }

            // This handle is read and discarded before the reactor handles.
            fileCodes.ReadValue(bitCodes);

            for (i = 0; i < numReactors; ++i) {
                fileCodes.ReadValue(bitCodes);
            }

            // A zero handle means there is no extension dictionary; any other value is stored in
            // the base fields.
            fileCodes.ReadValue(bitCodes);
            if (fileCodes.GetValue() == 0) {
                hasExtensionDictionary = false;
            } else {
                extensionDictionaryHandle = fileCodes.GetValue();
                hasExtensionDictionary = true;
            }

            // Two handles are read and discarded here.
            fileCodes.ReadValue(bitCodes);

            fileCodes.ReadValue(bitCodes);
            // These two handles are present only for blocks that are neither xrefs nor overlays.
            // Reading them for an xref would consume the handles that belong to the insert
            // section.
            if (xRefFlag == 0 && overlayFlag == 0) {
                fileCodes.ReadValue(bitCodes);
                endBlkRef = fileCodes.GetValue();

                fileCodes.ReadValue(bitCodes);
                reactorHandle = fileCodes.GetValue();
            }

            // One handle is read, then one per counted insert, and all are dropped; this keeps the
            // stream aligned for the final layout handle.
            fileCodes.ReadValue(bitCodes);
            for (i = 0; i < numInserts; ++i) {
                fileCodes.ReadValue(bitCodes);
                fileCodes.GetValue();
            }

            // The last handle decides isLayout: 0 means no layout, and any other value becomes
            // layoutHandle.
            fileCodes.ReadValue(bitCodes);
            if (fileCodes.GetValue() == 0) {
                isLayout = false;
            } else {
                isLayout = true;
                layoutHandle = fileCodes.GetValue();
            }
        }
        #endregion

        #region R18
        /// <summary>
        /// Follows ReadR13 with three changes to the layout. An inverted extension dictionary bit
        /// comes after the reactor count. An owned-entity count exists only for non-xref blocks.
        /// The handle section holds owned handles in place of the two handles that ReadR13 stores,
        /// so endBlkRef and reactorHandle are left untouched.
        /// </summary>
        void ReadR18(byte[] data) {
            int i, numReactors, xDataSize, numInserts, previewSize, numOwned;
            int anonymousFlag, nonConstantFlag, xRefFlag, overlayFlag;
            bool xDictPresent;
            BitStream bitCodes;
            CompactInteger fileCodes;
            int tempInt;
            
            bitCodes = new BitStream(data);
            bitCodes.ReadCompactInt32();
            bitCodes.ReadCompactSmallInt();
            bitCodes.ReadInt32();

            fileCodes = new CompactInteger();
            fileCodes.ReadValue(bitCodes);
            uniqueId = fileCodes.GetValue();

            xDataSize = bitCodes.ReadCompactSmallInt();
            if (xDataSize == 0) {
                hasXData = false;
            } else {
                ReadExtendedData(xDataSize, bitCodes);
                hasXData = true;
            }

            numReactors = bitCodes.ReadSmallTagged();
                       
            // The bit is inverted: 0 means an extension dictionary handle is present, and 1 means
            // it is absent.
            xDictPresent = bitCodes.ReadOneBit() == 0 ? true : false;

            name = bitCodes.ReadString();

            bitCodes.ReadOneBit();
            tempInt = bitCodes.ReadCompactSmallInt();
            --tempInt;
            bitCodes.ReadOneBit();
            anonymousFlag = bitCodes.ReadOneBit();
            isAnonymous = anonymousFlag != 0 ? true : false;
            nonConstantFlag = bitCodes.ReadOneBit();
            hasNonConstantAttributes = nonConstantFlag != 0 ? true : false;
            xRefFlag = bitCodes.ReadOneBit();
            isXRef = xRefFlag != 0 ? true : false;
            overlayFlag = bitCodes.ReadOneBit();
            isXRefOverlay = overlayFlag != 0 ? true : false;
            bitCodes.ReadOneBit();
            numOwned = 0;
            // For an xref the count is absent, so numOwned stays 0 and the owned-handle loop below
            // reads nothing.
            if (xRefFlag == 0) {
                numOwned = bitCodes.ReadSmallTagged();
            }
            origin = bitCodes.ReadPoint3dDouble();
                        
            xRefDatabase = bitCodes.ReadString();

            numInserts = 0;
            while (bitCodes.ReadByte() != 0) {
                numInserts++;
            }

            description    = bitCodes.ReadString();
            previewSize = bitCodes.ReadSmallTagged();
            for (i = 0; i < previewSize; ++i) {
                bitCodes.ReadByte();
            }

            fileCodes.ReadValue(bitCodes);

            for (i = 0; i < numReactors; ++i) {
                fileCodes.ReadValue(bitCodes);
            }

            // The dictionary handle is read only when the earlier bit announced it. ReadR13, by
            // contrast, always reads a handle and tests it for zero.
            if (xDictPresent) {
                fileCodes.ReadValue(bitCodes);
                extensionDictionaryHandle = fileCodes.GetValue();
                hasExtensionDictionary = true;
            } else {
                hasExtensionDictionary = false;
            }

            fileCodes.ReadValue(bitCodes);

            // One handle precedes the owned-entity handles; both are discarded.
            fileCodes.ReadValue(bitCodes);
            for (i = 0; i < numOwned; ++i) {
                fileCodes.ReadValue(bitCodes);
            }

            fileCodes.ReadValue(bitCodes);
            for (i = 0; i < numInserts; ++i) {
                fileCodes.ReadValue(bitCodes);
            }

            fileCodes.ReadValue(bitCodes);
            if (fileCodes.GetValue() == 0) {
                isLayout = false;
            } else {
                isLayout = true;
                layoutHandle = fileCodes.GetValue();
            }
        }
        #endregion

        #region R21
        /// <summary>
        /// Uses the same field sequence as ReadR18, but the strings are no longer inline. The main
        /// data is read first; the reader then jumps to the string region for wide strings, and
        /// finally to the handle stream.
        /// </summary>
        void ReadR21(byte[] data) {
            int i, numReactors, xDataSize, numInserts, previewSize, numOwned;
            int anonymousFlag, nonConstantFlag, xRefFlag, overlayFlag;
            bool xDictPresent;
            BitStream bitCodes;
            CompactInteger fileCodes;
            int tempInt;
            
            int handleStreamBits;
            int sizeLength;

            bitCodes = new BitStream(data);
            
            // sizeLength records how many bytes the size field took; both seeks below use it as
            // the header offset.
            bitCodes.ReadCompactInt32WithLength(out sizeLength);
            bitCodes.ReadCompactSmallInt();
            // This 32-bit value is the bit position where the handle stream begins, and it is
            // passed to both seeks.
            handleStreamBits = bitCodes.ReadInt32();
            
            fileCodes = new CompactInteger();
            fileCodes.ReadValue(bitCodes);
            uniqueId = fileCodes.GetValue();

            xDataSize = bitCodes.ReadCompactSmallInt();
            if (xDataSize == 0) {
                hasXData = false;
            } else {
                ReadExtendedData(xDataSize, bitCodes);
                hasXData = true;
            }

            numReactors = bitCodes.ReadSmallTagged();
            
            xDictPresent = bitCodes.ReadOneBit() == 0 ? true : false;
            
            tempInt = bitCodes.ReadCompactSmallInt();
            --tempInt;
            anonymousFlag = bitCodes.ReadOneBit();
            isAnonymous = anonymousFlag != 0 ? true : false;
            nonConstantFlag = bitCodes.ReadOneBit();
            hasNonConstantAttributes = nonConstantFlag != 0 ? true : false;
            xRefFlag = bitCodes.ReadOneBit();
            isXRef = xRefFlag != 0 ? true : false;
            overlayFlag = bitCodes.ReadOneBit();
            isXRefOverlay = overlayFlag != 0 ? true : false;
            bitCodes.ReadOneBit();
            numOwned = 0;
            if (xRefFlag == 0) {
                numOwned = bitCodes.ReadSmallTagged();
            }
            origin = bitCodes.ReadPoint3dDouble();

            numInserts = 0;
            while (bitCodes.ReadByte() != 0) {
                numInserts++;
            }

            previewSize = bitCodes.ReadSmallTagged();
            for (i = 0; i < previewSize; ++i) {
                bitCodes.ReadByte();
            }

            // Three trailing values are consumed; after this the stream is abandoned in favour of
            // the seeks below.
            bitCodes.ReadCompactSmallInt();
            bitCodes.ReadOneBit();
            bitCodes.ReadByte();

            // Replaces the stream with one positioned at the string region; name, xref path and
            // description must be read in this order.
            bitCodes = SeekRecordStart(handleStreamBits, sizeLength, data);
            name = bitCodes.ReadStringWide();
            xRefDatabase = bitCodes.ReadStringWide();
            description = bitCodes.ReadStringWide();

            // A fresh stream positioned at the handle section; handles are then read in the same
            // order as in ReadR18.
            bitCodes = SeekBitPosition(handleStreamBits, sizeLength, data);
            fileCodes.ReadValue(bitCodes);

            for (i = 0; i < numReactors; ++i) {
                fileCodes.ReadValue(bitCodes);
            }

            if (xDictPresent) {
                fileCodes.ReadValue(bitCodes);
                extensionDictionaryHandle = fileCodes.GetValue();
                hasExtensionDictionary = true;
            } else {
                hasExtensionDictionary = false;
            }

            fileCodes.ReadValue(bitCodes);

            fileCodes.ReadValue(bitCodes);
            for (i = 0; i < numOwned; ++i) {
                fileCodes.ReadValue(bitCodes);
            }

            fileCodes.ReadValue(bitCodes);
            for (i = 0; i < numInserts; ++i) {
                fileCodes.ReadValue(bitCodes);
            }

            fileCodes.ReadValue(bitCodes);
            if (fileCodes.GetValue() == 0) {
                isLayout = false;
            } else {
                isLayout = true;
                layoutHandle = fileCodes.GetValue();
            }
        }
        #endregion

        #region R24
        /// <summary>
        /// Uses the same field and handle order as ReadR21. Only the header differs, so the handle
        /// stream position is derived from sizes instead of being read directly.
        /// </summary>
        void ReadR24(byte[] data) {
            int i, numReactors, xDataSize, numInserts, previewSize, numOwned;
            int anonymousFlag, nonConstantFlag, xRefFlag, overlayFlag;
            bool xDictPresent;
            BitStream bitCodes;
            CompactInteger fileCodes;
            int tempInt;
            
            int handleStreamBits;

            int entityDataSize, sizeLength;
            int handleBits, handleBitsLength;
            int headerLength;

            bitCodes = new BitStream(data);
            
            // entityDataSize is in bytes and handleBits is the handle section's size in bits, so
            // the handle stream starts at entityDataSize*8 - handleBits; for example, 100 bytes
            // and 160 handle bits put it at bit 640.
            entityDataSize = bitCodes.ReadCompactInt32WithLength(out sizeLength);
            handleBits = (int)bitCodes.ReadVarUInt64WithLength(out handleBitsLength);
            // headerLength is the combined byte length of the two size fields, for example 2 + 1 =
            // 3, and is the offset both seeks use.
            headerLength = sizeLength + handleBitsLength;
            handleStreamBits = (entityDataSize * 8) - handleBits;
            
            // A tagged integer takes the place of the compact int and 32-bit value read by the
            // earlier readers, and it is discarded.
            bitCodes.ReadTaggedInt();
            
            fileCodes = new CompactInteger();
            fileCodes.ReadValue(bitCodes);
            uniqueId = fileCodes.GetValue();

            xDataSize = bitCodes.ReadCompactSmallInt();
            if (xDataSize == 0) {
                hasXData = false;
            } else {
                ReadExtendedData(xDataSize, bitCodes);
                hasXData = true;
            }

            numReactors = bitCodes.ReadSmallTagged();
            
            xDictPresent = bitCodes.ReadOneBit() == 0 ? true : false;
            
            tempInt = bitCodes.ReadCompactSmallInt();
            --tempInt;
            anonymousFlag = bitCodes.ReadOneBit();
            isAnonymous = anonymousFlag != 0 ? true : false;
            nonConstantFlag = bitCodes.ReadOneBit();
            hasNonConstantAttributes = nonConstantFlag != 0 ? true : false;
            xRefFlag = bitCodes.ReadOneBit();
            isXRef = xRefFlag != 0 ? true : false;
            overlayFlag = bitCodes.ReadOneBit();
            isXRefOverlay = overlayFlag != 0 ? true : false;
            bitCodes.ReadOneBit();
            numOwned = 0;
            if (xRefFlag == 0) {
                numOwned = bitCodes.ReadSmallTagged();
            }
            origin = bitCodes.ReadPoint3dDouble();

            numInserts = 0;
            while (bitCodes.ReadByte() != 0) {
                numInserts++;
            }

            previewSize = bitCodes.ReadSmallTagged();
            for (i = 0; i < previewSize; ++i) {
                bitCodes.ReadByte();
            }

            bitCodes.ReadCompactSmallInt();
            bitCodes.ReadOneBit();
            bitCodes.ReadByte();

            bitCodes = SeekRecordStart(handleStreamBits, headerLength, data);
            name = bitCodes.ReadStringWide();
            xRefDatabase = bitCodes.ReadStringWide();
            description = bitCodes.ReadStringWide();

            bitCodes = SeekBitPosition(handleStreamBits, headerLength, data);
            fileCodes.ReadValue(bitCodes);

            for (i = 0; i < numReactors; ++i) {
                fileCodes.ReadValue(bitCodes);
            }

            if (xDictPresent) {
                fileCodes.ReadValue(bitCodes);
                extensionDictionaryHandle = fileCodes.GetValue();
                hasExtensionDictionary = true;
            } else {
                hasExtensionDictionary = false;
            }

            fileCodes.ReadValue(bitCodes);

            fileCodes.ReadValue(bitCodes);
            for (i = 0; i < numOwned; ++i) {
                fileCodes.ReadValue(bitCodes);
            }

            fileCodes.ReadValue(bitCodes);
            for (i = 0; i < numInserts; ++i) {
                fileCodes.ReadValue(bitCodes);
            }

            fileCodes.ReadValue(bitCodes);
            if (fileCodes.GetValue() == 0) {
                isLayout = false;
            } else {
                isLayout = true;
                layoutHandle = fileCodes.GetValue();
            }
        }
        #endregion

        #region R27
        /// <summary>
        /// Identical to ReadR24 apart from one extra bit after the extension dictionary bit.
        /// </summary>
        void ReadR27(byte[] data) {
            int i, numReactors, xDataSize, numInserts, previewSize, numOwned;
            int anonymousFlag, nonConstantFlag, xRefFlag, overlayFlag;
            bool xDictPresent;
            BitStream bitCodes;
            CompactInteger fileCodes;
            int tempInt;
            
            int handleStreamBits;

            int entityDataSize, sizeLength;
            int handleBits, handleBitsLength;
            int headerLength;

            bitCodes = new BitStream(data);
            
            entityDataSize = bitCodes.ReadCompactInt32WithLength(out sizeLength);
            handleBits = (int)bitCodes.ReadVarUInt64WithLength(out handleBitsLength);
            headerLength = sizeLength + handleBitsLength;
            handleStreamBits = (entityDataSize * 8) - handleBits;
            
            bitCodes.ReadTaggedInt();
            
            fileCodes = new CompactInteger();
            fileCodes.ReadValue(bitCodes);
            uniqueId = fileCodes.GetValue();

            xDataSize = bitCodes.ReadCompactSmallInt();
            if (xDataSize == 0) {
                hasXData = false;
            } else {
                ReadExtendedData(xDataSize, bitCodes);
                hasXData = true;
            }

            numReactors = bitCodes.ReadSmallTagged();
            xDictPresent = bitCodes.ReadOneBit() == 0 ? true : false;
            // This version has an extra bit here; it is read and discarded so that the flags after
            // it line up.
            bitCodes.ReadOneBit();

            tempInt = bitCodes.ReadCompactSmallInt();
            --tempInt;
            anonymousFlag = bitCodes.ReadOneBit();
            isAnonymous = anonymousFlag != 0 ? true : false;
            nonConstantFlag = bitCodes.ReadOneBit();
            hasNonConstantAttributes = nonConstantFlag != 0 ? true : false;
            xRefFlag = bitCodes.ReadOneBit();
            isXRef = xRefFlag != 0 ? true : false;
            overlayFlag = bitCodes.ReadOneBit();
            isXRefOverlay = overlayFlag != 0 ? true : false;
            bitCodes.ReadOneBit();
            numOwned = 0;
            if (xRefFlag == 0) {
                numOwned = bitCodes.ReadSmallTagged();
            }
            origin = bitCodes.ReadPoint3dDouble();

            numInserts = 0;
            while (bitCodes.ReadByte() != 0) {
                numInserts++;
            }

            previewSize = bitCodes.ReadSmallTagged();
            for (i = 0; i < previewSize; ++i) {
                bitCodes.ReadByte();
            }

            bitCodes.ReadCompactSmallInt();
            bitCodes.ReadOneBit();
            bitCodes.ReadByte();

            bitCodes = SeekRecordStart(handleStreamBits, headerLength, data);
            name = bitCodes.ReadStringWide();
            xRefDatabase = bitCodes.ReadStringWide();
            description = bitCodes.ReadStringWide();

            bitCodes = SeekBitPosition(handleStreamBits, headerLength, data);
            fileCodes.ReadValue(bitCodes);

            for (i = 0; i < numReactors; ++i) {
                fileCodes.ReadValue(bitCodes);
            }

            if (xDictPresent) {
                fileCodes.ReadValue(bitCodes);
                extensionDictionaryHandle = fileCodes.GetValue();
                hasExtensionDictionary = true;
            } else {
                hasExtensionDictionary = false;
            }

            fileCodes.ReadValue(bitCodes);

            fileCodes.ReadValue(bitCodes);
            for (i = 0; i < numOwned; ++i) {
                fileCodes.ReadValue(bitCodes);
            }

            fileCodes.ReadValue(bitCodes);
            for (i = 0; i < numInserts; ++i) {
                fileCodes.ReadValue(bitCodes);
            }

            fileCodes.ReadValue(bitCodes);
            if (fileCodes.GetValue() == 0) {
                isLayout = false;
            } else {
                isLayout = true;
                layoutHandle = fileCodes.GetValue();
            }
        }
        #endregion
        #endregion

    }
}
