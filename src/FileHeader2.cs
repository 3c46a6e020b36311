using System;
using System.Collections.Generic;

/// <summary>
/// Fixed 20-byte header made of four 32-bit integers followed by a 32-bit checksum.
/// </summary>
internal sealed class FileHeader2 {
  private byte[] buffer;
  private int firstValue;
  private int secondValue;
  private int thirdValue;
  private int fourthValue;
  private uint checksum;
  
  public FileHeader2() {
  }
  
  /// <summary>
  /// The chunk must hold at least 20 bytes; a shorter one makes BitConverter throw while parsing.
  /// </summary>
  public FileHeader2(byte[] chunk) {
    this.buffer = chunk;
    Parse();
  }
  
  private void
  Parse() {
    this.firstValue = BitConverter.ToInt32(this.buffer, 0);
    this.secondValue = BitConverter.ToInt32(this.buffer, 4);
    this.thirdValue = BitConverter.ToInt32(this.buffer, 8);
    this.fourthValue = BitConverter.ToInt32(this.buffer, 12);
    this.checksum = BitConverter.ToUInt32(this.buffer, 16);
  }


  /*
   * Getters/setters follow...
   */

  public int
  GetFirstValue() {
    return this.firstValue;
  }
  public void
  SetFirstValue(int firstValue) {
    this.firstValue = firstValue;
  }
  public int
  GetSecondValue() {
    return this.secondValue;
  }
  public void
  SetSecondValue(int secondValue) {
    this.secondValue = secondValue;
  }
  public int
  GetThirdValue() {
    return this.thirdValue;
  }
  public void
  SetThirdValue(int thirdValue) {
    this.thirdValue = thirdValue;
  }
  public int
  GetFourthValue() {
    return this.fourthValue;
  }
  public void
  SetFourthValue(int fourthValue) {
    this.fourthValue = fourthValue;
  }
  public uint
  GetChecksum() {
    return this.checksum;
  }
  public void
  SetChecksum(uint checksum) {
    this.checksum = checksum;
  }
  

  /*
   * Other useful methods follow...
   */

  public byte[]
  ToBytes(){
    List<byte> chunkBuff = new List<byte>();
    
    byte[] buff = BitConverter.GetBytes(this.firstValue);
    chunkBuff.AddRange(buff);
    
    buff = BitConverter.GetBytes(this.secondValue);
    chunkBuff.AddRange(buff);
    
    buff = BitConverter.GetBytes(this.thirdValue);
    chunkBuff.AddRange(buff);
    
    buff = BitConverter.GetBytes(this.fourthValue);
    chunkBuff.AddRange(buff);
    
    buff = BitConverter.GetBytes(this.checksum);
    chunkBuff.AddRange(buff);
    
    return chunkBuff.ToArray();
  }
}
