using System.Linq;
using PelvoLix.Zaldezo.Exceptions;
using Xunit;

namespace PelvoLix.Zaldezo.Tests
{
    public class ObjectModelTests
    {
        #region colours

        [Fact]
        public void ColorIndexTakesItsRgbFromThePalette()
        {
            Color red = new Color();
            red.ColorIndex = 1;
            Assert.True(red.IsAciColor);
            Assert.Equal(0xFF0000u, red.TrueColor);
            Assert.Equal(255, red.Red);

            Color grey = new Color();
            grey.ColorIndex = 250;
            Assert.Equal(0x333333u, grey.TrueColor);

            // 0 is ByBlock and 256 is ByLayer; neither is an ACI color, and both get the white
            // that the palette lookup gives for an index outside 1..255.
            Color byBlock = new Color();
            byBlock.ColorIndex = 0;
            Assert.True(byBlock.IsByBlock);
            Assert.False(byBlock.IsAciColor);
            Assert.Equal(0xFFFFFFu, byBlock.TrueColor);

            Color byLayer = new Color();
            byLayer.ColorIndex = 256;
            Assert.True(byLayer.IsByLayer);
            Assert.False(byLayer.IsAciColor);
            Assert.Equal(0xFFFFFFu, byLayer.TrueColor);
        }

        [Fact]
        public void TrueColorGetsTheNearestPaletteIndex()
        {
            // Nearest by the sum of channel differences; on a tie the lower index wins (red is
            // both 1 and 10, white both 7 and 255).
            Color nearRed = new Color();
            nearRed.SetTrueColor(250, 5, 5);
            Assert.True(nearRed.IsTrueColor);
            Assert.False(nearRed.IsAciColor);
            Assert.Equal(0xFA0505u, nearRed.TrueColor);
            Assert.Equal(1, nearRed.ColorIndex);

            Color white = new Color();
            white.SetTrueColor(255, 255, 255);
            Assert.Equal(7, white.ColorIndex);

            // The setter keeps the low 24 bits, then searches on them: green is 3, not 90.
            Color green = new Color();
            green.TrueColor = 0xFF00FF00;
            Assert.Equal(0x00FF00u, green.TrueColor);
            Assert.Equal(3, green.ColorIndex);

            // The entity reader stores the index that comes with the RGB value; no search.
            Color stored = new Color();
            stored.SetTrueColor(0x00FF00u, 94);
            Assert.Equal(94, stored.ColorIndex);
        }

        [Fact]
        public void NamedColorKeepsBookAndColorName()
        {
            Color named = new Color();
            named.SetNamedColor("PANTONE", "Warm Red", 249, 56, 34);
            Assert.True(named.IsNamedColor);
            Assert.False(named.IsTrueColor);
            Assert.Equal("PANTONE", named.BookName);
            Assert.Equal("Warm Red", named.ColorName);
            Assert.Equal(0xF93822u, named.TrueColor);
            Assert.Equal(20, named.ColorIndex);

            // Setting an index makes it a plain ACI color again and drops both names.
            named.ColorIndex = 5;
            Assert.False(named.IsNamedColor);
            Assert.Equal(string.Empty, named.BookName);
            Assert.Equal(string.Empty, named.ColorName);
        }

        static BitStream TaggedColor(int tagged, byte nameFlags)
        {
            BitStream writer = new BitStream();
            writer.StartWriting();
            writer.WriteCompactSmallInt(0);
            writer.WriteSmallTagged(tagged);
            writer.WriteByte(nameFlags);
            return new BitStream(writer.FinishWriting());
        }

        [Fact]
        public void TaggedColorValueSelectsByLayerByBlockIndexOrRgb()
        {
            Color color = new Color();

            color.ReadFrom(TaggedColor(unchecked((int)0xC0000000), 0));
            Assert.True(color.IsByLayer);

            color.ReadFrom(TaggedColor(unchecked((int)0xC1000000), 0));
            Assert.True(color.IsByBlock);

            color.ReadFrom(TaggedColor(unchecked((int)0xC3000005), 0));
            Assert.True(color.IsAciColor);
            Assert.Equal(5, color.ColorIndex);
            Assert.Equal(0x0000FFu, color.TrueColor);

            color.ReadFrom(TaggedColor(unchecked((int)0xC2123456), 0));
            Assert.True(color.IsTrueColor);
            Assert.Equal(0x123456u, color.TrueColor);

            // Any other high byte falls back to index 7.
            color.ReadFrom(TaggedColor(0x00000042, 0));
            Assert.True(color.IsAciColor);
            Assert.Equal(7, color.ColorIndex);
        }

