/*
 * Holds the geometry, text and block-placement values shared by dimension entities, and reads them
 * from a BitStream passed in by the caller. ReadVersionedData reads the data fields in a
 * version-specific order, then always calls ReadOverrides. ReadOverrides scans the entity's
 * extended data for a marked group of code/value pairs and turns it into a sorted
 * DimStyleOverrideList. ReadObjectHandles reads the dim-style and anonymous-block handles, which
 * the DimStyle and AnonymousBlock properties resolve lazily through the drawing's object table on
 * first access. Both read methods take the stream as given, so the caller decides where each one
 * starts.
 */
using System;
using System.Collections.Generic;
using PelvoLix.Zaldezo.Exceptions;

namespace PelvoLix.Zaldezo
{
    /// <summary>
    /// Abstract base class representing drawing objects for the different dimensions in AutoCAD.
    /// </summary>
    public abstract class Dimension : DrawingEntity
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Point3d _Normal;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Point2d _TextMidpoint;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private double _Elevation;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string textOverride;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private double _TextRotation;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private double _HorizontalDirection;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private double _BlockXScaleFactor;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private double _BlockYScaleFactor;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private double _BlockZScaleFactor;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private double _BlockRotation;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private AttachmentPoint _AttachmentPoint;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private LineSpacingStyle _LineSpacingStyle;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private double _LineSpacingFactor;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private double _Measurement;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Point2d _BlockInsertionPoint;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ulong _HandleDimStyle;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private DimStyle _DimStyle;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ulong _HandleAnonBlock;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Block _AnonymousBlock;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool _HasOverrides;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private DimStyleOverrideList _Overrides;

        internal Dimension(Drawing dwg)
            : base(dwg) { }

        /// <summary>
        /// The DimStyle of the current Dimension.
        /// </summary>
        /// <seealso cref="DimStyle"/>
        public DimStyle DimStyle
        {
            // Resolved once, then cached. If the lookup returns null the cache stays empty, so the
            // next access looks it up again.
            get
            {
                if (_DimStyle == null)
                {
                    if (_HandleDimStyle == 0)
                        _DimStyle = drawing.DimStyles[0];
                    else
                        _DimStyle = (DimStyle)drawing.GetObjectTable().GetObjectOfType(_HandleDimStyle, ObjectType.DimStyle);
                }
                return _DimStyle;
            }
        }

        /// <summary>
        /// The Block that the Dimension gets its basic geometry (i.e. the dimension lines) from. This is an anonymous
        /// block, typically, named e.g. *D376.
        /// </summary>
        public Block AnonymousBlock
        {
            // Unlike DimStyle, there is no zero-handle fallback: the handle is passed to the
            // object table as is, and a null result is retried on the next access.
            get
            {
                if (_AnonymousBlock == null)
                    _AnonymousBlock = (Block)drawing.GetObjectTable().GetObjectOfType(_HandleAnonBlock, ObjectType.Block);
                return _AnonymousBlock;
            }
        }

        /// <summary>
        /// The normal vector to the plane that the Dimension lies in.
        /// </summary>
        public Point3d Normal
        {
            get { return _Normal; }
        }

        /// <summary>
        /// The ‘middle’ of the text that describes the measurement.
        /// </summary>
        public Point2d TextMidpoint
        {
            get { return _TextMidpoint; }
        }

        /// <summary>
        /// The Z value of the Dimension.
        /// </summary>
        public double Elevation
        {
            get { return _Elevation; }
        }

        /// <summary>
        /// The text string for the measurement. Note that as strings cannot be empty, an empty string means that no
        /// override has been applied, and so the measurement will be used as the string.
        /// </summary>
        public string TextOverride
        {
            get { return textOverride; }
        }

        /// <summary>
        /// The rotation of the measurement text.
        /// </summary>
        public double TextRotation
        {
            get { return _TextRotation; }
        }

