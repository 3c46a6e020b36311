/*
 * Reed-Solomon encoding and decoding over the field built in the constructor, using 255-byte
 * blocks of 239 data and 16 parity bytes. PrepareBlocks cuts input into padded blocks with room
 * for parity, EncodeBlocks fills the parity and may interleave the blocks, and DecodeBlocks undoes
 * the interleaving and calls DecodeBlock on each. DecodeBlock computes syndromes, runs a Euclidean
 * division loop for the error locator and evaluator, tries every nonzero byte as a root and
 * corrects the bytes the roots point to. Its results stay in fields read through the getters until
 * the next call replaces them.
 */
using System;
using System.Collections.Generic;

internal class ReedSolomonCodec
{
	private GaloisField field;

	private byte[] syndromes;

	private byte[] decodedData;

	private int errorCount;

	private int[] errorPositions;

	private byte[] errorValues;

	private ByteListFormatter evaluator;

	private ByteListFormatter locator;

	public ReedSolomonCodec(int polynomial)
	{
		// Capacity 8 fixes 16 parity bytes; EncodeBlock, DecodeBlock and ComputeSyndromes handle
		// them as exactly four 32-bit words, so they rely on this value.
		field = new GaloisField(polynomial, 8, 1);
	}

	public GaloisField GetField()
	{
		return field;
	}

	public byte[] GetSyndromes()
	{
		return syndromes;
	}

	public int GetErrorCount()
	{
		return errorCount;
	}

	public byte[] GetDecodedData()
	{
		return decodedData;
	}

	public int[] GetErrorPositions()
	{
		return errorPositions;
	}

	public byte[] GetErrorValues()
	{
		return errorValues;
	}

	public ByteListFormatter GetLocator()
	{
		return locator;
	}

	public ByteListFormatter GetEvaluator()
	{
		return evaluator;
	}

	public byte[] PrepareBlocks(byte[] data, PadSource padding)
	{
		// For 500 bytes: two full blocks plus 22 bytes padded with 217 from padding make three
		// blocks, each followed by 16 zero bytes, giving 765 bytes.
		List<byte[]> blocks = SplitIntoBlocks(data, padding);
		int index;
		List<byte> result = new List<byte>();
		byte[] paritySpace = new byte[16];
		for (index = 0; index < blocks.Count; index++)
		{
			result.AddRange(blocks[index]);
			result.AddRange(paritySpace);
		}
		return result.ToArray();
	}

	private List<byte[]> SplitIntoBlocks(byte[] data, PadSource padding)
	{
		List<byte[]> blocks = new List<byte[]>();
		byte[] block;
		int remainder;
		int fullBlocks = Math.DivRem(data.Length, 239, out remainder);
		int blockIndex;
		int index;
		int source = 0;
		for (blockIndex = 0; blockIndex < fullBlocks; blockIndex++)
		{
			block = new byte[239];
			for (index = 0; index < 239; index++)
			{
				block[index] = data[source];
				source++;
			}
			blocks.Add(block);
		}
		if (remainder > 0)
		{
			block = new byte[239];
			for (index = 0; index < remainder; index++)
			{
				block[index] = data[source];
				source++;
			}
			int padIndex = 0;
			byte[] pad = padding.NextBytes(239 - remainder);
			for (index = remainder; index < 239; index++)
			{
				block[index] = pad[padIndex];
				padIndex++;
			}
			blocks.Add(block);
		}
		return blocks;
	}

	public byte[] EncodeBlocks(byte[] data, bool interleave)
	{
		byte[] result;
		int index;
		List<byte> encoded = new List<byte>();
		// Trailing bytes that do not fill a whole 255-byte block are not encoded.
		int blockCount = data.Length / 255;
		for (index = 0; index < blockCount; index++)
		{
			byte[] block = ExtractBlock(data, index * 255);
			EncodeBlock(block);
			encoded.AddRange(block);
		}
		if (interleave)
		{
			// With one block, interleaving would not change the order.
			if (blockCount > 1)
			{
				result = Interleave(encoded.ToArray(), blockCount);
			}
			else
			{
				result = encoded.ToArray();
			}
		}
		else
		{
			result = encoded.ToArray();
		}
		return result;
	}

