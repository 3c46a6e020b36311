/*
 * Reads a four-vertex face entity from its binary record and exposes the vertices and edge
 * visibility flags as read-only properties. ReadFromBytes picks one of two layouts by file
 * version. Each layout builds a BitStream over the record and reads the common entity data through
 * ReadEntity. It then reads the face body: a first vertex with an optional Z, three more vertices
 * each stored as a delta from the vertex before, and an optional edge-flag word. Each layout then
 * repositions the stream with SeekBitPosition and ends with ReadHandles.
 */
using PelvoLix.Zaldezo.Exceptions;


namespace PelvoLix.Zaldezo
{	
	/// <summary>
	/// A 3D face.
	/// </summary>
	public class Face3d : DrawingEntity
	{
		/// <summary>
		/// The four edge visibility fields are set from the flag word at the end of R15 or R24. A
		/// clear bit means the edge is visible.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private bool _bFirstEdgeIsVisible;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private bool _bSecondEdgeIsVisible;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private bool _bThirdEdgeIsVisible;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private bool _bFourthEdgeIsVisible;

		/// <summary>
		/// Vertex1 is filled coordinate by coordinate. Vertices 2 to 4 come from ReadPoint3dDelta,
		/// each relative to the vertex before it.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private Point3d _disVertex1;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private Point3d _disVertex2;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private Point3d _disVertex3;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private Point3d _disVertex4;

		internal Face3d(Drawing drawing)
			: base(drawing)
		{
			base.objectKind = ObjectType.Face3d;
		}

		/// <summary>
		/// The first vertex point.
		/// </summary>
		public Point3d Vertex1
		{
			get
			{
				return _disVertex1;
			}
		}

		/// <summary>
		/// The second vertex point.
		/// </summary>
		public Point3d Vertex2
		{
			get
			{
				return _disVertex2;
			}
		}

		/// <summary>
		/// The third vertex point.
		/// </summary>
		public Point3d Vertex3
		{
			get
			{
				return _disVertex3;
			}
		}

		/// <summary>
		/// The fourth vertex point.
		/// </summary>
		public Point3d Vertex4 
		{
			get { return _disVertex4; }
		}

		/// <summary>
		/// True if 1st edge is visible, false if invisible.
		/// </summary>
		public bool IsVisibleEdge1 { get { return _bFirstEdgeIsVisible; } }

		/// <summary>
		/// True if 2nd edge is visible, false if invisible.
		/// </summary>
		public bool IsVisibleEdge2 { get { return _bSecondEdgeIsVisible; } }

		/// <summary>
		/// True if 3rd edge is visible, false if invisible.
		/// </summary>
		public bool IsVisibleEdge3 { get { return _bThirdEdgeIsVisible; } }

		/// <summary>
		/// True if 4th edge is visible, false if invisible.
		/// </summary>
		public bool IsVisibleEdge4 { get { return _bFourthEdgeIsVisible; } }

		/// <summary>
		/// R15, R18 and R21 records share one layout, and R24 and R27 records share another. For
		/// any other version nothing is read, so every field keeps its default and all four
		/// IsVisibleEdge properties report false.
		/// </summary>
		internal override void ReadFromBytes(byte[] data, FileVersion version)
		{
			if (version == FileVersion.R15)
			{
				R15(data);
				return;
			}
			if (version == FileVersion.R18)
			{
				R15(data);
				return;
			}
			if (version == FileVersion.R21)
			{
				R15(data);
				return;
			}
			if (version == FileVersion.R24)
			{
				R24(data);
				return;
			}
			if (version == FileVersion.R27)
			{
				R24(data);
				return;
			}
		}

