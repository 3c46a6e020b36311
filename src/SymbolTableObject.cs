/*
 * Decodes a table-style drawing object whose handle data lists a variable number of entry handles,
 * which are collected into symbolHandles. ReadFromBytes picks a parser for each file version: R15,
 * R18 (also used for R21), R24 and R27. Each parser reads the size prefix, the object's own handle
 * into uniqueId, any extended data and the entry count. It then jumps with SeekBitPosition to the
 * handle data, skips the leading handles and reads one handle per entry. The versions differ in
 * how the bit size is found and in how many leading handles come before the entries.
 */
using System;
using System.Collections.Generic;

using PelvoLix.Zaldezo;

internal sealed class SymbolTableObject : DrawingObject
{
	private List<UInt64> symbolHandles;

	/// <summary>
	/// Apart from setting the object kind, construction sets the view's lookup index to vport.
	/// </summary>
	public SymbolTableObject(Drawing drawing, ViewportList view, int vport) : base(drawing)
	{
		objectKind = ObjectType.SymbolTable;
		view.SetLookupIndex(vport);
	}

	public List<UInt64> GetSymbolHandles()
	{
		return symbolHandles;
	}

	internal override void ReadFromBytes(byte[] bytes, FileVersion fileVersion)
	{
		// A version not listed here leaves symbolHandles null, so GetSymbolHandles then returns
		// null.
		if(fileVersion == FileVersion.R15)
		{
			WhenR15(bytes);
			return;
		}

		if(fileVersion == FileVersion.R18)
		{
			WhenR18(bytes);
			return;
		}

		if(fileVersion == FileVersion.R21)
		{
			WhenR18(bytes);
			return;
		}

		if(fileVersion == FileVersion.R24)
		{
			WhenR24(bytes);
			return;
		}

		if(fileVersion == FileVersion.R27)
		{
			WhenR27(bytes);
			return;
		}
	}

	private void WhenR15(byte[] bytes)
	{
		int sizeInBits;
		int xdataSize;
		int numClasses;
		CompactInteger handle;
		int i;
		BitStream w;

		w = new BitStream(bytes);
		int where;

		// Only the encoded length of the size prefix is kept; together with sizeInBits it locates
		// the handle data.
		w.ReadCompactInt32WithLength(out where);
		w.ReadCompactSmallInt();
		sizeInBits = w.ReadInt32();
		handle = new CompactInteger();
		handle.ReadValue(w);
		uniqueId = handle.GetValue();
		xdataSize = w.ReadCompactSmallInt();

		// A non-zero size means extended data follows, and it is consumed before the remaining
		// fields.
		if(xdataSize == 0)
		{
			hasXData = false;
		}
		else
		{
			ReadExtendedData(xdataSize, w);
			hasXData = true;
		} // end if

		w.ReadSmallTagged();
		// The number of entry handles to read at the end.
		numClasses = w.ReadSmallTagged();
		w = SeekBitPosition(sizeInBits, where, bytes);
		// R15 always has two leading handles before the entries, and both are discarded.
		handle.ReadValue(w);
		handle.ReadValue(w);
		symbolHandles = new List<UInt64>();
		for(i=0; i<numClasses; i++)
		{
			handle.ReadValue(w);
			symbolHandles.Add(handle.GetValue());
		} // end for
	}

	private void WhenR18(byte[] bytes)
	{
		int sizeInBits;
		int xdataSize;
		int numClasses;
		CompactInteger handle;
		bool readSecondHandle;
		int i;
		BitStream p;

		p = new BitStream(bytes);
		int size0;
		p.ReadCompactInt32WithLength(out size0);
		p.ReadCompactSmallInt();

		sizeInBits = p.ReadInt32();

		handle = new CompactInteger();
		handle.ReadValue(p);
		uniqueId = handle.GetValue();

		xdataSize = p.ReadCompactSmallInt();

		if(xdataSize == 0)
		{
			hasXData = false;
		}
		else
		{
			ReadExtendedData(xdataSize, p);
			hasXData = true;
		} // end if

		p.ReadSmallTagged();
		// A 0 bit means a second leading handle is present; a 1 bit means there is only one.
		readSecondHandle = p.ReadOneBit() == 0;
		numClasses = p.ReadSmallTagged();
		p = SeekBitPosition(sizeInBits, size0, bytes);
		handle.ReadValue(p);
		if(readSecondHandle) handle.ReadValue(p);
		symbolHandles = new List<UInt64>();
		for(i=0; i<numClasses; i++)
		{
			handle.ReadValue(p);
			symbolHandles.Add(handle.GetValue());
		} // end for
	}

