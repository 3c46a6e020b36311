/*
 * Wraps a TextStyle as a Shapefile, copying its uniqueId, its extended-data and
 * extension-dictionary flags, and its FontFile as the name. ReadFromBytes reads nothing, so every
 * value comes from the text style at construction.
 */
namespace PelvoLix.Zaldezo
{
    using System.Diagnostics;

    /// <summary>Represents an AutoCAD shapefile.</summary>
    public class Shapefile : DrawingObject
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string name;
        internal Shapefile(TextStyle textStyle) : base(textStyle.Drawing)
        {
            this.objectKind = global::PelvoLix.Zaldezo.ObjectType.Shapefile;
            this.uniqueId = textStyle.UniqueId;
            this.hasXData = textStyle.HasXData;
            this.hasExtensionDictionary = textStyle.HasExtensionDictionary;
            this.name = textStyle.FontFile;
        }

        /// <summary>Gets the name of the font (.shx) file of the 'shape'.</summary>
        public string Name { get { return this.name; } }
        /// <summary>
        /// Returns at once for every version; no bytes are parsed.
        /// </summary>
        internal override void ReadFromBytes(byte[] data, FileVersion version) { return; }
    }
}
