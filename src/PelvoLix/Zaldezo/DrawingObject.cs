/*
 * Serves as the base for each object read from a drawing's binary records. It holds the object's
 * handle, its owning drawing, flags and its per-application extended data, and gives subclasses
 * shared parsing steps. ReadHandleAndExtendedData fills uniqueId and, when a size is present,
 * calls ReadExtendedData, which groups typed items under each registered application handle.
 * WriteExtendedData and EncodeDataItems turn those groups back into the same size, handle and
 * items layout. SeekBitPosition and SeekRecordStart place a BitStream at a bit offset inside a
 * byte array, and AppendCrc frames a byte array with a length prefix and a two-byte CRC-16.
 */
namespace PelvoLix.Zaldezo
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Runtime.CompilerServices;

	public abstract class DrawingObject
	{
		/// <summary>
		/// Internal fields are written directly by readers in this assembly; the public properties
		/// only read them.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal ObjectType objectKind;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal ulong uniqueId;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal bool hasXData;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal bool hasExtensionDictionary;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal Drawing drawing;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal bool isEntity;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private RegAppExtendedDataList extendedData;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal ulong extensionDictionaryHandle;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Dictionary extensionDictionary;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal bool isDirty;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal List<ulong> ownedHandles;

		/// <summary>
		/// Each subclass parses its own record from the raw bytes for the given file version.
		/// </summary>
		internal abstract void ReadFromBytes(byte[] data, FileVersion version);

		internal DrawingObject(Drawing drawing)
		{
			this.drawing = drawing;
			this.isEntity = false;
			this.isDirty = false;
			this.ownedHandles = new List<ulong>();
		}

		public ObjectType ObjectType
		{
			get
			{
				return this.objectKind;
			}
		}

		public bool IsEntity
		{
			get
			{
				return this.isEntity;
			}
		}

		public ulong UniqueId
		{
			get
			{
				return this.uniqueId;
			}
		}

		public bool HasXData
		{
			get
			{
				return this.hasXData;
			}
		}

		public RegAppExtendedDataList ExtendedData
		{
			get
			{
				return this.extendedData;
			}
		}

		public bool HasExtensionDictionary
		{
			get
			{
				return this.hasExtensionDictionary;
			}
		}

		public Drawing Drawing
		{
			get
			{
				return this.drawing;
			}
		}

		public Dictionary ExtensionDictionary
		{
			get
			{
				// Loads the dictionary from the drawing's object table on first access and caches
				// it. When the flag is false the property returns null. If the lookup gives null,
				// the next access tries the lookup again.
				if ((this.hasExtensionDictionary) && (this.extensionDictionary == null))
				{
					this.extensionDictionary = (Dictionary) this.drawing.GetObjectTable().GetObjectOfType(this.extensionDictionaryHandle, ObjectType.Dictionary);
				}
				return this.extensionDictionary;
			}
		}

		/// <summary>
		/// Parses one or more application groups. Each group has a byte count, a handle, then typed
		/// items until that count is used up. The first count is numBytes from the caller; after
		/// each group the next count is read from the stream, and a count of zero ends the loop.
		/// Each call replaces any earlier extendedData with a new list.
		/// </summary>
		internal void ReadExtendedData(int numBytes, BitStream sr)
		{
			RegAppExtendedData item;
			ExtendedDataItem dataItem;
			int remaining;
			CompactInteger handleValue;
			int startIndex;
			int bytesRead;
			int index;
			int typeCode;
			int length;
			int codePage = 0;
			string text;
			ulong value;
			byte[] buffer;
			byte[] buffer2;
			this.extendedData = new RegAppExtendedDataList();
			IEntityPool<RegAppExtendedData> list = this.extendedData;
			remaining = numBytes;
			// One CompactInteger is reused for every group handle.
			handleValue = new CompactInteger();
			for (; remaining != 0; remaining = sr.ReadCompactSmallInt())
			{
				handleValue.ReadValue(sr);
				item = new RegAppExtendedData();
				IEntityPool<ExtendedDataItem> dataItems = item.DataItems;
				item.SetHandle(handleValue.GetValue());
				item.SetName(this.drawing.GetHandleName(item.GetHandle()));
				// startIndex marks where this group's items begin, so bytesRead below measures the
				// bytes consumed against remaining.
				startIndex = sr.GetByteIndex();
				bytesRead = 0;
				while (bytesRead < remaining)
				{
					dataItem = new ExtendedDataItem();
					typeCode = sr.ReadByte();
					// DataType is the stream type code plus 1000 (0x3e8). For example, code 70 is
					// stored as 1070 (0x42e), and EncodeDataItems subtracts 1000 to write it back.
					dataItem.SetDataType(typeCode + 0x3e8);
					switch (typeCode)
					{
						case 0:
						case 1:
							// For R21, R24 and R27 a string is a 16-bit character count followed
							// by two bytes per character, low byte first: count 2 with bytes 41 00
							// 42 00 gives "AB". Earlier versions use a one-byte length, a 16-bit
							// code page and one byte per character.
							if ((this.drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R21) || ((this.drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R24) || (this.drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R27)))
							{
								length = sr.ReadUInt16();
								text = string.Empty;
								for (index = 0; index < length; index++)
								{
									text = text + (char)(sr.ReadByte() | (sr.ReadByte() << 8));
								}
							}
							else
							{
								length = sr.ReadByte();
								codePage = sr.ReadUInt16();
								text = string.Empty;
								for (index = 0; index < length; index++)
								{
									text = text + Convert.ToChar(sr.ReadByte());
								}
							}
							dataItem.SetCodePage(codePage);
							dataItem.SetValue(text);
							break;

						case 2:
							// A zero byte maps to one lookup string and any other byte maps to the
							// other; EncodeDataItems compares against the first string to write
							// the byte back.
							if (sr.ReadByte() == 0)
							{
								dataItem.SetValue(StringLookup.GetString(-704700558));
							}
							else
							{
								dataItem.SetValue(StringLookup.GetString(-704700566));
							}
							break;

						case 3:
							// The eight bytes are stored in reverse, so on a little-endian host
							// the first byte read becomes the most significant byte of the ulong.
							// EncodeDataItems writes them back in the same stream order.
							buffer2 = new byte[8];
							buffer2[7] = (byte)sr.ReadByte();
							buffer2[6] = (byte)sr.ReadByte();
							buffer2[5] = (byte)sr.ReadByte();
							buffer2[4] = (byte)sr.ReadByte();
							buffer2[3] = (byte)sr.ReadByte();
							buffer2[2] = (byte)sr.ReadByte();
							buffer2[1] = (byte)sr.ReadByte();
							buffer2[0] = (byte)sr.ReadByte();
							value = BitConverter.ToUInt64(buffer2, 0);
							dataItem.SetValue(value);
							break;

						case 4:
							// Binary data has a one-byte length, so one chunk holds at most 255
							// bytes.
							length = sr.ReadByte();
							buffer = new byte[length];
							for (index = 0; index < length; index++)
							{
								buffer[index] = (byte)sr.ReadByte();
							}
							dataItem.SetValue(buffer);
							break;

						case 5:
							buffer2 = new byte[8];
							buffer2[7] = (byte)sr.ReadByte();
							buffer2[6] = (byte)sr.ReadByte();
							buffer2[5] = (byte)sr.ReadByte();
							buffer2[4] = (byte)sr.ReadByte();
							buffer2[3] = (byte)sr.ReadByte();
							buffer2[2] = (byte)sr.ReadByte();
							buffer2[1] = (byte)sr.ReadByte();
							buffer2[0] = (byte)sr.ReadByte();
							value = BitConverter.ToUInt64(buffer2, 0);
							dataItem.SetValue(value);
							break;

						case 10:
						case 11:
						case 12:
						case 13:
							{
								Point3d point = sr.ReadPoint3dRaw();
								dataItem.SetValue(point);
								break;
							}
						case 20:
						case 21:
						case 22:
						case 23:
						case 30:
						case 31:
						case 32:
						case 33:
						case 40:
						case 41:
						case 42:
							{
								double real = sr.ReadDouble();
								dataItem.SetValue(real);
								break;
							}
						case 70:
							{
								int shortValue = sr.ReadUInt16();
								dataItem.SetValue(shortValue);
								break;
							}
						case 71:
							{
								int longValue = sr.ReadInt32();
								dataItem.SetValue(longValue);
								break;
							}
					}
					// Type codes not listed above read nothing after the type byte, and the item
					// is still added with only its type set.
					dataItems.AddFromPool(dataItem);
					// bytesRead is recomputed from the stream position after each item, so the
					// loop stops once this group's items have used at least remaining bytes.
					bytesRead = sr.GetByteIndex() - startIndex;
				}
				list.AddFromPool(item);
			}
			// Groups are sorted only when there are two or more; RegAppExtendedDataList defines
			// the sort order.
			if (this.extendedData.Count > 1)
			{
				ISortableList sortable = this.extendedData;
				sortable.Sort();
			}
		}

		/// <summary>
		/// Writes each group as its encoded byte count, then its handle through a CompactInteger of
		/// width 5, then the item bytes. This matches the size, handle and items order that
		/// ReadExtendedData reads. extendedData is assigned only by ReadExtendedData, so this needs
		/// that call to have run first.
		/// </summary>
		internal void WriteExtendedData(BitStream sw)
		{
			int num;
			CompactInteger streamBuf = new CompactInteger();
			for (num = 0; num < this.extendedData.Count; num++)
			{
				// The items are encoded before anything is written because their length comes
				// ahead of the handle.
				byte[] data = this.EncodeDataItems(this.extendedData[num].DataItems);
				sw.WriteCompactSmallInt(data.Length);
				streamBuf.SetWidth(5);
				streamBuf.SetValue(this.extendedData[num].GetHandle());
				streamBuf.WriteValue(sw);
				sw.WriteBytes(data);
			}
		}

		/// <summary>
		/// Builds each item in its own BitStream and joins the pieces. The first switch writes the
		/// one-byte type code (DataType minus 1000) for the known types, and the second writes the
		/// value. A DataType not listed in either switch adds no bytes at all.
		/// </summary>
		private byte[] EncodeDataItems(ExtendedDataItemList items)
		{
			int index;
			int charIndex;
			byte[] buffer;
			List<byte> list;
			BitStream stream = null;

			list = new List<byte>();
			for (index = 0; index < items.Count; index++)
			{
				int dataType = items[index].DataType;
				switch (dataType)
				{
					case 0x3e8:
					case 0x3e9:
					case 0x3ea:
					case 0x3eb:
					case 0x3ec:
					case 0x3ed:
					case 0x3f2:
					case 0x3f3:
					case 0x3f4:
					case 0x3f5:
					case 0x3fc:
					case 0x3fd:
					case 0x3fe:
					case 0x3ff:
					case 0x406:
					case 0x407:
					case 0x408:
					case 0x409:
					case 0x410:
					case 0x411:
					case 0x412:
					case 0x42e:
					case 0x42f:
						stream = new BitStream();
						stream.StartWriting();
						stream.WriteByte((byte) (items[index].DataType - 0x3e8));
						buffer = stream.FinishWriting();
						this.AppendBytes(buffer, list);
						break;
				}
				switch (items[index].DataType)
				{
					case 0x3e8:
					case 0x3e9:
					{
						stream = new BitStream();
						stream.StartWriting();
						// Mirrors the reader. R21, R24 and R27 get a 16-bit count and two bytes
						// per character. Other versions get a one-byte length, the item's code
						// page and the low byte of each character.
						if ((this.drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R21) || ((this.drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R24) || (this.drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R27)))
						{
							string str = (string) items[index].Value;
							stream.WriteUInt16(str.Length);
							for (charIndex = 0; charIndex < str.Length; charIndex++)
							{
								stream.WriteByte((byte) (str[charIndex] & 0xff));
								stream.WriteByte((byte) (str[charIndex] >> 8));
							}
						}
						else
						{
							string str2 = (string) items[index].Value;
							stream.WriteByte((byte) str2.Length);
							stream.WriteUInt16(items[index].CodePage);
							for (charIndex = 0; charIndex < str2.Length; charIndex++)
							{
								stream.WriteByte((byte) str2[charIndex]);
							}
						}
						buffer = stream.FinishWriting();
						this.AppendBytes(buffer, list);
						// continue skips the shared Int32 write after the switch; only 0x42f
						// reaches that write, through break.
						continue;
					}
					case 0x3ea:
					{
						stream = new BitStream();
						stream.StartWriting();
						string flag = (string) items[index].Value;
						// Any string other than the first lookup string is written as 1.
						if (flag == StringLookup.GetString(-704700558))
						{
							stream.WriteByte((byte) 0);
						}
						else
						{
							stream.WriteByte((byte) 1);
						}
						buffer = stream.FinishWriting();
						this.AppendBytes(buffer, list);
						continue;
					}
					case 0x3eb:
					{
						ulong handle = (ulong) items[index].Value;
						stream = new BitStream();
						stream.StartWriting();
						// BitConverter.GetBytes follows host byte order, and writing index 7 down
						// to 0 reverses what the reader did when it built the ulong.
						byte[] bytes = BitConverter.GetBytes(handle);
						stream.WriteByte(bytes[7]);
						stream.WriteByte(bytes[6]);
						stream.WriteByte(bytes[5]);
						stream.WriteByte(bytes[4]);
						stream.WriteByte(bytes[3]);
						stream.WriteByte(bytes[2]);
						stream.WriteByte(bytes[1]);
						stream.WriteByte(bytes[0]);
						buffer = stream.FinishWriting();
						this.AppendBytes(buffer, list);
						continue;
					}
					case 0x3ec:
					{
						byte[] sourceArray = (byte[]) items[index].Value;
						stream = new BitStream();
						stream.StartWriting();
						stream.WriteByte((byte) sourceArray.Length);
						stream.WriteBytes(sourceArray);
						buffer = stream.FinishWriting();
						this.AppendBytes(buffer, list);
						continue;
					}
					case 0x3ed:
					{
						ulong handle2 = (ulong) items[index].Value;
						stream = new BitStream();
						stream.StartWriting();
						byte[] buffer3 = BitConverter.GetBytes(handle2);
						stream.WriteByte(buffer3[7]);
						stream.WriteByte(buffer3[6]);
						stream.WriteByte(buffer3[5]);
						stream.WriteByte(buffer3[4]);
						stream.WriteByte(buffer3[3]);
						stream.WriteByte(buffer3[2]);
						stream.WriteByte(buffer3[1]);
						stream.WriteByte(buffer3[0]);
						buffer = stream.FinishWriting();
						this.AppendBytes(buffer, list);
						continue;
					}
					case 0x3f2:
					case 0x3f3:
					case 0x3f4:
					case 0x3f5:
					{
						Point3d value = (Point3d) items[index].Value;
						stream = new BitStream();
						stream.StartWriting();
						stream.WritePoint3dRaw(value);
						buffer = stream.FinishWriting();
						this.AppendBytes(buffer, list);
						continue;
					}
					case 0x3fc:
					case 0x3fd:
					case 0x3fe:
					case 0x3ff:
					case 0x406:
					case 0x407:
					case 0x408:
					case 0x409:
					case 0x410:
					case 0x411:
					case 0x412:
					{
						double real = (double) items[index].Value;
						stream = new BitStream();
						stream.StartWriting();
						stream.WriteDouble(real);
						buffer = stream.FinishWriting();
						this.AppendBytes(buffer, list);
						continue;
					}
					case 0x42e:
					{
						int shortValue = (int) items[index].Value;
						stream = new BitStream();
						stream.StartWriting();
						stream.WriteUInt16(shortValue);
						buffer = stream.FinishWriting();
						this.AppendBytes(buffer, list);
						continue;
					}
					// 0x42f (1071) breaks out of the switch so the code below writes it as a
					// 32-bit integer.
					case 0x42f:
						break;

					default:
						continue;
				}
				int longValue = (int) items[index].Value;
				stream = new BitStream();
				stream.StartWriting();
				stream.WriteInt32(longValue);
				buffer = stream.FinishWriting();
				this.AppendBytes(buffer, list);
			}
			return list.ToArray();
		}

		/// <summary>
		/// Copies data onto the end of target one byte at a time, keeping the order.
		/// </summary>
		private void AppendBytes(byte[] data, List<byte> target)
		{
			for (int num = 0; num < data.Length; num++)
			{
				target.Add(data[num]);
			}
		}

		/// <summary>
		/// Reads the object's handle into uniqueId, then its extended data, as every object record
		/// carries them after the type code.
		/// </summary>
		internal void ReadHandleAndExtendedData(BitStream stream, CompactInteger handle)
		{
			handle.ReadValue(stream);
			uniqueId = handle.GetValue();
			// A size of zero means the object has no extended data; a nonzero size is the byte
			// count of the first application group.
			int xDataSize = stream.ReadCompactSmallInt();
			if (xDataSize == 0)
			{
				hasXData = false;
			}
			else
			{
				ReadExtendedData(xDataSize, stream);
				hasXData = true;
			}
		}

		/// <summary>
		/// Reads the owner and reactor handles, which are not kept, and then the extension
		/// dictionary handle, which from R18 on is stored only when the flag says so.
		/// </summary>
		internal void ReadOwnerHandles(BitStream stream, CompactInteger handle, int reactorCount, bool hasDictionaryHandle)
		{
			handle.ReadValue(stream);
			// The same CompactInteger is reused, so the owner and reactor values are overwritten
			// and only the dictionary handle is kept.
			for (int i = 0; i < reactorCount; i++)
			{
				handle.ReadValue(stream);
			}
			if (hasDictionaryHandle)
			{
				handle.ReadValue(stream);
				extensionDictionaryHandle = handle.GetValue();
				hasExtensionDictionary = true;
			}
			else
			{
				hasExtensionDictionary = false;
			}
		}

		/// <summary>
		/// Finds a record's start by walking back from bit uBits - 1, counted from uStartByte. If
		/// that bit is 0, the stream is returned just past it. If it is 1, a 16-bit size sits 16
		/// bits earlier. When the size's top bit is clear, the start lies size bits before that:
		/// uBits 100 with size 40 gives bit 43. When it is set, a value 32 bits before the flag
		/// supplies the high part: highPart 1 and size 0x8003 give (1 &lt;&lt; 15) | 3 = 32771. A
		/// walk past bit 0 makes SeekBitPosition throw.
		/// </summary>
		internal BitStream SeekRecordStart(int uBits, int uStartByte, byte[] pData)
		{
			BitStream stream = this.SeekBitPosition(uBits - 1, uStartByte, pData);
			int hasSize = stream.ReadOneBit();
			if (hasSize > 0)
			{
				stream = this.SeekBitPosition(uBits - 1 - 16, uStartByte, pData);
				int size = stream.ReadUInt16();
				if ((size & 0x8000) == 0)
				{
					stream = this.SeekBitPosition(uBits - 1 - 16 - size, uStartByte, pData);
				}
				else
				{
					stream = this.SeekBitPosition(uBits - 1 - 32, uStartByte, pData);
					int highPart = stream.ReadUInt16();
					int fullSize = (highPart << 15) | (size & 0x7fff);
					stream = this.SeekBitPosition(uBits - 1 - 32 - fullSize, uStartByte, pData);
				}
			}
			return stream;
		}

		/// <summary>
		/// Splits uBits into whole bytes and leftover bits: uBits 19 with uStartByte 4 opens the
		/// stream at byte 6 and reads 3 bits to skip them. A negative uBits, or a byte position
		/// below 0 or past the array length, throws ArgumentOutOfRangeException; a position equal
		/// to the length is allowed.
		/// </summary>
		internal BitStream SeekBitPosition(int uBits, int uStartByte, byte[] pData)
		{
			BitStream stream = null;
			int bitOffset;
			if (uBits < 0)
			{
				throw new ArgumentOutOfRangeException("uBits");
			}
			int num = Math.DivRem(uBits, 8, out bitOffset);
			num += uStartByte;
			if ((num < 0) || (num > pData.Length))
			{
				throw new ArgumentOutOfRangeException("uStartByte");
			}
			stream = new BitStream(pData, num);
			for (int bit = 0; bit < bitOffset; bit++)
			{
				stream.ReadOneBit();
			}
			return stream;
		}

		/// <summary>
		/// Returns a new array made of the compact-encoded length of pbBytes, then pbBytes, then a
		/// two-byte CRC-16 over everything before it. For example, 10 input bytes with a one-byte
		/// length prefix give 13 bytes, with the checksum taken over the first 11.
		/// </summary>
		internal byte[] AppendCrc(byte[] pbBytes, int uStartByte, int uSkipBits)
		{
			BitStream w = new BitStream();
			w.StartReadingAtBit(pbBytes, uStartByte);
			w.WriteInt32ToArray(uSkipBits);
			w.FlushPartialByte();
			byte[] buffer = w.EncodeCompactInt32(pbBytes.Length);
			byte[] dest = new byte[buffer.Length + pbBytes.Length + 2];
			int position = 0;
			for (int num = 0; num < buffer.Length; num++)
			{
				dest[position] = buffer[num];
				position++;
			}
			for (int num = 0; num < pbBytes.Length; num++)
			{
				dest[position] = pbBytes[num];
				position++;
			}
			// The last two bytes are left out of the sum because they will hold the checksum.
			Crc16Calculator crc = new Crc16Calculator(dest, (long) (dest.Length - 2), (ushort) 0xC0C1);
			ushort checksum = crc.ComputeSum();
			w = new BitStream();
			w.StartWriting();
			// The checksum goes through BitStream.WriteUInt16, and the first two output bytes are
			// copied into the final two slots.
			w.WriteUInt16(checksum);
			byte[] buffer3 = w.FinishWriting();
			dest[dest.Length - 2] = buffer3[0];
			dest[dest.Length - 1] = buffer3[1];
			return dest;
		}
	}
}
