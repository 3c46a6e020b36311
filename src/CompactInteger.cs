/// <summary>
/// Stores an unsigned value as a 4-bit width tag, then a 4-bit byte count, then that many value
/// bytes, most significant first.
/// </summary>
internal sealed class CompactInteger
{
	private int width;

	private ulong value;

	public CompactInteger()
	{
	}

	public ulong GetValue()
	{
		return value;
	}

	public void SetValue(ulong newValue)
	{
		value = newValue;
	}

	public int GetWidth()
	{
		return width;
	}

	public void SetWidth(int newWidth)
	{
		width = newWidth;
	}

	/// <summary>
	/// Reads the layout WriteValue produces. The width tag is stored as read, with no range check.
	/// </summary>
	public void ReadValue(BitStream stream)
	{
		ushort readWidth = (ushort)stream.ReadFourBits();
		// The byte count ranges from 0 to 15. Counts 0 and 9 through 15 consume no value bytes and
		// yield 0.
		ushort length = (ushort)stream.ReadFourBits();
		ulong result;
		bool flag = length != 0;
		if (flag)
		{
			bool flag2 = length != 1;
			if (flag2)
			{
				bool flag3 = length != 2;
				if (flag3)
				{
					bool flag4 = length != 3;
					if (flag4)
					{
						bool flag5 = length != 4;
						if (flag5)
						{
							bool flag6 = length != 5;
							if (flag6)
							{
								bool flag7 = length != 6;
								if (flag7)
								{
									bool flag8 = length != 7;
									if (flag8)
									{
										bool flag9 = length != 8;
										if (flag9)
										{
											result = 0UL;
										}
										else
										{
											// Eight bytes fill the whole ulong, so the last shift
											// leaves no headroom. For example, bytes 01 00 00 00
											// 00 00 00 02 give 0x0100000000000002.
											result = (ulong)stream.ReadByte();
											result <<= 8;
											result |= (ulong)stream.ReadByte();
											result <<= 8;
											result |= (ulong)stream.ReadByte();
											result <<= 8;
											result |= (ulong)stream.ReadByte();
											result <<= 8;
											result |= (ulong)stream.ReadByte();
											result <<= 8;
											result |= (ulong)stream.ReadByte();
											result <<= 8;
											result |= (ulong)stream.ReadByte();
											result <<= 8;
											result |= (ulong)stream.ReadByte();
										}
									}
									else
									{
										result = (ulong)stream.ReadByte();
										result <<= 8;
										result |= (ulong)stream.ReadByte();
										result <<= 8;
										result |= (ulong)stream.ReadByte();
										result <<= 8;
										result |= (ulong)stream.ReadByte();
										result <<= 8;
										result |= (ulong)stream.ReadByte();
										result <<= 8;
										result |= (ulong)stream.ReadByte();
										result <<= 8;
										result |= (ulong)stream.ReadByte();
									}
								}
								else
								{
									result = (ulong)stream.ReadByte();
									result <<= 8;
									result |= (ulong)stream.ReadByte();
									result <<= 8;
									result |= (ulong)stream.ReadByte();
									result <<= 8;
									result |= (ulong)stream.ReadByte();
									result <<= 8;
									result |= (ulong)stream.ReadByte();
									result <<= 8;
									result |= (ulong)stream.ReadByte();
								}
							}
							else
							{
								result = (ulong)stream.ReadByte();
								result <<= 8;
								result |= (ulong)stream.ReadByte();
								result <<= 8;
								result |= (ulong)stream.ReadByte();
								result <<= 8;
								result |= (ulong)stream.ReadByte();
								result <<= 8;
								result |= (ulong)stream.ReadByte();
							}
						}
						else
						{
							result = (ulong)stream.ReadByte();
							result <<= 8;
							result |= (ulong)stream.ReadByte();
							result <<= 8;
							result |= (ulong)stream.ReadByte();
							result <<= 8;
							result |= (ulong)stream.ReadByte();
						}
					}
					else
					{
						result = (ulong)stream.ReadByte();
						result <<= 8;
						result |= (ulong)stream.ReadByte();
						result <<= 8;
						result |= (ulong)stream.ReadByte();
					}
				}
				else
				{
					result = (ulong)stream.ReadByte();
					result <<= 8;
					result |= (ulong)stream.ReadByte();
				}
			}
			else
			{
				// A count of 1 reads a single byte. For example, byte 0xFF gives 255.
				result = (ulong)stream.ReadByte();
			}
		}
		else
		{
			result = 0UL;
		}
		// Width and value are only assigned after every read succeeds. If the stream throws
		// partway through, the previous state is kept.
		width = (int)readWidth;
		value = result;
	}

