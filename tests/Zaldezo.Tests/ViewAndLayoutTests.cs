using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace PelvoLix.Zaldezo.Tests
{
    /// <summary>
    /// The view, viewport, UCS, layout and group jobs of readFile, extended data and the system
    /// variables, on R15 drawings built by TestDrawing. readFile always loads the named-objects
    /// dictionary, so every drawing here has one. The view, viewport and UCS controls and entries
    /// and the groups are read by readers that seek to the handle stream, so they are encoded with
    /// TestDrawing.ObjectWithHandleStream.
    /// </summary>
    public class ViewAndLayoutTests
    {

        static void Point3(BitStream s, double x, double y, double z)
        {
            s.WriteDoubleTagged(x);
            s.WriteDoubleTagged(y);
            s.WriteDoubleTagged(z);
        }

        static void Times(int n, Action write)
        {
            for (int i = 0; i < n; i++) write();
        }

        /// <summary>A VIEW (type 61) as View.ReadR15 reads it, with an associated UCS.</summary>
        static byte[] View(ulong handle, string name, ulong namedUcs)
        {
            return TestDrawing.ObjectWithHandleStream(61, handle, s =>
            {
                TestDrawing.EntryName(s, name);
                s.WriteDoubleTagged(10.0);              // height
                s.WriteDoubleTagged(20.0);              // width
                s.WriteDouble(5.0);                     // center
                s.WriteDouble(7.5);
                Point3(s, 0, 0, 0);                     // target
                Point3(s, 0, 0, 1);                     // direction
                s.WriteDoubleTagged(0.0);               // twist
                s.WriteDoubleTagged(50.0);              // lens length
                s.WriteDoubleTagged(0.0);               // front clip
                s.WriteDoubleTagged(0.0);               // back clip
                s.WriteOneBit(1);                       // view mode bits, worth 1, 2, 4 and 16
                s.WriteOneBit(0);
                s.WriteOneBit(1);
                s.WriteOneBit(1);
                s.WriteByte(2);                         // render mode
                s.WriteOneBit(1);                       // paper space
                s.WriteOneBit(1);                       // associated UCS
                Point3(s, 1, 2, 3);                     // UCS origin
                Point3(s, 1, 0, 0);
                Point3(s, 0, 1, 0);
                s.WriteDoubleTagged(4.0);               // UCS elevation
                s.WriteCompactSmallInt(1);              // orthographic view type
            }, s =>
            {
                TestDrawing.Handle(s, 4, 4);            // owner
                TestDrawing.Handle(s, 0, 3);            // extension dictionary
                TestDrawing.Handle(s, 0, 5);            // xref block
                TestDrawing.Handle(s, namedUcs, 5);     // named UCS
                TestDrawing.Handle(s, 0, 5);            // base UCS: the world
            });
        }

        /// <summary>A UCS (type 63) as UCS.ReadR15 reads it, with no orthographic entries.</summary>
        static byte[] Ucs(ulong handle, string name, ulong extensionDictionary, Action<BitStream> extendedData = null)
        {
            return TestDrawing.ObjectWithHandleStream(63, handle, s =>
            {
                TestDrawing.EntryName(s, name);
                Point3(s, 1, 2, 3);                     // origin
                Point3(s, 0, 1, 0);                     // X axis
                Point3(s, -1, 0, 0);                    // Y axis
                s.WriteDoubleTagged(2.5);               // elevation
                s.WriteCompactSmallInt(0);              // orthographic view type
                s.WriteCompactSmallInt(0);              // orthographic entries
            }, s =>
            {
                TestDrawing.Handle(s, 5, 4);            // owner
                TestDrawing.Handle(s, extensionDictionary, 3);
                TestDrawing.Handle(s, 0, 5);            // xref block
                TestDrawing.Handle(s, 0, 5);            // base UCS
                TestDrawing.Handle(s, 0, 5);            // named UCS
            }, extendedData);
        }

        [Fact]
        public void ViewsCarryTheirViewDataAndResolveTheirNamedUcs()
        {
            Drawing drawing = TestDrawing.ReadTables(new TestDrawing.Header { ViewControl = 0x04 }, new Dictionary<ulong, byte[]>
            {
                { 0x04, TestDrawing.ControlWithHandleStream(60, 0x04, 0x20) },
                { 0x20, View(0x20, "PLAN", 0x30) },
                { 0x30, Ucs(0x30, "FRONT", 0) },
            });

            Assert.Equal(1, drawing.Views.Count);
            View plan = drawing.Views[0];
            Assert.Equal("PLAN", plan.Name);
            Assert.Equal(0x20UL, plan.UniqueId);
            Assert.Equal(10.0, plan.Height);
            Assert.Equal(20.0, plan.Width);
            Assert.Equal(7.5, plan.Center.Y);
            Assert.Equal(1.0, plan.Direction.Z);
            Assert.Equal(50.0, plan.LensLength);
            Assert.Equal(1 + 4 + 16, plan.ViewMode);
            Assert.Equal((RenderMode)2, plan.RenderMode);
            Assert.True(plan.IsPaperspace);
            Assert.True(plan.HasAssociatedUCS);
            Assert.Equal(2.0, plan.UCSOrigin.Y);
            Assert.Equal(4.0, plan.UCSElevation);
            Assert.True(plan.IsOrthographic);
            Assert.Equal(BaseUCSType.World, plan.BaseUCSType);
            Assert.Equal(UCSType.Named, plan.UCSType);
            Assert.Equal("FRONT", plan.NamedUCS.Name);
        }

        /// <summary>A VPORT (type 65) as Viewport.Decode15 reads it.</summary>
        static byte[] Viewport(ulong handle, string name)
        {
            return TestDrawing.ObjectWithHandleStream(65, handle, s =>
            {
                TestDrawing.EntryName(s, name);
                s.WriteDoubleTagged(12.0);              // view height
                s.WriteDoubleTagged(18.0);              // view width
                s.WriteDouble(6.0);                     // view center
                s.WriteDouble(9.0);
                Point3(s, 0, 0, 0);                     // target
                Point3(s, 0, 0, 1);                     // direction
                Times(4, () => s.WriteDoubleTagged(0.0));   // twist, lens, front and back clip
                s.WriteOneBit(1);                       // view mode bits worth 1, 2, 4, 16
                s.WriteOneBit(0);
                s.WriteOneBit(0);
                s.WriteOneBit(0);
                s.WriteByte(0);                         // render mode
                s.WriteDouble(0.0);                     // lower-left corner
                s.WriteDouble(0.0);
                s.WriteDouble(1.0);                     // upper-right corner
                s.WriteDouble(1.0);
                s.WriteOneBit(1);                       // view mode bit worth 8
                s.WriteCompactSmallInt(1000);           // arc smoothness
                s.WriteOneBit(0);                       // fast zoom
                s.WriteOneBit(1);                       // UCS icon on
                s.WriteOneBit(0);                       // UCS icon at origin
                s.WriteOneBit(1);                       // grid on
                s.WriteDouble(0.5);                     // grid spacing
                s.WriteDouble(0.5);
                s.WriteOneBit(1);                       // snap on
                s.WriteOneBit(0);                       // snap style
                s.WriteCompactSmallInt(0);              // snap isopair
                s.WriteDoubleTagged(0.25);              // snap angle
                s.WriteDouble(0.0);                     // snap base
                s.WriteDouble(0.0);
                s.WriteDouble(2.0);                     // snap spacing
                s.WriteDouble(3.0);
                s.WriteOneBit(0);
                s.WriteOneBit(1);                       // UCS per viewport
                Point3(s, 0, 0, 0);                     // UCS origin
                Point3(s, 1, 0, 0);
                Point3(s, 0, 1, 0);
                s.WriteDoubleTagged(0.0);               // UCS elevation
                s.WriteCompactSmallInt(0);              // not orthographic
            }, s =>
            {
                TestDrawing.Handle(s, 8, 4);            // owner
                TestDrawing.Handle(s, 0, 3);            // extension dictionary
                TestDrawing.Handle(s, 0, 5);            // xref block
                TestDrawing.Handle(s, 0, 5);            // named UCS: none
                TestDrawing.Handle(s, 0x30, 5);         // base UCS, kept only for orthographic views
            });
        }

        [Fact]
        public void ViewportsAreReadThroughTheirControlWithTheirDisplaySettings()
        {
            Drawing drawing = TestDrawing.ReadTables(new TestDrawing.Header { VportControl = 0x08 }, new Dictionary<ulong, byte[]>
            {
                { 0x08, TestDrawing.ControlWithHandleStream(64, 0x08, 0x21) },
                { 0x21, Viewport(0x21, "*ACTIVE") },
            });

            Assert.Equal(1, drawing.Viewports.Count);
            Viewport active = drawing.Viewports[0];
            Assert.Equal("*ACTIVE", active.Name);
            Assert.Equal(0x21UL, active.UniqueId);
            Assert.Equal(12.0, active.ViewHeight);
            Assert.Equal(9.0, active.ViewCenter.Y);
            Assert.Equal(1.0, active.UpperRightCorner.X);
            // The bit read after the corners is worth 8.
            Assert.Equal(1 + 8, active.ViewMode);
            Assert.Equal(1000, active.ArcSmoothness);
            Assert.True(active.IsUCSIconOn);
            Assert.False(active.IsUCSIconAtOrigin);
            Assert.True(active.IsGridOn);
            Assert.True(active.IsSnapOn);
            Assert.Equal(0.25, active.SnapAngle);
            Assert.Equal(3.0, active.SnapSpacing.Y);
            Assert.True(active.IsUCSPerViewport);
            Assert.Equal(UCSType.Unnamed, active.UCSType);
            Assert.Equal(BaseUCSType.None, active.BaseUCSType);
            // readFile draws the viewport key from KeyMinimum to KeyMaximum; both are plain key
            // web declarations reading 0, so the list's lookup index is 0.
            Assert.Equal(0, drawing.Viewports.GetLookupIndex());
        }

        [Fact]
        public void UcssAreReadThroughTheirControlAndSortedByName()
        {
            Drawing drawing = TestDrawing.ReadTables(new TestDrawing.Header { UcsControl = 0x05 }, new Dictionary<ulong, byte[]>
            {
                { 0x05, TestDrawing.ControlWithHandleStream(62, 0x05, 0x31, 0, 0x30) },
                { 0x30, Ucs(0x30, "SIDE", 0x3F) },
                { 0x31, Ucs(0x31, "FRONT", 0) },
            });

            Assert.Equal(2, drawing.UCSs.Count);
            UCS front = drawing.UCSs[0];
            Assert.Equal("FRONT", front.Name);
            Assert.False(front.HasExtensionDictionary);
            UCS side = drawing.UCSs[1];
            Assert.Equal("SIDE", side.Name);
            Assert.Equal(0x30UL, side.UniqueId);
            Assert.Equal(3.0, side.Origin.Z);
            Assert.Equal(1.0, side.XAxisVector.Y);
            Assert.Equal(-1.0, side.YAxisVector.X);
            Assert.Equal(2.5, side.Elevation);
            Assert.Equal(OrthographicViewType.None, side.OrthographicViewType);
            Assert.True(side.HasExtensionDictionary);
        }

        /// <summary>
        /// A LAYOUT as Layout.ParseFileBuffer_R15 reads it (plot settings, then the layout's own
        /// fields, then its handles, all in one stream). The fixed type code 82 is used: class-based
        /// codes (500 on) are named through ObjectLoader.GetObjectTypeFromClassName, which compares
        /// with StringLookup, so only the fixed code stays on the computed path to a Layout.
        /// </summary>
        static byte[] Layout(ulong handle, string name, int flags, int tabOrder)
        {
            return TestDrawing.Object(82, handle, s =>
            {
                s.WriteSmallTagged(0);                  // reactors
                s.WriteLengthPrefixedString("Setup");   // page setup name
                s.WriteLengthPrefixedString(string.Empty);  // configuration
                s.WriteCompactSmallInt(flags);
                Times(4, () => s.WriteDoubleTagged(0.0));   // margins
                s.WriteDoubleTagged(297.0);             // paper width
                s.WriteDoubleTagged(210.0);             // paper height
                s.WriteLengthPrefixedString("A4");
                Times(2, () => s.WriteDoubleTagged(0.0));   // plot origin
                Times(3, () => s.WriteCompactSmallInt(0));  // paper units, rotation, plot type
                Times(4, () => s.WriteDoubleTagged(0.0));   // window min, max
                s.WriteLengthPrefixedString(string.Empty);  // view to plot
                s.WriteDoubleTagged(1.0);               // real world units
                s.WriteDoubleTagged(1.0);               // drawing units
                s.WriteLengthPrefixedString(string.Empty);  // style sheet
                s.WriteCompactSmallInt(0);              // standard scale
                Times(3, () => s.WriteDoubleTagged(0.0));   // scale factor, image origin
                s.WriteLengthPrefixedString(name);
                s.WriteCompactSmallInt(tabOrder);
                s.WriteCompactSmallInt(0);              // layout flag
                Point3(s, 0, 0, 0);                     // insertion base
                s.WriteDouble(0.0);                     // limits
                s.WriteDouble(0.0);
                s.WriteDouble(420.0);
                s.WriteDouble(297.0);
                Point3(s, 0, 0, 0);                     // UCS origin
                Point3(s, 1, 0, 0);
                Point3(s, 0, 1, 0);
                s.WriteDoubleTagged(0.0);               // elevation
                s.WriteCompactSmallInt(0);              // orthographic view type
                Point3(s, 0, 0, 0);                     // extents
                Point3(s, 0, 0, 0);
                TestDrawing.Handle(s, 0x0B, 4);         // owner
                TestDrawing.Handle(s, 0, 3);            // extension dictionary
                TestDrawing.Handle(s, 0, 5);            // block
                Times(3, () => TestDrawing.Handle(s, 0, 5));   // viewport, base and named UCS
            });
        }

        [Fact]
        public void LayoutsComeFromTheLayoutDictionarySortedByName()
        {
            // Plot layout flag bits as Layout reads them: 1024 model space, 16 standard scale.
            Drawing drawing = TestDrawing.ReadTables(new TestDrawing.Header { LayoutsDictionary = 0x0B }, new Dictionary<ulong, byte[]>
            {
                { 0x0B, TestDrawing.Dictionary(0x0B, ("Model", 0x22), ("Layout1", 0x23)) },
                { 0x22, Layout(0x22, "Model", 1024 | 16, 0) },
                { 0x23, Layout(0x23, "Layout1", 0, 1) },
            });

            Assert.Equal(2, drawing.Layouts.Count);
            Layout layout1 = drawing.Layouts[0];
            Assert.Equal("Layout1", layout1.Name);
            Assert.Equal(1, layout1.TabOrder);
            Assert.False(layout1.IsModelSpace);
            Assert.Equal(420.0, layout1.LimitMax.X);
            Assert.Equal("A4", layout1.PaperSize);
            Assert.Equal(210.0, layout1.PaperHeight);
            Layout model = drawing.Layouts[1];
            Assert.Equal("Model", model.Name);
            Assert.Equal(0x22UL, model.UniqueId);
            Assert.True(model.IsModelSpace);
            Assert.True(model.UseStandardScale);
        }

        /// <summary>A POINT entity (type 27) in model space as Point.ReadR15 reads it.</summary>
        static byte[] PointEntity(ulong handle, double x, double y, double z)
        {
            return TestDrawing.ObjectWithHandleStream(27, handle, s =>
            {
                s.WriteOneBit(0);                       // no graphic
                s.WriteTwoBits(2);                      // entity mode: model space, no owner handle
                s.WriteSmallTagged(0);                  // reactors
                s.WriteOneBit(1);                       // no links
                s.WriteCompactSmallInt(1);              // color
                s.WriteDoubleTagged(1.0);               // linetype scale
                s.WriteTwoBits(0);                      // linetype by layer
                // Plot style flags 2: by layer (0) and by block (1) name the style through
                // StringLookup, 3 reads a plot style handle; 2 stays on the computed path.
                s.WriteTwoBits(2);
                s.WriteCompactSmallInt(0);              // invisibility
                s.WriteByte(0);                         // lineweight
                Point3(s, x, y, z);
                s.WriteOptionalDouble(0.0);             // thickness
                s.WriteOptionalUnitZ(new Point3d(0, 0, 1));
                s.WriteDoubleTagged(0.0);               // x-axis angle
            }, s =>
            {
                TestDrawing.Handle(s, 0, 3);            // extension dictionary
                TestDrawing.Handle(s, 0x0F, 5);         // layer
            });
        }

        /// <summary>A GROUP (type 72) as Group.R15 reads it.</summary>
        static byte[] Group(ulong handle, string description, params ulong[] entities)
        {
            return TestDrawing.ObjectWithHandleStream(72, handle, s =>
            {
                s.WriteSmallTagged(0);                  // reactors
                s.WriteLengthPrefixedString(description);
                s.WriteCompactSmallInt(0);              // named
                s.WriteCompactSmallInt(1);              // selectable
                s.WriteSmallTagged(entities.Length);
            }, s =>
            {
                TestDrawing.Handle(s, 0x0D, 4);         // owner
                TestDrawing.Handle(s, 0, 3);            // extension dictionary
                foreach (ulong entity in entities) TestDrawing.Handle(s, entity, 5);
            });
        }

        [Fact]
        public void GroupsTakeTheirNamesFromTheGroupDictionaryAndListTheirEntities()
        {
            Drawing drawing = TestDrawing.ReadTables(new TestDrawing.Header { GroupDictionary = 0x0D }, new Dictionary<ulong, byte[]>
            {
                { 0x0D, TestDrawing.Dictionary(0x0D, ("DOORS", 0x40)) },
                { 0x40, Group(0x40, "front doors", 0x50, 0x51) },
                { 0x50, PointEntity(0x50, 1, 2, 3) },
                { 0x51, PointEntity(0x51, 4, 5, 6) },
            });

            Assert.Equal(1, drawing.Groups.Count);
            Group doors = drawing.Groups[0];
            Assert.Equal("DOORS", doors.Name);
            Assert.Equal("front doors", doors.Description);
            Assert.False(doors.IsUnnamed);
            Assert.True(doors.IsSelectable);
            DrawingEntityList entities = doors.GetEntities();
            Assert.Equal(2, entities.Count);
            Assert.Equal(0x50UL, entities[0].UniqueId);
            Assert.Equal(3.0, ((Point)entities[0]).Coordinate.Z);
            Assert.Equal(4.0, ((Point)entities[1]).Coordinate.X);
        }

        /// <summary>
        /// Extended data as DrawingObject.ReadExtendedData reads it: per app the BS byte count, the
        /// app handle, then the items, each a type byte and its raw value; a zero count ends it.
        /// </summary>
        static void ExtendedData(BitStream s, params (ulong App, byte[] Items)[] apps)
        {
            foreach (var app in apps)
            {
                s.WriteCompactSmallInt(app.Items.Length);
                TestDrawing.Handle(s, app.App, 5);
                s.WriteBytes(app.Items);
            }
            s.WriteCompactSmallInt(0);
        }

        [Fact]
        public void ExtendedDataItemsAreReadUnderTheirRegisteredAppNames()
        {
            // Item type bytes (the data type is the byte + 1000): 0 string (RC length, RS code
            // page, the characters), 40 real, 70 short, 71 long, 10 point, 5 handle (eight bytes,
            // high first). Type 2, the control string, is named through StringLookup and left out.
            List<byte> items = new List<byte> { 0, 2, 0xE4, 0x04, (byte)'H', (byte)'i' };
            items.Add(40);
            items.AddRange(BitConverter.GetBytes(1.5));
            items.Add(70);
            items.AddRange(BitConverter.GetBytes((short)7));
            items.Add(71);
            items.AddRange(BitConverter.GetBytes(70000));
            items.Add(10);
            items.AddRange(new[] { 1.0, 2.0, 3.0 }.SelectMany(BitConverter.GetBytes));
            items.Add(5);
            items.AddRange(new byte[] { 0, 0, 0, 0, 0, 0, 0, 0x1F });

            Drawing drawing = TestDrawing.ReadTables(new TestDrawing.Header { AppIdControl = 0x09, UcsControl = 0x05 }, new Dictionary<ulong, byte[]>
            {
                { 0x09, TestDrawing.Control(66, 0x09, 0x11, 0x12) },
                { 0x11, TestDrawing.RegisteredApp(0x11, "ZALDEZO") },
                { 0x12, TestDrawing.RegisteredApp(0x12, "ACAD") },
                { 0x05, TestDrawing.ControlWithHandleStream(62, 0x05, 0x30) },
                { 0x30, Ucs(0x30, "TAGGED", 0, s => ExtendedData(s, (0x11, items.ToArray()), (0x12, new byte[] { 70, 1, 0 }))) },
            });

            UCS tagged = drawing.UCSs[0];
            Assert.True(tagged.HasXData);
            // Sorted by the app names found through the registered-app control's handles.
            Assert.Equal(new[] { "ACAD", "ZALDEZO" }, tagged.ExtendedData.Select(x => x.Name));
            Assert.Equal(1, tagged.ExtendedData[0].DataItems[0].Value);
            ExtendedDataItemList data = tagged.ExtendedData["ZALDEZO"].DataItems;
            Assert.Equal(new[] { 1000, 1040, 1070, 1071, 1010, 1005 }, data.Select(i => i.DataType));
            Assert.Equal("Hi", data[0].Value);
            Assert.Equal(0x04E4, data[0].CodePage);
            Assert.Equal(1.5, data[1].Value);
            Assert.Equal(7, data[2].Value);
            Assert.Equal(70000, data[3].Value);
            Assert.Equal(2.0, ((Point3d)data[4].Value).Y);
            Assert.Equal(0x1FUL, data[5].Value);
            // The UCS fields after the extended data are still in step.
            Assert.Equal("TAGGED", tagged.Name);
            Assert.Equal(2.5, tagged.Elevation);
        }

        [Fact]
        public void SystemVariablesReadTheHeaderAndResolveTheCurrentLayer()
        {
            Drawing drawing = TestDrawing.ReadTables(new TestDrawing.Header
            {
                OrthoMode = 1,
                TreeDepth = 3020,
                LUnits = 4,
                CurrentLayer = 0x10,
                LayerControl = 0x02,
            }, new Dictionary<ulong, byte[]>
            {
                { 0x02, TestDrawing.Control(50, 0x02, 0x0F, 0x10) },
                { 0x0F, TestDrawing.Layer(0x0F, "0", 0, 7) },
                { 0x10, TestDrawing.Layer(0x10, "Walls", 0, 7) },
            });

            SystemVariables variables = drawing.SystemVariables;
            Assert.Equal(1, variables.ORTHOMODE);
            Assert.Equal(3020, variables.TREEDEPTH);
            Assert.Equal(4, variables.LUNITS);
            Assert.Equal(0, variables.DIMASO);
            // The CLAYER handle is loaded through the pool, which holds the layer readFile added.
            Assert.Equal("Walls", variables.CLAYER.Name);
            Assert.Same(drawing.Layers[1], variables.CLAYER);
        }
    }
}
