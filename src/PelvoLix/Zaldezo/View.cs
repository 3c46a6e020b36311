/*
 * Holds one named view decoded from a binary object record: its height and width, 2D center, 3D
 * target and direction, twist, lens length, clip distances, mode bits, render mode, paperspace
 * flag and an optional associated coordinate system. ReadFromBytes sends the bytes to one of five
 * version-specific readers. Each reader walks the main bit stream in a fixed field order, then
 * jumps with SeekBitPosition to a separate handle section to read object references. The readers
 * set every field once, and read-only properties expose them. NamedUCS and BaseUCS look up their
 * UCS objects in the drawing's object table on first access, using handles the reader saved.
 */
namespace PelvoLix.Zaldezo
{
    using global::System;
    using global::System.Diagnostics;

    public class View : DrawingObject
    {
        [DebuggerBrowsable(state: DebuggerBrowsableState.Never)]
        
        private string name;

        [DebuggerBrowsable(state: DebuggerBrowsableState.Never)]
        
        private double height;

        [DebuggerBrowsable(state: DebuggerBrowsableState.Never)]
        
        private double width;

        [DebuggerBrowsable(state: DebuggerBrowsableState.Never)]
        
        private Point2d center;

        [DebuggerBrowsable(state: DebuggerBrowsableState.Never)]
        
        private Point3d target;

        [DebuggerBrowsable(state: DebuggerBrowsableState.Never)]
        
        private Point3d direction;

        [DebuggerBrowsable(state: DebuggerBrowsableState.Never)]
        
        private double twistAngle;

        [DebuggerBrowsable(state: DebuggerBrowsableState.Never)]
        
        private double lensLength;

        [DebuggerBrowsable(state: DebuggerBrowsableState.Never)]
        
        private double frontClip;

        [DebuggerBrowsable(state: DebuggerBrowsableState.Never)]
        
        private double backClip;

        [DebuggerBrowsable(state: DebuggerBrowsableState.Never)]
        
        private int viewMode;

        [DebuggerBrowsable(state: DebuggerBrowsableState.Never)]
        
        private RenderMode renderMode;

        [DebuggerBrowsable(state: DebuggerBrowsableState.Never)]
        
        private bool isPaperspace;

        [DebuggerBrowsable(state: DebuggerBrowsableState.Never)]
        
        private bool hasAssociatedUcs;

        [DebuggerBrowsable(state: DebuggerBrowsableState.Never)]
        
        private Point3d ucsOrigin;

        [DebuggerBrowsable(state: DebuggerBrowsableState.Never)]
        
        private Point3d ucsXAxisVector;

        [DebuggerBrowsable(state: DebuggerBrowsableState.Never)]
        
        private Point3d ucsYAxisVector;

        [DebuggerBrowsable(state: DebuggerBrowsableState.Never)]
        
        private double ucsElevation;

        [DebuggerBrowsable(state: DebuggerBrowsableState.Never)]
        
        private OrthographicViewType orthographicViewType;

        [DebuggerBrowsable(state: DebuggerBrowsableState.Never)]
        
        private bool isOrthographic;

        [DebuggerBrowsable(state: DebuggerBrowsableState.Never)]
        
        private UCSType ucsType;

        [DebuggerBrowsable(state: DebuggerBrowsableState.Never)]
        
        private ulong namedUcsHandle;

        [DebuggerBrowsable(state: DebuggerBrowsableState.Never)]
        
        private UCS namedUcs;

        [DebuggerBrowsable(state: DebuggerBrowsableState.Never)]
        
        private BaseUCSType baseUcsType;

        [DebuggerBrowsable(state: DebuggerBrowsableState.Never)]
        
        private ulong baseUcsHandle;

        [DebuggerBrowsable(state: DebuggerBrowsableState.Never)]
        
        private UCS baseUcs;

        /// <summary>
        /// Starts with no associated UCS, so a view that was never read reports none; objectKind
        /// tags the object as a View for the base class.
        /// </summary>
        internal View(Drawing drawing) : base(drawing)
        {
            hasAssociatedUcs = false;
            objectKind = ObjectType.View;
        }

        public string Name
        {
            
            get
            {
                return this.name;
            }
        }

