using System;
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// A color. Could be represented also by a color name, if the color came from a custom color library.
	/// </summary>
	public class Color
    {
        #region private fields

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int colorIndex;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private uint trueColor;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string bookName;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string colorName;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isNamedColor;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isTrueColor;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isAciColor;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isByBlock;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isByLayer;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int namesCount;

		#endregion

		/// <summary>
		/// Creates a Color instance that is ByBlock, with a white true color value.
		/// </summary>
		public Color()
        {
            // Defaults to ACI index 0, which SetColorIndex also treats as ByBlock, so IsAciColor
            // stays true here while SetColorIndex(0) would make it false.
            this.colorIndex = 0;
            this.isNamedColor = false;
            this.isTrueColor = false;
            this.isAciColor = true;
            this.isByBlock = true;
            this.isByLayer = false;
            this.trueColor = 0x00ffffff;
        }

        /// <summary>
        /// Returns true if the color IsByBlock (i.e. the inserted object will take
        /// the color from the color of the block in which it is being inserted).
        /// </summary>
        public bool IsByBlock
        {
            get
            {
                return this.isByBlock;
            }
        }

        /// <summary>
        /// Returns true if the color IsByLayer (i.e. the object will take the color
        /// of the layer on which it resides).
        /// </summary>
        public bool IsByLayer
        {
            get
            {
                return this.isByLayer;
            }
        }

        /// <summary>
        /// Returns true if the color is an ACI (AutoCad Color Index) color.
        /// </summary>
        public bool IsAciColor
        {
            get
            {
                return this.isAciColor;
            }
        }

        /// <summary>
        /// Returns true if the color is a true color.  True colors are 24-bit Red-Green-Blue
        /// colors not found in the ACI color table.
        /// </summary>
        public bool IsTrueColor
        {
            get
            {
                return this.isTrueColor;
            }
        }

        /// <summary>
        /// Returns true if the color is a true color coming from a custom named
        /// color library (for example the Pantone library).  True colors are 24-bit
        /// Red-Green-Blue colors not found in the ACI color table.
        /// </summary>
        public bool IsNamedColor
        {
            get
            {
                return this.isNamedColor;
            }
        }

        /// <summary>
        /// Gets or sets the color index if the color is an ACI color.
        /// </summary>
        public int ColorIndex
        {
            get
            {
                return this.colorIndex;
            }
            set
            {
                SetColorIndex(value);
            }
        }
        
        /// <summary>
        /// Index 256 means ByLayer and 0 means ByBlock; either clears IsAciColor. Every other
        /// value, even one outside the palette, stays an ACI color. Book and color names are always
        /// cleared.
        /// </summary>
        internal void SetColorIndex(int colorIndex)
        {
            this.isNamedColor = false;
            this.isTrueColor = false;
            this.isAciColor = true;
            this.isByBlock = false;
            this.isByLayer = false;

            if (256 == colorIndex)
            {
                this.isByLayer = true;
                this.isAciColor = false;
            }

            if (0 == colorIndex)
            {
                this.isByBlock = true;
                this.isAciColor = false;
            }

            this.colorIndex = colorIndex;
            PaletteTable cu = new PaletteTable();

            // The RGB value always comes from the palette table, so TrueColor holds the palette
            // color of an ACI color.
            this.trueColor = cu.GetRgbValue(colorIndex);
            this.namesCount = 0;
            this.bookName = string.Empty;
            this.colorName = string.Empty;
        }

        /// <summary>
        /// Gets or sets the true color.  If IsTrueColor or IsNamedColor is true, this is the 24-bit
        /// Red-Green-Blue color of the object.  The high byte is the red value, the middle byte is
        /// the green value and the low byte represents the blue value.
        /// </summary>
        public uint TrueColor
        {
            get
            {
                return this.trueColor;
            }
            set
            {
                SetTrueColorValue(value);
            }
        }

        /// <summary>
        /// Keeps only the low 24 bits, so 0xFF123456 is stored as 0x123456. ColorIndex is then set
        /// to the nearest palette entry, which lets readers that only know ACI colors show an
        /// approximation.
        /// </summary>
        internal void SetTrueColorValue(uint trueColor)
        {
            this.trueColor = trueColor & 0xFFFFFF;

            this.isNamedColor = false;
            this.isTrueColor = true;
            this.isAciColor = false;
            this.isByBlock = false;
            this.isByLayer = false;

            PaletteTable cu = new PaletteTable();
            // Red, Green and Blue read the masked field, so this must come after the assignment
            // above.
            this.colorIndex = cu.FindNearestIndex(this.Red, this.Green, this.Blue);
            this.namesCount = 0;
            this.bookName = string.Empty;
            this.colorName = string.Empty;
        }
        
        /// <summary>
        /// Sets the True Color directly without any conversion to an approximate
        /// aci color.  For applications, use the TrueColor property instead.
        /// </summary>
        public void SetTrueColor(uint trueColor, int colorIndex)
        {
            // Unlike the TrueColor setter, the given index is stored as is and the palette is not
            // searched.
            this.trueColor = trueColor & 0xFFFFFF;

            this.isNamedColor = false;
            this.isTrueColor = true;
            this.isAciColor = false;
            this.isByBlock = false;
            this.isByLayer = false;

            this.colorIndex = colorIndex;
            this.namesCount = 0;
            this.bookName = string.Empty;
            this.colorName = string.Empty;
        }

        /// <summary>
        /// Gets the red component of the true color.
        /// </summary>
        public int Red
        {
            get
            {
                // The mask runs before the cast and the shift, so for 0x123456 the result is 0x12
                // (18).
                return (int) (trueColor & 0xFF0000) >> 16;
            }
        }

        /// <summary>
        /// Gets the green component of the true color.
        /// </summary>
        public int Green
        {
            get
            {
                return (int) (trueColor & 0xFF00) >> 8;
            }
        }

        /// <summary>
        /// Gets the blue component of the true color.
        /// </summary>
        public int Blue
        {
            get
            {
                return (int) (trueColor & 0xFF);
            }
        }

        /// <summary>
        /// If the object IsNamedColor, returns the book or library name of the true
        /// color coming from the custom named color library.
        /// If the object is not a NamedColor, returns an empty string.
        /// </summary>
        public string BookName
        {
            get
            {
                return this.bookName;
            }
        }

        /// <summary>
        /// If the object IsNamedColor, returns the name of the true color coming from the 
        /// custom named color library (for example "Warm Red" from the Pantone library).
        /// If the object is not a NamedColor, returns an empty string.
        /// </summary>
        public string ColorName
        {
            get
            {
                return this.colorName;
            }
        }
        
        /// <summary>
        /// Sets the True Color based on the RGB value for the color.
        /// </summary>
        public void SetTrueColor(int red, int green, int blue)
        {
            // The components are not range-checked; a value above 255 spills into the next byte,
            // so green 256 adds 1 to red.
            this.trueColor = (uint) blue;
            this.trueColor |= (uint) green << 8;
            this.trueColor |= (uint) red << 16;

            this.isNamedColor = false;
            this.isTrueColor = true;
            this.isAciColor = false;
            this.isByBlock = false;
            this.isByLayer = false;

            PaletteTable cu = new PaletteTable();
            this.colorIndex = cu.FindNearestIndex(red, green, blue);
            this.namesCount = 0;
            this.bookName = string.Empty;
            this.colorName = string.Empty;
        }
        
        /// <summary>
        /// Set the color to be a NamedColor (a TrueColor from a non ACI, Custom Named Color
        /// library such as the Pantone library).
        /// </summary>
        public void SetNamedColor(string bookName, string colorName, int red, int green, int blue)
        {
            // SetTrueColor clears both names, so they must be assigned after it, and the flags are
            // changed after it to mark a named color.
            this.SetTrueColor(red, green, blue);
            this.bookName = bookName;
            this.colorName = colorName;
            this.namesCount = (string.IsNullOrEmpty(colorName) ? 0 : 1) | (string.IsNullOrEmpty(bookName) ? 0 : 2);
            this.isNamedColor = true;
            this.isTrueColor = false;
        }

        /// <summary>
        /// Set the color to be a NamedColor (a TrueColor from a non ACI, Custom Named Color
        /// library such as the Pantone library).
        /// </summary>
        public void SetNamedColor(string bookName, string colorName, uint trueColor)
        {
            this.SetTrueColorValue(trueColor);
            this.bookName = bookName;
            this.colorName = colorName;
            this.namesCount = (string.IsNullOrEmpty(colorName) ? 0 : 1) | (string.IsNullOrEmpty(bookName) ? 0 : 2);
            this.isNamedColor = true;
            this.isTrueColor = false;
        }

        /// <summary>
        /// Gets the names flags: bit 1 is set when a color name is present, bit 2 when a book name is present.
        /// </summary>
        internal int GetNameFlags()
        {
            return this.namesCount;
        }

        /// <summary>
        /// Set bookName and colorName.  
        /// </summary>
        internal void SetNames(string bookName, string colorName)
        {
            this.bookName = bookName;
            this.colorName = colorName;
        }

        #region internal read methods

        /// <summary>
        /// Uses the name flags from ReadFrom, so ReadFrom must run first. R18 uses narrow strings
        /// and R21 and later use wide ones; any other version reads nothing.
        /// </summary>
        internal void ReadNames(BitStream dwgReader, FileVersion versionNo)
        {
            if (versionNo == FileVersion.R18)
            {
                ReadR18(dwgReader);
            }
            else if (versionNo == FileVersion.R21)
            {
                ReadR21(dwgReader);
            }
            else if (versionNo == FileVersion.R24)
            {
                ReadR21(dwgReader);
            }
            else if (versionNo == FileVersion.R27)
            {
                ReadR21(dwgReader);
            }
        }

        private void ReadR18(BitStream dwgReader)
        {
            // The color name comes before the book name, so if both flags are set they must be
            // read in this order.
            if ((this.namesCount & 1) != 0)
            {
                this.colorName = dwgReader.ReadString();
            }
            if ((this.namesCount & 2) != 0)
            {
                this.bookName = dwgReader.ReadString();
            }
        }

        private void ReadR21(BitStream dwgReader)
        {
            if ((this.namesCount & 1) != 0)
            {
                this.colorName = dwgReader.ReadStringWide();
            }
            if ((this.namesCount & 2) != 0)
            {
                this.bookName = dwgReader.ReadStringWide();
            }
        }

        /// <summary>
        /// The high byte of the tagged value selects the kind: 0xC0 ByLayer, 0xC1 ByBlock, 0xC2 an
        /// RGB value in the low 24 bits, 0xC3 an index in the low byte. Any other high byte falls
        /// back to index 7.
        /// </summary>
        internal void ReadFrom(BitStream dwgReader)
        {
            // This leading value is read and dropped; WriteTo always writes 0 in its place.
            dwgReader.ReadCompactSmallInt();
            uint temp = (uint)dwgReader.ReadSmallTagged();
            if ((temp & 0xff000000) == 0xC0000000)
            {
                this.SetColorIndex(0x0100);
            }
            else if ((temp & 0xff000000) == 0xC1000000)
            {
                this.SetColorIndex(0x00);
            }
            else if ((temp & 0xff000000) == 0xC2000000)
            {
                uint tempRgb = temp & 0xffffff;
                this.SetTrueColorValue(tempRgb);
            }
            else if ((temp & 0xff000000) == 0xC3000000)
            {
                this.SetColorIndex((int)(temp & 0xff));
            }
            else
            {
                this.SetColorIndex(7);
            }

            // The names themselves come later from ReadNames; here only the flags byte is kept.
            // Any nonzero flags value turns the color into a named color.
            this.bookName = string.Empty;
            this.colorName = string.Empty;
            this.namesCount = dwgReader.ReadByte();
            if (this.namesCount > 0)
            {
                this.isNamedColor = true;
                this.isTrueColor = false;
            }
        }

        #endregion

        #region internal write methods

        /// <summary>
        /// Mirrors ReadFrom. ByLayer is checked before ByBlock and ACI, matching the order of the
        /// flags. An index wider than a byte would reach the high byte and change the tag, so the
        /// ACI branch relies on indexes from 1 to 255.
        /// </summary>
        internal void WriteTo(BitStream dwgWriter)
        {
            uint TrueColor = 0;

            dwgWriter.WriteCompactSmallInt(0);

            if (this.IsByLayer)
            {
                TrueColor = 0xC0000000;
            }
            else if (this.IsByBlock)
            {
                TrueColor = 0xC1000000;
            }
            else if (this.IsAciColor)
            {
                TrueColor = (uint)this.ColorIndex;
                TrueColor |= 0xC3000000;
            }
            else if (this.IsTrueColor || this.IsNamedColor)
            {
                TrueColor = this.TrueColor;
                TrueColor |= 0xC2000000;
            }
            // A color with no kind flag set writes 0, whose high byte ReadFrom reads back as index
            // 7.
            dwgWriter.WriteSmallTagged((int)TrueColor);
            // Only the flags byte is written; the names are not.
            dwgWriter.WriteByte((byte)this.namesCount);
        }

        /// <summary>
        /// Mirrors ReadNames: the color name, then the book name, each only if its flag is set;
        /// narrow strings for R18 and wide ones after it.
        /// </summary>
        internal void WriteNames(BitStream dwgWriter, FileVersion versionNo)
        {
            if ((this.namesCount & 1) != 0)
            {
                WriteName(dwgWriter, versionNo, this.colorName);
            }
            if ((this.namesCount & 2) != 0)
            {
                WriteName(dwgWriter, versionNo, this.bookName);
            }
        }

        private static void WriteName(BitStream dwgWriter, FileVersion versionNo, string name)
        {
            if (versionNo == FileVersion.R18)
            {
                dwgWriter.WriteLengthPrefixedString(name);
            }
            else
            {
                dwgWriter.WriteStringWide(name);
            }
        }

        #endregion
    }

    /// <summary>
    /// A collection of color objects.
    /// </summary>
    public class ColorList : IEntityPool<Color>, IObjectList<Color>, System.Collections.Generic.IEnumerable<Color>
    {
        #region private fields

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private System.Collections.Generic.List<Color> mList;

        #endregion

        #region internal constructors

        internal ColorList()
        {
            this.mList = new System.Collections.Generic.List<Color>();
        }

        #endregion

        /// <summary>
        /// Gets the number of colors in this collection.
        /// </summary>
        public int Count
        {
            get
            {
                return this.mList.Count;
            }
        }

        /// <summary>
        /// Returns the index'th color from this collection
        /// </summary>
        public Color this[int index]
        {
            get
            {
                return this.mList[index];
            }
        }

        void IEntityPool<Color>.AddFromPool(Color element)
        {
            this.mList.Add(element);
        }

        /// <summary>
        /// returns an object that can be used to enumerate this collection using a foreach loop.
        /// </summary>
        public System.Collections.Generic.IEnumerator<Color> GetEnumerator()
        {
            return new ColorEnumerator(this.mList);
        }


        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return new ColorEnumerator(this.mList);
        }

        #endregion

        /// <summary>
        /// Wraps the list's own enumerator, so changing the list during a foreach throws the usual
        /// List exception.
        /// </summary>
        private sealed class ColorEnumerator : System.Collections.Generic.IEnumerator<Color>
        {
            private System.Collections.Generic.List<Color> list;

            private System.Collections.Generic.IEnumerator<Color> enumerator;

            public ColorEnumerator(System.Collections.Generic.List<Color> list)
            {
                this.list = list;
                this.enumerator = this.list.GetEnumerator();
            }

            public Color Current
            {
                get
                {
                    return this.enumerator.Current;
                }
            }

            object System.Collections.IEnumerator.Current
            {
                get
                {
                    return this.Current;
                }
            }

            public bool MoveNext()
            {
                return this.enumerator.MoveNext();
            }

            public void Reset()
            {
                this.enumerator.Reset();
            }

            public void Dispose()
            {
                this.enumerator.Dispose();
            }
        }
    }
}
