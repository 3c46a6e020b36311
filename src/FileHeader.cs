/*
 * Parses and rebuilds a header block guarded by a 16-bit CRC with seed 49345 (0xc0c1). The block
 * holds a version marker, a code page, a table of section records and fourteen handle slots.
 * ReadHeader optionally checks the CRC, then fills the fields from the bytes given to the
 * constructor. BuildHeader writes the fields back, patches a length word, appends the CRC and
 * eight zero bytes, and wraps the result between 16-byte start and end sentinels.
 * FindSentinelBounds finds those same two sentinels in a stream and reports where the block starts
 * and how long it is.
 */
using System;
using System.Collections.Generic;

using PelvoLix.Zaldezo;
using PelvoLix.Zaldezo.Exceptions;

internal sealed class FileHeader
{
	private int headerSize;
	private int fileSize;
	private String applicationVersion;
	private int maintenanceVersion;
	private int codePage;
	private int sectionCount;
	private RecordTable sectionEntries;
	/// <summary>
	/// Fourteen handle slots, filled by AssignHandle from the slot byte in the file and read back
	/// by GetHandleFrom when building.
	/// </summary>
	private ulong sectionPointer0;
	private ulong sectionPointer1;
	private ulong sectionPointer2;
	private ulong sectionPointer3;
	private ulong sectionPointer4;
	private ulong sectionPointer5;
	private ulong sectionPointer6;
	private ulong sectionPointer7;
	private ulong sectionPointer8;
	private ulong sectionPointer9;
	private ulong sectionPointer10;
	private ulong sectionPointer11;
	private ulong sectionPointer12;
	private ulong sectionPointer13;
	/// <summary>
	/// The last UInt16 that ReadHeader reads; BuildHeader computes a fresh CRC instead of reusing
	/// it.
	/// </summary>
	private int finalCheck;
	private IntegrityCheckLevel checkLevel;
	/// <summary>
	/// Raw header bytes given at construction; ReadHeader parses them, and BuildHeader does not
	/// touch them.
	/// </summary>
	private byte[] bytes;

	public FileHeader(byte[] bytes, IntegrityCheckLevel checkLevel)
	{
		this.bytes = bytes;
		this.checkLevel = checkLevel;
	}

	public int GetHeaderSize()
	{
		return headerSize;
	}

	public int GetFileSize()
	{
		return fileSize;
	}

	public void SetFileSize(int fileSize)
	{
		this.fileSize = fileSize;
	}

	public String GetVersionMarker()
	{
		return applicationVersion;
	}

	public int GetMaintenanceVersion()
	{
		return maintenanceVersion;
	}

	public int GetCodePage()
	{
		return codePage;
	}

	public int GetSectionCount()
	{
		return sectionCount;
	}

	public void SetSectionCount(int sectionCount)
	{
		this.sectionCount = sectionCount;
	}

	public RecordTable GetSectionEntries()
	{
		return sectionEntries;
	}

	public void SetSectionEntries(RecordTable sectionEntries)
	{
		this.sectionEntries = sectionEntries;
	}

	public ulong GetSectionPointer0()
	{
		return sectionPointer0;
	}

	public void SetSectionPointer0(ulong sectionPointer0)
	{
		this.sectionPointer0 = sectionPointer0;
	}

	public ulong GetSectionPointer1()
	{
		return sectionPointer1;
	}

	public ulong GetSectionPointer2()
	{
		return sectionPointer2;
	}

	public ulong GetSectionPointer3()
	{
		return sectionPointer3;
	}

	public ulong GetSectionPointer4()
	{
		return sectionPointer4;
	}

	public ulong GetSectionPointer5()
	{
		return sectionPointer5;
	}

	public ulong GetSectionPointer6()
	{
		return sectionPointer6;
	}

	public ulong GetSectionPointer7()
	{
		return sectionPointer7;
	}

	public ulong GetSectionPointer8()
	{
		return sectionPointer8;
	}

	public ulong GetSectionPointer9()
	{
		return sectionPointer9;
	}

