/// <summary>
/// Steps through the entry handles stored in a table object of a drawing. Reset fetches the
/// object's bytes by handle and parses its header for the current file format to get the entry
/// count. It then leaves a bit stream positioned at the first entry handle. Each ReadNextHandle
/// call decodes one compact handle until the count is reached. SavePosition, RestorePosition and
/// Rewind move the stream and the index together, so they need Reset to have produced a stream
/// first; when the header's dependent flag is set, the stream is cleared and the count is zero.
/// </summary>
sealed class EntryCursor
{
	private PelvoLix.Zaldezo.Drawing drawing;
	private ulong tableHandle;
	private int count;
	private int index;
	/// <summary>
	/// Positioned at the next entry handle once Reset has run; null before Reset and after parsing
	/// a header whose dependent flag is set.
	/// </summary>
	private BitStream stream;
	/// <summary>
	/// Stream state captured at Reset, pointing at the first entry handle; Rewind returns the
	/// stream to this state.
	/// </summary>
	private SegmentHeader startState;

	public EntryCursor(PelvoLix.Zaldezo.Drawing drawing, ulong tableHandle)
	{
		this.drawing = drawing;
		this.tableHandle = tableHandle;
	}

	public int GetCount()
	{
		return count;
	}

	public int GetIndex()
	{
		return index;
	}

	public void Reset()
	{
		// Parsing replaces stream as a side effect, so the start state can only be captured after
		// this call.
		count = ReadEntryCount(tableHandle);
		index = 0;
		// A null stream leaves startState as it was; the count is then zero, so ReadNextHandle
		// fails on its first call.
		if (stream != null)
		{
			startState = stream.SaveState();
		}
	}

	public void Rewind()
	{
		stream.RestoreState(startState);
		index = 0;
	}

	public CursorState SavePosition()
	{
		// Index and stream state are saved together so that a restore never pairs an index with
		// the wrong handle offset.
		CursorState state = new CursorState(index, stream.SaveState());
		return state;
	}

	public void RestorePosition(CursorState state)
	{
		stream.RestoreState(state.GetPosition());
		index = state.GetIndex();
	}

	public ulong ReadNextHandle()
	{
		// With a count of 3, three calls succeed and the fourth throws; with a count of 0 the
		// first call throws.
		if (index == count)
		{
			throw new PelvoLix.Zaldezo.Exceptions.EntityDatabaseEOF();
		}
		// Each handle is decoded as a compact value from the shared stream, which advances the
		// stream past it.
		CompactInteger value = new CompactInteger();
		value.ReadValue(stream);
		index++;
		return value.GetValue();
	}

	private int ReadEntryCount(ulong handle)
	{
		int entryCount = 0;
		// The format version picks the header layout; any other version returns 0 and leaves
		// stream untouched.
		if (drawing.GetCore().dwgGetFileFormatVersion() == PelvoLix.Zaldezo.FileVersion.R18)
		{
			entryCount = ReadEntryCountR18(handle);
		}
		else if (drawing.GetCore().dwgGetFileFormatVersion() == PelvoLix.Zaldezo.FileVersion.R21)
		{
			entryCount = ReadEntryCountR21(handle);
		}
		else if (drawing.GetCore().dwgGetFileFormatVersion() == PelvoLix.Zaldezo.FileVersion.R24)
		{
			entryCount = ReadEntryCountR24(handle);
		}
		else if (drawing.GetCore().dwgGetFileFormatVersion() == PelvoLix.Zaldezo.FileVersion.R27)
		{
			entryCount = ReadEntryCountR27(handle);
		}
		return entryCount;
	}

