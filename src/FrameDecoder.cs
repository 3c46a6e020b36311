internal sealed partial class FrameDecoder
{
        /// <summary>
        /// Stays null when the parameterless constructor is used.
        /// </summary>
        byte[] input;
        byte[] window;
        int sourceIndex;
        int targetIndex;
        int sourceLength;
        int targetLength;
        int opcode1;
        int opcode2;
        int literalCount;
        int compressedBytes;
        int compOffset;
        int litLength;
        int copyLength;
        int copyOffset;
        int nextByte;
        int firstByte;
        int secondByte;
        int thirdByte;
        int bitMask;
        int runLength;
        int blockCount;
        int blockIndex;
        int blockSize;
        int headerSize;
        int dataSize;
        int tailSize;
        int markerValue;
        int flagValue;
        int step;
        int position;
        int remaining;
        int previousOffset;
        int lastLiteral;
        int lastCopy;
        int windowStart;
        int windowEnd;
        int chunkStart;
        int chunkEnd;
        int checkValue;
        int resultSize;
        bool isValid;

        /// <summary>
        /// Both constructors allocate the three-byte window and set isValid before Reset runs.
        /// </summary>
        public FrameDecoder()
        {
                window = new byte[3];
                isValid = true;
                Reset();
        }

        /// <summary>
        /// Decoding runs inside the constructor. Any exception from Decode is caught and only
        /// clears isValid, so callers must check that flag rather than expect an exception.
        /// </summary>
        public FrameDecoder(byte[] data)
        {
                input = data;
                window = new byte[3];
                isValid = true;
                Reset();
                try
                {
                        Decode();
                }
                catch
                {
                        isValid = false;
                }
        }
}
