/// <summary>
/// Reads a symbol-table object into a list of handles for five file formats. ReadFromBytes picks a
/// parser by version. Each parser walks the header to set uniqueId, the extended-data flag and a
/// handle count, then jumps to the handle data, skips the leading handles and collects that many
/// handles. R24 and R27 work out the handle-data position from a size pair instead of a stored bit
/// size.
/// </summary>
sealed class HandleListObject : PelvoLix.Zaldezo.DrawingObject
{
	/// <summary>
	/// Null until a supported version has been parsed; each parse assigns a fresh list.
	/// </summary>
	private System.Collections.Generic.List<ulong> handles;

	public HandleListObject(PelvoLix.Zaldezo.Drawing drawing)
		: base(drawing)
	{
		objectKind = PelvoLix.Zaldezo.ObjectType.SymbolTable;
	}

	public System.Collections.Generic.List<ulong> GetHandles()
	{
		return handles;
	}

	/// <summary>
	/// Versions other than R15, R18, R21, R24 and R27 leave every field unchanged.
	/// </summary>
	internal override void ReadFromBytes(byte[] data, PelvoLix.Zaldezo.FileVersion version)
	{
		if (version == PelvoLix.Zaldezo.FileVersion.R15)
		{
			ReadR15(data);
			return;
		}
		if (version == PelvoLix.Zaldezo.FileVersion.R18)
		{
			ReadR18(data);
			return;
		}
		if (version == PelvoLix.Zaldezo.FileVersion.R21)
		{
			ReadR21(data);
			return;
		}
		if (version == PelvoLix.Zaldezo.FileVersion.R24)
		{
			ReadR24(data);
			return;
		}
		if (version == PelvoLix.Zaldezo.FileVersion.R27)
		{
			ReadR27(data);
		}
	}

	private void ReadR15(byte[] data)
	{
		int bitSize;
		int extendedSize;
		int handleCount;
		CompactInteger value;
		int i;
		BitStream stream = new BitStream(data);
		int headerLength;
		// headerLength is the byte length of the size field; bitSize, read next, counts bits from
		// that point.
		stream.ReadCompactInt32WithLength(out headerLength);
		stream.ReadCompactSmallInt();
		bitSize = stream.ReadInt32();
		value = new CompactInteger();
		value.ReadValue(stream);
		// uniqueId and hasXData belong to the base object and are set here from the header.
		uniqueId = value.GetValue();
		extendedSize = stream.ReadCompactSmallInt();
		// A size of zero means there is no extended data; otherwise ReadExtendedData consumes it
		// from the same stream.
		if (extendedSize == 0)
		{
			hasXData = false;
		}
		else
		{
			ReadExtendedData(extendedSize, stream);
			hasXData = true;
		}
		// This value is read only to reach the handle count.
		stream.ReadSmallTagged();
		handleCount = stream.ReadSmallTagged();
		// Later reads use the stream that SeekBitPosition returns for bitSize and headerLength,
		// not the header stream.
		stream = SeekBitPosition(bitSize, headerLength, data);
		// In R15, two handles come before the list.
		value.ReadValue(stream);
		value.ReadValue(stream);
		handles = new System.Collections.Generic.List<ulong>();
		// A count of 0 gives an empty list rather than null.
		for (i = 0; i < handleCount; i++)
		{
			value.ReadValue(stream);
			handles.Add(value.GetValue());
		}
	}

	private void ReadR18(byte[] data)
	{
		int bitSize;
		int extendedSize;
		int handleCount;
		CompactInteger value;
		int i;
		bool readExtraHandle;
		BitStream stream = new BitStream(data);
		int headerLength;
		stream.ReadCompactInt32WithLength(out headerLength);
		stream.ReadCompactSmallInt();
		bitSize = stream.ReadInt32();
		value = new CompactInteger();
		value.ReadValue(stream);
		uniqueId = value.GetValue();
		extendedSize = stream.ReadCompactSmallInt();
		if (extendedSize == 0)
		{
			hasXData = false;
		}
		else
		{
			ReadExtendedData(extendedSize, stream);
			hasXData = true;
		}
		stream.ReadSmallTagged();
		// A zero bit means an extra handle lies between the first handle and the list.
		if (stream.ReadOneBit() == 0)
		{
			readExtraHandle = true;
		}
		else
		{
			readExtraHandle = false;
		}
		handleCount = stream.ReadSmallTagged();
		stream = SeekBitPosition(bitSize, headerLength, data);
		// In R18, one handle and the optional extra handle come before the list.
		value.ReadValue(stream);
		if (readExtraHandle)
		{
			value.ReadValue(stream);
		}
		handles = new System.Collections.Generic.List<ulong>();
		for (i = 0; i < handleCount; i++)
		{
			value.ReadValue(stream);
			handles.Add(value.GetValue());
		}
	}

