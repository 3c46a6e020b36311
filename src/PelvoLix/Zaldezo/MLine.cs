/*
 * Reads a multiline entity from a byte buffer: its scale, justification, base point, normal,
 * closed state and a list of vertices, each carrying one parameter set per line of the multiline.
 * ReadFromBytes picks a reader by file version. Both readers parse the same body and differ only
 * in the header and in how they find the handle stream, from which the style handle is taken. The
 * style object is looked up from that handle on first access to Style.
 */
namespace PelvoLix.Zaldezo
{
    public class MLine : DrawingEntity
    {
        /// <summary>
        /// Filled during reading through the _vertexPool alias, which refers to this same list.
        /// </summary>
        private MLineVertexList _vertices;

        private IEntityPool<MLineVertex> _vertexPool;

        private double _scaleFactor;

        private MLineJustification _justification;

        private Point3d _basePoint;

        private Point3d _normal;

        private bool _isClosed;

        private ulong _styleHandle;

        private MLineStyle _style;

        internal MLine(Drawing parent)
            : base(parent)
        {
            _vertices = new MLineVertexList();
            _vertexPool = _vertices;
            objectKind = ObjectType.MLine;
        }

        public MLineVertexList Vertices
        {
            get
            {
                return _vertices;
            }
        }

        public double ScaleFactor
        {
            get
            {
                return _scaleFactor;
            }
        }

        public MLineJustification Justification
        {
            get
            {
                return _justification;
            }
        }

        public Point3d BasePoint
        {
            get
            {
                return _basePoint;
            }
        }

        public Point3d Normal
        {
            get
            {
                return _normal;
            }
        }

        public bool IsClosed
        {
            get
            {
                return _isClosed;
            }
        }

        /// <summary>
        /// Resolved from _styleHandle on first access and cached. A null lookup result is not
        /// cached, so the lookup repeats.
        /// </summary>
        public MLineStyle Style
        {
            get
            {
                if (_style == null)
                {
                    _style = (MLineStyle)drawing.GetObjectTable().GetObjectOfType(_styleHandle, ObjectType.MLineStyle);
                }
                return _style;
            }
        }


        /// <summary>
        /// R15, R18 and R21 all use Read18Format, and R24 and R27 use Read24Format. Any other
        /// version reads nothing and leaves the fields at their defaults.
        /// </summary>
        internal override void ReadFromBytes(byte[] data, FileVersion fileVersion)
        {
            if (fileVersion == FileVersion.R15)
            {
                Read18Format(data);
                return;
            }

            if (fileVersion == FileVersion.R18)
            {
                Read18Format(data);
                return;
            }

            if (fileVersion == FileVersion.R21)
            {
                Read18Format(data);
                return;
            }

            if (fileVersion == FileVersion.R24)
            {
                Read24Format(data);
                return;
            }

            if (fileVersion == FileVersion.R27)
            {
                Read24Format(data);
            }
        }

        /// <summary>
        /// Reads the header with the handle stream offset and object size, the common entity data,
        /// the multiline fields, the vertex list, and finally the style handle from the handle
        /// stream.
        /// </summary>
        private void Read18Format(byte[] data)
        {
            MLineVertex mLineVertex;
            MLineParmSet mLineParmSet;
            int vertexIndex;
            int flags = 0;
            BitStream bitReader = new BitStream(data);
            int objectSize;
            int offset;
            bitReader.ReadCompactInt32WithLength(out offset);
            bitReader.ReadCompactSmallInt();
            objectSize = bitReader.ReadInt32();
            ReadEntity(bitReader);
            _scaleFactor = bitReader.ReadDoubleTagged();
            _justification = (MLineJustification)bitReader.ReadByte();
            _basePoint = bitReader.ReadPoint3dDouble();
            _normal = bitReader.ReadPoint3dDouble();
            // Only a flag value of exactly 3 marks the multiline closed; 0, 1, 2 or any other
            // value leaves it open.
            flags = bitReader.ReadCompactSmallInt();
            if (flags == 3)
            {
                _isClosed = true;
            }
            else
            {
                _isClosed = false;
            }
            // The line count is read once, before the vertices, and fixes how many parameter sets
            // each vertex carries, so the stream must be read in this order.
            int lineCount = bitReader.ReadByte();
            int vertexCount;
            // Each vertex holds a point, a segment direction and a miter direction, followed by
            // lineCount parameter sets. With 2 lines and 3 vertices, 6 parameter sets are read in
            // total, each with its own segment and area fill counts.
            for (vertexCount = bitReader.ReadCompactSmallInt(), vertexIndex = 0; vertexIndex < vertexCount; vertexIndex++)
            {
                mLineVertex = new MLineVertex(drawing);
                mLineVertex.SetPoint(bitReader.ReadPoint3dDouble());
                mLineVertex.SetSegmentDirection(bitReader.ReadPoint3dDouble());
                mLineVertex.SetMiterDirection(bitReader.ReadPoint3dDouble());
                for (int i = 0; i < lineCount; i++)
                {
                    mLineParmSet = new MLineParmSet(drawing);
                    // Each parameter set has two count-prefixed lists of tagged doubles: segment
                    // parameters first, then area fill parameters. A count of zero reads no
                    // values.
                    int segmentParameterCount = bitReader.ReadCompactSmallInt();
                    int parameterIndex = 0;
                    for (; parameterIndex < segmentParameterCount; parameterIndex++)
                    {
                        mLineParmSet.AddSegmentParameter(bitReader.ReadDoubleTagged());
                    }
                    int areaFillParameterCount = bitReader.ReadCompactSmallInt();
                    parameterIndex = 0;
                    for (; parameterIndex < areaFillParameterCount; parameterIndex++)
                    {
                        mLineParmSet.AddAreaFillParameter(bitReader.ReadDoubleTagged());
                    }
                    mLineVertex.AddParameterSet(mLineParmSet);
                }
                _vertexPool.AddFromPool(mLineVertex);
            }
            // The handle stream is located from the header values and the raw data, not from how
            // far the body reader advanced. ReadHandles runs before the style handle is read.
            bitReader = SeekBitPosition(objectSize, offset, data);
            ReadHandles(bitReader);
            CompactInteger handleReader = new CompactInteger();
            handleReader.ReadValue(bitReader);
            _styleHandle = handleReader.GetValue();
        }