	public ulong GetSectionPointer10()
	{
		return sectionPointer10;
	}

	public ulong GetSectionPointer11()
	{
		return sectionPointer11;
	}

	public ulong GetSectionPointer12()
	{
		return sectionPointer12;
	}

	public ulong GetSectionPointer13()
	{
		return sectionPointer13;
	}

	public int GetFinalCheck()
	{
		return finalCheck;
	}

	public void ReadHeader()
	{
		BitStream p;
		int i;
		long index;
		long offset;
		long size;
		int count;

		// At any level other than None the CRC is checked first, so a corrupt header throws before
		// any field changes.
		if(checkLevel != IntegrityCheckLevel.None)
		{
			// Check the CRC (should match what is stored)
			p = new BitStream(bytes);
			p.ReadUniqueId();
			// where is the stored block length; skipping where - 14 bytes lands on the stored CRC.
			int where = p.ReadInt32();
			p.SkipBytes(where - 14);
			int checkValue = p.ReadUInt16();
			int crc;
			// The CRC runs from offset 16 for where - 10 bytes. For BuildHeader output, where is
			// info.Length + 10, so this covers exactly the info block after the 16-byte start
			// sentinel.
			Crc16Calculator checker = new Crc16Calculator(bytes, 16L, (long)(where-10), (ushort)49345);
			crc = checker.ComputeSum();
			if(checkValue != crc)
			{
				throw new FileCorruptException("Header Section failed CRC check.");
			}
		} // end if

		p = new BitStream(bytes);
		p.ReadUniqueId();
		headerSize = p.ReadInt32();
		fileSize = p.ReadSmallTagged();
		// Six bytes form the version marker; the five bytes after it are skipped.
		applicationVersion = string.Empty;
		applicationVersion += Convert.ToChar(p.ReadByte());
		applicationVersion += Convert.ToChar(p.ReadByte());
		applicationVersion += Convert.ToChar(p.ReadByte());
		applicationVersion += Convert.ToChar(p.ReadByte());
		applicationVersion += Convert.ToChar(p.ReadByte());
		applicationVersion += Convert.ToChar(p.ReadByte());
		p.ReadByte();
		p.ReadByte();
		p.ReadByte();
		p.ReadByte();
		p.ReadByte();
		// The byte after the maintenance version and the compact integer after that are skipped;
		// these are the places where BuildHeader writes 1 and 1559.
		maintenanceVersion = p.ReadByte();
		p.ReadByte();
		p.ReadCompactSmallInt();
		codePage = p.ReadUInt16();
		sectionEntries = new RecordTable();
		sectionCount = p.ReadSmallTagged();
		// Each section record is an index byte followed by two tagged values, for offset and size.
		for(i=0; i<sectionCount; i++)
		{
			index = p.ReadByte();
			offset = p.ReadSmallTagged();
			size = p.ReadSmallTagged();
			sectionEntries.AddEntry(index, offset, size);
		} // end for

		// Each handle record is a length byte, a slot number, then that many big-endian bytes.
		count = p.ReadCompactSmallInt();
		for(i=0; i<count; i++)
		{
			int length = p.ReadByte();
			int which = p.ReadByte();
			ulong handle = LoadByteByByte(p, length);
			AssignHandle(which, handle);
		} // end for

		finalCheck = p.ReadUInt16();
	}

	/// <summary>
	/// Builds the value from byteCount bytes, most significant first: bytes 01 2a give 0x012a =
	/// 298. With more than eight bytes the earliest ones are shifted out of the ulong.
	/// </summary>
	private ulong LoadByteByByte(BitStream p, int byteCount)
	{
		ulong ret;
		int i;
		bool first;

		first = true;
		ret = 0;
		for(i=0; i<byteCount; i++)
		{
			byte data;

			data = (byte)p.ReadByte();
			if(first)
			{
				first = false;
			}
			else
			{
				ret <<= 8;
			} // end if
			ret |= data;
		} // end for

		return ret;
	}