        public double Height
        {
            
            get
            {
                return this.height;
            }
        }

        public double Width
        {
            
            get
            {
                return this.width;
            }
        }

        public Point2d Center
        {
            
            get
            {
                return this.center;
            }
        }

        public Point3d Target
        {
            
            get
            {
                return this.target;
            }
        }

        public Point3d Direction
        {
            
            get
            {
                return this.direction;
            }
        }

        public double TwistAngle
        {
            
            get
            {
                return this.twistAngle;
            }
        }

        public double LensLength
        {
            
            get
            {
                return this.lensLength;
            }
        }

        public double FrontClip
        {
            
            get
            {
                return this.frontClip;
            }
        }

        public double BackClip
        {
            
            get
            {
                return this.backClip;
            }
        }

        /// <summary>
        /// The int field is widened to double on return, so a mode of 21 (bits 1, 4 and 16 set)
        /// comes back as 21.0.
        /// </summary>
        public double ViewMode
        {
            
            get
            {
                return this.viewMode;
            }
        }

        public RenderMode RenderMode
        {
            
            get
            {
                return this.renderMode;
            }
        }

        public bool IsPaperspace
        {
            
            get
            {
                return this.isPaperspace;
            }
        }

        public bool HasAssociatedUCS
        {
            
            get
            {
                return this.hasAssociatedUcs;
            }
        }

        public Point3d UCSOrigin
        {
            
            get
            {
                return this.ucsOrigin;
            }
        }

        public Point3d UCSXAxisVector
        {
            
            get
            {
                return this.ucsXAxisVector;
            }
        }

        public Point3d UCSYAxisVector
        {
            
            get
            {
                return this.ucsYAxisVector;
            }
        }

        public double UCSElevation
        {
            
            get
            {
                return this.ucsElevation;
            }
        }

        public OrthographicViewType OrthographicViewType
        {
            
            get
            {
                return this.orthographicViewType;
            }
        }

        public bool IsOrthographic
        {
            
            get
            {
                return this.isOrthographic;
            }
        }

        public UCSType UCSType
        {
            
            get
            {
                return this.ucsType;
            }
        }

        public UCS NamedUCS
        {
            
            // The table lookup runs only while the type is Named and nothing is cached, so the
            // first call resolves namedUcsHandle and later calls reuse the result. For an Unnamed
            // type it returns the field unchanged, which stays null.
            get
            {
                if (this.ucsType == UCSType.Named && this.namedUcs == null)
                {
                    this.namedUcs = (UCS)this.drawing.GetObjectTable().GetObjectOfType(this.namedUcsHandle, ObjectType.UCS);
                }
                return this.namedUcs;
            }
        }

        public BaseUCSType BaseUCSType
        {
            
            get
            {
                return this.baseUcsType;
            }
        }

        public UCS BaseUCS
        {
            
            // Same lazy pattern as NamedUCS: the handle is resolved only when baseUcsType is UCS.
            // For World or None the cache is never filled and the result is null.
            get
            {
                if (this.baseUcsType == BaseUCSType.UCS && this.baseUcs == null)
                {
                    this.baseUcs = (UCS)this.drawing.GetObjectTable().GetObjectOfType(this.baseUcsHandle, ObjectType.UCS);
                }
                return this.baseUcs;
            }
        }

        /// <summary>
        /// Any version outside these five matches no branch, so the call returns without reading
        /// and every field keeps its current value.
        /// </summary>
        internal override void ReadFromBytes(byte[] arr, FileVersion fileVersion)
        {
            if (fileVersion == FileVersion.R15)
            {
                this.ReadR15(arr);
            }
            else if (fileVersion == FileVersion.R18)
            {
                this.ReadR18(arr);
            }
            else if (fileVersion == FileVersion.R21)
            {
                this.ReadR21(arr);
            }
            else if (fileVersion == FileVersion.R24)
            {
                this.ReadR24(arr);
            }
            else if (fileVersion == FileVersion.R27)
            {
                this.ReadR27(arr);
            }
        }

