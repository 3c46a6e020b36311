/*
 * Decodes an insert record that places a block: insertion point, per-axis scale, rotation, normal,
 * a handle to the Block definition, and the attributes attached to it. ReadFromBytes picks a
 * reader by version: ReadR13 for R15, ReadR18 for R18 and R21, and ReadR24 for R24 and R27. It
 * then fills the attribute list if the record's flag says there are attributes. For R15 the list
 * is filled by following a chain from the first to the last attribute handle; for the later
 * versions each handle listed in the record is looked up. The Block property resolves the
 * definition lazily from the object table, and Name reads through it.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using PelvoLix.Zaldezo.Exceptions;

namespace PelvoLix.Zaldezo {

    public class BlockReference: DrawingEntity {
        #region Private properties

        #region attributes
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private AttributeList attributes;
        #endregion

        #region listAttributes
        /// <summary>
        /// The same object as attributes, held through IEntityPool so the fill methods can call
        /// AddFromPool on it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IEntityPool<Attribute> listAttributes;
        #endregion

        #region blockHandle
        /// <summary>
        /// Handle of the referenced block definition, read first after the common entity handles
        /// and resolved by the Block property.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ulong blockHandle;
        #endregion

        #region blockRef
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Block blockRef;
        #endregion

        #region hasAttributes
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool hasAttributes;
        #endregion

        #region rotation
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double rotation;
        #endregion

        #region xScale
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double xScale;
        #endregion

        #region yScale
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double yScale;
        #endregion

        #region zScale
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double zScale;
        #endregion

        #region origin
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point3d origin;
        #endregion

        #region normal
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point3d normal;
        #endregion

        #region firstAttribute
        /// <summary>
        /// The chain's start and end; set only by ReadR13 and used only by AddAttributesFromChain.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ulong firstAttribute;
        #endregion

        #region lastAttribute
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ulong lastAttribute;
        #endregion

        #region listRefAttr
        /// <summary>
        /// Attribute handles gathered by ReadR18 and ReadR24; the list stays empty after ReadR13.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<ulong> listRefAttr;
        #endregion
        #endregion

        #region Constructor
        internal BlockReference(Drawing d) : base(d) {
            attributes = new AttributeList();
            listAttributes = attributes;
            listRefAttr = new List<ulong>();

            objectKind = PelvoLix.Zaldezo.ObjectType.BlockReference;
        }
        #endregion

        #region AddAttributesFromHandles
        /// <summary>
        /// Looks up each collected handle as an Attribute and adds it in record order; after
        /// ReadR13 the list is empty, so nothing is added.
        /// </summary>
        internal void AddAttributesFromHandles() {
            Attribute r;
            for (int i = 0; i < listRefAttr.Count; i++) {
                r = (Attribute)drawing.GetObjectTable().GetObjectOfType(listRefAttr[i], ObjectType.Attribute);
                listAttributes.AddFromPool(r);
            }
        }
        #endregion

        #region AddAttributesFromChain
        /// <summary>
        /// Follows a linked chain in which each attribute's GetMaxHandle names the next one. It
        /// stops after lastAttribute is added, when the next handle is 0, or when a handle repeats.
        /// For example, first 10 with 10→11, 11→12 and last 12 adds 10, 11 and 12; a chain 10→11→10
        /// with last 99 adds 10 and 11, then stops at the repeat.
        /// </summary>
        internal void AddAttributesFromChain() {
            Attribute r;
            ulong current;
            ulong crt = firstAttribute;
            // A zero first handle means there is no chain, so nothing is added.
            if (crt != 0) {
                HashSet<ulong> visited = new HashSet<ulong>();
                do {
                    current = crt;
                    if (!visited.Add(current)) {
                        break;
                    }
                    r = (Attribute)drawing.GetObjectTable().GetObjectOfType(current, ObjectType.Attribute);
                    listAttributes.AddFromPool(r);
                    crt = r.GetMaxHandle();
                } while (current != lastAttribute && crt != 0);
            }
        }
        #endregion

        #region Block
        public Block Block {
            get {
                // Resolved on first use and looked up again on later reads while it remains null;
                // Name depends on this.
                if (blockRef == null) {
                    blockRef = (Block)drawing.GetObjectTable().GetObjectOfType(blockHandle, ObjectType.Block);
                }
                return blockRef;
            }
        }
        #endregion

        #region Name
        public string Name {
            get { return this.Block.Name; }
        }
        #endregion

        #region HasAttributes
        public bool HasAttributes {
            get { return hasAttributes; }
        }
        #endregion

        #region Attributes
        public AttributeList Attributes {
            get { return attributes; }
        }
        #endregion

        #region Rotation
        public double Rotation {
            get { return rotation; }
        }
        #endregion

        #region XScaleFactor
        public double XScaleFactor {
            get { return xScale; }
        }
        #endregion

        #region YScaleFactor
        public double YScaleFactor {
            get { return yScale; }
        }
        #endregion

        #region ZScaleFactor
        public double ZScaleFactor {
            get { return zScale; }
        }
        #endregion

        #region InsertionPoint
        public Point3d InsertionPoint {
            get { return origin; }
        }
        #endregion

        #region Normal
        public Point3d Normal {
            get { return normal; }
        }
        #endregion

        #region Read

        #region R15
        /// <summary>
        /// The attribute list is filled only when the record's attribute flag is set: by chain for
        /// R15, by handle list otherwise. Unlisted versions leave every field at its default.
        /// </summary>
        internal override void ReadFromBytes(byte[] data, FileVersion version) {
            switch (version) {
                case FileVersion.R15:
                    ReadR13(data);
                    if (HasAttributes) {
                        AddAttributesFromChain();
                    }
                    break;
                case FileVersion.R18:
                    ReadR18(data);
                    if (HasAttributes) {
                        AddAttributesFromHandles();
                    }
                    break;

                case FileVersion.R21:
                    ReadR18(data);
                    if (HasAttributes) {
                        AddAttributesFromHandles();
                    }
                    break;

                case FileVersion.R24:
                    ReadR24(data);
                    if (HasAttributes) {
                        AddAttributesFromHandles();
                    }
                    break;

                case FileVersion.R27:
                    ReadR24(data);
                    if (HasAttributes) {
                        AddAttributesFromHandles();
                    }
                    break;
            }
        }

        /// <summary>
        /// Reads the common entity data, then the insert fields, then seeks to the handle stream;
        /// in this layout the attributes are given as a first/last pair instead of a list.
        /// </summary>
        void ReadR13(byte[] data) {
            int handleStreamBits, sizeLength;

            CompactInteger fileCodes;

            BitStream bitCodes = new BitStream(data);
            // sizeLength and handleStreamBits locate the handle stream for the seek below; the
            // compact int between them is discarded.
            bitCodes.ReadCompactInt32WithLength(out sizeLength);
            bitCodes.ReadCompactSmallInt();
            handleStreamBits = bitCodes.ReadInt32();

            ReadEntity(bitCodes);

            origin = bitCodes.ReadPoint3dDouble();

            // A two-bit code selects how scale is stored. 0 reads x, then y and z as deltas from
            // x. 1 fixes x at 1 and reads y and z as deltas from 1. 2 reads one double used for
            // all three, so 2.5 gives 2.5, 2.5, 2.5. 3 sets all three to 1 and reads nothing.
            int shared = bitCodes.ReadTwoBits();
            if (shared == 0) {
                xScale = bitCodes.ReadDouble();
                yScale = bitCodes.ReadDoubleDelta(xScale);
                zScale = bitCodes.ReadDoubleDelta(xScale);
            } else {
                if (shared == 1) {
                    xScale = 1.0;
                    yScale = bitCodes.ReadDoubleDelta(1.0);
                    zScale = bitCodes.ReadDoubleDelta(1.0);
                } else {
                    if (shared == 2) {
                        xScale = bitCodes.ReadDouble();
                        yScale = xScale;
                        zScale = xScale;
                    } else {
                        xScale = 1.0;
                        yScale = 1.0;
                        zScale = 1.0;
                    }
                }
            }

            rotation = bitCodes.ReadDoubleTagged();
            normal = bitCodes.ReadPoint3dDouble();

            // Only a bit value of exactly 1 counts as having attributes.
            hasAttributes = bitCodes.ReadOneBit() == 1 ? true : false;

            bitCodes = SeekBitPosition(handleStreamBits, sizeLength, data);
            // The common entity handles come first, so the block handle is the next one after
            // them.
            ReadHandles(bitCodes);

            fileCodes = new CompactInteger();
            fileCodes.ReadValue(bitCodes);
            blockHandle = fileCodes.GetValue();

            // After the first and last attribute handles, one more handle is read and discarded.
            if (hasAttributes) {
                fileCodes.ReadValue(bitCodes);
                firstAttribute = fileCodes.GetValue();

                fileCodes.ReadValue(bitCodes);
                lastAttribute = fileCodes.GetValue();

                fileCodes.ReadValue(bitCodes);
            }
        }
        #endregion

        #region R18
        /// <summary>
        /// Reads the same main data as ReadR13, plus an attribute count after the flag; the handle
        /// section then lists that many attribute handles instead of a first/last pair.
        /// </summary>
        void ReadR18(byte[] data) {
            int handleStreamBits, sizeLength;
            int numAttributes = 0;
            CompactInteger fileCodes;
            BitStream bitCodes = new BitStream(data);
            bitCodes.ReadCompactInt32WithLength(out sizeLength);
            bitCodes.ReadCompactSmallInt();
            handleStreamBits = bitCodes.ReadInt32();

            ReadEntity(bitCodes);

            origin = bitCodes.ReadPoint3dDouble();

            int shared = bitCodes.ReadTwoBits();
            if (shared == 0) {
                xScale = bitCodes.ReadDouble();
                yScale = bitCodes.ReadDoubleDelta(xScale);
                zScale = bitCodes.ReadDoubleDelta(xScale);
            } else {
                if (shared == 1) {
                    xScale = 1.0;
                    yScale = bitCodes.ReadDoubleDelta(1.0);
                    zScale = bitCodes.ReadDoubleDelta(1.0);
                } else {
                    if (shared == 2) {
                        xScale = bitCodes.ReadDouble();
                        yScale = xScale;
                        zScale = xScale;
                    } else {
                        xScale = 1.0;
                        yScale = 1.0;
                        zScale = 1.0;
                    }
                }
            }

            rotation = bitCodes.ReadDoubleTagged();
            normal = bitCodes.ReadPoint3dDouble();
            hasAttributes = bitCodes.ReadOneBit() == 1 ? true : false;

            if (hasAttributes) {
                // The count is present only when the flag is set; otherwise numAttributes stays 0
                // and no attribute handles are read.
                numAttributes = bitCodes.ReadSmallTagged();
            }

            bitCodes = SeekBitPosition(handleStreamBits, sizeLength, data);
            ReadHandles(bitCodes);

            fileCodes = new CompactInteger();
            fileCodes.ReadValue(bitCodes);
            blockHandle = fileCodes.GetValue();

            if (hasAttributes) {
                int j = 0;
                while (j < numAttributes) {
                    fileCodes.ReadValue(bitCodes);
                    listRefAttr.Add(fileCodes.GetValue());
                    ++j;
                }

                // One trailing handle after the attribute handles is read and discarded.
                fileCodes.ReadValue(bitCodes);
            }
        }
        #endregion

        #region R24
        /// <summary>
        /// Reads the same fields as ReadR18. The header stores the data size in bytes and the
        /// handle section's size in bits, and the handle stream position is computed from the two.
        /// </summary>
        void ReadR24(byte[] data) {
            CompactInteger fileCodes;
            int sizeLength, handleBitsLength;
            int numAttributes = 0;
            BitStream bitCodes1 = new BitStream(data);
            int mainDataSize = bitCodes1.ReadCompactInt32WithLength(out sizeLength);
            int msHandleBitSz = (int)bitCodes1.ReadVarUInt64WithLength(out handleBitsLength);
            int headerLength = sizeLength + handleBitsLength;
            // For example, 50 bytes of data and 80 handle bits give a handle stream starting at
            // bit 320; headerLength, the byte length of both size fields, is passed to the seek
            // alongside it.
            int bitLen = (mainDataSize * 8) - msHandleBitSz;
            // A tagged integer, read in place of the earlier compact int and 32-bit value, and
            // discarded.
            bitCodes1.ReadTaggedInt();

            ReadEntity(bitCodes1);

            origin = bitCodes1.ReadPoint3dDouble();

            int shared = bitCodes1.ReadTwoBits();
            if (shared == 0) {
                xScale = bitCodes1.ReadDouble();
                yScale = bitCodes1.ReadDoubleDelta(xScale);
                zScale = bitCodes1.ReadDoubleDelta(xScale);
            } else {
                if (shared == 1) {
                    xScale = 1.0;
                    yScale = bitCodes1.ReadDoubleDelta(1.0);
                    zScale = bitCodes1.ReadDoubleDelta(1.0);
                } else {
                    if (shared == 2) {
                        xScale = bitCodes1.ReadDouble();
                        yScale = xScale;
                        zScale = xScale;
                    } else {
                        xScale = 1.0;
                        yScale = 1.0;
                        zScale = 1.0;
                    }
                }
            }

            rotation = bitCodes1.ReadDoubleTagged();
            normal = bitCodes1.ReadPoint3dDouble();
            hasAttributes = bitCodes1.ReadOneBit() == 1 ? true : false;

            if (hasAttributes) {
                numAttributes = bitCodes1.ReadSmallTagged();
            }

            BitStream pbc = SeekBitPosition(bitLen, headerLength, data);
            ReadHandles(pbc);

            fileCodes = new CompactInteger();
            fileCodes.ReadValue(pbc);
            blockHandle = fileCodes.GetValue();
            
            if (hasAttributes) {
                int j = 0;
                while (j < numAttributes) {
                    fileCodes.ReadValue(pbc);
                    listRefAttr.Add(fileCodes.GetValue());
                    ++j;
                }

                // As in ReadR18, one handle after the attribute list is read and discarded.
                fileCodes.ReadValue(pbc);
            }
        }
        #endregion
        #endregion
    }
}
