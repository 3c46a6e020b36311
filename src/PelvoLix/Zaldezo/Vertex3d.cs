using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
  /// <summary>
  /// Defines a vertex of a 3D polyline.
  /// </summary>
  public class Vertex3d : DrawingEntity
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int flags;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Point3d point;
    internal Vertex3d(Drawing drawing)
      : base(drawing)
    {
      this.objectKind = ObjectType.Vertex3d;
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
    /// R15, R18 and R21 share one layout. R24 and R27 share another, which locates handles by their
    /// stored length. Unknown versions leave the vertex at its defaults.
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
      this.flags = objBitReader.ReadByte();
      this.point = objBitReader.ReadPoint3dDouble();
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
      this.flags = objBitReader.ReadByte();
      this.point = objBitReader.ReadPoint3dDouble();
      objBitReader = SeekBitPosition(handlePosition, dataOffset, buffer);
      ReadHandles(objBitReader);
    }
  }
}
