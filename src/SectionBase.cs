using System.Collections.Generic;

/// <summary>
/// Base for a file section that is parsed from a raw buffer and written back with ToBytes.
/// </summary>
internal abstract class SectionBase
{
        protected byte[] data;
        protected int size;
        protected List<FileRecord> parts;

        protected abstract void ParseData();

        public abstract byte[] ToBytes();

        public SectionBase()
        {
                // Only the empty constructor creates the part list, so a section built from a
                // buffer must set it up itself if it needs one.
                parts = new List<FileRecord>();
        }

        public SectionBase(byte[] buffer, int length)
        {
                data = buffer;
                size = length;
                // ParseData runs from the base constructor, before any derived constructor body,
                // so derived fields are not yet initialised when it runs.
                ParseData();
        }

        /// <summary>
        /// Returns the part list itself, not a copy, so callers can add to it.
        /// </summary>
        public List<FileRecord> GetFileRecords()
        {
                return parts;
        }
}
