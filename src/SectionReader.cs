/*
 * Reads file sections stored as Reed-Solomon coded blocks, with optional LZ compression and
 * checksum checks. Each reader works out how many coded blocks cover the data and reads them from
 * the region after the first 1152 bytes, which the 128-byte header and the 1024 bytes read by
 * ReadEmpty cover. It decodes the blocks and checks a CRC when integrityLevel is not the default.
 * It decompresses the data when the stored and expanded sizes differ, then checks again.
 * Record-based reads find file positions through a RecordListReader, and a section is assembled
 * from its records' blocks.
 */
using PelvoLix.Zaldezo.Exceptions;

sealed class SectionReader : ObjectReaderBase
{
	/// <summary>
	/// Set only by SetSeed, and used only for unlinked blocks in ReadBlock.
	/// </summary>
	private PadSource padSource;
	/// <summary>
	/// The default value turns off every CRC-64 and Adler-32 check below.
	/// </summary>
	private PelvoLix.Zaldezo.IntegrityCheckLevel integrityLevel;

	public SectionReader(TempFileStream stream, PelvoLix.Zaldezo.IntegrityCheckLevel level)
		: base(stream)
	{
		integrityLevel = level;
	}

	public override byte[] ReadBytes()
	{
		// The fixed 128-byte header at the start of the file.
		byte[] header = new byte[128];
		source.ReadRange(0L, 128, header);
		return header;
	}

	public override byte[] ReadEmpty()
	{
		byte[] buffer = new byte[1024];
		// The 1024 bytes after the header hold 3 coded blocks of 255 bytes each.
		source.ReadRange(128L, 1024, buffer);
		ReedSolomonCodec codec = new ReedSolomonCodec(361);
		int status = codec.DecodeBlocks(buffer, true, 3);
		// A status of -1 signals that decoding failed; any other status is accepted.
		if (status == -1)
		{
			throw new FileCorruptException(StringLookup.GetString(-704701738));
		}
		return codec.GetDecodedData();
	}

	public override byte[] ReadBytes(Packet packet)
	{
		int length;
		bool compressed;
		// The sign of the count encodes storage: 0 or more means compressed data of that length,
		// and a negative count means raw data of length -count.
		if (packet.GetCount() >= 0)
		{
			length = packet.GetCount();
			compressed = true;
		}
		else
		{
			length = -packet.GetCount();
			compressed = false;
		}
		// Raw packets must supply at least 272 bytes; for example, a count of -300 passes and its
		// first 272 bytes are copied, while a count of -200 throws.
		if (!compressed && length < 272)
		{
			throw new FileCorruptException(StringLookup.GetString(-704701773));
		}
		byte[] result;
		byte[] payload;
		LzCodec codec;
		int i;
		if (compressed)
		{
			payload = new byte[length];
			i = 0;
			for (; i < length; i++)
			{
				payload[i] = packet.GetPayload()[i];
			}
		}
		else
		{
			payload = new byte[272];
			i = 0;
			for (; i < 272; i++)
			{
				payload[i] = packet.GetPayload()[i];
			}
		}
		if (compressed)
		{
			codec = new LzCodec();
			// Decompression always expands the payload to 272 bytes.
			result = codec.Decompress(payload, length, 272);
		}
		else
		{
			result = payload;
		}
		return result;
	}

