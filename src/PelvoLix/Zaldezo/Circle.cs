using System;
using PelvoLix.Zaldezo.Exceptions;

namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Represents the CIRCLE entity
	/// </summary>
	/// <remarks>
	/// Entity specific data:
	/// <code>
	///    center			3BD  (10)	Center
	///    radius			BD   (40)	Radius
	///    thickness		BT		Thickness
	///    extrusion		BE		Extrusion
	/// </code>
	/// </remarks>
	public class Circle : DrawingEntity
	{
		private Point3d center;
		private double radius;
		private double thickness;
		private Point3d normal;

		internal Circle(Drawing isParent)
			: base(isParent)
		{
			this.objectKind = ObjectType.Circle;
		}

		public Point3d Center
		{
			get { return this.center; }
		}

		public double Radius
		{
			get { return this.radius; }
		}

		public double Diameter
		{
			// This equals 2 × radius. For a radius of 2.5 it returns 5.0.
			get { return this.radius + this.radius; }
		}

		public double Circumference
		{
			get { return 2d * Math.PI * this.radius; }
		}

		public double Area
		{
			get { return Math.PI * this.radius * this.radius; }
		}

		public double Thickness
		{
			get { return this.thickness; }
		}

		public Point3d Normal
		{
			get { return this.normal; }
		}

		#region Differents versions parsing

		/// <summary>
		/// R15, R18 and R21 share one entity layout, and R24 and R27 share the other. Any other
		/// version reads nothing, so every field keeps its default value of zero.
		/// </summary>
		internal override void ReadFromBytes(byte[] bytes, FileVersion versionId)
		{
			if (versionId == FileVersion.R15)
			{
				this.ReadDxfEntityR13andR15(bytes);
			}
			else if (versionId == FileVersion.R18)
			{
				this.ReadDxfEntityR13andR15(bytes);
			}
			else if (versionId == FileVersion.R21)
			{
				this.ReadDxfEntityR13andR15(bytes);
			}
			else if (versionId == FileVersion.R24)
			{
				this.ReadDxfEntityR2000(bytes);
			}
			else if (versionId == FileVersion.R27)
			{
				this.ReadDxfEntityR2000(bytes);
			}
		}

		/// <summary>
		/// The reads must follow the file's field order: size, type, bit size, common entity data,
		/// then the circle fields. The handle stream is then found from RL_Size and RL_Spear, not
		/// from wherever the data reads stopped.
		/// </summary>
		private void ReadDxfEntityR13andR15(byte[] bytes)
		{
			BitStream BsAc = new BitStream(bytes);

			// Object size and the length of its encoding.
			int RL_Spear;
			BsAc.ReadCompactInt32WithLength(out RL_Spear);

			// Object type
			BsAc.ReadCompactSmallInt();

			// Size of the data stream in bits.
			int RL_Size = BsAc.ReadInt32();

			// Common entity data.
			this.ReadEntity(BsAc);

			// Center
			// 3BD
			this.center = BsAc.ReadPoint3dDouble();

			// Radius
			// BD
			this.radius = BsAc.ReadDoubleTagged();

			// Thickness
			// BT
			this.thickness = BsAc.ReadOptionalDouble();

			// Normal
			// BE
			this.normal = BsAc.ReadOptionalUnitZ();

			// Handle stream.
			BsAc = this.SeekBitPosition(RL_Size, RL_Spear, bytes);
			this.ReadHandles(BsAc);
		}

		/// <summary>
		/// In this layout the object size and the handle-stream size come first, and the object
		/// type is a tagged value instead of a compact one.
		/// </summary>
		private void ReadDxfEntityR2000(byte[] bytes)
		{
			BitStream FsRa = new BitStream(bytes);

			// Object size in bytes and the length of its encoding.
			int size_length;
			int RL_Size = FsRa.ReadCompactInt32WithLength(out size_length);

			// Size of the handle stream in bits and the length of its encoding.
			int handle_size_length;
			int handle_bits = (int)FsRa.ReadVarUInt64WithLength(out handle_size_length);
			int start_position = size_length + handle_size_length;
			// The handle stream sits at the end of the object. For example, RL_Size 100 bytes and
			// handle_bits 120 give 800 - 120 = 680 bits. start_position adds the byte lengths of
			// the two leading encodings.
			int handle_position = RL_Size * 8 - handle_bits;

			// Object type
			FsRa.ReadTaggedInt();

			// Common entity data.
			this.ReadEntity(FsRa);

			// Center
			// 3BD
			this.center = FsRa.ReadPoint3dDouble();

			// Radius
			// BD
			this.radius = FsRa.ReadDoubleTagged();

			// Thickness
			// BT
			this.thickness = FsRa.ReadOptionalDouble();

			// Normal
			// BE
			this.normal = FsRa.ReadOptionalUnitZ();

			// Handle stream.
			FsRa = this.SeekBitPosition(handle_position, start_position, bytes);
			this.ReadHandles(FsRa);
		}

		#endregion
	}
}
