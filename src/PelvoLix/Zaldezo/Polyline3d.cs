/*
 * Reads a 3D polyline entity from a drawing's binary record and gathers its vertex entities into a
 * list. ReadFromBytes chooses a per-version reader, which fills the curve type, the closed flag
 * and the vertex references. It then runs the loader that matches those references. R15 records
 * store only the first and last vertex handles, and the vertices are found by walking a chain.
 * Later versions store an explicit handle list that is looked up one entry at a time.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
	public class Polyline3d : DrawingEntity
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		Vertex3dList vertices;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		IEntityPool<Vertex3d> roVertices;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		bool isClosed;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		Polyline3dType type;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		ulong firstVertexHandle;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		ulong lastVertexHandle;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		List<ulong> vertexHandles;

		internal Polyline3d(Drawing drawing) : base(drawing)
		{
			vertices = new Vertex3dList();
			roVertices = vertices;
			vertexHandles = new List<ulong>();
			objectKind = ObjectType.Polyline3d;
		}

		/// <summary>
		/// Returns the live list rather than a copy, so changes made by the caller affect later
		/// loading.
		/// </summary>
		internal List<ulong> GetVertexHandles()
		{
			return vertexHandles;
		}

		internal void SetVertexHandles(List<ulong> handles)
		{
			vertexHandles = handles;
		}

		public Vertex3dList Vertices
		{
			get
			{
				return vertices;
			}
		}		

		public bool IsClosed
		{
			get
			{
				return isClosed;
			}
		}

		public Polyline3dType Type
		{
			get
			{
				return type;
			}
		}

		/// <summary>
		/// Looks up each stored handle in the drawing's object table as a Vertex3d and appends the
		/// results in stored order. An empty handle list gives no vertices.
		/// </summary>
		internal void LoadVerticesFromHandles()
		{
			Vertex3d vertex;
			for (int i = 0; i < vertexHandles.Count; i++)
			{
				vertex = drawing.GetObjectTable().GetEntityOfType(vertexHandles[i], ObjectType.Vertex3d) as Vertex3d;
				roVertices.AddFromPool(vertex);
			}
		}

		/// <summary>
		/// Follows the links from the first vertex. It stops after adding the vertex whose handle
		/// equals lastVertexHandle, or when a vertex cannot be found. A first handle of 0 leaves
		/// the list empty.
		/// </summary>
		internal void LoadVerticesFromChain()
		{
			ulong handle;
			ulong next = firstVertexHandle;
			if (next != 0)
			{
				HashSet<ulong> visited = new HashSet<ulong>();
				do
				{
					handle = next;
					// HashSet.Add returns false for a handle already seen. A looping chain
					// therefore ends instead of repeating forever.
					if (!visited.Add(handle))
					{
						break;
					}
					Vertex3d vertex = drawing.GetObjectTable().GetEntityOfType(handle, ObjectType.Vertex3d) as Vertex3d;
					if (vertex == null)
					{
						break;
					}
					roVertices.AddFromPool(vertex);
					// The value from GetMaxHandle is taken as the handle of the next vertex in the
					// chain.
					next = vertex.GetMaxHandle();
				}
				while (handle != lastVertexHandle);
			}
		}

		internal override void ReadFromBytes(byte[] bytes, FileVersion fileVersion)
		{
			if (fileVersion == FileVersion.R15)
			{
				ReadR15(bytes);
				LoadVerticesFromChain();
			}
			else if (fileVersion == FileVersion.R18)
			{
				ReadR18(bytes);
				LoadVerticesFromHandles();
			}
			else if (fileVersion == FileVersion.R21)
			{
				ReadR18(bytes);
				LoadVerticesFromHandles();
			}
			else if (fileVersion == FileVersion.R24)
			{
				ReadR24(bytes);
				LoadVerticesFromHandles();
			}
			else if (fileVersion == FileVersion.R27)
			{
				ReadR24(bytes);
				LoadVerticesFromHandles();
			}
		}

		void ReadR15(byte[] bytes)
		{
			int h;
			int curveType;
			int headerLength;

			BitStream dataStream = new BitStream(bytes);
			dataStream.ReadCompactInt32WithLength(out headerLength);
			dataStream.ReadCompactSmallInt();
			int bitSize = dataStream.ReadInt32();
			ReadEntity(dataStream);
			h = dataStream.ReadByte();
			// Only the low two bits of the byte are kept, and the value 3 is folded into 2. For
			// example, a byte of 0x07 gives 3 and is stored as type 2.
			curveType = 3 & h;
			if (curveType == 3)
			{
				curveType = 2;
			}
			type = (Polyline3dType)curveType;
			h = dataStream.ReadByte();
			if ((int)(h & 1) == 0)
			{
				isClosed = false;
			}
			else
			{
				isClosed = true;
			}
			// Handle data sits in a separate stream placed by bitSize and headerLength.
			// ReadHandles must take the common handles first so that the vertex handles line up
			// after them.
			BitStream handleStream = SeekBitPosition(bitSize, headerLength, bytes);
			ReadHandles(handleStream);
			CompactInteger handle = new CompactInteger();
			handle.ReadValue(handleStream);
			firstVertexHandle = handle.GetValue();
			handle.ReadValue(handleStream);
			lastVertexHandle = handle.GetValue();
			// A third handle follows the last vertex handle. It is read only to consume it.
			handle.ReadValue(handleStream);
		}

		void ReadR18(byte[] bytes)
		{
			int h;
			int curveType;
			int headerLength;

			BitStream dataStream = new BitStream(bytes);
			dataStream.ReadCompactInt32WithLength(out headerLength);
			dataStream.ReadCompactSmallInt();
			int bitSize = dataStream.ReadInt32();
			ReadEntity(dataStream);
			h = dataStream.ReadByte();
			curveType = 3 & h;
			if (curveType == 3)
			{
				curveType = 2;
			}
			type = (Polyline3dType)curveType;
			h = dataStream.ReadByte();
			if ((int)(h & 1) == 0)
			{
				isClosed = false;
			}
			else
			{
				isClosed = true;
			}
			// This count is read from the data stream, but it controls how many vertex handles are
			// taken from the handle stream below.
			int count = dataStream.ReadSmallTagged();
			BitStream handleStream = SeekBitPosition(bitSize, headerLength, bytes);
			ReadHandles(handleStream);
			CompactInteger handle = new CompactInteger();
			for (int i = 0; i < count; i++)
			{
				handle.ReadValue(handleStream);
				vertexHandles.Add(handle.GetValue());
			}
			handle.ReadValue(handleStream);
		}

		void ReadR24(byte[] bytes)
		{
			int h;
			int curveType;
			int sizeLength, handleSizeLength;

			BitStream dataStream = new BitStream(bytes);
			int size = dataStream.ReadCompactInt32WithLength(out sizeLength);
			int handleBits = (int)dataStream.ReadVarUInt64WithLength(out handleSizeLength);
			int headerLength = sizeLength + handleSizeLength;
			// The size prefix gives the record length in bytes, and the second prefix gives the
			// handle bits. For example, size 100 and handleBits 120 give a data section of 800 −
			// 120 = 680 bits.
			int bitSize = size * 8 - handleBits;
			dataStream.ReadTaggedInt();
			ReadEntity(dataStream);
			h = dataStream.ReadByte();
			curveType = 3 & h;
			if (curveType == 3)
			{
				curveType = 2;
			}
			type = (Polyline3dType)curveType;
			h = dataStream.ReadByte();
			if ((int)(h & 1) == 0)
			{
				isClosed = false;
			}
			else
			{
				isClosed = true;
			}
			int count = dataStream.ReadSmallTagged();
			BitStream handleStream = SeekBitPosition(bitSize, headerLength, bytes);
			ReadHandles(handleStream);
			CompactInteger handle = new CompactInteger();
			for (int i = 0; i < count; i++)
			{
				handle.ReadValue(handleStream);
				vertexHandles.Add(handle.GetValue());
			}
			handle.ReadValue(handleStream);
		}
	}
}