        /// <summary>
        /// Same body as Read18Format; only the header differs. The object size and handle stream
        /// size are read up front, and the handle stream position is computed as objectSize * 8 -
        /// handleStreamSize: for 30 bytes and 48 handle bits that gives 192.
        /// </summary>
        private void Read24Format(byte[] data)
        {
            MLineVertex mLineVertex;
            MLineParmSet mLineParmSet;
            int vertexIndex;
            int flags = 0;
            BitStream bitReader = new BitStream(data);
            int objectSize;
            int lengthSize;
            int handleStreamLength;
            objectSize = bitReader.ReadCompactInt32WithLength(out handleStreamLength);
            int handleStreamSize = (int)bitReader.ReadVarUInt64WithLength(out lengthSize);
            int handleStreamStart = handleStreamLength + lengthSize;
            int handleBitPosition = objectSize * 8 - handleStreamSize;
            // Read only to move past it before the entity data.
            bitReader.ReadTaggedInt();
            ReadEntity(bitReader);
            _scaleFactor = bitReader.ReadDoubleTagged();
            _justification = (MLineJustification)bitReader.ReadByte();
            _basePoint = bitReader.ReadPoint3dDouble();
            _normal = bitReader.ReadPoint3dDouble();
            flags = bitReader.ReadCompactSmallInt();
            if (flags == 3)
            {
                _isClosed = true;
            }
            else
            {
                _isClosed = false;
            }
            int lineCount = bitReader.ReadByte();
            int vertexCount;
            for (vertexCount = bitReader.ReadCompactSmallInt(), vertexIndex = 0; vertexIndex < vertexCount; vertexIndex++)
            {
                mLineVertex = new MLineVertex(drawing);
                mLineVertex.SetPoint(bitReader.ReadPoint3dDouble());
                mLineVertex.SetSegmentDirection(bitReader.ReadPoint3dDouble());
                mLineVertex.SetMiterDirection(bitReader.ReadPoint3dDouble());
                for (int i = 0; i < lineCount; i++)
                {
                    mLineParmSet = new MLineParmSet(drawing);
                    int segmentParameterCount = bitReader.ReadCompactSmallInt();
                    int parameterIndex = 0;
                    for (; parameterIndex < segmentParameterCount; parameterIndex++)
                    {
                        mLineParmSet.AddSegmentParameter(bitReader.ReadDoubleTagged());
                    }
                    int areaFillParameterCount = bitReader.ReadCompactSmallInt();
                    parameterIndex = 0;
                    for (; parameterIndex < areaFillParameterCount; parameterIndex++)
                    {
                        mLineParmSet.AddAreaFillParameter(bitReader.ReadDoubleTagged());
                    }
                    mLineVertex.AddParameterSet(mLineParmSet);
                }
                _vertexPool.AddFromPool(mLineVertex);
            }
            bitReader = SeekBitPosition(handleBitPosition, handleStreamStart, data);
            ReadHandles(bitReader);
            CompactInteger handleReader = new CompactInteger();
            handleReader.ReadValue(bitReader);
            _styleHandle = handleReader.GetValue();
        }
    }
}
