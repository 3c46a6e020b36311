using System;
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
  /// <summary>
  /// Defines a vertex of a 2D polyline: its location, the widths of the segment that starts at it,
  /// and the bulge of that segment.
  /// </summary>
  public class Vertex2d : DrawingEntity
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int flags;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Point3d point;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private double startWidth;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private double endWidth;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private double bulge;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int vertexId;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private double tangentDirection;
    internal Vertex2d(Drawing drawing)
      : base(drawing)
    {
      this.objectKind = ObjectType.Vertex2d;
    }

    /// <summary>
    /// Returns the vertex flags as stored in the file.
    /// </summary>
    public int Flags
    {
      get
      {
        return flags;
      }
    }
    /// <summary>
    /// Returns the vertex's location.
    /// </summary>
    public Point3d Point
    {
      get
      {
        return point;
      }
    }
    /// <summary>
    /// Returns the width at the start of the segment that begins at this vertex.
    /// </summary>
    public double StartWidth
    {
      get
      {
        return startWidth;
      }
    }
    /// <summary>
    /// Returns the width at the end of the segment that begins at this vertex.
    /// </summary>
    public double EndWidth
    {
      get
      {
        return endWidth;
      }
    }
    /// <summary>
    /// Returns the bulge of the segment that begins at this vertex: the tangent of a quarter of
    /// the arc's included angle, 0 for a straight segment.
    /// </summary>
    public double Bulge
    {
      get
      {
        return bulge;
      }
    }
    /// <summary>
    /// Returns the vertex identifier, stored from R24 on; 0 for earlier versions.
    /// </summary>
    public int VertexId
    {
      get
      {
        return vertexId;
      }
    }
    /// <summary>
    /// Returns the curve-fit tangent direction at this vertex.
    /// </summary>
    public double TangentDirection
    {
      get
      {
        return tangentDirection;
      }
    }
    /// <summary>
    /// R15, R18 and R21 share one layout. R24 and R27 share another, which locates handles by their
    /// stored length and adds the vertex identifier. Unknown versions leave the vertex at its
    /// defaults.
    /// </summary>
    internal override void ReadFromBytes(byte[] file, FileVersion version)
    {
      if (version == FileVersion.R15)
      {
        this.ReadR15Data(file);
      }
      else if (version == FileVersion.R18)
      {
        this.ReadR15Data(file);
      }
      else if (version == FileVersion.R21)
      {
        this.ReadR15Data(file);
      }
      else if (version == FileVersion.R24)
      {
        this.ReadR24Data(file);
      }
      else
      {
        if (version != FileVersion.R27)
          return;

        this.ReadR24Data(file);
      }
    }
    private void ReadR15Data(byte[] buffer)
    {
      BitStream objBitReader = new BitStream(buffer);
      int objectBits;
      int sizeLength;
      objBitReader.ReadCompactInt32WithLength(out sizeLength);
      objBitReader.ReadCompactSmallInt();
      objectBits = objBitReader.ReadInt32();
      ReadEntity(objBitReader);
      this.ReadVertexData(objBitReader);
      this.tangentDirection = objBitReader.ReadDoubleTagged();
      objBitReader = SeekBitPosition(objectBits, sizeLength, buffer);
      ReadHandles(objBitReader);
    }
    private void ReadR24Data(byte[] buffer)
    {
      BitStream objBitReader = new BitStream(buffer);
      int objectSize;
      int sizeLength;

      objectSize = objBitReader.ReadCompactInt32WithLength(out sizeLength);
      int handleLength;
      int handleBits = (int) objBitReader.ReadVarUInt64WithLength(out handleLength);
      int dataOffset = sizeLength + handleLength;
      int handlePosition = objectSize * 8 - handleBits;
      objBitReader.ReadTaggedInt();
      this.ReadEntity(objBitReader);
      this.ReadVertexData(objBitReader);
      this.vertexId = objBitReader.ReadSmallTagged();
      this.tangentDirection = objBitReader.ReadDoubleTagged();
      objBitReader = SeekBitPosition(handlePosition, dataOffset, buffer);
      ReadHandles(objBitReader);
    }
    /// <summary>
    /// Flags, point, widths and bulge. A negative start width stands for both widths: its
    /// absolute value is used for each, and no end width is stored. For example, a stored start
    /// width of -2 gives start and end widths of 2.
    /// </summary>
    private void ReadVertexData(BitStream objBitReader)
    {
      this.flags = objBitReader.ReadByte();
      this.point = objBitReader.ReadPoint3dDouble();
      this.startWidth = objBitReader.ReadDoubleTagged();
      if (this.startWidth < 0.0)
      {
        this.startWidth = Math.Abs(this.startWidth);
        this.endWidth = this.startWidth;
      }
      else
      {
        this.endWidth = objBitReader.ReadDoubleTagged();
      }
      this.bulge = objBitReader.ReadDoubleTagged();
    }
  }
}
