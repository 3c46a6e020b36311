using System;
using System.IO;
using System.Text;
using PelvoLix.Zaldezo.Exceptions;
using Xunit;

namespace PelvoLix.Zaldezo.Tests
{
    public class DrawingCoreTests
    {
        /// <summary>
        /// Small DWG files built in code. The headers carry no section records, so the readers stay
        /// off RecordFile's section naming, which goes through StringLookup.
        /// </summary>
        internal static class TestFiles
        {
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

                byte[] file = new byte[header.Length + sectionMapPage.Length + pageMapPage.Length];
                header.CopyTo(file, 0);
                sectionMapPage.CopyTo(file, header.Length);
                pageMapPage.CopyTo(file, header.Length + sectionMapPage.Length);
                return file;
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
            /// An R15 header-variables section: 16-byte sentinel, RL size, the body, CRC-16 (seed
            /// 0xC0C1) over size and body.
            /// </summary>
            internal static byte[] HeaderVariables()
            {
                BitStream body = new BitStream();
                body.StartWriting();
                for (int i = 0; i < 4; i++) body.WriteDoubleTagged(0.0);
                for (int i = 0; i < 4; i++) body.WriteLengthPrefixedString(string.Empty);
                body.WriteSmallTagged(0);
                body.WriteSmallTagged(0);
                body.WriteByte(0);      // a null handle
                body.WriteOneBit(1);    // DIMASO
                body.WriteOneBit(0);    // DIMSHO
                body.WriteOneBit(0);    // PLINEGEN
                body.WriteOneBit(1);    // ORTHOMODE
                for (int i = 0; i < 16; i++) body.WriteOneBit(0);
                body.WriteCompactSmallInt(1);   // PROXYGRAPHICS
                body.WriteCompactSmallInt(3);   // TREEDEPTH
                body.WriteCompactSmallInt(4);   // LUNITS
                body.WriteBytes(new byte[3000]);
                byte[] bytes = body.FinishWriting();

                byte[] section = new byte[16 + 4 + bytes.Length + 2];
                BitConverter.GetBytes(bytes.Length).CopyTo(section, 16);
                bytes.CopyTo(section, 20);
                int crc = new Crc16Calculator(section, 16L, bytes.Length + 4, 0xC0C1).ComputeSum();
                BitConverter.GetBytes((ushort)crc).CopyTo(section, 20 + bytes.Length);
                return section;
            }
        }

        [Fact]
        public void DrawingInformationReadsTheR15FileHeader()
        {
            DrawingCore core = new Drawing().GetCore();
            string path = TestFiles.Write(TestFiles.R15(new byte[0]));
            core.dwgSetFilePath(path);
            DrawingInformation info = core.dwgGetDrawingInformation();
            core.dwgGetFileData().CloseStream();
            File.Delete(path);

            Assert.Equal(FileVersion.R15, info.FormatVersion);
            Assert.Equal(6, info.FormatMaintVersion);
            Assert.Equal(23, info.AcadVersion);
            Assert.Equal(4, info.AcadMaintVersion);
            Assert.Equal(30, ((HeaderR15)core.dwgGetHeaderVariables()).GetCodePage());
            Assert.Equal(0x1234, ((HeaderR15)core.dwgGetHeaderVariables()).GetPreviewAddress());
        }

        [Fact]
        public void DrawingInformationReadsTheR18FileHeaderThroughTheContainer()
        {
            DrawingCore core = new Drawing().GetCore();
            core.SetIntegrityCheckLevel(IntegrityCheckLevel.None);
            string path = TestFiles.Write(TestFiles.R18());
            core.dwgSetFilePath(path);
            DrawingInformation info = core.dwgGetDrawingInformation();
            core.dwgGetFileData().CloseStream();
            File.Delete(path);

            Assert.Equal(FileVersion.R18, info.FormatVersion);
            Assert.Equal(25, info.FormatMaintVersion);
            Assert.Equal(1, info.AcadMaintVersion);
            Assert.Equal(0x500, ((HeaderLegacy)core.dwgGetHeaderVariables()).GetSummaryInfoAddress());
        }

