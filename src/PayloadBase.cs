/// <summary>
/// Abstract base that keeps a raw byte buffer for subclasses, which supply Apply and ToBytes.
/// </summary>
internal abstract class PayloadBase
{
        protected byte[] payload;

        public abstract void Apply();

        public abstract byte[] ToBytes();

        public PayloadBase()
        {
        }

        public PayloadBase(byte[] buffer)
        {
                payload = buffer;
        }
}
