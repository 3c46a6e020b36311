using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace PelvoLix.Zaldezo.Tests
{
    /// <summary>
    /// Entity jobs of the pool, on R15 drawings built by TestDrawing: each entity is loaded by
    /// handle through drawing.GetObjectTable(), as the block and group readers load theirs.
    /// </summary>
    public class EntityTests
    {
        /// <summary>An entity in model space with no links beside it and no plot style.</summary>
        static byte[] Entity(int type, ulong handle, Action<BitStream> data, Action<BitStream> handles = null)
        {
            return TestDrawing.Entity(type, handle, 7, 0x1F, 0, 0, 0, data, handles);
        }

        /// <summary>An XLINE (type 41) as XLine.Parse_R15 reads it.</summary>
        static byte[] XLine(ulong handle, Point3d basePoint, Point3d direction)
        {
            return Entity(41, handle, s =>
            {
                s.WritePoint3dDouble(basePoint);
                s.WritePoint3dDouble(direction);
            });
        }

        /// <summary>
        /// A VERTEX_2D (type 10) as Vertex2d.ReadR15Data reads it, linked to the next vertex. A
        /// negative start width stands for both widths.
        /// </summary>
        static byte[] Vertex2d(ulong handle, ulong next, Point3d point, double startWidth, double? endWidth, double bulge)
        {
            return TestDrawing.Entity(10, handle, 7, 0x50, 0, next, 0, s =>
            {
                s.WriteByte(0);                         // flags
                s.WritePoint3dDouble(point);
                s.WriteDoubleTagged(startWidth);
                if (endWidth.HasValue) s.WriteDoubleTagged(endWidth.Value);
                s.WriteDoubleTagged(bulge);
                s.WriteDoubleTagged(0.0);               // tangent direction
            });
        }

        /// <summary>An ARC (type 17): center (1, 1), radius 2, thickness, normal, start and end angles.</summary>
        static byte[] Arc(ulong handle, double startAngle, double endAngle)
        {
            return Entity(17, handle, s =>
            {
                s.WritePoint3dDouble(new Point3d(1, 1, 0));
                s.WriteDoubleTagged(2.0);
                s.WriteOptionalDouble(0.0);
                s.WriteOptionalUnitZ(new Point3d(0, 0, 1));
                s.WriteDoubleTagged(startAngle);
                s.WriteDoubleTagged(endAngle);
            });
        }

        [Fact]
        public void Polyline2dFollowsItsVertexChainAndArcComputesItsEnds()
        {
            Drawing drawing = TestDrawing.ReadTables(new TestDrawing.Header(), new Dictionary<ulong, byte[]>
            {
                // POLYLINE_2D (type 15): flags 1 closed, curve type, widths, thickness, elevation,
                // normal; the handles name the first and last vertex and the SEQEND.
                { 0x50, Entity(15, 0x50, s =>
                    {
                        s.WriteCompactSmallInt(1);          // closed
                        s.WriteCompactSmallInt(0);          // curve type
                        s.WriteDoubleTagged(0.0);
                        s.WriteDoubleTagged(0.0);
                        s.WriteOptionalDouble(0.0);
                        s.WriteDoubleTagged(4.5);           // elevation
                        s.WriteOptionalUnitZ(new Point3d(0, 0, 1));
                    }, s =>
                    {
                        TestDrawing.Handle(s, 0x51, 4);
                        TestDrawing.Handle(s, 0x52, 4);
                        TestDrawing.Handle(s, 0x53, 3);     // SEQEND
                    }) },
                { 0x51, Vertex2d(0x51, 0x52, new Point3d(0, 0, 0), -2.0, null, 0.5) },
                { 0x52, Vertex2d(0x52, 0, new Point3d(10, 0, 0), 2.0, 2.0, 0.0) },
                { 0x60, Arc(0x60, 0.0, Math.PI / 2) },
                // Counterclockwise from 3pi/2 across angle zero to 0: a quarter turn as well.
                { 0x61, Arc(0x61, 3 * Math.PI / 2, 0.0) },
            });

            ObjectLoader pool = drawing.GetObjectTable();
            Polyline2d polyline = Assert.IsType<Polyline2d>(pool.GetEntity(0x50));
            Assert.True(polyline.IsClosed);
            Assert.Equal(4.5, polyline.Elevation);
            Assert.Equal(new ulong[] { 0x51, 0x52 }, polyline.Vertices.Select(v => v.UniqueId));
            Assert.Equal(0.5, polyline.Vertices[0].Bulge);
            Assert.Equal(10.0, polyline.Vertices[1].Point.X);
            // The first vertex's negative start width gives both of its widths, so all widths match.
            Assert.True(polyline.HasConstantWidth);
            Assert.Equal(2.0, polyline.ConstantWidth);

            Arc arc = Assert.IsType<Arc>(pool.GetEntity(0x60));
            Assert.Equal(2.0, arc.Radius);
            Assert.Equal(Math.PI / 2, arc.TotalAngle);
            Assert.Equal(Math.PI, arc.ArcLength);
            Assert.Equal(3.0, arc.StartPoint.X);
            Assert.Equal(1.0, arc.StartPoint.Y);
            Assert.Equal(1.0, arc.EndPoint.X, 12);
            Assert.Equal(3.0, arc.EndPoint.Y);
            Arc acrossZero = Assert.IsType<Arc>(pool.GetEntity(0x61));
            Assert.Equal(Math.PI / 2, acrossZero.TotalAngle, 12);
            Assert.Equal(Math.PI, acrossZero.ArcLength, 12);
        }

        [Fact]
        public void TextReadsTheFieldsItsFlagsKeepAndInsertNamesItsBlock()
        {
            Drawing drawing = TestDrawing.ReadTables(new TestDrawing.Header(), new Dictionary<ulong, byte[]>
            {
                // TEXT (type 1). Data flags 1 | 4 | 16 | 128 leave out the elevation, oblique
                // angle, width factor and vertical alignment; the alignment point is stored as
                // deltas from the insertion point.
                { 0x40, Entity(1, 0x40, s =>
                    {
                        s.WriteByte(1 | 4 | 16 | 128);
                        s.WritePoint2dRaw(new Point2d(2, 3));
                        s.WriteDoubleDelta(5.0, 2.0);
                        s.WriteDoubleDelta(3.0, 3.0);
                        s.WriteOptionalUnitZ(new Point3d(0, 0, 1));
                        s.WriteOptionalDouble(0.0);         // thickness
                        s.WriteDouble(0.5);                 // rotation
                        s.WriteDouble(2.5);                 // height
                        s.WriteLengthPrefixedString("Room 101");
                        s.WriteCompactSmallInt(4);          // generation: upside down
                        s.WriteCompactSmallInt(1);          // horizontal alignment
                    }) },
                // INSERT (type 7): scale code 0 stores x, then y and z as deltas from it.
                { 0x41, Entity(7, 0x41, s =>
                    {
                        s.WritePoint3dDouble(new Point3d(10, 20, 0));
                        s.WriteTwoBits(0);
                        s.WriteDouble(2.0);
                        s.WriteDoubleDelta(3.0, 2.0);
                        s.WriteDoubleDelta(2.0, 2.0);
                        s.WriteDoubleTagged(0.25);          // rotation
                        s.WritePoint3dDouble(new Point3d(0, 0, 1));
                        s.WriteOneBit(0);                   // no attributes
                    }, s => TestDrawing.Handle(s, 0x20, 5)) },
                { 0x20, TestDrawing.BlockRecord(0x20, "DOOR", new Point3d(1, 0, 0), string.Empty, false, 0, 0, 0) },
            });

            ObjectLoader pool = drawing.GetObjectTable();
            Text text = Assert.IsType<Text>(pool.GetEntity(0x40));
            Assert.Equal("Room 101", text.TextString);
            Assert.Equal(2.0, text.InsertionPoint.X);
            Assert.Equal(0.0, text.InsertionPoint.Z);
            Assert.Equal(5.0, text.TextAlignmentPoint.X);
            Assert.Equal(3.0, text.TextAlignmentPoint.Y);
            Assert.Equal(0.5, text.Rotation);
            Assert.Equal(2.5, text.Height);
            Assert.Equal(1.0, text.ScaleFactor);
            Assert.Equal(0.0, text.ObliqueAngle);
            Assert.True(text.IsUpsideDown);
            Assert.False(text.IsBackward);
            Assert.Equal((HorizontalAlignment)1, text.HorizontalAlignment);

            BlockReference insert = Assert.IsType<BlockReference>(pool.GetEntity(0x41));
            Assert.Equal(10.0, insert.InsertionPoint.X);
            Assert.Equal(2.0, insert.XScaleFactor);
            Assert.Equal(3.0, insert.YScaleFactor);
            Assert.Equal(2.0, insert.ZScaleFactor);
            Assert.Equal(0.25, insert.Rotation);
            Assert.False(insert.HasAttributes);
            Assert.Equal("DOOR", insert.Name);
            Assert.Equal(1.0, insert.Block.Origin.X);
        }

        [Fact]
        public void TwoLineAngularDimensionReadsTheCommonDimensionDataThenItsPoints()
        {
            Drawing drawing = TestDrawing.ReadTables(new TestDrawing.Header(), new Dictionary<ulong, byte[]>
            {
                { 0x70, Entity(24, 0x70, s =>
                    {
                        s.WritePoint3dDouble(new Point3d(0, 0, 1));     // normal
                        s.WritePoint2dRaw(new Point2d(3, 3));           // text midpoint
                        s.WriteDoubleTagged(0.0);           // elevation
                        s.WriteByte(0);
                        s.WriteLengthPrefixedString("<>deg");
                        for (int i = 0; i < 6; i++) s.WriteDoubleTagged(i == 2 || i == 3 || i == 4 ? 1.0 : 0.0);
                        s.WriteCompactSmallInt(5);          // attachment point
                        s.WriteCompactSmallInt(1);          // line spacing style
                        s.WriteDoubleTagged(1.0);
                        s.WriteDoubleTagged(Math.PI / 4);   // measurement
                        s.WritePoint2dRaw(new Point2d(0, 0));
                        s.WritePoint2dRaw(new Point2d(4, 4));           // arc point
                        s.WritePoint3dDouble(new Point3d(0, 0, 0));
                        s.WritePoint3dDouble(new Point3d(5, 0, 0));
                        s.WritePoint3dDouble(new Point3d(0, 1, 0));
                        s.WritePoint3dDouble(new Point3d(5, 5, 0));
                    }, s =>
                    {
                        TestDrawing.Handle(s, 0x03, 5);     // dim style
                        TestDrawing.Handle(s, 0x21, 5);     // anonymous block
                    }) },
            });

            TwoLineAngularDimension dimension = Assert.IsType<TwoLineAngularDimension>(drawing.GetObjectTable().GetEntity(0x70));
            Assert.Equal("<>deg", dimension.TextOverride);
            Assert.Equal(3.0, dimension.TextMidpoint.X);
            Assert.Equal(Math.PI / 4, dimension.Measurement);
            Assert.Equal(1.0, dimension.BlockZScaleFactor);
            Assert.Equal((AttachmentPoint)5, dimension.AttachmentPoint);
            Assert.Equal(4.0, dimension.ArcPoint.Y);
            Assert.Equal(5.0, dimension.ExtensionLine1EndPoint.X);
            Assert.Equal(1.0, dimension.ExtensionLine2StartPoint.Y);
            Assert.Equal(5.0, dimension.ExtensionLine2EndPoint.Y);
            Assert.False(dimension.HasOverrides);
        }

        [Fact]
        public void HatchReadsItsLinePathSeedsAndBoundaryObjects()
        {
            Drawing drawing = TestDrawing.ReadTables(new TestDrawing.Header(), new Dictionary<ulong, byte[]>
            {
                // HATCH (type 78), solid, so no pattern data follows the pattern type. The value
                // after a path's segments is its count of boundary handles.
                { 0x80, Entity(78, 0x80, s =>
                    {
                        s.WriteDoubleTagged(1.5);           // elevation
                        s.WritePoint3dDouble(new Point3d(0, 0, 1));
                        s.WriteLengthPrefixedString("SOLID");
                        s.WriteOneBit(1);                   // solid
                        s.WriteOneBit(1);                   // associative
                        s.WriteSmallTagged(1);              // paths
                        s.WriteSmallTagged(1);              // path flags: edges, no pixel size
                        s.WriteSmallTagged(3);
                        foreach (var edge in new[] { (0, 0, 4, 0), (4, 0, 4, 3), (4, 3, 0, 0) })
                        {
                            s.WriteByte(1);                 // line
                            s.WritePoint2dRaw(new Point2d(edge.Item1, edge.Item2));
                            s.WritePoint2dRaw(new Point2d(edge.Item3, edge.Item4));
                        }
                        s.WriteSmallTagged(1);              // boundary handles
                        s.WriteCompactSmallInt(0);          // style
                        s.WriteCompactSmallInt(1);          // pattern type
                        s.WriteSmallTagged(1);              // seed points
                        s.WritePoint2dRaw(new Point2d(2, 1));
                    }, s => TestDrawing.Handle(s, 0x81, 4)) },
                { 0x81, XLine(0x81, new Point3d(0, 0, 0), new Point3d(1, 0, 0)) },
            });

            Hatch hatch = Assert.IsType<Hatch>(drawing.GetObjectTable().GetEntity(0x80));
            Assert.Equal("SOLID", hatch.PatternName);
            Assert.True(hatch.IsSolid);
            Assert.True(hatch.IsAssociative);
            Assert.Equal(1, hatch.Paths.Count);
            HatchPathSegmentList segments = hatch.Paths[0].Segments;
            Assert.Equal(3, segments.Count);
            HatchLineSegment last = Assert.IsType<HatchLineSegment>(segments[2]);
            Assert.Equal(4.0, last.StartPoint.X);
            Assert.Equal(3.0, last.StartPoint.Y);
            Assert.Equal(1.5, last.EndPoint.Z);
            Assert.Equal(0.0, hatch.PatternScale);
            Assert.Equal(2.0, hatch.SeedPoints[0].X);
            Assert.Equal(0x81UL, Assert.IsType<XLine>(hatch.Paths[0].BoundryObjects[0]).UniqueId);
        }

        [Fact]
        public void PaperSpaceViewportResolvesItsFrozenLayersByName()
        {
            Drawing drawing = TestDrawing.ReadTables(new TestDrawing.Header(), new Dictionary<ulong, byte[]>
            {
                { 0x10, TestDrawing.Layer(0x10, "Hidden", 0, 7) },
                // VIEWPORT (type 34) as PsViewport.ReadR15 reads it, with one frozen layer.
                { 0x90, Entity(34, 0x90, s =>
                    {
                        s.WritePoint3dDouble(new Point3d(100, 50, 0));  // center
                        s.WriteDoubleTagged(200.0);         // width
                        s.WriteDoubleTagged(80.0);          // height
                        s.WritePoint3dDouble(new Point3d(0, 0, 0));     // view target
                        s.WritePoint3dDouble(new Point3d(0, 0, 1));     // view direction
                        s.WriteDoubleTagged(0.0);           // twist
                        s.WriteDoubleTagged(40.0);          // view height
                        for (int i = 0; i < 4; i++) s.WriteDoubleTagged(0.0);  // lens .. snap angle
                        for (int i = 0; i < 4; i++) s.WritePoint2dRaw(new Point2d(10, 10));
                        s.WriteCompactSmallInt(1000);       // circle zoom
                        s.WriteSmallTagged(1);              // frozen layers
                        s.WriteSmallTagged(32 | 131072);    // status: UCS icon on, viewport off
                        s.WriteLengthPrefixedString(string.Empty);
                        s.WriteByte(0);                     // render mode
                        s.WriteOneBit(0);
                        s.WriteOneBit(1);                   // UCS per viewport
                        for (int i = 0; i < 3; i++) s.WritePoint3dDouble(new Point3d());
                        s.WriteDoubleTagged(0.0);           // UCS elevation
                        s.WriteCompactSmallInt(0);          // not orthographic
                    }, s =>
                    {
                        // The frozen layer, then the clip boundary, a skipped handle, the named
                        // UCS and the base UCS.
                        TestDrawing.Handle(s, 0x10, 5);
                        for (int i = 0; i < 4; i++) TestDrawing.Handle(s, 0, 5);
                    }) },
            });
            PsViewport viewport = Assert.IsType<PsViewport>(drawing.GetObjectTable().GetEntity(0x90));
            Assert.Equal(100.0, viewport.Center.X);
            Assert.Equal(200.0, viewport.Width);
            Assert.Equal(2.0, viewport.CustomScale);
            Assert.Equal(1000, viewport.ArcSmoothness);
            Assert.False(viewport.IsViewportOn);
            Assert.True(viewport.IsUCSIconOn);
            Assert.True(viewport.IsUCSPerViewport);
            Assert.False(viewport.IsClipped);
            Assert.Equal(UCSType.Unnamed, viewport.UCSType);
            Assert.Equal(BaseUCSType.None, viewport.BaseUCSType);
            Assert.Equal(new[] { "Hidden" }, viewport.FrozenLayers.Select(l => l.Name));
        }

        [Fact]
        public void XLineKeepsItsPointAndDirectionAndXRecordItsDataBytes()
        {
            Drawing drawing = TestDrawing.ReadTables(new TestDrawing.Header(), new Dictionary<ulong, byte[]>
            {
                { 0xA0, XLine(0xA0, new Point3d(1, 2, 3), new Point3d(0, 1, 0)) },
                // XRECORD (type 79): reactors, the data's byte count and bytes, the cloning flag;
                // then the owner and extension dictionary handles.
                { 0xA1, TestDrawing.ObjectWithHandleStream(79, 0xA1, s =>
                    {
                        s.WriteSmallTagged(0);
                        s.WriteSmallTagged(4);
                        s.WriteBytes(new byte[] { 70, 0, 9, 0 });
                        s.WriteCompactSmallInt(1);
                    }, s =>
                    {
                        TestDrawing.Handle(s, TestDrawing.NamedObjects, 4);
                        TestDrawing.Handle(s, 0, 3);
                    }) },
            });

            ObjectLoader pool = drawing.GetObjectTable();
            XLine xline = Assert.IsType<XLine>(pool.GetEntity(0xA0));
            Assert.Equal(3.0, xline.BasePoint.Z);
            Assert.Equal(1.0, xline.DirectionVector.Y);
            XRecord record = Assert.IsType<XRecord>(pool.GetObject(0xA1));
            Assert.Equal(new byte[] { 70, 0, 9, 0 }, record.Data);
            Assert.Equal(1, record.CloningFlag);
            Assert.False(record.HasExtensionDictionary);
        }
    }
}
