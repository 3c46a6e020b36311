using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Represents an XRECORD object: application data kept as a run of group-coded values. The
	/// values are kept as the bytes stored in the file.
	/// </summary>
	public class XRecord : DrawingObject
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		byte[] data;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		int cloningFlag;

		internal XRecord(Drawing drawing) : base(drawing)
		{
			objectKind = ObjectType.XRecord;
		}

		/// <summary>
		/// The group-coded data bytes: for each value a 16-bit group code followed by the value in
		/// the form its group code calls for.
		/// </summary>
		public byte[] Data
		{
			get
			{
				return data;
			}
		}

		/// <summary>
		/// How duplicate records are handled when the record is cloned (DXF group 280).
		/// </summary>
		public int CloningFlag
		{
			get
			{
				return cloningFlag;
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
				ReadR24(bytes, fileVersion);
			}
			else if (fileVersion == FileVersion.R27)
			{
				ReadR24(bytes, fileVersion);
			}
		}

		/// <summary>
		/// In this layout the extension dictionary handle is always stored; zero means there is
		/// none.
		/// </summary>
		void ReadR15(byte[] bytes)
		{
			BitStream dataStream = new BitStream(bytes);
			int headerLength;
			dataStream.ReadCompactInt32WithLength(out headerLength);
			dataStream.ReadCompactSmallInt();
			int handleBits = dataStream.ReadInt32();
			CompactInteger handle = new CompactInteger();
			ReadHandleAndExtendedData(dataStream, handle);
			int reactorCount = dataStream.ReadSmallTagged();
			ReadRecordData(dataStream);
			dataStream = SeekBitPosition(handleBits, headerLength, bytes);
			handle.ReadValue(dataStream);
			for (int i = 0; i < reactorCount; i++)
			{
				handle.ReadValue(dataStream);
			}
			handle.ReadValue(dataStream);
			if (handle.GetValue() == 0)
			{
				hasExtensionDictionary = false;
			}
			else
			{
				extensionDictionaryHandle = handle.GetValue();
				hasExtensionDictionary = true;
			}
		}

		/// <summary>
		/// From R18 on, a 0 bit after the reactor count means an extension dictionary handle is
		/// stored. R21 has the same layout.
		/// </summary>
		void ReadR18(byte[] bytes)
		{
			BitStream dataStream = new BitStream(bytes);
			int headerLength;
			dataStream.ReadCompactInt32WithLength(out headerLength);
			dataStream.ReadCompactSmallInt();
			int handleBits = dataStream.ReadInt32();
			CompactInteger handle = new CompactInteger();
			ReadHandleAndExtendedData(dataStream, handle);
			int reactorCount = dataStream.ReadSmallTagged();
			bool hasDictionaryHandle = dataStream.ReadOneBit() == 0;
			ReadRecordData(dataStream);
			dataStream = SeekBitPosition(handleBits, headerLength, bytes);
			ReadOwnerHandles(dataStream, handle, reactorCount, hasDictionaryHandle);
		}

		/// <summary>
		/// The handle region is located from its stored bit length instead of a stored int. R27 has
		/// one more bit after the extension dictionary flag.
		/// </summary>
		void ReadR24(byte[] bytes, FileVersion fileVersion)
		{
			BitStream dataStream = new BitStream(bytes);
			int sizeLength;
			int objectSize = dataStream.ReadCompactInt32WithLength(out sizeLength);
			int handleSizeLength;
			int handleStreamBits = (int)dataStream.ReadVarUInt64WithLength(out handleSizeLength);
			int headerLength = sizeLength + handleSizeLength;
			int handleBits = objectSize * 8 - handleStreamBits;
			dataStream.ReadTaggedInt();
			CompactInteger handle = new CompactInteger();
			ReadHandleAndExtendedData(dataStream, handle);
			int reactorCount = dataStream.ReadSmallTagged();
			bool hasDictionaryHandle = dataStream.ReadOneBit() == 0;
			if (fileVersion == FileVersion.R27)
			{
				dataStream.ReadOneBit();
			}
			ReadRecordData(dataStream);
			dataStream = SeekBitPosition(handleBits, headerLength, bytes);
			ReadOwnerHandles(dataStream, handle, reactorCount, hasDictionaryHandle);
		}

		/// <summary>
		/// The byte count, the data bytes, and the cloning flag.
		/// </summary>
		void ReadRecordData(BitStream dataStream)
		{
			int byteCount = dataStream.ReadSmallTagged();
			data = new byte[byteCount];
			for (int i = 0; i < byteCount; i++)
			{
				data[i] = (byte)dataStream.ReadByte();
			}
			cloningFlag = dataStream.ReadCompactSmallInt();
		}
	}
}