	/// <summary>
	/// Writes the width tag first, then the smallest byte count that holds the value. For example,
	/// 300 is written as count 2 followed by 0x01 0x2C.
	/// </summary>
	public void WriteValue(BitStream stream)
	{
		stream.WriteFourBits(width);
		ulong current = value;
		// A zero value is written with count 0 and no bytes only when the width is below 6. At
		// width 6 or higher a zero falls through and takes count 1 with one 0x00 byte.
		bool flag = width < 6 && current == 0UL;
		if (flag)
		{
			stream.WriteFourBits(0);
		}
		else
		{
			// Widths 6 and 8 always write count 0, whatever the value. Reading the value back
			// therefore gives 0 for those widths.
			bool flag2 = width == 6 || width == 8;
			if (flag2)
			{
				stream.WriteFourBits(0);
			}
			else
			{
				// The thresholds are 2^(8n)-1 for n = 1 to 8. The first one that holds the value
				// sets the count.
				bool flag3 = current <= 255UL;
				if (flag3)
				{
					stream.WriteFourBits(1);
					stream.WriteByte((byte)current);
				}
				else
				{
					bool flag4 = current <= 65535UL;
					if (flag4)
					{
						stream.WriteFourBits(2);
						// Each mask isolates one byte before the shift, so the byte cast never
						// keeps higher bits.
						stream.WriteByte((byte)((current & 65280UL) >> 8));
						stream.WriteByte((byte)(current & 255UL));
					}
					else
					{
						bool flag5 = current <= 16777215UL;
						if (flag5)
						{
							stream.WriteFourBits(3);
							stream.WriteByte((byte)((current & 16711680UL) >> 16));
							stream.WriteByte((byte)((current & 65280UL) >> 8));
							stream.WriteByte((byte)(current & 255UL));
						}
						else
						{
							bool flag6 = current <= 4294967295UL;
							if (flag6)
							{
								stream.WriteFourBits(4);
								stream.WriteByte((byte)((current & 4278190080UL) >> 24));
								stream.WriteByte((byte)((current & 16711680UL) >> 16));
								stream.WriteByte((byte)((current & 65280UL) >> 8));
								stream.WriteByte((byte)(current & 255UL));
							}
							else
							{
								bool flag7 = current <= 1099511627775UL;
								if (flag7)
								{
									stream.WriteFourBits(5);
									stream.WriteByte((byte)((current & 1095216660480UL) >> 32));
									stream.WriteByte((byte)((current & 4278190080UL) >> 24));
									stream.WriteByte((byte)((current & 16711680UL) >> 16));
									stream.WriteByte((byte)((current & 65280UL) >> 8));
									stream.WriteByte((byte)(current & 255UL));
								}
								else
								{
									bool flag8 = current <= 281474976710655UL;
									if (flag8)
									{
										stream.WriteFourBits(6);
										stream.WriteByte((byte)((current & 280375465082880UL) >> 40));
										stream.WriteByte((byte)((current & 1095216660480UL) >> 32));
										stream.WriteByte((byte)((current & 4278190080UL) >> 24));
										stream.WriteByte((byte)((current & 16711680UL) >> 16));
										stream.WriteByte((byte)((current & 65280UL) >> 8));
										stream.WriteByte((byte)(current & 255UL));
									}
									else
									{
										bool flag9 = current <= 72057594037927935UL;
										if (flag9)
										{
											stream.WriteFourBits(7);
											stream.WriteByte((byte)((current & 71776119061217280UL) >> 48));
											stream.WriteByte((byte)((current & 280375465082880UL) >> 40));
											stream.WriteByte((byte)((current & 1095216660480UL) >> 32));
											stream.WriteByte((byte)((current & 4278190080UL) >> 24));
											stream.WriteByte((byte)((current & 16711680UL) >> 16));
											stream.WriteByte((byte)((current & 65280UL) >> 8));
											stream.WriteByte((byte)(current & 255UL));
										}
										else
										{
											// Every ulong satisfies this test, so any value above
											// the 7-byte limit takes all 8 bytes.
											bool flag10 = current <= 18446744073709551615UL;
											if (flag10)
											{
												stream.WriteFourBits(8);
												stream.WriteByte((byte)((18374686479671623680UL & current) >> 56));
												stream.WriteByte((byte)((current & 71776119061217280UL) >> 48));
												stream.WriteByte((byte)((current & 280375465082880UL) >> 40));
												stream.WriteByte((byte)((current & 1095216660480UL) >> 32));
												stream.WriteByte((byte)((current & 4278190080UL) >> 24));
												stream.WriteByte((byte)((current & 16711680UL) >> 16));
												stream.WriteByte((byte)((current & 65280UL) >> 8));
												stream.WriteByte((byte)(current & 255UL));
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
	}
}