		/// <summary>
		/// This is the layout for R15 to R21 records. The out value stored in totalBits and the
		/// 32-bit handleStream value read next are what SeekBitPosition later uses to reach the
		/// handle data.
		/// </summary>
		private void R15(byte[] data)
		{
			int x;
            int flagLength;
			BitStream reader = new BitStream(data);
			int totalBits;
			int handleStream;

			// Only the out value is kept. The return value here and the small int after it are
			// read just to move the stream forward.
			reader.ReadCompactInt32WithLength(out totalBits);
			reader.ReadCompactSmallInt();
			/****************************TOP OF OBJECT********************************/
			handleStream = reader.ReadInt32();

			ReadEntity(reader);
			// An x bit of 1 means no edge-flag word is stored. flagLength is first used as the
			// Z-is-zero bit and later reused to hold the edge flags.
			x = reader.ReadOneBit();
			flagLength = reader.ReadOneBit();

			_disVertex1 = new Point3d();
			_disVertex1.X = reader.ReadDouble();
			_disVertex1.Y = reader.ReadDouble();
            // When the bit is 1 no Z double is stored, so one fewer double is read before the
            // deltas.
            if (flagLength == 0)
            {
                // if ZIsZero = 0, Z comp present
                _disVertex1.Z = reader.ReadDouble();
            }
            else
            {
                // if ZIsZero = 1, Z comp is 0
                _disVertex1.Z = 0;
            }

			// Each vertex is decoded from the previous one, so they must be read in the order 2,
			// 3, 4. An error in Vertex1 shifts every later vertex.
			_disVertex2 = reader.ReadPoint3dDelta(_disVertex1.X, _disVertex1.Y, _disVertex1.Z);
			_disVertex3 = reader.ReadPoint3dDelta(_disVertex2.X, _disVertex2.Y, _disVertex2.Z);
            _disVertex4 = reader.ReadPoint3dDelta(_disVertex3.X, _disVertex3.Y, _disVertex3.Z);

            // When x is 1 the flag word is absent and 0 is used instead, which leaves all four
            // edges visible.
            if (x == 0)
            {
                flagLength = reader.ReadCompactSmallInt();
            }
            else
            {
                flagLength = 0;
            }

            // Bits 1, 2, 4 and 8 hide edges 1, 2, 3 and 4. For example, flags 5 (1 + 4) hide edges
            // 1 and 3 and leave edges 2 and 4 visible.
            if ((int)(flagLength & 1) == 0)
                _bFirstEdgeIsVisible = true;
            else
                _bFirstEdgeIsVisible = false;

            if ((int)(flagLength & 2) == 0)
                _bSecondEdgeIsVisible = true;
            else
                _bSecondEdgeIsVisible = false;

            if ((int)(flagLength & 4) == 0)
                _bThirdEdgeIsVisible = true;
            else
                _bThirdEdgeIsVisible = false;

            if ((int)(flagLength & 8) == 0)
                _bFourthEdgeIsVisible = true;
            else
                _bFourthEdgeIsVisible = false;

			// The reader is replaced by one positioned from handleStream and totalBits, so any
			// body bits left unread are skipped before ReadHandles.
			reader = SeekBitPosition(handleStream, totalBits, data);

			ReadHandles(reader);
		}

		/// <summary>
		/// This is the layout for R24 and R27 records. The header gives the total size and the
		/// handle-stream length up front instead of a 32-bit position. The face body that follows
		/// is read the same way as in R15.
		/// </summary>
		private void R24(byte[] data)
		{
			int x;
            int flagLength;
			BitStream reader = new BitStream(data);
			int totalBits;

            int remainderFlag;
            totalBits = reader.ReadCompactInt32WithLength(out remainderFlag);
            int lengthSize;
			int handleStreamLength = (int)reader.ReadVarUInt64WithLength(out lengthSize);
            // objectStart adds the out values of the two leading size reads.
            int objectStart = remainderFlag + lengthSize;
            // For example, totalBits 40 and handleStreamLength 96 give 40 * 8 - 96 = 224.
            int mainStreamLength = (totalBits * 8) - handleStreamLength;
            // The tagged int is read only to move past it before the entity data.
            reader.ReadTaggedInt();

			/****************************TOP OF OBJECT********************************/
			ReadEntity(reader);
			x = reader.ReadOneBit();
			flagLength = reader.ReadOneBit();

			_disVertex1 = new Point3d();
			_disVertex1.X = reader.ReadDouble();
			_disVertex1.Y = reader.ReadDouble();
            if (flagLength == 0)
            {
                // if ZIsZero = 0, Z comp present
                _disVertex1.Z = reader.ReadDouble();
            }
            else
            {
                // if ZIsZero = 1, Z comp is 0
                _disVertex1.Z = 0;
            }

			_disVertex2 = reader.ReadPoint3dDelta(_disVertex1.X, _disVertex1.Y, _disVertex1.Z);
			_disVertex3 = reader.ReadPoint3dDelta(_disVertex2.X, _disVertex2.Y, _disVertex2.Z);
            _disVertex4 = reader.ReadPoint3dDelta(_disVertex3.X, _disVertex3.Y, _disVertex3.Z);

            if (x == 0)
            {
                flagLength = reader.ReadCompactSmallInt();
            }
            else
            {
                flagLength = 0;
            }

            if ((int)(flagLength & 1) == 0)
                _bFirstEdgeIsVisible = true;
            else
                _bFirstEdgeIsVisible = false;

            if ((int)(flagLength & 2) == 0)
                _bSecondEdgeIsVisible = true;
            else
                _bSecondEdgeIsVisible = false;

            if ((int)(flagLength & 4) == 0)
                _bThirdEdgeIsVisible = true;
            else
                _bThirdEdgeIsVisible = false;

            if ((int)(flagLength & 8) == 0)
                _bFourthEdgeIsVisible = true;
            else
                _bFourthEdgeIsVisible = false;

			// Unlike R15, this passes the computed main-stream length and objectStart, and
			// ReadHandles reads from the new stream.
			reader = SeekBitPosition(mainStreamLength, objectStart, data);
			ReadHandles(reader);
		}
	}
}
