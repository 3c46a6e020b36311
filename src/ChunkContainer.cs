/*
 * Collects object pages as SeedBlock entries, each keyed by a ulong. The Write and Update methods
 * cut each page out of a whole-file byte array using the page's encoded size. ToBytes concatenates
 * the payloads, and BuildPages emits pages of varint pairs, each closed by a CRC. The two
 * corruption checks recompute each page's CRC with seed 0xc0c1 and compare it with the stored
 * value. Lookups by key assume objectData is sorted in ChunkKeyComparer order, which AddChunk does
 * not enforce.
 */
using System;
using System.Collections.Generic;

using PelvoLix.Zaldezo;
using PelvoLix.Zaldezo.Exceptions;

internal sealed class ChunkContainer
{
	private List<SeedBlock> objectData;
	private List<byte> contents;
	/// <summary>
	/// Running byte offset that goes into each page's first entry; BuildPages resets it, and
	/// RecomposeHeComponent adds every payload length to it.
	/// </summary>
	private long offsetDelta;
	private FileVersion fileVersion;
	private ulong seed;

	public ChunkContainer(FileVersion fileVersion)
	{
		this.fileVersion = fileVersion;
		objectData = new List<SeedBlock>();
	}

	public List<SeedBlock> GetChunks()
	{
		return objectData;
	}

	public void AddChunk(ulong index, byte[] byteArray)
	{
		objectData.Add(new SeedBlock(index, byteArray));
	}

	public byte[] GetChunkData(ulong index)
	{
		SeedBlock temp;
		int i;
		byte[] ret;

		temp = new SeedBlock(index, null);
		// BinarySearch returns a negative value when no key matches, which gives null here; on a
		// list that is not sorted it can miss a key that is present.
		i = objectData.BinarySearch(temp, new ChunkKeyComparer());
		if(i < 0) ret=null;
		else
		{
			temp = objectData[i];
			ret=temp.GetPayload();
		}

		return ret;
	}

	public void SetChunkData(ulong index, byte[] byteArray)
	{
		SeedBlock temp;
		int i;

		temp = new SeedBlock(index, null);
		i = objectData.BinarySearch(temp, new ChunkKeyComparer());
		// A key that is not found is ignored, and nothing is added.
		if(i >= 0)
		{
			temp = objectData[i];
			temp.SetPayload(byteArray);
		}
	}

	public byte[] BuildDefault()
	{
		return BuildPages(0);
	}

	public byte[] BuildPages(int imposedOffsetDelta)
	{
		int i;
		BitStream w;
		contents = new List<byte>();
		// Only R15 takes the caller's starting offset; every other version starts at 4, the same
		// count as the four header bytes ToBytes prepends outside R15.
		if(fileVersion == FileVersion.R15) offsetDelta = imposedOffsetDelta;
		else offsetDelta = 4L;

		i=0;
		do
		{
			w = new BitStream();
			w.StartWriting();
			// Two placeholder bytes for the size field, patched below once the page length is
			// known.
			w.WriteUInt16(0);

			RecomposeHeComponent(w, ref i);
			// Two placeholder bytes for the CRC, overwritten after the size is patched, because
			// the CRC covers the size bytes.
			w.WriteUInt16(0);

			byte[] start;
			byte[] temp;
			start = w.FinishWriting();

			w = new BitStream();
			w.StartWriting();
			// The stored size is the buffer length minus the CRC slot: 100 bytes of pairs give a
			// 104-byte buffer and a stored size of 102.
			w.WriteUInt16BigEndian(start.Length - 2);

			temp = w.FinishWriting();
			start[0] = temp[0];
			start[1] = temp[1];

			// The CRC covers every byte except its own two trailing bytes.
			Crc16Calculator sizeCrc = new Crc16Calculator(start, (long)(start.Length-2), (ushort)0xc0c1);
			ushort crc;

			crc = sizeCrc.ComputeSum();
			w = new BitStream();
			w.StartWriting();
			w.WriteUInt16BigEndian((int)crc);
			temp = w.FinishWriting();
			start[start.Length-2] = temp[0];
			start[start.Length-1] = temp[1];

			BuildSection(start);
		} while(i != objectData.Count); // end do-while

		// Four fixed bytes close the output after the last page.
		contents.Add((byte)0x00);
		contents.Add((byte)0x02);
		contents.Add((byte)0x01);
		contents.Add((byte)0xd0);
		return contents.ToArray();
	}

