/*
 * Reads one multiple-insert block reference entity from a byte buffer and exposes its placement,
 * scale, rotation, normal, grid of rows and columns, and attributes as read-only properties.
 * ReadFromBytes picks a reader by file version. Each reader fills the fields from the main bit
 * stream, then seeks to a separate handle stream for the block handle and, when the attribute bit
 * is set, the attribute handles. The attributes are then resolved through the drawing's object
 * table, either by walking a chain from a first to a last handle (R15) or from an explicit list of
 * handles (later versions). The block itself is looked up only on first access to Block.
 */
using System;
using System.Collections.Generic;

namespace PelvoLix.Zaldezo
{
    public class MInsertBlockReference : DrawingEntity
    {
        /// <summary>
        /// Holds the resolved attributes. The same object is also reached through _attributePool,
        /// which the loaders use to add to it.
        /// </summary>
        private AttributeList _attributes;

        private IEntityPool<Attribute> _attributePool;

        /// <summary>
        /// Start and end handles of the attribute chain. Read15Format sets them and
        /// LoadAttributeChain uses them; a first handle of zero makes the walk do nothing.
        /// </summary>
        private ulong _firstAttributeHandle;

        private ulong _lastAttributeHandle;

        /// <summary>
        /// Attribute handles in stream order. Read18Format and Read24Format fill this list and
        /// LoadAttributeHandles resolves it; the list is only ever appended to.
        /// </summary>
        private List<ulong> _attributeHandles;

        /// <summary>
        /// Handle of the referenced block, kept so that Block can resolve it lazily; _block caches
        /// the result.
        /// </summary>
        private ulong _blockHandle;

        private Block _block;

        private bool _hasAttributes;

        private double _rotation;

        private double _xScaleFactor;

        private double _yScaleFactor;

        private double _zScaleFactor;

        private Point3d _insertionPoint;

        private Point3d _normal;

        private int _rows;

        private int _columns;

        private double _rowSpacing;

        private double _columnSpacing;

        /// <summary>
        /// Creates an empty attribute list and aliases it as the pool, so that attributes added
        /// during loading appear in Attributes.
        /// </summary>
        internal MInsertBlockReference(Drawing parent)
            : base(parent)
        {
            _attributes = new AttributeList();
            _attributePool = _attributes;
            _attributeHandles = new List<ulong>();
            objectKind = ObjectType.MInsertBlockReference;
        }

        /// <summary>
        /// Resolves each stored handle, in order, to an Attribute through the drawing's object
        /// table and adds it to the attribute list. It must run after Read18Format or Read24Format
        /// has filled _attributeHandles; with an empty list it adds nothing.
        /// </summary>
        internal void LoadAttributeHandles()
        {
            {
                Attribute attribute;
                int index = 0;
                for (; index < _attributeHandles.Count; index++)
                {
                    attribute = (Attribute)drawing.GetObjectTable().GetObjectOfType(_attributeHandles[index], ObjectType.Attribute);
                    _attributePool.AddFromPool(attribute);
                }
            }
        }

        /// <summary>
        /// Walks the attribute chain starting from _firstAttributeHandle. Each attribute is looked
        /// up and added, and the handle returned by its GetMaxHandle becomes the next one. The walk
        /// stops after adding the attribute whose handle equals _lastAttributeHandle. For example,
        /// with first 20 and last 24, where 20 yields 22 and 22 yields 24, three attributes are
        /// added in the order 20, 22, 24.
        /// </summary>
        internal void LoadAttributeChain()
        {
            ulong handle;
            Attribute nextAttribute;
            ulong nextHandle = _firstAttributeHandle;
            if (nextHandle != 0)
            {
                HashSet<ulong> visitedHandles = new HashSet<ulong>();
                do
                {
                    handle = nextHandle;
                    // Stops when a handle repeats, so a chain that loops back on itself ends even
                    // if the last handle is never reached.
                    if (!visitedHandles.Add(handle))
                    {
                        break;
                    }
                    nextAttribute = (Attribute)drawing.GetObjectTable().GetObjectOfType(handle, ObjectType.Attribute);
                    _attributePool.AddFromPool(nextAttribute);
                    nextHandle = nextAttribute.GetMaxHandle();
                }
                while (handle != _lastAttributeHandle);
            }
        }