        [Fact]
        public void DbColorRecordReadsTheColourAndItsBookName()
        {
            // An R18 DBCOLOR object: MS size, BS type, RL bit size, handle, no extended data, no
            // reactors, no extension dictionary, then the colour (BS, BL tagged 0xC2 RGB, RC name
            // flags 3), the colour name and the book name, and the owner handle.
            BitStream writer = new BitStream();
            writer.StartWriting();
            writer.WriteByte(0x40);
            writer.WriteByte(0x00);
            writer.WriteCompactSmallInt(500);
            writer.WriteInt32(0);
            CompactInteger handle = new CompactInteger();
            handle.SetValue(0x2A);
            handle.WriteValue(writer);
            writer.WriteCompactSmallInt(0);
            writer.WriteSmallTagged(0);
            writer.WriteOneBit(1);
            writer.WriteCompactSmallInt(0);
            writer.WriteSmallTagged(unchecked((int)0xC2F93822));
            writer.WriteByte(3);
            writer.WriteLengthPrefixedString("Warm Red");
            writer.WriteLengthPrefixedString("PANTONE");
            handle.SetValue(0x0C);
            handle.WriteValue(writer);
            writer.WriteBytes(new byte[4]);

            ColorDrawingObject record = new ColorDrawingObject(new Drawing());
            record.ReadFromBytes(writer.FinishWriting(), FileVersion.R18);

            Color color = record.GetColor();
            Assert.Equal(0x2Aul, record.UniqueId);
            Assert.True(color.IsNamedColor);
            Assert.Equal(0xF93822u, color.TrueColor);
            Assert.Equal("Warm Red", color.ColorName);
            Assert.Equal("PANTONE", color.BookName);
        }

        #endregion

        #region lists

        // Text styles and groups are built as their readers build them (internal constructor,
        // SetName, the handle in uniqueId), added through IEntityPool and sorted through
        // ISortableList. Both lists word their errors with plain messages (Res and literals), so
        // their throws stay off StringLookup.
        static TextStyleList TextStyles(bool sort, params string[] names)
        {
            Drawing drawing = new Drawing();
            TextStyleList list = new TextStyleList(drawing);
            IEntityPool<TextStyle> pool = list;
            for (int i = 0; i < names.Length; i++)
            {
                TextStyle style = new TextStyle(drawing);
                style.SetName(names[i]);
                style.uniqueId = (ulong)(0x10 + i);
                pool.AddFromPool(style);
            }
            if (sort)
            {
                ((ISortableList)list).Sort();
            }
            return list;
        }

        static GroupList Groups(params string[] names)
        {
            Drawing drawing = new Drawing();
            GroupList list = new GroupList(drawing);
            IEntityPool<Group> pool = list;
            for (int i = 0; i < names.Length; i++)
            {
                Group group = new Group(drawing);
                group.SetName(names[i]);
                group.uniqueId = (ulong)(0x20 + i);
                pool.AddFromPool(group);
            }
            ((ISortableList)list).Sort();
            return list;
        }

        [Fact]
        public void SortingOrdersTheListByUpperCasedName()
        {
            TextStyleList loaded = TextStyles(false, "beta", "GAMMA", " Alpha");
            Assert.Equal(new[] { "beta", "GAMMA", " Alpha" }, loaded.Select(s => s.Name));

            // The key is trimmed and upper-cased, so "beta" sorts before "GAMMA".
            TextStyleList sorted = TextStyles(true, "beta", "GAMMA", " Alpha");
            Assert.Equal(new[] { " Alpha", "beta", "GAMMA" }, sorted.Select(s => s.Name));
            Assert.Equal("beta", sorted[1].Name);
        }

        [Fact]
        public void NameLookupIgnoresCaseAndPadding()
        {
            TextStyleList styles = TextStyles(true, "Standard", "Annotative", "Romans", "Italic");
            Assert.Equal("Standard", styles["  standard "].Name);
            Assert.Equal("Romans", styles["ROMANS"].Name);
            Assert.Single(styles.GetItemsByName("italic"));

            GroupList groups = Groups("Doors", "Windows", "Walls");
            Assert.Equal("Walls", groups["walls"].Name);
        }

        [Fact]
        public void UniqueIdLookupFindsTheObjectWithThatHandle()
        {
            TextStyleList styles = TextStyles(true, "Standard", "Annotative", "Romans");
            Assert.Equal("Annotative", styles.GetItemByUniqueId(0x11).Name);

            GroupList groups = Groups("Doors", "Windows");
            Assert.Equal("Windows", groups.GetItemByUniqueId(0x21).Name);
        }

        [Fact]
        public void MissingNameOrUniqueIdThrowsTheLibrarysKeyNotFound()
        {
            TextStyleList styles = TextStyles(true, "Standard", "Romans");
            Assert.Empty(styles.GetItemsByName("Missing"));
            Assert.Throws<KeyNotFoundException>(() => styles["Missing"]);
            Assert.Throws<KeyNotFoundException>(() => styles.GetItemByUniqueId(0x99));

            GroupList groups = Groups("Doors", "Windows");
            Assert.Throws<KeyNotFoundException>(() => groups["Missing"]);
            Assert.Throws<KeyNotFoundException>(() => groups.GetItemByUniqueId(0x99));
        }