        private void ReadR15(byte[] data)
        {
            // The readers share a layout: the leading field gives dataSize, and the Int32 read
            // next gives num. SeekBitPosition later takes both to reach the handle section.
            BitStream stream = new BitStream(data);
            stream.ReadCompactInt32WithLength(out var dataSize);
            // Read and dropped only to advance the stream to the Int32 that follows.
            stream.ReadCompactSmallInt();
            var num = stream.ReadInt32();
            // A single CompactInteger is reused for every handle in this method; GetValue always
            // reflects the most recent ReadValue.
            var handle = new CompactInteger();
            handle.ReadValue(stream);
            uniqueId = handle.GetValue();
            // A zero count means no extended data follows. Otherwise ReadExtendedData consumes
            // that many units, so the stream lands on the next field.
            int num2 = stream.ReadCompactSmallInt();
            if (num2 == 0)
            {
                hasXData = false;
            }
            else
            {
                this.ReadExtendedData(num2, stream);
                hasXData = true;
            }
            // Counts the handles skipped in the handle section; it must be read here even though
            // it is used only after the seek.
            int num3 = stream.ReadSmallTagged();
            this.name = stream.ReadString();
            // These values are read and dropped purely to keep the bit position aligned with the
            // fixed field order; removing any read shifts every later field.
            var unknownBit = stream.ReadOneBit();
            var num4 = stream.ReadCompactSmallInt();
            num4--;
            var num7 = stream.ReadOneBit();
            this.height = stream.ReadDoubleTagged();
            this.width = stream.ReadDoubleTagged();
            this.center = stream.ReadPoint2dRaw();
            this.target = stream.ReadPoint3dDouble();
            this.direction = stream.ReadPoint3dDouble();
            this.twistAngle = stream.ReadDoubleTagged();
            this.lensLength = stream.ReadDoubleTagged();
            this.frontClip = stream.ReadDoubleTagged();
            this.backClip = stream.ReadDoubleTagged();
            // Example: bits 1, 0, 1, 1 in that order give 1 + 4 + 16 = 21.
            var rawValue = 0;
            var num5 = stream.ReadOneBit();
            if (num5 == 1)
            {
                rawValue++;
            }
            num5 = stream.ReadOneBit();
            if (num5 == 1)
            {
                rawValue += 2;
            }
            num5 = stream.ReadOneBit();
            if (num5 == 1)
            {
                rawValue += 4;
            }
            num5 = stream.ReadOneBit();
            if (num5 == 1)
            {
                rawValue += 16;
            }
            this.viewMode = rawValue;
            // A single byte cast straight to the enum, with no range check.
            this.renderMode = (RenderMode)stream.ReadByte();
            int num6 = stream.ReadOneBit();
            if (num6 == 1)
            {
                isPaperspace = true;
            }
            else
            {
                isPaperspace = false;
            }
            var num8 = stream.ReadOneBit();
            if (num8 == 1)
            {
                hasAssociatedUcs = true;
            }
            else
            {
                hasAssociatedUcs = false;
            }
            // The origin, axis vectors, elevation and orthographic type are present only when the
            // flag bit is set; otherwise the stream goes on without them.
            if (hasAssociatedUcs)
            {
                ucsOrigin = stream.ReadPoint3dDouble();
                ucsXAxisVector = stream.ReadPoint3dDouble();
                ucsYAxisVector = stream.ReadPoint3dDouble();
                ucsElevation = stream.ReadDoubleTagged();
                orthographicViewType = (OrthographicViewType)stream.ReadCompactSmallInt();
                if (orthographicViewType == OrthographicViewType.None)
                {
                    isOrthographic = false;
                }
                else
                {
                    isOrthographic = true;
                }
            }
            // From here on, reads come from the handle section located by num and dataSize, not
            // from the main stream.
            stream = this.SeekBitPosition(num, dataSize, data);
            // The first handle is read and dropped.
            handle.ReadValue(stream);
            // Skips num3 handles so the next read lands on the extension dictionary handle; a
            // count of 0 skips nothing.
            for (int i = 0; i < num3; i++)
            {
                handle.ReadValue(stream);
            }
            // In R15 this handle is always present, and a zero value marks a view with no
            // extension dictionary.
            handle.ReadValue(stream);
            if (handle.GetValue() == 0L)
            {
                hasExtensionDictionary = false;
            }
            else
            {
                extensionDictionaryHandle = handle.GetValue();
                hasExtensionDictionary = true;
            }
            // One more handle is read and dropped before the UCS handles.
            handle.ReadValue(stream);
            if (hasAssociatedUcs)
            {
                // A zero handle means the UCS is unnamed; a nonzero one is kept for the NamedUCS
                // lookup.
                handle.ReadValue(stream);
                if (handle.GetValue() == 0L)
                {
                    ucsType = UCSType.Unnamed;
                }
                else
                {
                    ucsType = UCSType.Named;
                    namedUcsHandle = handle.GetValue();
                }
                // The second UCS handle is always read within this block to keep the stream
                // position. It is interpreted only for orthographic views, and a non-orthographic
                // view gets BaseUCSType.None whatever its value.
                handle.ReadValue(stream);
                if (isOrthographic)
                {
                    if (handle.GetValue() == 0L)
                    {
                        baseUcsType = BaseUCSType.World;
                    }
                    else
                    {
                        baseUcsType = BaseUCSType.UCS;
                        baseUcsHandle = handle.GetValue();
                    }
                }
                else
                {
                    baseUcsType = BaseUCSType.None;
                }
            }
        }