	private int ReadEntryCountR18(ulong handle)
	{
		int entryCount;
		// The object's bytes come from the section map, keyed by the table handle.
		byte[] data = drawing.GetCore().dwgGetSectionMap().GetChunkData(handle);
		BitStream reader = new BitStream(data);
		int headerLength;
		// headerLength receives the byte length of the leading size field; the later jump to the
		// handle data is measured from there.
		reader.ReadCompactInt32WithLength(out headerLength);
		reader.ReadCompactSmallInt();
		// Bit offset of the handle data, counted from the end of the size field.
		int bitSize = reader.ReadInt32();
		// A single CompactInteger serves as a scratch reader for every handle that is skipped
		// below.
		CompactInteger value = new CompactInteger();
		value.ReadValue(reader);
		int extendedSize = reader.ReadCompactSmallInt();
		// Each extended-data block holds a handle, then extendedSize bytes that are skipped, then
		// the next size; a size of zero ends the list.
		if (extendedSize > 0)
		{
			do
			{
				value.ReadValue(reader);
				reader.SkipBytes(extendedSize);
				extendedSize = reader.ReadCompactSmallInt();
			}
			while (extendedSize != 0);
		}
		// Number of reactor handles to skip later in the handle data.
		int reactorCount = reader.ReadSmallTagged();
		bool readExtraHandle;
		// A zero bit means one extra handle follows the reactor handles.
		if (reader.ReadOneBit() == 0)
		{
			readExtraHandle = true;
		}
		else
		{
			readExtraHandle = false;
		}
		// The fields up to the dependent flag are read only to advance the stream.
		reader.ReadString();
		reader.ReadOneBit();
		reader.ReadCompactSmallInt();
		reader.ReadOneBit();
		reader.ReadOneBit();
		reader.ReadOneBit();
		int dependentFlag = reader.ReadOneBit();
		reader.ReadOneBit();
		reader.ReadOneBit();
		entryCount = 0;
		// The count and the handle stream are taken only when the flag is 0; otherwise stream is
		// cleared and 0 is returned.
		if (dependentFlag == 0)
		{
			entryCount = reader.ReadSmallTagged();
			// Jumps to the handle data, bitSize bits past the first headerLength bytes.
			reader = OpenStreamAt(bitSize, headerLength, data);
			// Skips one handle, then one per reactor, then the optional extra handle, then two
			// more, leaving the stream at the first entry handle.
			value.ReadValue(reader);
			for (int i = 0; i < reactorCount; i++)
			{
				value.ReadValue(reader);
			}
			if (readExtraHandle)
			{
				value.ReadValue(reader);
			}
			value.ReadValue(reader);
			value.ReadValue(reader);
			stream = reader;
		}
		else
		{
			stream = null;
		}
		return entryCount;
	}

	private int ReadEntryCountR21(ulong handle)
	{
		int entryCount;
		byte[] data = drawing.GetCore().dwgGetSectionMap().GetChunkData(handle);
		BitStream reader = new BitStream(data);
		int headerLength;
		reader.ReadCompactInt32WithLength(out headerLength);
		reader.ReadCompactSmallInt();
		int bitSize = reader.ReadInt32();
		CompactInteger value = new CompactInteger();
		value.ReadValue(reader);
		int extendedSize = reader.ReadCompactSmallInt();
		if (extendedSize > 0)
		{
			do
			{
				value.ReadValue(reader);
				reader.SkipBytes(extendedSize);
				extendedSize = reader.ReadCompactSmallInt();
			}
			while (extendedSize != 0);
		}
		int reactorCount = reader.ReadSmallTagged();
		bool readExtraHandle;
		if (reader.ReadOneBit() == 0)
		{
			readExtraHandle = true;
		}
		else
		{
			readExtraHandle = false;
		}
		// The layout matches R18, except that no string is read and fewer flag bits come before
		// the dependent flag.
		reader.ReadCompactSmallInt();
		reader.ReadOneBit();
		reader.ReadOneBit();
		int dependentFlag = reader.ReadOneBit();
		reader.ReadOneBit();
		reader.ReadOneBit();
		entryCount = 0;
		if (dependentFlag == 0)
		{
			entryCount = reader.ReadSmallTagged();
			reader = OpenStreamAt(bitSize, headerLength, data);
			value.ReadValue(reader);
			for (int i = 0; i < reactorCount; i++)
			{
				value.ReadValue(reader);
			}
			if (readExtraHandle)
			{
				value.ReadValue(reader);
			}
			value.ReadValue(reader);
			value.ReadValue(reader);
			stream = reader;
		}
		else
		{
			stream = null;
		}
		return entryCount;
	}