	public byte[] EncodeBlock(byte[] block)
	{
		// Divides the data by the generator in a 16-byte shift register kept as four words,
		// parity0 holding the lowest bytes, low byte first. Bytes go in from index 238 down to 0:
		// the register shifts up a byte, the byte leaving the top is XORed with the data byte as
		// feedback, and the generator scaled by feedback is XORed in. The final register lands
		// little-endian in bytes 239 to 254.
		uint position = (uint)field.GetDataLength();
		uint parity0 = 0u;
		uint parity1 = 0u;
		uint parity2 = 0u;
		uint parity3 = 0u;
		uint feedback = 0u;
		do
		{
			position--;
			feedback = 0u;
			ShiftInHighByte(ref feedback, parity3);
			feedback ^= block[position];
			ShiftInHighByte(ref parity3, parity2);
			ShiftInHighByte(ref parity2, parity1);
			ShiftInHighByte(ref parity1, parity0);
			parity0 <<= 8;
			parity0 ^= ReadGeneratorWord(feedback, 0u);
			parity1 ^= ReadGeneratorWord(feedback, 4u);
			parity2 ^= ReadGeneratorWord(feedback, 8u);
			parity3 ^= ReadGeneratorWord(feedback, 12u);
		}
		while (position != 0u);
		uint parityStart = (uint)field.GetDataLength();
		WriteWord(parityStart, ref block, parity0);
		WriteWord(parityStart + 4u, ref block, parity1);
		WriteWord(parityStart + 8u, ref block, parity2);
		WriteWord(parityStart + 12u, ref block, parity3);
		return block;
	}

	public void ShiftInHighByte(ref uint target, uint source)
	{
		// For example, target 0x11223344 and source 0xAABBCCDD give 0x223344AA.
		uint highByte = source & 0xFF000000u;
		highByte >>= 24;
		target = target << 8;
		target |= highByte;
	}

	public uint ReadGeneratorWord(uint row, uint column)
	{
		uint word = 0u;
		// The coefficient at column goes in the low byte, matching ReadWord and WriteWord; columns
		// 0, 4, 8 and 12 cover all 16.
		uint part = field.GetGeneratorTable()[row, column + 3u];
		part <<= 24;
		word ^= part;
		part = field.GetGeneratorTable()[row, column + 2u];
		part <<= 16;
		word ^= part;
		part = field.GetGeneratorTable()[row, column + 1u];
		part <<= 8;
		word ^= part;
		part = field.GetGeneratorTable()[row, column];
		word ^= part;
		return word;
	}

	public uint ReadWord(uint offset, byte[] data)
	{
		uint word = 0u;
		uint part = data[offset + 3u];
		part <<= 24;
		word ^= part;
		part = data[offset + 2u];
		part <<= 16;
		word ^= part;
		part = data[offset + 1u];
		part <<= 8;
		word ^= part;
		part = data[offset];
		word ^= part;
		return word;
	}

	public void WriteWord(uint offset, ref byte[] target, uint value)
	{
		uint part = value & 0xFFu;
		target[offset] = (byte)part;
		part = value & 0xFF00u;
		part >>= 8;
		target[offset + 1u] = (byte)part;
		part = value & 0xFF0000u;
		part >>= 16;
		target[offset + 2u] = (byte)part;
		part = value & 0xFF000000u;
		part >>= 24;
		target[offset + 3u] = (byte)part;
	}

	public int DecodeBlocks(byte[] data, bool interleaved, int blockCount)
	{
		// Returns 1 if every block was clean, 2 if any was corrected and -1 at the first block
		// that could not be decoded; decoding stops there and decodedData keeps only the earlier
		// blocks' data.
		int result = 1;
		List<byte> output = new List<byte>();
		byte[] source;
		if (interleaved)
		{
			source = Deinterleave(data, blockCount);
		}
		else
		{
			source = data;
		}
		for (int index = 0; index < blockCount; index++)
		{
			byte[] block = ExtractBlock(source, index * 255);
			int outcome = DecodeBlock(block);
			if (outcome == -1)
			{
				result = -1;
				break;
			}
			if (outcome == 2)
			{
				result = 2;
			}
			// Must follow DecodeBlock, which has just set decodedData to this block's 239 data
			// bytes.
			AppendDecodedData(output);
		}
		decodedData = output.ToArray();
		return result;
	}

