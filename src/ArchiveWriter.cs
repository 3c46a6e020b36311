/*
 * Writes a paged container file. Each record is cut into fixed-size pages, and each page is
 * optionally compressed, checksummed, padded and passed through an error-correcting codec before
 * it is written. Every page gets an entry in pageMap under a running page id, and every record
 * adds one FileRecord to sectionMap. EndTable writes the section map twice, BeginTable serializes
 * pageMap (so it only lists pages added before it runs) and writes it twice, and Flush builds the
 * trailing header from the sizes and hashes those two stored in fields. All fill bytes come from
 * padSource, seeded once per writer, so every call draws from one shared stream and call order
 * decides which bytes each gets.
 */
using System;
using System.Collections.Generic;

internal sealed class ArchiveWriter : EntityWriterBase
{
    private RecordListReader pageMap;
    private EntryTableReader sectionMap;
    private PadSource padSource;
    /// <summary>
    /// Random per writer; it seeds padSource and is also stored in the trailing header by Flush.
    /// </summary>
    private ulong seed;
    private ulong pageMapCompressedHash;
	private int pageMapRepeatCount;
	private long pageMapBackupOffset;
	private long pageMapBackupPageId;
	private long pageMapOffset;
	private long pageMapPageId;
	private long pageMapCompressedSize;
	private long pageMapSize;
	private ulong pageMapHash;
	private ulong sectionMapCompressedHash;
	private int sectionMapRepeatCount;
	private long sectionMapCompressedSize;
	private long sectionMapSize;
	private ulong sectionMapHash;
	private long sectionMapBackupPageId;
	private long sectionMapPageId;
	/// <summary>
	/// Starts at 2 and is pre-incremented before each use, so the first page id handed out is 3.
	/// </summary>
	private int lastPageId;

	public ArchiveWriter(DwgFile file) : base(file)
    {
		pageMap = new RecordListReader();
        lastPageId = 2;
		sectionMap = new EntryTableReader();
		seed = GenerateSeed();
		padSource = new PadSource();
        padSource.SetSeed(seed);
    }

    /// <summary>
    /// Example: 10000 bytes with blockSize 4096 split into pages of 4096, 4096 and 1808, which get
    /// three consecutive page ids and three blocks with start offsets 0, 4096 and 8192.
    /// </summary>
    public override void WriteRecord(byte[] data, int index, int blockSize, long compressedSize, long kind, bool compress, bool interleave)
    {
		List<byte[]> chunks;
		List<int> pageIds;
		int totalLength, i;
		long storedSize = 0;
		uint adler = 0;
		ulong hash = 0;
		chunks = SplitIntoChunks(data, blockSize);
		totalLength = data.Length;
        data = null;
		pageIds = new List<int>();
		for (i = 0; i < chunks.Count; i++)
		{
			// storedSize, adler and hash are filled in by EncodeBlock for this chunk only and are
			// read by the AddEntry just below, before the next iteration overwrites them.
			EncodeBlock(chunks[i], interleave, compress, ref storedSize, ref adler, ref hash);
			// Increments first, so the id stored in pageIds and the id passed to AddEntry are the
			// same value.
			pageIds.Add(lastPageId += 1);
		    pageMap.AddEntry(lastPageId, positionLog.GetX() - 1152, positionLog.GetY(), chunks[i].Length, storedSize, adler, hash);
		}
		FileRecord record = new FileRecord();
		record.SetOffset(totalLength);
		record.SetSize(blockSize);
		record.SetCompressedSize(compressedSize);
		record.SetAlignment(pageIds.Count);
		record.SetIndex(index);
		record.SetKind(kind);
		for (i = 0; i < pageIds.Count; i++)
		{
			BlockExtents extents = new BlockExtents();
			extents.SetStartOffset(i * blockSize);
			extents.SetEndOffset(blockSize);
			extents.SetSourceOffset(pageIds[i]);
			// Looks up the entry just added for this page id so the block descriptor copies its
			// checksum, hash and size values.
			BlockEntry entry = pageMap.FindEntry(extents.GetSourceOffset());
            extents.SetSourceLength(entry.GetNextOffset());
            extents.SetBlockSize(entry.GetChecksum());
            extents.SetObjectHandle((ulong)entry.GetFlags());
            extents.SetObjectSeed(entry.GetHash());
            record.AddBlock(extents);
		}
		sectionMap.GetFileRecords().Add(record);
	}

