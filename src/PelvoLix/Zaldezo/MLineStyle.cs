/*
 * Holds one multiline style read from a binary drawing record: name, description, cap and fill
 * flags, fill color, two cap angles and an ordered list of elements, each with an offset, a color
 * and a linetype index. ReadFromBytes hands the buffer to one of five version-specific readers,
 * and each reader walks a BitStream in a fixed order. That order is header and handle, extended
 * data, reactor count, style values and elements, then the handle section with reactors and an
 * optional extension dictionary handle. From R21 on, the strings and color names sit in a separate
 * area, so those readers reposition the stream twice.
 */
using System.Diagnostics;
using PelvoLix.Zaldezo.Exceptions;

namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Every public property is a plain getter; the fields behind them are only written by the
	/// ReadRxx methods and ReadFlags.
	/// </summary>
	public class MLineStyle : DrawingObject
	{
		// Private fields
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string                     name;  // Name
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string                     description;  // Description
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool                       startLineCap;  // StartLineCap
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool                       endLineCap;  // EndLineCap
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool                       startOuterArcCap;  // StartOuterArcCap
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool                       endOuterArcCap;  // EndOuterArcCap
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool                       startInnerArcCap;  // StartInnerArcCap
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool                       endInnerArcCap;  // EndInnerArcCap
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool                       fill;  // Fill
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool                       displayMiters;  // DisplayMiters
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double                     startAngleCap;  // StartAngleCap
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double                     endAngleCap;  // EndAngleCap
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Color                      fillColor;  // FillColor
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private MLineStyleElementList      elements;  // Elements
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private IEntityPool<MLineStyleElement>       elementPool;  // Elements - AddFromPool


		/// <summary>
		/// The element list starts empty, and objectKind tags this object as a multiline style for
		/// the base class.
		/// </summary>
		internal MLineStyle(Drawing dr) : base(dr)
		{
		// Initialize
			elements = new MLineStyleElementList();
			elementPool = elements;

			objectKind = ObjectType.MLineStyle;
		}


	// Public properties
		public string Name
		{
			get {return(name);}
		}


		public string Description
		{
			get {return(description);}
		}


		public bool StartLineCap
		{
			get {return(startLineCap);}
		}


		public bool EndLineCap
		{
			get {return(endLineCap);}
		}


		public bool StartOuterArcCap
		{
			get {return(startOuterArcCap);}
		}


		public bool EndOuterArcCap
		{
			get {return(endOuterArcCap);}
		}


		public bool StartInnerArcCap
		{
			get {return(startInnerArcCap);}
		}


		public bool EndInnerArcCap
		{
			get {return(endInnerArcCap);}
		}


		public bool Fill
		{
			get {return(fill);}
		}


		public bool DisplayMiters
		{
			get {return(displayMiters);}
		}


		public double StartAngleCap
		{
			get {return(startAngleCap);}
		}


		public double EndAngleCap
		{
			get {return(endAngleCap);}
		}


		public Color FillColor
		{
			get {return(fillColor);}
		}


		public MLineStyleElementList Elements
		{
			get {return(elements);}
		}


	// Internal methods
		internal override void ReadFromBytes(byte[] databuf, FileVersion ver)
		{
		// Render the buffer into class members
			if (ver == FileVersion.R15)
			{
				// Each matching version returns right after its reader runs. A version outside
				// these five sets nothing, leaving name null and Elements empty.
				ReadR15(databuf);
				return;
			}

			if (ver == FileVersion.R18)
			{
				ReadR18(databuf);
				return;
			}

			if (ver == FileVersion.R21)
			{
				ReadR21(databuf);
				return;
			}

			if (ver == FileVersion.R24)
			{
				ReadR24(databuf);
				return;
			}

			if (ver == FileVersion.R27)
			{
				ReadR27(databuf);
				return;
			}
		}


		/// <summary>
		/// Maps single bits of the flags word to the booleans: 1 miters, 2 fill, 16/32/64 the start
		/// line, outer arc and inner arc caps, and 256/512/1024 the matching end caps. Example:
		/// flags 274 (256+16+2) sets fill, startLineCap and endLineCap and clears the other five.
		/// Every field is assigned on each call, so no value from an earlier read survives.
		/// </summary>
		private void ReadFlags(int flags)
		{
			if ((flags & 1) == 0)
			{
				displayMiters = false;
			}
			else
			{
				displayMiters = true;
			}

			if ((flags & 2) == 0)
			{
				fill = false;
			}
			else
			{
				fill = true;
			}

			if ((flags & 16) == 0)
			{
				startLineCap = false;
			}
			else
			{
				startLineCap = true;
			}

			if ((flags & 256) == 0)
			{
				endLineCap = false;
			}
			else
			{
				endLineCap = true;
			}

			if ((flags & 32) == 0)
			{
				startOuterArcCap = false;
			}
			else
			{
				startOuterArcCap = true;
			}

			if ((flags & 512) == 0)
			{
				endOuterArcCap = false;
			}
			else
			{
				endOuterArcCap = true;
			}

			if ((flags & 64) == 0)
			{
				startInnerArcCap = false;
			}
			else
			{
				startInnerArcCap = true;
			}

			if ((flags & 1024) == 0)
			{
				endInnerArcCap = false;
			}
			else
			{
				endInnerArcCap = true;
			}
		}


		/// <summary>
		/// Oldest layout: strings and colors sit inline, and every color is a bare color index with
		/// no names.
		/// </summary>
		private void ReadR15(byte[] databuf)
		{
		// Initialize
			BitStream br;
			int xdataSize, reactorCount;
			CompactInteger handles;
			int elementCount, flags;
			MLineStyleElement element;
			Color elementColor;

		// Create BitStream
			br = new BitStream(databuf);
			// The first three values are read only to move past them; the handle that follows
			// becomes uniqueId.
			br.ReadCompactInt32();
			br.ReadCompactSmallInt();
			br.ReadInt32();
			handles = new CompactInteger();
			handles.ReadValue(br);
			uniqueId = handles.GetValue();

		// Entity common
			xdataSize = br.ReadCompactSmallInt();

			// An xdata size of zero reads nothing more and leaves hasXData false.
			if (xdataSize == 0)
			{
				hasXData = false;
			}
			else
			{
				ReadExtendedData(xdataSize, br);
				hasXData = true;
			}

			// Only the count is taken here; the reactor handles themselves come after all style
			// data and must be skipped there.
			reactorCount = br.ReadSmallTagged();

		// Common
			name = br.ReadString();
			description = br.ReadString();
			flags = br.ReadCompactSmallInt();
			ReadFlags(flags);

			fillColor = new Color();
			fillColor.ColorIndex = br.ReadCompactSmallInt();
			startAngleCap = br.ReadDoubleTagged();
			endAngleCap = br.ReadDoubleTagged();
			// The count is a single byte, so a style holds at most 255 elements.
			elementCount = br.ReadByte();

			// Each element is read as offset, color index, then linetype index. The index is
			// stored raw and only turned into a Linetype when MLineStyleElement.Linetype is first
			// read.
			for (int i = 0; i < elementCount; i++)
			{
				element = new MLineStyleElement(drawing);
				element.SetOffset(br.ReadDoubleTagged());
				elementColor = new Color();
				elementColor.ColorIndex = br.ReadCompactSmallInt();
				element.SetColor(elementColor);
				element.SetLinetypeIndex(br.ReadCompactSmallInt());
				elementPool.AddFromPool(element);
			}

		// Common
			handles.ReadValue(br);

			// One handle per reactor is read and dropped, which is needed to reach the dictionary
			// handle that follows; the single handle read just before this loop is dropped too.
			for (int i = 0; i < reactorCount; i++)
			{
				handles.ReadValue(br);
			}

			handles.ReadValue(br);

			// This layout has no presence bit: the dictionary handle is always read, and a value
			// of zero means there is none.
			if (handles.GetValue() == 0uL)
			{
				hasExtensionDictionary = false;
			}
			else
			{
				extensionDictionaryHandle = handles.GetValue();
				hasExtensionDictionary = true;
			}
		}


		/// <summary>
		/// Same order as R15, with two changes: an explicit bit says whether a dictionary handle
		/// exists, and colors are full color records that may be followed by names.
		/// </summary>
		private void ReadR18(byte[] databuf)
		{
		// Initialize
			BitStream br;
			int xdataSize, reactorCount;
			CompactInteger handles;
			int elementCount, flags;
			bool hasDictionary;
			MLineStyleElement element;
			Color elementColor;

		// Create BitStream
			br = new BitStream(databuf);
			br.ReadCompactInt32();
			br.ReadCompactSmallInt();
			br.ReadInt32();
			handles = new CompactInteger();
			handles.ReadValue(br);
			uniqueId = handles.GetValue();

		// Entity common
			xdataSize = br.ReadCompactSmallInt();

			if (xdataSize == 0)
			{
				hasXData = false;
			}
			else
			{
				ReadExtendedData(xdataSize, br);
				hasXData = true;
			}

			reactorCount = br.ReadSmallTagged();

			// The sense is inverted: a zero bit means the dictionary handle is present.
			if (br.ReadOneBit() == 0)
			{
				hasDictionary = true;
			}
			else
			{
				hasDictionary = false;
			}

		// Common
			name = br.ReadString();
			description = br.ReadString();
			flags = br.ReadCompactSmallInt();
			ReadFlags(flags);

			fillColor = new Color();
			fillColor.ReadFrom(br);

			// Color names follow their color inline here, so they must be read before the cap
			// angles or every later value is read from the wrong place.
			if (fillColor.IsNamedColor)
			{
				fillColor.ReadNames(br, FileVersion.R18);
			}

			startAngleCap = br.ReadDoubleTagged();
			endAngleCap = br.ReadDoubleTagged();
			elementCount = br.ReadByte();

			for (int i = 0; i < elementCount; i++)
			{
				element = new MLineStyleElement(drawing);
				element.SetOffset(br.ReadDoubleTagged());
				elementColor = new Color();
				elementColor.ReadFrom(br);

				if (elementColor.IsNamedColor)
				{
					elementColor.ReadNames(br, FileVersion.R18);
				}

				element.SetColor(elementColor);
				element.SetLinetypeIndex(br.ReadCompactSmallInt());
				elementPool.AddFromPool(element);
			}

		// Common
			handles.ReadValue(br);

			for (int i = 0; i < reactorCount; i++)
			{
				handles.ReadValue(br);
			}

			// The dictionary handle is read only when the earlier bit announced it; otherwise the
			// reactors are the last handles read.
			if (hasDictionary == true)
			{
				handles.ReadValue(br);
				extensionDictionaryHandle = handles.GetValue();
				hasExtensionDictionary = true;
			}
			else
			{
				hasExtensionDictionary = false;
			}
		}


		/// <summary>
		/// Same values as R18, but name, description and all color names are moved to a string
		/// area, and handles sit in their own section.
		/// </summary>
		private void ReadR21(byte[] databuf)
		{
		// Initialize
			BitStream br;
			int dataBits, headerLength, xdataSize, reactorCount;
			CompactInteger handles;
			int elementCount, flags;
			bool hasDictionary;
			MLineStyleElement element;
			Color elementColor;

		// Create BitReaders
			br = new BitStream(databuf);
			// headerLength receives the width of the size field, and dataBits the 32-bit value
			// after it. Together they are passed to the two seek helpers that locate the string
			// and handle areas.
			br.ReadCompactInt32WithLength(out headerLength);
			br.ReadCompactSmallInt();
			dataBits = br.ReadInt32();
			handles = new CompactInteger();
			handles.ReadValue(br);
			uniqueId = handles.GetValue();

		// Entity common
			xdataSize = br.ReadCompactSmallInt();

			if (xdataSize == 0)
			{
				hasXData = false;
			}
			else
			{
				ReadExtendedData(xdataSize, br);
				hasXData = true;
			}

			reactorCount = br.ReadSmallTagged();

			if (br.ReadOneBit() == 0)
			{
				hasDictionary = true;
			}
			else
			{
				hasDictionary = false;
			}

		// Common
			flags = br.ReadCompactSmallInt();
			ReadFlags(flags);

			fillColor = new Color();
			fillColor.ReadFrom(br);
			startAngleCap = br.ReadDoubleTagged();
			endAngleCap = br.ReadDoubleTagged();
			elementCount = br.ReadByte();

			for (int i = 0; i < elementCount; i++)
			{
				element = new MLineStyleElement(drawing);
				element.SetOffset(br.ReadDoubleTagged());
				elementColor = new Color();
				elementColor.ReadFrom(br);
				element.SetColor(elementColor);
				element.SetLinetypeIndex(br.ReadCompactSmallInt());
				elementPool.AddFromPool(element);
			}

		// strings area
			br = SeekRecordStart(dataBits, headerLength, databuf);
			name = br.ReadStringWide();
			description = br.ReadStringWide();

			if (fillColor.IsNamedColor)
			{
				fillColor.ReadNames(br, FileVersion.R21);
			}

			// elements[i] is the i-th element added by the loop above, because the constructor
			// starts the list empty. Names are read only for named colors, keeping the stream in
			// step with what was written.
			for (int i = 0; i < elementCount; i++)
			{
				if (elements[i].Color.IsNamedColor)
				{
					elements[i].Color.ReadNames(br, FileVersion.R21);
				}
			}

		// Common
			br = SeekBitPosition(dataBits, headerLength, databuf);
			handles.ReadValue(br);

			for (int i = 0; i < reactorCount; i++)
			{
				handles.ReadValue(br);
			}

			if (hasDictionary == true)
			{
				handles.ReadValue(br);
				extensionDictionaryHandle = handles.GetValue();
				hasExtensionDictionary = true;
			}
			else
			{
				hasExtensionDictionary = false;
			}
		}


		/// <summary>
		/// Same as R21 except for the header: the object size and the handle-area bit count are
		/// each read with their encoded width, and dataBits is computed from them.
		/// </summary>
		private void ReadR24(byte[] databuf)
		{
		// Initialize
			BitStream br;
			int dataBits, headerLength, xdataSize, reactorCount;
			CompactInteger handles;
			int elementCount, flags;
			bool hasDictionary;
			MLineStyleElement element;
			Color elementColor;

		// Create BitReaders
			br = new BitStream(databuf);
			int sizeLength;
			int objectSize = br.ReadCompactInt32WithLength(out sizeLength);
			int handleLength;
			int handleBits = (int)br.ReadVarUInt64WithLength(out handleLength);
			// Example: objectSize 40 and handleBits 64 give dataBits = 40 * 8 - 64 = 256, and
			// headerLength is the sum of the two field widths.
			headerLength = sizeLength + handleLength;
			dataBits = objectSize * 8 - handleBits;
			// A tagged integer sits between the header and the handle and is read only to move
			// past it.
			br.ReadTaggedInt();

			handles = new CompactInteger();
			handles.ReadValue(br);
			uniqueId = handles.GetValue();

		// Entity common
			xdataSize = br.ReadCompactSmallInt();

			if (xdataSize == 0)
			{
				hasXData = false;
			}
			else
			{
				ReadExtendedData(xdataSize, br);
				hasXData = true;
			}

			reactorCount = br.ReadSmallTagged();

			if (br.ReadOneBit() == 0)
			{
				hasDictionary = true;
			}
			else
			{
				hasDictionary = false;
			}

		// Common
			flags = br.ReadCompactSmallInt();
			ReadFlags(flags);

			fillColor = new Color();
			fillColor.ReadFrom(br);
			startAngleCap = br.ReadDoubleTagged();
			endAngleCap = br.ReadDoubleTagged();
			elementCount = br.ReadByte();

			for (int i = 0; i < elementCount; i++)
			{
				element = new MLineStyleElement(drawing);
				element.SetOffset(br.ReadDoubleTagged());
				elementColor = new Color();
				elementColor.ReadFrom(br);
				element.SetColor(elementColor);
				element.SetLinetypeIndex(br.ReadCompactSmallInt());
				elementPool.AddFromPool(element);
			}

		// Text fields
			br = SeekRecordStart(dataBits, headerLength, databuf);
			name = br.ReadStringWide();
			description = br.ReadStringWide();

			if (fillColor.IsNamedColor)
			{
				fillColor.ReadNames(br, FileVersion.R24);
			}

			for (int i = 0; i < elementCount; i++)
			{
				if (elements[i].Color.IsNamedColor)
				{
					elements[i].Color.ReadNames(br, FileVersion.R24);
				}
			}

		// Common
			br = SeekBitPosition(dataBits, headerLength, databuf);
			handles.ReadValue(br);

			for (int i = 0; i < reactorCount; i++)
			{
				handles.ReadValue(br);
			}

			if (hasDictionary == true)
			{
				handles.ReadValue(br);
				extensionDictionaryHandle = handles.GetValue();
				hasExtensionDictionary = true;
			}
			else
			{
				hasExtensionDictionary = false;
			}
		}


		/// <summary>
		/// Identical to R24 apart from one extra bit after the dictionary bit.
		/// </summary>
		private void ReadR27(byte[] databuf)
		{
		// Initialize
			BitStream br;
			int dataBits, headerLength, xdataSize, reactorCount;
			CompactInteger handles;
			int elementCount, flags;
			bool hasDictionary;
			MLineStyleElement element;
			Color elementColor;

		// Create BitReaders
			br = new BitStream(databuf);
			int sizeLength;
			int objectSize = br.ReadCompactInt32WithLength(out sizeLength);
			int handleLength;
			int handleBits = (int)br.ReadVarUInt64WithLength(out handleLength);
			headerLength = sizeLength + handleLength;
			dataBits = objectSize * 8 - handleBits;
			br.ReadTaggedInt();

			handles = new CompactInteger();
			handles.ReadValue(br);
			uniqueId = handles.GetValue();

		// Entity common
			xdataSize = br.ReadCompactSmallInt();

			if (xdataSize == 0)
			{
				hasXData = false;
			}
			else
			{
				ReadExtendedData(xdataSize, br);
				hasXData = true;
			}

			reactorCount = br.ReadSmallTagged();

			if (br.ReadOneBit() == 0)
			{
				hasDictionary = true;
			}
			else
			{
				hasDictionary = false;
			}

			// The extra bit is read and discarded so that the flags that follow start at the right
			// position.
			br.ReadOneBit();

		// Common
			flags = br.ReadCompactSmallInt();
			ReadFlags(flags);

			fillColor = new Color();
			fillColor.ReadFrom(br);
			startAngleCap = br.ReadDoubleTagged();
			endAngleCap = br.ReadDoubleTagged();
			elementCount = br.ReadByte();

			for (int i = 0; i < elementCount; i++)
			{
				element = new MLineStyleElement(drawing);
				element.SetOffset(br.ReadDoubleTagged());
				elementColor = new Color();
				elementColor.ReadFrom(br);
				element.SetColor(elementColor);
				element.SetLinetypeIndex(br.ReadCompactSmallInt());
				elementPool.AddFromPool(element);
			}

		// Text fields
			br = SeekRecordStart(dataBits, headerLength, databuf);
			name = br.ReadStringWide();
			description = br.ReadStringWide();

			if (fillColor.IsNamedColor)
			{
				fillColor.ReadNames(br, FileVersion.R27);
			}

			for (int i = 0; i < elementCount; i++)
			{
				if (elements[i].Color.IsNamedColor)
				{
					elements[i].Color.ReadNames(br, FileVersion.R27);
				}
			}

		// Common
			br = SeekBitPosition(dataBits, headerLength, databuf);
			handles.ReadValue(br);

			for (int i = 0; i < reactorCount; i++)
			{
				handles.ReadValue(br);
			}

			if (hasDictionary == true)
			{
				handles.ReadValue(br);
				extensionDictionaryHandle = handles.GetValue();
				hasExtensionDictionary = true;
			}
			else
			{
				hasExtensionDictionary = false;
			}
		}
	}
}