        [Fact]
        public void SharedNameIsFoundInFullButIsNoSingleMatch()
        {
            // Three names equal after trimming and upper-casing, between two others: the match is
            // widened on both sides of the binary search hit.
            TextStyleList styles = TextStyles(true, "Zigzag", "Dash", "DASH ", "Center", " dash");
            TextStyleList dashes = styles.GetItemsByName("dash");
            Assert.Equal(3, dashes.Count);
            Assert.Equal(new ulong[] { 0x11, 0x12, 0x14 }, dashes.Select(s => s.UniqueId).OrderBy(id => id));
            Assert.Throws<DuplicateKeysFound>(() => styles["Dash"]);

            GroupList groups = Groups("Doors", "doors");
            Assert.Equal(2, groups.GetItemsByName("DOORS").Count);
            Assert.Throws<DuplicateKeysFound>(() => groups["Doors"]);
        }

        #endregion

        #region transparency

        /// <summary>
        /// The common entity data of an R18 entity up to the lineweight: handle, no extended data,
        /// no preview, no extension dictionary, colour index 1 (with the 0xC000 flags and the BL
        /// RGB value of a colour-book colour, and the 0x2000 flag and the BL transparency, when
        /// given), then linetype scale, flags, plot style, visibility, lineweight.
        /// </summary>
        static byte[] R18EntityCommonData(int? transparency, int? bookColorRgb = null)
        {
            BitStream writer = new BitStream();
            writer.StartWriting();
            CompactInteger handle = new CompactInteger();
            handle.SetValue(0x51);
            handle.WriteValue(writer);
            writer.WriteCompactSmallInt(0);
            writer.WriteOneBit(0);
            writer.WriteTwoBits(0);
            writer.WriteSmallTagged(0);
            writer.WriteOneBit(1);
            writer.WriteCompactSmallInt((transparency.HasValue ? 0x2000 | 1 : 1) | (bookColorRgb.HasValue ? 0xC000 : 0));
            if (bookColorRgb.HasValue)
            {
                writer.WriteSmallTagged(bookColorRgb.Value);
            }
            if (transparency.HasValue)
            {
                writer.WriteSmallTagged(transparency.Value);
            }
            writer.WriteDoubleTagged(1.0);
            writer.WriteTwoBits(0);
            // Plot style 3 (by handle): by layer and by block name the plot style through
            // StringLookup, so the test stays on the handle case.
            writer.WriteTwoBits(3);
            writer.WriteCompactSmallInt(0);
            writer.WriteByte(0x1D);
            return writer.FinishWriting();
        }

        [Fact]
        public void EntityTransparencyIsByLayerByBlockOrAnAlphaValue()
        {
            // The entity reader picks the layout by the drawing's version, so the drawing first
            // reads the header of a small R18 file.
            Drawing drawing = new Drawing();
            drawing.GetCore().SetIntegrityCheckLevel(IntegrityCheckLevel.None);
            string path = TestDrawing.Write(TestDrawing.R18());
            drawing.GetCore().dwgSetFilePath(path);
            drawing.GetCore().dwgGetDrawingInformation();
            drawing.GetCore().dwgGetFileData().CloseStream();
            System.IO.File.Delete(path);

            // Top byte 2: alpha in the low byte; 1: by block; no transparency flag: by layer.
            // Writing the entity back gives the same bytes.
            byte[] byValue = R18EntityCommonData(0x020000B3);
            byte[] byBlock = R18EntityCommonData(0x01000000);
            byte[] byLayer = R18EntityCommonData(null);
            Point[] points = new Point[3];
            byte[][] inputs = { byValue, byBlock, byLayer };
            for (int i = 0; i < 3; i++)
            {
                points[i] = new Point(drawing);
                points[i].ReadEntity(new BitStream(inputs[i]));
                BitStream writer = new BitStream();
                writer.StartWriting();
                points[i].WriteEntity(writer);
                Assert.Equal(inputs[i], writer.FinishWriting());
            }

            Assert.True(points[0].Transparency.IsByValue);
            Assert.Equal(0xB3, points[0].Transparency.Value);
            Assert.True(points[1].Transparency.IsByBlock);
            Assert.True(points[2].Transparency.IsByLayer);
            Assert.Equal(1, points[2].Color.ColorIndex);

            // A colour-book colour keeps its RGB value in the entity before the transparency.
            Point bookColored = new Point(drawing);
            bookColored.ReadEntity(new BitStream(R18EntityCommonData(0x020000B3, unchecked((int)0xC2F93822))));
            Assert.True(bookColored.Transparency.IsByValue);
            Assert.Equal(0xB3, bookColored.Transparency.Value);
        }

        #endregion
    }
}
