/*
 * Decodes a DICTIONARYVAR record from raw object bytes into one string value plus the common
 * object fields: unique id, extended data and the extension-dictionary handle. ReadFromBytes picks
 * one of five per-version readers. Each reader builds a BitStream over the same byte array and
 * reads, in a fixed order, the header, the extended data, the string, then the handle section.
 * From R21 on, the string and the handles sit in separate regions, so the reader is rebuilt by
 * SeekRecordStart and SeekBitPosition rather than read straight through.
 */
using System.Collections.Generic;
using PelvoLix.Zaldezo.Exceptions;

namespace PelvoLix.Zaldezo
{
    /// <summary>
    /// Represents a drawing object of type DICTIONARYVAR, containing arbitrary data.
    /// </summary>
    /// <seealso cref="DictionaryWithDefault"/>
    /// <seealso cref="Dictionary"/>
    public class DictionaryVar : DrawingObject
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ulong _Reference;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _Value;

        /// <summary>
        /// Tags the instance with ObjectType.DictionaryVar so code that works on DrawingObject can
        /// tell its kind. Nothing is decoded until ReadFromBytes is called.
        /// </summary>
        internal DictionaryVar(Drawing drawing)
            : base(drawing) { objectKind = ObjectType.DictionaryVar; }

        /// <summary>
        /// A string value representing the arbitrary data.
        /// </summary>
        public string Value
        {
            get { return _Value; }
        }

        /// <summary>
        /// Chooses the reader by exact version match. A version other than R15, R18, R21, R24 or
        /// R27 returns without reading, which leaves Value null and the inherited fields unchanged.
        /// </summary>
        internal override void ReadFromBytes(byte[] data, FileVersion version)
        {
            if (version == FileVersion.R15)
            {
                ReadR15(data);
                return;
            }

            if (version == FileVersion.R18)
            {
                ReadR18(data);
                return;
            }

            if (version == FileVersion.R21)
            {
                ReadR21(data);
                return;
            }

            if (version == FileVersion.R24)
            {
                ReadR24(data);
                return;
            }

            if (version == FileVersion.R27)
            {
                ReadR27(data);
                return;
            }
        }

        /// <summary>
        /// R15 layout: every field, the string included, is read in order from a single stream with
        /// no seeking.
        /// </summary>
        private void ReadR15(byte[] data)
        {
            BitStream reader;
            CompactInteger handleReference;
            int size;

            reader = new BitStream(data);
            // A compact int, a compact small int and a 32-bit int are read only to advance the
            // stream; their values are thrown away.
            reader.ReadCompactInt32();
            reader.ReadCompactSmallInt();
            reader.ReadInt32();
            // One CompactInteger serves for every handle in this method. Each ReadValue overwrites
            // its value and width, so a result must be taken before the next read.
            handleReference = new CompactInteger();
            handleReference.ReadValue(reader);
            uniqueId = handleReference.GetValue();

            // A zero count means no extended data follows. Otherwise ReadExtendedData must leave
            // the stream just past the extended data, because every later read here depends on
            // that position.
            size = reader.ReadCompactSmallInt();

            if (size == 0)
                hasXData = false;
            else
            {
                ReadExtendedData(size, reader);
                hasXData = true;
            }

            // size is reused: it now holds the number of handles to skip after the reference
            // handle, used by the loop further down.
            size = reader.ReadSmallTagged();
            // One byte is consumed and ignored before the string.
            reader.ReadByte();
            _Value = reader.ReadString();

            handleReference.ReadValue(reader);
            // Widths 6, 8, 10 and 12 make the handle relative to UniqueId; any other width takes
            // the value as absolute. Example: with UniqueId 0x40, width 10 and value 3 give 0x43,
            // width 12 and value 3 give 0x3D, and width 6 gives 0x41 whatever the value.
            switch (handleReference.GetWidth())
            {
                case 6:
                    _Reference = UniqueId + 1;
                    break;
                case 8:
                    _Reference = UniqueId - 1;
                    break;
                case 10:
                    _Reference = UniqueId + handleReference.GetValue();
                    break;
                case 12:
                    _Reference = UniqueId - handleReference.GetValue();
                    break;
                default:
                    _Reference = handleReference.GetValue();
                    break;
            }

            // These handles are read only to move past them, and their values are dropped. The
            // count comes from the size read at the ReadSmallTagged call above.
            for (int i = 0; i < size; i++)
                handleReference.ReadValue(reader);

            // R15 has no owner bit, so this handle is always read, and a value of zero alone marks
            // that there is no extension dictionary.
            handleReference.ReadValue(reader);

            if (handleReference.GetValue() == 0)
                hasExtensionDictionary = false;
            else
            {
                extensionDictionaryHandle = handleReference.GetValue();
                hasExtensionDictionary = true;
            }
        }