	private byte[] ExtractBlock(byte[] data, int offset)
	{
		byte[] block = new byte[255];
		for (int i = 0; i < 255; i++)
		{
			block[i] = data[offset + i];
		}
		return block;
	}

	private void AppendDecodedData(List<byte> output)
	{
		for (int i = 0; i < 239; i++)
		{
			output.Add(decodedData[i]);
		}
	}

	private byte[] Interleave(byte[] data, int blockCount)
	{
		int source = 0;
		int index;
		byte[] result = new byte[255 * blockCount];
		for (index = 0; index < blockCount * 255; index++)
		{
			// Output byte i is byte i / blockCount of block i mod blockCount, so with three blocks
			// the output runs byte 0 of blocks 0, 1 and 2, then byte 1 of each, and a run of
			// damaged bytes spreads over the blocks.
			result[index] = GetInterleavedByte(source++, data, blockCount);
		}
		return result;
	}

	private byte GetInterleavedByte(int index, byte[] data, int blockCount)
	{
		int remainder;
		int quotient = Math.DivRem(index, blockCount, out remainder);
		int position = remainder * 255;
		position += quotient;
		return data[position];
	}

	private byte[] Deinterleave(byte[] data, int blockCount)
	{
		int column = 0;
		int blockIndex;
		int index;
		byte[] result = new byte[255 * blockCount];
		for (blockIndex = 0; blockIndex < blockCount; blockIndex++)
		{
			byte[] block = new byte[255];
			for (index = 0; index < 255; index++)
			{
				// Inverts Interleave: byte k of block b is at k times blockCount plus b.
				block[index] = data[index * blockCount + column];
			}
			for (index = 0; index < 255; index++)
			{
				result[index + 255 * blockIndex] = block[index];
			}
			column++;
		}
		return result;
	}

