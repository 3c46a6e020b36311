/*
 * Decodes a tolerance entity, then looks in its extended data for dimension style overrides.
 * ReadFromBytes runs one of three decoders by version, then always calls CheckForOverrides. Each
 * decoder reads the entity base data, the insertion point, direction vector and normal, the text,
 * and finally the dimension style handle. CheckForOverrides finds a marked run of code/value pairs
 * in one application's extended data, resolves codes 340 to 344 to drawing objects, and stores the
 * pairs in a sorted override list. The dimension style itself is looked up only when DimStyle is
 * first read.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PelvoLix.Zaldezo.Exceptions;

namespace PelvoLix.Zaldezo
{
    /// <summary>
    /// Represents a tolerance.
    /// </summary>
    public class Tolerance : DrawingEntity
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _textstring;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point3d _insertionPoint;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point3d _directionVector;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point3d _normal;
        /// <summary>
        /// The handle read last from the handle area. A value of 0 makes DimStyle fall back to the
        /// drawing's first dimension style.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private UInt64 _dimensionstyleId;
        /// <summary>
        /// Cache filled on the first DimStyle read.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DimStyle _dimensionstyle;
        /// <summary>
        /// Set by CheckForOverrides on every ReadFromBytes call.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _hasOverrides;
        /// <summary>
        /// Assigned only when overrides are found. Otherwise it stays null, and Overrides returns
        /// null.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DimStyleOverrideList _overrides;

        internal Tolerance(Drawing drawing)
            : base(drawing)
        {
            this.objectKind = ObjectType.Tolerance;
        }

        /// <summary>
        /// Gets the Text string.
        /// </summary>
        public string TextString
        {
            get
            {
                return _textstring;
            }
        }

        /// <summary>
        /// Gets the Insertion point.
        /// </summary>
        public Point3d InsertionPoint
        {
            get
            {
                return _insertionPoint;
            }
        }

        /// <summary>
        /// Gets the Direction vector.
        /// </summary>
        public Point3d DirectionVector
        {
            get
            {
                return _directionVector;
            }
        }

        /// <summary>
        /// Gets the Normal.
        /// </summary>
        public Point3d Normal
        {
            get
            {
                return _normal;
            }
        }

        /// <summary>
        /// Gets the Dimension style.
        /// </summary>
        public DimStyle DimStyle
        {
            get
            {
                // Resolution is cached: a non-null result is kept for later calls, while a null
                // result from the object table leaves the cache empty and is retried next time.
                // The explicit cast throws InvalidCastException if the table returns an object of
                // another class.
                if (_dimensionstyle == null)
                {
                    if (_dimensionstyleId == 0)
                    {
                        _dimensionstyle = drawing.DimStyles[0];
                    }
                    else
                    {
                        _dimensionstyle = (DimStyle)drawing.GetObjectTable().GetObjectOfType(_dimensionstyleId, ObjectType.DimStyle);
                    }
                }
                return _dimensionstyle;
            }
        }

        /// Gets if has overrides.
        public bool HasOverrides
        {
            get
            {
                return _hasOverrides;
            }
        }

        /// <summary>
        /// Gets the overrides.
        /// </summary>
        public DimStyleOverrideList Overrides
        {
            get
            {
                return _overrides;
            }
        }

        internal override void ReadFromBytes(byte[] buffer, FileVersion fileVersion)
        {
            if (fileVersion == FileVersion.R15)
            {
                CreateObjectR14(buffer);
            }
            else if (fileVersion == FileVersion.R18)
            {
                CreateObjectR14(buffer);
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
                CreateObjectR2010(buffer);
            }

            // Runs after every version branch, including a version that matched none; in that case
            // it sees whatever HasXData reports.
            CheckForOverrides();
        }

        /// <summary>
        /// Used for R15 and R18. The text string is read inline from the main stream, unlike in the
        /// later decoders.
        /// </summary>
        private void CreateObjectR14(byte[] buffer)
        {
            BitStream or;
            CompactInteger handle;
            int mainSizeInBits;
            int headerSize;

            or = new BitStream(buffer);
            or.ReadCompactInt32WithLength(out headerSize);
            or.ReadCompactSmallInt();
            mainSizeInBits = or.ReadInt32();

            ReadEntity(or);
            _insertionPoint = or.ReadPoint3dDouble();
            _directionVector = or.ReadPoint3dDouble();
            _normal = or.ReadPoint3dDouble();
            _textstring = or.ReadString();

            // Entity handles come first in the handle area, and the dimension style handle is the
            // one right after them.
            or = SeekBitPosition(mainSizeInBits, headerSize, buffer);
            ReadHandles(or);

            // Read style handle
            handle = new CompactInteger();
            handle.ReadValue(or);
            _dimensionstyleId = handle.GetValue();
        }

        private void CreateObjectR2007(byte[] buffer)
        {
            BitStream or;
            CompactInteger handle;
            int mainSizeInBits;
            int headerSize;

            or = new BitStream(buffer);
            or.ReadCompactInt32WithLength(out headerSize);
            or.ReadCompactSmallInt();
            mainSizeInBits = or.ReadInt32();

            ReadEntity(or);
            _insertionPoint = or.ReadPoint3dDouble();
            _directionVector = or.ReadPoint3dDouble();
            _normal = or.ReadPoint3dDouble();

            or = SeekRecordStart(mainSizeInBits, headerSize, buffer);
            // From R21 on, the text comes from the string area located by SeekRecordStart.
            _textstring = or.ReadStringWide();

            or = SeekBitPosition(mainSizeInBits, headerSize, buffer);
            ReadHandles(or);

            // Read style handle
            handle = new CompactInteger();
            handle.ReadValue(or);
            _dimensionstyleId = handle.GetValue();
        }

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

            or = new BitStream(buffer);
            objectSize = or.ReadCompactInt32WithLength(out sizeLength);
            handleStreamBits = (int)or.ReadVarUInt64WithLength(out handleSizeLength);
            headerSize = sizeLength + handleSizeLength;
            // mainBits is the byte size times eight minus the handle bits. For example, 50 bytes
            // and 80 handle bits give 320.
            mainBits = objectSize * 8 - handleStreamBits;
            or.ReadTaggedInt();

            ReadEntity(or);
            _insertionPoint = or.ReadPoint3dDouble();
            _directionVector = or.ReadPoint3dDouble();
            _normal = or.ReadPoint3dDouble();

            or = SeekRecordStart(mainBits, headerSize, buffer);
            _textstring = or.ReadStringWide();

            or = SeekBitPosition(mainBits, headerSize, buffer);
            ReadHandles(or);

            // Read style handle
            handle = new CompactInteger();
            handle.ReadValue(or);
            _dimensionstyleId = handle.GetValue();
        }

        private void CheckForOverrides()
        {
            bool succeeds;
            RegAppExtendedData xdep = null;
            // Every path that finds no usable data sets _hasOverrides to false, so a previous true
            // never survives a re-read.
            if (HasXData)
            {
                try
                {
                    succeeds = true;
                    // A missing entry for Str.AcadTable arrives as the library's
                    // KeyNotFoundException and is treated as no overrides. The cast assumes the
                    // entry is a RegAppExtendedData.
                    xdep = (RegAppExtendedData)ExtendedData[Str.AcadTable];
                }
                catch (PelvoLix.Zaldezo.Exceptions.KeyNotFoundException)
                {
                    succeeds = false;
                }
                if (succeeds)
                {
                    int start, x;
                    // start receives the index of the first code item, and x the number of
                    // code/value pairs.
                    if (HasOverRidesInExtendedData(xdep, out start, out x))
                    {
                        _hasOverrides = true;
                        GetOverridesFromExtendedData(xdep, start, x);
                    }
                    else
                    {
                        _hasOverrides = false;
                    }
                }
                else
                {
                    _hasOverrides = false;
                }
            }
            else
            {
                _hasOverrides = false;
            }
        }

        private bool HasOverRidesInExtendedData(RegAppExtendedData data, out int start, out int items)
        {
            bool result = false;
            start = 0;
            items = 0;
            int i;
            string thisString;
            int at=0;
            int numberitems=0;

            // Only the first string item (type 1000) equal to Str.CdrDimension counts; later
            // matches are ignored.
            for (i = 0; i < data.DataItems.Count; i++)
            {
                if (data.DataItems[i].DataType == 1000)
                {
                    thisString = (string)data.DataItems[i].Value;
                    if (thisString == Str.CdrDimension)
                    {
                        result = true;
                        at = i;
                        break;
                    }
                }
            }

            if (result)
            {
                at++;
                numberitems = 0;
                // The item right after the marker must be a type 1002 item holding
                // Str.MultipleEntryPointer. Anything else means no overrides.
                if (data.DataItems[at].DataType == 1002)
                {
                    if ((string)data.DataItems[at].Value == Str.MultipleEntryPointer)
                    {
                        // Items are counted from the one after the pointer until the next type
                        // 1002 item or the end. For instance, with the marker at 3 and the pointer
                        // at 4, start is 5. If items 5 to 8 are followed by a 1002 item at 9, the
                        // count is 4 and items becomes 2.
                        start = at = at + 1;
                        do
                        {
                            if (data.DataItems[at].DataType == 1002)
                            {
                                break;
                            }
                            at++;
                            numberitems++;
                        }
                        while (at < data.DataItems.Count);

                        // An odd count cannot form whole code/value pairs, so the run is rejected.
                        if ((numberitems % 2) != 0)
                        {
                            // Odd number of items, there's an error in the file format
                            result = false;
                        }
                        else
                        {
                            items = numberitems / 2;
                        }
                    }
                    else
                    {
                        // Not array of data, there's an error in the file format
                        result = false;
                    }
                }
                else
                {
                    // Wrong type information, there's an error in the file format
                    result = false;
                }

            }
            return result;

        }

        /// <summary>
        /// Walks items pairs from start: the item at start holds the code and the next item its
        /// value, and start advances by two per pair.
        /// </summary>
        private void GetOverridesFromExtendedData(RegAppExtendedData data, int start, int items)
        {
            int i;
            _overrides = new DimStyleOverrideList();

            for (i = 0; i < items; i++)
            {
                DrawingObject temp;
                // Is it a handle?
                if (IsThisHandle((int)data.DataItems[start].Value, data.DataItems[start + 1].Value, out temp))
                {
                    // For codes 340 to 344, the resolved object is stored instead of the raw
                    // handle; this includes null when the handle was 0.
                    AddNewEntry((int)data.DataItems[start].Value, (object)temp);
                }
                // If not 
                else
                {
                    AddNewEntry((int)data.DataItems[start].Value, data.DataItems[start + 1].Value);
                }
                start++;
                start++;
            }

            // Sorting is skipped for zero or one entry, since order cannot change.
            if (_overrides.Count > 1)
            {
                ISortableList wList;
                wList = _overrides;
                wList.Sort();
            }
        }

        private void AddNewEntry(int code, object value)
        {
            IEntityPool<DimStyleOverride> list;
            DimStyleOverride wItem = new DimStyleOverride();
            // The name is the DxfCode member name for the code. A code that is not a defined
            // member yields its decimal digits, as Enum.ToString does.
            wItem.SetOverrideName(((DxfCode)code).ToString());
            wItem.SetOverrideCode(code);
            wItem.SetOverrideValue(value);
            list = _overrides;
            list.AddFromPool(wItem);
        }

        /// <summary>
        /// Code 340 is looked up as a TextStyle and codes 341 to 344 as Blocks, each through the
        /// object table by handle. For these codes the value must unbox to UInt64, and the result
        /// is true even when the handle is 0, leaving temp null. Any other code returns false
        /// without touching the value.
        /// </summary>
        private bool IsThisHandle(int code, object value, out DrawingObject temp)
        {
            bool result = false;
            temp = null;
            UInt64 handle;

            // txt style
            if (code == 340)
            {
                handle = (UInt64)value;
                if (handle != 0)
                {
                    TextStyle style = (TextStyle)drawing.GetObjectTable().GetObjectOfType(handle, ObjectType.TextStyle);
                    temp = style;
                }
                result = true;
            }
            else if (code == 341)
            {
                handle = (UInt64)value;
                if (handle != 0)
                {
                    Block obj = (Block)drawing.GetObjectTable().GetObjectOfType(handle, ObjectType.Block);
                    temp = obj;
                }
                result = true;
            }
            else if (code == 342)
            {
                handle =(UInt64) value;
                if (handle != 0)
                {
                    Block obj = (Block)drawing.GetObjectTable().GetObjectOfType(handle, ObjectType.Block);
                    temp = obj;
                }
                result = true;
            }
            else if (code == 343)
            {
                handle = (UInt64)value;
                if (handle != 0)
                {
                    Block obj = (Block)drawing.GetObjectTable().GetObjectOfType(handle, ObjectType.Block);
                    temp = obj;
                }
                result = true;
            }
            else if (code == 344)
            {
                handle = (UInt64)value;
                if (handle != 0)
                {
                    Block obj = (Block)drawing.GetObjectTable().GetObjectOfType(handle, ObjectType.Block);
                    temp = obj;
                }
                result = true;
            }
            return result;
        }
    }
}