        /// <summary>
        /// Same layout as ReadR15, except one bit before the name decides whether an extension
        /// dictionary handle appears in the handle section.
        /// </summary>
        private void ReadR18(byte[] data)
        {
            BitStream stream = new BitStream(data);
            stream.ReadCompactInt32WithLength(out var dataSize);
            stream.ReadCompactSmallInt();
            var num = stream.ReadInt32();
            var handle = new CompactInteger();
            handle.ReadValue(stream);
            uniqueId = handle.GetValue();
            int num2 = stream.ReadCompactSmallInt();
            if (num2 == 0)
            {
                hasXData = false;
            }
            else
            {
                this.ReadExtendedData(num2, stream);
                hasXData = true;
            }
            int num3 = stream.ReadSmallTagged();
            bool flag;
            // A 0 bit means the dictionary handle is present. Unlike R15, absence is signalled
            // here rather than by a zero handle value.
            if (stream.ReadOneBit() == 0)
            {
                flag = true;
            }
            else
            {
                flag = false;
            }
            this.name = stream.ReadString();
            // Read and dropped to keep alignment, as in R15.
            int unknownBit = stream.ReadOneBit();
            var num4 = stream.ReadCompactSmallInt();
            num4--;
            int unknownBit2 = stream.ReadOneBit();
            this.height = stream.ReadDoubleTagged();
            this.width = stream.ReadDoubleTagged();
            this.center = stream.ReadPoint2dRaw();
            this.target = stream.ReadPoint3dDouble();
            this.direction = stream.ReadPoint3dDouble();
            this.twistAngle = stream.ReadDoubleTagged();
            this.lensLength = stream.ReadDoubleTagged();
            this.frontClip = stream.ReadDoubleTagged();
            this.backClip = stream.ReadDoubleTagged();
            var rawValue = 0;
            var num5 = stream.ReadOneBit();
            if (num5 == 1)
            {
                rawValue++;
            }
            num5 = stream.ReadOneBit();
            if (num5 == 1)
            {
                rawValue += 2;
            }
            num5 = stream.ReadOneBit();
            if (num5 == 1)
            {
                rawValue += 4;
            }
            num5 = stream.ReadOneBit();
            if (num5 == 1)
            {
                rawValue += 16;
            }
            this.viewMode = rawValue;
            this.renderMode = (RenderMode)stream.ReadByte();
            num5 = stream.ReadOneBit();
            if (num5 == 1)
            {
                isPaperspace = true;
            }
            else
            {
                isPaperspace = false;
            }
            var num6 = stream.ReadOneBit();
            if (num6 == 1)
            {
                hasAssociatedUcs = true;
            }
            else
            {
                hasAssociatedUcs = false;
            }
            if (hasAssociatedUcs)
            {
                ucsOrigin = stream.ReadPoint3dDouble();
                ucsXAxisVector = stream.ReadPoint3dDouble();
                ucsYAxisVector = stream.ReadPoint3dDouble();
                ucsElevation = stream.ReadDoubleTagged();
                orthographicViewType = (OrthographicViewType)stream.ReadCompactSmallInt();
                if (orthographicViewType == OrthographicViewType.None)
                {
                    isOrthographic = false;
                }
                else
                {
                    isOrthographic = true;
                }
            }
            stream = this.SeekBitPosition(num, dataSize, data);
            handle.ReadValue(stream);
            for (int i = 0; i < num3; i++)
            {
                handle.ReadValue(stream);
            }
            // The dictionary handle is read only when flagged. Reading it unconditionally would
            // shift the UCS handles by one position.
            if (flag)
            {
                handle.ReadValue(stream);
                extensionDictionaryHandle = handle.GetValue();
                hasExtensionDictionary = true;
            }
            else
            {
                hasExtensionDictionary = false;
            }
            handle.ReadValue(stream);
            if (hasAssociatedUcs)
            {
                handle.ReadValue(stream);
                if (handle.GetValue() == 0L)
                {
                    ucsType = UCSType.Unnamed;
                }
                else
                {
                    ucsType = UCSType.Named;
                    namedUcsHandle = handle.GetValue();
                }
                handle.ReadValue(stream);
                if (isOrthographic)
                {
                    if (handle.GetValue() == 0L)
                    {
                        baseUcsType = BaseUCSType.World;
                    }
                    else
                    {
                        baseUcsType = BaseUCSType.UCS;
                        baseUcsHandle = handle.GetValue();
                    }
                }
                else
                {
                    baseUcsType = BaseUCSType.None;
                }
            }
        }