        /// <summary>
        /// Same sequential layout as R15, plus one bit after the handle count that decides whether
        /// an extension-dictionary handle is read at all.
        /// </summary>
        private void ReadR18(byte[] data)
        {
            BitStream reader;
            CompactInteger handleReference;
            int size;
            bool isHardOwner;

            reader = new BitStream(data);
            reader.ReadCompactInt32();
            reader.ReadCompactSmallInt();
            reader.ReadInt32();
            handleReference = new CompactInteger();
            handleReference.ReadValue(reader);
            uniqueId = handleReference.GetValue();

            size = reader.ReadCompactSmallInt();

            if (size == 0)
                hasXData = false;
            else
            {
                ReadExtendedData(size, reader);
                hasXData = true;
            }

            size = reader.ReadSmallTagged();
            // A 0 bit sets isHardOwner. In this reader the flag only controls whether the trailing
            // extension-dictionary handle is read.
            if (reader.ReadOneBit() == 0)
                isHardOwner = true;
            else
                isHardOwner = false;
            reader.ReadByte();
            _Value = reader.ReadString();

            handleReference.ReadValue(reader);
            switch (handleReference.GetWidth())
            {
                case 6:
                    _Reference = UniqueId + 1;
                    break;
                case 8:
                    _Reference = UniqueId - 1;
                    break;
                case 10:
                    _Reference = UniqueId + handleReference.GetValue();
                    break;
                case 12:
                    _Reference = UniqueId - handleReference.GetValue();
                    break;
                default:
                    _Reference = handleReference.GetValue();
                    break;
            }

            for (int i = 0; i < size; i++)
                handleReference.ReadValue(reader);

            // If the flag is false, no handle is read and hasExtensionDictionary is false. If it
            // is true, the handle is stored and the flag set even when the handle's value is zero.
            if (isHardOwner)
            {
                handleReference.ReadValue(reader);
                extensionDictionaryHandle = handleReference.GetValue();
                hasExtensionDictionary = true;
            }
            else
                hasExtensionDictionary = false;
        }

        /// <summary>
        /// From this version on, the string lives in a region apart from the handles, so the reader
        /// is rebuilt twice from the raw bytes.
        /// </summary>
        private void ReadR21(byte[] data)
        {
            BitStream reader;
            CompactInteger handleReference;
            int size;
            int numBytesToEval;
            bool isHardOwner;
            int startPos;

            reader = new BitStream(data);
            // startPos receives the encoded length of the leading size field. Together with
            // numBytesToEval, it is what SeekRecordStart and SeekBitPosition use to find the
            // string and handle regions.
            reader.ReadCompactInt32WithLength(out startPos);
            reader.ReadCompactSmallInt();
            // Unlike in the R15 and R18 readers, this 32-bit value is kept, as numBytesToEval, for
            // the seeks below.
            numBytesToEval = reader.ReadInt32();

            handleReference = new CompactInteger();
            handleReference.ReadValue(reader);
            uniqueId = handleReference.GetValue();

            size = reader.ReadCompactSmallInt();

            if (size == 0)
                hasXData = false;
            else
            {
                ReadExtendedData(size, reader);
                hasXData = true;
            }

            size = reader.ReadSmallTagged();
            if (reader.ReadOneBit() == 0)
                isHardOwner = true;
            else
                isHardOwner = false;

            reader.ReadByte();
            // Replaces the reader with a new one placed at the string data. The old reader's
            // position is not carried over.
            reader = SeekRecordStart(numBytesToEval, startPos, data);
            // From R21 on, the string is read with ReadStringWide instead of ReadString.
            _Value = reader.ReadStringWide();

            // A second new reader placed at the handle section. Reading the handles from the
            // string reader would start at the wrong position.
            reader = SeekBitPosition(numBytesToEval, startPos, data);

            handleReference.ReadValue(reader);
            switch (handleReference.GetWidth())
            {
                case 6:
                    _Reference = UniqueId + 1;
                    break;
                case 8:
                    _Reference = UniqueId - 1;
                    break;
                case 10:
                    _Reference = UniqueId + handleReference.GetValue();
                    break;
                case 12:
                    _Reference = UniqueId - handleReference.GetValue();
                    break;
                default:
                    _Reference = handleReference.GetValue();
                    break;
            }

            for (int i = 0; i < size; i++)
                handleReference.ReadValue(reader);

            if (isHardOwner)
            {
                handleReference.ReadValue(reader);
                extensionDictionaryHandle = handleReference.GetValue();
                hasExtensionDictionary = true;
            }
            else
                hasExtensionDictionary = false;
        }

