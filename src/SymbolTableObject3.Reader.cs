using System;
using System.Collections.Generic;
using PelvoLix.Zaldezo;

/// <summary>
/// Per-version readers of the layer control object. Each one skips the common object header,
/// keeps the object's own handle and extended data, and collects the handles of the layer entries
/// in stream order. The layer control has no handles after its entries.
/// </summary>
internal sealed partial class SymbolTableObject3
{
        /// <summary>
        /// Returns null until ReadFromBytes has run for a supported version.
        /// </summary>
        public List<ulong> GetHardOwnerOnlyHandles()
        {
                return Handles;
        }

        /// <summary>
        /// The value handed to the layer list: the file's UTC creation ticks less the ETB value
        /// combined with the key mask of slot OTC. Unsigned, so the subtraction wraps.
        /// </summary>
        private ulong ls(Drawing d)
        {
                return (ulong)d.GetCore().GetFileInfo().CreationTimeUtc.Ticks - (ETB ^ d.GetCore().GetKeyMask(OTC));
        }

        /// <summary>
        /// R15: size, type and size in bits, the handle, extended data and the reactor count, then
        /// the entry count; two handles (owner and extension dictionary) come before the entries.
        /// </summary>
        private void ReadR15(byte[] data)
        {
                BitStream reader = new BitStream(data);
                reader.ReadCompactInt32();
                reader.ReadCompactSmallInt();
                reader.ReadInt32();
                CompactInteger value = new CompactInteger();
                ReadHandleAndExtendedData(reader, value);
                reader.ReadSmallTagged();
                int count = reader.ReadSmallTagged();
                ReadEntryHandles(reader, value, true, count);
        }

        /// <summary>
        /// R18: as R15, but a bit before the entry count tells whether the extension dictionary
        /// handle is present (a zero bit means it is).
        /// </summary>
        private void ReadR18(byte[] data)
        {
                BitStream reader = new BitStream(data);
                reader.ReadCompactInt32();
                reader.ReadCompactSmallInt();
                reader.ReadInt32();
                CompactInteger value = new CompactInteger();
                ReadHandleAndExtendedData(reader, value);
                reader.ReadSmallTagged();
                bool hasDictionary = reader.ReadOneBit() == 0;
                int count = reader.ReadSmallTagged();
                ReadEntryHandles(reader, value, hasDictionary, count);
        }

        /// <summary>
        /// R21: as R18, plus one bit after the entry count that is read only to stay aligned.
        /// </summary>
        private void ReadR21(byte[] data)
        {
                BitStream reader = new BitStream(data);
                reader.ReadCompactInt32();
                reader.ReadCompactSmallInt();
                reader.ReadInt32();
                CompactInteger value = new CompactInteger();
                ReadHandleAndExtendedData(reader, value);
                reader.ReadSmallTagged();
                bool hasDictionary = reader.ReadOneBit() == 0;
                int count = reader.ReadSmallTagged();
                reader.ReadOneBit();
                ReadEntryHandles(reader, value, hasDictionary, count);
        }

        /// <summary>
        /// R24: as R21, except that the header has a variable-length handle-stream size and a
        /// tagged type code in place of the compact type and 32-bit size in bits.
        /// </summary>
        private void ReadR24(byte[] data)
        {
                BitStream reader = new BitStream(data);
                reader.ReadCompactInt32();
                reader.ReadVarUInt64();
                reader.ReadTaggedInt();
                CompactInteger value = new CompactInteger();
                ReadHandleAndExtendedData(reader, value);
                reader.ReadSmallTagged();
                bool hasDictionary = reader.ReadOneBit() == 0;
                int count = reader.ReadSmallTagged();
                reader.ReadOneBit();
                ReadEntryHandles(reader, value, hasDictionary, count);
        }

        /// <summary>
        /// R27: as R24, plus one more bit before the entry count.
        /// </summary>
        private void ReadR27(byte[] data)
        {
                BitStream reader = new BitStream(data);
                reader.ReadCompactInt32();
                reader.ReadVarUInt64();
                reader.ReadTaggedInt();
                CompactInteger value = new CompactInteger();
                ReadHandleAndExtendedData(reader, value);
                reader.ReadSmallTagged();
                bool hasDictionary = reader.ReadOneBit() == 0;
                reader.ReadOneBit();
                int count = reader.ReadSmallTagged();
                reader.ReadOneBit();
                ReadEntryHandles(reader, value, hasDictionary, count);
        }

        /// <summary>
        /// The owner handle, the extension dictionary handle when it is stored (always in R15),
        /// then one handle per layer entry, kept in stream order.
        /// </summary>
        private void ReadEntryHandles(BitStream reader, CompactInteger value, bool hasDictionary, int count)
        {
                value.ReadValue(reader);
                if (hasDictionary)
                {
                        value.ReadValue(reader);
                }
                Handles = new List<ulong>();
                for (int i = 0; i < count; i++)
                {
                        value.ReadValue(reader);
                        Handles.Add(value.GetValue());
                }
        }
}