	public override byte[] ReadBytes(IBitSource bits)
	{
		long paddedSize;
		long totalSize;
		int blockCount;
		long readLength;
		byte[] raw;
		ReedSolomonCodec codec;
		int status;
		LzCodec lz;
		byte[] result;
		int i;
		ChainParameters parameters = (ChainParameters)bits;
		// Rounds the stored size up to a multiple of 8: 13 becomes 16, and 16 stays 16.
		paddedSize = parameters.Value11() + 8L - 1L & -8L;
		totalSize = paddedSize * parameters.Value04();
		// Each 255-byte coded block carries 239 data bytes. For example, 16 bytes times a Value04
		// of 30 makes 480 bytes, which need 3 blocks, so 765 bytes are read.
		blockCount = (int)System.Math.Ceiling((double)(totalSize / 239d));
		readLength = 255 * blockCount;
		raw = new byte[readLength];
		// The offset is relative to the end of the header and ReadEmpty regions.
		source.ReadRange(parameters.Value08() + 1152L, (int)readLength, raw);
		codec = new ReedSolomonCodec(361);
		status = codec.DecodeBlocks(raw, true, blockCount);
		if (status == -1)
		{
			throw new FileCorruptException(StringLookup.GetString(-704701812));
		}
		Crc64 hasher;
		ulong checksum;
		if (integrityLevel != default(PelvoLix.Zaldezo.IntegrityCheckLevel))
		{
			// The CRC covers only the first Value11 decoded bytes, leaving out the padding.
			hasher = new Crc64(codec.GetDecodedData(), (ulong)parameters.Value11(), 0UL);
			hasher.ComputeCrc();
			checksum = hasher.GetCrc();
			if (checksum != parameters.Value03())
			{
				throw new FileCorruptException(StringLookup.GetString(-704701847));
			}
		}
		// Equal stored and expanded sizes mean the data is uncompressed, so it is copied out
		// instead.
		if (parameters.Value11() != parameters.Value12())
		{
			lz = new LzCodec();
			result = lz.Decompress(codec.GetDecodedData(), (int)parameters.Value11(), (int)parameters.Value12());
		}
		else
		{
			result = new byte[parameters.Value11()];
			for (i = 0; i < parameters.Value11(); i++)
			{
				result[i] = codec.GetDecodedData()[i];
			}
		}
		if (integrityLevel != default(PelvoLix.Zaldezo.IntegrityCheckLevel))
		{
			// The second CRC covers the final, decompressed bytes.
			hasher = new Crc64(result, (ulong)result.Length, 0UL);
			hasher.ComputeCrc();
			checksum = hasher.GetCrc();
			if (checksum != parameters.Value17())
			{
				throw new FileCorruptException(StringLookup.GetString(-704701878));
			}
		}
		return result;
	}

	public override byte[] ReadBytes(IBitSource bits, EntryTableBase table)
	{
		long paddedSize;
		long totalSize;
		int blockCount;
		long readLength;
		byte[] raw;
		ReedSolomonCodec codec;
		int status;
		LzCodec lz;
		byte[] result;
		int i;
		long offset;
		BlockEntry entry;
		ChainParameters parameters = (ChainParameters)bits;
		RecordListReader records = (RecordListReader)table;
		// Takes the same steps as the previous overload with different parameter values, but the
		// file position comes from the record entry found for Value25.
		paddedSize = parameters.Value23() + 8L - 1L & -8L;
		totalSize = paddedSize * parameters.Value28();
		blockCount = (int)System.Math.Ceiling((double)(totalSize / 239d));
		readLength = 255 * blockCount;
		entry = records.FindEntry(parameters.Value25());
		// The entry's size value is used as the data offset.
		offset = entry.GetSize() + 1152L;
		raw = new byte[readLength];
		source.ReadRange(offset, (int)readLength, raw);
		codec = new ReedSolomonCodec(361);
		status = codec.DecodeBlocks(raw, true, blockCount);
		if (status == -1)
		{
			throw new FileCorruptException(StringLookup.GetString(-704701913));
		}
		Crc64 hasher;
		ulong checksum;
		if (integrityLevel != default(PelvoLix.Zaldezo.IntegrityCheckLevel))
		{
			hasher = new Crc64(codec.GetDecodedData(), (ulong)parameters.Value23(), 0UL);
			hasher.ComputeCrc();
			checksum = hasher.GetCrc();
			if (checksum != parameters.Value27())
			{
				throw new FileCorruptException(StringLookup.GetString(-704701952));
			}
		}
		if (parameters.Value23() != parameters.Value26())
		{
			lz = new LzCodec();
			result = lz.Decompress(codec.GetDecodedData(), (int)parameters.Value23(), (int)parameters.Value26());
		}
		else
		{
			result = new byte[parameters.Value23()];
			for (i = 0; i < parameters.Value23(); i++)
			{
				result[i] = codec.GetDecodedData()[i];
			}
		}
		if (integrityLevel != default(PelvoLix.Zaldezo.IntegrityCheckLevel))
		{
			hasher = new Crc64(result, (ulong)result.Length, 0UL);
			hasher.ComputeCrc();
			checksum = hasher.GetCrc();
			if (checksum != parameters.Value22())
			{
				throw new FileCorruptException(StringLookup.GetString(-704701475));
			}
		}
		return result;
	}

