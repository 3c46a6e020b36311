using System;
using System.Collections.Generic;

/// <summary>
/// Packet with a 32-byte header: three 64-bit hashes, a count and a marker, followed by a payload.
/// </summary>
internal sealed class Packet {
  private ulong firstHash;
  private ulong secondHash;
  private ulong thirdHash;
  private int count;
  private int marker;
  private byte[] payload;
  
  public Packet() {
  }
  
  /// <summary>
  /// The chunk must be at least 32 bytes long; all bytes after the header become the payload, which
  /// is empty when the chunk is exactly 32 bytes.
  /// </summary>
  public Packet(byte[] chunk) {
    this.firstHash = BitConverter.ToUInt64(chunk, 0);
    this.secondHash = BitConverter.ToUInt64(chunk, 8);
    this.thirdHash = BitConverter.ToUInt64(chunk, 16);
    this.count = BitConverter.ToInt32(chunk, 24);
    this.marker = BitConverter.ToInt32(chunk, 28);
    int cBuff = chunk.Length - 32;
    this.payload = new byte[cBuff];
    for (int rec = 0; rec < cBuff; rec++)
    {
      this.payload[rec] = chunk[rec + 32];
    }
  }
  
  
  /*
   * Getters/setters follow...
   */

  public ulong
  GetFirstHash() {
    return this.firstHash;
  }
  public void
  SetFirstHash(ulong firstHash) {
    this.firstHash = firstHash;
  }
  public ulong
  GetSecondHash() {
    return this.secondHash;
  }
  public void
  SetSecondHash(ulong secondHash) {
    this.secondHash = secondHash;
  }
  public ulong
  GetThirdHash() {
    return this.thirdHash;
  }
  public void
  SetThirdHash(ulong thirdHash) {
    this.thirdHash = thirdHash;
  }
  public int
  GetCount() {
    return this.count;
  }
  public void
  SetCount(int count) {
    this.count = count;
  }
  public int
  GetMarker() {
    return this.marker;
  }
  public void
  SetMarker(int marker) {
    this.marker = marker;
  }
  public byte[]
  GetPayload() {
    return this.payload;
  }
  public void
  SetPayload(byte[] payload) {
    this.payload = payload;
  }
  
  /*
   * Other useful methods follow...
   */

  public byte[]
  ToBytes(){
    List<byte> chunkBuff = new List<byte>();
    
    byte[] buff = BitConverter.GetBytes(this.firstHash);
    chunkBuff.AddRange(buff);
    
    buff = BitConverter.GetBytes(this.secondHash);
    chunkBuff.AddRange(buff);
    
    buff = BitConverter.GetBytes(this.thirdHash);
    chunkBuff.AddRange(buff);
    
    buff = BitConverter.GetBytes(this.count);
    chunkBuff.AddRange(buff);
    
    buff = BitConverter.GetBytes(this.marker);
    chunkBuff.AddRange(buff);
    
    return chunkBuff.ToArray();
  }
}
