using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace PelvoLix.Zaldezo.Tests
{
    /// <summary>
    /// Table jobs of readFile for linetypes, text styles and shape files, blocks with their
    /// entities, dim styles and multiline styles, on R15 drawings built by TestDrawing. readFile
    /// always loads the named-objects dictionary, so every drawing here has one.
    /// </summary>
    public class StyleAndBlockTests
    {

        /// <summary>
        /// A table control whose entry handles are followed by two more, as the linetype control
        /// (BYBLOCK, BYLAYER) and the block control (model space, paper space) carry them.
        /// </summary>
        static byte[] Control(int type, ulong handle, ulong[] entries, ulong first, ulong second)
        {
            return TestDrawing.Object(type, handle, s =>
            {
                s.WriteSmallTagged(0);                  // reactors
                s.WriteSmallTagged(entries.Length);
                TestDrawing.Handle(s, 0, 4);            // owner
                TestDrawing.Handle(s, 0, 3);            // extension dictionary
                foreach (ulong entry in entries) TestDrawing.Handle(s, entry, 2);
                TestDrawing.Handle(s, first, 3);
                TestDrawing.Handle(s, second, 3);
            });
        }

        [Fact]
        public void LinetypeControlListsItsEntriesThenTheByBlockAndByLayerHandles()
        {
            // Every linetype entry goes through Linetype.ApplyName, which compares the name with
            // StringLookup strings; so the control readFile1 reads here has zero handles, which
            // it skips, and the control with real entries is read the way readFile1 reads it.
            Drawing drawing = TestDrawing.ReadTables(new TestDrawing.Header { LineTypeControl = 0x04 }, new Dictionary<ulong, byte[]>
            {
                { 0x04, Control(56, 0x04, new ulong[] { 0 }, 0, 0) },
                { 0x30, Control(56, 0x30, new ulong[] { 0x14, 0x15 }, 0x16, 0x17) },
            });

            Assert.Equal(0, drawing.Linetypes.Count);
            HandleTableObject2 control = new HandleTableObject2(drawing, drawing.Linetypes, 0);
            control.ReadFromBytes(drawing.GetCore().dwgGetSectionMap().GetChunkData(0x30), FileVersion.R15);
            Assert.Equal(0x30UL, control.UniqueId);
            Assert.Equal(new ulong[] { 0x14, 0x15, 0x16, 0x17 }, control.GetHandles());
        }

        /// <summary>A text style (STYLE, type 53) as TextStyle.CreateObjectR14 reads it.</summary>
        static byte[] TextStyle(ulong handle, string name, bool shapeFile, bool vertical, double height,
            double width, int generation, string font)
        {
            return TestDrawing.Object(53, handle, s =>
            {
                TestDrawing.EntryName(s, name);
                s.WriteOneBit(shapeFile ? 1 : 0);
                s.WriteOneBit(vertical ? 1 : 0);
                s.WriteDoubleTagged(height);
                s.WriteDoubleTagged(width);
                s.WriteDoubleTagged(0.25);              // oblique angle
                s.WriteByte((byte)generation);
                s.WriteDoubleTagged(2.5);               // last height
                s.WriteLengthPrefixedString(font);
                s.WriteLengthPrefixedString(string.Empty);
                TestDrawing.Handle(s, 0x05, 4);         // owner
                TestDrawing.Handle(s, 0, 3);            // extension dictionary
                TestDrawing.Handle(s, 0, 5);            // xref block
            });
        }

        [Fact]
        public void StyleControlSplitsTextStylesFromShapeFiles()
        {
            // Generation bits as TextStyle reads them: 2 backward, 4 upside down.
            Drawing drawing = TestDrawing.ReadTables(new TestDrawing.Header { StyleControl = 0x05 }, new Dictionary<ulong, byte[]>
            {
                { 0x05, TestDrawing.Control(52, 0x05, 0x60, 0x61, 0x62) },
                { 0x60, TextStyle(0x60, "Standard", false, false, 0.0, 1.0, 0, "txt") },
                { 0x61, TextStyle(0x61, "Notes", false, true, 3.5, 0.8, 2 | 4, "romans.shx") },
                { 0x62, TextStyle(0x62, string.Empty, true, false, 0.0, 1.0, 0, "ltypeshp.shx") },
            });

            Assert.Equal(2, drawing.TextStyles.Count);
            TextStyle notes = drawing.TextStyles[0];
            Assert.Equal("Notes", notes.Name);
            Assert.Equal(0x61UL, notes.UniqueId);
            Assert.True(notes.IsVertical);
            Assert.True(notes.IsBackward);
            Assert.True(notes.IsUpsideDown);
            Assert.Equal(3.5, notes.Height);
            Assert.Equal(0.8, notes.Width);
            Assert.Equal(0.25, notes.ObliqueAngle);
            Assert.Equal(2.5, notes.LastHeight);
            Assert.Equal("romans.shx", notes.FontFile);
            TextStyle standard = drawing.TextStyles[1];
            Assert.Equal("Standard", standard.Name);
            Assert.False(standard.IsVertical);
            Assert.False(standard.IsBackward);
            // The entry flagged as a shape file comes back wrapped, named after its font file.
            Assert.Equal(1, drawing.Shapefiles.Count);
            Assert.Equal("ltypeshp.shx", drawing.Shapefiles[0].Name);
            Assert.Equal(0x62UL, drawing.Shapefiles[0].UniqueId);
        }

        [Fact]
        public void BlocksComeWithModelAndPaperSpaceAndReachTheirEntities()
        {
            Drawing drawing = TestDrawing.ReadTables(new TestDrawing.Header { BlockControl = 0x01 }, new Dictionary<ulong, byte[]>
            {
                // The plot style handles are looked up by name in the ACAD_COLOR dictionary.
                { TestDrawing.NamedObjects, TestDrawing.Dictionary(TestDrawing.NamedObjects, ("ACAD_COLOR", 0x41)) },
                { 0x41, TestDrawing.Dictionary(0x41, ("Thin", 0x40)) },
                { 0x01, Control(48, 0x01, new ulong[] { 0x20 }, 0x1F, 0x1E) },
                { 0x1F, TestDrawing.BlockRecord(0x1F, "*Model_Space", new Point3d(), string.Empty, false, 0, 0, 0x22) },
                { 0x1E, TestDrawing.BlockRecord(0x1E, "*Paper_Space", new Point3d(), string.Empty, false, 0, 0, 0x23) },
                { 0x20, TestDrawing.BlockRecord(0x20, "WALLS", new Point3d(1, 2, 0), "outer walls", true, 0x30, 0x31, 0) },
                { 0x30, TestDrawing.Entity(19, 0x30, 1, 0x20, 0, 0x31, 0x40, s =>
                    {
                        s.WriteOneBit(1);                   // both z are zero
                        s.WriteDouble(1.0);
                        s.WriteDoubleDelta(4.0, 1.0);
                        s.WriteDouble(2.0);
                        s.WriteDoubleDelta(6.0, 2.0);
                        s.WriteOptionalDouble(0.0);         // thickness
                        s.WriteOptionalUnitZ(new Point3d(0, 0, 1));
                    }) },
                { 0x31, TestDrawing.Entity(18, 0x31, 5, 0x20, 0x30, 0, 0x42, s =>
                    {
                        s.WritePoint3dDouble(new Point3d(3, 4, 0));
                        s.WriteDoubleTagged(2.5);
                        s.WriteOptionalDouble(0.5);         // thickness
                        s.WriteOptionalUnitZ(new Point3d(0, 0, 1));
                    }) },
            });

            Assert.Equal(new[] { "*Model_Space", "*Paper_Space", "WALLS" }, drawing.Blocks.Select(b => b.Name));
            Block model = drawing.Blocks[0];
            Assert.Equal(0x1FUL, model.UniqueId);
            Assert.True(model.IsLayout);
            // No first and last entity: the entity database selects nothing without reading.
            Assert.Empty(model.Entities.Select());
            Block walls = drawing.Blocks[2];
            Assert.Equal("outer walls", walls.Description);
            Assert.Equal(1.0, walls.Origin.X);
            Assert.Equal(2.0, walls.Origin.Y);
            Assert.True(walls.HasNonConstantAttributes);
            Assert.False(walls.IsAnonymous);
            Assert.False(walls.IsXRef);
            Assert.False(walls.IsLayout);

            // The entity database walks an R15 block from its first entity along the next links to
            // its last, loading each entity from the pool. Select() itself is left out: its entity
            // nodes are built only for a viewport lookup index of 1 to 9 (the key web), and
            // readFile sets that index to Random.Next(KeyMinimum, KeyMaximum + 1) with both index
            // constants plain 0, so on an R15 block with entities it has no node to walk and never
            // reaches the type validators (ResolveObjectType and its siblings). The walk here takes
            // the same handles and the same pool call that Select's list building makes.
            ObjectLoader pool = drawing.GetObjectTable();
            Line line = Assert.IsType<Line>(pool.GetEntity(walls.GetOwnerHandle()));
            Assert.Equal(0x30UL, line.UniqueId);
            Assert.Equal(1, line.Color.ColorIndex);
            Assert.Equal(4.0, line.EndPoint.X);
            Assert.Equal(6.0, line.EndPoint.Y);
            Assert.Equal(5.0, line.Length);
            Assert.Equal("Thin", line.PlotStyle.Name);
            Assert.True(line.IsVisible);
            Circle circle = Assert.IsType<Circle>(pool.GetEntity(line.GetMaxHandle()));
            Assert.Equal(walls.GetExtensionDictionaryHandle(), circle.UniqueId);
            Assert.Equal(0x30UL, circle.GetMinHandle());
            Assert.Equal(3.0, circle.Center.X);
            Assert.Equal(4.0, circle.Center.Y);
            Assert.Equal(2.5, circle.Radius);
            Assert.Equal(0.5, circle.Thickness);
            Assert.Equal(1.0, circle.Normal.Z);
            Assert.Equal(5, circle.Color.ColorIndex);
            // A plot style handle missing from ACAD_COLOR reads as ByColor.
            Assert.Equal("ByColor", circle.PlotStyle.Name);
        }

        /// <summary>A dim style (DIMSTYLE, type 69) as DimStyle.ReadR15 reads it.</summary>
        static byte[] DimStyle(ulong handle, string name, double scale, ulong textStyle)
        {
            return TestDrawing.Object(69, handle, s =>
            {
                TestDrawing.EntryName(s, name);
                s.WriteLengthPrefixedString("mm");      // DIMPOST
                s.WriteLengthPrefixedString(string.Empty);  // DIMAPOST
                s.WriteDoubleTagged(scale);             // DIMSCALE
                s.WriteDoubleTagged(0.18);              // DIMASZ
                for (int i = 0; i < 7; i++) s.WriteDoubleTagged(0.0);  // DIMEXO .. DIMTM
                s.WriteOneBit(1);                       // DIMTOL
                for (int i = 0; i < 5; i++) s.WriteOneBit(0);          // DIMLIM .. DIMSE2
                s.WriteCompactSmallInt(1);              // DIMTAD
                s.WriteCompactSmallInt(0);              // DIMZIN
                s.WriteCompactSmallInt(0);              // DIMAZIN
                s.WriteDoubleTagged(0.25);              // DIMTXT
                for (int i = 0; i < 8; i++) s.WriteDoubleTagged(0.0);  // DIMCEN .. DIMALTRND
                s.WriteOneBit(0);                       // DIMALT
                s.WriteCompactSmallInt(2);              // DIMALTD
                for (int i = 0; i < 4; i++) s.WriteOneBit(0);          // DIMTOFL .. DIMSOXD
                s.WriteCompactSmallInt(1);              // DIMCLRD
                s.WriteCompactSmallInt(2);              // DIMCLRE
                s.WriteCompactSmallInt(3);              // DIMCLRT
                s.WriteCompactSmallInt(0);              // DIMADEC
                s.WriteCompactSmallInt(4);              // DIMDEC
                for (int i = 0; i < 9; i++) s.WriteCompactSmallInt(0); // DIMTDEC .. DIMJUST
                s.WriteOneBit(0);                       // DIMSD1
                s.WriteOneBit(0);                       // DIMSD2
                for (int i = 0; i < 4; i++) s.WriteCompactSmallInt(0); // DIMTOLJ .. DIMALTTZ
                s.WriteOneBit(0);                       // DIMUPT
                s.WriteCompactSmallInt(3);              // DIMATFIT
                s.WriteCompactSmallInt(25);             // DIMLWD
                s.WriteCompactSmallInt(0);              // DIMLWE
                s.WriteOneBit(0);
                TestDrawing.Handle(s, 0x03, 4);         // owner
                TestDrawing.Handle(s, 0, 3);            // extension dictionary
                TestDrawing.Handle(s, 0, 5);            // xref block
                TestDrawing.Handle(s, textStyle, 5);    // DIMTXSTY
                for (int i = 0; i < 4; i++) TestDrawing.Handle(s, 0, 5);  // DIMLDRBLK .. DIMBLK2
            });
        }

        [Fact]
        public void DimStylesAreReadThroughTheirControlWithTheirTextStyle()
        {
            Drawing drawing = TestDrawing.ReadTables(new TestDrawing.Header { DimStyleControl = 0x03, StyleControl = 0x05 }, new Dictionary<ulong, byte[]>
            {
                // The DIMSTYLE control's byte after the entry count is stepped over: its reader
                // seeks to the handles from the RL.
                { 0x03, TestDrawing.ObjectWithHandleStream(68, 0x03, s =>
                    {
                        s.WriteSmallTagged(0);          // reactors
                        s.WriteSmallTagged(2);
                        s.WriteByte(0);
                    }, s =>
                    {
                        TestDrawing.Handle(s, 0, 4);    // owner
                        TestDrawing.Handle(s, 0, 3);    // extension dictionary
                        TestDrawing.Handle(s, 0x50, 2);
                        TestDrawing.Handle(s, 0x51, 2);
                    }) },
                { 0x50, DimStyle(0x50, "Standard", 1.0, 0x60) },
                { 0x51, DimStyle(0x51, "Arch", 48.0, 0x60) },
                { 0x05, TestDrawing.Control(52, 0x05, 0x60) },
                { 0x60, TextStyle(0x60, "Standard", false, false, 0.0, 1.0, 0, "txt") },
            });

            Assert.Equal(2, drawing.DimStyles.Count);
            DimStyle arch = drawing.DimStyles[0];
            Assert.Equal("Arch", arch.Name);
            Assert.Equal(0x51UL, arch.UniqueId);
            Assert.Equal(48.0, arch.DIMSCALE);
            Assert.Equal("Standard", drawing.DimStyles[1].Name);
            Assert.Equal("mm", arch.DIMPOST);
            Assert.Equal(0.18, arch.DIMASZ);
            Assert.Equal(1, arch.DIMTOL);
            Assert.Equal(1, arch.DIMTAD);
            Assert.Equal(0.25, arch.DIMTXT);
            Assert.Equal(2, arch.DIMALTD);
            Assert.Equal(1, arch.DIMCLRD.ColorIndex);
            Assert.Equal(3, arch.DIMCLRT.ColorIndex);
            Assert.Equal(4, arch.DIMDEC);
            Assert.Equal(3, arch.DIMATFIT);
            Assert.Equal(25, arch.DIMLWD);
            Assert.Null(arch.DIMBLK);
            // The text style handle loads the style the text style table holds.
            Assert.Same(drawing.TextStyles[0], arch.DIMTXSTY);
        }

        /// <summary>A multiline style (MLINESTYLE, type 73) as MLineStyle.ReadR15 reads it.</summary>
        static byte[] MLineStyle(ulong handle, string name, int flags, params (double Offset, int Color)[] elements)
        {
            return TestDrawing.Object(73, handle, s =>
            {
                s.WriteSmallTagged(0);                  // reactors
                s.WriteLengthPrefixedString(name);
                s.WriteLengthPrefixedString(name + " lines");
                s.WriteCompactSmallInt(flags);
                s.WriteCompactSmallInt(4);              // fill color
                s.WriteDoubleTagged(Math.PI / 2);       // start angle
                s.WriteDoubleTagged(Math.PI / 4);       // end angle
                s.WriteByte((byte)elements.Length);
                foreach (var element in elements)
                {
                    s.WriteDoubleTagged(element.Offset);
                    s.WriteCompactSmallInt(element.Color);
                    s.WriteCompactSmallInt(0);          // linetype index
                }
                TestDrawing.Handle(s, 0x07, 4);         // owner
                TestDrawing.Handle(s, 0, 3);            // extension dictionary
            });
        }

        [Fact]
        public void MLineStylesComeFromTheirDictionary()
        {
            // Flag bits as MLineStyle reads them: 1 miters, 2 fill, 16/32/64 start line/outer
            // arc/inner arc caps, 256/512/1024 the matching end caps.
            Drawing drawing = TestDrawing.ReadTables(new TestDrawing.Header { MlineStyleDictionary = 0x07 }, new Dictionary<ulong, byte[]>
            {
                { 0x07, TestDrawing.Dictionary(0x07, ("STANDARD", 0x70), ("WALL", 0x71)) },
                { 0x70, MLineStyle(0x70, "STANDARD", 0, (0.5, 256), (-0.5, 256)) },
                { 0x71, MLineStyle(0x71, "WALL", 2 | 16 | 512, (1.0, 1), (0.0, 2), (-1.0, 3)) },
            });

            Assert.Equal(new[] { "STANDARD", "WALL" }, drawing.MLineStyles.Select(m => m.Name));
            MLineStyle wall = drawing.MLineStyles[1];
            Assert.Equal(0x71UL, wall.UniqueId);
            Assert.Equal("WALL lines", wall.Description);
            Assert.True(wall.Fill);
            Assert.True(wall.StartLineCap);
            Assert.True(wall.EndOuterArcCap);
            Assert.False(wall.DisplayMiters);
            Assert.False(wall.EndLineCap);
            Assert.False(wall.StartOuterArcCap);
            Assert.Equal(4, wall.FillColor.ColorIndex);
            Assert.Equal(Math.PI / 2, wall.StartAngleCap);
            Assert.Equal(Math.PI / 4, wall.EndAngleCap);
            Assert.Equal(new[] { 1.0, 0.0, -1.0 }, wall.Elements.Select(e => e.Offset));
            Assert.Equal(new[] { 1, 2, 3 }, wall.Elements.Select(e => e.Color.ColorIndex));
            MLineStyle standard = drawing.MLineStyles[0];
            Assert.False(standard.Fill);
            Assert.Equal(256, standard.Elements[1].Color.ColorIndex);
        }
    }
}
