/*
 * Reads and writes the properties every drawing entity shares, choosing one of five bit-stream
 * layouts by the drawing's file format version (R15, R18, R21, R24 or R27). ReadEntity must run
 * before ReadHandles, because the common data it reads sets the modes, counts and flags that
 * decide which handles ReadHandles then consumes. WriteEntity and WriteHandles emit the same
 * fields in the same order from the stored state, and for R15 they write back the raw owner and
 * neighbour handle objects kept during reading. Layer and Linetype turn the stored handles into
 * objects lazily through the drawing's object table. ReadColor, ReadTransparency and WriteColor
 * pack and unpack the colour and transparency.
 */
using System.Diagnostics;
using PelvoLix.Zaldezo.Exceptions;

namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Base class for graphical drawing objects.
	/// </summary>
	/// <see cref="DrawingObject"/>
	public abstract class DrawingEntity : DrawingObject
	{
		/// <summary>
		/// Preview image bytes; set only when the stream's image bit was 1 and the length read
		/// after it was greater than zero.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private byte[] image;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool hasImage;
		/// <summary>
		/// Two-bit mode read from the entity data; when it is 0 the handle stream carries an owner
		/// handle, which every ReadHandles and WriteHandles variant reads or writes first.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int entityMode;
		/// <summary>
		/// R15 only: 0 means explicit previous and next entity handles follow in the handle stream;
		/// any other value makes ReadHandlesR2k take uniqueId - 1 and uniqueId + 1 instead.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int noLinks;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Color color;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double linetypeScale;
		/// <summary>
		/// Zero means visible; IsVisible treats any other value as hidden.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int invisibility;
		/// <summary>
		/// Number of reactor handles ReadHandles appends to ownedHandles and WriteHandles writes
		/// back from it.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int reactorCount;
		/// <summary>
		/// Absolute neighbour handles resolved from previousEntity and nextEntity; only
		/// ReadHandlesR2k assigns them, so they stay zero for the other versions.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ulong previousEntityHandle;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ulong nextEntityHandle;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ulong layerHandle;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Layer layer;
		/// <summary>
		/// Two-bit linetype selector; only the value 3 puts a linetype handle in the handle stream.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int linetypeFlags;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ulong linetypeHandle;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Linetype linetype;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int lineweightIndex;
		/// <summary>
		/// Plot style selector read as two bits: zero gives ByLayer, Custom gives ByBlock, and
		/// HandlePresent makes ReadHandles read a handle and look up the name.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private EntityFlags plotStyleFlags;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ulong plotStyleHandle;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private PlotStyle plotStyle;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Hyperlink hyperlink;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool hasHyperlink;
		/// <summary>
		/// Set by ReadColor when the colour flags mark a colour-book colour; ReadHandles then reads
		/// colorBookHandle and takes the colour from that object.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool usesColorBook;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ulong colorBookHandle;
		/// <summary>
		/// R21 and later: the value 3 puts a material handle in the handle stream.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int materialFlags;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ulong materialHandle;
		/// <summary>
		/// These three are single bits (R24 and later); each nonzero one adds its visual style
		/// handle after the plot style handle.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int hasFullVisualStyle;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ulong fullVisualStyleHandle;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int hasFaceVisualStyle;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ulong faceVisualStyleHandle;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int hasEdgeVisualStyle;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ulong edgeVisualStyleHandle;
		/// <summary>
		/// Raw handle objects kept as read, so WriteHandles can write them back unchanged;
		/// previousEntity and nextEntity are read only for R15 when noLinks is 0.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private CompactInteger ownerHandle;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private CompactInteger previousEntity;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private CompactInteger nextEntity;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int shadowFlags;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int hasBinaryData;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Transparency transparency;

		/// <summary>
		/// Transparency starts at value 255 so it holds a value before any reading; ReadColor
		/// replaces it for R18 and later, while the R15 path never touches it.
		/// </summary>
		internal DrawingEntity(Drawing drawing) : base(drawing)
		{
			isEntity = true;
			transparency = new Transparency();
			transparency.SetValue(255);
		}

		/// <summary>
		/// Returns the preceding entity's handle as ReadHandlesR2k resolved it, for example
		/// uniqueId - 1 when no explicit links were stored.
		/// </summary>
		internal ulong GetMinHandle()
		{
			return this.previousEntityHandle;

		}

		/// <summary>
		/// Returns the following entity's handle as ReadHandlesR2k resolved it, for example
		/// uniqueId + 1 when no explicit links were stored.
		/// </summary>
		internal ulong GetMaxHandle()
		{
			return this.nextEntityHandle;
		}

		/// <summary>
		/// Color property of object.
		/// </summary>
		public Color Color
		{
			get
			{
				return this.color;
			}
		}
		/// <summary>
		/// Decoded by ReadTransparency during reading and consulted by WriteColor when writing.
		/// </summary>
		public Transparency Transparency
		{
			get
			{
				return this.transparency;
			}
		}
		/// <summary>
		/// Layer object is on.
		/// </summary>
		public Layer Layer
		{
			get
			{
				// Resolved on first access from layerHandle and then cached, so ReadHandles must
				// have run first; a later change to layerHandle is not seen once the object is
				// cached.
				if (this.layer == null)
				{
					this.layer = (Layer)this.drawing.GetObjectTable().GetObjectOfType(this.layerHandle, ObjectType.Layer);
				}
				return this.layer;
			}
		}
		/// <summary>
		/// The linetype of the object.
		/// </summary>
		public Linetype Linetype
		{
			get
			{
				if (this.linetype == null)
				{
					// The two-bit flag gives 0 ByLayer, 1 ByBlock and 2 Continuous from the
					// drawing's linetype collection; only 3 reaches the object-table lookup, which
					// is the one case where ReadHandles stores linetypeHandle.
					if (this.linetypeFlags == 0)
					{
						this.linetype = this.drawing.Linetypes[AutoCAD.LineType.ByLayer];
					}
					else if (this.linetypeFlags == 1)
					{
						this.linetype = this.drawing.Linetypes[AutoCAD.LineType.ByBlock];
					}
					else if (this.linetypeFlags == 2)
					{
						this.linetype = this.drawing.Linetypes[AutoCAD.LineType.Continuous];
					}
					else
					{
						this.linetype = (Linetype)this.drawing.GetObjectTable().GetObjectOfType(this.linetypeHandle, ObjectType.Linetype);
					}
				}
				return this.linetype;
			}
		}
		/// <summary>
		/// The Lineweight for the object.
		/// </summary>
		public Lineweight Lineweight
		{
			get
			{
				// Looked up again on every access rather than cached; lineweightIndex comes from
				// one byte, so the table needs an entry at that index (0 to 255).
				return (Lineweight)this.drawing.GetLineweightTable()[this.lineweightIndex];
			}
		}
		/// <summary>
		/// The PlotStyle object for the Entity.
		/// </summary>
		public PlotStyle PlotStyle
		{
			get
			{
				return this.plotStyle;
			}
		}
		public Hyperlink Hyperlink
		{
			get
			{
				return this.hyperlink;
			}
		}
		public bool HasHyperlink
		{
			get
			{
				return this.hasHyperlink;
			}
		}
		public double LinetypeScale
		{
			get
			{
				return this.linetypeScale;
			}
		}
		public bool HasImage
		{
			get
			{
				return this.hasImage;
			}
		}
		public byte[] Image
		{
			get
			{
				return this.image;
			}
		}
		/// <summary>
		/// Returns true if the object is visible.
		/// </summary>
		public bool IsVisible
		{
			get
			{
				// Any nonzero invisibility value, not only 1, makes the entity report hidden.
				if (this.invisibility == 0)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}
		internal void ReadEntity(BitStream reader)
		{
			// Picks the layout by file format version; for any version other than these five
			// nothing is read and the stream position stays where it was.
			if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R15)
			{
				ReadCommonR2k(reader);
			}
			else if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R18)
			{
				ReadCommonR2004(reader);
			}
			else if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R21)
			{
				ReadCommonR2007(reader);
			}
			else if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R24)
			{
				ReadCommonR2010(reader);
			}
			else if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R27)
			{
				ReadCommonR2013(reader);
			}
		}

		/// <summary>
		/// R15 layout, in stream order: handle, extended data, hyperlink, preview image, entity
		/// mode, reactor count, link bit, colour index, linetype scale, linetype and plot style
		/// flags, invisibility, lineweight. The order has to match the file bit for bit, so no read
		/// can be moved.
		/// </summary>
		private void ReadCommonR2k(BitStream reader)
		{
			int flag;
			// The entity's own handle arrives as a CompactInteger and becomes uniqueId, the base
			// that ReadHandlesR2k adds to or subtracts from for relative neighbour handles.
			CompactInteger identity = new CompactInteger();
			identity.ReadValue(reader);
			this.uniqueId = identity.GetValue();

			// A zero size means no extended data; any other value is passed to ReadExtendedData as
			// the amount to read.
			flag = reader.ReadCompactSmallInt();
			if (flag == 0)
				hasXData = false;
			else
			{
				ReadExtendedData(flag, reader);
				hasXData = true;
			}
			// The hyperlink is taken from the extended data just read, so this must follow
			// ReadExtendedData.
			if (hasXData)
				this.hyperlink = ReadHyperlinks();
			else
				this.hasHyperlink = false;
			// Image bit 1 is followed by a 32-bit length; a length of zero or less leaves hasImage
			// false and reads no bytes.
			flag = reader.ReadOneBit();
			if (flag == 1)
			{
				int len = reader.ReadInt32();
				if (len > 0)
				{
					this.image = ReadImageBytes(reader, len);
					this.hasImage = true;
				}
				else
					this.hasImage = false;
			}
			else
				this.hasImage = false;

			// entityMode, reactorCount and noLinks are read here but used by ReadHandlesR2k to
			// decide which handles follow.
			this.entityMode = reader.ReadTwoBits();
			this.reactorCount = reader.ReadSmallTagged();
			this.noLinks = reader.ReadOneBit();
			this.color = new Color();
			// R15 stores only a colour index here, so no transparency or colour-book data is read
			// on this path.
			this.color.SetColorIndex(reader.ReadCompactSmallInt());
			this.linetypeScale = reader.ReadDoubleTagged();
			this.linetypeFlags = reader.ReadTwoBits();
			this.plotStyleFlags = (EntityFlags)reader.ReadTwoBits();
			this.plotStyle = new PlotStyle();
			// Plot style flag 0 means ByLayer and Custom means ByBlock; HandlePresent leaves the
			// name to ReadHandles, and any other value keeps the new PlotStyle as constructed.
			if (this.plotStyleFlags == 0)
			{
				this.plotStyle.SetByLayer();
			}
			else if (this.plotStyleFlags == EntityFlags.Custom)
			{
				this.plotStyle.SetByBlock();
			}
			this.invisibility = reader.ReadCompactSmallInt();
			this.lineweightIndex = reader.ReadByte();
		}
		/// <summary>
		/// R18 layout: like R15 but without the link bit, with an extension-dictionary bit after
		/// the reactor count, and with the full colour record from ReadColor instead of a plain
		/// index.
		/// </summary>
		private void ReadCommonR2004(BitStream reader)
		{
			int flag;
			CompactInteger identity = new CompactInteger();
			identity.ReadValue(reader);
			this.uniqueId = identity.GetValue();

			flag = reader.ReadCompactSmallInt();
			if (flag == 0)
				this.hasXData = false;
			else
			{
				ReadExtendedData(flag, reader);
				this.hasXData = true;
			}
			if (this.hasXData)
				this.hyperlink = ReadHyperlinks();
			else
				this.hasHyperlink = false;
			flag = reader.ReadOneBit();
			if (flag == 1)
			{
				int len = reader.ReadInt32();
				if (len > 0)
				{
					this.image = ReadImageBytes(reader, len);
					hasImage = true;
				}
				else
					this.hasImage = false;
			}
			else
				this.hasImage = false;

			this.entityMode = reader.ReadTwoBits();
			this.reactorCount = reader.ReadSmallTagged();
			// The bit is inverted: 0 means an extension dictionary handle follows in the handle
			// stream, 1 means none.
			if (reader.ReadOneBit() == 0)
				this.hasExtensionDictionary = true;
			else
				this.hasExtensionDictionary = false;
			// ReadColor also sets the entity transparency and reports through usesColorBook
			// whether the colour must be fetched from a colour-book object in ReadHandles.
			this.color = ReadColor(reader, out this.usesColorBook);
			this.linetypeScale = reader.ReadDoubleTagged();
			this.linetypeFlags = reader.ReadTwoBits();
			this.plotStyleFlags = (EntityFlags)reader.ReadTwoBits();
			this.plotStyle = new PlotStyle();
			if (this.plotStyleFlags == 0)
			{
				this.plotStyle.SetByLayer();
			}
			else if (this.plotStyleFlags == EntityFlags.Custom)
			{
				this.plotStyle.SetByBlock();
			}
			this.invisibility = reader.ReadCompactSmallInt();
			this.lineweightIndex = reader.ReadByte();
		}
		/// <summary>
		/// R21 layout: the R18 fields plus a two-bit material flag and a shadow byte between the
		/// linetype flags and the plot style flags.
		/// </summary>
		private void ReadCommonR2007(BitStream reader)
		{
			int flag;
			CompactInteger identity = new CompactInteger();
			identity.ReadValue(reader);
			this.uniqueId = identity.GetValue();
			flag = reader.ReadCompactSmallInt();
			if (flag == 0)
				this.hasXData = false;
			else
			{
				ReadExtendedData(flag, reader);
				this.hasXData = true;
			}
			if (this.hasXData)
				this.hyperlink = ReadHyperlinks();
			else
				this.hasHyperlink = false;
			if (reader.ReadOneBit() == 1)
			{
				int len = reader.ReadInt32();
				if (len > 0)
				{
					this.image = ReadImageBytes(reader, len);
					this.hasImage = true;
				}
				else
					this.hasImage = false;
			}
			else
				this.hasImage = false;
			this.entityMode = reader.ReadTwoBits();
			this.reactorCount = reader.ReadSmallTagged();
			if (reader.ReadOneBit() == 0)
				this.hasExtensionDictionary = true;
			else
				this.hasExtensionDictionary = false;
			this.color = ReadColor(reader, out this.usesColorBook);
			this.linetypeScale = reader.ReadDoubleTagged();
			this.linetypeFlags = reader.ReadTwoBits();
			// materialFlags equal to 3 later makes ReadHandlesR2007 and ReadHandlesR2010 read a
			// material handle.
			this.materialFlags = reader.ReadTwoBits();
			this.shadowFlags = reader.ReadByte();
			this.plotStyleFlags = (EntityFlags)reader.ReadTwoBits();
			this.plotStyle = new PlotStyle();
			if (this.plotStyleFlags == 0)
			{
				this.plotStyle.SetByLayer();
			}
			else if (this.plotStyleFlags == EntityFlags.Custom)
			{
				this.plotStyle.SetByBlock();
			}
			this.invisibility = reader.ReadCompactSmallInt();
			this.lineweightIndex = reader.ReadByte();
		}
		/// <summary>
		/// R24 layout: the R21 fields with a compact 64-bit image length and three visual-style
		/// bits just before invisibility.
		/// </summary>
		private void ReadCommonR2010(BitStream reader)
		{
			int flag;
			CompactInteger identity = new CompactInteger();
			identity.ReadValue(reader);
			this.uniqueId = identity.GetValue();
			flag = reader.ReadCompactSmallInt();
			if (flag == 0)
				this.hasXData = false;
			else
			{
				ReadExtendedData(flag, reader);
				this.hasXData = true;
			}
			if (hasXData)
				this.hyperlink = ReadHyperlinks();
			else
				this.hasHyperlink = false;
			if (reader.ReadOneBit() == 1)
			{
				// From R24 on, the image length is a compact 64-bit value rather than a 32-bit
				// integer; a value of zero or less still skips the image.
				long len = reader.ReadCompactInt64();
				if (len > 0)
				{
					this.image = ReadImageBytes(reader, len);
					this.hasImage = true;
				}
				else
					this.hasImage = false;
			}
			else
				this.hasImage = false;
			this.entityMode = reader.ReadTwoBits();
			this.reactorCount = reader.ReadSmallTagged();
			if (reader.ReadOneBit() == 0)
				this.hasExtensionDictionary = true;
			else
				this.hasExtensionDictionary = false;
			this.color = ReadColor(reader, out this.usesColorBook);
			this.linetypeScale = reader.ReadDoubleTagged();
			this.linetypeFlags = reader.ReadTwoBits();
			this.materialFlags = reader.ReadTwoBits();
			this.shadowFlags = reader.ReadByte();
			this.plotStyleFlags = (EntityFlags)reader.ReadTwoBits();
			this.plotStyle = new PlotStyle();
			if (this.plotStyleFlags == 0)
			{
				this.plotStyle.SetByLayer();
			}
			else if (this.plotStyleFlags == EntityFlags.Custom)
			{
				this.plotStyle.SetByBlock();
			}

			// Each bit set here adds one visual style handle after the plot style handle in
			// ReadHandlesR2010.
			this.hasFullVisualStyle = reader.ReadOneBit();
			this.hasFaceVisualStyle = reader.ReadOneBit();
			this.hasEdgeVisualStyle = reader.ReadOneBit();
			this.invisibility = reader.ReadCompactSmallInt();
			this.lineweightIndex = reader.ReadByte();
		}
		/// <summary>
		/// R27 layout: identical to R24 except for one extra binary-data bit right after the
		/// extension-dictionary bit.
		/// </summary>
		private void ReadCommonR2013(BitStream reader)
		{
			int flag;
			CompactInteger identity = new CompactInteger();
			identity.ReadValue(reader);
			this.uniqueId = identity.GetValue();
			flag = reader.ReadCompactSmallInt();
			if (flag == 0)
				this.hasXData = false;
			else
			{
				ReadExtendedData(flag, reader);
				this.hasXData = true;
			}
			if (hasXData)
				this.hyperlink = ReadHyperlinks();
			else
				this.hasHyperlink = false;
			if (reader.ReadOneBit() == 1)
			{
				long len = reader.ReadCompactInt64();
				if (len > 0)
				{
					this.image = ReadImageBytes(reader, len);
					this.hasImage = true;
				}
				else
					this.hasImage = false;
			}
			else
				this.hasImage = false;
			this.entityMode = reader.ReadTwoBits();
			this.reactorCount = reader.ReadSmallTagged();
			if (reader.ReadOneBit() == 0)
				this.hasExtensionDictionary = true;
			else
				this.hasExtensionDictionary = false;
			// Read only so the following fields line up and so WriteCommonR2013 can write the same
			// bit back.
			this.hasBinaryData = reader.ReadOneBit();
			this.color = ReadColor(reader, out this.usesColorBook);
			this.linetypeScale = reader.ReadDoubleTagged();
			this.linetypeFlags = reader.ReadTwoBits();
			this.materialFlags = reader.ReadTwoBits();
			this.shadowFlags = reader.ReadByte();
			this.plotStyleFlags = (EntityFlags)reader.ReadTwoBits();
			this.plotStyle = new PlotStyle();
			if (this.plotStyleFlags == 0)
			{
				this.plotStyle.SetByLayer();
			}
			else if (this.plotStyleFlags == EntityFlags.Custom)
			{
				this.plotStyle.SetByBlock();
			}

			this.hasFullVisualStyle = reader.ReadOneBit();
			this.hasFaceVisualStyle = reader.ReadOneBit();
			this.hasEdgeVisualStyle = reader.ReadOneBit();
			this.invisibility = reader.ReadCompactSmallInt();
			this.lineweightIndex = reader.ReadByte();
		}
		/// <summary>
		/// Mirrors ReadEntity: the same version picks the writer, and any version other than the
		/// five listed writes nothing.
		/// </summary>
		internal void WriteEntity(BitStream writer)
		{
			if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R15)
			{
				WriteCommonR2k(writer);
			}
			else if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R18)
			{
				WriteCommonR2004(writer);
			}
			else if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R21)
			{
				WriteCommonR2007(writer);
			}
			else if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R24)
			{
				WriteCommonR2010(writer);
			}
			else if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R27)
			{
				WriteCommonR2013(writer);
			}
		}

		/// <summary>
		/// Writes the R15 entity fields in the order ReadCommonR2k reads them.
		/// </summary>
		private void WriteCommonR2k(BitStream writer)
		{
			CompactInteger identity = new CompactInteger();
			// The handle is written with width 0 and the entity's own uniqueId.
			identity.SetWidth(0);
			identity.SetValue(this.uniqueId);
			identity.WriteValue(writer);
			if (hasXData)
				WriteExtendedData(writer);
			writer.WriteCompactSmallInt(0);
			if (this.hasImage)
			{
				// The image length goes out as a 32-bit integer followed by every byte of image,
				// matching ReadCommonR2k.
				writer.WriteOneBit(1);
				writer.WriteInt32(this.image.Length);
				for (int i = 0; i < this.image.Length; i++)
				{
					writer.WriteByte(this.image[i]);
				}

			}
			else
				writer.WriteOneBit(0);
			writer.WriteTwoBits(this.entityMode);
			writer.WriteSmallTagged(this.reactorCount);
			// noLinks exists only in this layout and decides whether WriteHandlesR2k writes the
			// neighbour handles.
			writer.WriteOneBit(this.noLinks);
			writer.WriteCompactSmallInt(this.color.ColorIndex);
			writer.WriteDoubleTagged(this.linetypeScale);
			writer.WriteTwoBits(this.linetypeFlags);
			writer.WriteTwoBits((int)this.plotStyleFlags);
			writer.WriteCompactSmallInt(this.invisibility);
			writer.WriteByte((byte)this.lineweightIndex);
		}
		/// <summary>
		/// Writes the R18 fields in ReadCommonR2004 order: no link bit, an inverted
		/// extension-dictionary bit, and the full colour record.
		/// </summary>
		private void WriteCommonR2004(BitStream writer)
		{
			CompactInteger identity = new CompactInteger();
			identity.SetWidth(0);
			identity.SetValue(this.uniqueId);
			identity.WriteValue(writer);
			if (hasXData)
				WriteExtendedData(writer);
			writer.WriteCompactSmallInt(0);
			if (this.hasImage)
			{
				writer.WriteOneBit(1);
				writer.WriteInt32(this.image.Length);
				for (int i = 0; i < this.image.Length; i++)
				{
					writer.WriteByte(this.image[i]);
				}

			}
			else
				writer.WriteOneBit(0);
			writer.WriteTwoBits(this.entityMode);
			writer.WriteSmallTagged(this.reactorCount);
			// Inverted as on reading: 0 announces an extension dictionary handle, 1 announces
			// none.
			if (this.hasExtensionDictionary)
				writer.WriteOneBit(0);
			else
				writer.WriteOneBit(1);
			// WriteColor also writes the entity transparency, so it depends on the transparency
			// state as well as on this colour.
			WriteColor(writer, this.color);
			writer.WriteDoubleTagged(this.linetypeScale);
			writer.WriteTwoBits(this.linetypeFlags);
			writer.WriteTwoBits((int)this.plotStyleFlags);
			writer.WriteCompactSmallInt(this.invisibility);
			writer.WriteByte((byte)this.lineweightIndex);
		}
		/// <summary>
		/// Writes the R21 fields; material flags and the shadow byte sit between the linetype and
		/// plot style flags, as in ReadCommonR2007.
		/// </summary>
		private void WriteCommonR2007(BitStream writer)
		{
			CompactInteger identity = new CompactInteger();
			identity.SetWidth(0);
			identity.SetValue(this.uniqueId);
			identity.WriteValue(writer);
			if (hasXData)
				WriteExtendedData(writer);
			writer.WriteCompactSmallInt(0);
			if (this.hasImage)
			{
				writer.WriteOneBit(1);
				writer.WriteInt32(this.image.Length);
				for (int i = 0; i < this.image.Length; i++)
				{
					writer.WriteByte(this.image[i]);
				}

			}
			else
				writer.WriteOneBit(0);
			writer.WriteTwoBits(this.entityMode);
			writer.WriteSmallTagged(this.reactorCount);
			if (this.hasExtensionDictionary)
				writer.WriteOneBit(0);
			else
				writer.WriteOneBit(1);
			WriteColor(writer, this.color);
			writer.WriteDoubleTagged(this.linetypeScale);
			writer.WriteTwoBits(this.linetypeFlags);
			// shadowFlags is cast to a byte because the layout stores it in one byte, the width
			// ReadCommonR2007 reads.
			writer.WriteTwoBits(this.materialFlags);
			writer.WriteByte((byte)this.shadowFlags);
			writer.WriteTwoBits((int)this.plotStyleFlags);
			writer.WriteCompactSmallInt(this.invisibility);
			writer.WriteByte((byte)this.lineweightIndex);
		}
		/// <summary>
		/// Writes the R24 fields in ReadCommonR2010 order, including the compact image length and
		/// the three visual-style bits.
		/// </summary>
		private void WriteCommonR2010(BitStream writer)
		{
			CompactInteger identity = new CompactInteger();
			identity.SetWidth(0);
			identity.SetValue(this.uniqueId);
			identity.WriteValue(writer);
			if (hasXData)
				WriteExtendedData(writer);
			writer.WriteCompactSmallInt(0);
			if (this.hasImage)
			{
				writer.WriteOneBit(1);
				// Compact 64-bit length here, where R15 to R21 write a 32-bit integer.
				writer.WriteCompactInt64((long)this.image.Length);
				for (int i = 0; i < this.image.Length; i++)
				{
					writer.WriteByte(this.image[i]);
				}

			}
			else
				writer.WriteOneBit(0);
			writer.WriteTwoBits(this.entityMode);
			writer.WriteSmallTagged(this.reactorCount);
			if (this.hasExtensionDictionary)
				writer.WriteOneBit(0);
			else
				writer.WriteOneBit(1);
			WriteColor(writer, this.color);
			writer.WriteDoubleTagged(this.linetypeScale);
			writer.WriteTwoBits(this.linetypeFlags);
			writer.WriteTwoBits(this.materialFlags);
			writer.WriteByte((byte)this.shadowFlags);
			writer.WriteTwoBits((int)this.plotStyleFlags);
			// These bits decide which visual style handles WriteHandlesR2010 appends, so they must
			// match the stored handles.
			writer.WriteOneBit(this.hasFullVisualStyle);
			writer.WriteOneBit(this.hasFaceVisualStyle);
			writer.WriteOneBit(this.hasEdgeVisualStyle);
			writer.WriteCompactSmallInt(this.invisibility);
			writer.WriteByte((byte)this.lineweightIndex);
		}
		/// <summary>
		/// Writes the R27 fields: the R24 layout plus the binary-data bit after the
		/// extension-dictionary bit.
		/// </summary>
		private void WriteCommonR2013(BitStream writer)
		{
			CompactInteger identity = new CompactInteger();
			identity.SetWidth(0);
			identity.SetValue(this.uniqueId);
			identity.WriteValue(writer);
			if (hasXData)
				WriteExtendedData(writer);
			writer.WriteCompactSmallInt(0);
			if (this.hasImage)
			{
				writer.WriteOneBit(1);
				writer.WriteCompactInt64((long)this.image.Length);
				for (int i = 0; i < this.image.Length; i++)
				{
					writer.WriteByte(this.image[i]);
				}

			}
			else
				writer.WriteOneBit(0);
			writer.WriteTwoBits(this.entityMode);
			writer.WriteSmallTagged(this.reactorCount);
			if (this.hasExtensionDictionary)
				writer.WriteOneBit(0);
			else
				writer.WriteOneBit(1);
			// Written back exactly as ReadCommonR2013 read it.
			writer.WriteOneBit(this.hasBinaryData);
			WriteColor(writer, this.color);
			writer.WriteDoubleTagged(this.linetypeScale);
			writer.WriteTwoBits(this.linetypeFlags);
			writer.WriteTwoBits(this.materialFlags);
			writer.WriteByte((byte)this.shadowFlags);
			writer.WriteTwoBits((int)this.plotStyleFlags);
			writer.WriteOneBit(this.hasFullVisualStyle);
			writer.WriteOneBit(this.hasFaceVisualStyle);
			writer.WriteOneBit(this.hasEdgeVisualStyle);
			writer.WriteCompactSmallInt(this.invisibility);
			writer.WriteByte((byte)this.lineweightIndex);
		}

		/// <summary>
		/// Must run after ReadEntity, whose modes and flags tell each handle reader what to expect;
		/// versions outside the five listed read nothing.
		/// </summary>
		internal void ReadHandles(BitStream reader)
		{
			if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R15)
			{
				ReadHandlesR2k(reader);
			}
			else if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R18)
			{
				ReadHandlesR2004(reader);
			}
			else if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R21)
			{
				ReadHandlesR2007(reader);
			}
			else if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R24)
			{
				ReadHandlesR2010(reader);
			}
			else if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R27)
			{
				// R27 reuses the R24 handle reader because the handle stream has the same fields
				// in both.
				ReadHandlesR2010(reader);
			}
		}

		/// <summary>
		/// R15 handle order: owner (entity mode 0), reactors, extension dictionary, previous and
		/// next links (noLinks 0), layer, then linetype and plot style when their flags call for
		/// them.
		/// </summary>
		private void ReadHandlesR2k(BitStream reader)
		{
			// ownerHandle exists only in this case, and WriteHandlesR2k writes it under the same
			// condition.
			if (entityMode == 0)
			{
				this.ownerHandle = new CompactInteger();
				ownerHandle.ReadValue(reader);
			}
			CompactInteger objhan = new CompactInteger();
			ulong udouble;
			// One objhan is reused for every handle; GetValue copies each number out before the
			// next ReadValue.
			for (int i = 0; i < reactorCount; i++)
			{
				objhan.ReadValue(reader);
				this.ownedHandles.Add(objhan.GetValue());
			}
			// R15 always carries this handle; zero means no extension dictionary, which is also
			// what WriteHandlesR2k writes when none exists.
			objhan.ReadValue(reader);
			if (objhan.GetValue() == 0)
			{
				this.hasExtensionDictionary = false;
			}
			else
			{
				this.extensionDictionaryHandle = objhan.GetValue();
				this.hasExtensionDictionary = true;
			}
			if (noLinks == 0)
			{
				this.previousEntity = new CompactInteger();
				previousEntity.ReadValue(reader);
				int tmp = this.previousEntity.GetWidth();
				// The width code decides how the value relates to uniqueId: 0x06 gives uniqueId +
				// 1, 0x08 uniqueId - 1, 0x0a uniqueId + value, 0x0c uniqueId - value, and any
				// other code takes the value as an absolute handle. For example, uniqueId 0x40
				// with code 0x0a and value 3 gives 0x43.
				switch (tmp)
				{
					case 0x06:
						udouble = this.uniqueId + 1;
						break;
					case 0x08:
						udouble = this.uniqueId - 1;
						break;
					case 0x0a:
						udouble = this.uniqueId + this.previousEntity.GetValue();
						break;
					case 0x0c:
						udouble = this.uniqueId - this.previousEntity.GetValue();
						break;
					default:
						udouble = this.previousEntity.GetValue();
						break;
				}
				this.previousEntityHandle = udouble;
				this.nextEntity = new CompactInteger();
				this.nextEntity.ReadValue(reader);
				switch (this.nextEntity.GetWidth())
				{
					case 0x06:
						udouble = this.uniqueId + 1;
						break;
					case 0x08:
						udouble = this.uniqueId - 1;
						break;
					case 0x0a:
						udouble = this.uniqueId + this.nextEntity.GetValue();
						break;
					case 0x0c:
						udouble = this.uniqueId - this.nextEntity.GetValue();
						break;
					default:
						udouble = this.nextEntity.GetValue();
						break;
				}
				this.nextEntityHandle = udouble;
			}
			else
			{
				// When the entity has no explicit links, its neighbours are taken as the handles
				// just below and above its own.
				this.previousEntityHandle = this.uniqueId - 1L;
				this.nextEntityHandle = this.uniqueId + 1L;
			}
			objhan.ReadValue(reader);
			this.layerHandle = objhan.GetValue();
			// The linetype handle is present only for flag 3, the case in which the Linetype
			// getter looks it up.
			if (this.linetypeFlags == 3)
			{
				objhan.ReadValue(reader);
				this.linetypeHandle = objhan.GetValue();
			}
			// The stored plot style handle is turned into a name through the ACAD_COLOR named
			// dictionary; a missing dictionary or an empty name falls back to ByColor.
			if (this.plotStyleFlags == EntityFlags.HandlePresent)
			{
				objhan.ReadValue(reader);
				this.plotStyleHandle = objhan.GetValue();
				string d = string.Empty;
				try
				{
					d = ((Dictionary)drawing.NamedObjects["ACAD_COLOR"]).FindNameByHandle(this.plotStyleHandle);
					if (d == string.Empty)
					{
						d = "ByColor";
					}
				}
				catch (KeyNotFoundException e)
				{
					d = "ByColor";
				}
				this.plotStyle.SetName(d);
			}
		}

		/// <summary>
		/// R18 handle order: owner, reactors, extension dictionary when the entity bit said so,
		/// colour-book handle, layer, linetype, plot style. No neighbour links are read in this
		/// layout.
		/// </summary>
		private void ReadHandlesR2004(BitStream reader)
		{
			CompactInteger objhan = new CompactInteger();
			int i;
			if (entityMode == 0)
			{
				this.ownerHandle = new CompactInteger();
				ownerHandle.ReadValue(reader);
			}
			for (i = 0; i < reactorCount; i++)
			{
				objhan.ReadValue(reader);
				this.ownedHandles.Add(objhan.GetValue());
			}
			if (hasExtensionDictionary)
			{
				objhan.ReadValue(reader);
				this.extensionDictionaryHandle = objhan.GetValue();
			}
			// ReadColor left the colour null for a colour-book colour, so it is replaced here from
			// the cached DbColor object that the handle names.
			if (usesColorBook)
			{
				objhan.ReadValue(reader);
				this.colorBookHandle = objhan.GetValue();
				ColorDrawingObject colorObject = (ColorDrawingObject) this.drawing.GetObjectTable().GetObjectOfTypeCached(this.colorBookHandle, ObjectType.DbColor, false);
				this.color = colorObject.GetColor();
			}
			// The layer handle is always present and feeds the lazy Layer getter.
			objhan.ReadValue(reader);
			this.layerHandle = objhan.GetValue();
			if (this.linetypeFlags == 3)
			{
				objhan.ReadValue(reader);
				this.linetypeHandle = objhan.GetValue();
			}
			if (this.plotStyleFlags == EntityFlags.HandlePresent)
			{
				string d = string.Empty;
				objhan.ReadValue(reader);
				this.plotStyleHandle = objhan.GetValue();
				try
				{
					d = ((Dictionary)drawing.NamedObjects["ACAD_COLOR"]).FindNameByHandle(this.plotStyleHandle);
					if (d == string.Empty)
					{
						d = "ByColor";
					}
				}
				catch (KeyNotFoundException e)
				{
					d = "ByColor";
				}
				this.plotStyle.SetName(d);
			}
		}

		/// <summary>
		/// R21 handle order: as R18, with a material handle after the linetype handle when
		/// materialFlags is 3.
		/// </summary>
		private void ReadHandlesR2007(BitStream reader)
		{
			CompactInteger objhan = new CompactInteger();
			int i;
			if (entityMode == 0)
			{
				this.ownerHandle = new CompactInteger();
				ownerHandle.ReadValue(reader);
			}
			for (i = 0; i < reactorCount; i++)
			{
				objhan.ReadValue(reader);
				this.ownedHandles.Add(objhan.GetValue());
			}
			if (hasExtensionDictionary)
			{
				objhan.ReadValue(reader);
				this.extensionDictionaryHandle = objhan.GetValue();
			}
			if (this.usesColorBook)
			{
				objhan.ReadValue(reader);
				this.colorBookHandle = objhan.GetValue();
				ColorDrawingObject colorObject = (ColorDrawingObject) this.drawing.GetObjectTable().GetObjectOfTypeCached(this.colorBookHandle, ObjectType.DbColor, false);
				this.color = colorObject.GetColor();
			}
			objhan.ReadValue(reader);
			this.layerHandle = objhan.GetValue();
			if (this.linetypeFlags == 3)
			{
				objhan.ReadValue(reader);
				this.linetypeHandle = objhan.GetValue();
			}
			// Placed between linetype and plot style handles, matching the order WriteHandlesR2007
			// writes them.
			if (this.materialFlags == 3)
			{
				objhan.ReadValue(reader);
				this.materialHandle = objhan.GetValue();

			}
			if (this.plotStyleFlags == EntityFlags.HandlePresent)
			{
				string d = string.Empty;
				objhan.ReadValue(reader);
				this.plotStyleHandle = objhan.GetValue();
				try
				{
					d = ((Dictionary)drawing.NamedObjects["ACAD_COLOR"]).FindNameByHandle(this.plotStyleHandle);
					if (d == string.Empty)
					{
						d = "ByColor";
					}
				}
				catch (KeyNotFoundException e)
				{
					d = "ByColor";
				}
				this.plotStyle.SetName(d);
			}
		}

		/// <summary>
		/// R24 and R27 handle order: as R21, followed by up to three visual style handles, one for
		/// each nonzero bit read by the entity reader.
		/// </summary>
		private void ReadHandlesR2010(BitStream reader)
		{
			CompactInteger objhan = new CompactInteger();
			int i;
			if (entityMode == 0)
			{
				this.ownerHandle = new CompactInteger();
				ownerHandle.ReadValue(reader);
			}
			for (i = 0; i < reactorCount; i++)
			{
				objhan.ReadValue(reader);
				this.ownedHandles.Add(objhan.GetValue());
			}
			if (hasExtensionDictionary)
			{
				objhan.ReadValue(reader);
				this.extensionDictionaryHandle = objhan.GetValue();
			}
			if (this.usesColorBook)
			{
				objhan.ReadValue(reader);
				this.colorBookHandle = objhan.GetValue();
				ColorDrawingObject colorObject = (ColorDrawingObject) this.drawing.GetObjectTable().GetObjectOfTypeCached(this.colorBookHandle, ObjectType.DbColor, false);
				this.color = colorObject.GetColor();
			}
			objhan.ReadValue(reader);
			this.layerHandle = objhan.GetValue();
			if (this.linetypeFlags == 3)
			{
				objhan.ReadValue(reader);
				this.linetypeHandle = objhan.GetValue();
			}
			if (this.materialFlags == 3)
			{
				objhan.ReadValue(reader);
				this.materialHandle = objhan.GetValue();

			}
			if (this.plotStyleFlags == EntityFlags.HandlePresent)
			{
				string d = string.Empty;
				objhan.ReadValue(reader);
				this.plotStyleHandle = objhan.GetValue();
				try
				{
					d = ((Dictionary)drawing.NamedObjects["ACAD_COLOR"]).FindNameByHandle(this.plotStyleHandle);
					if (d == string.Empty)
					{
						d = "ByColor";
					}
				}
				catch (KeyNotFoundException e)
				{
					d = "ByColor";
				}
				this.plotStyle.SetName(d);
			}
			// The three visual style handles come last and in the fixed order full, face, edge.
			if (this.hasFullVisualStyle != 0)
			{
				objhan.ReadValue(reader);

				this.fullVisualStyleHandle = objhan.GetValue();
			}
			if (this.hasFaceVisualStyle != 0)
			{
				objhan.ReadValue(reader);
				this.faceVisualStyleHandle = objhan.GetValue();
			}
			if (this.hasEdgeVisualStyle != 0)
			{

				objhan.ReadValue(reader);
				this.edgeVisualStyleHandle = objhan.GetValue();
			}

		}

		/// <summary>
		/// Mirrors ReadHandles: R27 also uses the R24 writer, and unlisted versions write nothing.
		/// </summary>
		internal void WriteHandles(BitStream writer)
		{
			if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R15)
			{
				WriteHandlesR2k(writer);
			}
			else if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R18)
			{
				WriteHandlesR2004(writer);
			}
			else if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R21)
			{
				WriteHandlesR2007(writer);
			}
			else if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R24)
			{
				WriteHandlesR2010(writer);
			}
			else if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R27)
			{
				WriteHandlesR2010(writer);
			}
		}

		/// <summary>
		/// Writes R15 handles in the order ReadHandlesR2k reads them; reactor handles use width 4,
		/// the extension dictionary width 3, and layer, linetype and plot style width 5.
		/// </summary>
		private void WriteHandlesR2k(BitStream writer)
		{
			// ownerHandle is only created when entityMode is 0 on reading, so the same test guards
			// this write.
			if (this.entityMode == 0)
				this.ownerHandle.WriteValue(writer);
			CompactInteger objhan = new CompactInteger();
			// Indexes ownedHandles from 0 to reactorCount - 1, so the list needs at least
			// reactorCount entries, as each ReadHandles call appends.
			for (int i = 0; i < this.reactorCount; i++)
			{
				objhan.SetWidth(4);
				objhan.SetValue(this.ownedHandles[i]);
				objhan.WriteValue(writer);
			}
			// A zero handle is written when there is no extension dictionary, which ReadHandlesR2k
			// reads back as none.
			objhan.SetWidth(3);
			if (this.hasExtensionDictionary)
				objhan.SetValue(this.extensionDictionaryHandle);
			else
				objhan.SetValue(0ul);
			objhan.WriteValue(writer);
			// The raw neighbour handle objects from reading are written unchanged, keeping their
			// width codes; the resolved handle numbers are not used here.
			if (this.noLinks == 0)
			{
				this.previousEntity.WriteValue(writer);
				this.nextEntity.WriteValue(writer);
			}
			objhan.SetWidth(5);
			objhan.SetValue(this.layerHandle);
			objhan.WriteValue(writer);
			if (this.linetypeFlags == 3)
			{
				objhan.SetWidth(5);
				objhan.SetValue(this.linetypeHandle);
				objhan.WriteValue(writer);
			}

			if (this.plotStyleFlags == EntityFlags.HandlePresent)
			{
				objhan.SetWidth(5);
				objhan.SetValue(this.plotStyleHandle);
				objhan.WriteValue(writer);
			}
		}

		/// <summary>
		/// Writes R18 handles in ReadHandlesR2004 order, with the extension dictionary and
		/// colour-book handles only when their flags are set.
		/// </summary>
		private void WriteHandlesR2004(BitStream writer)
		{

			if (this.entityMode == 0)
				this.ownerHandle.WriteValue(writer);
			CompactInteger objhan = new CompactInteger();
			for (int i = 0; i < this.reactorCount; i++)
			{
				objhan.SetWidth(4);
				objhan.SetValue(this.ownedHandles[i]);
				objhan.WriteValue(writer);
			}
			// Unlike R15, no placeholder is written when there is no dictionary, matching the
			// entity-data bit that told the reader whether to expect one.
			if (this.hasExtensionDictionary)
			{
				objhan.SetWidth(3);
				objhan.SetValue(this.extensionDictionaryHandle);
				objhan.WriteValue(writer);
			}
			// The colour-book handle sits between the extension dictionary and the layer, where
			// ReadHandlesR2004 expects it.
			if (this.usesColorBook)
			{
				objhan.SetWidth(5);
				objhan.SetValue(this.colorBookHandle);
				objhan.WriteValue(writer);
			}
			objhan.SetWidth(5);
			objhan.SetValue(this.layerHandle);
			objhan.WriteValue(writer);
			if (this.linetypeFlags == 3)
			{
				objhan.SetWidth(5);
				objhan.SetValue(this.linetypeHandle);
				objhan.WriteValue(writer);
			}
			if (this.plotStyleFlags == EntityFlags.HandlePresent)
			{
				objhan.SetWidth(5);
				objhan.SetValue(this.plotStyleHandle);
				objhan.WriteValue(writer);
			}
		}

		/// <summary>
		/// Writes R21 handles: the R18 sequence plus the material handle after the linetype handle.
		/// </summary>
		private void WriteHandlesR2007(BitStream writer)
		{
			if (this.entityMode == 0)
				this.ownerHandle.WriteValue(writer);
			CompactInteger objhan = new CompactInteger();
			for (int i = 0; i < this.reactorCount; i++)
			{
				objhan.SetWidth(4);
				objhan.SetValue(this.ownedHandles[i]);
				objhan.WriteValue(writer);
			}
			if (this.hasExtensionDictionary)
			{
				objhan.SetWidth(3);
				objhan.SetValue(this.extensionDictionaryHandle);
				objhan.WriteValue(writer);
			}
			if (this.usesColorBook)
			{
				objhan.SetWidth(5);
				objhan.SetValue(this.colorBookHandle);
				objhan.WriteValue(writer);
			}
			objhan.SetWidth(5);
			objhan.SetValue(this.layerHandle);
			objhan.WriteValue(writer);
			if (this.linetypeFlags == 3)
			{
				objhan.SetWidth(5);
				objhan.SetValue(this.linetypeHandle);
				objhan.WriteValue(writer);
			}
			// Written only for material flag 3, the value that made the reader consume a material
			// handle.
			if (this.materialFlags == 3)
			{
				objhan.SetWidth(5);
				objhan.SetValue(this.materialHandle);
				objhan.WriteValue(writer);
			}
			if (this.plotStyleFlags == EntityFlags.HandlePresent)
			{
				objhan.SetWidth(5);
				objhan.SetValue(this.plotStyleHandle);
				objhan.WriteValue(writer);
			}
		}

		/// <summary>
		/// Writes R24 and R27 handles: the R21 sequence followed by each visual style handle whose
		/// bit is nonzero.
		/// </summary>
		private void WriteHandlesR2010(BitStream writer)
		{
			if (this.entityMode == 0)
				this.ownerHandle.WriteValue(writer);
			CompactInteger objhan = new CompactInteger();
			for (int i = 0; i < this.reactorCount; i++)
			{
				objhan.SetWidth(4);
				objhan.SetValue(this.ownedHandles[i]);
				objhan.WriteValue(writer);
			}
			if (this.hasExtensionDictionary)
			{
				objhan.SetWidth(3);
				objhan.SetValue(this.extensionDictionaryHandle);
				objhan.WriteValue(writer);
			}
			if (this.usesColorBook)
			{
				objhan.SetWidth(5);
				objhan.SetValue(this.colorBookHandle);
				objhan.WriteValue(writer);
			}
			objhan.SetWidth(5);
			objhan.SetValue(this.layerHandle);
			objhan.WriteValue(writer);
			if (this.linetypeFlags == 3)
			{
				objhan.SetWidth(5);
				objhan.SetValue(this.linetypeHandle);
				objhan.WriteValue(writer);
			}
			if (this.materialFlags == 3)
			{
				objhan.SetWidth(5);
				objhan.SetValue(this.materialHandle);
				objhan.WriteValue(writer);
			}
			if (this.plotStyleFlags == EntityFlags.HandlePresent)
			{
				objhan.SetWidth(5);
				objhan.SetValue(this.plotStyleHandle);
				objhan.WriteValue(writer);
			}
			// These three must stay last and in this order to match ReadHandlesR2010.
			if (this.hasFullVisualStyle != 0)
			{
				objhan.SetWidth(5);
				objhan.SetValue(this.fullVisualStyleHandle);
				objhan.WriteValue(writer);
			}
			if (this.hasFaceVisualStyle != 0)
			{
				objhan.SetWidth(5);
				objhan.SetValue(this.faceVisualStyleHandle);
				objhan.WriteValue(writer);
			}
			if (this.hasEdgeVisualStyle != 0)
			{
				objhan.SetWidth(5);
				objhan.SetValue(this.edgeVisualStyleHandle);
				objhan.WriteValue(writer);
			}

		}


		/// <summary>
		/// Reads the preview image bytes; the buffer grows with the bytes actually read.
		/// </summary>
		private static byte[] ReadImageBytes(BitStream reader, long len)
		{
			// Each of the len bytes is read from the stream one at a time; callers only pass a
			// length greater than zero, and the R15 to R21 readers pass an int that widens to
			// long.
			using (System.IO.MemoryStream buffer = new System.IO.MemoryStream())
			{
				for (long i = 0; i < len; i++)
				{
					buffer.WriteByte((byte)(reader.ReadByte() & 0xff));
				}
				return buffer.ToArray();
			}
		}

		/// <summary>
		/// Return the Hyperlink object contained in XData, if it exist.
		/// </summary>
		private Hyperlink ReadHyperlinks()
		{
			// Looks for the HyperlinkFilter application in the extended data and walks its items
			// to fill the URL, description and named location.
			Hyperlink result = null;
			RegAppExtendedData sc = null;
			if (this.HasXData)
			{
				try
				{
					// hasHyperlink is set before the lookup and cleared by the
					// KeyNotFoundException handler, so it ends true only when the application
					// entry exists.
					this.hasHyperlink = true;
					sc = this.ExtendedData["HyperlinkFilter"];
				}
				catch (KeyNotFoundException e)
				{
					this.hasHyperlink = false;
				}
				if (this.hasHyperlink)
				{
					ExtendedDataItem ed;
					bool isFirst = true;
					bool started = false;
					bool isSubAddress = false;
					bool isComment = false;
					// The first type 1000 item is the URL. A type 1002 "{" seen after it opens a
					// group, whose next two type 1000 items become the description and then the
					// named location, and a "}" inside the group stops the walk. Items [1000 "u",
					// 1002 "{", 1000 "d", 1000 "n", 1002 "}"] give URL u, description d and named
					// location n.
					for (int i = 0; i < sc.DataItems.Count; i++)
					{
						ed = sc.DataItems[i];
						if (ed.DataType == 1000)
						{
							if (isFirst)
							{
								result = new Hyperlink();
								result.SetUrl(ed.Value.ToString());
								isFirst = false;
							}
							else if (started && !isSubAddress)
							{
								result.SetDescription(ed.Value.ToString());
								isSubAddress = true;
							}
							else if (started && !isComment)
							{
								result.SetNamedLocation(ed.Value.ToString());
								isComment = true;
							}

						}
						else if (ed.DataType == 1002)
						{
							// A "{" before the URL string is ignored because isFirst is still
							// true, and a "}" only ends the loop once a group has started.
							if (ed.Value.ToString() == "{" && !isFirst)
								started = true;
							else if (started && ed.Value.ToString() == "}")
								break;
						}
					}
				}
			}
			else
			{
				this.hasHyperlink = false;
			}
			return result;

		}


		/// <summary>
		/// Reads the color used by a dwg entity.
		/// </summary>
		/// <param name="idr">Bit stream to read from.</param>
		/// <param name="usesColorBook">set to true if the color is taken from a color book object.</param>
		private Color ReadColor(BitStream idr, out bool usesColorBook)
		{
			// Decodes one compact short of flags: bit 0x8000 clear means the low 12 bits are a
			// colour index (flags 0x0007 gives index 7). With 0x8000 set, bit 0x4000 chooses
			// between an RGB word and a colour-book colour. Bit 0x2000 says a transparency word
			// follows.
			int flags;
			uint dword;
			Color result = null;
			usesColorBook = false;
			flags = idr.ReadCompactSmallInt();
			if ((flags & 0x8000) == 0)
			{
				result = new Color();
				result.SetColorIndex(flags & 0xfff);
				usesColorBook = false;
			}
			else
			{
				// The tagged word's low 24 bits are the RGB value, and the low 12 bits of the
				// flags go along as the index.
				if ((flags & 0x4000) == 0)
				{
					// using RGB color
					dword = (uint)idr.ReadSmallTagged();
					result = new Color();
					result.SetTrueColor(dword & 0xffffff, flags & 0xfff);
					usesColorBook = false;
				}
				else // using color book color
				{
					// The word is read only to advance the stream; the result stays null until
					// ReadHandles reads the colour-book handle and replaces it.
					idr.ReadSmallTagged();
					usesColorBook = true;
				}
			}
			uint dword2;
			// With no transparency word the value is 0, which ReadTransparency turns into ByLayer.
			if ((flags & 0x2000) != 0) // has transparency info.
			{
				dword2 = (uint)idr.ReadSmallTagged();
			}
			else
			{
				dword2 = 0x0;
			}
			ReadTransparency(dword2);
			return result;
		}

		private void ReadTransparency(uint data)
		{
			// The top byte selects the kind: 0x02 keeps the low byte as the value (0x02000080
			// gives 128), 0x01 is ByBlock, 0x00 is ByLayer, and any other top byte sets the value
			// to 255.
			if ((data & 0xff000000) == 0x02000000)
			{
				int alpha = (int)(data & 0xff);
				transparency.SetValue(alpha);
			}
			else if ((data & 0xff000000) == 0x01000000)
			{
				transparency.SetByBlock();
			}
			else if ((data & 0xff000000) == 0x00000000)
			{
				transparency.SetByLayer();
			}
			else
				transparency.SetValue(0xff);
		}
		/// <summary>
		/// Writes the color used by the current entity.
		/// </summary>
		/// <param name="idw">Bit stream to write to.</param>
		/// <param name="c">Color to write.</param>
		private void WriteColor(BitStream idw, Color c)
		{
			// Builds the flags that ReadColor decodes, then writes at most one colour word and one
			// transparency word after them, in that order.
			int flags = 0x0000;
			bool saveTrueCol = false;
			bool hasTransparency = false;

			flags = c.ColorIndex;
			// A non-index colour is written as 256 for ByLayer, 0 for ByBlock, or otherwise as the
			// index with 0x8000 set, plus 0x4000 for a named colour.
			if (!c.IsAciColor)
			{
				if (c.IsByLayer)
					flags = 256;
				else if (c.IsByBlock)
					flags = 0;
				else
				{
					// using RGB color
					flags |= 0x8000;
					if (c.IsNamedColor)
						flags |= 0x4000;
					saveTrueCol = true;
				}
			}

			// ByLayer transparency is written as no word at all, which ReadColor reads back as
			// data 0 and so ByLayer again.
			if (!transparency.IsByLayer)
			{
				flags |= 0x2000; // has Alpha channel
				hasTransparency = true;
			}

			idw.WriteCompactSmallInt(flags);
			int transp;
			int data;
			if (saveTrueCol)
			{
				// One word is written for both RGB and named colours, matching the single word
				// ReadColor consumes; ReadColor keeps only the low 24 bits, so the high byte set
				// here does not change the colour read back.
				data = unchecked((int)0xC2000000) | (int)c.TrueColor;
				idw.WriteSmallTagged(data);
			}
			if (hasTransparency)
			{
				// Uses the same top-byte codes ReadTransparency decodes: 0x01 for ByBlock, 0x02
				// with the value in the low byte, and 0x02 with 255 for any other state.
				if (transparency.IsByBlock)
					transp = 0x01000000;
				else if (transparency.IsByValue)
					transp = 0x02000000 | transparency.Value;
				else
					transp = 0x020000FF;
				idw.WriteSmallTagged(transp);
			}

		}
	}
}
