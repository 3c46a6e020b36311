/*
 * Reads byte ranges out of a TempFileStream. Two overloads return constant slices: 81 bytes from
 * offset 0, and 4 bytes from offset 21. The IBitSource overloads read 9 × GetLeadingInt() bytes
 * starting at a FileHeader5's fixed length. The indexed overload puts together one file record's
 * data from its blocks, found through an entry table. Sizes taken from the section header pass
 * through CheckedRangeSize, which throws FileCorruptException when the range falls outside the
 * stream.
 */
using PelvoLix.Zaldezo.Exceptions;

internal sealed class ObjectDataReader : ObjectReaderBase
{
	public ObjectDataReader(TempFileStream stream) : base(stream)
	{
	}

	public override byte[] ReadBytes()
	{
		byte[] ret;

		ret = new byte[81];
		source.ReadRange(0L, 81, ret);

		return ret;
	}

	public override byte[] ReadEmpty()
	{
		return null;
	}

	public override byte[] ReadBytes(Packet packet)
	{
		byte[] ret;

		ret = new byte[4];
		source.ReadRange(21L, 4, ret);

		return ret;
	}

	public override byte[] ReadBytes(IBitSource section)
	{
		byte[] ret;
		FileHeader5 sectionPlus;
		int size;

		// The cast through object throws InvalidCastException if section is not a FileHeader5. A
		// leading int of 3 reads 27 bytes starting at GetFixedLength().
		sectionPlus = (FileHeader5)(object)section;
		size = CheckedRangeSize((long)sectionPlus.GetFixedLength(), 9L * sectionPlus.GetLeadingInt());
		ret = new byte[size];
		source.ReadRange((long)sectionPlus.GetFixedLength(), size, ret);

		return ret;
	}

	public override byte[] ReadBytes(IBitSource objects, EntryTableBase entries)
	{
		byte[] ret;
		FileHeader5 objects2;
		int size;

		objects2 = (FileHeader5)(object)objects;
		// The same read as the single-argument overload; entries has no effect on it.
		size = CheckedRangeSize((long)objects2.GetFixedLength(), 9L * objects2.GetLeadingInt());
		ret = new byte[size];
		source.ReadRange((long)objects2.GetFixedLength(), size, ret);

		return ret;
	}

	/// <summary>
	/// Narrows a long size to int after checking that the range fits the stream; testing position
	/// &gt; Length - size avoids overflowing position + size.
	/// </summary>
	private int CheckedRangeSize(long position, long size)
	{
		if(position < 0L || size < 0L || size > int.MaxValue || position > source.GetLength() - size)
		{
			throw new FileCorruptException("Section size exceeds file bounds.");
		}

		return (int)size;
	}

	public override byte[] ReadBytes(ulong index, EntryTableBase entries, SectionBase section)
	{
		int i;
		FileRecord map = null;
		byte[] ret = null;

		// Takes the first file record whose GetCrc() equals index; if none matches, or GetOffset()
		// is not positive, the method returns null.
		for(i=0; i<section.GetFileRecords().Count; i++)
		{
			if(section.GetFileRecords()[i].GetCrc() == index)
			{
				map = section.GetFileRecords()[i];
				break;
			}
		} // end for

		if(map != null && map.GetOffset() > 0L)
		{
			long where;
			int count;
			byte[] bytes;
			int l;

			// GetOffset() serves as the total output length, and GetSize() is passed along as
			// where.
			ret = new byte[map.GetOffset()];
			count = 0;
			where = map.GetSize();
			// Blocks are copied in list order until the buffer is full; the break cuts off the
			// last block partway.
			for(i=0; i<map.GetBlocks().Count && count < map.GetOffset(); i++)
			{
				bytes = GetAllocationBytes(map.GetBlocks()[i], where, entries);
				for(l=0; l<bytes.Length; l++)
				{
					ret[count++] = bytes[l];
					if(count == map.GetOffset()) break;
				} // end for
			} // end for
		}  // end if

		return ret;
	}

	private byte[] GetAllocationBytes(BlockExtents allocation, long where, EntryTableBase entries)
	{
		byte[] bytes;
		BlockEntry entry;

		bytes = null;
		// The entry is found by the block's source offset; its padded size in bytes is read
		// starting at the position given by GetSize().
		entry = entries.FindEntry(allocation.GetSourceOffset());
		bytes = new byte[entry.GetPaddedSize()];
		source.ReadRange(entry.GetSize(), (int)entry.GetPaddedSize(), bytes);

		return bytes;
	}
}