	/// <summary>
	/// Slot numbers outside 0 to 13 are ignored, and a repeated slot keeps the last handle read for
	/// it.
	/// </summary>
	private void AssignHandle(int which, ulong handle)
	{
		if(which == 0) sectionPointer0 = handle;
		if(which == 1) sectionPointer1 = handle;
		if(which == 2) sectionPointer2 = handle;
		if(which == 3) sectionPointer3 = handle;
		if(which == 4) sectionPointer4 = handle;
		if(which == 5) sectionPointer5 = handle;
		if(which == 6) sectionPointer6 = handle;
		if(which == 7) sectionPointer7 = handle;
		if(which == 8) sectionPointer8 = handle;
		if(which == 9) sectionPointer9 = handle;
		if(which == 10) sectionPointer10 = handle;
		if(which == 11) sectionPointer11 = handle;
		if(which == 12) sectionPointer12 = handle;
		if(which == 13) sectionPointer13 = handle;
	}

	/// <summary>
	/// Both searches begin at len. sentinel1Position is where the start sentinel begins;
	/// sentinel2Position is the span from there to the last byte of the end sentinel. Example:
	/// start at 100 and end sentinel at 300 give 300 + 16 - 100 = 216. If either pattern is
	/// missing, the method throws FileCorruptException.
	/// </summary>
	public static void FindSentinelBounds(TempFileStream stream, long len, out long sentinel1Position, out long sentinel2Position)
	{
		byte[] startSentinel;
		byte[] endSentinel;
		long sent1;
		long sent2;

		sentinel1Position = 0;
		sentinel2Position = 0;

		startSentinel = new byte[16];
		startSentinel[0] = 0xd4;
		startSentinel[1] = 0x7b;
		startSentinel[2] = 0x21;
		startSentinel[3] = 0xce;
		startSentinel[4] = 0x28;
		startSentinel[5] = 0x93;
		startSentinel[6] = 0x9f;
		startSentinel[7] = 0xbf;
		startSentinel[8] = 0x53;
		startSentinel[9] = 0x24;
		startSentinel[10] = 0x40;
		startSentinel[11] = 0x09;
		startSentinel[12] = 0x12;
		startSentinel[13] = 0x3c;
		startSentinel[14] = 0xaa;
		startSentinel[15] = 0x01;

		sent1 = FindSentinel(stream, startSentinel, len);
		if(sent1 < 0)
		{
			throw new FileCorruptException("Unable to read H19 Start Sentinel.");
		}

		endSentinel = new byte[16];
		endSentinel[0] = 0x2b;
		endSentinel[1] = 0x84;
		endSentinel[2] = 0xde;
		endSentinel[3] = 0x31;
		endSentinel[4] = 0xd7;
		endSentinel[5] = 0x6c;
		endSentinel[6] = 0x60;
		endSentinel[7] = 0x40;
		endSentinel[8] = 0xac;
		endSentinel[9] = 0xdb;
		endSentinel[10] = 0xbf;
		endSentinel[11] = 0xf6;
		endSentinel[12] = 0xed;
		endSentinel[13] = 0xc3;
		endSentinel[14] = 0x55;
		endSentinel[15] = 0xfe;

		sent2 = FindSentinel(stream, endSentinel, len);
		if(sent2 < 0)
		{
			throw new FileCorruptException("Unable to read H19 End Sentinel.");
		}

		sentinel1Position = sent1;
		sentinel2Position = sent2 + 16 - sent1;
	}

	/// <summary>
	/// Slides a 16-byte window forward one byte at a time from startAt and returns the first
	/// position that matches, or -1 once the last window that fits in the stream has been tried.
	/// </summary>
	private static long FindSentinel(TempFileStream stream, byte[] entire, long startAt)
	{
		long ret;
		byte[] toTest;
		long where;
		bool found;

		ret = 0;
		found = false;

		where = startAt;
		do
		{
			toTest = new byte[16];
			stream.ReadRange(where, 16, toTest);
			bool isMatch;
			int i;

			isMatch = true;
			for(i=0; i<16; i++)
			{
				if(toTest[i] != entire[i])
				{
					isMatch = false;
					break;
				}
			}
			if(isMatch)
			{
				ret = where;
				found = true;
				break;
			}
			where = where + 1;
		} while((where + 16) <= stream.GetLength());

		if(!found) ret = -1;

		return ret;
	}

