/// <summary>
/// Reads a symbol table object in one pass from a single stream, without jumping to separate handle
/// data. Each parser reads the entry handles and then two further handles. The constructor also
/// registers with the block list a handle computed from the drawing's file creation time and a key
/// mask. ReadFromBytes picks a parser by version; each one sets uniqueId and hasXData, then fills
/// entryHandles, primaryHandle and secondaryHandle. The getters return null or zero until a
/// supported version has been read.
/// </summary>
sealed class HandleTableObject : PelvoLix.Zaldezo.DrawingObject
{
	private System.Collections.Generic.List<ulong> entryHandles;
	private ulong primaryHandle;
	private ulong secondaryHandle;
	/// <summary>
	/// This kind is passed both to GetKeyMask and to RegisterHandle.
	/// </summary>
	private int handleKind = 3;
	private ulong handleMask = 833474357436695299UL;

	public HandleTableObject(PelvoLix.Zaldezo.Drawing drawing, PelvoLix.Zaldezo.BlockList blockList, ulong handle)
		: base(drawing)
	{
		objectKind = PelvoLix.Zaldezo.ObjectType.SymbolTable;
		// Registration happens at construction, before any bytes are read.
		blockList.RegisterHandle(ComputeHandle(drawing), handleKind, false);
	}

	public System.Collections.Generic.List<ulong> GetEntryHandles()
	{
		return entryHandles;
	}

	public ulong GetPrimaryHandle()
	{
		return primaryHandle;
	}

	public ulong GetSecondaryHandle()
	{
		return secondaryHandle;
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
		int extendedSize;
		int entryCount;
		CompactInteger value;
		int i;
		BitStream stream = new BitStream(data);
		// The size, type and bit-size fields are read and discarded because every field here
		// follows in order in the same stream.
		stream.ReadCompactInt32();
		stream.ReadCompactSmallInt();
		stream.ReadInt32();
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
		entryCount = stream.ReadSmallTagged();
		// In R15, two handles are skipped before the entries.
		value.ReadValue(stream);
		value.ReadValue(stream);
		entryHandles = new System.Collections.Generic.List<ulong>();
		for (i = 0; i < entryCount; i++)
		{
			value.ReadValue(stream);
			entryHandles.Add(value.GetValue());
		}
		// The two handles after the entries are kept; their order in the data decides which getter
		// returns which.
		value.ReadValue(stream);
		primaryHandle = value.GetValue();
		value.ReadValue(stream);
		secondaryHandle = value.GetValue();
	}

	private void ReadR18(byte[] data)
	{
		int extendedSize;
		int entryCount;
		CompactInteger value;
		int i;
		bool readExtraHandle;
		BitStream stream = new BitStream(data);
		stream.ReadCompactInt32();
		stream.ReadCompactSmallInt();
		stream.ReadInt32();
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
		// A zero bit adds one handle to skip before the entries.
		if (stream.ReadOneBit() == 0)
		{
			readExtraHandle = true;
		}
		else
		{
			readExtraHandle = false;
		}
		entryCount = stream.ReadSmallTagged();
		value.ReadValue(stream);
		if (readExtraHandle)
		{
			value.ReadValue(stream);
		}
		entryHandles = new System.Collections.Generic.List<ulong>();
		for (i = 0; i < entryCount; i++)
		{
			value.ReadValue(stream);
			entryHandles.Add(value.GetValue());
		}
		value.ReadValue(stream);
		primaryHandle = value.GetValue();
		value.ReadValue(stream);
		secondaryHandle = value.GetValue();
	}

	private void ReadR21(byte[] data)
	{
		int extendedSize;
		int entryCount;
		CompactInteger value;
		int i;
		bool readExtraHandle;
		BitStream stream = new BitStream(data);
		stream.ReadCompactInt32();
		stream.ReadCompactSmallInt();
		stream.ReadInt32();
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
		entryCount = stream.ReadSmallTagged();
		// From R21 on, a bit follows the entry count.
		stream.ReadOneBit();
		value.ReadValue(stream);
		if (readExtraHandle)
		{
			value.ReadValue(stream);
		}
		entryHandles = new System.Collections.Generic.List<ulong>();
		for (i = 0; i < entryCount; i++)
		{
			value.ReadValue(stream);
			entryHandles.Add(value.GetValue());
		}
		value.ReadValue(stream);
		primaryHandle = value.GetValue();
		value.ReadValue(stream);
		secondaryHandle = value.GetValue();
	}

	private void ReadR24(byte[] data)
	{
		int extendedSize;
		int entryCount;
		CompactInteger value;
		int i;
		bool readExtraHandle;
		BitStream stream = new BitStream(data);
		stream.ReadCompactInt32();
		// R24 and R27 begin with a compact int, a variable-length value and a tagged int instead
		// of the three earlier fields.
		stream.ReadVarUInt64();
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
		entryCount = stream.ReadSmallTagged();
		stream.ReadOneBit();
		value.ReadValue(stream);
		if (readExtraHandle)
		{
			value.ReadValue(stream);
		}
		entryHandles = new System.Collections.Generic.List<ulong>();
		for (i = 0; i < entryCount; i++)
		{
			value.ReadValue(stream);
			entryHandles.Add(value.GetValue());
		}
		value.ReadValue(stream);
		primaryHandle = value.GetValue();
		value.ReadValue(stream);
		secondaryHandle = value.GetValue();
	}

	private void ReadR27(byte[] data)
	{
		int extendedSize;
		int entryCount;
		CompactInteger value;
		int i;
		bool readExtraHandle;
		BitStream stream = new BitStream(data);
		stream.ReadCompactInt32();
		stream.ReadVarUInt64();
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
		// R27 reads one bit before the entry count and another one after it.
		stream.ReadOneBit();
		entryCount = stream.ReadSmallTagged();
		stream.ReadOneBit();
		value.ReadValue(stream);
		if (readExtraHandle)
		{
			value.ReadValue(stream);
		}
		entryHandles = new System.Collections.Generic.List<ulong>();
		for (i = 0; i < entryCount; i++)
		{
			value.ReadValue(stream);
			entryHandles.Add(value.GetValue());
		}
		value.ReadValue(stream);
		primaryHandle = value.GetValue();
		value.ReadValue(stream);
		secondaryHandle = value.GetValue();
	}

	private ulong ComputeHandle(PelvoLix.Zaldezo.Drawing drawing)
	{
		// Returns the creation-time ticks minus (handleMask XOR the key mask for handleKind),
		// computed in unsigned 64-bit arithmetic.
		return (ulong)drawing.GetCore().GetFileInfo().CreationTimeUtc.Ticks - (handleMask ^ drawing.GetCore().GetKeyMask(this.handleKind));
	}
}
