/// <summary>
/// Holds the one unique id that the block list registers with the core and reads back.
/// </summary>
internal sealed class SpanRecord
{
        ulong uniqueId;

        public void SetOwnerUniqueId(ulong value)
        {
                uniqueId = value;
        }

        public ulong GetSpanUniqueId()
        {
                return uniqueId;
        }
}