	public override byte[] ReadBytes(ulong id, EntryTableBase table, SectionBase section)
	{
		int i, j, position;
		FileRecord record = null;
		byte[] block;
		byte[] result = null;
		i = 0;
		for (; i < section.GetFileRecords().Count; i++)
		{
			// The first record whose CRC value equals id is the one used.
			if (section.GetFileRecords()[i].GetCrc() == id)
			{
				record = section.GetFileRecords()[i];
				break;
			}
		}
		// When there is no match or the offset is not positive, null is returned; the offset value
		// also serves as the length of the assembled result.
		if (record != null && record.GetOffset() > 0L)
		{
			result = new byte[record.GetOffset()];
			position = 0;
			i = 0;
			for (; i < record.GetBlocks().Count; i++)
			{
				// Blocks are decoded in list order and appended; their combined lengths must fit
				// within the allocated length.
				block = ReadBlock(record.GetBlocks()[i], table, record.IsLinkedFlag());
				for (j = 0; j < block.Length; j++)
				{
					result[position++] = block[j];
				}
			}
		}
		return result;
	}

	private byte[] ReadBlock(BlockExtents extents, EntryTableBase table, bool linked)
	{
		long paddedSize;
		int blockCount;
		BlockEntry entry;
		long offset;
		byte[] raw;
		ReedSolomonCodec2 codec;
		int status;
		LzCodec lz;
		byte[] result;
		int i;
		RecordListReader records = (RecordListReader)table;
		paddedSize = extents.GetBlockSize() + 8L - 1L & -8L;
		// Blocks here carry 251 data bytes each; for example, a block size of 500 pads to 504 and
		// needs 3 blocks.
		blockCount = (int)System.Math.Ceiling((double)(paddedSize / 251d));
		entry = records.FindEntry(extents.GetSourceOffset());
		offset = entry.GetSize() + 1152L;
		// The number of bytes read is the padded size recorded in the entry, not 255 times
		// blockCount.
		raw = new byte[entry.GetPaddedSize()];
		source.ReadRange(offset, (int)entry.GetPaddedSize(), raw);
		codec = new ReedSolomonCodec2(285);
		byte[] decoded;
		// Linked records decode all their blocks in one call; other records decode with padSource,
		// which is null unless SetSeed has run.
		if (linked)
		{
			status = codec.DecodeAllBlocks(raw, linked, blockCount);
			if (status == -1)
			{
				throw new FileCorruptException(StringLookup.GetString(-704701506));
			}
			decoded = codec.GetDecoded();
		}
		else
		{
			status = codec.DecodeAt(raw, blockCount, paddedSize, padSource);
			if (status == -1)
			{
				throw new FileCorruptException(StringLookup.GetString(-704701541));
			}
			decoded = codec.GetDecoded();
		}
		Crc64 hasher;
		ulong checksum;
		if (integrityLevel != default(PelvoLix.Zaldezo.IntegrityCheckLevel))
		{
			// A CRC-64 over the stored bytes is compared with GetObjectSeed.
			hasher = new Crc64(decoded, (ulong)extents.GetBlockSize(), 0UL);
			hasher.ComputeCrc();
			checksum = hasher.GetCrc();
			if (checksum != extents.GetObjectSeed())
			{
				throw new FileCorruptException(StringLookup.GetString(-704701580));
			}
		}
		if (extents.GetBlockSize() != extents.GetSourceLength())
		{
			lz = new LzCodec();
			result = lz.Decompress(decoded, (int)extents.GetBlockSize(), (int)extents.GetSourceLength());
		}
		else
		{
			result = new byte[extents.GetBlockSize()];
			for (i = 0; i < extents.GetBlockSize(); i++)
			{
				result[i] = decoded[i];
			}
		}
		if (integrityLevel != default(PelvoLix.Zaldezo.IntegrityCheckLevel))
		{
			// After decompression, an Adler-32 of the result is compared with GetObjectHandle.
			Adler32 adler = new Adler32(result, result.Length, 0UL);
			checksum = adler.ComputeAdler32();
			if (checksum != extents.GetObjectHandle())
			{
				throw new FileCorruptException(StringLookup.GetString(-704701615));
			}
		}
		return result;
	}

	public void SetSeed(ulong seed)
	{
		// Each call replaces the pad source with a new one seeded with the given seed.
		padSource = new PadSource();
		padSource.SetSeed(seed);
	}
}
