/*
 * Encodes and checks data in 255-byte blocks of 251 data bytes plus 4 parity bytes, using lookup
 * tables from a GaloisField built in the constructor. EncodeMessage pads the data into 251-byte
 * blocks, computes each block's parity through DecodeBlocks and ComputeParity, and returns the
 * unpadded data followed by four parity bytes per block. DecodeAt splits that layout apart,
 * rebuilds the blocks with the same pad source and runs DecodeBlock on each block through
 * DecodeAllBlocks. Results and per-block diagnostics live in fields that each call overwrites, so
 * they must be read before the next decode.
 */
using System;
using System.Collections.Generic;


internal sealed class ReedSolomonCodec2
{
        /// <summary>
        /// Supplies all tables and sizes used here: multiply, inverse, log, exp and generator
        /// tables, GetDataLength, GetBlockLength and GetCorrectionCapacity.
        /// </summary>
        GaloisField field;
        /// <summary>
        /// Set by ComputeSyndromes to 2 × GetCorrectionCapacity() values of the remainder
        /// polynomial; reset to null at the start of each DecodeBlock, so it stays null for a block
        /// with a zero remainder.
        /// </summary>
        byte[] locatorBytes;
        /// <summary>
        /// Serves two roles: StoreDecoded leaves one block's data bytes here, AppendDecoded copies
        /// them out, and DecodeAllBlocks finally replaces it with the concatenation of all blocks.
        /// </summary>
        byte[] decoded;
        /// <summary>
        /// errorCount is set once DecodeBlock's polynomial loop ends, and positions and values are
        /// set only when that count is in range; a block with a zero remainder leaves all three
        /// from an earlier block.
        /// </summary>
        int errorCount;
        Int32[] errorPositions;
        byte[] errorValues;
        /// <summary>
        /// Hold the Z and AB polynomials left by DecodeBlock's loop: roots are searched in
        /// errorEvaluator, and errorLocator is evaluated at each root to get the magnitude.
        /// </summary>
        ByteListFormatter errorLocator;
        ByteListFormatter errorEvaluator;

        /// <summary>
        /// M goes straight to GaloisField; the other two arguments are fixed.
        /// </summary>
        public ReedSolomonCodec2(Int32 M)
        {
                field = new GaloisField(M, 2, 1);
        }

        public GaloisField GetGaloisField()
        {
                return field;
        }

        public byte[] GetLocatorBytes()
        {
                return locatorBytes;
        }

        public Int32 GetErrorCount()
        {
                return errorCount;
        }


        public byte[] GetDecoded()
        {
                return decoded;
        }

        public Int32[] GetErrorPositions()
        {
                return errorPositions;
        }


        public byte[] GetErrorValues()
        {
                return errorValues;
        }

        public ByteListFormatter GetErrorEvaluator()
        {
                return errorEvaluator;
        }

        public ByteListFormatter GetErrorLocator()
        {
                return errorLocator;
        }

        /// <summary>
        /// Produces the 255-byte layout ComputeParity expects: each 251-byte block from SplitBlocks
        /// followed by four zero bytes for parity. Example: 600 bytes become two full blocks and a
        /// third of 98 bytes plus 153 pad bytes, giving 3 × 255 = 765 bytes.
        /// </summary>
        public byte[] PadBlocks(byte[] data, PadSource padSource)
        {
                List<byte[]> PDL = SplitBlocks(data, padSource);
                Int32 I;
                List<byte> dataWithECC = new List<byte>();
                // Four zero placeholders; ComputeParity later overwrites them in its own copy of
                // each block.
                byte[] dataBits = new byte[4];
                for ( I = 0; I < PDL.Count; I++)
                {
                        dataWithECC.AddRange(PDL[I]);
                        dataWithECC.AddRange(dataBits);
                }
                return dataWithECC.ToArray();
        }

