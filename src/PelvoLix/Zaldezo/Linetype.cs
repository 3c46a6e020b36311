using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Represents a line-type pattern definition in a drawing.
	/// </summary>
	/// <remarks>
	/// <para>
	/// AutoCAD since version 2.5 uses library definitions for Linetypes that are stored in .lin files, that are in the
	/// AutoCAD application folder. Linetypes can also be embedded in the drawing to overrule the definitions in the 
	/// library file(s).
	/// </para>
	/// <para>
	/// Corresponds to an LIN (LINear Type Definition) file in AutoCAD. 
	/// </para>
	/// </remarks>
	public class Linetype : DrawingObject
	{
		#region Member Variables
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string name;
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string description;
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double patternLength;
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private LinetypePatternElementList pattern;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private IEntityPool<LinetypePatternElement> patternResolver;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool isByLayer;
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool isByBlock;
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool isContinuous;
		
		#endregion

		#region Constructors, Finalizer
		
		internal Linetype(Drawing drawing)
			: base(drawing)
		{
			pattern = new LinetypePatternElementList();
			// Elements are added through the pool interface, so the readers can append to a list
			// that exposes only read access publicly.
			patternResolver = pattern;
			objectKind = ObjectType.Linetype;
		}
		
		#endregion

		#region Properties, Indexers

		/// <summary>
		/// Gets the name of the resource.
		/// </summary>
		/// <remarks>
		/// Corresponds to the *A directive of an LIN file.
		/// </remarks>
		public string Name
		{
			get { return name; }
		}

		/// <summary>
		/// Gets the description of the resource.
		/// </summary>
		/// <remarks>
		/// Corresponds to the descriptive text that follows the *A directive of an LIN file.
		/// </remarks>
		public string Description
		{
			get { return description; }
		}
		
		/// <summary>
		/// Gets the suggested pattern length of the Linetype in drawing units. This length determines when
		/// the linetype pattern will be repeated. For instance, when the pattern length is 1, the pattern
		/// will be repeated after 1 drawing unit.
		/// </summary>
		public double PatternLength
		{
			get { return patternLength; }
		}
		
		/// <summary>
		/// Gets a collection of pattern elements that form the definition of the Linetype.
		/// </summary>
		public LinetypePatternElementList Pattern
		{
			get { return pattern; }
		}
		
		/// <summary>
		/// Gets a value indicating whether this Linetype represents "ByLayer" in AutoCAD.
		/// </summary>
		/// <seealso cref="IsByBlock"/>
		/// <seealso cref="IsContinuous"/>
		public bool IsByLayer
		{
			get { return isByLayer; }
		}
		
		/// <summary>
		/// Gets a value indicating whether this Linetype represents "ByBlock" in AutoCAD.
		/// </summary>
		/// <seealso cref="IsByLayer"/>
		/// <seealso cref="IsContinuous"/>
		public bool IsByBlock        
		{
			get { return isByBlock; }
		}
		
		/// <summary>
		/// Gets a value indicating whether this Linetype represents "Continuous" in AutoCAD.
		/// </summary>
		/// <seealso cref="IsByBlock"/>
		/// <seealso cref="IsByLayer"/>
		public bool IsContinuous
		{
			get { return isContinuous; }
		}
		#endregion

		#region Internal Methods

		/// <summary>
		/// Only the versions listed are parsed; for any other version the object keeps its empty
		/// defaults and no bytes are read.
		/// </summary>
		internal override void ReadFromBytes(byte[] bytes, FileVersion drawingVersion)
		{
			switch (drawingVersion)
			{
				case FileVersion.R15:
					R15(bytes);
					break;
				case FileVersion.R18:
					R18(bytes);
					break;
				case FileVersion.R21:
					R21(bytes);
					break;
				case FileVersion.R24:
					R24(bytes);
					break;
				case FileVersion.R27:
					R27(bytes);
					break;
			}
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Reads one object record laid out in this version's format. The order of every read
		/// matters, because each field starts where the previous one ended in the bit stream.
		/// </summary>
		private void R15(byte[] bytes)
		{
			int xdataSize, numReactors, m, n, shapeflag;
			CompactInteger handle;
			byte[] textArea;
			double xoffset, yoffset, scale, rotation, length;
			int tagchr;
			ulong value;

			BitStream conv = new BitStream(bytes);
			conv.ReadCompactInt32();
			conv.ReadCompactSmallInt();
			conv.ReadInt32();

			handle = new CompactInteger();
			handle.ReadValue(conv);
			uniqueId = handle.GetValue();

			xdataSize = conv.ReadCompactSmallInt();

			if (xdataSize == 0)
				hasXData = false;
			else
			{
				ReadExtendedData(xdataSize, conv);
				hasXData = true;
			}

			numReactors = conv.ReadSmallTagged();
			// ApplyName also sets the ByLayer, ByBlock and Continuous flags, so the name must pass
			// through it instead of being assigned directly.
			ApplyName(conv.ReadString());
			conv.ReadOneBit();
			conv.ReadCompactSmallInt();
			conv.ReadOneBit();
			description = conv.ReadString();
			patternLength = conv.ReadDoubleTagged();

			conv.ReadByte();

			// The element count is a single byte, so a style holds at most 255 elements.
			int numpattern = conv.ReadByte();
			
			for (m = 0; m < numpattern; m++)
			{
				length = conv.ReadDoubleTagged();
				tagchr = conv.ReadCompactSmallInt();

				xoffset = conv.ReadDouble();
				yoffset = conv.ReadDouble();
				scale = conv.ReadDoubleTagged();
				rotation = conv.ReadDoubleTagged();

				shapeflag = conv.ReadCompactSmallInt();

				LinetypePatternElement t = new LinetypePatternElement(Drawing);

				// A zero flag means a plain dash or dot. Otherwise bit 2 picks text over shape,
				// and bit 1 makes the rotation absolute instead of relative to the line.
				if (shapeflag == 0)
				{
					t.SetIsComplex(false);
					t.SetIsShape(false);
					t.SetIsText(false);
					t.SetIsRotationRelative(true);
				}
				else
				{
					t.SetIsComplex(true);
					
					if ((shapeflag & 2) != 0)
					{
						t.SetIsShape(false);
						t.SetIsText(true);
					}
					else
					{
						t.SetIsShape(true);
						t.SetIsText(false);
					}
					
					if ((shapeflag & 1) != 0)
						t.SetIsRotationRelative(false);
					else
						t.SetIsRotationRelative(true);
				}

				t.SetLength(length);
				t.SetShapeIndex(tagchr);

				t.SetXOffset(xoffset);
				t.SetYOffset(yoffset);
				t.SetScale(scale);
				t.SetRotation(rotation);

				patternResolver.AddFromPool(t);
			}

			// The text area is a fixed 256 bytes and is read even when no element is text.
			textArea = new byte[256];

			for (m = 0; m < 256; m++)
				textArea[m] = (byte)conv.ReadByte();

			// This handle is read only to advance the stream; its value is overwritten before use.
			handle.ReadValue(conv);

			// Reactor handles are consumed to reach the extension dictionary handle but are not
			// kept.
			for (m = 0; m < numReactors; m++)
				handle.ReadValue(conv);

			handle.ReadValue(conv);

			// In this version the extension dictionary handle is always present in the stream; a
			// value of zero marks that there is none.
			if (handle.GetValue() == 0)
				hasExtensionDictionary = false;
			else
			{
				extensionDictionaryHandle = handle.GetValue();
				hasExtensionDictionary = true;
			}

			// This handle is read to advance the stream; its value is not kept before the element
			// handles follow.
			handle.ReadValue(conv);

			// Handles for the pattern elements come in the same order as the elements were read,
			// so pattern[m] pairs with the m-th handle. This loop must run after the element loop
			// has filled the list.
			for (m = 0; m < numpattern; m++)
			{
				handle.ReadValue(conv);
				value = handle.GetValue();

				pattern[m].SetObjectHandle(value);

				if (pattern[m].IsText)
				{
					string tt = string.Empty;

					// ShapeIndex of a text element is a byte offset into the 256-byte text area
					// here. Reading runs up to the first zero byte or the end of the area, so an
					// offset of 10 with a zero at 14 yields four characters.
					for (n = pattern[m].ShapeIndex; n < 256; n++)
					{
						if (textArea[n] == 0)
							break;

						tt += Convert.ToChar(textArea[n]);
					}

					pattern[m].SetText(tt);
					// After the text is pulled out, the index is cleared, so ShapeIndex keeps a
					// meaning only for shape elements.
					pattern[m].SetShapeIndex(0);
				}
			}
		}

		/// <summary>
		/// Same layout as the R15 reader, except that an extra bit after the reactor count says
		/// whether an extension dictionary handle is present.
		/// </summary>
		private void R18(byte[] bytes)
		{
			int xdataSize, numReactors, m, n, shapeflag;
			CompactInteger handle;
			byte[] textArea;
			bool endbit;
			double xoffset, yoffset, scale, rotation, length;
			int tagchr;
			ulong value;

			BitStream conv = new BitStream(bytes);
			conv.ReadCompactInt32();
			conv.ReadCompactSmallInt();
			conv.ReadInt32();

			handle = new CompactInteger();
			handle.ReadValue(conv);
			uniqueId = handle.GetValue();

			xdataSize = conv.ReadCompactSmallInt();

			if (xdataSize == 0)
				hasXData = false;
			else
			{
				ReadExtendedData(xdataSize, conv);
				hasXData = true;
			}

			numReactors = conv.ReadSmallTagged();

			// A zero bit here means an extension dictionary handle follows the reactor handles, so
			// this flag decides whether one more handle is read later.
			if (conv.ReadOneBit() == 0)
				endbit = true;
			else
				endbit = false;

			ApplyName(conv.ReadString());
			conv.ReadOneBit();
			conv.ReadCompactSmallInt();
			conv.ReadOneBit();
			description = conv.ReadString();
			patternLength = conv.ReadDoubleTagged();

			conv.ReadByte();

			int numpattern = conv.ReadByte();

			for (m = 0; m < numpattern; m++)
			{
				length = conv.ReadDoubleTagged();
				tagchr = conv.ReadCompactSmallInt();

				xoffset = conv.ReadDouble();
				yoffset = conv.ReadDouble();
				scale = conv.ReadDoubleTagged();
				rotation = conv.ReadDoubleTagged();

				shapeflag = conv.ReadCompactSmallInt();

				LinetypePatternElement t = new LinetypePatternElement(Drawing);

				if (shapeflag == 0)
				{
					t.SetIsComplex(false);
					t.SetIsShape(false);
					t.SetIsText(false);
					t.SetIsRotationRelative(true);
				}
				else
				{
					t.SetIsComplex(true);

					if ((shapeflag & 2) != 0)
					{
						t.SetIsShape(false);
						t.SetIsText(true);
					}
					else
					{
						t.SetIsShape(true);
						t.SetIsText(false);
					}

					if ((shapeflag & 1) != 0)
						t.SetIsRotationRelative(false);
					else
						t.SetIsRotationRelative(true);
				}

				t.SetLength(length);
				t.SetShapeIndex(tagchr);

				t.SetXOffset(xoffset);
				t.SetYOffset(yoffset);
				t.SetScale(scale);
				t.SetRotation(rotation);

				patternResolver.AddFromPool(t);
			}

			textArea = new byte[256];

			for (m = 0; m < 256; m++)
				textArea[m] = (byte)conv.ReadByte();

			handle.ReadValue(conv);

			for (m = 0; m < numReactors; m++)
				handle.ReadValue(conv);

			if (endbit)
			{
				handle.ReadValue(conv);
				extensionDictionaryHandle = handle.GetValue();
				hasExtensionDictionary = true;
			}
			else
				hasExtensionDictionary = false;

			handle.ReadValue(conv);

			for (m = 0; m < numpattern; m++)
			{
				handle.ReadValue(conv);
				value = handle.GetValue();

				pattern[m].SetObjectHandle(value);

				if (pattern[m].IsText)
				{
					string tt = string.Empty;

					for (n = pattern[m].ShapeIndex; n < 256; n++)
					{
						if (textArea[n] == 0)
							break;

						tt += Convert.ToChar(textArea[n]);
					}

					pattern[m].SetText(tt);
					pattern[m].SetShapeIndex(0);
				}
			}
		}

		/// <summary>
		/// From this version on, name and description sit in a separate string region, and text
		/// elements use a 512-byte area with two bytes per character.
		/// </summary>
		private void R21(byte[] bytes)
		{
			int sizeLength;
			bool endbit;

			var conv = new BitStream(bytes);
			conv.ReadCompactInt32WithLength(out sizeLength);
			conv.ReadCompactSmallInt();
			var dataBits = conv.ReadInt32();

			var handle = new CompactInteger();
			handle.ReadValue(conv);
			uniqueId = handle.GetValue();

			var xdataSize = conv.ReadCompactSmallInt();

			if (xdataSize == 0)
				hasXData = false;
			else
			{
				ReadExtendedData(xdataSize, conv);
				hasXData = true;
			}

			var numReactors = conv.ReadSmallTagged();

			if (conv.ReadOneBit() == 0)
				endbit = true;
			else
				endbit = false;

			conv.ReadCompactSmallInt();

			patternLength = conv.ReadDoubleTagged();
			conv.ReadByte();
			int numpattern = conv.ReadByte();

			bool hasextra = false;

			for (int m = 0; m < numpattern; m++)
			{
				double length = conv.ReadDoubleTagged();
				int tagchr = conv.ReadCompactSmallInt();

				double xoffset = conv.ReadDouble();
				double yoffset = conv.ReadDouble();
				double scale = conv.ReadDoubleTagged();
				double rotation = conv.ReadDoubleTagged();

				int shapeflag = conv.ReadCompactSmallInt();

				LinetypePatternElement t = new LinetypePatternElement(Drawing);

				if (shapeflag == 0)
				{
					t.SetIsComplex(false);
					t.SetIsShape(false);
					t.SetIsText(false);
					t.SetIsRotationRelative(true);
				}
				else
				{
					t.SetIsComplex(true);

					if ((shapeflag & 2) != 0)
					{
						t.SetIsShape(false);
						t.SetIsText(true);

						hasextra = true;
					}
					else
					{
						t.SetIsShape(true);
						t.SetIsText(false);
					}

					if ((shapeflag & 1) != 0)
						t.SetIsRotationRelative(false);
					else
						t.SetIsRotationRelative(true);
				}

				t.SetLength(length);
				t.SetShapeIndex(tagchr);

				t.SetXOffset(xoffset);
				t.SetYOffset(yoffset);
				t.SetScale(scale);
				t.SetRotation(rotation);

				patternResolver.AddFromPool(t);
			}

			byte[] tags = null;
			
			// The 512-byte text area is present only when at least one element carries the text
			// flag, so it must be skipped entirely otherwise, or every later read would shift.
			if (hasextra)
			{
				tags = new byte[512];
				
				for (int m = 0; m < 512; m++)
					tags[m] = (byte)conv.ReadByte();
			}

			// Name and description are wide strings stored in a separate string area, so a fresh
			// stream is positioned there from the data bit count and the size prefix length before
			// reading them.
			conv = SeekRecordStart(dataBits, sizeLength, bytes);
			ApplyName(conv.ReadStringWide());
			description = conv.ReadStringWide();

			// The handle references sit in yet another region, so the stream is repositioned
			// again; reading them from the string stream would yield wrong handles.
			conv = SeekBitPosition(dataBits, sizeLength, bytes);

			handle.ReadValue(conv);

			for (int m = 0; m < numReactors; m++)
				handle.ReadValue(conv);

			if (endbit)
			{
				handle.ReadValue(conv);
				extensionDictionaryHandle = handle.GetValue();
				hasExtensionDictionary = true;
			}
			else
				hasExtensionDictionary = false;

			handle.ReadValue(conv);

			for (int m = 0; m < numpattern; m++)
			{
				handle.ReadValue(conv);
				ulong value = handle.GetValue();

				pattern[m].SetObjectHandle(value);

				if (pattern[m].IsText)
				{
					string tt = string.Empty;

					// Text bytes are read two at a time from the even positions only, so
					// ShapeIndex counts characters rather than bytes; an index of 3 starts at byte
					// 6. Reading stops at the first zero byte or at the end of the 512-byte area.
					for (int n = pattern[m].ShapeIndex * 2; n < 512; n += 2)
					{
						if (tags[n] == 0)
							break;

						tt += Convert.ToChar(tags[n]);
					}

					pattern[m].SetText(tt);
					pattern[m].SetShapeIndex(0);
				}
			}
		}

		private void R24(byte[] bytes)
		{
			int sizeLength, handleSizeLength;
			bool endbit;

			var conv = new BitStream(bytes);
			int objectSize = conv.ReadCompactInt32WithLength(out sizeLength);
			int handleStreamBits = (int)conv.ReadVarUInt64WithLength(out handleSizeLength);
			// Both size prefixes precede the data, so their combined length is what the seek
			// helpers need to find the string and handle regions.
			int headerLength = sizeLength + handleSizeLength;
			// The data part spans the object size in bits minus the handle stream bits; for a
			// 40-byte object with 96 handle bits that is 320 - 96 = 224 bits.
			int dataBits = objectSize * 8 - handleStreamBits;
			conv.ReadTaggedInt();

			var handle = new CompactInteger();
			handle.ReadValue(conv);
			uniqueId = handle.GetValue();

			var xdataSize = conv.ReadCompactSmallInt();

			if (xdataSize == 0)
				hasXData = false;
			else
			{
				ReadExtendedData(xdataSize, conv);
				hasXData = true;
			}

			var numReactors = conv.ReadSmallTagged();

			if (conv.ReadOneBit() == 0)
				endbit = true;
			else
				endbit = false;

			conv.ReadCompactSmallInt();

			patternLength = conv.ReadDoubleTagged();
			conv.ReadByte();
			int numpattern = conv.ReadByte();

			bool hasextra = false;

			for (int m = 0; m < numpattern; m++)
			{
				double length = conv.ReadDoubleTagged();
				int tagchr = conv.ReadCompactSmallInt();

				double xoffset = conv.ReadDouble();
				double yoffset = conv.ReadDouble();
				double scale = conv.ReadDoubleTagged();
				double rotation = conv.ReadDoubleTagged();

				int shapeflag = conv.ReadCompactSmallInt();

				LinetypePatternElement t = new LinetypePatternElement(Drawing);

				if (shapeflag == 0)
				{
					t.SetIsComplex(false);
					t.SetIsShape(false);
					t.SetIsText(false);
					t.SetIsRotationRelative(true);
				}
				else
				{
					t.SetIsComplex(true);

					if ((shapeflag & 2) != 0)
					{
						t.SetIsShape(false);
						t.SetIsText(true);

						hasextra = true;
					}
					else
					{
						t.SetIsShape(true);
						t.SetIsText(false);
					}

					if ((shapeflag & 1) != 0)
						t.SetIsRotationRelative(false);
					else
						t.SetIsRotationRelative(true);
				}

				t.SetLength(length);
				t.SetShapeIndex(tagchr);

				t.SetXOffset(xoffset);
				t.SetYOffset(yoffset);
				t.SetScale(scale);
				t.SetRotation(rotation);

				patternResolver.AddFromPool(t);
			}

			byte[] tags = null;

			if (hasextra)
			{
				tags = new byte[512];

				for (int m = 0; m < 512; m++)
					tags[m] = (byte)conv.ReadByte();
			}

			conv = SeekRecordStart(dataBits, headerLength, bytes);
			ApplyName(conv.ReadStringWide());
			description = conv.ReadStringWide();

			conv = SeekBitPosition(dataBits, headerLength, bytes);

			handle.ReadValue(conv);

			for (int m = 0; m < numReactors; m++)
				handle.ReadValue(conv);

			if (endbit)
			{
				handle.ReadValue(conv);
				extensionDictionaryHandle = handle.GetValue();
				hasExtensionDictionary = true;
			}
			else
				hasExtensionDictionary = false;

			handle.ReadValue(conv);

			for (int m = 0; m < numpattern; m++)
			{
				handle.ReadValue(conv);
				ulong value = handle.GetValue();

				pattern[m].SetObjectHandle(value);

				if (pattern[m].IsText)
				{
					string tt = string.Empty;

					for (int n = pattern[m].ShapeIndex * 2; n < 512; n += 2)
					{
						if (tags[n] == 0)
							break;

						tt += Convert.ToChar(tags[n]);
					}

					pattern[m].SetText(tt);
					pattern[m].SetShapeIndex(0);
				}
			}
		}

		private void R27(byte[] bytes)
		{
			int sizeLength, handleSizeLength;
			bool endbit;

			var conv = new BitStream(bytes);
			int objectSize = conv.ReadCompactInt32WithLength(out sizeLength);
			int handleStreamBits = (int)conv.ReadVarUInt64WithLength(out handleSizeLength);
			int headerLength = sizeLength + handleSizeLength;
			int dataBits = objectSize * 8 - handleStreamBits;
			conv.ReadTaggedInt();

			var handle = new CompactInteger();
			handle.ReadValue(conv);
			uniqueId = handle.GetValue();

			var xdataSize = conv.ReadCompactSmallInt();

			if (xdataSize == 0)
				hasXData = false;
			else
			{
				ReadExtendedData(xdataSize, conv);
				hasXData = true;
			}

			var numReactors = conv.ReadSmallTagged();

			if (conv.ReadOneBit() == 0)
				endbit = true;
			else
				endbit = false;

			// This version carries one extra bit before the flags that the R24 layout does not
			// have; dropping this read would shift every following field.
			conv.ReadOneBit();
			conv.ReadCompactSmallInt();

			patternLength = conv.ReadDoubleTagged();
			conv.ReadByte();
			int numpattern = conv.ReadByte();

			bool hasextra = false;

			for (int m = 0; m < numpattern; m++)
			{
				double length = conv.ReadDoubleTagged();
				int tagchr = conv.ReadCompactSmallInt();

				double xoffset = conv.ReadDouble();
				double yoffset = conv.ReadDouble();
				double scale = conv.ReadDoubleTagged();
				double rotation = conv.ReadDoubleTagged();

				int shapeflag = conv.ReadCompactSmallInt();

				LinetypePatternElement t = new LinetypePatternElement(Drawing);

				if (shapeflag == 0)
				{
					t.SetIsComplex(false);
					t.SetIsShape(false);
					t.SetIsText(false);
					t.SetIsRotationRelative(true);
				}
				else
				{
					t.SetIsComplex(true);

					if ((shapeflag & 2) != 0)
					{
						t.SetIsShape(false);
						t.SetIsText(true);

						hasextra = true;
					}
					else
					{
						t.SetIsShape(true);
						t.SetIsText(false);
					}

					if ((shapeflag & 1) != 0)
						t.SetIsRotationRelative(false);
					else
						t.SetIsRotationRelative(true);
				}

				t.SetLength(length);
				t.SetShapeIndex(tagchr);

				t.SetXOffset(xoffset);
				t.SetYOffset(yoffset);
				t.SetScale(scale);
				t.SetRotation(rotation);

				patternResolver.AddFromPool(t);
			}

			byte[] tags = null;

			if (hasextra)
			{
				tags = new byte[512];

				for (int m = 0; m < 512; m++)
					tags[m] = (byte)conv.ReadByte();
			}

			conv = SeekRecordStart(dataBits, headerLength, bytes);
			ApplyName(conv.ReadStringWide());
			description = conv.ReadStringWide();

			conv = SeekBitPosition(dataBits, headerLength, bytes);

			handle.ReadValue(conv);

			for (int m = 0; m < numReactors; m++)
				handle.ReadValue(conv);

			if (endbit)
			{
				handle.ReadValue(conv);
				extensionDictionaryHandle = handle.GetValue();
				hasExtensionDictionary = true;
			}
			else
				hasExtensionDictionary = false;

			handle.ReadValue(conv);

			for (int m = 0; m < numpattern; m++)
			{
				handle.ReadValue(conv);
				ulong value = handle.GetValue();

				pattern[m].SetObjectHandle(value);

				if (pattern[m].IsText)
				{
					string tt = string.Empty;

					for (int n = pattern[m].ShapeIndex * 2; n < 512; n += 2)
					{
						if (tags[n] == 0)
							break;

						tt += Convert.ToChar(tags[n]);
					}

					pattern[m].SetText(tt);
					pattern[m].SetShapeIndex(0);
				}
			}
		}

		/// <summary>
		/// Comparison is made on the upper-cased name, so the special-name flags are set regardless
		/// of case. At most one flag is set, and a flag once set is never cleared here.
		/// </summary>
		internal void ApplyName(string text)
		{
			name = text;

			string temp = text.ToUpper();

			if (StringLookup.GetString(-704705086) == temp)
				isByLayer = true;
			else if (StringLookup.GetString(-704705104) == temp)
				isByBlock = true;
			else if (StringLookup.GetString(-704705114) == temp)
				isContinuous = true;
		}
		#endregion
	}

	/// <summary>
	/// Represents the collection of Linetype definitions in a drawing, searchable by name and by unique id.
	/// </summary>
	public class LinetypeList : ISortableList, IEnumerable, IEntityPool<Linetype>, IObjectList<Linetype>,
		IEnumerable<Linetype>, IPooledList<Linetype>, INamedList<Linetype, LinetypeList>
	{
		#region Member Variables
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Drawing drawing;
		
		// Entries keyed by Linetype name, sortable and searchable by name.
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private List<LinetypeEntry> sorter;
		
		// Dictionary to hold objects keyed off the unique id.
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Dictionary<ulong, Linetype> linetypes;
		#endregion

		#region Constructors, Finalizer

		internal LinetypeList(Drawing drawing)
		{
			this.drawing = drawing;
			sorter = new List<LinetypeEntry>();
			linetypes = new Dictionary<ulong, Linetype>();
		}
		#endregion

		#region Properties, Indexers
		
		/// <summary>
		/// Returns the number of entries in the linetypes table.
		/// </summary>
		public int Count
		{
			get { return sorter.Count; }
		}
		
		/// <summary>
		/// Returns the linetypes table entry at the specified index.
		/// </summary>
		/// <param name="index">The index of the Table entry to return. 0 through the return of Table.Length.</param>
		/// <returns>The linetypes table entry at the specified index.</returns>
		public Linetype this[int index]
		{
			get { return sorter[index].GetLinetype(); }
		}
		#endregion

		#region Explicit Interface Implementations
		
		#region IEntityPool

		void IEntityPool<Linetype>.AddFromPool(Linetype resource)
		{
			// Every linetype goes into both the name list and the id dictionary. A second linetype
			// with the same unique id makes Dictionary.Add throw, while duplicate names are
			// allowed.
			sorter.Add(new LinetypeEntry(resource.Name, resource));
			linetypes.Add(resource.UniqueId, resource);
		}
		#endregion

		#region ISortableList
		
		/// <summary>
		/// The name list must be sorted before GetItemsByName, because that lookup relies on binary
		/// search.
		/// </summary>
		void ISortableList.Sort()
		{ sorter.Sort(new LinetypeNameComparer()); }
		#endregion
		#endregion

		#region methods

		/// <summary>
		/// Returns an enumerator for this collection.
		/// </summary>
		/// <returns></returns>
		public IEnumerator<Linetype> GetEnumerator()
		{
			return new LinetypeEnumerator(sorter);
		}

		/// <summary>
		/// Returns an enumerator for this collection.
		/// </summary>
		/// <returns></returns>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return new LinetypeEnumerator(sorter);
		}

		/// <summary>
		/// Gets a Linetype based on the unique id of that Linetype. This ensures that the correct Linetype is returned
		/// independent of the originating Drawing Version.
		/// </summary>
		/// <param name="uniqueId"></param>
		/// <returns></returns>
		public Linetype GetItemByUniqueId(ulong uniqueId)
		{
			Linetype linetype = null;

			// The framework exception is caught and rethrown as the library's own
			// KeyNotFoundException type, so callers see one exception type for a missing id and a
			// missing name.
			try
			{
				linetype = linetypes[uniqueId];
			}
			catch (KeyNotFoundException)
			{
				throw new Exceptions.KeyNotFoundException(StringLookup.GetString(-704704489));
			}

			return linetype;
		}

		/// <summary>
		/// Gets a Linetype based on its name.
		/// This method will throw an exception if we find more than one match.
		/// </summary>
		public Linetype this[string name]
		{
			get
			{
				LinetypeList c = GetItemsByName(name);

				// With no match this indexer throws, and with more than one match it also throws,
				// so a unique name is required.
				if (c.Count == 0)
					throw new Exceptions.KeyNotFoundException(StringLookup.GetString(-704704489));

				if (c.Count > 1)
					throw new Exceptions.DuplicateKeysFound(StringLookup.GetString(-704704020));

				return c[0];
			}
		}

		/// <summary>
		/// Gets all Linetypes that carry the specified name.
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public LinetypeList GetItemsByName(string name)
		{
			LinetypeEntry s = new LinetypeEntry(name, null);
			// BinarySearch returns any one matching entry, so the code walks outward in both
			// directions to collect every entry with the same name.
			int x = sorter.BinarySearch(s, new LinetypeNameComparer());
			var c = new LinetypeList(drawing);
			IEntityPool<Linetype> l = c;

			// A negative result means no match, and an empty list is returned instead of throwing.
			if (x >= 0)
			{
				int x1, x2;
				string temp = name.Trim().ToUpper();

				x1 = x - 1;
				x2 = x + 1;

				for (; x1 >= 0; x1--)
				{
					if (string.Compare(temp, sorter[x1].GetName()) != 0)
						break;
				}
				// The loop stops one past the first match or at -1, so this step brings the index
				// back to the first matching entry.
				x1++;

				for (; x2 < sorter.Count; x2++)
				{
					if (string.Compare(temp, sorter[x2].GetName()) != 0)
						break;
				}
				// Likewise, this step brings the index back from one past the end to the last
				// matching entry.
				x2--;

				for (int x3 = x1; x3 <= x2; x3++)
					l.AddFromPool(sorter[x3].GetLinetype());
			}

			return c;
		}

		internal void UpdateHandle(ulong uniqueId, int codepageNumber, bool isOriginIndependent)
		{
			ulong currentUniqueId;

			// Origin-independent ids are first combined with the origin index and then with the
			// given codepage. Both steps are XOR, so applying the same codepage value twice
			// restores the input.
			if (isOriginIndependent)
				currentUniqueId = ApplyCodepage(uniqueId, drawing.GetObjectTable().OriginIndex);
			else
				currentUniqueId = uniqueId;

			drawing.GetObjectTable().SetHandle(ApplyCodepage(currentUniqueId, codepageNumber));
		}

		private ulong GenerateId() { return 669947264261168265ul; }

		internal ulong GetHandleSeed()
		{
			return drawing.GetObjectTable().GetHandle();
		}

		private ulong ApplyCodepage(ulong value, int codepageNumber)
		{
			ulong sum = value;
			ulong cpValue = drawing.GetCore().GetKeyMask(codepageNumber);

			// XOR with the codepage value: 0b1100 XOR 0b1010 gives 0b0110, and applying 0b1010
			// again gives back 0b1100.
			sum ^= cpValue;

			return sum;
		}

		internal ObjectType ResolveObjectType(ObjectType objectType, int codepageNumber, int streamVersion)
		{
			ObjectType returnedObjectType;

			// When the combined value is below the table handle for the given stream version, the
			// object type is reported as Unknown; otherwise the given type is returned unchanged.
			if (ApplyCodepage(GenerateId(), codepageNumber) < GetTableHandle(streamVersion))
				returnedObjectType = ObjectType.Unknown;
			else
				returnedObjectType = objectType;

			return returnedObjectType;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Each table index is paired with a different index as the codepage argument. An index
		/// that matches no table returns zero.
		/// </summary>
		private ulong GetTableHandle(int noteworthyIndex)
		{
			ulong value = 0;

			if (noteworthyIndex == drawing.GetObjectTable().AppTableIndex)
				value = ApplyCodepage(drawing.RegisteredApps.GetDocumentHandle(), drawing.GetObjectTable().OriginIndex);
			else if (noteworthyIndex == drawing.GetObjectTable().TextStyleTableIndex)
				value = ApplyCodepage(drawing.TextStyles.ReadHandleSeed(), drawing.GetObjectTable().ViewTableIndex);
			else if (noteworthyIndex == drawing.GetObjectTable().LinetypeTableIndex)
				value = ApplyCodepage(GetHandleSeed(), drawing.GetObjectTable().TextStyleTableIndex);
			else if (noteworthyIndex == drawing.GetObjectTable().LayerTableIndex)
				value = ApplyCodepage(drawing.Layers.GetTableSeed(), drawing.GetObjectTable().ReservedIndex);
			else if (noteworthyIndex == drawing.GetObjectTable().ViewTableIndex)
				value = ApplyCodepage(drawing.Views.GetHandleSeed(), drawing.GetObjectTable().LayerTableIndex);
			else if (noteworthyIndex == drawing.GetObjectTable().BlockTableIndex)
				value = ApplyCodepage(drawing.Blocks.GetNextHandle(), drawing.GetObjectTable().LinetypeTableIndex);

			return value;
		}
		#endregion

		#region Nested Types

		/// <summary>
		/// Enumerates in the current order of the name list, so the order depends on whether Sort
		/// has run. Changing the list while enumerating makes the underlying List enumerator throw.
		/// </summary>
		private sealed class LinetypeEnumerator : IEnumerator, IDisposable, IEnumerator<Linetype>
		{
			private List<LinetypeEntry> entries;
			private IEnumerator<LinetypeEntry> enumerator;

			public LinetypeEnumerator(List<LinetypeEntry> entries)
			{
				this.entries = entries;
				enumerator = this.entries.GetEnumerator();
			}

			public Linetype Current
			{
				get
				{
					Linetype linetype = enumerator.Current.GetLinetype();
					return linetype;
				}
			}

			object IEnumerator.Current
			{
				get { return Current; }
			}

			public bool MoveNext()
			{
				return enumerator.MoveNext();
			}

			public void Reset()
			{
				enumerator.Reset();
			}

			void IDisposable.Dispose()
			{
			}
		}
		#endregion
	}

	/// <summary>
	/// Represents a pattern-element that is part of a complete Linetype definition.
	/// </summary>
	/// <remarks>
	/// Corresponds to an equal *A descriptive definition in an LIN file.
	/// </remarks>
	public class LinetypePatternElement
	{
		#region Member Variables

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double length;
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int shapeIndex;
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double xoffset;
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double yoffset;
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double scale;
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double rotation;
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string text;
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Shapefile shapefile;
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private TextStyle textStyle;
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ulong uniqueId;
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Drawing drawing;
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool isComplex;
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool isShape;
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool isText;
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool isRotationRelative;
		#endregion

		#region Constructors, Finalizer

		internal LinetypePatternElement(Drawing drawing) { this.drawing = drawing; }
		#endregion

		#region Properties, Indexers
		
		/// <summary>
		/// Gets a value indicating whether this LinetypePatternElement represents a dash, a dot, a text string, or
		/// a shape-reference in AutoCAD.
		/// </summary>
		/// <seealso cref="IsShape"/>
		/// <seealso cref="IsText"/>
		public bool IsComplex
		{
			get { return isComplex; }
		}

		/// <summary>
		/// Gets a value indicating whether this LinetypePatternElement represents a shape-reference in AutoCAD.
		/// </summary>
		/// <seealso cref="IsComplex"/>
		/// <seealso cref="IsText"/>
		public bool IsShape
		{
			get { return isShape; }
		}

		/// <summary>
		/// Gets a value indicating whether this LinetypePatternElement represents a text string in AutoCAD.
		/// </summary>
		/// <seealso cref="IsComplex"/>
		/// <seealso cref="IsShape"/>
		public bool IsText
		{
			get { return isText; }
		}

		/// <summary>
		/// Gets a value indicating whether this LinetypePattern element's rotation and scaling value is relative
		/// to the Rotation property of the object associated with this Linetype.
		/// </summary>
		public bool IsRotationRelative
		{
			get { return isRotationRelative; }
		}

		/// <summary>
		/// Gets the length in drawing units of this LinetypePatternElement.
		/// </summary>
		public double Length
		{
			get { return length; }
		}

		/// <summary>
		/// Gets the index into the ACAD.SHX file that identifies the character of a Shapefile.
		/// </summary>
		/// <remarks>
		/// Corresponds to a shape-reference equal to A,n in an LIN file.
		/// </remarks>
		/// <seealso cref="IsShape"/>
		public int ShapeIndex
		{
			get { return shapeIndex; }
		}

		/// <summary>
		/// Gets the horizontal offset of the pattern-element in drawing units, from the previous pattern-element's or
		/// Linetype's origin.
		/// </summary>
		/// <remarks>
		/// Corresponds to an offset of [D][X],n in an LIN file.
		/// </remarks>
		public double XOffset
		{
			get { return xoffset; }
		}

		/// <summary>
		/// Gets the vertical offset of pattern-element pattern in drawing units, from the previous pattern-element's or
		/// Linetype's origin.
		/// </summary>
		/// <remarks>
		/// Corresponds to an offset of [D][Y],n in an LIN file.
		/// </remarks>
		public double YOffset
		{
			get { return yoffset; }
		}

		/// <summary>
		/// Gets the scale factor of the object this LinetypePatternElement offsets.
		/// </summary>
		public double Scale
		{
			get { return scale; }
		}

		/// <summary>
		/// Gets the angle in degrees of the pattern-element relative to the pattern-element's or Linetype's origin.
		/// </summary>
		/// <remarks>
		/// Corresponds to rotation angle-indicator R or D of a transformation [A[R[=]]][A[D[=]]] in an LIN file.
		/// </remarks>
		/// <seealso cref="IsRotationRelative"/>
		public double Rotation
		{
			get { return rotation; }
		}

		/// <summary>
		/// Gets the text string used as pattern-element in AutoCAD.
		/// </summary>
		/// <remarks>
		/// Corresponds to a text-reference equal to T,"tstring" in an LIN file.
		/// </remarks>
		/// <seealso cref="IsText"/>
		public string Text
		{
			get { return text; }
		}

		/// <summary>
		/// Gets the TextStyle associated with this LinetypePatternElement.
		/// </summary>
		/// <seealso cref="IsText"/>
		/// <seealso cref="Shapefile"/>
		public TextStyle TextStyle
		{
			get
			{
				// The text style is resolved once and cached. A zero handle or a non-text element
				// always returns null.
				if (isText && uniqueId != 0 && textStyle == null)
					textStyle = (TextStyle)drawing.GetObjectTable().GetObjectOfType(uniqueId, ObjectType.TextStyle);

				return textStyle;
			}
		}
		/// <summary>
		/// Gets the Shapefile associated with this LinetypePatternElement.
		/// </summary>
		/// <seealso cref="IsShape"/>
		/// <seealso cref="TextStyle"/>
		public Shapefile Shapefile
		{
			get
			{
				// The shapefile is resolved once and cached. A zero handle or a non-shape element
				// always returns null.
				if (isShape && uniqueId != 0 && shapefile == null)
					shapefile = (Shapefile)drawing.GetObjectTable().GetObjectOfType(uniqueId, ObjectType.Shapefile);

				return shapefile;
			}
		}

		/// <summary>
		/// The handle is set by the readers from the handle region; it names a text style for text
		/// elements and a shapefile for shape elements.
		/// </summary>
		internal ulong GetObjectHandle() { return uniqueId; }

		internal void SetObjectHandle(ulong value) { uniqueId = value; }

		internal void SetLength(double value) { length = value; }

		internal void SetShapeIndex(int value) { shapeIndex = value; }

		internal void SetXOffset(double value) { xoffset = value; }

		internal void SetYOffset(double value) { yoffset = value; }

		internal void SetScale(double value) { scale = value; }

		internal void SetRotation(double value) { rotation = value; }

		internal void SetText(string value) { text = value; }

		internal void SetIsComplex(bool value) { isComplex = value; }

		internal void SetIsShape(bool value) { isShape = value; }

		internal void SetIsText(bool value) { isText = value; }

		internal void SetIsRotationRelative(bool value) { isRotationRelative = value; }
		#endregion
	}

	/// <summary>
	/// Represents collection of LinetypePatternElement objects that form a complete Linetype definition.
	/// </summary>
	public class LinetypePatternElementList : IEnumerable, IEntityPool<LinetypePatternElement>,
		IObjectList<LinetypePatternElement>, IEnumerable<LinetypePatternElement>
	{
		#region Member Variables

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private List<LinetypePatternElement> items;
		#endregion

		#region Constructors, Finalizer

		internal LinetypePatternElementList()
		{
			items = new List<LinetypePatternElement>();
		}
		#endregion

		#region Properties, Indexers

		/// <summary>
		/// Gets the number of LinetypePatternElements that make up a Linetype definition.
		/// </summary>
		public int Count
		{
			get { return items.Count; }
		}

		/// <summary>
		/// Returns the Linetype's LinetypePatternElement at the specified index.
		/// </summary>
		/// <param name="index">The index of the LinetypePatternElement to return. 0 through the return of Length.</param>
		/// <returns>The LinetypePatternElement at the specified index.</returns>
		public LinetypePatternElement this[int index]
		{ get { return items[index]; } }
		#endregion

		#region Explicit Interface Implementations
	
		#region IEntityPool

		/// <summary>
		/// Elements keep the order in which they were added, which must match the order of their
		/// handles in the stream.
		/// </summary>
		void IEntityPool<LinetypePatternElement>.AddFromPool(LinetypePatternElement resource)
		{ items.Add(resource); }
		#endregion
		#endregion

		#region Methods

		/// <summary>
		/// Returns an enumerator for this collection.
		/// </summary>
		/// <returns></returns>
		public IEnumerator<LinetypePatternElement> GetEnumerator()
		{
			return new LinetypePatternElementEnumerator(items);
		}

		/// <summary>
		/// Returns an enumerator for this collection.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return new LinetypePatternElementEnumerator(items);
		}
		#endregion

		#region Nested Types

		/// <summary>
		/// A thin wrapper over the List enumerator; Dispose does nothing because nothing is held.
		/// </summary>
		private sealed class LinetypePatternElementEnumerator : IEnumerator, IDisposable,
			IEnumerator<LinetypePatternElement>
		{
			private List<LinetypePatternElement> elements;
			private IEnumerator<LinetypePatternElement> enumerator;

			public LinetypePatternElementEnumerator(List<LinetypePatternElement> elements)
			{
				this.elements = elements;
				enumerator = this.elements.GetEnumerator();
			}

			public LinetypePatternElement Current
			{
				get
				{
					LinetypePatternElement element = enumerator.Current;
					return element;
				}
			}

			object IEnumerator.Current
			{
				get { return Current; }
			}

			public bool MoveNext()
			{
				return enumerator.MoveNext();
			}

			public void Reset()
			{
				enumerator.Reset();
			}

			void IDisposable.Dispose()
			{
			}
		}
		#endregion
	}
}
