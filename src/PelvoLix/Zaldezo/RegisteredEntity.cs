/*
 * Reads a RegisteredEntity whose app name and class name come from the constructor, not from the
 * record bytes. R15, R18 and R21 share one reader, and R24 and R27 share another. Each reader only
 * locates the handle section, parses the common entity fields with ReadEntity, and then calls
 * ReadHandles on a stream built from data. No type-specific fields are read between these two
 * calls.
 */
namespace PelvoLix.Zaldezo
{
    using System.Diagnostics;

    /// <summary>Represents a DrawingEntity that has an associated registered application id.</summary>
    public class RegisteredEntity : DrawingEntity
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string appName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string className;
        /// <summary>
        /// Both names are stored exactly as given; nothing here checks them against the registered
        /// application list.
        /// </summary>
        internal RegisteredEntity(string appName, string className, Drawing drawing) : base(drawing)
        {
            this.objectKind = global::PelvoLix.Zaldezo.ObjectType.RegisteredEntity;
            this.appName = appName;
            this.className = className;
        }

        /// <summary>Gets the value of the AppName property of the RegisteredEntity object.</summary>
        public string AppName { get { return this.appName; } }
        /// <summary>Gets the value of the ClassName property of the RegisteredEntity object.</summary>
        public string ClassName { get { return this.className; } }
        /// <summary>
        /// Three versions map to ReadR15 and two to ReadR24. Any other version reads nothing.
        /// </summary>
        internal override void ReadFromBytes(byte[] data, FileVersion version)
        {
            if (version == FileVersion.R15)
            {
                this.ReadR15(data);
                return;
            }
            if (version == FileVersion.R18)
            {
                this.ReadR15(data);
                return;
            }
            if (version == FileVersion.R21)
            {
                this.ReadR15(data);
                return;
            }
            if (version == FileVersion.R24)
            {
                this.ReadR24(data);
                return;
            }
            if (version == FileVersion.R27)
            {
                this.ReadR24(data);
            }
        }
        private void ReadR15(byte[] data)
        {
            BitStream dataReader;
            int handleStart, dataStart;
            dataReader = new BitStream(data);
            // The encoded length of the first value becomes dataStart, and the Int32 read
            // afterwards becomes handleStart; both locate the handle stream.
            dataReader.ReadCompactInt32WithLength(out dataStart);
            dataReader.ReadCompactSmallInt();
            handleStart = dataReader.ReadInt32();
            this.ReadEntity(dataReader);
            dataReader = this.SeekBitPosition(handleStart, dataStart, data);
            this.ReadHandles(dataReader);
        }
        private void ReadR24(byte[] data)
        {
            BitStream dataReader;
            int objectSize, sizeLength;
            objectSize = (dataReader = new BitStream(data)).ReadCompactInt32WithLength(out sizeLength);
            int handleSizeLength;
            int handleSize = (int)dataReader.ReadVarUInt64WithLength(out handleSizeLength);
            int dataStart = sizeLength + handleSizeLength;
            // For example, an objectSize of 50 and a handleSize of 120 give 50 * 8 - 120 = 280.
            int handleStart = objectSize * 8 - handleSize;
            dataReader.ReadTaggedInt();
            this.ReadEntity(dataReader);
            // Handle reading starts from a new stream built from these offsets, not from wherever
            // ReadEntity left the first reader.
            dataReader = this.SeekBitPosition(handleStart, dataStart, data);
            this.ReadHandles(dataReader);
        }
    }
}
