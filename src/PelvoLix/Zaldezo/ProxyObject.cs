/*
 * Reads a proxy object's record and fills in its application name and class name. Each version
 * reader walks the same object header: a size, a unique id taken from a compact handle, optional
 * extended data, and then the class number. What differs is which prefix fields and flag bits are
 * skipped before the class number. After reading, the class number picks the matching class
 * definition from the drawing.
 */
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// A ProxyObject is a database resident instance of a class that is not supported
	/// by this version of ACE.This occurs whenever a dwg file is saved in a more recent
	/// version of ACE containing user entities if the user class is not loaded in the
	/// previous one.
	/// </summary>
	public class ProxyObject : DrawingObject
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		int classNumber;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		string className;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		string appName;

		internal ProxyObject(Drawing drawing) : base(drawing)
		{
			objectKind = ObjectType.ProxyObject;
		}

		public int ClassNumber
		{
			get
			{
				return classNumber;
			}
		}

		public string AppName
		{
			get
			{
				return appName;
			}
		}

		public string ClassName
		{
			get
			{
				return className;
			}
		}

		internal override void ReadFromBytes(byte[] bytes, FileVersion fileVersion)
		{
			if (fileVersion == FileVersion.R15)
			{
				ReadR15(bytes);
			}
			else if (fileVersion == FileVersion.R18)
			{
				ReadR18(bytes);
			}
			else if (fileVersion == FileVersion.R21)
			{
				ReadR18(bytes);
			}
			else if (fileVersion == FileVersion.R24)
			{
				ReadR24(bytes);
			}
			else if (fileVersion == FileVersion.R27)
			{
				ReadR27(bytes);
			}
			// Class numbers are offset by 500 into the definitions list, so number 502 selects
			// entry 2. A class number below 500 or past the end of the list has no entry.
			ClassDefinition definition = drawing.Classes.Definitions[classNumber - 500];
			appName = definition.AppName;
			className = definition.ClassName;
		}

		void ReadR15(byte[] bytes)
		{
			BitStream dataStream = new BitStream(bytes);
			// The leading size, the compact value and the 32-bit value are read only to move the
			// stream forward. R15 keeps none of them.
			dataStream.ReadCompactInt32();
			dataStream.ReadCompactSmallInt();
			dataStream.ReadInt32();
			CompactInteger handle = new CompactInteger();
			handle.ReadValue(dataStream);
			uniqueId = handle.GetValue();
			// A size of 0 means no extended data follows. Any other size is passed to
			// ReadExtendedData, which reads the data from the same stream before the reader
			// continues.
			int xDataSize = dataStream.ReadCompactSmallInt();
			if (xDataSize == 0)
			{
				hasXData = false;
			}
			else
			{
				ReadExtendedData(xDataSize, dataStream);
				hasXData = true;
			}
			// This value is discarded. The class number is the next tagged value.
			dataStream.ReadSmallTagged();
			classNumber = dataStream.ReadSmallTagged();
		}

		void ReadR18(byte[] bytes)
		{
			BitStream dataStream = new BitStream(bytes);
			dataStream.ReadCompactInt32();
			dataStream.ReadCompactSmallInt();
			dataStream.ReadInt32();
			CompactInteger handle = new CompactInteger();
			handle.ReadValue(dataStream);
			uniqueId = handle.GetValue();
			int xDataSize = dataStream.ReadCompactSmallInt();
			if (xDataSize == 0)
			{
				hasXData = false;
			}
			else
			{
				ReadExtendedData(xDataSize, dataStream);
				hasXData = true;
			}
			dataStream.ReadSmallTagged();
			// Starting with R18, one extra bit comes before the class number. It must be consumed,
			// or the class number would be read one bit off.
			dataStream.ReadOneBit();
			classNumber = dataStream.ReadSmallTagged();
		}

		void ReadR24(byte[] bytes)
		{
			BitStream dataStream = new BitStream(bytes);
			dataStream.ReadCompactInt32();
			// R24 and R27 begin with a compact size, a variable-length handle bit count and a
			// tagged value in place of the older 32-bit field.
			dataStream.ReadVarUInt64();
			dataStream.ReadTaggedInt();
			CompactInteger handle = new CompactInteger();
			handle.ReadValue(dataStream);
			uniqueId = handle.GetValue();
			int xDataSize = dataStream.ReadCompactSmallInt();
			if (xDataSize == 0)
			{
				hasXData = false;
			}
			else
			{
				ReadExtendedData(xDataSize, dataStream);
				hasXData = true;
			}
			dataStream.ReadSmallTagged();
			dataStream.ReadOneBit();
			classNumber = dataStream.ReadSmallTagged();
		}

		void ReadR27(byte[] bytes)
		{
			BitStream dataStream = new BitStream(bytes);
			dataStream.ReadCompactInt32();
			dataStream.ReadVarUInt64();
			dataStream.ReadTaggedInt();
			CompactInteger handle = new CompactInteger();
			handle.ReadValue(dataStream);
			uniqueId = handle.GetValue();
			int xDataSize = dataStream.ReadCompactSmallInt();
			if (xDataSize == 0)
			{
				hasXData = false;
			}
			else
			{
				ReadExtendedData(xDataSize, dataStream);
				hasXData = true;
			}
			dataStream.ReadSmallTagged();
			dataStream.ReadOneBit();
			// R27 has a second flag bit before the class number, so ReadR27 is a separate reader
			// from ReadR24.
			dataStream.ReadOneBit();
			classNumber = dataStream.ReadSmallTagged();
		}
	}
}