        [Fact]
        public void UnknownVersionStringIsInvalid()
        {
            byte[] file = TestFiles.R15(new byte[0]);
            Encoding.ASCII.GetBytes("AC1009").CopyTo(file, 0);
            DrawingCore core = new Drawing().GetCore();
            string path = TestFiles.Write(file);
            core.dwgSetFilePath(path);
            DrawingInformation info = core.dwgGetDrawingInformation();
            core.dwgGetFileData().CloseStream();
            File.Delete(path);

            Assert.Equal(FileVersion.Invalid, info.FormatVersion);
            Assert.Null(core.dwgGetHeaderVariables());
        }

        [Fact]
        public void HeaderVariablesAreReadFromABitStreamSection()
        {
            DrawingDocument document = new DrawingDocument(TestFiles.HeaderVariables(), FileVersion.R15, 0, IntegrityCheckLevel.Deep);

            Assert.Equal(1, document.DimAso);
            Assert.Equal(0, document.DimSho);
            Assert.Equal(1, document.OrthoMode);
            Assert.Equal(3, document.TreeDepth);
            Assert.Equal(4, document.LUnits);
        }

        [Fact]
        public void WithoutIntegrityChecksABadCrcIsNotChecked()
        {
            // With Deep the mismatch throws FileCorruptException, whose message comes from
            // StringLookup; with None the CRC is never compared.
            byte[] section = TestFiles.HeaderVariables();
            section[section.Length - 1] ^= 0xFF;
            section[0] = 0x55;
            DrawingDocument document = new DrawingDocument(section, FileVersion.R15, 0, IntegrityCheckLevel.None);

            Assert.Equal(4, document.LUnits);
        }

        [Fact]
        public void ObjectBytesByHandleComeThroughTheObjectMap()
        {
            // Objects at absolute offsets 90 and 100 (R15): MS size, data, CRC.
            byte[] tail = new byte[30];
            new byte[] { 3, 0, 0xAA, 0xBB, 0xCC, 0x11, 0x22 }.CopyTo(tail, 90 - 81);
            new byte[] { 2, 0, 0xDD, 0xEE, 0x33, 0x44 }.CopyTo(tail, 100 - 81);
            // One map section (big-endian size 7, counting itself): handle +1 at offset +90
            // (signed MC 0xDA 0x00), handle +4 at offset +10; a CRC; then the closing size 2.
            byte[] map = { 0, 7, 0x01, 0xDA, 0x00, 0x04, 0x0A, 0, 0, 0, 2 };

            DrawingCore core = new Drawing().GetCore();
            core.SetIntegrityCheckLevel(IntegrityCheckLevel.None);
            string path = TestFiles.Write(TestFiles.R15(tail));
            core.dwgSetFilePath(path);
            core.dwgGetDrawingInformation();
            core.ReadObjects(map);
            core.dwgGetFileData().CloseStream();
            File.Delete(path);

            Assert.Equal(new byte[] { 3, 0, 0xAA, 0xBB, 0xCC, 0x11, 0x22 }, core.dwgGetSectionMap().GetChunkData(1));
            Assert.Equal(new byte[] { 2, 0, 0xDD, 0xEE, 0x33, 0x44 }, core.dwgGetSectionMap().GetChunkData(5));
            Assert.Null(core.dwgGetSectionMap().GetChunkData(2));
        }

        [Fact]
        public void PublicReadEntryPointsThrowTrialExpired()
        {
            string path = TestFiles.Write(TestFiles.R15(new byte[0]));
            Assert.Throws<TrialExpired>(() => new Drawing().Read(path));
            Assert.Throws<TrialExpired>(() => new Drawing().ReadDrawingInformation(path));
            File.Delete(path);
        }
    }
}