        /// <summary>
        /// Rebuilds 255-byte blocks by placing ecc[I] after the I-th 251-byte block from
        /// SplitBlocks. ecc needs at least as many entries as there are blocks. padSource must
        /// return the pad bytes used at encoding, or the last block won't match its parity.
        /// </summary>
        public byte[] InterleaveWithParity(byte[] message, List<byte[]> ecc, PadSource padSource)
        {
                List<byte[]> data = SplitBlocks(message, padSource);
                Int32 I;
                List<byte> dataWithECC = new List<byte>();

                for ( I = 0; I < data.Count; I++)
                {
                        dataWithECC.AddRange(data[I]);
                        dataWithECC.AddRange(ecc[I]);
                }
                return dataWithECC.ToArray();

        }


        /// <summary>
        /// Cuts message into 251-byte blocks and fills a partial tail block from padSource; an
        /// empty message yields an empty list.
        /// </summary>
        List<byte[]> SplitBlocks(byte[] message, PadSource padSource)
        {
                List<byte[]> PDL = null;
                byte[] eccBlock;

                // For 600 bytes DivRem gives 2 full blocks and a remainder of 98.
                Int32 numDataBlocks = System.Math.DivRem(message.Length, 251, out Int32 remainder);
                Int32 I;
                Int32 J;

                Int32 globalCounter = 0;

                PDL = new List<byte[]>();
                for ( I = 0; I < numDataBlocks; I++)
                {
                        eccBlock = new byte[251];
                        for ( J = 0; J < 251; J++)
                        {
                                eccBlock[J] = message[globalCounter];
                                globalCounter++;
                        }
                        PDL.Add(eccBlock);
                }


                // make sure to do it with a message size of 251 always; 
                // additional padding is added
                if (remainder > 0)
                {
                        eccBlock = new byte[251];
                        for ( J = 0; J < remainder; J++)
                        {
                                eccBlock[J] = message[globalCounter];
                                globalCounter++;
                        }
                        // padSource is called only when there is a remainder, so its state
                        // advances only for lengths that aren't a multiple of 251.
                        byte[] dummyBlock = padSource.NextBytes(251 - remainder);
                        Int32 dummyBlockCount = 0;
                        for ( J = remainder; J < 251; J++)
                        {
                                eccBlock[J] = dummyBlock[dummyBlockCount];
                                globalCounter++;
                                dummyBlockCount++;
                        }
                        PDL.Add(eccBlock);
                }
                return PDL;
        }

        /// <summary>
        /// Returns the original, unpadded data followed by 4 parity bytes per block, so 600 bytes
        /// in gives 612 out. Pad bytes are not kept, so decoding must get them again from a
        /// PadSource that yields the same bytes.
        /// </summary>
        public byte[] EncodeMessage(byte[] data, PadSource padSource)
        {
                byte[] messageWithECC = null;
                byte[] paddedData = null;
                byte[] eccBlock = null;

                paddedData = PadBlocks(data, padSource);
                // With interleave false, DecodeBlocks only fills in each block's parity, keeping
                // block order.
                messageWithECC = DecodeBlocks(paddedData, false);

                // Always an exact multiple of 255 here, since PadBlocks produced whole blocks.
                Int32 numBlocks = (messageWithECC.Length / 255);

                List<byte[]> EDS = new List<byte[]>();

                for ( Int32 I = 0; I < numBlocks; I++)
                {
                        Byte[] message255 = GetBlock(I, messageWithECC);
                        eccBlock = GetParityBytes(message255);
                        EDS.Add(eccBlock);
                }

                List<byte> finalMessage = new System.Collections.Generic.List<byte>();
                finalMessage.AddRange(data);


                for ( Int32 I = 0; I < numBlocks; I++)
                {
                        finalMessage.AddRange(EDS[I]);
                }

                return finalMessage.ToArray();
        }

        /// <summary>
        /// Reads indices 251–254, which hold ComputeParity's output only when GetDataLength() is
        /// 251.
        /// </summary>
        private byte[] GetParityBytes(byte[] block)
        {
                byte[] C = null;
                C = new byte[4];
                C[0] = block[251];
                C[1] = block[252];
                C[2] = block[253];
                C[3] = block[254];

                return C;
        }