        /// <summary>
        /// The rotation of the Dimension.
        /// </summary>
        public double HorizontalDirection
        {
            get { return _HorizontalDirection; }
        }

        /// <summary>
        /// The X scale of the anonymous block.
        /// </summary>
        /// <seealso cref="AnonymousBlock"/>
        public double BlockXScaleFactor
        {
            get { return _BlockXScaleFactor; }
        }

        /// <summary>
        /// The Y scale of the anonymous block.
        /// </summary>
        /// <seealso cref="AnonymousBlock"/>
        public double BlockYScaleFactor
        {
            get { return _BlockYScaleFactor; }
        }

        /// <summary>
        /// The Z scale of the anonymous block.
        /// </summary>
        /// <seealso cref="AnonymousBlock"/>
        public double BlockZScaleFactor
        {
            get { return _BlockZScaleFactor; }
        }

        /// <summary>
        /// The rotation of the anonymous block.
        /// </summary>
        /// <seealso cref="AnonymousBlock"/>
        public double BlockRotation
        {
            get { return _BlockRotation; }
        }

        /// <summary>
        /// The attachment point for the dimension text area.
        /// </summary>
        public AttachmentPoint AttachmentPoint
        {
            get { return _AttachmentPoint; }
        }

        /// <summary>
        /// The style for the added spacing between dimension text lines.
        /// </summary>
        public LineSpacingStyle LineSpacingStyle
        {
            get { return _LineSpacingStyle; }
        }

        /// <summary>
        /// The factor for the added spacing between dimension text lines.
        /// </summary>
        public double LineSpacingFactor
        {
            get { return _LineSpacingFactor; }
        }

        /// <summary>
        /// The measurement for the Dimension.
        /// </summary>
        public double Measurement
        {
            get { return _Measurement; }
        }

        /// <summary>
        /// The block insertion point.
        /// </summary>
        public Point2d BlockInsertionPoint
        {
            get { return _BlockInsertionPoint; }
        }

        /// <summary>
        /// Indicates whether the dimension has been overridden.
        /// </summary>
        public bool HasOverrides
        {
            get { return _HasOverrides; }
        }

        /// <summary>
        /// The list of overrides currently applied to the Dimension.
        /// </summary>
        public DimStyleOverrideList Overrides
        {
            get { return _Overrides; }
        }