        /// <summary>
        /// The R24 header replaces R21's 32-bit field with a variable-length handle-stream size,
        /// from which both seek arguments are computed.
        /// </summary>
        private void ReadR24(byte[] data)
        {
            BitStream reader;
            CompactInteger handleReference;
            int size;
            int numBytesToEval;
            bool isHardOwner;

            reader = new BitStream(data);
            int objectSize;
            int objectSizeLength;
            objectSize = reader.ReadCompactInt32WithLength(out objectSizeLength);
            int handleStreamSizeLength;
            int handleStreamBits;
            // The handle-stream size is read as a 64-bit varint and cast to int;
            // handleStreamSizeLength receives its encoded length.
            handleStreamBits = (int)reader.ReadVarUInt64WithLength(out handleStreamSizeLength);
            int adjustedNumberOfBytesToEval;
            // Sum of the encoded lengths of the two header fields. It is passed to the seek
            // helpers where the R21 reader passed startPos. Example: a size field of length 2 plus
            // a varint of length 1 gives 3.
            adjustedNumberOfBytesToEval = objectSizeLength + handleStreamSizeLength;
            // objectSize is multiplied by 8 and the handle-stream bits are subtracted. Example:
            // objectSize 40 and handleStreamBits 64 give 320 - 64 = 256.
            numBytesToEval = (objectSize * 8) - handleStreamBits;
            // A tagged int is read only to move past it, before the handle.
            reader.ReadTaggedInt();

            handleReference = new CompactInteger();
            handleReference.ReadValue(reader);
            uniqueId = handleReference.GetValue();

            size = reader.ReadCompactSmallInt();

            if (size == 0)
                hasXData = false;
            else
            {
                ReadExtendedData(size, reader);
                hasXData = true;
            }

            size = reader.ReadSmallTagged();
            if (reader.ReadOneBit() == 0)
                isHardOwner = true;
            else
                isHardOwner = false;

            reader.ReadByte();

            reader = SeekRecordStart(numBytesToEval, adjustedNumberOfBytesToEval, data);
            _Value = reader.ReadStringWide();

            reader = SeekBitPosition(numBytesToEval, adjustedNumberOfBytesToEval, data);
            handleReference.ReadValue(reader);
            switch (handleReference.GetWidth())
            {
                case 6:
                    _Reference = UniqueId + 1;
                    break;
                case 8:
                    _Reference = UniqueId - 1;
                    break;
                case 10:
                    _Reference = UniqueId + handleReference.GetValue();
                    break;
                case 12:
                    _Reference = UniqueId - handleReference.GetValue();
                    break;
                default:
                    _Reference = handleReference.GetValue();
                    break;
            }

            for (int i = 0; i < size; i++)
                handleReference.ReadValue(reader);

            if (isHardOwner)
            {
                handleReference.ReadValue(reader);
                extensionDictionaryHandle = handleReference.GetValue();
                hasExtensionDictionary = true;
            }
            else
                hasExtensionDictionary = false;
        }

        /// <summary>
        /// Same as ReadR24, except that one extra bit is read after the owner flag.
        /// </summary>
        private void ReadR27(byte[] data)
        {
            BitStream reader;
            CompactInteger handleReference;
            int size;
            int numBytesToEval;
            bool isHardOwner;

            reader = new BitStream(data);
            int objectSize;
            int objectSizeLength;
            objectSize = reader.ReadCompactInt32WithLength(out objectSizeLength);
            int handleStreamSizeLength;
            int handleStreamBits;
            handleStreamBits = (int)reader.ReadVarUInt64WithLength(out handleStreamSizeLength);
            int adjustedNumberOfBytesToEval;
            adjustedNumberOfBytesToEval = objectSizeLength + handleStreamSizeLength;
            numBytesToEval = (objectSize * 8) - handleStreamBits;
            reader.ReadTaggedInt();

            handleReference = new CompactInteger();
            handleReference.ReadValue(reader);
            uniqueId = handleReference.GetValue();

            size = reader.ReadCompactSmallInt();

            if (size == 0)
                hasXData = false;
            else
            {
                ReadExtendedData(size, reader);
                hasXData = true;
            }

            size = reader.ReadSmallTagged();
            if (reader.ReadOneBit() == 0)
                isHardOwner = true;
            else
                isHardOwner = false;

            // The extra R27 bit is consumed and its value ignored.
            reader.ReadOneBit();
            reader.ReadByte();

            reader = SeekRecordStart(numBytesToEval, adjustedNumberOfBytesToEval, data);
            _Value = reader.ReadStringWide();

            // As in ReadR24, the handles come from a reader placed by SeekBitPosition with the
            // same two computed arguments.
            reader = SeekBitPosition(numBytesToEval, adjustedNumberOfBytesToEval, data);
            handleReference.ReadValue(reader);
            switch (handleReference.GetWidth())
            {
                case 6:
                    _Reference = UniqueId + 1;
                    break;
                case 8:
                    _Reference = UniqueId - 1;
                    break;
                case 10:
                    _Reference = UniqueId + handleReference.GetValue();
                    break;
                case 12:
                    _Reference = UniqueId - handleReference.GetValue();
                    break;
                default:
                    _Reference = handleReference.GetValue();
                    break;
            }

            for (int i = 0; i < size; i++)
                handleReference.ReadValue(reader);

            if (isHardOwner)
            {
                handleReference.ReadValue(reader);
                extensionDictionaryHandle = handleReference.GetValue();
                hasExtensionDictionary = true;
            }
            else
                hasExtensionDictionary = false;
        }
    }
}
