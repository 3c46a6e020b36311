using System;
using System.Collections.Generic;
using Xunit;

namespace PelvoLix.Zaldezo.Tests
{
    /// <summary>
    /// The pool's rules: ObjectLoader built on a Drawing as readFile builds it, loading from the
    /// object bytes the object map gave by handle.
    /// </summary>
    public class PoolTests
    {
        static ObjectLoader Pool(Dictionary<ulong, byte[]> objects, byte[] classes = null)
        {
            return new ObjectLoader(TestDrawing.Open(new TestDrawing.Header(), objects, classes));
        }

        [Fact]
        public void ALoadedObjectIsCachedAndServedAgain()
        {
            ObjectLoader pool = Pool(new Dictionary<ulong, byte[]> { { 0x0C, TestDrawing.Dictionary(0x0C, ("A", 0x0D)) } });

            DrawingObject first = pool.GetObject(0x0C);

            Assert.Equal(0x0CUL, first.UniqueId);
            Assert.Same(first, pool.GetObject(0x0C));
            Assert.Same(first, pool.GetObjectOfType(0x0C, ObjectType.Dictionary));
        }

        [Fact]
        public void AnObjectOfAnotherTypeThanAskedIsAMismatch()
        {
            ObjectLoader pool = Pool(new Dictionary<ulong, byte[]> { { 0x0C, TestDrawing.Dictionary(0x0C) } });

            Assert.Throws<TypeMismatchException>(() => pool.GetObjectOfType(0x0C, ObjectType.Layer));
        }

        [Fact]
        public void AHandleTheObjectMapLacksIsMissingData()
        {
            ObjectLoader pool = Pool(new Dictionary<ulong, byte[]> { { 0x0C, TestDrawing.Dictionary(0x0C) } });

            Assert.Throws<MissingDataException>(() => pool.GetObject(0x0D));
        }

        // Type codes from 500 select Definitions[code - 500] of the classes section, whose class
        // name is then compared with names from StringLookup, so no in-range class-based code stays
        // on the computed path. What stays on it is the selection itself: a code past the section's
        // definitions fails in the definitions list, before any name is compared.
        [Fact]
        public void AClassBasedTypeCodeIndexesTheClassesSection()
        {
            Drawing drawing = TestDrawing.Open(new TestDrawing.Header(), new Dictionary<ulong, byte[]>
            {
                { 0x20, TestDrawing.Object(502, 0x20, s => s.WriteSmallTagged(0)) },
            }, TestDrawing.Classes("FIRST", "SECOND"));
            ObjectLoader pool = new ObjectLoader(drawing);

            Assert.Equal(2, drawing.GetCore().dwgGetDrawingClasses().Definitions.Count);
            Assert.Throws<ArgumentOutOfRangeException>(() => pool.GetObject(0x20));
        }
    }
}