        private byte[] GetBlock(Int32 BlockNumber, byte[] messageWithEcc)
        {
                byte[] I = null;
                I = new byte[255];

                Int32 J;
                Int32 K = BlockNumber * 255;

                for ( J = 0; J < 255; J++)
                {
                        I[J] = messageWithEcc[K + J];
                }
                return I;
        }

        /// <summary>
        /// Copies each whole 255-byte block, overwrites the four bytes after its data with
        /// ComputeParity's result and concatenates the blocks. Bytes past the last whole block are
        /// dropped. With interleave true and more than one block, the result is byte-interleaved.
        /// </summary>
        public byte[] DecodeBlocks(byte[] message, Boolean interleave)
        {
                byte[] A;
                Int32 I;
                byte[] dataBlock;

                List<byte> finalMessage = new List<byte>();

                Int32 count = (message.Length / 255);

                for ( I = 0; I < count; I++)
                {
                        dataBlock = ReadBlockAt(message, I * 255);
                        ComputeParity(dataBlock);
                        finalMessage.AddRange(dataBlock);
                }

                if (interleave)
                {
                        if (count > 1)
                        {

                                // With a single block Interleave would return the same order, so
                                // it is skipped.
                                A = Interleave(finalMessage.ToArray(), count);
                        }
                        else
                        {
                                A = finalMessage.ToArray();
                        }
                }
                else
                {
                        A = finalMessage.ToArray();
                }
                return A;
        }

        /// <summary>
        /// Runs a table-driven division over the data bytes, from the index returned by GetDataLength() down
        /// to 0, and stores the 32-bit remainder little-endian in the four bytes after the data.
        /// </summary>
        public void ComputeParity(byte[] message)
        {
                UInt32 I;
                UInt32 L = 0;
                UInt32 M = 0;
                UInt32 word;

                // The pre-decrement makes the first byte processed index GetDataLength() − 1 and
                // the last one index 0.
                I = (UInt32)field.GetDataLength();
                do
                {
                        --I;
                        // M ^= M zeroes M, so ShiftInByte leaves just the top byte of L in M.
                        M ^= M;
                        ShiftInByte(ref M, L);
                        // The data byte is folded into that top byte, and the result selects the
                        // generator table row whose 32-bit word is XORed into the shifted
                        // remainder.
                        M ^= message[I];
                        L = L << 8;
                        word = ComputeWord(M, 0);
                        L ^= word;
                } while (I != 0);

                word = L & 255;
                // Parity is written little-endian starting at index GetDataLength(), so the block must hold
                // GetDataLength() + 4 bytes.
                message[field.GetDataLength()] = (byte)word;
                word = L & 65280;
                word = word >> 8;
                message[field.GetDataLength() + 1] = (byte)word;
                word = L & 16711680;
                word = word >> 16;
                message[field.GetDataLength() + 2] = (byte)word;
                word = L & 4278190080;
                word = word >> 24;
                message[field.GetDataLength() + 3] = (byte)word;
        }

        /// <summary>
        /// Shifts target left one byte and brings in the top byte of source. Example: target 0 and
        /// source 0xAB123456 give 0xAB.
        /// </summary>
        public void ShiftInByte(ref UInt32 target, UInt32 source)
        {
                UInt32 topByte = source & 4278190080;
                topByte = topByte >> 24;
                target = target << 8;
                target = target | topByte;
        }

        /// <summary>
        /// Packs four entries of one table row into a word, entry column as the low byte and column
        /// + 3 as the high byte, in ReadWordFromBytes' byte order.
        /// </summary>
        public UInt32 ComputeWord(UInt32 row, UInt32 column)
        {
                UInt32 part;
                UInt32 result = 0;
                part = field.GetGeneratorTable()[row, column + 3];
                part = part << 24;
                result ^= part;
                part = field.GetGeneratorTable()[row, column + 2];
                part = part << 16;
                result ^= part;
                part = field.GetGeneratorTable()[row, column + 1];
                part = part << 8;
                result ^= part;
                part = field.GetGeneratorTable()[row, column];
                result ^= part;
                return result;
        }