	private void ReadR21(byte[] data)
	{
		int bitSize;
		int extendedSize;
		int handleCount;
		CompactInteger value;
		int i;
		bool readExtraHandle;
		BitStream stream = new BitStream(data);
		int headerLength;
		// R21 is parsed exactly as R18.
		stream.ReadCompactInt32WithLength(out headerLength);
		stream.ReadCompactSmallInt();
		bitSize = stream.ReadInt32();
		value = new CompactInteger();
		value.ReadValue(stream);
		uniqueId = value.GetValue();
		extendedSize = stream.ReadCompactSmallInt();
		if (extendedSize == 0)
		{
			hasXData = false;
		}
		else
		{
			ReadExtendedData(extendedSize, stream);
			hasXData = true;
		}
		stream.ReadSmallTagged();
		if (stream.ReadOneBit() == 0)
		{
			readExtraHandle = true;
		}
		else
		{
			readExtraHandle = false;
		}
		handleCount = stream.ReadSmallTagged();
		stream = SeekBitPosition(bitSize, headerLength, data);
		value.ReadValue(stream);
		if (readExtraHandle)
		{
			value.ReadValue(stream);
		}
		handles = new System.Collections.Generic.List<ulong>();
		for (i = 0; i < handleCount; i++)
		{
			value.ReadValue(stream);
			handles.Add(value.GetValue());
		}
	}

	private void ReadR24(byte[] data)
	{
		int bitSize;
		int extendedSize;
		int handleCount;
		CompactInteger value;
		int i;
		bool readExtraHandle;
		BitStream stream = new BitStream(data);
		int dataSize;
		int headerLength;
		dataSize = stream.ReadCompactInt32WithLength(out headerLength);
		int sizeLength;
		// The handle data lies bitSize = dataSize*8 - handleBits bits past dataOffset; for
		// example, dataSize 40 and handleBits 24 give 296 bits.
		int handleBits = (int)stream.ReadVarUInt64WithLength(out sizeLength);
		int dataOffset = headerLength + sizeLength;
		bitSize = dataSize * 8 - handleBits;
		// This tagged int takes the place of the type field and the stored bit size of earlier
		// formats.
		stream.ReadTaggedInt();
		value = new CompactInteger();
		value.ReadValue(stream);
		uniqueId = value.GetValue();
		extendedSize = stream.ReadCompactSmallInt();
		if (extendedSize == 0)
		{
			hasXData = false;
		}
		else
		{
			ReadExtendedData(extendedSize, stream);
			hasXData = true;
		}
		stream.ReadSmallTagged();
		if (stream.ReadOneBit() == 0)
		{
			readExtraHandle = true;
		}
		else
		{
			readExtraHandle = false;
		}
		handleCount = stream.ReadSmallTagged();
		stream = SeekBitPosition(bitSize, dataOffset, data);
		value.ReadValue(stream);
		if (readExtraHandle)
		{
			value.ReadValue(stream);
		}
		handles = new System.Collections.Generic.List<ulong>();
		for (i = 0; i < handleCount; i++)
		{
			value.ReadValue(stream);
			handles.Add(value.GetValue());
		}
	}

	private void ReadR27(byte[] data)
	{
		int bitSize;
		int extendedSize;
		int handleCount;
		CompactInteger value;
		int i;
		bool readExtraHandle;
		BitStream stream = new BitStream(data);
		int dataSize;
		int headerLength;
		dataSize = stream.ReadCompactInt32WithLength(out headerLength);
		int sizeLength;
		int handleBits = (int)stream.ReadVarUInt64WithLength(out sizeLength);
		int dataOffset = headerLength + sizeLength;
		bitSize = dataSize * 8 - handleBits;
		stream.ReadTaggedInt();
		value = new CompactInteger();
		value.ReadValue(stream);
		uniqueId = value.GetValue();
		extendedSize = stream.ReadCompactSmallInt();
		if (extendedSize == 0)
		{
			hasXData = false;
		}
		else
		{
			ReadExtendedData(extendedSize, stream);
			hasXData = true;
		}
		stream.ReadSmallTagged();
		if (stream.ReadOneBit() == 0)
		{
			readExtraHandle = true;
		}
		else
		{
			readExtraHandle = false;
		}
		// R27 has one extra bit before the count; otherwise it is parsed as R24.
		stream.ReadOneBit();
		handleCount = stream.ReadSmallTagged();
		stream = SeekBitPosition(bitSize, dataOffset, data);
		value.ReadValue(stream);
		if (readExtraHandle)
		{
			value.ReadValue(stream);
		}
		handles = new System.Collections.Generic.List<ulong>();
		for (i = 0; i < handleCount; i++)
		{
			value.ReadValue(stream);
			handles.Add(value.GetValue());
		}
	}
}
