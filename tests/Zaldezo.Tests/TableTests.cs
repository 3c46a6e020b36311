using System;
using System.Collections.Generic;
using Xunit;

namespace PelvoLix.Zaldezo.Tests
{
    /// <summary>
    /// Table jobs of readFile, on R15 drawings built by TestDrawing. readFile always loads the
    /// named-objects dictionary, so every drawing here has one.
    /// </summary>
    public class TableTests
    {

        [Fact]
        public void RegisteredAppsAreReadThroughTheirControlAndSortedByName()
        {
            Drawing drawing = TestDrawing.ReadTables(new TestDrawing.Header { AppIdControl = 0x09 }, new Dictionary<ulong, byte[]>
            {
                { 0x09, TestDrawing.Control(66, 0x09, 0x11, 0x12) },
                { 0x11, TestDrawing.RegisteredApp(0x11, "ZETA") },
                { 0x12, TestDrawing.RegisteredApp(0x12, "ALPHA") },
            });

            Assert.Equal(2, drawing.RegisteredApps.Count);
            Assert.Equal("ALPHA", drawing.RegisteredApps[0].Name);
            Assert.Equal(0x12UL, drawing.RegisteredApps[0].UniqueId);
            Assert.Equal("ZETA", drawing.RegisteredApps[1].Name);
            Assert.False(drawing.RegisteredApps[1].HasExtensionDictionary);
            // The control's names by handle, which extended data looks its app names up in.
            Assert.Equal("ZETA", drawing.GetHandleName(0x11));
        }

        [Fact]
        public void LayersCarryTheirFlagsColorAndLineweight()
        {
            // Flag bits as Layer reads them: 1 frozen, 2 off, 4 frozen in new viewports, 8 locked,
            // 16 plottable, bits 5-9 the lineweight index (5 gives the table's 0.18 mm).
            Drawing drawing = TestDrawing.ReadTables(new TestDrawing.Header { LayerControl = 0x02 }, new Dictionary<ulong, byte[]>
            {
                { 0x02, TestDrawing.Control(50, 0x02, 0x10, 0, 0x0F) },
                { 0x0F, TestDrawing.Layer(0x0F, "0", 2 | 4 | 16, 7) },
                { 0x10, TestDrawing.Layer(0x10, "Walls", 1 | 8 | (5 << 5), 3) },
            });

            Assert.Equal(2, drawing.Layers.Count);
            Layer zero = drawing.Layers[0];
            Assert.Equal("0", zero.Name);
            Assert.Equal(0x0FUL, zero.UniqueId);
            Assert.False(zero.IsLayerOn);
            Assert.True(zero.IsFrozenDefault);
            Assert.True(zero.IsPlottable);
            Assert.False(zero.IsFrozen);
            Assert.Equal(7, zero.Color.ColorIndex);
            Layer walls = drawing.Layers[1];
            Assert.Equal("Walls", walls.Name);
            Assert.True(walls.IsFrozen);
            Assert.True(walls.IsLocked);
            Assert.True(walls.IsLayerOn);
            Assert.False(walls.IsPlottable);
            Assert.Equal(3, walls.Color.ColorIndex);
            Assert.Equal(Lineweight.mm018, walls.Lineweight);
        }

        [Fact]
        public void NamedObjectsKeepNamedEntriesAndLoadThemByHandle()
        {
            // An entry with a zero handle is left out of the keys.
            Drawing drawing = TestDrawing.ReadTables(new TestDrawing.Header(), new Dictionary<ulong, byte[]>
            {
                { TestDrawing.NamedObjects, TestDrawing.Dictionary(TestDrawing.NamedObjects, ("GROUPS", 0x0D), ("EMPTY", 0), ("STYLES", 0x0E)) },
                { 0x0D, TestDrawing.Dictionary(0x0D) },
                { 0x0E, TestDrawing.Dictionary(0x0E, ("STANDARD", 0x18)) },
            });

            Assert.Equal(TestDrawing.NamedObjects, drawing.NamedObjects.UniqueId);
            Assert.Equal(new[] { "GROUPS", "STYLES" }, drawing.NamedObjects.Keys);
            Dictionary styles = (Dictionary)drawing.NamedObjects["STYLES"];
            Assert.Equal(0x0EUL, styles.UniqueId);
            Assert.Equal(new[] { "STANDARD" }, styles.Keys);
            Assert.Same(styles, drawing.GetObjectTable().GetObject(0x0E));
        }
    }
}