        /// <summary>
        /// Little-endian: bytes 01 02 03 04 at offset give 0x04030201.
        /// </summary>
        public UInt32 ReadWordFromBytes(UInt32 offset, byte[] data)
        {
                UInt32 part;
                UInt32 result = 0;
                part = data[offset + 3];
                part = part << 24;
                result ^= part;
                part = data[offset + 2];
                part = part << 16;
                result ^= part;
                part = data[offset + 1];
                part = part << 8;
                result ^= part;
                part = data[offset];
                result ^= part;
                return result;
        }

        /// <summary>
        /// Inverse of ReadWordFromBytes; data must have offset + 4 bytes.
        /// </summary>
        public void WriteWord(UInt32 offset, ref byte[] data, UInt32 value)
        {
                UInt32 part = value & 255;
                data[offset] = (byte)part;
                part = value & 65280;
                part = part >> 8;
                data[offset + 1] = (byte)part;
                part = value & 16711680;
                part = part >> 16;
                data[offset + 2] = (byte)part;
                part = value & 4278190080;
                part = part >> 24;
                data[offset + 3] = (byte)part;
        }

        /// <summary>
        /// Expects the EncodeMessage layout: dataLength data bytes, then blockCount groups of four
        /// parity bytes. Example: a 612-byte message with dataLength 600 and blockCount 3 reads
        /// parity from 600–611. blockCount must match the number of 251-byte blocks the data splits
        /// into. Returns DecodeAllBlocks' status, with the recovered bytes, pad included, left in
        /// GetDecoded().
        /// </summary>
        public Int32 DecodeAt(byte[] message, Int32 blockCount, long dataLength, PadSource padSource)
        {
                Int32 result;
                List<byte[]> eccBlocks;
                byte[] ecc = null;
                byte[] data = null;
                byte[] dataWithECC = null;
                Int32 I;
                Int32 offset = (Int32)dataLength;

                eccBlocks = new List<byte[]>();
                for ( I = 0; I < blockCount; I++)
                {
                        ecc = new byte[4];
                        ecc[0] = message[offset];
                        ecc[1] = message[offset + 1];
                        ecc[2] = message[offset + 2];
                        ecc[3] = message[offset + 3];
                        eccBlocks.Add(ecc);
                        offset += 4;
                }

                data = new byte[dataLength];
                for ( I = 0; I < dataLength; I++)
                {
                        data[I] = message[I];
                }

                dataWithECC = InterleaveWithParity(data, eccBlocks, padSource);
                // The rebuilt blocks lie one after another, so no deinterleaving is requested.
                result = DecodeAllBlocks(dataWithECC, false, blockCount);
                return result;
        }

        /// <summary>
        /// Status is 1 when every block was clean, 2 when at least one was corrected, and -1 as
        /// soon as one fails. Example: statuses 1, 2, 1 give 2; statuses 2, -1 give -1, and decoded
        /// then holds only the first block's 251 bytes.
        /// </summary>
        public Int32 DecodeAllBlocks(byte[] message, Boolean deinterleave, Int32 count)
        {
                Int32 I;
                byte[] block, source;
                Int32 status;
                Int32 result = 1;
                List<byte> output = new List<byte>();

                if (deinterleave)
                {
                        source = Deinterleave(message, count);
                }
                else
                {
                        source = message;
                }

                for ( I = 0; I < count; I++)
                {
                        // ReadBlockAt copies, so corrections go into the copy and the caller's
                        // message is unchanged.
                        block = ReadBlockAt(source, I * 255);
                        status = DecodeBlock(block);
                        if (status == -1)
                        {
                                result = -1;
                                break;
                        }
                        if (status == 2)
                        {
                                result = 2;
                        }
                        // Must follow DecodeBlock, whose StoreDecoded just set decoded. Every
                        // block adds 251 bytes, so 600 data bytes give 753 decoded bytes, the last
                        // 153 from padding.
                        AppendDecoded(output);
                }
                decoded = output.ToArray();
                return result;
        }