        /// <summary>
        /// Like ReadR18, but the name comes from a separate string area, extra display fields are
        /// skipped after the render mode, and four handles precede the UCS handles instead of one.
        /// </summary>
        private void ReadR21(byte[] data)
        {
            BitStream stream = new BitStream(data);
            stream.ReadCompactInt32WithLength(out var dataSize);
            stream.ReadCompactSmallInt();
            var num = stream.ReadInt32();
            var handle = new CompactInteger();
            handle.ReadValue(stream);
            uniqueId = handle.GetValue();
            int num2 = stream.ReadCompactSmallInt();
            if (num2 == 0)
            {
                hasXData = false;
            }
            else
            {
                this.ReadExtendedData(num2, stream);
                hasXData = true;
            }
            int num3 = stream.ReadSmallTagged();
            bool flag;
            if (stream.ReadOneBit() == 0)
            {
                flag = true;
            }
            else
            {
                flag = false;
            }
            // Unlike R15 and R18, no name and no surrounding unknown bits sit here; the compact
            // value follows the dictionary flag directly.
            var num4 = stream.ReadCompactSmallInt();
            num4--;
            this.height = stream.ReadDoubleTagged();
            this.width = stream.ReadDoubleTagged();
            this.center = stream.ReadPoint2dRaw();
            this.target = stream.ReadPoint3dDouble();
            this.direction = stream.ReadPoint3dDouble();
            this.twistAngle = stream.ReadDoubleTagged();
            this.lensLength = stream.ReadDoubleTagged();
            this.frontClip = stream.ReadDoubleTagged();
            this.backClip = stream.ReadDoubleTagged();
            var rawValue = 0;
            var num5 = stream.ReadOneBit();
            if (num5 == 1)
            {
                rawValue++;
            }
            num5 = stream.ReadOneBit();
            if (num5 == 1)
            {
                rawValue += 2;
            }
            num5 = stream.ReadOneBit();
            if (num5 == 1)
            {
                rawValue += 4;
            }
            num5 = stream.ReadOneBit();
            if (num5 == 1)
            {
                rawValue += 16;
            }
            this.viewMode = rawValue;
            this.renderMode = (RenderMode)stream.ReadByte();
            // A bit, a byte, two doubles and a color record are consumed and discarded. They must
            // be read so that the paperspace and UCS bits line up.
            stream.ReadOneBit();
            stream.ReadByte();
            stream.ReadDoubleTagged();
            stream.ReadDoubleTagged();
            var color = new Color();
            color.ReadFrom(stream);
            num5 = stream.ReadOneBit();
            if (num5 == 1)
            {
                isPaperspace = true;
            }
            else
            {
                isPaperspace = false;
            }
            var num6 = stream.ReadOneBit();
            if (num6 == 1)
            {
                hasAssociatedUcs = true;
            }
            else
            {
                hasAssociatedUcs = false;
            }
            if (hasAssociatedUcs)
            {
                ucsOrigin = stream.ReadPoint3dDouble();
                ucsXAxisVector = stream.ReadPoint3dDouble();
                ucsYAxisVector = stream.ReadPoint3dDouble();
                ucsElevation = stream.ReadDoubleTagged();
                orthographicViewType = (OrthographicViewType)stream.ReadCompactSmallInt();
                if (orthographicViewType == OrthographicViewType.None)
                {
                    isOrthographic = false;
                }
                else
                {
                    isOrthographic = true;
                }
            }
            // The name is read from a string area found from num and dataSize. The stream is then
            // re-created at the handle position, because the string read leaves it elsewhere.
            stream = this.SeekRecordStart(num, dataSize, data);
            name = stream.ReadStringWide();
            stream = this.SeekBitPosition(num, dataSize, data);
            handle.ReadValue(stream);
            for (int i = 0; i < num3; i++)
            {
                handle.ReadValue(stream);
            }
            if (flag)
            {
                handle.ReadValue(stream);
                extensionDictionaryHandle = handle.GetValue();
                hasExtensionDictionary = true;
            }
            else
            {
                hasExtensionDictionary = false;
            }
            // Four handles are read and dropped here, against one in R15 and R18, before the
            // optional UCS handles.
            handle.ReadValue(stream);
            handle.ReadValue(stream);
            handle.ReadValue(stream);
            handle.ReadValue(stream);
            if (hasAssociatedUcs)
            {
                handle.ReadValue(stream);
                if (handle.GetValue() == 0L)
                {
                    ucsType = UCSType.Unnamed;
                }
                else
                {
                    ucsType = UCSType.Named;
                    namedUcsHandle = handle.GetValue();
                }
                handle.ReadValue(stream);
                if (isOrthographic)
                {
                    if (handle.GetValue() == 0L)
                    {
                        baseUcsType = BaseUCSType.World;
                    }
                    else
                    {
                        baseUcsType = BaseUCSType.UCS;
                        baseUcsHandle = handle.GetValue();
                    }
                }
                else
                {
                    baseUcsType = BaseUCSType.None;
                }
            }
        }