	private int ReadEntryCountR24(ulong handle)
	{
		int entryCount;
		byte[] data = drawing.GetCore().dwgGetSectionMap().GetChunkData(handle);
		BitStream reader = new BitStream(data);
		int dataSize, dataOffset, bitSize;
		CompactInteger value;
		int extendedSize, reactorCount;
		bool readExtraHandle;
		int dependentFlag, i, headerLength;
		// From R24 on, the size is followed by a variable-length handle bit count, and bitSize =
		// dataSize*8 - handleBits. For example, dataSize 100 and handleBits 64 give 736 bits; a
		// 2-byte size field and a 1-byte count make dataOffset 3.
		dataSize = reader.ReadCompactInt32WithLength(out headerLength);
		int sizeLength;
		int handleBits = (int)reader.ReadVarUInt64WithLength(out sizeLength);
		dataOffset = headerLength + sizeLength;
		bitSize = dataSize * 8 - handleBits;
		// This tagged int takes the place of the type field and the stored int32 bit size used up
		// to R21.
		reader.ReadTaggedInt();
		value = new CompactInteger();
		value.ReadValue(reader);
		extendedSize = reader.ReadCompactSmallInt();
		if (extendedSize > 0)
		{
			do
			{
				value.ReadValue(reader);
				reader.SkipBytes(extendedSize);
				extendedSize = reader.ReadCompactSmallInt();
			}
			while (extendedSize != 0);
		}
		reactorCount = reader.ReadSmallTagged();
		if (reader.ReadOneBit() == 0)
		{
			readExtraHandle = true;
		}
		else
		{
			readExtraHandle = false;
		}
		reader.ReadCompactSmallInt();
		reader.ReadOneBit();
		reader.ReadOneBit();
		dependentFlag = reader.ReadOneBit();
		reader.ReadOneBit();
		reader.ReadOneBit();
		entryCount = 0;
		if (dependentFlag == 0)
		{
			entryCount = reader.ReadSmallTagged();
			reader = OpenStreamAt(bitSize, dataOffset, data);
			value.ReadValue(reader);
			for (i = 0; i < reactorCount; i++)
			{
				value.ReadValue(reader);
			}
			if (readExtraHandle)
			{
				value.ReadValue(reader);
			}
			value.ReadValue(reader);
			value.ReadValue(reader);
			stream = reader;
		}
		else
		{
			stream = null;
		}
		return entryCount;
	}

	private int ReadEntryCountR27(ulong handle)
	{
		int entryCount;
		byte[] data = drawing.GetCore().dwgGetSectionMap().GetChunkData(handle);
		BitStream reader = new BitStream(data);
		int dataSize, dataOffset, bitSize;
		CompactInteger value;
		int extendedSize, reactorCount;
		bool readExtraHandle;
		int dependentFlag, i, headerLength;
		dataSize = reader.ReadCompactInt32WithLength(out headerLength);
		int sizeLength;
		int handleBits = (int)reader.ReadVarUInt64WithLength(out sizeLength);
		dataOffset = headerLength + sizeLength;
		bitSize = dataSize * 8 - handleBits;
		reader.ReadTaggedInt();
		value = new CompactInteger();
		value.ReadValue(reader);
		extendedSize = reader.ReadCompactSmallInt();
		if (extendedSize > 0)
		{
			do
			{
				value.ReadValue(reader);
				reader.SkipBytes(extendedSize);
				extendedSize = reader.ReadCompactSmallInt();
			}
			while (extendedSize != 0);
		}
		reactorCount = reader.ReadSmallTagged();
		if (reader.ReadOneBit() == 0)
		{
			readExtraHandle = true;
		}
		else
		{
			readExtraHandle = false;
		}
		// R27 reads one more bit before the compact small int than R24 does; the rest of the
		// layout is the same.
		reader.ReadOneBit();
		reader.ReadCompactSmallInt();
		reader.ReadOneBit();
		reader.ReadOneBit();
		dependentFlag = reader.ReadOneBit();
		reader.ReadOneBit();
		reader.ReadOneBit();
		entryCount = 0;
		if (dependentFlag == 0)
		{
			entryCount = reader.ReadSmallTagged();
			reader = OpenStreamAt(bitSize, dataOffset, data);
			value.ReadValue(reader);
			for (i = 0; i < reactorCount; i++)
			{
				value.ReadValue(reader);
			}
			if (readExtraHandle)
			{
				value.ReadValue(reader);
			}
			value.ReadValue(reader);
			value.ReadValue(reader);
			stream = reader;
		}
		else
		{
			stream = null;
		}
		return entryCount;
	}

	private BitStream OpenStreamAt(int bitOffset, int baseOffset, byte[] data)
	{
		BitStream reader = null;
		int byteOffset, remainingBits;
		// Splits the bit offset into whole bytes and leftover bits. For example, bitOffset 19 with
		// baseOffset 3 starts at byte 2+3=5, then reads 3 single bits to reach the exact position.
		byteOffset = System.Math.DivRem(bitOffset, 8, out remainingBits);
		byteOffset += baseOffset;
		reader = new BitStream(data, byteOffset);
		for (int i = 0; i < remainingBits; i++)
		{
			reader.ReadOneBit();
		}
		return reader;
	}
}
