/*
 * Parses a packed byte array into a list of BlockEntry items, nine bytes per entry, then sorts
 * them with OffsetComparer; the constructors pass data and count to EntryTableBase.
 */
using System.Collections.Generic;
using System;


internal sealed class RecordTable : EntryTableBase {
    
    public RecordTable() {
    }
    
    public RecordTable(byte[] data, int count) : 
            base(data, count) {
    }
    
    /// <summary>
    /// Entry i starts at byte 9*i: one code byte, then two Int32 values at +1 and +5. With count 2,
    /// the second entry starts at byte 9.
    /// </summary>
    protected override void ParseEntries() {
        this.entries = new System.Collections.Generic.List<BlockEntry>();
        int index;
        int offset = 0;
        for (index = 0; (index < this.count); index = (index + 1)) {
            long code = this.data[offset];
            long first = System.BitConverter.ToInt32(this.data, (offset + 1));
            long second = System.BitConverter.ToInt32(this.data, (offset + 5));
            BlockEntry entry = new BlockEntry(code, first, second);
            this.entries.Add(entry);
            offset = (offset + 9);
        }
        this.entries.Sort(new OffsetComparer());
    }
    
    public override byte[] ToBytes() {
        byte[] result = null;
        return result;
    }
}