	public int DecodeBlock(byte[] block)
	{
		syndromes = null;
		uint position = (uint)field.GetDataLength();
		// The register starts from the stored parity and takes in data bytes from index 238 down
		// at its low end, reducing by the generator; if it ends all zero the block's data is
		// stored unchanged and 1 is returned.
		uint remainder3 = ReadWord(position + 12u, block);
		uint remainder2 = ReadWord(position + 8u, block);
		uint remainder1 = ReadWord(position + 4u, block);
		uint remainder0 = ReadWord(position, block);
		uint feedback = 0u;
		do
		{
			position--;
			feedback = 0u;
			ShiftInHighByte(ref feedback, remainder3);
			ShiftInHighByte(ref remainder3, remainder2);
			ShiftInHighByte(ref remainder2, remainder1);
			ShiftInHighByte(ref remainder1, remainder0);
			remainder0 <<= 8;
			remainder0 ^= block[position];
			remainder0 ^= ReadGeneratorWord(feedback, 0u);
			remainder1 ^= ReadGeneratorWord(feedback, 4u);
			remainder2 ^= ReadGeneratorWord(feedback, 8u);
			remainder3 ^= ReadGeneratorWord(feedback, 12u);
		}
		while (position != 0u);
		if ((remainder0 | remainder1 | remainder2 | remainder3) == 0u)
		{
			StoreDecodedData(block);
			return 1;
		}
		ComputeSyndromes(remainder0, remainder1, remainder2, remainder3);
		int parityLength = field.GetCorrectionCapacity() * 2;
		ByteListFormatter target = new ByteListFormatter(field);
		// target is x^16, the first dividend of the Euclidean loop.
		target.GetData()[parityLength] = 1;
		int index = parityLength - 1;
		while (index >= 0 && syndromes[index] == 0)
		{
			index--;
		}
		// A nonzero remainder whose syndromes are all zero returns -1.
		if (index < 0)
		{
			return -1;
		}
		ByteListFormatter syndromePolynomial = new ByteListFormatter(index, parityLength + 1);
		for (index = 0; index < parityLength; index++)
		{
			syndromePolynomial.GetData()[index] = syndromes[index];
		}
		ByteListFormatter previousLocator = new ByteListFormatter(-1, parityLength + 1);
		ByteListFormatter currentLocator = new ByteListFormatter(0, parityLength + 1);
		currentLocator.GetData()[0] = 1;
		ByteListFormatter previousRemainder = target;
		ByteListFormatter remainder = syndromePolynomial;
		ByteListFormatter quotient = new ByteListFormatter(0, parityLength + 1);
		ByteListFormatter product = new ByteListFormatter(0, parityLength + 1);
		ByteListFormatter swap;
		// previousLocator starts at degree -1 (zero) and currentLocator at 1. Each pass divides
		// the older remainder by the newer, folds the quotient into the locator and swaps both
		// pairs, until the remainder's degree is below 8.
		while (remainder.GetCount() >= field.GetCorrectionCapacity())
		{
			DividePolynomials(ref previousRemainder, ref remainder, ref quotient);
			MultiplyPolynomials(ref currentLocator, ref quotient, ref product);
			AddPolynomials(ref product, ref previousLocator, ref previousLocator);
			swap = currentLocator;
			currentLocator = previousLocator;
			previousLocator = swap;
			swap = remainder;
			remainder = previousRemainder;
			previousRemainder = swap;
		}
		locator = currentLocator;
		evaluator = remainder;
		errorCount = locator.GetCount();
		// The locator's degree is the error count, which must be 1 to 8, and FindRoots must then
		// find that many roots.
		if (errorCount < 1 || errorCount > field.GetCorrectionCapacity())
		{
			return -1;
		}
		errorPositions = new int[errorCount];
		errorValues = new byte[errorCount];
		byte[] roots = new byte[field.GetCorrectionCapacity()];
		int rootCount = FindRoots(locator.GetData(), locator.GetCount(), ref roots);
		if (rootCount != errorCount)
		{
			return -1;
		}
		byte[,] multiply = field.GetMultiplyTable();
		byte[] inverse = field.GetInverseTable();
		for (index = 0; index < rootCount; index++)
		{
			byte root = roots[index];
			byte denominator = root;
			// Evaluates the evaluator at the root by Horner's rule and divides by the locator's
			// leading coefficient; XOR in the denominator loop is subtraction in GF(256).
			byte numerator = evaluator.GetData()[evaluator.GetCount()];
			int term;
			for (term = evaluator.GetCount() - 1; term >= 0; term--)
			{
				numerator = (byte)(multiply[numerator, root] ^ evaluator.GetData()[term]);
			}
			numerator = multiply[numerator, inverse[locator.GetData()[rootCount]]];
			for (term = 0; term < rootCount; term++)
			{
				if (index != term)
				{
					denominator = multiply[denominator, roots[term] ^ root];
				}
			}
			// A root is the inverse of alpha to the error position: for root alpha^250 the inverse
			// is alpha^5, so byte 5 is corrected. Positions 239 to 254 are parity bytes, which
			// StoreDecodedData leaves out.
			byte errorPosition = field.GetLogTable()[inverse[root]];
			byte magnitude = multiply[numerator, inverse[denominator]];
			block[errorPosition] ^= magnitude;
			errorPositions[index] = errorPosition;
			errorValues[index] = magnitude;
		}
		StoreDecodedData(block);
		return 2;
	}

	private int FindRoots(byte[] polynomial, int degree, ref byte[] roots)
	{
		int step;
		int value;
		int candidate = 1;
		int coefficient;
		int found = 0;
		do
		{
			coefficient = degree;
			// Tries every nonzero byte as x, evaluating by Horner's rule from the coefficient at
			// degree, and stops once degree roots are found.
			value = polynomial[coefficient];
			for (step = 0; step < degree; step++)
			{
				value = field.GetMultiplyTable()[value, candidate];
				coefficient--;
				value ^= polynomial[coefficient];
			}
			if (value == 0)
			{
				roots[found] = (byte)candidate;
				found++;
				if (found == degree)
				{
					break;
				}
			}
			candidate++;
		}
		while (candidate <= field.GetBlockLength());
		return found;
	}

	private void StoreDecodedData(byte[] block)
	{
		decodedData = new byte[field.GetDataLength()];
		for (int i = 0; i < field.GetDataLength(); i++)
		{
			decodedData[i] = block[i];
		}
	}