	/// <summary>
	/// Writes as many (seed delta, byte count) varint pairs as fit in 2032 bytes, moving offset
	/// past each chunk it writes. The first pair's count is the running offsetDelta, and each later
	/// count is the previous chunk's payload length. Example: offsetDelta 4 and chunks with seeds 1
	/// and 3 holding 10 and 20 bytes give the pairs (1,4) and (2,10), and offsetDelta ends at 34.
	/// </summary>
	private void RecomposeHeComponent(BitStream w, ref int offset)
	{
		ulong last = 0;
		long numBytes = offsetDelta;
		ulong currentOffsetDelta;
		byte[] offsetDeltaBuffer;
		byte[] numBytesBuffer;
		int written = 0;

		do
		{
			// With an empty list this index throws ArgumentOutOfRangeException. Seeds must rise
			// within a page, because the ulong subtraction would otherwise wrap.
			currentOffsetDelta = objectData[offset].GetSeed() - last;
			offsetDeltaBuffer = w.EncodeVarUInt64(currentOffsetDelta);
			numBytesBuffer = w.EncodeVarInt64(numBytes);
			int howMany;

			howMany = offsetDeltaBuffer.Length + numBytesBuffer.Length;
			// Returning before the write leaves this chunk at offset, so it opens the next page;
			// the limit counts only pair bytes, not the four size and CRC bytes.
			if(written + howMany > 2032) return;

			w.WriteBytes(offsetDeltaBuffer);
			w.WriteBytes(numBytesBuffer);
			last = objectData[offset].GetSeed();
			numBytes = objectData[offset].GetPayload().Length;
			this.offsetDelta += objectData[offset].GetPayload().Length;
			written += howMany;
			offset = offset + 1;

		} while(offset != objectData.Count);
	}

	private void BuildSection(byte[] component)
	{
		int i;

		for(i=0; i<component.Length; i++)
		{
			contents.Add(component[i]);
		} // end for
	}

	public void WriteRelativeObjects(ObjectIndexReader section, byte[] entireFile, long reductionOffset)
	{
		int i;

		// Each entry's offset is shifted down by reductionOffset before the page is cut out of
		// entireFile.
		for(i=0; i<section.GetEntries().Count; i++)
		{
			LoadPage(section.GetEntries()[i].GetHandle(), section.GetEntries()[i].GetOffset() - reductionOffset, entireFile);
		} // end for
	}

	public void WriteObjects(ObjectIndexReader section, byte[] entireFile)
	{
		int i;

		for(i=0; i<section.GetEntries().Count; i++)
		{
			LoadPage(section.GetEntries()[i].GetHandle(), section.GetEntries()[i].GetOffset(), entireFile);
		} // end for
	}

	public void UpdateObjects(ObjectIndexReader section, byte[] entireFile)
	{
		int i;

		for(i=0; i<section.GetEntries().Count; i++)
		{
			// Uses the trailed layout, whose pages carry a second varint after the size.
			LoadTrailedPage(section.GetEntries()[i].GetHandle(), section.GetEntries()[i].GetOffset(), entireFile);
		} // end for
	}

	private void LoadPage(ulong index, long offset, byte[] entireFile)
	{
		BitStream bitOps = new BitStream(entireFile, (int)offset);
		int size;
		int total;
		byte[] bytes;
		int sizeLength;

		size = bitOps.ReadCompactInt32WithLength(out sizeLength);
		// The extra 2 bytes are the CRC that follows the body; a 300-byte body with a 2-byte size
		// prefix copies 304 bytes.
		total = sizeLength + size + 2;
		bytes = GetBytes(offset, total, entireFile);
		this.AddChunk(index, bytes);
	}