        private byte[] ReadBlockAt(byte[] message, Int32 offset)
        {
                byte[] block = new byte[255];
                for ( Int32 I = 0; I < 255; I++)
                {
                        block[I] = message[offset + I];
                }
                return block;
        }

        private void AppendDecoded(List<byte> output)
        {
                for ( Int32 I = 0; I < 251; I++)
                {
                        output.Add(decoded[I]);
                }
        }

        /// <summary>
        /// Output byte k is byte k / count of block k % count: byte 0 of every block first, then
        /// byte 1, and so on. With 3 blocks, outputs 0–3 come from block 0, 1 and 2 byte 0, then
        /// block 0 byte 1.
        /// </summary>
        Byte[] Interleave(byte[] message, Int32 count)
        {
                Byte[] A = null;

                //initialize container 
                Int32 k = 0;
                A = new Byte[255 * count];

                Int32 I;

                for ( I = 0; I < (count * 255); I++)
                {
                        A[I] = GetInterleavedByte(k, message, count);
                        k++;
                }
                return A;
        }

        byte GetInterleavedByte(Int32 position, byte[] message, Int32 count)
        {
                Byte A = 0;
                Int32 J;

                Int32 I = System.Math.DivRem(position, count, out J);
                Int32 index = J * 255;
                index = index + I;
                A = message[index];
                return A;
        }

        /// <summary>
        /// Inverse of Interleave: byte K of block J is read from index K × count + J.
        /// </summary>
        private byte[] Deinterleave(byte[] message, Int32 count)
        {
                byte[] AB = null;
                //initialize container 
                Int32 k = 0;

                AB = new Byte[255 * count];

                for ( int J = 0; J < count; J++)
                {
                        Byte[] Q = null;
                        Q = new Byte[255];
                        Int32 K;
                        for ( K = 0; K < 255; K++)
                        {
                                Q[K] = message[(K * count) + k];
                        }


                        for ( K = 0; K < 255; K++)
                        {
                                AB[K + (255 * J)] = Q[K];
                        }
                        k++;
                }
                return AB;
        }