        /// <summary>
        /// The header differs from earlier versions. num is the record size in bytes, lengthInBits
        /// comes from a variable-length field whose width is returned in num2, and the seeks use
        /// num3 = num * 8 - lengthInBits as the bit position, starting at dataSize + num2. Example:
        /// num = 100 and lengthInBits = 640 give num3 = 160. Everything after the header matches
        /// ReadR21.
        /// </summary>
        private void ReadR24(byte[] data)
        {
            BitStream stream = new BitStream(data);
            int num = stream.ReadCompactInt32WithLength(out var dataSize);
            int lengthInBits = (int)stream.ReadVarUInt64WithLength(out var num2);
            int startOffset = dataSize + num2;
            int num3 = num * 8 - lengthInBits;
            // Read and dropped to advance to the handle.
            stream.ReadTaggedInt();
            var handle = new CompactInteger();
            handle.ReadValue(stream);
            uniqueId = handle.GetValue();
            int num4 = stream.ReadCompactSmallInt();
            if (num4 == 0)
            {
                hasXData = false;
            }
            else
            {
                this.ReadExtendedData(num4, stream);
                hasXData = true;
            }
            int num5 = stream.ReadSmallTagged();
            bool flag;
            if (stream.ReadOneBit() == 0)
            {
                flag = true;
            }
            else
            {
                flag = false;
            }
            var num6 = stream.ReadCompactSmallInt();
            num6--;
            this.height = stream.ReadDoubleTagged();
            this.width = stream.ReadDoubleTagged();
            this.center = stream.ReadPoint2dRaw();
            this.target = stream.ReadPoint3dDouble();
            this.direction = stream.ReadPoint3dDouble();
            this.twistAngle = stream.ReadDoubleTagged();
            this.lensLength = stream.ReadDoubleTagged();
            this.frontClip = stream.ReadDoubleTagged();
            this.backClip = stream.ReadDoubleTagged();
            var rawValue = 0;
            var num7 = stream.ReadOneBit();
            if (num7 == 1)
            {
                rawValue++;
            }
            num7 = stream.ReadOneBit();
            if (num7 == 1)
            {
                rawValue += 2;
            }
            num7 = stream.ReadOneBit();
            if (num7 == 1)
            {
                rawValue += 4;
            }
            num7 = stream.ReadOneBit();
            if (num7 == 1)
            {
                rawValue += 16;
            }
            this.viewMode = rawValue;
            this.renderMode = (RenderMode)stream.ReadByte();
            stream.ReadOneBit();
            stream.ReadByte();
            stream.ReadDoubleTagged();
            stream.ReadDoubleTagged();
            var color = new Color();
            color.ReadFrom(stream);
            num7 = stream.ReadOneBit();
            if (num7 == 1)
            {
                isPaperspace = true;
            }
            else
            {
                isPaperspace = false;
            }
            var num8 = stream.ReadOneBit();
            if (num8 == 1)
            {
                hasAssociatedUcs = true;
            }
            else
            {
                hasAssociatedUcs = false;
            }
            if (hasAssociatedUcs)
            {
                ucsOrigin = stream.ReadPoint3dDouble();
                ucsXAxisVector = stream.ReadPoint3dDouble();
                ucsYAxisVector = stream.ReadPoint3dDouble();
                ucsElevation = stream.ReadDoubleTagged();
                orthographicViewType = (OrthographicViewType)stream.ReadCompactSmallInt();
                if (orthographicViewType == OrthographicViewType.None)
                {
                    isOrthographic = false;
                }
                else
                {
                    isOrthographic = true;
                }
            }
            // Both seeks use the derived num3 and startOffset instead of the raw header values
            // used by R15 through R21.
            stream = this.SeekRecordStart(num3, startOffset, data);
            name = stream.ReadStringWide();
            stream = this.SeekBitPosition(num3, startOffset, data);
            handle.ReadValue(stream);
            for (int i = 0; i < num5; i++)
            {
                handle.ReadValue(stream);
            }
            if (flag)
            {
                handle.ReadValue(stream);
                extensionDictionaryHandle = handle.GetValue();
                hasExtensionDictionary = true;
            }
            else
            {
                hasExtensionDictionary = false;
            }
            handle.ReadValue(stream);
            handle.ReadValue(stream);
            handle.ReadValue(stream);
            handle.ReadValue(stream);
            if (hasAssociatedUcs)
            {
                handle.ReadValue(stream);
                if (handle.GetValue() == 0L)
                {
                    ucsType = UCSType.Unnamed;
                }
                else
                {
                    ucsType = UCSType.Named;
                    namedUcsHandle = handle.GetValue();
                }
                handle.ReadValue(stream);
                if (isOrthographic)
                {
                    if (handle.GetValue() == 0L)
                    {
                        baseUcsType = BaseUCSType.World;
                    }
                    else
                    {
                        baseUcsType = BaseUCSType.UCS;
                        baseUcsHandle = handle.GetValue();
                    }
                }
                else
                {
                    baseUcsType = BaseUCSType.None;
                }
            }
        }