        /// <summary>
        /// Resolved from _blockHandle on first access and cached. While the lookup yields null, it
        /// is repeated on each access.
        /// </summary>
        public Block Block
        {
            get
            {
                if (_block == null)
                {
                    _block = (Block)drawing.GetObjectTable().GetObjectOfType(_blockHandle, ObjectType.Block);
                }
                return _block;
            }
        }

        /// <summary>
        /// Read through Block, so reading Name triggers the block lookup.
        /// </summary>
        public string Name
        {
            get
            {
                return Block.Name;
            }
        }

        public bool HasAttributes
        {
            get
            {
                return _hasAttributes;
            }
        }

        public AttributeList Attributes
        {
            get
            {
                return _attributes;
            }
        }

        public double Rotation
        {
            get
            {
                return _rotation;
            }
        }

        public double XScaleFactor
        {
            get
            {
                return _xScaleFactor;
            }
        }

        public double YScaleFactor
        {
            get
            {
                return _yScaleFactor;
            }
        }

        public double ZScaleFactor
        {
            get
            {
                return _zScaleFactor;
            }
        }

        public Point3d InsertionPoint
        {
            get
            {
                return _insertionPoint;
            }
        }

        public Point3d Normal
        {
            get
            {
                return _normal;
            }
        }

        public int Rows
        {
            get
            {
                return _rows;
            }
        }

        public int Columns
        {
            get
            {
                return _columns;
            }
        }

        public double RowSpacing
        {
            get
            {
                return _rowSpacing;
            }
        }

        public double ColumnSpacing
        {
            get
            {
                return _columnSpacing;
            }
        }


        /// <summary>
        /// Dispatches by file version. R15 uses the chained attribute layout, R18 and R21 share
        /// Read18Format, and R24 and R27 share Read24Format. Attributes are resolved only after the
        /// reader has collected their handles, and only when the attribute bit was set. Any other
        /// version leaves every field at its default.
        /// </summary>
        internal override void ReadFromBytes(byte[] data, FileVersion fileVersion)
        {
            if (fileVersion == FileVersion.R15)
            {
                Read15Format(data);
                if (HasAttributes)
                {
                    LoadAttributeChain();
                }
            }
            else if (fileVersion == FileVersion.R18)
            {
                Read18Format(data);
                if (HasAttributes)
                {
                    LoadAttributeHandles();
                }
            }
            else if (fileVersion == FileVersion.R21)
            {
                Read18Format(data);
                if (HasAttributes)
                {
                    LoadAttributeHandles();
                }
            }
            else if (fileVersion == FileVersion.R24)
            {
                Read24Format(data);
                if (HasAttributes)
                {
                    LoadAttributeHandles();
                }
            }
            else if (fileVersion == FileVersion.R27)
            {
                Read24Format(data);
                if (HasAttributes)
                {
                    LoadAttributeHandles();
                }
            }
        }

