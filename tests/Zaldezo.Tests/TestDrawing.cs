using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace PelvoLix.Zaldezo.Tests
{
    /// <summary>
    /// Small DWG files built in code. The file headers carry no section locator records, so the
    /// readers stay off RecordFile's section naming, which goes through StringLookup; the header
    /// variables, classes and object map are handed to DrawingCore.ReadSections directly, the
    /// step Read runs after that naming.
    /// </summary>
    internal static class TestDrawing
    {
        /// <summary>
        /// The header variables the tests set; every other one is written as zero or empty.
        /// </summary>
        internal sealed class Header
        {
            public int DimAso, OrthoMode, TreeDepth, LUnits;
            public ulong CurrentLayer, CurrentTextStyle, CurrentLinetype;
            public ulong BlockControl, LayerControl, StyleControl, LineTypeControl, ViewControl, UcsControl,
                VportControl, AppIdControl, DimStyleControl, GroupDictionary, MlineStyleDictionary,
                NamedObjectsDictionary, LayoutsDictionary;
        }

        internal static string Write(byte[] bytes)
        {
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, bytes);
            return path;
        }

        /// <summary>R15: 81-byte header with no section locator records, then any extra bytes.</summary>
        internal static byte[] R15(byte[] tail)
        {
            byte[] file = new byte[81 + tail.Length];
            Encoding.ASCII.GetBytes("AC1015").CopyTo(file, 0);
            file[0x0B] = 6;
            BitConverter.GetBytes(0x1234).CopyTo(file, 0x0D);
            file[0x11] = 23;
            file[0x12] = 4;
            BitConverter.GetBytes((short)30).CopyTo(file, 0x13);
            tail.CopyTo(file, 81);
            return file;
        }

        /// <summary>
        /// R18: the 0x80-byte header, the scrambled 0x6C-byte header at 0x80, an empty section
        /// map as page 1 at 0x100, and the page map right after it.
        /// </summary>
        internal static byte[] R18()
        {
            byte[] header = new byte[0x100];
            Encoding.ASCII.GetBytes("AC1018").CopyTo(header, 0);
            header[0x0B] = 25;
            header[0x11] = 25;
            header[0x12] = 1;
            BitConverter.GetBytes((short)30).CopyTo(header, 0x13);
            BitConverter.GetBytes(0x500).CopyTo(header, 0x20);
            BitConverter.GetBytes(0x80).CopyTo(header, 0x28);

            byte[] sectionMapPage = SystemPage(0x4163003B, new byte[20]);
            byte[] pageMap = new byte[8];
            BitConverter.GetBytes(1).CopyTo(pageMap, 0);
            BitConverter.GetBytes(sectionMapPage.Length).CopyTo(pageMap, 4);
            byte[] pageMapPage = SystemPage(0x41630E3B, pageMap);

            byte[] profile = new byte[0x6C];
            BitConverter.GetBytes(1).CopyTo(profile, 64);
            BitConverter.GetBytes((long)sectionMapPage.Length).CopyTo(profile, 84);
            BitConverter.GetBytes(1).CopyTo(profile, 92);
            new Scrambler().XorWithSequence(profile, 1, 0x6C);
            profile.CopyTo(header, 0x80);

            return header.Concat(sectionMapPage).Concat(pageMapPage).ToArray();
        }

        static byte[] SystemPage(int type, byte[] data)
        {
            // LZ77 as one literal run: the length byte holds n - 3 (or 0, then n - 18), and
            // 0x11 0x00 0x00 ends the stream.
            byte[] compressed = new byte[(data.Length > 18 ? 2 : 1) + data.Length + 3];
            if (data.Length > 18) compressed[1] = (byte)(data.Length - 18);
            else compressed[0] = (byte)(data.Length - 3);
            data.CopyTo(compressed, data.Length > 18 ? 2 : 1);
            compressed[compressed.Length - 3] = 0x11;
            byte[] page = new byte[20 + compressed.Length];
            BitConverter.GetBytes(type).CopyTo(page, 0);
            BitConverter.GetBytes(data.Length).CopyTo(page, 4);
            BitConverter.GetBytes(compressed.Length).CopyTo(page, 8);
            BitConverter.GetBytes(2).CopyTo(page, 12);
            compressed.CopyTo(page, 20);
            return page;
        }

        /// <summary>
        /// An R15 section as DrawingDocument and Classes read it: 16-byte sentinel, RL size, the
        /// body, CRC-16 (seed 0xC0C1) over size and body.
        /// </summary>
        static byte[] Section(byte[] body)
        {
            byte[] section = new byte[16 + 4 + body.Length + 2];
            BitConverter.GetBytes(body.Length).CopyTo(section, 16);
            body.CopyTo(section, 20);
            int crc = new Crc16Calculator(section, 16L, body.Length + 4, 0xC0C1).ComputeSum();
            BitConverter.GetBytes((ushort)crc).CopyTo(section, 20 + body.Length);
            return section;
        }

        /// <summary>A handle reference: 4-bit code, 4-bit byte count, the bytes high first.</summary>
        internal static void Handle(BitStream s, ulong value, int code = 0)
        {
            CompactInteger handle = new CompactInteger();
            handle.SetWidth(code);
            handle.SetValue(value);
            handle.WriteValue(s);
        }

        /// <summary>The R15 header-variables section, field by field as DrawingDocument.Process15 reads it.</summary>
        internal static byte[] HeaderVariables(Header h)
        {
            BitStream s = new BitStream();
            s.StartWriting();
            Action<int, Action> times = (n, write) => { for (int i = 0; i < n; i++) write(); };
            Action bd = () => s.WriteDoubleTagged(0.0);
            Action bs = () => s.WriteCompactSmallInt(0);
            Action bit = () => s.WriteOneBit(0);
            Action tv = () => s.WriteLengthPrefixedString(string.Empty);
            Action nullHandle = () => Handle(s, 0);
            Action point3 = () => times(3, bd);
            Action point2 = () => { s.WriteDouble(0.0); s.WriteDouble(0.0); };

            times(4, bd);
            times(4, tv);
            s.WriteSmallTagged(0);
            s.WriteSmallTagged(0);
            nullHandle();                       // viewport entity header
            s.WriteOneBit(h.DimAso);
            bit();                              // DIMSHO
            bit();                              // PLINEGEN
            s.WriteOneBit(h.OrthoMode);
            times(16, bit);                     // REGENMODE .. PELLIPSE
            bs();                               // PROXYGRAPHICS
            s.WriteCompactSmallInt(h.TreeDepth);
            s.WriteCompactSmallInt(h.LUnits);
            times(24, bs);                      // LUPREC .. TEXTQLTY
            times(21, bd);                      // LTSCALE .. CELTSCALE
            tv();                               // MENU
            times(8, () => s.WriteSmallTagged(0));  // TDCREATE .. TDUSRTIMER
            bs();                               // CECOLOR
            nullHandle();                       // HANDSEED
            Handle(s, h.CurrentLayer, 5);
            Handle(s, h.CurrentTextStyle, 5);
            Handle(s, h.CurrentLinetype, 5);
            nullHandle();                       // DIMSTYLE
            nullHandle();                       // CMLSTYLE
            bd();                               // PSVPSCALE
            times(3, point3);                   // PINSBASE, PEXTMIN, PEXTMAX
            times(2, point2);                   // PLIMMIN, PLIMMAX
            bd();                               // PELEVATION
            times(3, point3);                   // PUCSORG, PUCSXDIR, PUCSYDIR
            nullHandle();                       // PUCSNAME
            nullHandle();                       // PUCSORTHOREF
            bs();                               // PUCSORTHOVIEW
            nullHandle();                       // PUCSBASE
            times(6, point3);                   // PUCSORGTOP .. PUCSORGBACK
            times(3, point3);                   // INSBASE, EXTMIN, EXTMAX
            times(2, point2);                   // LIMMIN, LIMMAX
            bd();                               // ELEVATION
            times(3, point3);                   // UCSORG, UCSXDIR, UCSYDIR
            nullHandle();                       // UCSNAME
            nullHandle();                       // UCSORTHOREF
            bs();                               // UCSORTHOVIEW
            nullHandle();                       // UCSBASE
            times(6, point3);                   // UCSORGTOP .. UCSORGBACK
            times(2, tv);                       // DIMPOST, DIMAPOST
            times(9, bd);                       // DIMSCALE .. DIMTM
            times(6, bit);                      // DIMTOL .. DIMSE2
            times(3, bs);                       // DIMTAD, DIMZIN, DIMAZIN
            times(9, bd);                       // DIMTXT .. DIMALTRND
            bit();                              // DIMALT
            bs();                               // DIMALTD
            times(4, bit);                      // DIMTOFL .. DIMSOXD
            times(3, bs);                       // DIMCLRD, DIMCLRE, DIMCLRT
            times(11, bs);                      // DIMADEC .. DIMJUST
            times(2, bit);                      // DIMSD1, DIMSD2
            times(4, bs);                       // DIMTOLJ .. DIMALTTZ
            bit();                              // DIMUPT
            bs();                               // DIMATFIT
            times(5, nullHandle);               // DIMTXSTY .. DIMBLK2
            times(2, bs);                       // DIMLWD, DIMLWE
            foreach (ulong control in new[] { h.BlockControl, h.LayerControl, h.StyleControl, h.LineTypeControl,
                h.ViewControl, h.UcsControl, h.VportControl, h.AppIdControl, h.DimStyleControl, 0UL,
                h.GroupDictionary, h.MlineStyleDictionary, h.NamedObjectsDictionary })
            {
                Handle(s, control, 3);
            }
            times(2, bs);                       // TSTACKALIGN, TSTACKSIZE
            times(2, tv);                       // HYPERLINKBASE, STYLESHEET
            Handle(s, h.LayoutsDictionary, 5);
            nullHandle();                       // plot settings dictionary
            nullHandle();                       // plot styles dictionary
            s.WriteSmallTagged(0);              // flags
            bs();                               // INSUNITS
            bs();                               // CEPSNTYPE (not 3, so no plot style handle)
            times(2, tv);                       // FINGERPRINTGUID, VERSIONGUID
            times(5, nullHandle);               // paper/model space block records, BYLAYER, BYBLOCK, CONTINUOUS
            return Section(s.FinishWriting());
        }

        /// <summary>
        /// An R15 classes section with one record per class name (numbers from 500), as
        /// Classes.ParseClassesR13AndR15 reads it. That parser always reads at least one record,
        /// so an empty section still holds one.
        /// </summary>
        internal static byte[] Classes(params string[] classNames)
        {
            if (classNames.Length == 0) classNames = new[] { string.Empty };
            BitStream s = new BitStream();
            s.StartWriting();
            for (int i = 0; i < classNames.Length; i++)
            {
                s.WriteCompactSmallInt(500 + i);            // class number
                s.WriteCompactSmallInt(0);                  // proxy flags
                s.WriteLengthPrefixedString(string.Empty);  // application name
                s.WriteLengthPrefixedString(classNames[i]);
                s.WriteLengthPrefixedString(string.Empty);  // DXF name
                s.WriteOneBit(0);                           // was a zombie
                s.WriteCompactSmallInt(499);                // class id: not a shape
            }
            return Section(s.FinishWriting());
        }

        /// <summary>
        /// An R15 object record: MS size, then BS type, RL size in bits, the handle and a zero BS
        /// extended-data size (the common start every reader skips or reads), then the object's
        /// own data, then the CRC. Non-entity objects go on with the BL reactor count. Its handles,
        /// if any, are written in the data.
        /// </summary>
        internal static byte[] Object(int type, ulong handle, Action<BitStream> data)
        {
            return ObjectWithHandleStream(type, handle, data, s => { });
        }

        /// <summary>
        /// A table control object as the R15 control readers read it: reactor count, entry count,
        /// the owner and extension dictionary handles, then one handle per entry.
        /// </summary>
        internal static byte[] Control(int type, ulong handle, params ulong[] entries)
        {
            return Object(type, handle, s =>
            {
                s.WriteSmallTagged(0);
                s.WriteSmallTagged(entries.Length);
                Handle(s, 0, 4);
                Handle(s, 0, 3);
                foreach (ulong entry in entries) Handle(s, entry, 2);
            });
        }

        /// <summary>
        /// A dictionary (type 42) as Dictionary.ReadR15 reads it: reactor count, entry count,
        /// cloning flag, hard-owner byte, the keys, then the owner, extension dictionary and entry
        /// handles.
        /// </summary>
        internal static byte[] Dictionary(ulong handle, params (string Key, ulong Value)[] entries)
        {
            return Object(42, handle, s =>
            {
                s.WriteSmallTagged(0);
                s.WriteSmallTagged(entries.Length);
                s.WriteCompactSmallInt(0);
                s.WriteByte(0);
                foreach (var entry in entries) s.WriteLengthPrefixedString(entry.Key);
                Handle(s, 0, 4);
                Handle(s, 0, 3);
                foreach (var entry in entries) Handle(s, entry.Value, 2);
            });
        }

        /// <summary>
        /// The object map: (handle, absolute offset) pairs in handle order, each as the unsigned
        /// MC handle delta and signed MC offset delta from the previous pair, in one section led
        /// by its big-endian size (counting the size itself) and followed by its big-endian
        /// CRC-16 (seed 0xC0C1); an empty section of size 2 closes the map.
        /// </summary>
        internal static byte[] ObjectMap(IEnumerable<KeyValuePair<ulong, long>> offsets)
        {
            BitStream codec = new BitStream();
            List<byte> section = new List<byte> { 0, 0 };
            ulong handle = 0;
            long offset = 0;
            foreach (KeyValuePair<ulong, long> entry in offsets.OrderBy(e => e.Key))
            {
                section.AddRange(codec.EncodeVarUInt64(entry.Key - handle));
                section.AddRange(codec.EncodeVarInt64(entry.Value - offset));
                handle = entry.Key;
                offset = entry.Value;
            }
            section[0] = (byte)(section.Count >> 8);
            section[1] = (byte)section.Count;
            int crc = new Crc16Calculator(section.ToArray(), 0L, section.Count, 0xC0C1).ComputeSum();
            section.Add((byte)(crc >> 8));
            section.Add((byte)crc);
            section.AddRange(new byte[] { 0, 2 });
            return section.ToArray();
        }

        /// <summary>
        /// A Drawing whose core has read an R15 file holding the given objects, with the header
        /// variables, classes and object map passed to ReadSections (no integrity checks). The
        /// file is closed and deleted again, since the object bytes are then kept by handle.
        /// Tests go on with drawing.readFile() or a pool of their own.
        /// </summary>
        internal static Drawing Open(Header header, IDictionary<ulong, byte[]> objects, byte[] classes = null)
        {
            List<byte> tail = new List<byte>();
            Dictionary<ulong, long> offsets = new Dictionary<ulong, long>();
            foreach (KeyValuePair<ulong, byte[]> entry in objects)
            {
                offsets.Add(entry.Key, 81 + tail.Count);
                tail.AddRange(entry.Value);
            }
            // The map reader looks at 8 bytes from the last object's offset.
            tail.AddRange(new byte[8]);

            Drawing drawing = new Drawing();
            DrawingCore core = drawing.GetCore();
            core.SetIntegrityCheckLevel(IntegrityCheckLevel.None);
            string path = Write(R15(tail.ToArray()));
            core.dwgSetFilePath(path);
            core.dwgGetDrawingInformation();
            core.ReadSections(HeaderVariables(header), classes ?? Classes(), ObjectMap(offsets));
            core.dwgGetFileData().CloseStream();
            File.Delete(path);
            return drawing;
        }

        /// <summary>
        /// An R15 object record for readers that seek to the handle stream: the data stream (type,
        /// RL, handle, extended data, the object's own data) is padded to a byte, the RL holds its
        /// length in bits counted from the type code, and the handle stream follows. Extended data,
        /// when given, takes the place of the zero BS size and ends with its own zero size.
        /// </summary>
        internal static byte[] ObjectWithHandleStream(int type, ulong handle, Action<BitStream> data,
            Action<BitStream> handles, Action<BitStream> extendedData = null)
        {
            Func<int, byte[]> dataStream = bits =>
            {
                BitStream s = new BitStream();
                s.StartWriting();
                s.WriteCompactSmallInt(type);
                s.WriteInt32(bits);
                Handle(s, handle);
                if (extendedData == null) s.WriteCompactSmallInt(0);
                else extendedData(s);
                data(s);
                return s.FinishWriting();
            };
            BitStream handleStream = new BitStream();
            handleStream.StartWriting();
            handles(handleStream);
            byte[] body = dataStream(dataStream(0).Length * 8).Concat(handleStream.FinishWriting()).ToArray();

            byte[] record = new BitStream().EncodeCompactInt32(body.Length).Concat(body).Concat(new byte[2]).ToArray();
            ushort crc = new Crc16Calculator(record, record.Length - 2, 0xC0C1).ComputeSum();
            BitConverter.GetBytes(crc).CopyTo(record, record.Length - 2);
            return record;
        }

        /// <summary>
        /// A table control object for the control readers that seek to the handle stream: reactor
        /// and entry counts in the data stream; owner, extension dictionary and entry handles in the
        /// handle stream.
        /// </summary>
        internal static byte[] ControlWithHandleStream(int type, ulong handle, params ulong[] entries)
        {
            return ObjectWithHandleStream(type, handle, s =>
            {
                s.WriteSmallTagged(0);
                s.WriteSmallTagged(entries.Length);
            }, s =>
            {
                Handle(s, 0, 4);
                Handle(s, 0, 3);
                foreach (ulong entry in entries) Handle(s, entry, 2);
            });
        }

        /// <summary>Name, 64-flag, xref index + 1 and xdep, as every table entry starts.</summary>
        internal static void EntryName(BitStream s, string name)
        {
            s.WriteSmallTagged(0);                      // reactors
            s.WriteLengthPrefixedString(name);
            s.WriteOneBit(0);
            s.WriteCompactSmallInt(0);
            s.WriteOneBit(0);
        }

        /// <summary>A registered app (APPID, type 67) as RegisteredApp.ReadR15 reads it.</summary>
        internal static byte[] RegisteredApp(ulong handle, string name)
        {
            return Object(67, handle, s =>
            {
                EntryName(s, name);
                s.WriteByte(0);
                Handle(s, 9, 4);                // owner
                Handle(s, 0, 3);                // extension dictionary
                Handle(s, 0, 5);
            });
        }

        /// <summary>
        /// A block record (BLOCK_HEADER, type 49) as Block.ReadR13 reads it: the handles after
        /// the extension dictionary are NULL, the BLOCK entity, the first and last entity (for a
        /// block that is no external reference), the ENDBLK entity and the layout.
        /// </summary>
        internal static byte[] BlockRecord(ulong handle, string name, Point3d origin, string description,
            bool hasAttributes, ulong firstEntity, ulong lastEntity, ulong layout)
        {
            return Object(49, handle, s =>
            {
                EntryName(s, name);
                s.WriteOneBit(0);                       // anonymous
                s.WriteOneBit(hasAttributes ? 1 : 0);
                s.WriteOneBit(0);                       // external reference
                s.WriteOneBit(0);                       // overlay
                s.WriteOneBit(0);                       // loaded
                s.WritePoint3dDouble(origin);
                s.WriteLengthPrefixedString(string.Empty);  // xref path
                s.WriteByte(0);                         // no inserts
                s.WriteLengthPrefixedString(description);
                s.WriteSmallTagged(0);                  // preview size
                Handle(s, 0x01, 4);             // owner
                Handle(s, 0, 3);                // extension dictionary
                Handle(s, 0, 5);                // NULL
                Handle(s, handle + 0x100, 3);   // BLOCK entity
                Handle(s, firstEntity, 4);
                Handle(s, lastEntity, 4);
                Handle(s, handle + 0x200, 3);   // ENDBLK entity
                Handle(s, layout, 5);
            });
        }

        /// <summary>
        /// An entity as DrawingEntity.ReadCommonR2k and ReadHandlesR2k read it, with its own
        /// fields in between: owned by the block (mode 0), linked to its neighbours, on a layer,
        /// with plot-style flags 3 so that a plot style handle follows (0 and 1 name the style
        /// through StringLookup). The entity's own handles, if any, follow.
        /// </summary>
        internal static byte[] Entity(int type, ulong handle, int color, ulong owner, ulong previous, ulong next,
            ulong plotStyle, Action<BitStream> data, Action<BitStream> handles = null)
        {
            return ObjectWithHandleStream(type, handle, s =>
            {
                s.WriteOneBit(0);                       // no graphics
                s.WriteTwoBits(0);                      // entity mode: owner handle follows
                s.WriteSmallTagged(0);                  // reactors
                s.WriteOneBit(0);                       // links follow
                s.WriteCompactSmallInt(color);
                s.WriteDoubleTagged(1.0);               // linetype scale
                s.WriteTwoBits(0);                      // linetype flags
                s.WriteTwoBits(3);                      // plot-style flags
                s.WriteCompactSmallInt(0);              // visible
                s.WriteByte(0);                         // lineweight index
                data(s);
            }, s =>
            {
                Handle(s, owner, 4);
                Handle(s, 0, 3);                // extension dictionary
                Handle(s, previous, 4);
                Handle(s, next, 4);
                Handle(s, 0x0F, 5);             // layer
                Handle(s, plotStyle, 5);
                handles?.Invoke(s);
            });
        }

        /// <summary>
        /// A layer (type 51) as Layer.LayerR15 reads it. No extended data: with it, the transparency
        /// lookup goes through StringLookup.
        /// </summary>
        internal static byte[] Layer(ulong handle, string name, int flags, int color)
        {
            return Object(51, handle, s =>
            {
                EntryName(s, name);
                s.WriteCompactSmallInt(flags);
                s.WriteCompactSmallInt(color);
                Handle(s, 2, 4);                // owner
                Handle(s, 0, 3);                // extension dictionary
                Handle(s, 0, 5);                // xref block
                Handle(s, 0, 5);                // plot style
                Handle(s, 0x15, 5);             // linetype
            });
        }

        /// <summary>The named-objects dictionary's handle in the drawings that ReadTables builds.</summary>
        internal const ulong NamedObjects = 0x0C;

        /// <summary>
        /// Opens the drawing and runs readFile. readFile always loads the named-objects dictionary,
        /// so an empty one is added when the objects hold none.
        /// </summary>
        internal static Drawing ReadTables(Header header, System.Collections.Generic.Dictionary<ulong, byte[]> objects)
        {
            header.NamedObjectsDictionary = NamedObjects;
            if (!objects.ContainsKey(NamedObjects)) objects.Add(NamedObjects, Dictionary(NamedObjects));
            Drawing drawing = Open(header, objects);
            drawing.readFile();
            return drawing;
        }
    }
}