	/// <summary>
	/// adler is computed on the raw chunk, while storedSize and hash describe the bytes actually
	/// stored, which may be compressed. The zero padding to 8 comes before encoding, and the
	/// padSource fill up to a multiple of 32 comes after.
	/// </summary>
	private void EncodeBlock(byte[] chunk, bool interleave, bool compress, ref long storedSize, ref uint adler, ref ulong hash)
	{
		Adler32 checksum = new Adler32(chunk, chunk.Length, 0);
		adler = checksum.ComputeAdler32();
		LzCodec codec;
        int i;
		List<byte> compressed;
		byte[] stored;
		if (compress == true)
		{
			codec = new LzCodec();
			compressed = codec.Compress(chunk, chunk.Length);
			// Compression is kept only when strictly smaller; an equal or larger result falls back
			// to the raw chunk, so storedSize never exceeds the chunk length.
			if (compressed.Count < chunk.Length)
			{
				stored = compressed.ToArray();
			}
			else
			{
				stored = chunk;
			}
		}
		else
		{
			stored = chunk;
		}
		storedSize = stored.Length;
		Crc64 hasher = new Crc64(stored, (ulong)stored.Length, 0);
		hasher.ComputeCrc();
		hash = hasher.GetCrc();
		int padding = GetPadding(stored.Length, 8);
		// A new array is zero-filled, so the up-to-7 pad bytes are zeros, unlike the trailing fill
		// taken from padSource. Example: 1810 stored bytes leave remainder 2, giving 6 zero bytes.
		byte[] padded = new byte[padding + stored.Length];
		for (i = 0; i < stored.Length; i++)
		{
			padded[i] = stored[i];
		}
		stored = null;
		ReedSolomonCodec2 codec2 = new ReedSolomonCodec2(285);
		byte[] interleaved;
		byte[] encoded;
		if (interleave == true)
		{
			interleaved = codec2.PadBlocks(padded, padSource);
			encoded = codec2.DecodeBlocks(interleaved, true);
		}
		else
		{
			encoded = codec2.EncodeMessage(padded, padSource);
		}
		padded = null;
		// Example: 1000 encoded bytes leave remainder 8 modulo 32, so 24 fill bytes bring the
		// output to 1024.
		padding = GetPadding(encoded.Length, 32);
		byte[] fill = padSource.NextBytes(padding);
		byte[] output = new byte[padding + encoded.Length];
		for (i = 0; i < encoded.Length; i++)
		{
			output[i] = encoded[i];
		}
		for (i = 0; i < padding; i++)
		{
			output[encoded.Length + i] = fill[i];
		}
		encoded = null;
		WriteRecordBytes(output);
	}

	/// <summary>
	/// Example: 10 bytes with chunkSize 4 give pieces of 4, 4 and 2. Empty data gives an empty
	/// list, and a chunkSize of 0 makes Math.DivRem throw DivideByZeroException.
	/// </summary>
	private List<byte[]> SplitIntoChunks(byte[] data, int chunkSize)
	{
		List<byte[]> chunks = null;
		byte[] chunk;
		int fullCount, remainder;
		fullCount = Math.DivRem(data.Length, chunkSize, out remainder);
		int i, j;
		int position = 0;
		chunks = new List<byte[]>();
		for (i = 0; i < fullCount; i++)
		{
			chunk = new byte[chunkSize];
			for (j = 0; j < chunkSize; j++)
			{
				chunk[j] = data[position];
				position += 1;
			}
			chunks.Add(chunk);
		}
		if (remainder > 0)
		{
			chunk = new byte[remainder];
			for (j = 0; j < remainder; j++)
			{
				chunk[j] = data[position];
				position += 1;
			}
			chunks.Add(chunk);
		}
		return chunks;
	}

