/// <summary>
/// Builds GF(256) arithmetic from a primitive polynomial, namely exp, log and inverse tables and a
/// full product table, plus the generator polynomial of a Reed-Solomon code with 255-byte blocks
/// and twice capacity parity bytes. BuildTables must run before BuildGenerator, which uses the exp
/// and product tables. The getters return the internal arrays, so callers share them.
/// </summary>
internal class GaloisField
{
	private byte[] expTable;

	private byte[] logTable;

	private byte[] inverseTable;

	private byte[,] multiplyTable;

	private byte[,] generatorTable;

	private ByteListFormatter generator;

	private int primitivePolynomial;

	private int correctionCapacity;

	private int dataLength;

	public GaloisField(int polynomial, int capacity, int firstRoot)
	{
		primitivePolynomial = polynomial;
		expTable = new byte[256];
		logTable = new byte[256];
		inverseTable = new byte[256];
		multiplyTable = new byte[256, 256];
		correctionCapacity = capacity;
		dataLength = 255 - 2 * correctionCapacity;
		generatorTable = new byte[256, correctionCapacity * 2];
		BuildTables();
		BuildGenerator(firstRoot);
	}

	public int GetCorrectionCapacity()
	{
		return correctionCapacity;
	}

	public int GetBlockLength()
	{
		return 255;
	}

	public int GetDataLength()
	{
		return dataLength;
	}

	public byte[,] GetGeneratorTable()
	{
		return generatorTable;
	}

	public byte[,] GetMultiplyTable()
	{
		return multiplyTable;
	}

	public byte[] GetInverseTable()
	{
		return inverseTable;
	}

	public byte[] GetExpTable()
	{
		return expTable;
	}

	public byte[] GetLogTable()
	{
		return logTable;
	}

	public ByteListFormatter GetGenerator()
	{
		return generator;
	}

	private void BuildTables()
	{
		int index;
		byte other;
		int value = 1;
		index = 0;
		while (true)
		{
			expTable[index] = (byte)value;
			logTable[value] = (byte)index;
			value *= 2;
			// The polynomial must have bit 0x100 set so this XOR brings value back below 256
			// before it indexes logTable.
			if ((value & 0x100) != 0)
			{
				value ^= primitivePolynomial;
			}
			if (index == 254)
			{
				break;
			}
			index++;
		}
		// With expTable[255] equal to 1, Inverse works for every nonzero value: for 1, whose log
		// is 0, it returns expTable[255], which is 1.
		expTable[255] = 1;
		index = 0;
		while (true)
		{
			if (index != 0)
			{
				inverseTable[index] = Inverse((byte)index);
			}
			other = (byte)index;
			while (true)
			{
				byte product = Multiply((byte)index, other);
				// Each pair is computed once and stored in both cells; the inner loop breaks at
				// 255 before the byte counter wraps to 0.
				multiplyTable[other, index] = product;
				multiplyTable[index, other] = product;
				if (other == 255)
				{
					break;
				}
				other = (byte)(other + 1);
			}
			if (index == 255)
			{
				break;
			}
			index++;
		}
	}

	private byte Inverse(byte value)
	{
		return (byte)((value != 0) ? expTable[255 - logTable[value]] : 0);
	}

	private byte Multiply(byte left, byte right)
	{
		int result = 0;
		int shifted = right;
		for (int bit = 1; bit < 256; bit <<= 1)
		{
			if ((shifted & 0x100) != 0)
			{
				shifted ^= primitivePolynomial;
			}
			if ((left & bit) != 0)
			{
				result ^= shifted;
			}
			shifted <<= 1;
		}
		return (byte)result;
	}

	private void BuildGenerator(int firstRoot)
	{
		generator = new ByteListFormatter(this);
		generator.GetData()[0] = expTable[firstRoot];
		generator.GetData()[1] = 1;
		int power = 1 + firstRoot;
		// Starting from x plus alpha^firstRoot, each pass multiplies in x plus the next power of
		// alpha, updating from the top coefficient down so each one is read before it is
		// overwritten.
		while (power < generator.GetCount() + firstRoot)
		{
			byte root = expTable[power];
			int column = generator.GetCount();
			while (column >= 1)
			{
				generator.GetData()[column] = (byte)(generator.GetData()[column - 1] ^ multiplyTable[generator.GetData()[column], root]);
				column--;
			}
			generator.GetData()[0] = multiplyTable[root, generator.GetData()[0]];
			power++;
		}
		int row = 0;
		while (true)
		{
			int column = 0;
			while (column < generator.GetCount())
			{
				// Row r holds r times every generator coefficient except the leading one, so the
				// encoder fetches a whole scaled generator with one row.
				generatorTable[row, column] = multiplyTable[row, generator.GetData()[column]];
				column++;
			}
			if (row == 255)
			{
				break;
			}
			row++;
		}
	}

	public string DescribeGenerator()
	{
		return generator.FormatBytes();
	}
}