        /// <summary>
        /// R18 uses the R15 layout and R27 uses the R24 layout. For any other version no fields are
        /// read, yet ReadOverrides still runs. ReadOverrides depends on HasXData and ExtendedData,
        /// so the extended data must already have been read, or HasOverrides ends up false.
        /// </summary>
        internal void ReadVersionedData(BitStream reader)
        {
            if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R15)
                ReadR15Data(reader);
            else if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R18)
                ReadR15Data(reader);
            else if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R21)
                ReadR21Data(reader);
            else if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R24)
                ReadR24Data(reader);
            else if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R27)
                ReadR24Data(reader);
            ReadOverrides();
        }

        /// <summary>
        /// Fields are read strictly in stream order with no seeking, so inserting or removing a
        /// read shifts every later value.
        /// </summary>
        private void ReadR15Data(BitStream reader)
        {
            _Normal = reader.ReadPoint3dDouble();
            _TextMidpoint = reader.ReadPoint2dRaw();
            _Elevation = reader.ReadDoubleTagged();
            // One byte is skipped just before the text override string.
            reader.ReadByte();
            textOverride = reader.ReadString();
            _TextRotation = reader.ReadDoubleTagged();
            _HorizontalDirection = reader.ReadDoubleTagged();
            _BlockXScaleFactor = reader.ReadDoubleTagged();
            _BlockYScaleFactor = reader.ReadDoubleTagged();
            _BlockZScaleFactor = reader.ReadDoubleTagged();
            _BlockRotation = reader.ReadDoubleTagged();
            // Enum casts without a range check: a number outside the enum's members becomes an
            // unnamed enum value, not an error.
            _AttachmentPoint = (AttachmentPoint)reader.ReadCompactSmallInt();
            _LineSpacingStyle = (LineSpacingStyle)reader.ReadCompactSmallInt();
            _LineSpacingFactor = reader.ReadDoubleTagged();
            _Measurement = reader.ReadDoubleTagged();
            _BlockInsertionPoint = reader.ReadPoint2dRaw();
        }

        /// <summary>
        /// Same order as R15, but no text-override string follows the skipped byte, and three
        /// single bits are skipped before the insertion point.
        /// </summary>
        private void ReadR21Data(BitStream reader)
        {
            _Normal = reader.ReadPoint3dDouble();
            _TextMidpoint = reader.ReadPoint2dRaw();
            _Elevation = reader.ReadDoubleTagged();
            reader.ReadByte();
            _TextRotation = reader.ReadDoubleTagged();
            _HorizontalDirection = reader.ReadDoubleTagged();
            _BlockXScaleFactor = reader.ReadDoubleTagged();
            _BlockYScaleFactor = reader.ReadDoubleTagged();
            _BlockZScaleFactor = reader.ReadDoubleTagged();
            _BlockRotation = reader.ReadDoubleTagged();
            _AttachmentPoint = (AttachmentPoint)reader.ReadCompactSmallInt();
            _LineSpacingStyle = (LineSpacingStyle)reader.ReadCompactSmallInt();
            _LineSpacingFactor = reader.ReadDoubleTagged();
            _Measurement = reader.ReadDoubleTagged();
            reader.ReadOneBit();
            reader.ReadOneBit();
            reader.ReadOneBit();
            _BlockInsertionPoint = reader.ReadPoint2dRaw();
        }

        /// <summary>
        /// Identical to ReadR21Data apart from one extra byte skipped before the normal.
        /// </summary>
        private void ReadR24Data(BitStream reader)
        {
            reader.ReadByte();
            _Normal = reader.ReadPoint3dDouble();
            _TextMidpoint = reader.ReadPoint2dRaw();
            _Elevation = reader.ReadDoubleTagged();
            reader.ReadByte();
            _TextRotation = reader.ReadDoubleTagged();
            _HorizontalDirection = reader.ReadDoubleTagged();
            _BlockXScaleFactor = reader.ReadDoubleTagged();
            _BlockYScaleFactor = reader.ReadDoubleTagged();
            _BlockZScaleFactor = reader.ReadDoubleTagged();
            _BlockRotation = reader.ReadDoubleTagged();
            _AttachmentPoint = (AttachmentPoint)reader.ReadCompactSmallInt();
            _LineSpacingStyle = (LineSpacingStyle)reader.ReadCompactSmallInt();
            _LineSpacingFactor = reader.ReadDoubleTagged();
            _Measurement = reader.ReadDoubleTagged();
            reader.ReadOneBit();
            reader.ReadOneBit();
            reader.ReadOneBit();
            _BlockInsertionPoint = reader.ReadPoint2dRaw();
        }

        /// <summary>
        /// Every listed version reads the same two handles. For any other version nothing is read,
        /// both handles stay zero, and DimStyle falls back to the drawing's first style.
        /// </summary>
        internal void ReadObjectHandles(BitStream reader)
        {
            if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R15)
            {
                ReadHandles(reader);
                return;
            }
            if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R18)
            {
                ReadHandles(reader);
                return;
            }
            if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R21)
            {
                ReadHandles(reader);
                return;
            }
            if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R24)
            {
                ReadHandles(reader);
                return;
            }
            if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R27)
                ReadHandles(reader);
        }

        /// <summary>
        /// The dim-style handle comes first, then the anonymous-block handle. Both are stored as
        /// read, with no relative resolution.
        /// </summary>
        private void ReadHandles(BitStream reader)
        {
            CompactInteger handleReference;
            handleReference = new CompactInteger();
            handleReference.ReadValue(reader);
            _HandleDimStyle = handleReference.GetValue();

            handleReference.ReadValue(reader);
            _HandleAnonBlock = handleReference.GetValue();
        }

        /// <summary>
        /// HasOverrides ends true only when extended data exists, the lookup key is present and a
        /// well-formed override group is found. Every other path sets it false and does not create
        /// Overrides.
        /// </summary>
        private void ReadOverrides()
        {
            bool hasAppData;
            RegAppExtendedData xdata = null;
            if (HasXData)
            {
                try
                {
                    hasAppData = true;
                    // A missing key is reported by the library's KeyNotFoundException, caught
                    // below. hasAppData is set to true first, so only that catch clears it.
                    xdata = ExtendedData[StringLookup.GetString(-704701714)];
                }
                catch (PelvoLix.Zaldezo.Exceptions.KeyNotFoundException)
                {
                    hasAppData = false;
                }
                if (hasAppData)
                {
                    int indexOfDimAssocStructStart;
                    int numEntities;
                    bool hasOverrides;
                    hasOverrides = _GetOverrideStartAndEnd(xdata, out indexOfDimAssocStructStart, out numEntities);
                    if (hasOverrides)
                    {
                        _HasOverrides = true;
                        _ReadXdataDimOverrides(xdata, indexOfDimAssocStructStart, numEntities);
                    }
                    else
                        _HasOverrides = false;
                }
                else
                    _HasOverrides = false;
            }
            else
                _HasOverrides = false;
        }

        /// <summary>
        /// Finds the first item with DataType 1000 whose string matches a marker. It then requires
        /// the next item to have DataType 1002 and a second marker string, and counts items up to
        /// the next DataType 1002 item or the end of the list. Example: the marker, the opening
        /// 1002 item, four items and a closing 1002 item give a start index at the first of the
        /// four and numEntities 2.
        /// </summary>
        private bool _GetOverrideStartAndEnd(RegAppExtendedData xdata, out int indexOfDimAssocStructStart, out int numEntities)
        {
            bool hasOverrideData = false;

            indexOfDimAssocStructStart = 0;
            numEntities = 0;

            int indexOfDcStart;
            string value;
            int returnIndex = 0;
            int numEntries = 0;

            for (indexOfDcStart = 0; indexOfDcStart < xdata.DataItems.Count; indexOfDcStart++)
            {
                if (xdata.DataItems[indexOfDcStart].DataType == 1000)
                {
                    value = (string)xdata.DataItems[indexOfDcStart].Value;
                    if (value == StringLookup.GetString(-704701725))
                    {
                        hasOverrideData = true;
                        returnIndex = indexOfDcStart;
                        break;
                    }
                }
            }

            if (hasOverrideData)
            {
                // The item after the marker must open the group. If the marker is the last item,
                // this index equals the item count.
                returnIndex = returnIndex + 1;
                numEntries = 0;
                if (xdata.DataItems[returnIndex].DataType == 1002)
                {
                    if ((string)xdata.DataItems[returnIndex].Value == StringLookup.GetString(-704700558))
                    {
                        indexOfDimAssocStructStart = returnIndex = returnIndex + 1;
                        // A do-while, so the first item after the opening item is checked too. An
                        // immediate DataType 1002 item gives zero entries, which is even, and the
                        // method then returns true with numEntities 0.
                        do
                        {
                            if (xdata.DataItems[returnIndex].DataType == 1002)
                                break;
                            returnIndex = returnIndex + 1;
                            numEntries = numEntries + 1;
                        }
                        while (returnIndex < xdata.DataItems.Count);
                        // Items must come in code/value pairs, so an odd count rejects the whole
                        // group; for example, 5 items returns false.
                        if ((numEntries % 2) != 0)
                            hasOverrideData = false ;
                        else
                            numEntities = numEntries / 2;
                    }
                    else
                        hasOverrideData = false;
                }
                else
                    hasOverrideData = false;
            }
            return hasOverrideData;
        }

        /// <summary>
        /// Walks numEntities consecutive pairs from startOfDimAssoc. Each code item's value is
        /// unboxed as int, so it must hold a boxed int or the cast throws InvalidCastException.
        /// </summary>
        private void _ReadXdataDimOverrides(RegAppExtendedData xdata, int startOfDimAssoc, int numEntities)
        {
            int entityCounter;
            DrawingObject  obj;

            _Overrides = new DimStyleOverrideList();
            for (entityCounter = 0; entityCounter < numEntities; entityCounter++)
            {
                // For the handle codes the resolved object is stored, or null for a zero handle;
                // any other code keeps its raw value.
                if (_GetOverrideObject((int)xdata.DataItems[startOfDimAssoc].Value, xdata.DataItems[startOfDimAssoc + 1].Value, out obj))
                    _BuildDimStyleOverrideItem((int)xdata.DataItems[startOfDimAssoc].Value, obj);
                else
                    _BuildDimStyleOverrideItem((int)xdata.DataItems[startOfDimAssoc].Value, xdata.DataItems[startOfDimAssoc + 1].Value);
                // Moves past both items of the pair to the next code.
                startOfDimAssoc++;
                startOfDimAssoc++;
            }
            // Sorted only when there are at least two entries; the ordering comes from the list's
            // ISortableList implementation.
            if (_Overrides.Count > 1)
            {
                ISortableList sortableList;
                sortableList = _Overrides;
                sortableList.Sort();
            }
        }

        /// <summary>
        /// The override name is the DxfCode name for the code. Per Enum.ToString, a code with no
        /// named member gives its number as text.
        /// </summary>
        private void _BuildDimStyleOverrideItem(int dxfCode, object objValue)
        {
            IEntityPool<DimStyleOverride> coll;
            DimStyleOverride dimStyleOverride = new DimStyleOverride();
            dimStyleOverride.SetOverrideName(((DxfCode)dxfCode).ToString());
            dimStyleOverride.SetOverrideCode(dxfCode);
            dimStyleOverride.SetOverrideValue(objValue);
            // Items are added through the IEntityPool interface of the list rather than through a
            // public member.
            coll = _Overrides;
            coll.AddFromPool(dimStyleOverride);
        }

        /// <summary>
        /// Returns true for codes 340 to 344 whatever the handle, so a zero handle gives true with
        /// obj null; other codes return false. Code 340 resolves a TextStyle, and 341 to 344
        /// resolve a Block. objValue must hold a boxed ulong for the unboxing cast to succeed.
        /// </summary>
        private bool _GetOverrideObject(int dxfCode, object objValue, out DrawingObject obj)
        {
            bool isObject = false;
            obj = null;
            ulong handle;

            switch (dxfCode)
            {
                case 340:
                    handle = (ulong)objValue;
                    if (handle != 0)
                        obj = (TextStyle)drawing.GetObjectTable().GetObjectOfType(handle, ObjectType.TextStyle);
                    isObject = true;
                    break;
                case 341:
                    handle = (ulong)objValue;
                    if (handle != 0)
                        obj = (Block)drawing.GetObjectTable().GetObjectOfType(handle, ObjectType.Block);
                    isObject = true;
                    break;
                case 342:
                    handle = (ulong)objValue;
                    if (handle != 0)
                        obj = (Block)drawing.GetObjectTable().GetObjectOfType(handle, ObjectType.Block);
                    isObject = true;
                    break;
                case 343:
                    handle = (ulong)objValue;
                    if (handle != 0)
                        obj = (Block)drawing.GetObjectTable().GetObjectOfType(handle, ObjectType.Block);
                    isObject = true;
                    break;
                case 344:
                    handle = (ulong)objValue;
                    if (handle != 0)
                        obj = (Block)drawing.GetObjectTable().GetObjectOfType(handle, ObjectType.Block);
                    isObject = true;
                    break;
                default:
                    break;
            }

            return isObject;
        }
    }
}