        /// <summary>
        /// Returns 1 for a zero remainder, 2 after correcting and -1 when the block can't be
        /// corrected. Corrections are XORed into receivedMessage itself. decoded is set only on
        /// success.
        /// </summary>
        public Int32 DecodeBlock(byte[] receivedMessage)
        {
                locatorBytes = null;
                UInt32 I;
                UInt32 L = 0;
                UInt32 M = 0;

                I = (UInt32)field.GetDataLength();
                // L is seeded with the little-endian word at GetDataLength(). Then each data byte,
                // from the top index down, enters L's low byte while the byte leaving the top
                // selects the table row. Unlike ComputeParity, the data byte goes into L, not into
                // the row index.
                L = ReadWordFromBytes(I, receivedMessage);
                UInt32 receivedMessageInt;
                do
                {
                        --I;
                        M ^= M;
                        ShiftInByte(ref M, L);
                        L = L << 8;
                        L ^= receivedMessage[I];
                        receivedMessageInt = ComputeWord(M, 0);
                        L ^= receivedMessageInt;
                } while (I != 0);

                M = L;
                // A zero remainder counts as an error-free block, and locatorBytes and the error
                // fields are not touched.
                if (M == 0)
                {
                        StoreDecoded(receivedMessage);
                        return 1;
                }
                // Of the arguments only the remainder affects what ComputeSyndromes stores; the
                // others are overwritten inside.
                ComputeSyndromes(L, 0, 0, 0, M);

                ByteListFormatter C;
                ByteListFormatter P;
                ByteListFormatter S;
                ByteListFormatter U;
                ByteListFormatter X;
                ByteListFormatter Y;
                ByteListFormatter Z;
                ByteListFormatter AB;
                ByteListFormatter CD;
                ByteListFormatter EF;

                C = new ByteListFormatter(field);
                // C has coefficient 1 at index 2 × GetCorrectionCapacity() and is the loop's first
                // dividend.
                C.GetData()[(field.GetCorrectionCapacity() * 2)] = 1;

                Int32 K = (field.GetCorrectionCapacity() * 2) - 1;
                // Finds the highest nonzero entry of locatorBytes; if all are zero although the
                // remainder isn't, the block gets -1.
                for (; ((K >= 0) && (locatorBytes[K] == 0)); K--)
                {
                }
                if (K < 0)
                {
                        return -1;
                }

                // P holds locatorBytes as a polynomial of degree K.
                P = new ByteListFormatter(K, (field.GetCorrectionCapacity() * 2) + 1);
                K = 0;
                for (; K < (field.GetCorrectionCapacity() * 2); K++)
                {
                        P.GetData()[K] = locatorBytes[K];
                }

                // S starts as the zero polynomial (degree -1) and U as the constant 1; they seed
                // the multipliers the loop updates alongside the remainders.
                S = new ByteListFormatter(-1, (field.GetCorrectionCapacity() * 2) + 1);
                U = new ByteListFormatter(0, (field.GetCorrectionCapacity() * 2) + 1);
                U.GetData()[0] = 1;

                Y = C;
                Z = P;
                X = S;
                AB = U;

                CD = new ByteListFormatter(0, (field.GetCorrectionCapacity() * 2) + 1);
                EF = new ByteListFormatter(0, (field.GetCorrectionCapacity() * 2) + 1);

                // Each pass divides Y by Z in place (Y becomes the remainder, CD the quotient) and
                // sets X to X + AB × CD. It then swaps so AB holds the newest multiplier and Z the
                // newest remainder. The loop stops once Z's degree drops below
                // GetCorrectionCapacity().
                while (Z.GetCount() >= field.GetCorrectionCapacity())
                {
                        DividePolynomials(ref Y, ref Z, ref CD);
                        MultiplyPolynomials(ref AB, ref CD, ref EF);
                        AddPolynomials(ref EF, ref X, ref X);
                        ByteListFormatter swap = AB;
                        AB = X;
                        X = swap;

                        swap = Z;
                        Z = Y;
                        Y = swap;
                }

                errorEvaluator = AB;
                errorLocator = Z;
                errorCount = errorEvaluator.GetCount();

                // The number of errors is AB's degree; zero, or more than GetCorrectionCapacity(),
                // can't be corrected.
                if ((errorCount < 1) || (errorCount > field.GetCorrectionCapacity()))
                {
                        return -1;
                }

                errorPositions = new int[errorCount];
                errorValues = new byte[errorCount];

                Int32 J, rootCount;
                byte value, product, position, magnitude, root;
                byte[] roots = new byte[field.GetCorrectionCapacity()];
                rootCount = FindRoots(errorEvaluator.GetData(), errorEvaluator.GetCount(), ref roots);
                // Fewer roots among the field elements than the degree means the errors can't be
                // located.
                if (rootCount != errorCount)
                {
                        return -1;
                }

                K = 0;
                for (; K < rootCount; K++)
                {
                        product = root = roots[K];

                        // Horner evaluation of errorLocator at root, then division by
                        // errorEvaluator's leading coefficient through its inverse.
                        value = errorLocator.GetData()[errorLocator.GetCount()];
                        J = errorLocator.GetCount() - 1;
                        for (; J >= 0; J--)
                        {
                                value = (byte)(field.GetMultiplyTable()[(int)value, (int)root] ^ errorLocator.GetData()[J]);
                        }
                        value = field.GetMultiplyTable()[(int)value, (int)field.GetInverseTable()[(int)errorEvaluator.GetData()[rootCount]]];

                        // product becomes root times the product of (roots[J] XOR root) over every
                        // other root; XOR serves as addition and subtraction throughout this
                        // class.
                        J = 0;
                        for (; J < rootCount; J++)
                        {
                                if (K != J)
                                {
                                        product = field.GetMultiplyTable()[(int)product, roots[J] ^ root];
                                }
                        }

                        // The error's index in the block is the log of the root's inverse, and the
                        // magnitude is value divided by product. Both are applied to
                        // receivedMessage and recorded per root.
                        position = field.GetLogTable()[(int)field.GetInverseTable()[(int)root]];
                        magnitude = field.GetMultiplyTable()[(int)value, (int)field.GetInverseTable()[(int)product]];

                        receivedMessage[(int)position] ^= magnitude;

                        errorPositions[K] = position;
                        errorValues[K] = magnitude;
                }
                StoreDecoded(receivedMessage);

                return 2;
        }

