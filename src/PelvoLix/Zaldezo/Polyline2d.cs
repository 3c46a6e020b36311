/*
 * Reads a 2D polyline object, with its flags, widths, thickness, elevation and normal, and
 * collects its Vertex2d entities into a vertex list. ReadFromBytes picks a reader by file version.
 * The R15 reader keeps the first and last handles of a vertex chain that FollowVertexChain walks.
 * The R18 and later readers append to a flat handle list that DistributeVertexHandles resolves.
 * While loading, both loaders check whether every vertex shares one start and end width and set
 * HasConstantWidth and ConstantWidth from that.
 */
using System;
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
  /// <summary>
  /// Defines a 2D polyline (unlike LwPolyline supports non linear segments).
  /// (AutoCAD Object name = POLYLINE):
  /// </summary>
  public class Polyline2d : DrawingEntity
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Vertex2dList vertices;
    /// <summary>
    /// Same object as vertices; AddFromPool is explicit on the list, so the loaders reach it
    /// through this interface reference.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private IEntityPool<Vertex2d> vertexPool;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool isClosed;
    /// <summary>
    /// Zero means the R15 chain is empty and FollowVertexChain returns at once.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ulong firstVertexHandle;
    /// <summary>
    /// The chain walk stops after adding the vertex with this handle.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ulong lastVertexHandle;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private double elevation;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool lineTypeGeneration;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private double thickness;
    /// <summary>
    /// When flags bit 4 is clear this is (flags &amp; 6) &gt;&gt; 1, so 0 or 1; when it is set this
    /// is (curveType &amp; 3) + 1, so 1 to 4.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private PolylineType type;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Point3d normal;
    /// <summary>
    /// Set only by the two loaders, after every vertex has been added.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool hasConstantWidth;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private double constantWidth;
    /// <summary>
    /// Created empty in the constructor; the R18 and R24 readers append to it rather than replacing
    /// it, and SetVertexHandles swaps in another list.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private System.Collections.Generic.List<ulong> vertexHandles;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private double startWidth;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private double endWidth;
    internal Polyline2d(Drawing drawing)
      : base(drawing)
    {
      this.vertices = new Vertex2dList();
      this.vertexPool = vertices;
      // Created here because ReadR18Data and ReadR24Data add to this list instead of building a
      // new one.
      this.vertexHandles = new System.Collections.Generic.List<ulong>();
      this.objectKind = ObjectType.Polyline2d;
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
    /// Returns the vertices of the polyline.
    /// </summary>
    public Vertex2dList Vertices
    {
      get
      {
        return vertices;
      }
    }
    /// <summary>
    /// Returns the area enclosed by the polyline if it is closed and planar.
    /// </summary>
    public double Area
    {
      // A new GeometryCalculator runs PolygonArea over the loaded vertices on every get; nothing
      // is cached.
      get
      {
        GeometryCalculator calculator = new GeometryCalculator();
        double area = calculator.PolygonArea(vertices);
        calculator = null;

        return area;
      }
    }
    /// <summary>
    /// Returns the polyline's starting width to be used if each individual vertex does not have its own starting width.
    /// </summary>
    public double StartWidth
    {
      get
      {
        return startWidth;
      }
    }
    /// <summary>
    /// Returns the polyline's ending width to be used if each individual vertex does not have its own ending width.
    /// </summary>
    public double EndWidth
    {
      get
      {
        return endWidth;
      }
    }
    /// <summary>
    /// Flag to indicate whether the polyline has the same width for all vertices (i.e. when none of the vertices define variable (starting and ending) widths)
    /// </summary>
    public bool HasConstantWidth
    {
      get
      {
        return hasConstantWidth;
      }
    }
    /// <summary>
    /// Returns the constant width for the polyline, if it was found that all vertices have the same width;
    /// otherwise returns 0.
    /// </summary>
    public double ConstantWidth
    {
      get
      {
        return constantWidth;
      }
    }
    /// <summary>
    /// Flag to indicate whether the polyline is closed or not.
    /// </summary>
    public bool IsClosed
    {
      get
      {
        return isClosed;
      }
    }
    /// <summary>
    /// Returns the polyline's elevation above the origin, on the Z axis; i.e. all vertices share the same Z value.
    /// </summary>
    public double Elevation
    {
      get
      {
        return elevation;
      }
    }
    /// <summary>
    /// Flag to indicate that the "pattern fit" (PLINEGEN) data is present
    /// </summary>
    public bool LineTypeGeneration
    {
      get
      {
        return lineTypeGeneration;
      }
    }
    /// <summary>
    /// Returns the polyline's thickness; i.e. the uniform offset of vertices from their own extrusion lines.
    /// </summary>
    public double Thickness
    {
      get
      {
        return thickness;
      }
    }
    /// <summary>
    /// Returns the fit type of this polyline.
    /// </summary>
    public PolylineType Type
    {
      get
      {
        return type;
      }
    }
    /// <summary>
    /// Returns the polyline's normal; i.e. its extrusion line.
    /// </summary>
    public Point3d Normal
    {
      get
      {
        return normal;
      }
    }

    /// <summary>
    /// Resolves each handle as a Vertex2d, appends it, and tests widths against the first vertex's
    /// start width: the result is constant only if every start and end width equals it. Example:
    /// (0.5, 0.5) and (0.5, 0.5) give HasConstantWidth true and ConstantWidth 0.5; (0.5, 0.5) and
    /// (0.5, 1.0) give false and 0.
    /// </summary>
    internal void DistributeVertexHandles()
    {
      Vertex2d vertex; bool isFirst = true; bool isConstant; double firstWidth = 0.0;
      isConstant = true;
      for (int index = 0; index < vertexHandles.Count; ++index)
      {
        vertex = (Vertex2d) drawing.GetObjectTable().GetEntityOfType(vertexHandles[index], ObjectType.Vertex2d);

        if (isFirst)
        {
          firstWidth = vertex.StartWidth;
          isFirst = false;
        }
        if (vertex.StartWidth != firstWidth)
          isConstant = false;
        // The end width is compared with the first start width too, so a single vertex (0.2, 0.3)
        // already counts as not constant.
        if (vertex.EndWidth != firstWidth)
          isConstant = false;

        vertexPool.AddFromPool(vertex);
      }
      // With no handles the loop never runs, so isConstant stays true and constantWidth is 0.
      if (!isConstant)
        firstWidth = 0.0;

      hasConstantWidth = isConstant;
      constantWidth = firstWidth;
    }

    /// <summary>
    /// Walks the R15 chain from firstVertexHandle, taking each vertex's GetMaxHandle result as the
    /// next handle, with the same width test as DistributeVertexHandles. It ends after the vertex
    /// at lastVertexHandle is added or when a handle repeats.
    /// </summary>
    internal void FollowVertexChain()
    {
      ulong nextHandle;
      ulong currentHandle;
      Vertex2d vertex;

      bool isFirst = true;
      bool isConstant = true;
      double firstWidth = 0.0;
      nextHandle = this.firstVertexHandle;
      // An empty chain returns before the width fields are written, so they keep their earlier
      // values.
      if (nextHandle == 0UL)
        return;
      System.Collections.Generic.HashSet<ulong> visitedHandles = new System.Collections.Generic.HashSet<ulong>();
      do
      {
        currentHandle = nextHandle;
        // Breaks out of a chain that loops without reaching lastVertexHandle; the width result is
        // still stored for the vertices already seen.
        if (!visitedHandles.Add(currentHandle))
          break;
        vertex = (Vertex2d) drawing.GetObjectTable().GetEntityOfType(currentHandle, ObjectType.Vertex2d);
        if (isFirst)
        {
          firstWidth = vertex.StartWidth;
          isFirst = false;
        }

        if (vertex.StartWidth != firstWidth)
          isConstant = false;
        if (vertex.EndWidth != firstWidth)
          isConstant = false;
        this.vertexPool.AddFromPool(vertex);
        nextHandle = vertex.GetMaxHandle();
      }
      while ((long) currentHandle != (long) this.lastVertexHandle);

      if (!isConstant)
        firstWidth = 0.0;
      this.hasConstantWidth = isConstant;
      this.constantWidth = firstWidth;
    }
    /// <summary>
    /// R21 reuses the R18 reader and R27 the R24 reader; any other version reads nothing.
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
    /// R15 layout: common entity data, flags, curve type, start and end widths, thickness,
    /// elevation and normal in that fixed order. Then a second reader placed by objectBits and
    /// sizeLength supplies the base handles and the first and last vertex handles.
    /// </summary>
    private void ReadR15Data(byte[] buffer)
    {
      int flags;
      CompactInteger handle;

      BitStream objBitReader = new BitStream(buffer);
      int objectBits;
      int sizeLength;
      objBitReader.ReadCompactInt32WithLength(out sizeLength);
      objBitReader.ReadCompactSmallInt();
      objectBits = objBitReader.ReadInt32();
      ReadEntity(objBitReader);
      flags = objBitReader.ReadCompactSmallInt();
      // Bit 1 of flags is closure and bit 128 is the linetype generation flag.
      if ((1 & flags) == 0)
        isClosed = false;
      else
        isClosed = true;

      if ((128 & flags) == 0)
        lineTypeGeneration = false;
      else
        lineTypeGeneration = true;

      int curveType = objBitReader.ReadCompactSmallInt();
      // Example: flags 2 gives (2 & 6) >> 1 = 1; flags 5 sets bit 4, so a curve type of 6 gives (6
      // & 3) + 1 = 3.
      if ((4 & flags) == 0)
        type = (PolylineType) ((6 & flags) >> 1);
      else
        type = (PolylineType) ((3 & curveType) + 1);

      startWidth = objBitReader.ReadDoubleTagged();
      endWidth = objBitReader.ReadDoubleTagged();
      thickness = objBitReader.ReadOptionalDouble();
      elevation = objBitReader.ReadDoubleTagged();
      normal = objBitReader.ReadOptionalUnitZ();
      objBitReader = SeekBitPosition(objectBits, sizeLength, buffer);
      ReadHandles(objBitReader);
      handle = new CompactInteger();
      handle.ReadValue(objBitReader);
      firstVertexHandle = handle.GetValue();
      handle.ReadValue(objBitReader);
      lastVertexHandle = handle.GetValue();
      // A third handle is read and not kept.
      handle.ReadValue(objBitReader);
    }

    /// <summary>
    /// Reads the same fields as ReadR15Data, then handleCount, and appends that many handles from
    /// the second reader to vertexHandles in stored order.
    /// </summary>
    private void ReadR18Data(byte[] buffer)
    {
      int objectBits;
      int handleCount;
      int flags;
      CompactInteger handle;
      int index;

      BitStream objBitReader = new BitStream(buffer);
      int sizeLength;
      objBitReader.ReadCompactInt32WithLength(out sizeLength);
      objBitReader.ReadCompactSmallInt();
      objectBits = objBitReader.ReadInt32();
      ReadEntity(objBitReader);
      flags = objBitReader.ReadCompactSmallInt();
      if ((1 & flags) == 0)
        isClosed = false;
      else
        isClosed = true;

      if ((128 & flags) == 0)
        lineTypeGeneration = false;
      else
        lineTypeGeneration = true;

      int curveType = objBitReader.ReadCompactSmallInt();
      if ((4 & flags) == 0)
        type = (PolylineType) ((6 & flags) >> 1);
      else
        type = (PolylineType) ((3 & curveType) + 1);

      startWidth = objBitReader.ReadDoubleTagged();
      endWidth = objBitReader.ReadDoubleTagged();
      thickness = objBitReader.ReadOptionalDouble();
      elevation = objBitReader.ReadDoubleTagged();
      normal = objBitReader.ReadOptionalUnitZ();
      // Read from the main stream before the second reader is created; the loop below reads
      // exactly this many handles.
      handleCount = objBitReader.ReadSmallTagged();
      objBitReader = SeekBitPosition(objectBits, sizeLength, buffer);
      ReadHandles(objBitReader);
      handle = new CompactInteger();
      for (index = 0; index < handleCount; ++index)
      {
        handle.ReadValue(objBitReader);
        this.vertexHandles.Add(handle.GetValue());
      }
      // One more handle after the list is read and dropped.
      handle.ReadValue(objBitReader);
    }
    /// <summary>
    /// Reads the fields in the same order as ReadR18Data, but places the second reader at
    /// objectSize * 8 - handleBits, offset by sizeLength + handleLength. Example: objectSize 30 and
    /// handleBits 56 give 240 - 56 = 184.
    /// </summary>
    private void ReadR24Data(byte[] buffer)
    {
      int handleCount;
      int sizeLength;
      CompactInteger handle;
      int index;
      int handleLength;

      BitStream objBitReader = new BitStream(buffer);
      int objectSize = objBitReader.ReadCompactInt32WithLength(out sizeLength);
      int handleBits = (int) objBitReader.ReadVarUInt64WithLength(out handleLength);
      int dataOffset = sizeLength + handleLength;
      int handlePosition = objectSize * 8 - handleBits;
      // Value read and discarded before the entity data.
      objBitReader.ReadTaggedInt();
      ReadEntity(objBitReader);
      int flags = objBitReader.ReadCompactSmallInt();
      if ((1 & flags) == 0)
        isClosed = false;
      else
        isClosed = true;

      if ((128 & flags) == 0)
        lineTypeGeneration = false;
      else
        lineTypeGeneration = true;

      int curveType = objBitReader.ReadCompactSmallInt();
      if ((4 & flags) == 0)
        type = (PolylineType) ((6 & flags) >> 1);
      else
        type = (PolylineType) ((3 & curveType) + 1);

      startWidth = objBitReader.ReadDoubleTagged();
      endWidth = objBitReader.ReadDoubleTagged();
      thickness = objBitReader.ReadOptionalDouble();
      elevation = objBitReader.ReadDoubleTagged();
      normal = objBitReader.ReadOptionalUnitZ();
      handleCount = objBitReader.ReadSmallTagged();
      objBitReader = SeekBitPosition(handlePosition, dataOffset, buffer);
      ReadHandles(objBitReader);
      handle = new CompactInteger();
      for (index = 0; index < handleCount; ++index)
      {
        handle.ReadValue(objBitReader);
        this.vertexHandles.Add(handle.GetValue());
      }
      // One more handle after the list is read and dropped.
      handle.ReadValue(objBitReader);
    }
  }
}