	private void WhenR24(byte[] bytes)
	{
		int sizeInBits;
		int xdataSize;
		int numClasses;
		CompactInteger handle;
		bool readSecondHandle;
		int i;
		BitStream p;

		p = new BitStream(bytes);
		int size0;
		int wide;
		int trailLength;
		int trailBits;
		int dataStart;

		// From R24 on, the size prefix is followed by a varint that is subtracted from the bit
		// count. 40 bytes with a value of 12 give sizeInBits 308, and the handle data starts after
		// both prefixes.
		wide = p.ReadCompactInt32WithLength(out size0);
		trailBits = (int)p.ReadVarUInt64WithLength(out trailLength);
		dataStart = size0 + trailLength;
		sizeInBits = wide * 8 - trailBits;
		// Tagged value read and discarded; this layout has no Int32 bit size.
		p.ReadTaggedInt();

		handle = new CompactInteger();
		handle.ReadValue(p);
		uniqueId = handle.GetValue();

		xdataSize = p.ReadCompactSmallInt();

		if(xdataSize == 0)
		{
			hasXData = false;
		}
		else
		{
			ReadExtendedData(xdataSize, p);
			hasXData = true;
		} // end if

		p.ReadSmallTagged();
		readSecondHandle = p.ReadOneBit() == 0;
		numClasses = p.ReadSmallTagged();
		p = SeekBitPosition(sizeInBits, dataStart, bytes);
		handle.ReadValue(p);
		if(readSecondHandle) handle.ReadValue(p);
		symbolHandles = new List<UInt64>();
		for(i=0; i<numClasses; i++)
		{
			handle.ReadValue(p);
			symbolHandles.Add(handle.GetValue());
		} // end for
	}

	private void WhenR27(byte[] bytes)
	{
		int sizeInBits;
		int xdataSize;
		int numClasses;
		CompactInteger handle;
		bool readSecondHandle;
		int i;
		BitStream p;

		p = new BitStream(bytes);
		int size0;
		int wide;
		int trailLength;
		int trailBits;
		int dataStart;

		wide = p.ReadCompactInt32WithLength(out size0);
		trailBits = (int)p.ReadVarUInt64WithLength(out trailLength);
		dataStart = size0 + trailLength;
		sizeInBits = wide * 8 - trailBits;
		p.ReadTaggedInt();

		handle = new CompactInteger();
		handle.ReadValue(p);
		uniqueId = handle.GetValue();

		xdataSize = p.ReadCompactSmallInt();

		if(xdataSize == 0)
		{
			hasXData = false;
		}
		else
		{
			ReadExtendedData(xdataSize, p);
			hasXData = true;
		} // end if

		p.ReadSmallTagged();
		readSecondHandle = p.ReadOneBit() == 0;
		// R27 has one more flag bit here, which is read and ignored.
		p.ReadOneBit();
		numClasses = p.ReadSmallTagged();
		p = SeekBitPosition(sizeInBits, dataStart, bytes);
		handle.ReadValue(p);
		if(readSecondHandle) handle.ReadValue(p);
		symbolHandles = new List<UInt64>();
		// handle is reused, so each value is copied out right after its ReadValue call.
		for(i=0; i<numClasses; i++)
		{
			handle.ReadValue(p);
			symbolHandles.Add(handle.GetValue());
		} // end for
	}
}