        /// <summary>
        /// Searches for roots by trying every nonzero field element from 1 to GetBlockLength(), and stops
        /// early once degree roots are found.
        /// </summary>
        private Int32 FindRoots(byte[] coefficients, Int32 degree, ref byte[] roots)
        {
                Int32 I, value;
                Int32 candidate = 1;
                Int32 index;
                Int32 found = 0;
                do
                {
                        // Horner evaluation from coefficients[degree] down to coefficients[0].
                        index = degree;
                        value = coefficients[index];
                        for ( I = 0; I < degree; I++)
                        {
                                value = field.GetMultiplyTable()[value, candidate];
                                index--;
                                value ^= coefficients[index];
                        }
                        if (value == 0)
                        {
                                roots[found] = (byte)candidate;
                                found++;
                                // Stopping at degree also keeps roots[found] inside its
                                // GetCorrectionCapacity()-sized array, since DecodeBlock only
                                // calls with a degree no larger than that.
                                if (found == degree)
                                {
                                        break;
                                }
                        }
                        candidate++;
                } while (candidate <= field.GetBlockLength());
                return found;
        }

        private void StoreDecoded(byte[] message)
        {
                // Copies only the GetDataLength() data bytes and leaves out the parity.
                decoded = new byte[field.GetDataLength()];
                for ( Int32 I = 0; I < field.GetDataLength(); I++)
                {
                        decoded[I] = message[I];
                }
        }

        /// <summary>
        /// Long division with GetCount() used as the degree, -1 for zero. The dividend is replaced
        /// in place by the remainder, whose degree comes from scanning down from the divisor's
        /// degree. quotient gets coefficients from degree (dividend − divisor) down to 0. A zero
        /// divisor returns with nothing changed.
        /// </summary>
        private void DividePolynomials(ref ByteListFormatter dividend, ref ByteListFormatter divisor, ref ByteListFormatter quotient)
        {
                Int32 divisorDegree = divisor.GetCount();
                Int32 dividendDegree = dividend.GetCount();
                if (divisorDegree < 0)
                {
                        return;
                }
                // Division by the leading coefficient is done by multiplying with its table
                // inverse.
                byte inverse = field.GetInverseTable()[(int)divisor.GetData()[divisorDegree]];
                byte coefficient;
                Int32 I = dividendDegree - divisorDegree;
                quotient.SetCount(I > 0 ? I : 0);
                for (; I >= 0; I--)
                {
                        coefficient = field.GetMultiplyTable()[(int)inverse, (int)dividend.GetData()[I + divisorDegree]];
                        for ( Int32 J = 0; J <= divisorDegree; J++)
                        {
                                dividend.GetData()[I + J] ^= field.GetMultiplyTable()[(int)coefficient, (int)divisor.GetData()[J]];
                        }
                        quotient.GetData()[I] = coefficient;
                }
                for (; divisorDegree >= 0 && dividend.GetData()[divisorDegree] == 0; divisorDegree--)
                {
                }
                dividend.SetCount(divisorDegree);
        }

        /// <summary>
        /// The product's degree is the sum of both degrees. Its coefficients are cleared first
        /// because the convolution below accumulates with XOR. product needs room for that degree
        /// plus one.
        /// </summary>
        private void MultiplyPolynomials(ref ByteListFormatter left, ref ByteListFormatter right, ref ByteListFormatter product)
        {
                product.SetCount(left.GetCount() + right.GetCount());
                Int32 I, J;
                for ( Int32 K = 0; K < product.GetCount() + 1; K++)
                {
                        product.GetData()[K] = 0;
                }
                for ( I = 0; I < left.GetCount() + 1; I++)
                {
                        byte coefficient = left.GetData()[I];
                        for ( J = 0; J < right.GetCount() + 1; J++)
                        {
                                product.GetData()[I + J] ^= field.GetMultiplyTable()[(int)coefficient, (int)right.GetData()[J]];
                        }
                }
        }