	/// <summary>
	/// Example: length 13 with alignment 8 leaves remainder 5, so 3 is returned; an already aligned
	/// length returns 0.
	/// </summary>
	private int GetPadding(int length, int alignment)
	{
		int padding = 0;
		int remainder;
		Math.DivRem(length, alignment, out remainder);
		if (remainder > 0)
		{
			padding = alignment - remainder;
		}
		return padding;
	}

	/// <summary>
	/// The same encoded bytes are written twice, as a primary and a backup copy, and each copy gets
	/// its own page id and page-map entry.
	/// </summary>
	public override void EndTable()
	{
		byte[] raw = sectionMap.ToBytes();
		ulong compressedHash;
		int repeatCount;
		long compressedSize;
		ulong rawHash;
		byte[] encoded = EncodeSection(raw, out compressedHash, out repeatCount, out compressedSize, out rawHash);
		sectionMapCompressedHash = compressedHash;
        sectionMapRepeatCount = repeatCount;
		sectionMapCompressedSize = compressedSize;
		sectionMapSize = raw.Length;
		sectionMapHash = rawHash;
		WriteRecordBytes(encoded);
		lastPageId += 1;
		// The entry is added after the write, using positionLog as it stands then;
		// sectionMapPageId names the first copy and sectionMapBackupPageId the second.
		pageMap.AddEntry(lastPageId, positionLog.GetX() - 1152, positionLog.GetY());
		sectionMapPageId = lastPageId;
		WriteRecordBytes(encoded);
		lastPageId += 1;
		pageMap.AddEntry(lastPageId, positionLog.GetX() - 1152, positionLog.GetY());
		sectionMapBackupPageId = lastPageId;
	}

	/// <summary>
	/// Adds entries for the two 1024-byte regions at 0 and 1024, then two entries for the page
	/// map's own copies, before serializing the map so that it lists itself.
	/// </summary>
	public override void BeginTable()
    {
        lastPageId += 1;
		pageMap.AddEntry(lastPageId, 0, 1024);
        lastPageId += 1;
		pageMap.AddEntry(lastPageId, 1024, 1024);
		byte[] raw, encoded;
		// The size estimate counts 16 bytes per entry plus 32, taken before the map's own two
		// entries exist. Example: 10 entries give 192, and GetSectionSize(192) yields 1024.
		int mapSize = pageMap.GetEntryCount() * 16;
		mapSize += 32;
		ulong pageSize = GetSectionSize((ulong)mapSize);
        lastPageId += 1;
		pageMap.AddEntry(lastPageId, positionLog.GetX() + positionLog.GetY() - 1152, (long)pageSize);
		pageMapPageId = lastPageId;
		lastPageId += 1;
		// The backup copy's entry is placed directly after the primary's, both with length
		// pageSize.
		pageMap.AddEntry(lastPageId, positionLog.GetX() + positionLog.GetY() - 1152 + (long)pageSize, (long)pageSize);
		pageMapBackupPageId = lastPageId;
		raw = pageMap.ToBytes();
		ulong compressedHash;
		int repeatCount;
		long compressedSize;
		ulong rawHash;
		encoded = EncodeSection(raw, out compressedHash, out repeatCount, out compressedSize, out rawHash);
		pageMapCompressedHash = compressedHash;
		pageMapRepeatCount = repeatCount;
		pageMapCompressedSize = compressedSize;
		pageMapSize = raw.Length;
		pageMapHash = rawHash;
		WriteRecordBytes(encoded);
		// Each offset is read from positionLog after the matching write.
		pageMapOffset = positionLog.GetX() - 1152;
		WriteRecordBytes(encoded);
		pageMapBackupOffset = positionLog.GetX() - 1152;
	}

