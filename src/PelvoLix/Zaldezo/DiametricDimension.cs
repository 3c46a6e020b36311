/*
 * Reads a diameter dimension entity from its raw record bytes: two defining points and a leader
 * length, on top of the shared entity and dimension data. ReadFromBytes picks a layout by file
 * version. Each reader parses the common entity fields, then the versioned dimension fields, then
 * this type's three values, and finally moves to the handle area to read references. From R21 on,
 * the text override sits in a separate string area and is read from there before the handles.
 */
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
    /// <summary>
    /// A Diametric Dimension.
    /// </summary>
    public class DiametricDimension : Dimension
    {
        #region private fields

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point3d firstPoint;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point3d secondPoint;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double leaderLength;

        #endregion

        #region internal constructors

        /// <summary>
        /// Sets objectKind so that code working from the base class can tell this entity apart from
        /// other dimensions.
        /// </summary>
        internal DiametricDimension(Drawing drawingObject)
            : base(drawingObject)
        {
            this.objectKind = ObjectType.DiametricDimension;
        }

        #endregion

        /// <summary>
        ///  Gets the first definining point of the diameter
        /// </summary>
        public Point3d FirstPoint
        {
            get { return this.firstPoint; }
        }

        /// <summary>
        ///  Gets the second definining point of the diameter
        /// </summary>
        public Point3d SecondPoint
        {
            get { return this.secondPoint; }
        }

        /// <summary>
        /// Gets the length of the Leader line
        /// </summary>
        public double LeaderLength
        {
            get { return this.leaderLength; }
        }

        /// <summary>
        /// R15 and R18 share one layout, and R24 and R27 share another. Any other version falls
        /// through, leaving every field at its previous value.
        /// </summary>
        internal override void ReadFromBytes(byte[] data, FileVersion versionNo)
        {
            if (versionNo == FileVersion.R15)
            {
                ReadR15(data);
            }
            else if (versionNo == FileVersion.R18)
            {
                ReadR15(data);
            }
            else if (versionNo == FileVersion.R21)
            {
                this.ReadR21(data);
            }
            else if (versionNo == FileVersion.R24)
            {
                ReadR24(data);
            }
            else if (versionNo == FileVersion.R27)
            {
                ReadR24(data);
            }
        }

        private void ReadR15(byte[] data)
        {
            BitStream dwgReader = new BitStream(data);

            int bitSize;
            int headerLength;
            // headerLength receives the length reported for the size prefix. Together with bitSize
            // it lets SeekBitPosition locate where the handle references begin.
            dwgReader.ReadCompactInt32WithLength(out headerLength);
            dwgReader.ReadCompactSmallInt();
            bitSize = dwgReader.ReadInt32();

            // The order matters: the entity fields, then the dimension fields, then this type's
            // values all come from one bit stream. Reordering these calls would misread everything
            // after them.
            ReadEntity(dwgReader);
            ReadVersionedData(dwgReader);

            this.firstPoint = dwgReader.ReadPoint3dDouble();
            this.secondPoint = dwgReader.ReadPoint3dDouble();
            this.leaderLength = dwgReader.ReadDoubleTagged();

            // Replaces the reader with a new one positioned at the handle area. The handle reads
            // depend on starting there, not where the data reads stopped.
            dwgReader = SeekBitPosition(bitSize, headerLength, data);
            ReadHandles(dwgReader);
            ReadObjectHandles(dwgReader);
        }

        private void ReadR21(byte[] data)
        {
            BitStream dwgReader = new BitStream(data);

            int bitSize;
            int headerLength;
            dwgReader.ReadCompactInt32WithLength(out headerLength);
            dwgReader.ReadCompactSmallInt();
            bitSize = dwgReader.ReadInt32();

            ReadEntity(dwgReader);
            ReadVersionedData(dwgReader);

            this.firstPoint = dwgReader.ReadPoint3dDouble();
            this.secondPoint = dwgReader.ReadPoint3dDouble();
            this.leaderLength = dwgReader.ReadDoubleTagged();

            // Unlike R15, the text override is stored in the string area located by
            // SeekRecordStart, and it is read as a wide string.
            dwgReader = SeekRecordStart(bitSize, headerLength, data);
            this.textOverride = dwgReader.ReadStringWide();

            dwgReader = SeekBitPosition(bitSize, headerLength, data);
            ReadHandles(dwgReader);
            ReadObjectHandles(dwgReader);
        }

        private void ReadR24(byte[] data)
        {
            BitStream dwgReader = new BitStream(data);

            int sizeInBytes, sizeLength;
            sizeInBytes = dwgReader.ReadCompactInt32WithLength(out sizeLength);
            int handleSizeLength;
            // In these versions the header carries the handle stream size, and bitSize is derived
            // from it. For example, a 40-byte record with a 64-bit handle stream gives bitSize
            // 40*8-64 = 256, and headerLength is the sum of the lengths that both prefix reads
            // report.
            int handleStreamBits = (int)dwgReader.ReadVarUInt64WithLength(out handleSizeLength);
            int headerLength = sizeLength + handleSizeLength;
            int bitSize = sizeInBytes * 8 - handleStreamBits;

            // Consumes a tagged value that is not kept, so that ReadEntity starts at the right
            // position.
            dwgReader.ReadTaggedInt();
            ReadEntity(dwgReader);
            ReadVersionedData(dwgReader);

            this.firstPoint = dwgReader.ReadPoint3dDouble();
            this.secondPoint = dwgReader.ReadPoint3dDouble();
            this.leaderLength = dwgReader.ReadDoubleTagged();

            // The string area is read first, and a second seek then reaches the handles. Both
            // seeks use the same bitSize and headerLength computed above.
            dwgReader = SeekRecordStart(bitSize, headerLength, data);
            this.textOverride = dwgReader.ReadStringWide();
            dwgReader = SeekBitPosition(bitSize, headerLength, data);
            ReadHandles(dwgReader);
            ReadObjectHandles(dwgReader);
        }
    }
}
