/*
 * Abstract base for tables of BlockEntry objects built from a raw buffer and an object count;
 * subclasses decide how to parse and serialize them. The buffered constructor calls ParseEntries
 * at once, so an override runs before the derived constructor body and may rely only on data and
 * count. AddEntry appends without sorting, while FindEntry binary-searches with OffsetComparer, so
 * SortEntries must run after out-of-order additions.
 */
using System;
using System.Collections.Generic;

internal abstract class EntryTableBase
{
        protected byte[] data;
        protected System.Int32 count;
        protected List<BlockEntry> entries;

        protected abstract void ParseEntries();

        public abstract byte[] ToBytes();

        public EntryTableBase()
        {
                // Only this constructor creates the list; with the buffered constructor
                // ParseEntries must create entries itself.
                entries = new List<BlockEntry>();
        }

        public EntryTableBase(byte[] buffer, System.Int32 totalObjects)
        {
                data = buffer;
                count = totalObjects;
                ParseEntries();
        }

        public int GetEntryCount()
        {
                return entries.Count;
        }

        public List<BlockEntry> GetEntries()
        {
                // Returns the list itself, so changes by the caller change the table.
                return entries;
        }

        public void AddEntry(Int64 _handle,
            Int64 _location, Int64 _size)
        {
                BlockEntry dHandleInfo = new BlockEntry(_handle,
                    _location, _size);
                entries.Add(dHandleInfo);
        }
        public void AddEntry(Int64 _handle,
            Int64 _location, Int64 _size, Int64 _byteSize)
        {
                BlockEntry dHandleInfo = new BlockEntry(_handle,
                    _location, _size, _byteSize);
                entries.Add(dHandleInfo);
        }

        public void AddEntry(Int64 handle,
            Int64 location, Int64 size, Int64 byteLocation,
            Int64 byteSize, UInt32 classID, UInt64 parentHandle)
        {
                BlockEntry dHandleInfo = new BlockEntry(handle,
                    location, size, byteLocation, byteSize, classID, parentHandle);
                entries.Add(dHandleInfo);
        }

        /// <summary>
        /// Builds a probe entry with Position as its first value and zeros elsewhere. A negative
        /// BinarySearch result means no match and gives null. When several entries compare equal,
        /// any one of them may be returned.
        /// </summary>
        public BlockEntry FindEntry(Int64 Position)
        {
                BlockEntry dHandleInfo =
                    new BlockEntry(Position, (Int64)0, (Int64)0);
                Int32 iFoundIndex =
                    entries.BinarySearch(dHandleInfo, new OffsetComparer());
                if (iFoundIndex < 0)
                {
                        dHandleInfo = null;
                }
                else
                {
                        dHandleInfo = entries[iFoundIndex];
                }
                return dHandleInfo;
        }

        public void SortEntries()
        {
                entries.Sort(new OffsetComparer());
        }
}