	/// <summary>
	/// Fits a table into a slot of GetSectionSize(raw.Length) bytes. rawHash covers the raw bytes
	/// and compressedHash covers the stored bytes; the padded bytes are repeated repeatCount times,
	/// encoded, and the rest of the slot is filled from padSource.
	/// </summary>
	private byte[] EncodeSection(byte[] raw, out ulong compressedHash, out int repeatCount, out long compressedSize, out ulong rawHash)
	{
		long sectionSize;
		Crc64 hasher = new Crc64(raw, (ulong)raw.Length, 0);
		hasher.ComputeCrc();
		rawHash = hasher.GetCrc();
		LzCodec codec = new LzCodec();
		List<byte> compressed = codec.Compress(raw, raw.Length);
		byte[] stored;
		if (compressed.Count < raw.Length)
		{
			stored = compressed.ToArray();
		}
		else
		{
			stored = raw;
		}
		compressedSize = stored.Length;
		hasher = new Crc64(stored, (ulong)stored.Length, 0);
		hasher.ComputeCrc();
		compressedHash = hasher.GetCrc();
		byte[] padded;
		List<byte> repeated;
        byte[] block;
        int i;
		int padding = GetPadding(stored.Length, 8);
		padded = new byte[padding + stored.Length];
		for (i = 0; i < stored.Length; i++)
		{
			padded[i] = stored[i];
		}
		stored = null;
		sectionSize = (long)GetSectionSize((ulong)raw.Length);
		int count = 0;
		// Grows count until the encoded length would pass sectionSize, then steps back one.
		// Example: padded 200 with sectionSize 1024 gives 255, 510, 765, 1020 and then 1275, so
		// count ends at 4.
		do
		{
			count += 1;
		}
		while (GetEncodedLength(count * padded.Length) <= sectionSize);
		count -= 1;
		repeatCount = count;
		repeated = new List<byte>();
		for (i = 0; i < count; i++)
		{
			repeated.AddRange(padded);
		}
		block = repeated.ToArray();
		repeated = null;
		ReedSolomonCodec rs = new ReedSolomonCodec(361);
		byte[] interleaved = rs.PrepareBlocks(block, padSource);
		byte[] encoded = rs.EncodeBlocks(interleaved, true);
		block = null;
		interleaved = null;
		// The fill covers whatever the encoded bytes leave of sectionSize, so the result's length
		// equals sectionSize.
		byte[] fill = padSource.NextBytes((int)(sectionSize - encoded.Length));
		List<byte> output = new List<byte>();
		output.AddRange(encoded);
		output.AddRange(fill);
		return output.ToArray();
	}

	/// <summary>
	/// Example: 500 bytes need ceil(500/239) = 3 groups, giving 765.
	/// </summary>
	private int GetEncodedLength(int length)
	{
		int blocks = (int)Math.Ceiling((double)length / 239d);
		int encodedLength = blocks * 255;
		return encodedLength;
	}

	private ulong AlignTo32(ulong value)
	{
		// Adding 31 and clearing the low five bits rounds up: 1000 becomes 1024, and 1024 stays
		// 1024.
		ulong aligned = ((value + 32 - 1) & ~((UInt64)32 - 1));
		return aligned;
	}

	/// <summary>
	/// Example: 1000 stays 1000 after 8-alignment, doubles to 2000, needs ceil(2000/239) = 9 groups
	/// for 2295, and aligns up to 2304. Any result below 1024 is raised to 1024.
	/// </summary>
	private ulong GetSectionSize(ulong size)
	{
		ulong aligned = ((size + 8 - 1) & ~((UInt64)8 - 1));
		ulong result = ((((ulong)(aligned * 2) + 239 - 1) / 239) * 255);
		if (result < 1024)
		{
			result = 1024;
		}
		else
		{
			result = AlignTo32(result);
		}
		return result;
	}