        /// <summary>
        /// Identical to ReadR24 except for one extra bit after the dictionary flag.
        /// </summary>
        private void ReadR27(byte[] data)
        {
            BitStream stream = new BitStream(data);
            int num = stream.ReadCompactInt32WithLength(out var dataSize);
            int lengthInBits = (int)stream.ReadVarUInt64WithLength(out var num2);
            int startOffset = dataSize + num2;
            int num3 = num * 8 - lengthInBits;
            stream.ReadTaggedInt();
            var handle = new CompactInteger();
            handle.ReadValue(stream);
            uniqueId = handle.GetValue();
            int num4 = stream.ReadCompactSmallInt();
            if (num4 == 0)
            {
                hasXData = false;
            }
            else
            {
                this.ReadExtendedData(num4, stream);
                hasXData = true;
            }
            int num5 = stream.ReadSmallTagged();
            bool flag;
            if (stream.ReadOneBit() == 0)
            {
                flag = true;
            }
            else
            {
                flag = false;
            }
            // The extra R27 bit is discarded; skipping this read would misalign every following
            // field.
            stream.ReadOneBit();
            var num6 = stream.ReadCompactSmallInt();
            num6--;
            this.height = stream.ReadDoubleTagged();
            this.width = stream.ReadDoubleTagged();
            this.center = stream.ReadPoint2dRaw();
            this.target = stream.ReadPoint3dDouble();
            this.direction = stream.ReadPoint3dDouble();
            this.twistAngle = stream.ReadDoubleTagged();
            this.lensLength = stream.ReadDoubleTagged();
            this.frontClip = stream.ReadDoubleTagged();
            this.backClip = stream.ReadDoubleTagged();
            var rawValue = 0;
            var num7 = stream.ReadOneBit();
            if (num7 == 1)
            {
                rawValue++;
            }
            num7 = stream.ReadOneBit();
            if (num7 == 1)
            {
                rawValue += 2;
            }
            num7 = stream.ReadOneBit();
            if (num7 == 1)
            {
                rawValue += 4;
            }
            num7 = stream.ReadOneBit();
            if (num7 == 1)
            {
                rawValue += 16;
            }
            this.viewMode = rawValue;
            this.renderMode = (RenderMode)stream.ReadByte();
            stream.ReadOneBit();
            stream.ReadByte();
            stream.ReadDoubleTagged();
            stream.ReadDoubleTagged();
            var color = new Color();
            color.ReadFrom(stream);
            num7 = stream.ReadOneBit();
            if (num7 == 1)
            {
                isPaperspace = true;
            }
            else
            {
                isPaperspace = false;
            }
            var num8 = stream.ReadOneBit();
            if (num8 == 1)
            {
                hasAssociatedUcs = true;
            }
            else
            {
                hasAssociatedUcs = false;
            }
            if (hasAssociatedUcs)
            {
                ucsOrigin = stream.ReadPoint3dDouble();
                ucsXAxisVector = stream.ReadPoint3dDouble();
                ucsYAxisVector = stream.ReadPoint3dDouble();
                ucsElevation = stream.ReadDoubleTagged();
                orthographicViewType = (OrthographicViewType)stream.ReadCompactSmallInt();
                if (orthographicViewType == OrthographicViewType.None)
                {
                    isOrthographic = false;
                }
                else
                {
                    isOrthographic = true;
                }
            }
            // As in R24, the name is read from the string area first, then the stream is
            // repositioned to the handle section.
            stream = this.SeekRecordStart(num3, startOffset, data);
            name = stream.ReadStringWide();
            stream = this.SeekBitPosition(num3, startOffset, data);
            handle.ReadValue(stream);
            for (int i = 0; i < num5; i++)
            {
                handle.ReadValue(stream);
            }
            if (flag)
            {
                handle.ReadValue(stream);
                extensionDictionaryHandle = handle.GetValue();
                hasExtensionDictionary = true;
            }
            else
            {
                hasExtensionDictionary = false;
            }
            // Four handles are dropped before the optional UCS handles, as in R21 and R24.
            handle.ReadValue(stream);
            handle.ReadValue(stream);
            handle.ReadValue(stream);
            handle.ReadValue(stream);
            if (hasAssociatedUcs)
            {
                handle.ReadValue(stream);
                if (handle.GetValue() == 0L)
                {
                    ucsType = UCSType.Unnamed;
                }
                else
                {
                    ucsType = UCSType.Named;
                    namedUcsHandle = handle.GetValue();
                }
                handle.ReadValue(stream);
                if (isOrthographic)
                {
                    if (handle.GetValue() == 0L)
                    {
                        baseUcsType = BaseUCSType.World;
                    }
                    else
                    {
                        baseUcsType = BaseUCSType.UCS;
                        baseUcsHandle = handle.GetValue();
                    }
                }
                else
                {
                    baseUcsType = BaseUCSType.None;
                }
            }
        }
    }
}
