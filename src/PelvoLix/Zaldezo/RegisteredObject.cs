/*
 * Represents a registered object whose app and class names are supplied at construction. Only the
 * object's own handle is read from its bytes, and it becomes uniqueId. R15, R18 and R21 share one
 * header layout, and R24 and R27 share another. Any bytes after the handle are left unread.
 */
namespace PelvoLix.Zaldezo
{
    using System.Diagnostics;

    /// <summary>Represents a DrawingObject that has an associated registered application id.</summary>
    public class RegisteredObject : DrawingObject
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string appName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string className;
        /// <summary>
        /// Names are kept as passed in; the data read later never replaces them.
        /// </summary>
        internal RegisteredObject(string appName, string className, Drawing drawing)
            : base(drawing)
        {
            this.objectKind = global::PelvoLix.Zaldezo.ObjectType.RegisteredObject;
            this.appName = appName;
            this.className = className;
        }

        /// <summary>Gets the value of the AppName property of the RegisteredObject object.</summary>
        public string AppName { get { return this.appName; } }
        /// <summary>Gets the value of the ClassName property of the RegisteredObject object.</summary>
        public string ClassName { get { return this.className; } }
        internal override void ReadFromBytes(byte[] data, FileVersion version)
        {
            if (version == FileVersion.R15)
            {
                ReadR15(data);
                return;
            }
            if (version == FileVersion.R18)
            {
                ReadR15(data);
                return;
            }
            if (version == FileVersion.R21)
            {
                ReadR15(data);
                return;
            }
            if (version == FileVersion.R24)
            {
                ReadR24(data);
                return;
            }
            if (version == FileVersion.R27)
            {
                ReadR24(data);
            }
        }
        /// <summary>
        /// The three header values are read only to reach the handle; extended data, reactors and
        /// other handles are not parsed.
        /// </summary>
        private void ReadR15(byte[] data)
        {
            CompactInteger objectHandleReader;
            BitStream dataReader = new BitStream(data);
            dataReader.ReadCompactInt32();
            dataReader.ReadCompactSmallInt();
            dataReader.ReadInt32();
            objectHandleReader = new CompactInteger();
            objectHandleReader.ReadValue(dataReader);
            this.uniqueId = objectHandleReader.GetValue();
        }
        /// <summary>
        /// The header is read as a compact int, a variable-length unsigned value and a tagged int.
        /// Their lengths are not kept, because this reader never seeks to a handle section.
        /// </summary>
        private void ReadR24(byte[] data)
        {
            CompactInteger objectHandleReader;
            BitStream dataReader;
            dataReader = new BitStream(data);
            dataReader.ReadCompactInt32();
            dataReader.ReadVarUInt64();
            dataReader.ReadTaggedInt();
            objectHandleReader = new CompactInteger();
            objectHandleReader.ReadValue(dataReader);
            this.uniqueId = objectHandleReader.GetValue();
            return;
        }
    }
}
