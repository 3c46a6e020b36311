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
        const ulong NamedObjects = 0x0C;

        static Drawing Read(TestDrawing.Header header, Dictionary<ulong, byte[]> objects)
        {
            header.NamedObjectsDictionary = NamedObjects;
            if (!objects.ContainsKey(NamedObjects)) objects.Add(NamedObjects, TestDrawing.Dictionary(NamedObjects));
            Drawing drawing = TestDrawing.Open(header, objects);
            drawing.readFile();
            return drawing;
        }

        /// <summary>A registered app (APPID, type 67) as RegisteredApp.ReadR15 reads it.</summary>
        static byte[] RegisteredApp(ulong handle, string name)
        {
            return TestDrawing.Object(67, handle, s =>
            {
                s.WriteSmallTagged(0);                  // reactors
                s.WriteLengthPrefixedString(name);
                s.WriteOneBit(0);                       // 64-flag
                s.WriteCompactSmallInt(0);              // xref index + 1
                s.WriteOneBit(0);                       // xdep
                s.WriteByte(0);
                TestDrawing.Handle(s, 1, 4);            // owner
                TestDrawing.Handle(s, 0, 3);            // extension dictionary
                TestDrawing.Handle(s, 0, 5);
            });
        }

        [Fact]
        public void RegisteredAppsAreReadThroughTheirControlAndSortedByName()
        {
            Drawing drawing = Read(new TestDrawing.Header { AppIdControl = 0x09 }, new Dictionary<ulong, byte[]>
            {
                { 0x09, TestDrawing.Control(66, 0x09, 0x11, 0x12) },
                { 0x11, RegisteredApp(0x11, "ZETA") },
                { 0x12, RegisteredApp(0x12, "ALPHA") },
            });

            Assert.Equal(2, drawing.RegisteredApps.Count);
            Assert.Equal("ALPHA", drawing.RegisteredApps[0].Name);
            Assert.Equal(0x12UL, drawing.RegisteredApps[0].UniqueId);
            Assert.Equal("ZETA", drawing.RegisteredApps[1].Name);
            Assert.False(drawing.RegisteredApps[1].HasExtensionDictionary);
            // The control's names by handle, which extended data looks its app names up in.
            Assert.Equal("ZETA", drawing.GetHandleName(0x11));
        }
    }
}
