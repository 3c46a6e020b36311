/// <summary>
/// Holds a code, length and offset fixed at construction; none of its members change them later,
/// and each accessor returns one.
/// </summary>
internal sealed class SegmentHeader {
    private ushort code;
    private int length;
    private int offset;
    /// <summary>
    /// Stores the values as given, without range checks, so negative lengths or offsets pass
    /// through.
    /// </summary>
    public SegmentHeader(ushort code, int length, int offset) {
        this.code = code;
        this.length = length;
        this.offset = offset;
    }
    public ushort Code() {
        return code;
    }
    public int Length() {
        return length;
    }
    public int Offset() {
        return offset;
    }
}