	private void DividePolynomials(ref ByteListFormatter dividend, ref ByteListFormatter divisor, ref ByteListFormatter quotient)
	{
		// Works in place: dividend becomes the remainder and quotient receives the quotient. Each
		// pass cancels the dividend's top term with a multiple of the divisor; the trim then sets
		// the remainder's degree, -1 if zero. A negative divisor degree leaves everything
		// unchanged.
		int divisorDegree = divisor.GetCount();
		int dividendDegree = dividend.GetCount();
		if (divisorDegree < 0)
		{
			return;
		}
		byte leadInverse = field.GetInverseTable()[divisor.GetData()[divisorDegree]];
		int shift = dividendDegree - divisorDegree;
		quotient.SetCount(shift > 0 ? shift : 0);
		for (; shift >= 0; shift--)
		{
			byte factor = field.GetMultiplyTable()[leadInverse, dividend.GetData()[shift + divisorDegree]];
			for (int k = 0; k <= divisorDegree; k++)
			{
				dividend.GetData()[shift + k] ^= field.GetMultiplyTable()[factor, divisor.GetData()[k]];
			}
			quotient.GetData()[shift] = factor;
		}
		while (divisorDegree >= 0 && dividend.GetData()[divisorDegree] == 0)
		{
			divisorDegree--;
		}
		dividend.SetCount(divisorDegree);
	}

	private void MultiplyPolynomials(ref ByteListFormatter left, ref ByteListFormatter right, ref ByteListFormatter product)
	{
		product.SetCount(left.GetCount() + right.GetCount());
		for (int k = 0; k < product.GetCount() + 1; k++)
		{
			product.GetData()[k] = 0;
		}
		for (int i = 0; i < left.GetCount() + 1; i++)
		{
			byte coefficient = left.GetData()[i];
			for (int j = 0; j < right.GetCount() + 1; j++)
			{
				product.GetData()[i + j] ^= field.GetMultiplyTable()[coefficient, right.GetData()[j]];
			}
		}
	}

	private void AddPolynomials(ref ByteListFormatter left, ref ByteListFormatter right, ref ByteListFormatter sum)
	{
		// All three are ref and the decoder passes one variable as both right and sum, so this
		// swap also swaps the caller's variables: the sum always ends in that variable and the
		// spare buffer goes back through left. Each index is read before it is written, so sharing
		// a buffer gives the same result.
		if (left.GetCount() > right.GetCount())
		{
			ByteListFormatter swap = left;
			left = right;
			right = swap;
		}
		int index = 0;
		while (index <= left.GetCount())
		{
			sum.GetData()[index] = (byte)(left.GetData()[index] ^ right.GetData()[index]);
			index++;
		}
		while (index <= right.GetCount())
		{
			sum.GetData()[index] = right.GetData()[index];
			index++;
		}
		index--;
		while (index >= 0 && sum.GetData()[index] == 0)
		{
			index--;
		}
		sum.SetCount(index);
	}

	private void ComputeSyndromes(uint remainder0, uint remainder1, uint remainder2, uint remainder3)
	{
		int parityLength = field.GetCorrectionCapacity() * 2;
		syndromes = new byte[parityLength];
		byte[] words = new byte[parityLength];
		uint offset = 0u;
		WriteWord(offset, ref words, remainder0);
		WriteWord(offset + 4u, ref words, remainder1);
		WriteWord(offset + 8u, ref words, remainder2);
		WriteWord(offset + 12u, ref words, remainder3);
		// Syndromes come from the 16 remainder bytes, not the block. Syndrome 0, the remainder at
		// 1, is the XOR of all 16 bytes, got by XORing the words, then their halves, then the last
		// two bytes.
		uint combined = remainder0 ^ remainder1 ^ remainder2 ^ remainder3;
		uint folded = (combined & 0xFFFFu) ^ (combined >> 16);
		folded ^= (folded & 0xFF00u) >> 8;
		syndromes[0] = (byte)(folded & 0xFFu);
		uint index = 1u;
		do
		{
			// Syndromes 1 to 15 evaluate the remainder at alpha^index by Horner's rule from byte
			// 15.
			byte root = field.GetExpTable()[index];
			byte value = words[offset + 15u];
			for (int step = 14; step >= 0; step--)
			{
				value = (byte)(field.GetMultiplyTable()[root, value] ^ words[offset + (uint)step]);
			}
			syndromes[index] = value;
			index++;
		}
		while (index != (uint)parityLength);
	}

	public string GetGeneratorDescription()
	{
		return field.DescribeGenerator();
	}
}