        /// <summary>
        /// Reads a size header, the common entity data, the insertion geometry and the grid, then
        /// the handle stream. Of the first compact field only its out value, offset, is kept. The
        /// small integer after it is read only to advance the stream, and objectSize comes from the
        /// 32-bit value that follows.
        /// </summary>
        private void Read15Format(byte[] data)
        {
            int scaleFlag;
            BitStream handleStream;
            int attributesFlag;
            BitStream bitReader = new BitStream(data);
            int objectSize;
            int offset;
            bitReader.ReadCompactInt32WithLength(out offset);
            bitReader.ReadCompactSmallInt();
            objectSize = bitReader.ReadInt32();
            ReadEntity(bitReader);
            _insertionPoint = bitReader.ReadPoint3dDouble();
            // The two-bit flag picks how the scale factors are stored. With 0, X is read in full,
            // and Y and Z go through ReadDoubleDelta with X as reference. With 1, X is fixed at
            // 1.0, and Y and Z are read against 1.0. With 2, one value serves all three, so a
            // stored 2.5 gives 2.5, 2.5, 2.5. With 3, nothing is stored and each factor is 1.0.
            scaleFlag = bitReader.ReadTwoBits();
            if (scaleFlag == 0)
            {
                _xScaleFactor = bitReader.ReadDouble();
                _yScaleFactor = bitReader.ReadDoubleDelta(_xScaleFactor);
                _zScaleFactor = bitReader.ReadDoubleDelta(_xScaleFactor);
            }
            else if (scaleFlag == 1)
            {
                _xScaleFactor = 1.0;
                _yScaleFactor = bitReader.ReadDoubleDelta(1.0);
                _zScaleFactor = bitReader.ReadDoubleDelta(1.0);
            }
            else if (scaleFlag == 2)
            {
                _xScaleFactor = bitReader.ReadDouble();
                _yScaleFactor = _xScaleFactor;
                _zScaleFactor = _xScaleFactor;
            }
            else
            {
                _xScaleFactor = 1.0;
                _yScaleFactor = 1.0;
                _zScaleFactor = 1.0;
            }
            _rotation = bitReader.ReadDoubleTagged();
            _normal = bitReader.ReadPoint3dDouble();
            attributesFlag = bitReader.ReadOneBit();
            if (attributesFlag == 1)
            {
                _hasAttributes = true;
            }
            else
            {
                _hasAttributes = false;
            }
            // Columns come before rows in the stream, and column spacing before row spacing;
            // swapping these reads would transpose the grid.
            _columns = bitReader.ReadCompactSmallInt();
            _rows = bitReader.ReadCompactSmallInt();
            _columnSpacing = bitReader.ReadDoubleTagged();
            _rowSpacing = bitReader.ReadDoubleTagged();
            // The handle stream is located from objectSize and offset in the header. ReadHandles
            // is called first, so the next value read is the block handle.
            handleStream = SeekBitPosition(objectSize, offset, data);
            ReadHandles(handleStream);
            CompactInteger handleReader = new CompactInteger();
            handleReader.ReadValue(handleStream);
            _blockHandle = handleReader.GetValue();
            // With attributes, the handle stream holds the first and last chain handles, then one
            // more handle that is read to advance but is not stored.
            if (attributesFlag == 1)
            {
                handleReader.ReadValue(handleStream);
                _firstAttributeHandle = handleReader.GetValue();
                handleReader.ReadValue(handleStream);
                _lastAttributeHandle = handleReader.GetValue();
                handleReader.ReadValue(handleStream);
            }
        }

        /// <summary>
        /// Same layout as Read15Format, except that when the attribute bit is set a count follows
        /// it. The handle stream then lists that many attribute handles instead of a first and last
        /// pair.
        /// </summary>
        private void Read18Format(byte[] data)
        {
            int scaleFlag;
            BitStream handleStream;
            int attributesFlag;
            int attributeCount = 0;
            int index;
            BitStream bitReader = new BitStream(data);
            int objectSize;
            int offset;
            bitReader.ReadCompactInt32WithLength(out offset);
            bitReader.ReadCompactSmallInt();
            objectSize = bitReader.ReadInt32();
            ReadEntity(bitReader);
            _insertionPoint = bitReader.ReadPoint3dDouble();
            scaleFlag = bitReader.ReadTwoBits();
            if (scaleFlag == 0)
            {
                _xScaleFactor = bitReader.ReadDouble();
                _yScaleFactor = bitReader.ReadDoubleDelta(_xScaleFactor);
                _zScaleFactor = bitReader.ReadDoubleDelta(_xScaleFactor);
            }
            else if (scaleFlag == 1)
            {
                _xScaleFactor = 1.0;
                _yScaleFactor = bitReader.ReadDoubleDelta(1.0);
                _zScaleFactor = bitReader.ReadDoubleDelta(1.0);
            }
            else if (scaleFlag == 2)
            {
                _xScaleFactor = bitReader.ReadDouble();
                _yScaleFactor = _xScaleFactor;
                _zScaleFactor = _xScaleFactor;
            }
            else
            {
                _xScaleFactor = 1.0;
                _yScaleFactor = 1.0;
                _zScaleFactor = 1.0;
            }
            _rotation = bitReader.ReadDoubleTagged();
            _normal = bitReader.ReadPoint3dDouble();
            attributesFlag = bitReader.ReadOneBit();
            if (attributesFlag == 1)
            {
                _hasAttributes = true;
                attributeCount = bitReader.ReadSmallTagged();
            }
            else
            {
                _hasAttributes = false;
            }
            _columns = bitReader.ReadCompactSmallInt();
            _rows = bitReader.ReadCompactSmallInt();
            _columnSpacing = bitReader.ReadDoubleTagged();
            _rowSpacing = bitReader.ReadDoubleTagged();
            handleStream = SeekBitPosition(objectSize, offset, data);
            ReadHandles(handleStream);
            CompactInteger handleReader = new CompactInteger();
            handleReader.ReadValue(handleStream);
            _blockHandle = handleReader.GetValue();
            if (attributesFlag == 1)
            {
                // Each attribute handle is appended in order. A count of zero adds none but still
                // reads the trailing handle below.
                for (index = 0; index < attributeCount; index++)
                {
                    handleReader.ReadValue(handleStream);
                    _attributeHandles.Add(handleReader.GetValue());
                }
                handleReader.ReadValue(handleStream);
            }
        }

