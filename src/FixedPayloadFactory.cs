/// <summary>
/// Builds two constant byte payloads through BitStream. BuildZeroPayload writes three 32-bit zeros,
/// and BuildUnitPayload writes four 32-bit integers of which only the third, 1, is non-zero.
/// </summary>
internal sealed class FixedPayloadFactory
{
    public FixedPayloadFactory()
    {

    }

    public byte[] BuildZeroPayload()
    {
        byte[] result = null;
        BitStream bitwriter;
        bitwriter = new BitStream();
        bitwriter.StartWriting();
        bitwriter.WriteInt32(0);
        bitwriter.WriteInt32(0);
        bitwriter.WriteInt32(0);
        result = bitwriter.FinishWriting();
        return result;
    }

    public byte[] BuildUnitPayload()
    {
        byte[] result = null;
        BitStream bitwriter;
        bitwriter = new BitStream();
        bitwriter.StartWriting();
        bitwriter.WriteInt32(0);
        bitwriter.WriteInt32(0);
        bitwriter.WriteInt32(1);
        bitwriter.WriteInt32(0);
        result = bitwriter.FinishWriting();
        return result;
    }

}
