/*
 * Reads a polygon mesh object: closure in two directions, a mesh type, vertex counts, surface
 * densities and the vertices it owns. ReadFromBytes picks a reader by file version. The R15 reader
 * records the first and last handles of a vertex chain, which FollowVertexChain walks through
 * GetMaxHandle. The R18 and later readers record a flat handle list that DistributeVertexHandles
 * resolves in order. Each handle is fetched as a PolygonMeshVertex through the drawing's object
 * table and appended to the vertex list.
 */
using System;
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
  /// <summary>
  /// Defines a 3D polygon mesh, like that created by the AutoCAD 3DMesh command
  /// </summary>
  public class PolygonMesh : DrawingEntity
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private PolygonMeshVertexList vertices;
    /// <summary>
    /// Same object as vertices; AddFromPool is an explicit interface member of
    /// PolygonMeshVertexList, so it is reachable only through this reference.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private IEntityPool<PolygonMeshVertex> vertexPool;
    /// <summary>
    /// Zero means FollowVertexChain has no chain to walk.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ulong firstVertexHandle;
    /// <summary>
    /// The chain walk stops once the vertex with this handle is added.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ulong lastVertexHandle;
    /// <summary>
    /// Zero unless bit 4 of the flags is set, in which case it is the low four bits of the curve
    /// type value.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private PolygonMeshType type;
    /// <summary>
    /// Raw values from the object, stored without checks against the number of vertices loaded.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int mVertexCount;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int nVertexCount;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool mIsClosed;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool nIsClosed;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int mDensity;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int nDensity;
    /// <summary>
    /// Filled by the R18 and R24 readers or by SetVertexHandles; null until then, and
    /// DistributeVertexHandles needs it set.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private System.Collections.Generic.List<ulong> vertexHandles;
    internal PolygonMesh(Drawing drawing)
      : base(drawing)
    {
      vertices = new PolygonMeshVertexList();
      vertexPool = vertices;
      objectKind = ObjectType.PolygonMesh;
    }

    internal System.Collections.Generic.List<ulong> GetVertexHandles()
    {
      return vertexHandles;
    }

    internal void SetVertexHandles(System.Collections.Generic.List<ulong> handles)
    {
      vertexHandles = handles;
    }

    /// <summary>
    /// Returns the vertices of the polygon mesh.
    /// </summary>
    public PolygonMeshVertexList Vertices
    {
      get
      {
        return vertices;
      }
    }
    /// <summary>
    /// Returns the type of polygon mesh mesh (quad or cubic).
    /// </summary>
    public PolygonMeshType Type
    {
      get
      {
        return type;
      }
    }

    /// <summary>
    /// Returns the number of vertices in the M direction.
    /// </summary>
    public int MVertexCount
    {
      get
      {
        return mVertexCount;
      }
    }
    /// <summary>
    /// Returns the number of vertices in the N direction.
    /// </summary>
    public int NVertexCount
    {
      get
      {
        return nVertexCount;
      }
    }
    /// <summary>
    /// Flag to indicate whether the mesh is closed or open in the M direction.
    /// </summary>
    public bool MIsClosed
    {
      get
      {
        return mIsClosed;
      }
    }
    /// <summary>
    /// Flag to indicate whether the mesh is closed or open in the N direction.
    /// </summary>
    public bool NIsClosed
    {
      get
      {
        return nIsClosed;
      }
    }

    /// <summary>
    /// Returns the M surface density, i.e. the default number of vertices in the M direction for a surface-fit mesh.
    /// </summary>
    public int MDensity
    {
      get
      {
        return mDensity;
      }
    }
    /// <summary>
    /// Returns the N surface density, i.e. the default number of vertices in the N direction for a surface-fit mesh.
    /// </summary>
    public int NDensity
    {
      get
      {
        return nDensity;
      }
    }
    /// <summary>
    /// Resolves each handle in vertexHandles as a PolygonMeshVertex and appends it, keeping the
    /// stored order. A vertex whose UniqueId is already in the list makes the Dictionary.Add inside
    /// AddFromPool throw.
    /// </summary>
    internal void DistributeVertexHandles()
    {
      PolygonMeshVertex polygonMeshVertex;
      for (int index = 0; index < vertexHandles.Count; ++index)
      {
        polygonMeshVertex = (PolygonMeshVertex) drawing.GetObjectTable().GetEntityOfType(vertexHandles[index], ObjectType.PolygonMeshVertex);
        vertexPool.AddFromPool(polygonMeshVertex);
      }
    }

    /// <summary>
    /// Walks the R15 vertex chain from firstVertexHandle, using each vertex's GetMaxHandle result
    /// as the next handle, until the vertex at lastVertexHandle is added or a handle repeats.
    /// Example: 0x40 to 0x41 to 0x42 with last 0x42 adds three vertices; if 0x42 pointed back to
    /// 0x40 and last were 0x43, the repeat of 0x40 ends the walk after three.
    /// </summary>
    internal void FollowVertexChain()
    {
      ulong currentHandle;
      ulong nextHandle = firstVertexHandle;
      if (nextHandle == 0UL)
        return;
      // Stops a looping chain that never reaches lastVertexHandle.
      System.Collections.Generic.HashSet<ulong> visitedHandles = new System.Collections.Generic.HashSet<ulong>();
      do
      {
        currentHandle = nextHandle;
        if (!visitedHandles.Add(currentHandle))
          break;
        PolygonMeshVertex polygonMeshVertex = (PolygonMeshVertex) drawing.GetObjectTable().GetEntityOfType(currentHandle, ObjectType.PolygonMeshVertex);
        vertexPool.AddFromPool(polygonMeshVertex);
        nextHandle = polygonMeshVertex.GetMaxHandle();
      }
      while ((long) currentHandle != (long) lastVertexHandle);
    }
    /// <summary>
    /// R21 shares the R18 reader and R27 shares the R24 reader; other versions read nothing and
    /// load no vertices.
    /// </summary>
    internal override void ReadFromBytes(byte[] file, FileVersion version)
    {
      if (version == FileVersion.R15)
      {
        this.ReadR15Data(file);
        this.FollowVertexChain();
      }
      else if (version == FileVersion.R18)
      {
        this.ReadR18Data(file);
        this.DistributeVertexHandles();
      }
      else if (version == FileVersion.R21)
      {
        this.ReadR18Data(file);
        this.DistributeVertexHandles();
      }
      else if (version == FileVersion.R24)
      {
        this.ReadR24Data(file);
        this.DistributeVertexHandles();
      }
      else
      {
        if (version != FileVersion.R27)
          return;

        this.ReadR24Data(file);
        this.DistributeVertexHandles();
      }
    }

    /// <summary>
    /// R15 layout: after the common entity data come the flags, the curve type, both vertex counts
    /// and both densities, then from a second reader the base handles and the first and last vertex
    /// handles.
    /// </summary>
    private void ReadR15Data(byte[] buffer)
    {
      int flags;
      BitStream objBitReader;
      BitStream reader = new BitStream(buffer);
      int objectBits;
      int sizeLength;
      reader.ReadCompactInt32WithLength(out sizeLength);
      reader.ReadCompactSmallInt();
      objectBits = reader.ReadInt32();
      ReadEntity(reader);
      flags = reader.ReadCompactSmallInt();
      // Bit 1 of flags gives closure in M and bit 32 closure in N.
      if ((1 & flags) == 0)
        mIsClosed = false;
      else
        mIsClosed = true;

      if ((32 & flags) == 0)
        nIsClosed = false;
      else
        nIsClosed = true;

      int curveType = reader.ReadCompactSmallInt();
      // Example: flags 37 sets bits 1, 4 and 32, so both directions are closed and a curve type of
      // 22 gives 22 & 15 = 6; with flags 33 the type is 0 whatever the curve type.
      int meshType = (4 & flags) == 0 ? 0 : 15 & curveType;
      type = (PolygonMeshType) meshType;
      mVertexCount = reader.ReadCompactSmallInt();
      nVertexCount = reader.ReadCompactSmallInt();
      mDensity = reader.ReadCompactSmallInt();
      nDensity = reader.ReadCompactSmallInt();
      objBitReader = SeekBitPosition(objectBits, sizeLength, buffer);
      ReadHandles(objBitReader);
      CompactInteger handle = new CompactInteger();
      handle.ReadValue(objBitReader);
      firstVertexHandle = handle.GetValue();
      handle.ReadValue(objBitReader);
      lastVertexHandle = handle.GetValue();
      // A third handle value is read and not kept.
      handle.ReadValue(objBitReader);
    }
    /// <summary>
    /// Reads the same fields as ReadR15Data in the same order, then handleCount, and collects that
    /// many vertex handles from the second reader into a new vertexHandles list.
    /// </summary>
    private void ReadR18Data(byte[] buffer)
    {
      BitStream objBitReader;
      int flags;
      BitStream reader = new BitStream(buffer);
      int objectBits;
      int sizeLength;
      reader.ReadCompactInt32WithLength(out sizeLength);
      reader.ReadCompactSmallInt();
      objectBits = reader.ReadInt32();
      ReadEntity(reader);
      flags = reader.ReadCompactSmallInt();
      if ((1 & flags) == 0)
        mIsClosed = false;
      else
        mIsClosed = true;

      if ((32 & flags) == 0)
        nIsClosed = false;
      else
        nIsClosed = true;

      int curveType = reader.ReadCompactSmallInt();
      int meshType;
      if ((4 & flags) == 0)
        meshType = 0;
      else
        meshType = 15 & curveType;

      type = (PolygonMeshType) meshType;
      mVertexCount = reader.ReadCompactSmallInt();
      nVertexCount = reader.ReadCompactSmallInt();
      mDensity = reader.ReadCompactSmallInt();
      nDensity = reader.ReadCompactSmallInt();
      // Read from the main stream before switching readers; the loop below reads exactly this many
      // handles.
      int handleCount = reader.ReadSmallTagged();
      objBitReader = SeekBitPosition(objectBits, sizeLength, buffer);
      ReadHandles(objBitReader);
      CompactInteger handle = new CompactInteger();
      vertexHandles = new System.Collections.Generic.List<ulong>();
      for (int index = 0; index < handleCount; ++index)
      {
        handle.ReadValue(objBitReader);
        this.vertexHandles.Add(handle.GetValue());
      }
      // One trailing handle is read and dropped.
      handle.ReadValue(objBitReader);
    }
    /// <summary>
    /// R24 layout: the second reader starts at handlePosition = objectSize * 8 - handleBits, offset
    /// by the encoded lengths of both size prefixes; otherwise the fields and handle list are read
    /// as in ReadR18Data. Example: objectSize 64 and handleBits 96 give 512 - 96 = 416.
    /// </summary>
    private void ReadR24Data(byte[] buffer)
    {
      int flags;
      BitStream objBitReader;
      BitStream reader = new BitStream(buffer);
      int sizeLength;
      int handleLength;

      int objectSize = reader.ReadCompactInt32WithLength(out sizeLength);
      int handleBits = (int) reader.ReadVarUInt64WithLength(out handleLength);
      int dataOffset = sizeLength + handleLength;
      int handlePosition = objectSize * 8 - handleBits;
      // Value read and discarded before the entity data.
      reader.ReadTaggedInt();
      ReadEntity(reader);
      flags = reader.ReadCompactSmallInt();
      if ((1 & flags) == 0)
        mIsClosed = false;
      else
        mIsClosed = true;

      if ((32 & flags) == 0)
        nIsClosed = false;
      else
        nIsClosed = true;

      int curveType = reader.ReadCompactSmallInt();
      int meshType;
      if ((4 & flags) == 0)
        meshType = 0;
      else
        meshType = 15 & curveType;

      type = (PolygonMeshType) meshType;
      mVertexCount = reader.ReadCompactSmallInt();
      nVertexCount = reader.ReadCompactSmallInt();
      mDensity = reader.ReadCompactSmallInt();
      nDensity = reader.ReadCompactSmallInt();
      int handleCount = reader.ReadSmallTagged();
      objBitReader = SeekBitPosition(handlePosition, dataOffset, buffer);
      ReadHandles(objBitReader);
      CompactInteger handle = new CompactInteger();
      vertexHandles = new System.Collections.Generic.List<ulong>();
      for (int index = 0; index < handleCount; ++index)
      {
        handle.ReadValue(objBitReader);
        this.vertexHandles.Add(handle.GetValue());
      }
      // One trailing handle is read and dropped.
      handle.ReadValue(objBitReader);
    }
  }
}
