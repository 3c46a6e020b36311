/*
 * Payload type that passes its buffer to PayloadBase and keeps an IntegrityCheckLevel; the
 * parameterless constructor leaves both at their defaults.
 */
using PelvoLix.Zaldezo;

internal sealed partial class EncryptedPayload : PayloadBase
{
        string name;
        byte[] decoded;
        int decodedLength;
        byte marker;
        int offset;
        int count;
        int pageSize;
        int checksum;
        RecordTable records;
        IntegrityCheckLevel checkLevel;

        public EncryptedPayload()
        {
        }

        public EncryptedPayload(byte[] buffer, IntegrityCheckLevel level) : base(buffer)
        {
                checkLevel = level;
        }
}
