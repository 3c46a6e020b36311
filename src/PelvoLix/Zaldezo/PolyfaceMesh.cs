/*
 * Reads a polyface mesh object from its byte buffer and gathers its vertex and face entities into
 * two lists. ReadFromBytes picks a reader by file version. The R15 reader records the first and
 * last handles of a linked chain, which FollowEntityChain then walks. The R18 and later readers
 * record a flat handle list, which DistributeHandleEntities resolves in order. Both loaders look
 * each handle up through the drawing's object table while ReadFromBytes runs, and tell vertices
 * from face records by ObjectType.
 */
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
  /// <summary>
  /// Defines a 3D polyface mesh (a mesh of "flat" polygons), like that created by the AutoCAD 3DMesh command
  /// </summary>
  public class PolyfaceMesh : DrawingEntity
  {
    /// <summary>
    /// Public vertex list; vertexPool below refers to the same object.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private PolyfaceMeshVertexList vertices;
    /// <summary>
    /// Same object as vertices, typed as IEntityPool because PolyfaceMeshVertexList implements
    /// AddFromPool explicitly, so it can only be called through this interface reference.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private IEntityPool<PolyfaceMeshVertex> vertexPool;
    /// <summary>
    /// Public face list; facePool below refers to the same object.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private FaceRecordList faces;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private IEntityPool<FaceRecord> facePool;
    /// <summary>
    /// Start of the R15 entity chain; zero means the chain is empty and FollowEntityChain returns
    /// at once.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ulong firstEntityHandle;
    /// <summary>
    /// FollowEntityChain stops after processing the entity whose handle equals this value.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ulong lastEntityHandle;
    /// <summary>
    /// Counts read from the object header; values that read as negative are shifted up by 65536
    /// into 0..65535.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int vertexCount;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int faceCount;
    /// <summary>
    /// Flat handle list filled by the R18 and R24 readers or by SetEntityHandles, and consumed by
    /// DistributeHandleEntities; null until one of those runs.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private System.Collections.Generic.List<ulong> entityHandles;
    internal PolyfaceMesh(Drawing drawing)
      : base(drawing)
    {
      this.vertices = new PolyfaceMeshVertexList();
      this.vertexPool = vertices;
      this.faces = new FaceRecordList();
      this.facePool = faces;
      this.objectKind = ObjectType.PolyfaceMesh;
    }

    internal System.Collections.Generic.List<ulong> GetEntityHandles()
    {
      return entityHandles;
    }

    internal void SetEntityHandles(System.Collections.Generic.List<ulong> handles)
    {
      this.entityHandles = handles;
    }

    /// <summary>
    /// Returns the vertices of the polyface mesh.
    /// </summary>
    public PolyfaceMeshVertexList Vertices
    {
      get
      {
        return vertices;
      }
    }

    /// <summary>
    /// Returns the faces list object of the polyface mesh.
    /// </summary>
    public FaceRecordList Faces
    {
      get
      {
        return faces;
      }
    }

    /// <summary>
    /// Resolves every handle in entityHandles in stored order, appending vertices to vertices and
    /// face records to faces; entities of any other ObjectType are skipped. entityHandles must be
    /// non-null, and a vertex whose UniqueId is already in the list makes the Dictionary.Add inside
    /// AddFromPool throw.
    /// </summary>
    internal void DistributeHandleEntities()
    {
      DrawingEntity drawingEntity;
      PolyfaceMeshVertex polyfaceMeshVertex;
      FaceRecord faceRecord;

      for (int index = 0; index < this.entityHandles.Count; ++index)
      {
        drawingEntity = this.drawing.GetObjectTable().GetEntity(this.entityHandles[index]);
        if (drawingEntity.ObjectType == ObjectType.PolyfaceMeshVertex)
        {
          polyfaceMeshVertex = (PolyfaceMeshVertex) drawingEntity;
          this.vertexPool.AddFromPool(polyfaceMeshVertex);
        }
        else if (drawingEntity.ObjectType == ObjectType.FaceRecord)
        {
          faceRecord = (FaceRecord) drawingEntity;
          this.facePool.AddFromPool(faceRecord);
        }
      }
    }

    /// <summary>
    /// Walks the R15 linked chain from firstEntityHandle, taking each entity's GetMaxHandle result
    /// as the next handle, and ends after the entity at lastEntityHandle or when a handle repeats.
    /// An entity that is neither a vertex nor a face leaves nextHandle unchanged, so the next pass
    /// sees the same handle again and breaks. Example: first 0x20 pointing to 0x21, with last 0x21,
    /// adds two entities.
    /// </summary>
    internal void FollowEntityChain()
    {
      ulong currentHandle;
      ulong nextHandle = this.firstEntityHandle;
      if (nextHandle == 0UL)
        return;
      // Guards against a chain that loops back on itself and would otherwise never reach
      // lastEntityHandle.
      System.Collections.Generic.HashSet<ulong> visitedHandles = new System.Collections.Generic.HashSet<ulong>();
      do
      {
        currentHandle = nextHandle;
        if (!visitedHandles.Add(currentHandle))
          break;
        DrawingEntity drawingEntity = this.drawing.GetObjectTable().GetEntity(currentHandle);
        if (drawingEntity.ObjectType == ObjectType.PolyfaceMeshVertex)
        {
          PolyfaceMeshVertex polyfaceMeshVertex = (PolyfaceMeshVertex) drawingEntity;
          this.vertexPool.AddFromPool(polyfaceMeshVertex);
          nextHandle = polyfaceMeshVertex.GetMaxHandle();
        }
        else if (drawingEntity.ObjectType == ObjectType.FaceRecord)
        {
          FaceRecord faceRecord = (FaceRecord) drawingEntity;
          this.facePool.AddFromPool(faceRecord);
          nextHandle = faceRecord.GetMaxHandle();
        }
      }
      while ((long) currentHandle != (long) this.lastEntityHandle);
    }
    /// <summary>
    /// R21 reuses the R18 layout and R27 reuses the R24 layout; any other version returns without
    /// reading, leaving every field at its default.
    /// </summary>
    internal override void ReadFromBytes(byte[] file, FileVersion version)
    {
      if (version == FileVersion.R15)
      {
        this.ReadR15Data(file);
        this.FollowEntityChain();
      }
      else if (version == FileVersion.R18)
      {
        this.ReadR18Data(file);
        this.DistributeHandleEntities();
      }
      else if (version == FileVersion.R21)
      {
        this.ReadR18Data(file);
        this.DistributeHandleEntities();
      }
      else if (version == FileVersion.R24)
      {
        this.ReadR24Data(file);
        this.DistributeHandleEntities();
      }
      else
      {
        if (version != FileVersion.R27)
          return;

        this.ReadR24Data(file);
        this.DistributeHandleEntities();
      }
    }

    /// <summary>
    /// Reads the R15 layout: a size prefix whose encoded length is kept in sizeLength, a discarded
    /// value, then objectBits, which together with sizeLength places the second reader. After the
    /// common entity data and the two counts, that second reader supplies the base handles and then
    /// the first and last chain handles.
    /// </summary>
    private void ReadR15Data(byte[] buffer)
    {
      BitStream objBitReader;
      int count;
      BitStream reader = new BitStream(buffer);
      int objectBits;
      int sizeLength;
      reader.ReadCompactInt32WithLength(out sizeLength);
      reader.ReadCompactSmallInt();
      objectBits = reader.ReadInt32();
      ReadEntity(reader);
      count = reader.ReadCompactSmallInt();
      // Example: a stored count of -2 becomes 65534.
      if (count < 0)
        count += 65536;
      this.vertexCount = count;
      count = reader.ReadCompactSmallInt();
      if (count < 0)
        count += 65536;
      this.faceCount = count;
      objBitReader = SeekBitPosition(objectBits, sizeLength, buffer);
      ReadHandles(objBitReader);
      CompactInteger handle = new CompactInteger();
      handle.ReadValue(objBitReader);
      this.firstEntityHandle = handle.GetValue();
      handle.ReadValue(objBitReader);
      this.lastEntityHandle = handle.GetValue();
      // A third handle value is read and not kept.
      handle.ReadValue(objBitReader);
    }
    /// <summary>
    /// Same header as ReadR15Data, but after the counts it reads handleCount and then, from the
    /// second reader, that many handles into a new entityHandles list.
    /// </summary>
    private void ReadR18Data(byte[] buffer)
    {
      BitStream objBitReader;
      int count;
      int handleCount;
      BitStream reader = new BitStream(buffer);
      int objectBits;
      int sizeLength;
      reader.ReadCompactInt32WithLength(out sizeLength);
      reader.ReadCompactSmallInt();
      objectBits = reader.ReadInt32();
      ReadEntity(reader);
      count = reader.ReadCompactSmallInt();
      if (count < 0)
        count += 65536;
      this.vertexCount = count;
      count = reader.ReadCompactSmallInt();
      if (count < 0)
        count += 65536;
      this.faceCount = count;
      // Taken from the main stream; its value bounds the loop that reads handles from the second
      // reader.
      handleCount = reader.ReadSmallTagged();
      objBitReader = SeekBitPosition(objectBits, sizeLength, buffer);
      ReadHandles(objBitReader);
      CompactInteger handle = new CompactInteger();
      this.entityHandles = new System.Collections.Generic.List<ulong>();
      for (int index = 0; index < handleCount; ++index)
      {
        handle.ReadValue(objBitReader);
        this.entityHandles.Add(handle.GetValue());
      }
      // One further handle after the list is read and dropped.
      handle.ReadValue(objBitReader);
    }
    /// <summary>
    /// R24 layout: the object size in bytes and a bit count come first. The second reader starts at
    /// handlePosition = objectSize * 8 - handleBits, offset by the combined lengths of both
    /// prefixes. Example: objectSize 50 and handleBits 72 give 400 - 72 = 328.
    /// </summary>
    private void ReadR24Data(byte[] buffer)
    {
      BitStream reader = new BitStream(buffer);
      int sizeLength;
      int handleLength;

      int objectSize = reader.ReadCompactInt32WithLength(out sizeLength);
      int handleBits = (int) reader.ReadVarUInt64WithLength(out handleLength);
      int dataOffset = sizeLength + handleLength;
      int handlePosition = objectSize * 8 - handleBits;
      // Value read and discarded before the entity data.
      reader.ReadTaggedInt();
      this.ReadEntity(reader);
      int count = reader.ReadCompactSmallInt();
      if (count < 0)
        count += 65536;
      this.vertexCount = count;
      count = reader.ReadCompactSmallInt();
      if (count < 0)
        count += 65536;
      this.faceCount = count;
      int handleCount = reader.ReadSmallTagged();
      // reader is replaced here, so everything after this line comes from the handle position.
      reader = SeekBitPosition(handlePosition, dataOffset, buffer);
      ReadHandles(reader);
      CompactInteger handle = new CompactInteger();
      this.entityHandles = new System.Collections.Generic.List<ulong>();
      for (int index = 0; index < handleCount; ++index)
      {
        handle.ReadValue(reader);
        entityHandles.Add(handle.GetValue());
      }
      handle.ReadValue(reader);
    }
  }
}
