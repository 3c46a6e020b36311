using System;
using System.Collections.Generic;

/// <summary>
/// Section holding a list of file records; ToBytes returns null, so this section is only parsed and
/// never serialised here.
/// </summary>
internal sealed class RecordFile : SectionBase {
  private long position;
  
  public
  RecordFile(byte[] secBuff, int secCount) : base(secBuff, secCount) {
  }
  
  public void AddRecord(string name, ulong crc, long offset, long sourceOffset){
    FileRecord record = new FileRecord();
    BlockExtents block = new BlockExtents();
    block.SetSourceOffset(sourceOffset);
    block.SetEndOffset(offset);
    record.SetName(name);
    record.SetCrc(crc);
    record.SetOffset(offset);
    record.SetAlignment(1);
    record.GetBlocks().Add(block);
    this.parts.Add(record);
  }
  
  /// <summary>
  /// Reads this.size records from this.data, each in a fixed 9-byte slot; the base class supplies
  /// data, size and parts.
  /// </summary>
  protected override void ParseData() {
    // Restarts at the buffer start so a repeated parse does not continue from the previous end.
    position = 0;
    this.parts = new List<FileRecord>();
    for (int rec = 0; rec < this.size; rec++)
    {
      FileRecord par = ReadRecord(this.data, position);
      this.parts.Add(par);
      AdvancePosition(par);
    }
  }
  
  private void
  AdvancePosition(FileRecord record){
    // Every record takes exactly 9 bytes whatever its contents: one index byte, four unread bytes,
    // then a four-byte offset. Record 3 therefore starts at byte 27.
    position += 9;
  }
  
  private FileRecord
  ReadRecord(byte[] buffer, long offset){
    FileRecord record = new FileRecord();
    // The first byte selects the name; a value above 5 gives an empty name, which then gets hash
    // 0.
    record.SetName(GetRecordName((int)(buffer[offset])));
    record.SetCrc(GetNameHash(record.GetName()));
    record.SetAlignment(1);
    // The offset sits at bytes 5 to 8 of the slot; bytes 1 to 4 are skipped. BitConverter uses
    // machine byte order, little-endian on the usual platforms.
    record.SetOffset(BitConverter.ToInt32(buffer, (int)(offset + 5)));
    BlockExtents block = new BlockExtents();
    // The source offset reuses the index byte, not a file position.
    block.SetSourceOffset(buffer[offset]);
    block.SetStartOffset(0);
    block.SetEndOffset(BitConverter.ToInt32(buffer, (int)(offset + 5)));
    record.AddBlock(block);
    return record;
  }
  
  internal static string
  GetRecordName(int index){
    string name = String.Empty;
    
    if (index == 0) {
      name = StringLookup.GetString(-704700467);
    } else if (index == 1) {
      name = StringLookup.GetString(-704700427);
    } else if (index == 2) {
      name = StringLookup.GetString(-704700920);
    } else if (index == 3) {
      name = StringLookup.GetString(-704700876);
    } else if (index == 4) {
      name = StringLookup.GetString(-704700900);
    } else if (index == 5) {
      name = StringLookup.GetString(-704700442);
    }
    
    return name;
  }
  
  internal static ulong
  GetNameHash(string name){
    ulong hash = 0;

    if (name == StringLookup.GetString(-704700679)) {
      hash = 1241646314UL;
    } else if (name == StringLookup.GetString(-704700699)) {
      hash = 1816266186UL;
    } else if (name == StringLookup.GetString(-704700718)) {
      hash = 1483605316UL;
    } else if (name == StringLookup.GetString(-704700744)) {
      hash = 2531133239UL;
    } else if (name == StringLookup.GetString(-704700766)) {
      hash = 1067451454UL;
    } else if (name == StringLookup.GetString(-704700785)) {
      hash = 1084884083UL;
    } else if (name == StringLookup.GetString(-704700808)) {
      hash = 1903822351UL;
    } else if (name == StringLookup.GetString(-704700831)) {
      hash = 1621231027UL;
    } else if (name == StringLookup.GetString(-704700849)) {
      hash = 1733035433UL;
    } else if (name == StringLookup.GetString(-704700876)) {
      hash = 2011301407UL;
    } else if (name == StringLookup.GetString(-704700900)) {
      hash = 1242825934UL;
    } else if (name == StringLookup.GetString(-704700920)) {
      hash = 1064174672UL;
    } else if (name == StringLookup.GetString(-704700427)) {
      hash = 1062470751UL;
    } else if (name == StringLookup.GetString(-704700442)) {
      hash = 1425016074UL;
    } else if (name == StringLookup.GetString(-704700467)) {
      hash = 850920409UL;
    } else if (name == StringLookup.GetString(-704702357)) {
      hash = 858993459UL;
    }
    
    return hash;
  }
  
  public override byte[]
  ToBytes(){
    return null;
  }
}
