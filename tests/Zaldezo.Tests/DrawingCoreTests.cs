using System;
using System.IO;
using System.Text;
using PelvoLix.Zaldezo.Exceptions;
using Xunit;

namespace PelvoLix.Zaldezo.Tests
{
    public class DrawingCoreTests
    {
        [Fact]
        public void DrawingInformationReadsTheR15FileHeader()
        {
            DrawingCore core = new Drawing().GetCore();
            string path = TestDrawing.Write(TestDrawing.R15(new byte[0]));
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
            string path = TestDrawing.Write(TestDrawing.R18());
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
            byte[] file = TestDrawing.R15(new byte[0]);
            Encoding.ASCII.GetBytes("AC1009").CopyTo(file, 0);
            DrawingCore core = new Drawing().GetCore();
            string path = TestDrawing.Write(file);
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
            DrawingDocument document = new DrawingDocument(TestDrawing.HeaderVariables(new TestDrawing.Header { DimAso = 1, OrthoMode = 1, TreeDepth = 3, LUnits = 4 }), FileVersion.R15, 0, IntegrityCheckLevel.Deep);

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
            byte[] section = TestDrawing.HeaderVariables(new TestDrawing.Header { LUnits = 4 });
            section[section.Length - 1] ^= 0xFF;
            section[0] = 0x55;
            DrawingDocument document = new DrawingDocument(section, FileVersion.R15, 0, IntegrityCheckLevel.None);

            Assert.Equal(4, document.LUnits);
        }

        [Fact]
        public void R21ClassesSectionSizesALongStringStreamInTwoWords()
        {
            string[] names = new string[150];
            for (int i = 0; i < names.Length; i++) names[i] = "CLASS" + i.ToString("D25");
            byte[] section = new Classes(TestDrawing.Classes(names), FileVersion.R15, 0, IntegrityCheckLevel.None).WriteR21Classes();

            // Read back as DrawingDocument finds a string stream: the flag bit ends the data, whose
            // bit size is counted from byte 20; the size words stand before the flag.
            int flag = 160 + BitConverter.ToInt32(section, 20) - 1;
            int low = At(section, flag - 16).ReadUInt16();
            BitStream strings = At(section, flag - 32 - (At(section, flag - 32).ReadUInt16() << 15 | low & 0x7fff));

            Assert.Equal(0x8000, low & 0x8000);
            Assert.Equal(string.Empty, strings.ReadStringWide());
            Assert.Equal(names[0], strings.ReadStringWide());
        }

        static BitStream At(byte[] data, int bit)
        {
            BitStream stream = new BitStream();
            stream.StartReadingAtBit(data, bit);
            return stream;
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
            string path = TestDrawing.Write(TestDrawing.R15(tail));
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
            string path = TestDrawing.Write(TestDrawing.R15(new byte[0]));
            Assert.Throws<TrialExpired>(() => new Drawing().Read(path));
            Assert.Throws<TrialExpired>(() => new Drawing().ReadDrawingInformation(path));
            File.Delete(path);
        }
    }
}
