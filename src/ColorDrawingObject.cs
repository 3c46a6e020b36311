/*
 * Decodes a color object record from raw bytes and keeps the resulting Color, which GetColor and
 * SetColor read and replace. ReadFromBytes picks a reader by file version; for any other version
 * nothing is read and every field keeps its value. Each reader walks a BitStream in one order:
 * header values, the handle kept as uniqueId, extended data, the reactor count, the dictionary
 * flag, the color with any names, then handles. From R21 on, names and handles come from fresh
 * streams that SeekRecordStart and SeekBitPosition build from the header's bitSize and
 * prefixLength.
 */
using PelvoLix.Zaldezo;
using System.Diagnostics;

internal sealed class ColorDrawingObject : DrawingObject
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color color;

	public ColorDrawingObject(Drawing drawing)
		: base(drawing)
	{
		// The constructor reads nothing, so color keeps its default until SetColor or
		// ReadFromBytes runs.
		base.objectKind = ObjectType.DbColor;
	}

	public Color GetColor()
	{
		return color;
	}

	public void SetColor(Color value)
	{
		color = value;
	}

	internal override void ReadFromBytes(byte[] data, FileVersion version)
	{
		if (version == FileVersion.R18)
		{
			ReadR18(data);
		}
		else if (version == FileVersion.R21)
		{
			ReadR21(data);
		}
		else if (version == FileVersion.R24)
		{
			ReadR24(data);
		}
		else if (version == FileVersion.R27)
		{
			ReadR27(data);
		}
	}

	private void ReadR18(byte[] data)
	{
		BitStream stream = new BitStream(data);
		// These three header values are only skipped here; R21 keeps the third as bitSize.
		stream.ReadCompactInt32();
		stream.ReadCompactSmallInt();
		stream.ReadInt32();
		CompactInteger handle = new CompactInteger();
		handle.ReadValue(stream);
		uniqueId = handle.GetValue();
		// Zero means no extended data; any other size is handed to ReadExtendedData along with the
		// stream.
		int extendedDataSize = stream.ReadCompactSmallInt();
		if (extendedDataSize == 0)
		{
			hasXData = false;
		}
		else
		{
			ReadExtendedData(extendedDataSize, stream);
			hasXData = true;
		}
		int reactorCount = stream.ReadSmallTagged();
		bool hasDictionary;
		// The flag is inverted: a 0 bit means an extension dictionary handle ends the record, a 1
		// bit means there is none.
		if (stream.ReadOneBit() == 0)
		{
			hasDictionary = true;
		}
		else
		{
			hasDictionary = false;
		}
		color = new Color();
		color.ReadFrom(stream);
		if (color.IsNamedColor)
		{
			string colorName = string.Empty;
			string bookName = string.Empty;
			// Bit 1 of the name flags marks a color name and bit 2 a book name, read in that
			// order; a missing name stays empty, and SetNames takes the book name first.
			if ((color.GetNameFlags() & 1) != 0)
			{
				colorName = stream.ReadString();
			}
			if ((color.GetNameFlags() & 2) != 0)
			{
				bookName = stream.ReadString();
			}
			color.SetNames(bookName, colorName);
		}
		// This handle and one per reactor are read only to advance the stream, reusing the same
		// CompactInteger; only the dictionary handle is kept.
		handle.ReadValue(stream);
		for (int i = 0; i < reactorCount; i++)
		{
			handle.ReadValue(stream);
		}
		if (hasDictionary)
		{
			handle.ReadValue(stream);
			extensionDictionaryHandle = handle.GetValue();
			hasExtensionDictionary = true;
		}
		else
		{
			hasExtensionDictionary = false;
		}
	}

	private void ReadR21(byte[] data)
	{
		BitStream stream = new BitStream(data);
		int prefixLength;
		// R21 keeps the length of the first header value as prefixLength and the third value as
		// bitSize for the two seeks below.
		stream.ReadCompactInt32WithLength(out prefixLength);
		stream.ReadCompactSmallInt();
		int bitSize = stream.ReadInt32();
		CompactInteger handle = new CompactInteger();
		handle.ReadValue(stream);
		uniqueId = handle.GetValue();
		int extendedDataSize = stream.ReadCompactSmallInt();
		if (extendedDataSize == 0)
		{
			hasXData = false;
		}
		else
		{
			ReadExtendedData(extendedDataSize, stream);
			hasXData = true;
		}
		int reactorCount = stream.ReadSmallTagged();
		bool hasDictionary;
		if (stream.ReadOneBit() == 0)
		{
			hasDictionary = true;
		}
		else
		{
			hasDictionary = false;
		}
		color = new Color();
		color.ReadFrom(stream);
		// Names are read as wide strings from the stream SeekRecordStart returns, not from where
		// the color ended, so this seek must sit between the color and the names; the handles then
		// come from a third stream.
		stream = SeekRecordStart(bitSize, prefixLength, data);
		if (color.IsNamedColor)
		{
			string colorName = string.Empty;
			string bookName = string.Empty;
			if ((color.GetNameFlags() & 1) != 0)
			{
				colorName = stream.ReadStringWide();
			}
			if ((color.GetNameFlags() & 2) != 0)
			{
				bookName = stream.ReadStringWide();
			}
			color.SetNames(bookName, colorName);
		}
		stream = SeekBitPosition(bitSize, prefixLength, data);
		handle.ReadValue(stream);
		for (int i = 0; i < reactorCount; i++)
		{
			handle.ReadValue(stream);
		}
		if (hasDictionary)
		{
			handle.ReadValue(stream);
			extensionDictionaryHandle = handle.GetValue();
			hasExtensionDictionary = true;
		}
		else
		{
			hasExtensionDictionary = false;
		}
	}

	private void ReadR24(byte[] data)
	{
		BitStream stream = new BitStream(data);
		int sizeLength;
		int objectSize = stream.ReadCompactInt32WithLength(out sizeLength);
		int handleBitsLength;
		int handleBits = (int)stream.ReadVarUInt64WithLength(out handleBitsLength);
		// bitSize is the object size in bytes times eight minus the handle bit count, so 40 bytes
		// and 64 handle bits give 256; prefixLength adds the lengths reported for both header
		// values.
		int prefixLength = sizeLength + handleBitsLength;
		int bitSize = objectSize * 8 - handleBits;
		stream.ReadTaggedInt();
		CompactInteger handle = new CompactInteger();
		handle.ReadValue(stream);
		uniqueId = handle.GetValue();
		int extendedDataSize = stream.ReadCompactSmallInt();
		if (extendedDataSize == 0)
		{
			hasXData = false;
		}
		else
		{
			ReadExtendedData(extendedDataSize, stream);
			hasXData = true;
		}
		int reactorCount = stream.ReadSmallTagged();
		bool hasDictionary;
		if (stream.ReadOneBit() == 0)
		{
			hasDictionary = true;
		}
		else
		{
			hasDictionary = false;
		}
		color = new Color();
		color.ReadFrom(stream);
		stream = SeekRecordStart(bitSize, prefixLength, data);
		if (color.IsNamedColor)
		{
			string colorName = string.Empty;
			string bookName = string.Empty;
			if ((color.GetNameFlags() & 1) != 0)
			{
				colorName = stream.ReadStringWide();
			}
			if ((color.GetNameFlags() & 2) != 0)
			{
				bookName = stream.ReadStringWide();
			}
			color.SetNames(bookName, colorName);
		}
		stream = SeekBitPosition(bitSize, prefixLength, data);
		handle.ReadValue(stream);
		for (int i = 0; i < reactorCount; i++)
		{
			handle.ReadValue(stream);
		}
		if (hasDictionary)
		{
			handle.ReadValue(stream);
			extensionDictionaryHandle = handle.GetValue();
			hasExtensionDictionary = true;
		}
		else
		{
			hasExtensionDictionary = false;
		}
	}

	private void ReadR27(byte[] data)
	{
		BitStream stream = new BitStream(data);
		int sizeLength;
		int objectSize = stream.ReadCompactInt32WithLength(out sizeLength);
		int handleBitsLength;
		int handleBits = (int)stream.ReadVarUInt64WithLength(out handleBitsLength);
		int prefixLength = sizeLength + handleBitsLength;
		int bitSize = objectSize * 8 - handleBits;
		stream.ReadTaggedInt();
		CompactInteger handle = new CompactInteger();
		handle.ReadValue(stream);
		uniqueId = handle.GetValue();
		int extendedDataSize = stream.ReadCompactSmallInt();
		if (extendedDataSize == 0)
		{
			hasXData = false;
		}
		else
		{
			ReadExtendedData(extendedDataSize, stream);
			hasXData = true;
		}
		int reactorCount = stream.ReadSmallTagged();
		bool hasDictionary;
		if (stream.ReadOneBit() == 0)
		{
			hasDictionary = true;
		}
		else
		{
			hasDictionary = false;
		}
		// R27 differs from R24 only in this extra bit before the color, which is read and
		// discarded.
		stream.ReadOneBit();
		color = new Color();
		color.ReadFrom(stream);
		stream = SeekRecordStart(bitSize, prefixLength, data);
		if (color.IsNamedColor)
		{
			string colorName = string.Empty;
			string bookName = string.Empty;
			if ((color.GetNameFlags() & 1) != 0)
			{
				colorName = stream.ReadStringWide();
			}
			if ((color.GetNameFlags() & 2) != 0)
			{
				bookName = stream.ReadStringWide();
			}
			color.SetNames(bookName, colorName);
		}
		stream = SeekBitPosition(bitSize, prefixLength, data);
		handle.ReadValue(stream);
		for (int i = 0; i < reactorCount; i++)
		{
			handle.ReadValue(stream);
		}
		if (hasDictionary)
		{
			handle.ReadValue(stream);
			extensionDictionaryHandle = handle.GetValue();
			hasExtensionDictionary = true;
		}
		else
		{
			hasExtensionDictionary = false;
		}
	}
}