	/// <summary>
	/// Serializes the current fields, with fixed values where ReadHeader skips bytes.
	/// </summary>
	public byte[] BuildHeader()
	{
		BitStream w;
		int i;

		w = new BitStream();
		w.StartWriting();
		// Placeholder for the length word, patched once the size of info is known.
		w.WriteInt32(0);
		w.WriteSmallTagged(fileSize);
		// The marker is always these six bytes; the applicationVersion read by ReadHeader is not
		// written back.
		w.WriteByte((byte)'A');
		w.WriteByte((byte)'C');
		w.WriteByte((byte)'1');
		w.WriteByte((byte)'0');
		w.WriteByte((byte)'1');
		w.WriteByte((byte)'5');
		w.WriteByte((byte)0);
		w.WriteByte((byte)0);
		w.WriteByte((byte)0);
		w.WriteByte((byte)0);
		w.WriteByte((byte)0);
		w.WriteByte((byte)maintenanceVersion);
		w.WriteByte((byte)1);
		w.WriteCompactSmallInt(1559);
		w.WriteUInt16(codePage);
		// Each section entry becomes one byte followed by two tagged values, the shape ReadHeader
		// parses.
		w.WriteSmallTagged(sectionCount);
		for(i=0; i<sectionCount; i++)
		{
			w.WriteByte((byte)sectionEntries.GetEntries()[i].GetOffset());
			w.WriteSmallTagged((int)sectionEntries.GetEntries()[i].GetSize());
			w.WriteSmallTagged((int)sectionEntries.GetEntries()[i].GetPaddedSize());
		} // end for
		// All fourteen slots are written, including those still zero, which encode as a single
		// 0x00 byte.
		w.WriteCompactSmallInt(14);
		for(i=0; i<14; i++)
		{
			ulong ui;
			byte[] bytes;

			ui = GetHandleFrom(i);
			bytes = LoadWithShiftFrom(ui);
			w.WriteByte((byte)bytes.Length);
			w.WriteByte((byte)i);
			w.WriteBytes(bytes);
		} // end for

		byte[] info;

		info = w.FinishWriting();
		w = new BitStream();
		w.StartWriting();
		// The length word counts info plus the two CRC bytes and eight zero bytes; for example, a
		// 90-byte info stores 100.
		w.WriteInt32(info.Length+2+8);
		byte[] bitPattern;
		bitPattern = w.FinishWriting();
		info[0] = bitPattern[0];
		info[1] = bitPattern[1];
		info[2] = bitPattern[2];
		info[3] = bitPattern[3];
		Crc16Calculator crc;
		byte[] crcBytes;

		// The CRC is taken over info after the length word is patched, so the patch has to come
		// first.
		crc = new Crc16Calculator(info, (long)info.Length, (ushort)49345);
		ushort crcValue;
		crcValue = crc.ComputeSum();

		w = new BitStream();
		w.StartWriting();
		w.WriteUInt16((int)crcValue);
		crcBytes = w.FinishWriting();

		byte[] sentinel;
		// The layout is 16 sentinel bytes, then info, then 26 trailing bytes: two CRC bytes, eight
		// zero bytes and the 16-byte end sentinel.
		sentinel = new byte[(16 + info.Length + 2 + 8 + 16)];
		sentinel[0] = 0xd4;
		sentinel[1] = 0x7b;
		sentinel[2] = 0x21;
		sentinel[3] = 0xce;
		sentinel[4] = 0x28;
		sentinel[5] = 0x93;
		sentinel[6] = 0x9f;
		sentinel[7] = 0xbf;
		sentinel[8] = 0x53;
		sentinel[9] = 0x24;
		sentinel[10] = 0x40;
		sentinel[11] = 0x09;
		sentinel[12] = 0x12;
		sentinel[13] = 0x3c;
		sentinel[14] = 0xaa;
		sentinel[15] = 0x01;
		for(i=0; i<info.Length; i++)
		{
			sentinel[16+i] = info[i];
		} // end for
		sentinel[info.Length+16+0] = crcBytes[0];
		sentinel[info.Length+16+1] = crcBytes[1];
		sentinel[info.Length+16+2] = (byte)0x00;
		sentinel[info.Length+16+3] = (byte)0x00;
		sentinel[info.Length+16+4] = (byte)0x00;
		sentinel[info.Length+16+5] = (byte)0x00;
		sentinel[info.Length+16+6] = (byte)0x00;
		sentinel[info.Length+16+7] = (byte)0x00;
		sentinel[info.Length+16+8] = (byte)0x00;
		sentinel[info.Length+16+9] = (byte)0x00;
		sentinel[info.Length+16+10] = (byte)0x2b;
		sentinel[info.Length+16+11] = (byte)0x84;
		sentinel[info.Length+16+12] = (byte)0xde;
		sentinel[info.Length+16+13] = (byte)0x31;
		sentinel[info.Length+16+14] = (byte)0xd7;
		sentinel[info.Length+16+15] = (byte)0x6c;
		sentinel[info.Length+16+16] = (byte)0x60;
		sentinel[info.Length+16+17] = (byte)0x40;
		sentinel[info.Length+16+18] = (byte)0xac;
		sentinel[info.Length+16+19] = (byte)0xdb;
		sentinel[info.Length+16+20] = (byte)0xbf;
		sentinel[info.Length+16+21] = (byte)0xf6;
		sentinel[info.Length+16+22] = (byte)0xed;
		sentinel[info.Length+16+23] = (byte)0xc3;
		sentinel[info.Length+16+24] = (byte)0x55;
		sentinel[info.Length+16+25] = (byte)0xfe;

		return sentinel;
	}