	/// <summary>
	/// Builds the trailing header from the fields set by BeginTable and EndTable plus seed, stores
	/// a CRC of it, compresses it only if smaller and wraps it in a Packet. That block is repeated
	/// to fill 717 bytes and encoded, then 219 fill bytes and the HashState bytes are appended. The
	/// result is written at the current position and again at 128.
	/// </summary>
	public override void Flush()
	{
		ChainParameters header = new ChainParameters();
		header.Value01(112L);
		header.Value02(positionLog.GetX() + positionLog.GetY() + 1024);
		header.Value03(pageMapCompressedHash);
		header.Value04(pageMapRepeatCount);
		header.Value05(0UL);
		header.Value06(pageMapBackupOffset);
		header.Value07(pageMapBackupPageId);
		header.Value08(pageMapOffset);
		header.Value09(pageMapPageId);
		header.Value10(positionLog.GetX() + positionLog.GetY() - 1152);
		header.Value11(pageMapCompressedSize);
		header.Value12(pageMapSize);
		header.Value13(pageMap.GetEntryCount());
		// Takes the offset of the last page-map entry; an empty map would throw here, and
		// BeginTable alone adds four entries.
		header.Value14(pageMap.GetEntries()[pageMap.GetEntryCount() - 1].GetOffset());
		header.Value15(32L);
		header.Value16(64L);
		header.Value17(pageMapHash);
		header.Value18(63488L);
		header.Value19(4L);
		header.Value20(1L);
		header.Value21(sectionMap.GetFileRecords().Count + 1);
		header.Value22(sectionMapHash);
		header.Value23(sectionMapCompressedSize);
		header.Value24(sectionMapBackupPageId);
		header.Value25(sectionMapPageId);
		header.Value26(sectionMapSize);
		header.Value27(sectionMapCompressedHash);
        header.Value28(sectionMapRepeatCount);
		header.Value29(0UL);
		header.Value30(393472L);
		header.Value31(0UL);
		header.Value32(0UL);
		header.Value33(seed);
		header.Value34(0UL);
		header.Value29(padSource.ReadUInt64(0));
		header.Value05(padSource.ReadUInt64(0));
		HashState state = new HashState();
		state.LoadFrom(padSource);
		header.Value32(padSource.ReadUInt64(0));
		// This first serialization has Value34 still at 0, so the CRC stored in Value34 covers the
		// header with that field zeroed; the header is then serialized again with it set.
		byte[] serialized = header.Serialize();
		Crc64 crc = new Crc64(serialized, (ulong)serialized.Length, 0);
		crc.AdvanceStateB();
		header.Value34(crc.ComputeCrc());
        Packet packet = new Packet();
		serialized = header.Serialize();
		LzCodec codec = new LzCodec();
		List<byte> compressed = codec.Compress(serialized, serialized.Length);
		byte[] body;
        bool isCompressed;
        if (compressed.Count < serialized.Length)
        {
            body = compressed.ToArray();
            isCompressed = true;
        }
        else
		{
			body = serialized;
			isCompressed = false;
		}
		packet.SetCount(body.Length);
		packet.SetMarker(0);
		if (isCompressed == false)
		{
			// A negative count marks a body stored without compression.
			packet.SetCount(packet.GetCount() * -1);
		}
		crc = new Crc64(body, (ulong)body.Length, 0);
		crc.AdvanceStateB();
		packet.SetThirdHash(crc.ComputeCrc());
		packet.SetSecondHash(padSource.NextUInt64());
		ulong rotated = state.RotateLeft(packet.GetSecondHash(), packet.GetSecondHash());
		ulong[] values;
		byte[] valueBytes;
		List<byte> buffer = new List<byte>();
		values = new ulong[] {packet.GetSecondHash(), rotated};
		buffer.AddRange(BitConverter.GetBytes(values[0]));
		buffer.AddRange(BitConverter.GetBytes(values[1]));
		valueBytes = buffer.ToArray();
		crc = new Crc64(valueBytes, (ulong)valueBytes.Length, 0);
		crc.AdvanceStateA();
		packet.SetFirstHash(crc.ComputeCrc());
		int i, padding, repeats;
		byte[] paddedBody;
		byte[] packetBytes = packet.ToBytes();
		padding = GetPadding(body.Length, 8);
		byte[] fill = padSource.NextBytes(padding);
		paddedBody = new byte[padding + body.Length];
		for (i = 0; i < body.Length; i++)
		{
			paddedBody[i] = body[i];
		}
		for (i = 0; i < padding; i++)
		{
			paddedBody[body.Length + i] = fill[i];
		}
		body = null;
		fill = null;
		List<byte> block = new List<byte>();
		block.AddRange(packetBytes);
		block.AddRange(paddedBody);
		byte[] blockBytes = block.ToArray();
		packetBytes = null;
		paddedBody = null;
		// Example: a 300-byte block repeats twice to 600 bytes, and GetPadding adds 117 fill bytes
		// to reach 717.
		repeats = 717 / blockBytes.Length;
		padding = GetPadding(blockBytes.Length * repeats, 717);
		List<byte> repeated = new List<byte>();
		for (i = 0; i < repeats; i++)
		{
			repeated.AddRange(blockBytes);
		}
		fill = padSource.NextBytes(padding);
		repeated.AddRange(fill);
		byte[] message = repeated.ToArray();
		blockBytes = null;
		fill = null;
		ReedSolomonCodec rs = new ReedSolomonCodec(361);
		byte[] interleaved = rs.PrepareBlocks(message, padSource);
		byte[] encoded = rs.EncodeBlocks(interleaved, true);
		message = null;
		interleaved = null;
		fill = padSource.NextBytes(219);
		List<byte> output = new List<byte>();
		byte[] outputBytes;
		byte[] stateBytes = state.ToBytes();
		output.AddRange(encoded);
		output.AddRange(fill);
		output.AddRange(stateBytes);
		outputBytes = output.ToArray();
		WriteRecordBytes(outputBytes);
		// Moves the underlying stream to 128 so the identical bytes are written a second time
		// there.
		context.GetReader().GetStream().Position = 128;
		WriteRecordBytes(outputBytes);
	}