	private void LoadTrailedPage(ulong index, long offset, byte[] entireFile)
	{
		BitStream bitOps = new BitStream(entireFile, (int)offset);
		int size;
		int total;
		int trailLength;
		byte[] bytes;
		int sizeLength;

		size = bitOps.ReadCompactInt32WithLength(out sizeLength);
		bitOps.ReadVarUInt64WithLength(out trailLength);
		// Both prefix lengths count toward the slice, but only the first varint's value is the
		// body size.
		total = sizeLength + trailLength + size + 2;
		bytes = GetBytes(offset, total, entireFile);
		this.AddChunk(index, bytes);
	}

	private byte[] GetBytes(long offset, int size, byte[] entireFile)
	{
		byte[] ret;
		int i;

		// Written as offset > Length - size so that offset + size cannot overflow; a page running
		// past the end throws FileCorruptException instead of reading out of range.
		if(offset < 0L || size < 0 || offset > (long)entireFile.Length - size)
		{
			throw new FileCorruptException("Object page exceeds file bounds.");
		}

		ret = new byte[size];
		for(i=0; i<size; i++)
		{
			ret[i] = entireFile[offset + i];
		} // end for

		return ret;
	}

	public byte[] ToBytes()
	{
		List<byte> list;
		int i, l;

		list = new List<byte>();

		// header
		if(fileVersion != FileVersion.R15)
		{
			// Outside R15 the output starts with these four fixed bytes, ahead of the payloads.
			list.Add(0xca);
			list.Add(0x0d);
			list.Add(0);
			list.Add(0);
		} // end if

		for(i=0; i<objectData.Count; i++)
		{
			for(l=0; l<objectData[i].GetPayload().Length; l++)
			{
				list.Add(objectData[i].GetPayload()[l]);
			} // end for
		} // end for
		return list.ToArray();
	}

	public bool HasCorruptChunks()
	{
		bool ret = false;

		// Stops at the first page that fails.
		for(int i=0; i<objectData.Count; i++)
		{
			if(IsCorrupt(objectData[i]))
			{
				ret = true;
				break;
			} // end if
		} // end for

		return ret;
	}

	private bool IsCorrupt(SeedBlock page)
	{
		bool ret = false;
		BitStream w;
		int size;
		int crc;
		int where;
		int checkValue;

		w = new BitStream(page.GetPayload());
		// where receives the encoded length of the size prefix, so the CRC range below is the
		// prefix plus the body.
		size = w.ReadCompactInt32WithLength(out where);
		w.SkipBytes(size);
		// The stored check value sits right after the body; its byte order is whatever
		// BitStream.ReadUInt16 uses.
		checkValue = w.ReadUInt16();
		int total = where + size;
		Crc16Calculator check;
		check = new Crc16Calculator(page.GetPayload(), (long)total, (ushort)0xc0c1);
		crc = check.ComputeSum();
		if(crc != checkValue) ret = true;

		return ret;
	}

	public bool HasCorruptTrailedChunks()
	{
		bool ret = false;

		for(int i=0; i<objectData.Count; i++)
		{
			if(IsTrailedCorrupt(objectData[i]))
			{
				ret = true;
				break;
			} // end if
		} // end for

		return ret;
	}

	private bool IsTrailedCorrupt(SeedBlock page)
	{
		bool ret = false;
		BitStream w;
		int size;
		int crc;
		int where;
		int trailLength;
		int checkValue;

		w = new BitStream(page.GetPayload());
		size = w.ReadCompactInt32WithLength(out where);
		// The value of the second varint is discarded; only its encoded length enters the CRC
		// range.
		w.ReadVarUInt64WithLength(out trailLength);
		w.SkipBytes(size);
		checkValue = w.ReadUInt16();
		int total = where + trailLength + size;
		Crc16Calculator check;
		check = new Crc16Calculator(page.GetPayload(), (long)total, (ushort)0xc0c1);
		crc = check.ComputeSum();
		if(crc != checkValue) ret = true;

		return ret;
	}

	internal void SetSeed(ulong seed)
	{
		this.seed = seed;
	}

	internal ulong GetSeed()
	{
		return seed;
	}
}