        /// <summary>
        /// Differs from Read18Format only in the header. The object size in bytes and the handle
        /// stream size in bits are read first, and the handle stream position is derived from them
        /// rather than from a stored 32-bit size.
        /// </summary>
        private void Read24Format(byte[] data)
        {
            int scaleFlag;
            BitStream handleStream;
            int attributesFlag;
            int attributeCount = 0;
            int index;
            BitStream bitReader = new BitStream(data);
            int objectSize;
            int lengthSize;
            int handleStreamLength;
            objectSize = bitReader.ReadCompactInt32WithLength(out handleStreamLength);
            int handleStreamSize = (int)bitReader.ReadVarUInt64WithLength(out lengthSize);
            // startPositionForHandle adds up the lengths of the two size fields just read.
            // handleBitPosition is where the handle stream starts within the object: for a 40-byte
            // object with a 64-bit handle stream it is 40 * 8 - 64 = 256.
            int startPositionForHandle = handleStreamLength + lengthSize;
            int handleBitPosition = objectSize * 8 - handleStreamSize;
            // A tagged integer is read here only to move past it before the entity data.
            bitReader.ReadTaggedInt();
            ReadEntity(bitReader);
            _insertionPoint = bitReader.ReadPoint3dDouble();
            scaleFlag = bitReader.ReadTwoBits();
            if (scaleFlag == 0)
            {
                _xScaleFactor = bitReader.ReadDouble();
                _yScaleFactor = bitReader.ReadDoubleDelta(_xScaleFactor);
                _zScaleFactor = bitReader.ReadDoubleDelta(_xScaleFactor);
            }
            else if (scaleFlag == 1)
            {
                _xScaleFactor = 1.0;
                _yScaleFactor = bitReader.ReadDoubleDelta(1.0);
                _zScaleFactor = bitReader.ReadDoubleDelta(1.0);
            }
            else if (scaleFlag == 2)
            {
                _xScaleFactor = bitReader.ReadDouble();
                _yScaleFactor = _xScaleFactor;
                _zScaleFactor = _xScaleFactor;
            }
            else
            {
                _xScaleFactor = 1.0;
                _yScaleFactor = 1.0;
                _zScaleFactor = 1.0;
            }
            _rotation = bitReader.ReadDoubleTagged();
            _normal = bitReader.ReadPoint3dDouble();
            attributesFlag = bitReader.ReadOneBit();
            if (attributesFlag == 1)
            {
                _hasAttributes = true;
                attributeCount = bitReader.ReadSmallTagged();
            }
            else
            {
                _hasAttributes = false;
            }
            _columns = bitReader.ReadCompactSmallInt();
            _rows = bitReader.ReadCompactSmallInt();
            _columnSpacing = bitReader.ReadDoubleTagged();
            _rowSpacing = bitReader.ReadDoubleTagged();
            handleStream = SeekBitPosition(handleBitPosition, startPositionForHandle, data);
            ReadHandles(handleStream);
            CompactInteger handleReader = new CompactInteger();
            handleReader.ReadValue(handleStream);
            _blockHandle = handleReader.GetValue();
            if (attributesFlag == 1)
            {
                for (index = 0; index < attributeCount; index++)
                {
                    handleReader.ReadValue(handleStream);
                    _attributeHandles.Add(handleReader.GetValue());
                }
                handleReader.ReadValue(handleStream);
            }
        }
    }
}