        /// <summary>
        /// Because the parameters are ref, the swap also swaps the caller's variables. DecodeBlock
        /// passes X as both right and sum, so the sum always ends up in the caller's X, even when X
        /// and EF trade objects.
        /// </summary>
        private void AddPolynomials(ref ByteListFormatter left, ref ByteListFormatter right, ref ByteListFormatter sum)
        {
                Int32 I;
                if (left.GetCount() > right.GetCount())
                {
                        ByteListFormatter swap = left;
                        left = right;
                        right = swap;
                }
                I = 0;
                for (; I <= left.GetCount(); I++)
                {
                        sum.GetData()[I] = (byte)(left.GetData()[I] ^ right.GetData()[I]);
                }
                for (; I <= right.GetCount(); I++)
                {
                        sum.GetData()[I] = right.GetData()[I];
                }
                I--;
                for (; I >= 0 && sum.GetData()[I] == 0; I--)
                {
                }
                sum.SetCount(I);
        }

        /// <summary>
        /// Writes to locatorBytes the value of r0 + r1·x + r2·x² + r3·x³, where r0..r3 are
        /// remainder's little-endian bytes. Index 0 takes the value at x = 1. Each index power from
        /// 1 up to 2 × GetCorrectionCapacity() − 1 takes the value at x = GetExpTable()[power].
        /// </summary>
        private void ComputeSyndromes(UInt32 remainder, UInt32 index, UInt32 reserved, UInt32 power, UInt32 work)
        {
                locatorBytes = new byte[field.GetCorrectionCapacity() * 2];
                UInt32 offset, part;
                // WriteWord and the loop use four bytes of this array, so 2 ×
                // GetCorrectionCapacity() must be at least 4.
                byte[] remainderBytes = new byte[field.GetCorrectionCapacity() * 2];

                offset = 0;
                WriteWord(offset, ref remainderBytes, remainder);

                // XORing the low and high 16 bits and then the two resulting bytes leaves r0 ^ r1
                // ^ r2 ^ r3 in the low byte. Example: remainder 0x04030201 gives 0x01 ^ 0x02 ^
                // 0x03 ^ 0x04 = 0x04.
                part = remainder & 65535;
                work &= 4294901760;
                work |= part;
                remainder >>= 16;
                part = remainder & 65535;
                work ^= part;
                part = work & 65280;
                part >>= 8;
                work ^= part;

                index = 0;
                part = work & 255;
                locatorBytes[index] = (byte)part;

                power = 1;
                work = 0;
                do
                {
                        // Bits 8–15 of work hold the evaluation point and the low byte holds the
                        // running value. The masks 0xFFFF00FF and 0xFFFFFF00 clear each in turn,
                        // and XORing in a byte changes only the low byte.
                        work &= 4294902015;
                        part = field.GetExpTable()[power];
                        part <<= 8;
                        work |= part;
                        work &= 4294967040;
                        work |= remainderBytes[offset + 3];
                        // Horner's rule from r3 down: ((r3·a + r2)·a + r1)·a + r0.
                        Int32 multiplier = ((Int32)work & 65280) >> 8;
                        part = field.GetMultiplyTable()[(long)multiplier, (long)(work & 255)];
                        work &= 4294967040;
                        work |= part;
                        work ^= remainderBytes[offset + 2];
                        part = field.GetMultiplyTable()[(long)multiplier, (long)(work & 255)];
                        work &= 4294967040;
                        work |= part;
                        work ^= remainderBytes[offset + 1];
                        part = field.GetMultiplyTable()[(long)multiplier, (long)(work & 255)];
                        work &= 4294967040;
                        work |= part;
                        work ^= remainderBytes[offset];
                        part = work & 255;
                        locatorBytes[index + power] = (byte)part;
                        power++;
                } while (power != (field.GetCorrectionCapacity() * 2));
        }

        public String GetFieldName()
        {
                return field.DescribeGenerator();
        }
}