	/// <summary>
	/// Random.Next returns values below 2^31, so each half has its top bit clear; bits 31 and 63 of
	/// the seed are always zero.
	/// </summary>
	private ulong GenerateSeed()
	{
		ulong result = 0;
		Random random = new Random();
		ulong high = (ulong)random.Next();
		ulong low = (ulong)random.Next();
		result = (high << 32) | low;
		return result;
	}

	/// <summary>
	/// Fills the leading header from the signature, the format, fixed values and the base fields
	/// entryHandle, entrySize and entryFlags. It is written at stream position 0, over whatever is
	/// there.
	/// </summary>
	public override void WriteEntry(string signature, int format)
	{
		ArchiveHeader header = new ArchiveHeader();
		header.SetSignature(signature);
		ArchiveHeader keyTarget = header;
		byte[] bytes;
		byte[] key = new byte[5];
		keyTarget.SetKey(key);
		header.SetFormat(format);
		header.SetMode((byte)3);
		header.SetSize(entryHandle);
		header.SetDepth(29);
		header.SetScale(6);
		header.SetWidth(30);
		ArchiveHeader nonceTarget = header;
		byte[] nonce = new byte[3];
		nonceTarget.SetNonce(nonce);
		header.SetOrigin(0);
		header.SetLimit(0);
		header.SetStart(entrySize);
		header.SetFinish(0);
		header.SetStep(128);
		header.SetSpan(entryFlags);
		header.SetExtent(0);
		bytes = header.ToBytes();
		context.GetReader().GetStream().Position = 0;
		WriteRecordBytes(bytes);
    }
}
