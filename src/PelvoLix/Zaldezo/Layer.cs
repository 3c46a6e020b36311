/*
 * Represents a drawing layer whose properties are decoded from a binary object record and then
 * exposed read-only. ReadFromBytes picks a reader by FileVersion. Each reader walks a BitStream in
 * a fixed order to fill the unique id, extended data, name, flag-derived booleans, lineweight
 * index, color, and the handles for the plot style and linetype. ReadBinaryXData then looks for a
 * transparency value in the extended data. Linetype and PlotStyle are resolved from the stored
 * handles on first access and cached, so the drawing's object table and named objects must be
 * usable by then. A version other than the five handled leaves every field at its default.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Layers are as in AutoCad. They provide a way of grouping different objects and describing their properties.
	/// </summary>
	public class Layer : DrawingObject
	{
		#region Private Fields

        /// <summary>
        /// Created by the version readers; stays null until ReadFromBytes runs for a handled
        /// version.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
		Color color;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
		bool frozen;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
		bool layerOn;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
		bool locked;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
		bool plottable;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
		bool frozenInNewViewports;
        /// <summary>
        /// Handle of the linetype object, taken from the handle section; the Linetype property
        /// resolves it into the linetype field.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        ulong linetypeRef;
        /// <summary>
        /// Cache for the resolved linetype; null means it has not been looked up yet.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Linetype linetype;
        /// <summary>
        /// Index into the drawing's lineweight table, taken from bits 5 to 9 of the flags value, so
        /// it is always in the range 0 to 31.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
		int lineweight;
        /// <summary>
        /// Handle of the plot style object; PlotStyle turns it into a name through a dictionary in
        /// the drawing's named objects.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
		ulong plotStyleRef;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
		string name;
        /// <summary>
        /// Built by the PlotStyle getter on first access; null before that.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
		PlotStyle plotStyle;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Transparency transparency;

		#endregion

        internal Layer(Drawing drawing)
		: base(drawing)
		{
            this.linetype = null;
            this.objectKind = ObjectType.Layer;
            // The layer starts as an explicit alpha of 255 and keeps it unless ReadBinaryXData
            // finds a recognised transparency value.
            this.transparency = new Transparency();
            this.transparency.SetAlpha(255);
        }

		/// <summary>
		/// The layer name
		/// </summary>
		/// <value></value>
		public string Name
		{
			get { return this.name; }
		}

		/// <summary>
		/// The layer color
		/// </summary>
		/// <value></value>
		public Color Color
		{
			get { return this.color; }
		}

        /// <summary>
        /// The layer transparency
        /// </summary>
        /// <value></value>
        public Transparency Transparency
        {
            get { return this.transparency; }
        }

        /// <summary>
        /// Flags whether this layer it frozen or not
        /// </summary>
        /// <value></value>
		public bool IsFrozen
		{
			get { return this.frozen; }
		}

        /// <summary>
        /// Flags whether this layer is on or not
        /// </summary>
        /// <value></value>
		public bool IsLayerOn
		{ get  { return this.layerOn; } }

        /// <summary>
        /// Flags whether this layer is locked or not
        /// </summary>
        /// <value></value>
		public bool IsLocked
		{ get { return this.locked; } }

        /// <summary>
        /// Flags whether this layer is plottable or not
        /// </summary>
        /// <value></value>
		public bool IsPlottable
		{ get { return this.plottable; } }

        /// <summary>
        /// Flags whether this layer is frozen in newly created viewports or not
        /// </summary>
        /// <value></value>
		public bool IsFrozenDefault
		{ get { return this.frozenInNewViewports; } }

        /// <summary>
        /// Gets the linetype associated with this layer
        /// </summary>
        /// <value></value>
		public Linetype Linetype
		{
            get
            {
                // A null cache triggers a lookup of linetypeRef in the drawing's object table. If
                // that lookup yields null, the next access repeats it.
                if (this.linetype == null)
                {
                    this.linetype
                        = (Linetype)drawing.GetObjectTable().GetObjectOfType(
                            linetypeRef, ObjectType.Linetype);
                }
                return this.linetype;
            }
		}

        /// <summary>
        /// Gets the line width associated with this layer
        /// </summary>
        /// <value></value>
		public Lineweight Lineweight
		{
			get
			{
                // The 0 to 31 index is used directly as the table key, and the entry is cast to
                // Lineweight on every call; nothing is cached.
                return (Lineweight)this.drawing.GetLineweightTable()[this.lineweight];
			}
		}

        /// <summary>
        /// Gets the plot style associated with this layer
        /// </summary>
        /// <value></value>
		public PlotStyle PlotStyle
		{
			get
			{
                string pName = String.Empty;
                // The plot style is created once. Its name is the dictionary entry found by
                // plotStyleRef, or a fixed fallback name when the lookup returns an empty string
                // or raises the library's KeyNotFoundException.
                if (this.plotStyle == null)
                {
                    this.plotStyle = new PlotStyle();
                    try
                    {
                        // The named-objects entry is cast to Dictionary, and FindNameByHandle maps
                        // the stored handle to an entry name.
                        pName = ((Dictionary)this.drawing.NamedObjects[StringLookup.GetString(-704701307)]).FindNameByHandle(plotStyleRef);
                        if (pName == String.Empty)
                        {
                            pName = StringLookup.GetString(-704701332);
                        }
                    }
                    catch (Exceptions.KeyNotFoundException)
                    {
                        // Only Exceptions.KeyNotFoundException leads here; other exception types
                        // are not caught in this getter.
                        pName = StringLookup.GetString(-704701332);
                    }
                    this.plotStyle.SetName(pName);
                }
                return this.plotStyle;
			}
		}
		/// <summary>
		/// Reads in data specific to the type of layer from a compressed byte array
		/// </summary>
		/// <param name="objData"></param>
        /// <param name="version"></param>
		internal override void ReadFromBytes(byte[] objData, FileVersion version)
		{
            // Each branch parses its own record layout before calling ReadBinaryXData, because the
            // transparency comes from the extended data that the parser has just stored.
            if (version == FileVersion.R15)
            {
                LayerR15(objData);
                ReadBinaryXData();
            }
            else if (version == FileVersion.R18)
            {
                LayerR18(objData);
                ReadBinaryXData();
            }
            else if (version == FileVersion.R21)
            {
                LayerR21(objData);
                ReadBinaryXData();
            }
            else if (version == FileVersion.R24)
            {
                LayerR24(objData);
                ReadBinaryXData();
            }
            else if (version == FileVersion.R27)
            {
                LayerR27(objData);
                ReadBinaryXData();
            }
		}

        /// <summary>
        /// Parses the R15 layout in one pass over a single stream: header, object handle, extended
        /// data, reactor count, an 8-bit name, flags, an indexed color, and then the handles.
        /// </summary>
        private void LayerR15(byte[] objData)
        {
            int xDataSize; int numRefs; int i;
            CompactInteger handles;
            int flags; int temp;

            BitStream dataReader = new BitStream(objData);

            // These three header values are read only to move the stream past them.
            dataReader.ReadCompactInt32();
            dataReader.ReadCompactSmallInt();
            dataReader.ReadInt32();

            handles = new CompactInteger();
            handles.ReadValue(dataReader);
            this.uniqueId = handles.GetValue();

            // A size of zero means no extended data. Otherwise ReadExtendedData consumes it from
            // the same stream, which must happen before the later fields can be read.
            xDataSize = dataReader.ReadCompactSmallInt();
            if (xDataSize == 0)
            {
                this.hasXData = false;
            }
            else
            {
                ReadExtendedData(xDataSize, dataReader);
                this.hasXData = true;
            }
            // The count of reactor handles that the loop further down skips in the handle section.
            numRefs = dataReader.ReadSmallTagged();
            this.name = dataReader.ReadString(); 

            // These reads advance past values the layer does not keep.
            dataReader.ReadOneBit();
            dataReader.ReadCompactSmallInt();
            dataReader.ReadOneBit();

            // flags
            flags = dataReader.ReadCompactSmallInt();
            // Flag bits: 1 frozen, 2 off (so layerOn is its inverse), 4 frozen in new viewports, 8
            // locked, 16 plottable, and bits 5 to 9 hold the lineweight index.
            if ((flags & 1) == 1)
            {
                this.frozen = true;
            }
            else
            {
                this.frozen = false;
            }
            if ((flags & 2) == 2)
            {
                this.layerOn = false;
            }
            else
            {
                this.layerOn = true;
            }
            //extract the lineweight index
            temp = (flags & 0x3E0);
            // Example: flags 0xA5 gives 0xA5 & 0x3E0 = 0xA0, and shifting right by 5 gives
            // lineweight index 5. The same value also sets frozen (bit 1) and frozen in new
            // viewports (bit 4).
            temp = (temp >> 5);
            this.lineweight = temp;

            if ((flags & 8) == 8)
            {
                this.locked = true;
            }
            else
            {
                this.locked = false;
            }
            if ((flags & 16) == 16)
            {
                this.plottable = true;
            }
            else
            {
                this.plottable = false;
            }
            if ((flags & 4) == 4)
            {
                this.frozenInNewViewports = true;
            }
            else
            {
                this.frozenInNewViewports = false;
            }
            this.color = new Color();
            // R15 stores the color only as an index, with no name data after it.
            this.color.SetColorIndex(dataReader.ReadCompactSmallInt()); // 62 Color

            // The first handle is read only to skip it.
            handles.ReadValue(dataReader);

            for (i = 0; i < numRefs; i++)
            {
                handles.ReadValue(dataReader); //REACTORS
            }

            handles.ReadValue(dataReader); //XDIC
            // In R15 a zero handle marks a missing extension dictionary; the later readers use a
            // flag bit read before the name instead.
            if (handles.GetValue() == 0UL)
            {
                this.hasExtensionDictionary = false;
            }
            else
            {
                this.extensionDictionaryHandle = handles.GetValue();
                this.hasExtensionDictionary = true;
            }

            // The handle before the plot style is skipped. These reads must match the record's
            // order exactly, since each handle is read from wherever the stream currently is.
            handles.ReadValue(dataReader);
            handles.ReadValue(dataReader);
            this.plotStyleRef = handles.GetValue(); //Plot style object

            handles.ReadValue(dataReader);
            this.linetypeRef = handles.GetValue(); //linetype
        }


        /// <summary>
        /// Same layout as R15, except that an extension-dictionary flag bit comes before the name
        /// and a full color value may carry names.
        /// </summary>
        private void LayerR18(byte[] objData)
        {
            int xDataSize; int numRefs; int i;
            CompactInteger handles;
            bool hasXDictionary;
            int flags; int temp;

            BitStream dataReader = new BitStream(objData);

            dataReader.ReadCompactInt32();
            dataReader.ReadCompactSmallInt();
            dataReader.ReadInt32();

            handles = new CompactInteger();
            handles.ReadValue(dataReader);
            this.uniqueId = handles.GetValue();

            xDataSize = dataReader.ReadCompactSmallInt();
            if (xDataSize == 0)
            {
                this.hasXData = false;
            }
            else
            {
                ReadExtendedData(xDataSize, dataReader);
                this.hasXData = true;
            }
            numRefs = dataReader.ReadSmallTagged();
            // A zero bit means an extension dictionary handle is present in the handle section.
            hasXDictionary = (dataReader.ReadOneBit() == 0);
            this.name = dataReader.ReadString();

            dataReader.ReadOneBit();
            dataReader.ReadCompactSmallInt();
            dataReader.ReadOneBit();
            
            // flags
            flags = dataReader.ReadCompactSmallInt();
            if ((flags & 1) == 1)
            {
                this.frozen = true;
            }
            else
            {
                this.frozen = false;
            }
            if ((flags & 2) == 2)
            {
                this.layerOn = false;
            }
            else
            {
                this.layerOn = true;
            }
            //extract the lineweight index
            temp = (flags & 0x3E0);
            temp = (temp >> 5);
            this.lineweight = temp;

            if ((flags & 8) == 8)
            {
                this.locked = true;
            }
            else
            {
                this.locked = false;
            }
            if ((flags & 16) == 16)
            {
                this.plottable = true;
            }
            else
            {
                this.plottable = false;
            }
            if ((flags & 4) == 4)
            {
                this.frozenInNewViewports = true;
            }
            else
            {
                this.frozenInNewViewports = false;
            }

            this.color = new Color();
            this.color.ReadFrom(dataReader); // Color

            // Name data of a named color is consumed here, before the handles, so that the handle
            // reads that follow start at the right bit.
            if ((this.color.IsNamedColor))
            {
                this.color.ReadNames(dataReader, FileVersion.R18);
            }

            handles.ReadValue(dataReader);

            for (i = 0; i < numRefs; i++)
            { handles.ReadValue(dataReader); } //REACTORS

            if (hasXDictionary)
            {
                handles.ReadValue(dataReader); //XDIC
                this.extensionDictionaryHandle = handles.GetValue();
                this.hasExtensionDictionary = true;
            }
            else
            {
                this.hasExtensionDictionary = false;
            }

            handles.ReadValue(dataReader);
            handles.ReadValue(dataReader);
            this.plotStyleRef = handles.GetValue(); //plotstyle

            handles.ReadValue(dataReader);
            linetypeRef = handles.GetValue(); //linetype
        }

        /// <summary>
        /// In R21 the record is split into areas. Data fields are read first. The Unicode name and
        /// the color names come from the area that SeekRecordStart locates, and the handles from
        /// the position SeekBitPosition computes; both are worked out from dataBitSize and
        /// headerSize.
        /// </summary>
        private void LayerR21(byte[] objData)
        {
            int dataBitSize; int xDataSize; int numRefs; int i;
            CompactInteger handles;
            bool hasXDictionary;
            int flags;
            int temp;
            int headerSize;

            BitStream dataReader = new BitStream(objData);

            // headerSize receives the encoded length of the leading size value, which is needed to
            // locate the later areas.
            dataReader.ReadCompactInt32WithLength(out headerSize);
            dataReader.ReadCompactSmallInt();
            // In R21 the data bit size is read directly from the record, unlike R24 and R27 where
            // it is derived.
            dataBitSize = dataReader.ReadInt32();

            handles = new CompactInteger();
            handles.ReadValue(dataReader);
            this.uniqueId = handles.GetValue();

            xDataSize = dataReader.ReadCompactSmallInt();
            if (xDataSize == 0)
            {
                this.hasXData = false;
            }
            else
            {
                ReadExtendedData(xDataSize, dataReader);
                this.hasXData = true;
            }
            numRefs = dataReader.ReadSmallTagged();
            hasXDictionary = (dataReader.ReadOneBit() == 0);

            // No name is read at this point; in R21 the name comes later from the string area.
            dataReader.ReadCompactSmallInt();

            flags = dataReader.ReadCompactSmallInt();
            if ((flags & 1) == 1)
            {
                this.frozen = true;
            }
            else
            {
                this.frozen = false;
            }
            if ((flags & 2) == 2)
            {
                this.layerOn = false;
            }
            else
            {
                this.layerOn = true;
            }
            //extract the lineweight index
            temp = (flags & 0x3E0);
            temp = (temp >> 5);
            this.lineweight = temp;

            if ((flags & 8) == 8)
            {
                this.locked = true;
            }
            else
            {
                this.locked = false;
            }
            if ((flags & 16) == 16)
            {
                this.plottable = true;
            }
            else
            {
                this.plottable = false;
            }
            if ((flags & 4) == 4)
            {
                this.frozenInNewViewports = true;
            }
            else
            {
                this.frozenInNewViewports = false;
            }

            this.color = new Color();
            this.color.ReadFrom(dataReader); // Color

            // The reader is replaced, so the stream position reached after the color is abandoned.
            dataReader = SeekRecordStart(dataBitSize, headerSize, objData);
            this.name = dataReader.ReadStringWide();

            // Color names must be read right after the name, from the same string-area reader.
            if ((this.color.IsNamedColor))
            {
                this.color.ReadNames(dataReader, FileVersion.R21);
            }

            // A fresh reader positioned at the handle area; the handle order that follows matches
            // the earlier versions up to the linetype.
            dataReader = SeekBitPosition(dataBitSize, headerSize, objData);

            handles.ReadValue(dataReader);

            for (i = 0; i < numRefs; i++)
            { handles.ReadValue(dataReader); } //REACTORS

            if (hasXDictionary)
            {
                handles.ReadValue(dataReader); //XDIC
                this.extensionDictionaryHandle = handles.GetValue();
                this.hasExtensionDictionary = true;
            }
            else
            {
                this.hasExtensionDictionary = false;
            }

            handles.ReadValue(dataReader);
            handles.ReadValue(dataReader);
            this.plotStyleRef = handles.GetValue(); //plotstyle

            // Two handles are read here, one more than in R15 and R18, and the second is kept as
            // the linetype.
            handles.ReadValue(dataReader);
            handles.ReadValue(dataReader);
            linetypeRef = handles.GetValue(); //linetype
        }

        /// <summary>
        /// Same as R21 except for the header: the object size and the handle-stream size are read
        /// as variable-length values, and the data bit size is derived from them.
        /// </summary>
        private void LayerR24(byte[] objData)
        {
            int dataBitSize; int xDataSize; int numRefs; int i;
            CompactInteger handles;
            bool hasXDictionary;
            int flags;
            int temp;
            int objectSize;
            int sizeLength;
            int handleSizeLength;
            int handleStreamSize;
            int headerSize;

            BitStream dataReader = new BitStream(objData);

            objectSize = dataReader.ReadCompactInt32WithLength(out sizeLength);
            handleStreamSize = (int)dataReader.ReadVarUInt64WithLength(out handleSizeLength);
            // headerSize is the sum of the encoded lengths of both size values, and it is used to
            // locate the string and handle areas.
            headerSize = sizeLength + handleSizeLength;
            // Example: an object size of 40 bytes and a handle stream of 64 bits give a
            // dataBitSize of 40 * 8 - 64 = 256.
            dataBitSize = objectSize * 8 - handleStreamSize;
            // Read only to advance the stream.
            dataReader.ReadTaggedInt();

            handles = new CompactInteger();
            handles.ReadValue(dataReader);
            this.uniqueId = handles.GetValue();

            xDataSize = dataReader.ReadCompactSmallInt();
            if (xDataSize == 0)
            {
                this.hasXData = false;
            }
            else
            {
                ReadExtendedData(xDataSize, dataReader);
                this.hasXData = true;
            }
            numRefs = dataReader.ReadSmallTagged();
            hasXDictionary = (dataReader.ReadOneBit() == 0);

            dataReader.ReadCompactSmallInt();

            flags = dataReader.ReadCompactSmallInt();
            if ((flags & 1) == 1)
            {
                this.frozen = true;
            }
            else
            {
                this.frozen = false;
            }
            if ((flags & 2) == 2)
            {
                this.layerOn = false;
            }
            else
            {
                this.layerOn = true;
            }
            //extract the lineweight index
            temp = (flags & 0x3E0);
            temp = (temp >> 5);
            this.lineweight = temp;

            if ((flags & 8) == 8)
            {
                this.locked = true;
            }
            else
            {
                this.locked = false;
            }
            if ((flags & 16) == 16)
            {
                this.plottable = true;
            }
            else
            {
                this.plottable = false;
            }
            if ((flags & 4) == 4)
            {
                this.frozenInNewViewports = true;
            }
            else
            {
                this.frozenInNewViewports = false;
            }

            this.color = new Color();
            this.color.ReadFrom(dataReader); // Color

            //the name is stored as Unicode in the string stream
            dataReader = SeekRecordStart(dataBitSize, headerSize, objData);
            this.name = dataReader.ReadStringWide();
            if ((this.color.IsNamedColor))
            {
                this.color.ReadNames(dataReader, FileVersion.R24);
            }

            // Handles are read from a new reader positioned by the same size values, not from
            // where the string reads stopped.
            dataReader = SeekBitPosition(dataBitSize, headerSize, objData);

            handles.ReadValue(dataReader);

            for (i = 0; i < numRefs; i++)
            { handles.ReadValue(dataReader); } //REACTORS

            if (hasXDictionary)
            {
                handles.ReadValue(dataReader); //XDIC
                this.extensionDictionaryHandle = handles.GetValue();
                this.hasExtensionDictionary = true;
            }
            else
            {
                this.hasExtensionDictionary = false;
            }

            handles.ReadValue(dataReader);
            handles.ReadValue(dataReader);
            this.plotStyleRef = handles.GetValue(); //plotstyle

            handles.ReadValue(dataReader);
            handles.ReadValue(dataReader);
            linetypeRef = handles.GetValue(); //linetype
        }

		/// <summary>
		/// Reads the layer data of an R27 file
		/// </summary>
        /// <remarks>Only difference to R24 is an additional flag bit after the extension dictionary flag</remarks>
		/// <param name="objData"></param>
		private void LayerR27(byte[] objData)
		{
            int dataBitSize; int xDataSize; int numRefs; int i;
            CompactInteger handles;
            bool hasXDictionary;
            int flags;
            int temp;
            int objectSize;
            int sizeLength;
            int handleSizeLength;
            int handleStreamSize;
            int headerSize;

            BitStream dataReader = new BitStream(objData);

            objectSize = dataReader.ReadCompactInt32WithLength(out sizeLength);
            handleStreamSize = (int)dataReader.ReadVarUInt64WithLength(out handleSizeLength);
            headerSize = sizeLength + handleSizeLength;
            // Worked the same way as in R24: the object size in bits minus the handle-stream size.
            dataBitSize = objectSize * 8 - handleStreamSize;
            dataReader.ReadTaggedInt();

            handles = new CompactInteger();
            handles.ReadValue(dataReader);
            this.uniqueId = handles.GetValue();

            xDataSize = dataReader.ReadCompactSmallInt();
            if (xDataSize == 0)
            {
                this.hasXData = false;
            }
            else
            {
                ReadExtendedData(xDataSize, dataReader);
                this.hasXData = true;
            }
            numRefs = dataReader.ReadSmallTagged();
            hasXDictionary = (dataReader.ReadOneBit() == 0);
            // The extra R27 bit is consumed and ignored, so the fields after it line up.
            dataReader.ReadOneBit();

            dataReader.ReadCompactSmallInt();

            flags = dataReader.ReadCompactSmallInt();
            if ((flags & 1) == 1)
            {
                this.frozen = true;
            }
            else
            {
                this.frozen = false;
            }
            if ((flags & 2) == 2)
            {
                this.layerOn = false;
            }
            else
            {
                this.layerOn = true;
            }
            //extract the lineweight index
            temp = (flags & 0x3E0);
            temp = (temp >> 5);
            this.lineweight = temp;

            if ((flags & 8) == 8)
            {
                this.locked = true;
            }
            else
            {
                this.locked = false;
            }
            if ((flags & 16) == 16)
            {
                this.plottable = true;
            }
            else
            {
                this.plottable = false;
            }
            if ((flags & 4) == 4)
            {
                this.frozenInNewViewports = true;
            }
            else
            {
                this.frozenInNewViewports = false;
            }


            this.color = new Color();
            this.color.ReadFrom(dataReader); // Color

            dataReader = SeekRecordStart(dataBitSize, headerSize, objData);
            this.name = dataReader.ReadStringWide();
            if ((this.color.IsNamedColor))
            {
                this.color.ReadNames(dataReader, FileVersion.R27);
            }

            dataReader = SeekBitPosition(dataBitSize, headerSize, objData);

            handles.ReadValue(dataReader);

            for (i = 0; i < numRefs; i++)
            { handles.ReadValue(dataReader); } //REACTORS

            if (hasXDictionary)
            {
                handles.ReadValue(dataReader); //XDIC
                this.extensionDictionaryHandle = handles.GetValue();
                this.hasExtensionDictionary = true;
            }
            else
            {
                this.hasExtensionDictionary = false;
            }

            handles.ReadValue(dataReader);
            handles.ReadValue(dataReader);
            this.plotStyleRef = handles.GetValue(); //plotstyle

            handles.ReadValue(dataReader);
            handles.ReadValue(dataReader);
            // As in R21 and R24, the second of the last two handles is the linetype.
            linetypeRef = handles.GetValue(); //linetype
		}
        /// <summary>
        /// Attempts to read the layer transparency out of the extended data
        /// </summary>
        private void ReadBinaryXData()
        {
            // Does nothing without extended data. Otherwise it takes the first entry registered
            // under a looked-up application name and converts that entry's first data item to a
            // uint.
            if (this.HasXData)
            {
                uint trans;
                RegAppExtendedData tData;
                RegAppExtendedDataList tList = this.ExtendedData.GetItemsByName(StringLookup.GetString(-704701183));
                if (tList.Count > 0)
                {
                    tData = tList[0];
                    // Any exception from reading or converting the item is swallowed, which keeps
                    // the default alpha of 255.
                    try
                    {
                        trans = Convert.ToUInt32(tData.DataItems[0].Value);
                        this.AssignTransparency(trans);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// The top byte selects the kind of value: 0x02 is an explicit alpha in the low byte, 0x01
        /// is by layer, and 0x00 is by block. Any other top byte falls back to alpha 255.
        /// </summary>
        private void AssignTransparency(uint data)
        {
            // Example: 0x0200007F has top byte 0x02, so alpha becomes 0x7F = 127; the middle two
            // bytes are ignored.
            if ((data & 0xFF000000) == 0x02000000)
            {
                //explicit alpha value
                int alpha = (int)(data & 0xFF);
                this.transparency.SetAlpha(alpha);
            }
            else if ((data & 0xFF000000) == 0x01000000)
            {
                //value is byLayer
                this.transparency.SetByLayer();
            }
            else if ((data & 0xFF000000) == 0x00000000)
            {
                //value is byBlock
                this.transparency.SetByBlock();
            }
            else
            {
                this.transparency.SetAlpha(255);
            }
        }
	}
}