	/// <summary>
	/// Encodes value as big-endian bytes with no leading zeros: 298 gives 01 2a. 0 still gives one
	/// 0x00 byte, because the loop body runs once before the test. LoadByteByByte reverses this
	/// encoding.
	/// </summary>
	private byte[] LoadWithShiftFrom(ulong value)
	{
		byte[] ret;
		ulong working;
		System.Collections.Generic.List<byte> list;

		list = null;
		working = value;
		list = new System.Collections.Generic.List<byte>();
		do
		{
			byte piece;

			piece = (byte)(working & 0xff);
			list.Add(piece);
			working >>= 8;
		} while(working != 0UL); // end while
		list.Reverse();
		ret = list.ToArray();
		return ret;
	}

	/// <summary>
	/// Slots outside 0 to 13 return 0.
	/// </summary>
	private ulong GetHandleFrom(int which)
	{
		ulong ret = 0;

		if(which == 0) ret = sectionPointer0;
		if(which == 1) ret = sectionPointer1;
		if(which == 2) ret = sectionPointer2;
		if(which == 3) ret = sectionPointer3;
		if(which == 4) ret = sectionPointer4;
		if(which == 5) ret = sectionPointer5;
		if(which == 6) ret = sectionPointer6;
		if(which == 7) ret = sectionPointer7;
		if(which == 8) ret = sectionPointer8;
		if(which == 9) ret = sectionPointer9;
		if(which == 10) ret = sectionPointer10;
		if(which == 11) ret = sectionPointer11;
		if(which == 12) ret = sectionPointer12;
		if(which == 13) ret = sectionPointer13;

		return ret;
	}
}

/// <summary>
/// Orders LinetypeEntry objects by name with culture-sensitive string.Compare; LinetypeEntry has
/// already trimmed and upper-cased those names.
/// </summary>
internal sealed class LinetypeNameComparer : IComparer<LinetypeEntry>
{
	public LinetypeNameComparer()
	{
	}

	public int Compare(LinetypeEntry x, LinetypeEntry y)
	{
		int ret = string.Compare(x.GetName(), y.GetName());
		return ret;
	}
}
