internal static partial class StringLookup
{
    /// <summary>
    /// Open-addressing cache of decoded strings keyed by id. GetString also locks on this instance,
    /// so every read and write of the static fields below happens under that one monitor.
    /// </summary>
    private static StringLookup.StringCache cache;
    /// <summary>
    /// Reader over the embedded resource. It stays null until the first cache miss opens it, and it
    /// is set back to null once the cache reaches a fixed count, so a later miss opens it again.
    /// </summary>
    private static StringLookup.ResourceReader reader;
    /// <summary>
    /// Key shared by every entry when the resource header gives a non-zero key length. When it is
    /// null, each entry uses its own key or none.
    /// </summary>
    private static byte[] fixedKey;
    /// <summary>
    /// Used only when the header's first length is zero. A value of -1 means every entry starts
    /// with its own Int16 key-length prefix; any other value is the key length for all entries.
    /// </summary>
    private static short fixedKeyLength;
    /// <summary>
    /// Flag word that reader setup changes with XORs and ORs. GetString compares it with fixed
    /// values to decide whether to return a marker, whether to apply the token mask, and whether to
    /// replace the text with a formatted number.
    /// </summary>
    private static int state;
    /// <summary>
    /// Public key token of the executing assembly, or null when it has none or it is empty. When
    /// the mask step runs, its eight bytes, each rotated, are XORed over the decoded data.
    /// </summary>
    private static byte[] publicKeyToken;
    /// <summary>
    /// Key mix worked out on the first open. Later misses reuse it, and each per-entry key is
    /// unmasked with its bytes.
    /// </summary>
    private static int cachedKeyMix;
    /// <summary>
    /// Built up by the static constructor and read once when the reader opens, then set to zero.
    /// Any later reopening therefore starts its key mix from zero.
    /// </summary>
    private static int initSeed;
    /// <summary>
    /// Flags saying which kind of frame triggered type initialization. GetString tests them against
    /// a mask, and when no masked bit is set it forces state to a fixed value.
    /// </summary>
    private static StringLookup.CallerKind callerKind;
    /// <summary>
    /// The static constructor sizes the cache, then looks at the frame that triggered
    /// initialization. It records the caller's kind in callerKind and adds a value that depends on
    /// that kind to initSeed.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    static StringLookup()
    {
        int seed = 431984164;
        int salt = seed + 2114213802;
        // The capacity goes through StringCache(int), which doubles it and rounds up to a power of
        // two, never below 16.
        StringLookup.cache = new StringLookup.StringCache(-2114213590 - seed + salt);
        int depth = 1;
        // StackTrace(1, false) already skips this constructor's own frame. After depth drops to 0,
        // GetFrame(0) is the frame that caused initialization.
        System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace(depth, false);
        depth--;
        System.Diagnostics.StackFrame frame = stackTrace.GetFrame(depth);
        int mix = -~~-(-~~-(-~~(-352502456 ^ seed ^ salt))) ^ -~~-~-~-(-~~(seed + 1002581544 + salt));
        // frame can be null. The null then carries through to method and callerType, so the
        // NoCaller branch below handles it.
        System.Reflection.MethodBase method = (frame == null) ? null : frame.GetMethod();
        if (frame != null)
        {
            mix ^= ~-(-~~-~-~-~((-1665766418 ^ seed) - salt));
        }
        System.Type callerType = (method == null) ? null : method.DeclaringType;
        // Exactly one of four branches runs: a caller declared on RuntimeMethodHandle, no caller,
        // a caller from another assembly, or a caller from this assembly. Each sets its own flag
        // and XORs its own value into mix.
        if (callerType == typeof(System.RuntimeMethodHandle))
        {
            StringLookup.callerKind |= StringLookup.CallerKind.Reflection;
            mix ^= -2114212995 - seed + salt + depth;
        }
        else if (callerType == null)
        {
            mix ^= -~-~~-~-~-~(seed ^ 1904411810 ^ salt);
            StringLookup.callerKind |= StringLookup.CallerKind.NoCaller;
        }
        else if (callerType.Assembly != typeof(StringLookup).Assembly)
        {
            mix ^= 2040987383 + seed + salt;
            StringLookup.callerKind = StringLookup.CallerKind.ForeignAssembly | StringLookup.callerKind;
        }
        else
        {
            StringLookup.callerKind |= StringLookup.CallerKind.OwnAssembly;
            mix ^= -~~-~-~-(-~~(1904462320 ^ seed ^ salt)) - depth;
        }
        StringLookup.initSeed += mix;
    }
    /// <summary>
    /// Decodes an LZ-style stream. One flag byte governs the next eight items, lowest bit first: a
    /// clear bit copies one literal byte, and a set bit reads a two-byte back-reference. Decoding
    /// stops when output is full, not when source ends.
    /// </summary>
    private static void Decompress(byte[] source, int offset, byte[] output)
    {
        int written = 0;
        int flags = 0;
        // flagBit starts at 128, so the first shift gives 256 and forces a flag byte to be read
        // before the first item.
        int flagBit = 128;
        int length = output.Length;
        while (written < length)
        {
            if ((flagBit = (flagBit << 1)) == 256)
            {
                flagBit = 1;
                flags = (int)source[offset++];
            }
            if ((flags & flagBit) != 0)
            {
                // The top six bits of the first byte give the length minus 3, so lengths run from
                // 3 to 66. The distance is the low 10 bits of the big-endian pair. For example,
                // bytes 0x0C 0x05 give count 6 and distance 0x0C05 & 1023 = 5.
                int count = ((int)source[offset] >> 2) + 3;
                int distance = ((int)source[offset] << 8 | (int)source[offset + 1]) & 1023;
                offset += 2;
                int from = written - distance;
                // A reference that points before the start of output ends decoding early, and the
                // rest of output stays zero.
                if (from < 0)
                {
                    return;
                }
                // The copy goes one byte at a time, so a distance shorter than the count repeats
                // recent output. For example, distance 1 with count 6 writes the last byte six
                // more times.
                while (--count >= 0 && written < length)
                {
                    output[written++] = output[from++];
                }
            }
            else
            {
                output[written++] = source[offset++];
            }
        }
    }
    /// <summary>
    /// Looks up the cache first. On a miss it opens the resource if needed, seeks to a position
    /// derived from the id, follows redirect records, decrypts with LcgCipher, may mask with the
    /// token, decompresses and turns the bytes into text. The whole body holds the cache monitor,
    /// so concurrent callers run one after another.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static string GetString(int id)
    {
        int seed = -380861020;
        int salt = seed + -1755308315;
        StringLookup.StringCache cacheLock;
        System.Threading.Monitor.Enter(cacheLock = StringLookup.cache);
        try
        {
            int keyMix;
            int header;
            byte[] key;
            // The loop repeats only after a redirect record, which replaces id and checks the
            // cache again for the new id. Every other record leaves through the break below.
            while (true)
            {
                string cached = StringLookup.cache.Find(id);
                if (cached != null)
                {
                    return cached;
                }
                // Setup runs once for each reader lifetime. After the cache closes the reader it
                // runs again, but initSeed is then zero.
                if (StringLookup.reader == null)
                {
                    System.Reflection.Assembly executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                    System.Reflection.Assembly nameSource = System.Reflection.Assembly.GetCallingAssembly();
                    StringLookup.state |= 1777906607 ^ seed ^ salt;
                    // The resource name is built two characters per int. Each pair is appended
                    // either high half first or low half first.
                    System.Text.StringBuilder nameBuilder = new System.Text.StringBuilder();
                    int pair = -1980151244 - seed - salt;
                    nameBuilder.Append((char)(pair >> 16)).Append((char)pair);
                    pair = (1981480671 ^ seed) + salt;
                    nameBuilder.Append((char)(pair >> 16)).Append((char)pair);
                    pair = -1979430344 - seed - salt;
                    nameBuilder.Append((char)pair).Append((char)(pair >> 16));
                    pair = (1981284063 ^ seed) + salt;
                    nameBuilder.Append((char)pair).Append((char)(pair >> 16));
                    pair = -1218248982 + seed ^ salt;
                    nameBuilder.Append((char)(pair >> 16)).Append((char)pair);
                    pair = -1979626953 - seed - salt;
                    nameBuilder.Append((char)pair).Append((char)(pair >> 16));
                    System.IO.Stream resourceStream = executingAssembly.GetManifestResourceStream(nameBuilder.ToString());
                    int depth = 1;
                    // These steps fold into state whether a caller frame exists and what kind it
                    // is. The result of them drives the marker, mask and number checks further
                    // down.
                    System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace(depth, false);
                    StringLookup.state ^= seed + -1755301845 ^ salt | depth;
                    depth--;
                    System.Diagnostics.StackFrame frame = stackTrace.GetFrame(depth);
                    System.Reflection.MethodBase method = (frame == null) ? null : frame.GetMethod();
                    StringLookup.state ^= depth + ((1776296109 ^ seed) - salt);
                    System.Type callerType = (method == null) ? null : method.DeclaringType;
                    if (frame == null)
                    {
                        StringLookup.state ^= 1778155998 - seed ^ salt;
                    }
                    bool flag = callerType == typeof(System.RuntimeMethodHandle);
                    StringLookup.state ^= -1755308155 + seed - salt;
                    if (!flag)
                    {
                        flag = callerType == null;
                        if (flag)
                        {
                            StringLookup.state ^= 1776515518 ^ seed ^ salt;
                        }
                    }
                    if (flag == !(stackTrace == null))
                    {
                        StringLookup.state = 32 ^ StringLookup.state;
                    }
                    StringLookup.state ^= 1755314817 - seed + salt | depth + 1;
                    StringLookup.reader = new StringLookup.ResourceReader(resourceStream);
                    // Header: the first masked Int16 is the shared key length. When it is zero, a
                    // second masked Int16 gives the per-entry key-length setting instead.
                    short keyLength = (short)(StringLookup.reader.ReadInt16() ^ (short)~-(-~-~~-(-~~(seed + -1777949740 ^ salt))));
                    if (keyLength == 0)
                    {
                        StringLookup.fixedKeyLength = (short)(StringLookup.reader.ReadInt16() ^ (short)(-~~-~-~-~(1777947704 - seed - salt)));
                    }
                    else
                    {
                        StringLookup.fixedKey = StringLookup.reader.ReadBytes((int)keyLength);
                    }
                    nameSource = executingAssembly;
                    System.Reflection.AssemblyName assemblyName;
                    // If GetName throws, the name is rebuilt by parsing FullName.
                    try
                    {
                        assemblyName = nameSource.GetName();
                    }
                    catch
                    {
                        assemblyName = new System.Reflection.AssemblyName(nameSource.FullName);
                    }
                    StringLookup.publicKeyToken = assemblyName.GetPublicKeyToken();
                    // An empty token is turned into null, so later code only has to test for null.
                    if (StringLookup.publicKeyToken != null && StringLookup.publicKeyToken.Length == 0)
                    {
                        StringLookup.publicKeyToken = null;
                    }
                    // keyMix combines the init seed, the low 32 bits of ComputeIntegrity and
                    // constants. Setting initSeed to zero makes the constructor's contribution
                    // count only once.
                    keyMix = StringLookup.initSeed;
                    StringLookup.initSeed = 0;
                    keyMix ^= (1854035639 ^ seed) + salt;
                    // ComputeIntegrity returns 0 unless its caller is in its own assembly and
                    // passes its frame check, so keyMix depends on the call path.
                    long integrity = IntegrityCheck.ComputeIntegrity();
                    keyMix ^= (int)((uint)integrity);
                    keyMix ^= seed + -531828349 ^ salt;
                    keyMix ^= (seed ^ 1778059295) - salt + -~-~-~~-~(1755308010 - seed | salt);
                    keyMix ^= -~-~~-(-~~(1679685540 + seed ^ salt));
                    StringLookup.state = StringLookup.state & (2044733023 ^ seed) - salt ^ (1777943473 - seed ^ salt);
                    StringLookup.cachedKeyMix = keyMix;
                    if (((int)StringLookup.callerKind & ~-~-(-~~-~(-1777936960 + seed | salt))) == 0)
                    {
                        StringLookup.state = 1777980903 - seed - salt;
                    }
                }
                else
                {
                    // Later misses reuse the key mix saved at setup, without touching initSeed or
                    // IntegrityCheck.
                    keyMix = StringLookup.cachedKeyMix;
                }
                // One particular state value returns a three-character marker string without
                // reading any entry. That string is never cached.
                if (StringLookup.state == (seed ^ 1776323223 ^ salt))
                {
                    char[] marker = new char[3];
                    marker[0] = (char)(1777937029 - seed - salt);
                    marker[1] = '0';
                    marker[2] = (char)(seed + -1777936853 + salt);
                    return new string(marker);
                }
                // The stream offset is the id XORed with constants and keyMix, so every entry is
                // found only when keyMix matches the value used to write the resource.
                int position = id ^ (seed ^ -1955130585) - salt ^ keyMix;
                position ^= -196857817 + seed + salt;
                StringLookup.reader.GetStream().Position = (long)position;
                // The key comes from the shared key if there is one. Otherwise a length is taken
                // from the entry prefix (setting -1) or from the fixed length, and any key read is
                // unmasked below.
                if (StringLookup.fixedKey != null)
                {
                    key = StringLookup.fixedKey;
                }
                else
                {
                    short entryKeyLength;
                    if (StringLookup.fixedKeyLength == -1)
                    {
                        entryKeyLength = (short)(StringLookup.reader.ReadInt16() ^ (1755302689 - seed ^ salt) ^ position);
                    }
                    else
                    {
                        entryKeyLength = StringLookup.fixedKeyLength;
                    }
                    if (entryKeyLength == 0)
                    {
                        key = null;
                    }
                    else
                    {
                        key = StringLookup.reader.ReadBytes((int)entryKeyLength);
                        // Each key byte is XORed with one byte of cachedKeyMix, in little-endian
                        // order and repeating every four bytes. For example, k = 5 shifts by (5 &
                        // 3) << 3 = 8 and uses the second-lowest byte.
                        for (int k = 0; k != key.Length; k++)
                        {
                            key[k] ^= (byte)(StringLookup.cachedKeyMix >> ((k & 3) << 3));
                        }
                    }
                }
                // The masked Int32 header is either a fixed redirect marker or flags plus a
                // payload length.
                header = StringLookup.reader.ReadInt32() ^ position ^ -~~-~-(-~-~~((seed ^ -616209092) + salt)) ^ keyMix;
                if (header != (seed + -1777936941 ^ salt))
                {
                    break;
                }
                byte[] redirect = StringLookup.reader.ReadBytes(4);
                id = (616209100 ^ seed) - salt ^ keyMix;
                // The four redirect bytes are put together as 1, 3, 0, 2 from high byte to low,
                // then XORed with the negated mix to give the next id.
                id = (redirect[2] | redirect[3] << 16 | redirect[0] << 8 | redirect[1] << 24) ^ -id;
            }
            // The flags in the high bits say whether the payload is compressed, single-byte or
            // kept out of the cache. After masking, header is the payload length in bytes.
            bool compressed = (header & (702554413 ^ seed) - salt) != 0;
            bool singleByte = (header & -1241066029 + seed + salt) != 0;
            bool skipCache = (header & -392175333 - seed + salt) != 0;
            header &= 1713364690 ^ seed ^ salt;
            byte[] decoded = LcgCipher.Transform(key, StringLookup.reader.ReadBytes(header));
            // Both sides are negated tests compared with !=, so the mask loop runs exactly when
            // one test is true and the other false.
            if (!(StringLookup.publicKeyToken == null) != !(StringLookup.state == 1756916129 - seed + salt))
            {
                for (int i = 0; i < header; i++)
                {
                    byte tokenByte = StringLookup.publicKeyToken[7 & i];
                    // Rotates left by three, with the token byte picked by i & 7. For example,
                    // 0x81 becomes 0x0C.
                    tokenByte = (byte)(tokenByte << 3 | tokenByte >> 5);
                    decoded[i] = (byte)(decoded[i] ^ tokenByte);
                }
            }
            // check is used twice: to allow the single-byte decoding and to decide whether the
            // text is replaced by a number.
            int check = StringLookup.state - 12;
            int plainLength;
            byte[] plain;
            if (!compressed)
            {
                plainLength = header;
                plain = decoded;
            }
            else
            {
                // The first four bytes of a compressed payload hold the plain length, byte order
                // 1, 0, 3, 2 from high to low. Decompression starts at offset 4.
                plainLength = decoded[2] | decoded[0] << 16 | decoded[3] << 8 | decoded[1] << 24;
                plain = new byte[plainLength];
                StringLookup.Decompress(decoded, 4, plain);
            }
            string text;
            // The single-byte path widens each byte to a char. Otherwise the whole plain array is
            // decoded as UTF-16LE.
            if (singleByte && check == (seed + -1754814641 ^ salt))
            {
                char[] chars = new char[plainLength];
                for (int m = 0; m < plainLength; m++)
                {
                    chars[m] = (char)plain[m];
                }
                text = new string(chars);
            }
            else
            {
                text = System.Text.Encoding.Unicode.GetString(plain, 0, plain.Length);
            }
            // Addition binds tighter than <<, so the whole sum, including check & 3, is shifted
            // left by 5.
            check += (-1776296366 ^ seed) + salt + (check & 3) << 5;
            if (check != 1779548871 - seed - salt)
            {
                int number = id + header ^ seed + -1777000373 + salt ^ check & (1777936168 - seed ^ salt);
                System.Text.StringBuilder formatBuilder = new System.Text.StringBuilder();
                int formatChar = (1776296261 ^ seed) - salt;
                formatBuilder.Append((char)(byte)formatChar);
                text = number.ToString(formatBuilder.ToString());
            }
            // The text is interned and cached under the final id, the one after any redirects. A
            // later call with the first id misses the cache and follows the redirect again.
            if (!skipCache)
            {
                text = string.Intern(text);
                StringLookup.cache.Add(id, text);
                // When the count reaches a fixed value, the reader and key material are released,
                // and the next miss runs setup again.
                if (StringLookup.cache.GetCount() == seed + -1777936729 + salt)
                {
                    StringLookup.reader.Close();
                    StringLookup.reader = null;
                    StringLookup.publicKeyToken = null;
                    StringLookup.fixedKey = null;
                }
            }
            return text;
        }
        finally
        {
            System.Threading.Monitor.Exit(cacheLock);
        }
    }
    /// <summary>
    /// Little-endian reader over the resource stream, using a four-byte scratch buffer.
    /// </summary>
    private sealed class ResourceReader
    {
        private System.IO.Stream stream;
        private byte[] buffer;
        public ResourceReader(System.IO.Stream stream)
        {
            this.stream = stream;
            this.buffer = new byte[4];
        }
        public System.IO.Stream GetStream()
        {
            return this.stream;
        }
        public short ReadInt16()
        {
            this.Fill(2);
            // Low byte first: bytes 0x34 0x12 give 0x1234.
            return (short)((int)this.buffer[0] | (int)this.buffer[1] << 8);
        }
        public int ReadInt32()
        {
            this.Fill(4);
            return (int)this.buffer[0] | (int)this.buffer[1] << 8 | (int)this.buffer[2] << 16 | (int)this.buffer[3] << 24;
        }
        private void ThrowEndOfStream()
        {
            throw new System.IO.EndOfStreamException();
        }
        /// <summary>
        /// Loops because Stream.Read may return fewer bytes than asked. A return of 0 means the
        /// stream has ended and throws EndOfStreamException. Callers pass only 2 or 4, which fits
        /// the buffer.
        /// </summary>
        private void Fill(int size)
        {
            int offset = 0;
            int read;
            if (size == 1)
            {
                read = this.stream.ReadByte();
                if (read == -1)
                {
                    this.ThrowEndOfStream();
                }
                this.buffer[0] = (byte)read;
                return;
            }
            do
            {
                read = this.stream.Read(this.buffer, offset, size - offset);
                if (read == 0)
                {
                    this.ThrowEndOfStream();
                }
                offset += read;
            }
            while (offset < size);
        }
        /// <summary>
        /// The field is cleared before closing, so a second Close does nothing. After Close the
        /// reader cannot read.
        /// </summary>
        public void Close()
        {
            System.IO.Stream current = this.stream;
            this.stream = null;
            if (current != null)
            {
                current.Close();
            }
            this.buffer = null;
        }
        /// <summary>
        /// Unlike Fill, this returns a shorter array at the end of the stream instead of throwing.
        /// A count of 0 gives an empty array, and a negative count throws.
        /// </summary>
        public byte[] ReadBytes(int count)
        {
            if (count < 0)
            {
                throw new System.ArgumentOutOfRangeException();
            }
            byte[] array = new byte[count];
            int offset = 0;
            do
            {
                int read = this.stream.Read(array, offset, count);
                if (read == 0)
                {
                    break;
                }
                offset += read;
                count -= read;
            }
            while (count > 0);
            if (offset != array.Length)
            {
                byte[] dst = new byte[offset];
                System.Buffer.BlockCopy(array, 0, dst, 0, offset);
                array = dst;
            }
            return array;
        }
    }
    /// <summary>
    /// Linear-probing hash table. The home slot is key &amp; (size - 1), which needs size to be a
    /// power of two, and a slot counts as empty when its Value is null.
    /// </summary>
    internal sealed class StringCache
    {
        internal struct CacheEntry
        {
            public int Key;
            public string Value;
        }
        private StringLookup.StringCache.CacheEntry[] entries;
        private int count;
        public StringCache()
        {
            this.entries = new StringLookup.StringCache.CacheEntry[16];
        }
        public StringCache(int capacity)
        {
            // Example: capacity 20 doubles to 40, and size grows 16, 32, 64. If doubling overflows
            // to a negative number, size falls back to 16.
            int size = 16;
            capacity <<= 1;
            while (size < capacity && size > 0)
            {
                size <<= 1;
            }
            if (size < 0)
            {
                size = 16;
            }
            this.entries = new StringLookup.StringCache.CacheEntry[size];
        }
        public int GetCount()
        {
            return this.count;
        }
        /// <summary>
        /// Doubles the table and rehashes every non-null entry, then recounts. If doubling
        /// overflows, the table is left unchanged.
        /// </summary>
        private void Grow()
        {
            StringLookup.StringCache.CacheEntry[] array = this.entries;
            int size = array.Length;
            int newSize = size * 2;
            if (newSize <= 0)
            {
                return;
            }
            StringLookup.StringCache.CacheEntry[] array2 = new StringLookup.StringCache.CacheEntry[newSize];
            int added = 0;
            for (int i = 0; i < size; i++)
            {
                string value = array[i].Value;
                if (value != null)
                {
                    int key = array[i].Key;
                    int index = key & newSize - 1;
                    while (array2[index].Value != null)
                    {
                        index++;
                        if (index >= newSize)
                        {
                            index = 0;
                        }
                    }
                    array2[index].Value = value;
                    array2[index].Key = key;
                    added++;
                }
            }
            this.entries = array2;
            this.count = added;
        }
        /// <summary>
        /// Probes from the home slot until the key matches or an empty slot is found. Key is
        /// compared before Value, so key 0 can match a blank slot and give null, which GetString
        /// treats as a miss.
        /// </summary>
        public string Find(int key)
        {
            StringLookup.StringCache.CacheEntry[] array = this.entries;
            int size = array.Length;
            int index = key & size - 1;
            string result = null;
            while (true)
            {
                if (array[index].Key == key)
                {
                    result = array[index].Value;
                    break;
                }
                if (array[index].Value == null)
                {
                    break;
                }
                index++;
                if (index >= size)
                {
                    index = 0;
                }
            }
            return result;
        }
        /// <summary>
        /// An existing key gets its value overwritten and count stays the same. A new key takes the
        /// first empty slot, and the table grows once count passes half its size. For example, with
        /// size 16 the ninth key triggers a grow to 32.
        /// </summary>
        public void Add(int key, string value)
        {
            StringLookup.StringCache.CacheEntry[] array = this.entries;
            int size = array.Length;
            int limit = size >> 1;
            int index = key & size - 1;
            while (true)
            {
                int existingKey = array[index].Key;
                bool empty = array[index].Value == null;
                if (existingKey == key || empty)
                {
                    array[index].Value = value;
                    if (empty)
                    {
                        array[index].Key = key;
                        this.count++;
                        if (this.count > limit)
                        {
                            this.Grow();
                        }
                    }
                    return;
                }
                index++;
                if (index >= size)
                {
                    index = 0;
                }
            }
        }
    }
}
internal static class LcgCipher
{
    /// <summary>
    /// Works in place and returns the same array. It reads key[0], key[1] and key[2], and seeds a
    /// 32-bit LCG with multiplier 214013 and increment 2531011. Each LCG step supplies 16 bits,
    /// used low byte first over two data bytes.
    /// </summary>
    public static byte[] Transform(byte[] key, byte[] data)
    {
        byte b = key[1];
        int num = data.Length;
        // Addition binds before ^. For example, length 5 with key[1] = 0 gives (16) ^ (7) = 23.
        byte b2 = (byte)(num + 11 ^ (int)b + 7);
        uint num2 = ((uint)key[0] | (uint)key[2] << 8) + ((uint)b2 << 3);
        ushort num3 = 0;
        for (int i = 0; i < num; i++)
        {
            if ((i & 1) == 0)
            {
                num2 = num2 * 214013u + 2531011u;
                num3 = (ushort)(num2 >> 16);
            }
            byte b3 = (byte)num3;
            num3 = (ushort)((int)num3 >> 8);
            byte b4 = data[i];
            // Each output byte XORs the input byte with key[1], the previous input byte plus 3,
            // and the keystream byte.
            data[i] = (byte)((int)b4 ^ (int)b ^ (b2 + 3) ^ (int)b3);
            // The chain is fed by the original input byte, not the result, so the previous-byte
            // input is the stored byte.
            b2 = b4;
        }
        return data;
    }
}
internal static class IntegrityCheck
{
    /// <summary>
    /// Holds the cached hash encrypted. Its constructor stores the encryption of 0, which Decrypt
    /// reads back as "not yet computed".
    /// </summary>
    private static IntegrityCheck.XteaState storedValue = new IntegrityCheck.XteaState();
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static long ComputeIntegrity()
    {
        // Returns 0 when the calling assembly differs or the frame check fails. That is the same
        // value as the empty state, so keyMix gets nothing from it.
        if (System.Reflection.Assembly.GetCallingAssembly() != typeof(IntegrityCheck).Assembly || !IntegrityCheck.IsTrustedCaller())
        {
            return 0L;
        }
        long val;
        IntegrityCheck.XteaState stateLock;
        System.Threading.Monitor.Enter(stateLock = IntegrityCheck.storedValue);
        long result;
        try
        {
            val = IntegrityCheck.storedValue.Decrypt();
            // A hash that works out to exactly 0 looks the same as the empty state, so it would be
            // computed again on every call.
            if (val == 0L)
            {
                System.Reflection.Assembly executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                System.Collections.Generic.List<byte> list = new System.Collections.Generic.List<byte>();
                System.Reflection.AssemblyName assemblyName;
                try
                {
                    assemblyName = executingAssembly.GetName();
                }
                catch
                {
                    assemblyName = new System.Reflection.AssemblyName(executingAssembly.FullName);
                }
                byte[] publicKeyToken = assemblyName.GetPublicKeyToken();
                if (publicKeyToken != null && publicKeyToken.Length == 0)
                {
                    publicKeyToken = null;
                }
                if (publicKeyToken != null)
                {
                    list.AddRange(publicKeyToken);
                }
                // After the optional token come the assembly's simple name as UTF-16LE bytes, then
                // eight bytes that interleave this type's metadata token with ComputeB.
                list.AddRange(System.Text.Encoding.Unicode.GetBytes(assemblyName.Name));
                int num = IntegrityCheck.GetMetadataToken(typeof(IntegrityCheck));
                int num2 = IntegrityCheck.SeedB.ComputeB();
                list.Add((byte)(num >> 24));
                list.Add((byte)(num2 >> 16));
                list.Add((byte)(num >> 8));
                list.Add((byte)num2);
                list.Add((byte)(num >> 16));
                list.Add((byte)(num2 >> 8));
                list.Add((byte)num);
                list.Add((byte)(num2 >> 24));
                int count = list.Count;
                ulong num3 = 0uL;
                // Mixes each byte in with shifts of 20 and 12, then finishes with shifts of 6, 22
                // and 30. Each list entry is set to zero once it has been used.
                for (int i = 0; i != count; i++)
                {
                    num3 += (ulong)list[i];
                    num3 += num3 << 20;
                    num3 ^= num3 >> 12;
                    list[i] = 0;
                }
                num3 += num3 << 6;
                num3 ^= num3 >> 22;
                num3 += num3 << 30;
                val = (long)num3;
                val ^= -6141631007754379944L;
                IntegrityCheck.storedValue.Encrypt(val);
            }
            result = val;
        }
        finally
        {
            System.Threading.Monitor.Exit(stateLock);
        }
        return result;
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static bool IsTrustedCaller()
    {
        if (!IntegrityCheck.CheckCallerFrame())
        {
            return false;
        }
        return true;
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static bool CheckCallerFrame()
    {
        // Frame 3 of the full trace is counted as CheckCallerFrame 0, IsTrustedCaller 1, the
        // method checked 2 and that method's caller 3. For example, when called from
        // ComputeIntegrity, frame 3 is GetString. NoInlining on these methods keeps that count
        // fixed.
        System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
        System.Diagnostics.StackFrame frame = stackTrace.GetFrame(3);
        System.Reflection.MethodBase methodBase = (frame == null) ? null : frame.GetMethod();
        System.Type type = (methodBase == null) ? null : methodBase.DeclaringType;
        if (type == typeof(System.RuntimeMethodHandle))
        {
            return false;
        }
        if (type == null)
        {
            return false;
        }
        if (type.Assembly != typeof(IntegrityCheck).Assembly)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// The SeedA to SeedF results depend only on metadata tokens and constants, so they stay the
    /// same for given assembly metadata.
    /// </summary>
    private static int GetMetadataToken(System.Type type)
    {
        return type.MetadataToken;
    }
    private sealed class SeedA
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int ComputeA()
        {
            return IntegrityCheck.HashMixer.CombineXor(IntegrityCheck.GetMetadataToken(typeof(IntegrityCheck.SeedC)), IntegrityCheck.GetMetadataToken(typeof(IntegrityCheck.SeedF)) ^ IntegrityCheck.HashMixer.CombineSub(IntegrityCheck.GetMetadataToken(typeof(IntegrityCheck.SeedA)), IntegrityCheck.HashMixer.CombineMix(IntegrityCheck.GetMetadataToken(typeof(IntegrityCheck.SeedE)), IntegrityCheck.SeedF.ComputeF())));
        }
    }
    private sealed class SeedB
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int ComputeB()
        {
            // The calls run E, then D, C, A, F. No method calls back into one already on that
            // path, so the chain ends.
            return IntegrityCheck.HashMixer.CombineMix(IntegrityCheck.HashMixer.CombineSub(IntegrityCheck.GetMetadataToken(typeof(IntegrityCheck.SeedA)), IntegrityCheck.HashMixer.CombineMix(IntegrityCheck.GetMetadataToken(typeof(IntegrityCheck.SeedB)), IntegrityCheck.GetMetadataToken(typeof(IntegrityCheck.SeedD)))), IntegrityCheck.SeedE.ComputeE());
        }
    }
    /// <summary>
    /// Stores a 64-bit value as two encrypted 32-bit halves, using a fixed four-word key and 32
    /// XTEA-style rounds.
    /// </summary>
    private sealed class XteaState
    {
        private int low;
        private int high;
        internal XteaState()
        {
            this.Encrypt(0L);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal long Decrypt()
        {
            // A caller from another assembly, or one that fails the frame check, gets a fixed
            // number instead of the stored value.
            if (System.Reflection.Assembly.GetCallingAssembly() != typeof(IntegrityCheck.XteaState).Assembly)
            {
                return 2918384L;
            }
            if (!IntegrityCheck.IsTrustedCaller())
            {
                return 2918384L;
            }
            int[] key = new int[4];
            key[3] = 0x44444444;
            key[1] = 0x22222222;
            key[2] = 0x33333333;
            key[0] = 0x11111111;
            int num = this.low;
            int num2 = this.high;
            int delta = unchecked(-~-~~-~-(-~~1640531527));
            int sum = unchecked(-~-~~-~-(-~~957401312));
            // Runs the rounds in reverse, subtracting where Encrypt adds. It gives back the stored
            // value only if its starting sum equals the sum Encrypt ends with.
            for (int i = 0; i != 32; i++)
            {
                num2 -= (num << 4 ^ num >> 5) + num ^ sum + key[sum >> 11 & 3];
                sum -= delta;
                num -= (num2 << 4 ^ num2 >> 5) + num2 ^ sum + key[sum & 3];
            }
            for (int j = 0; j != 4; j++)
            {
                key[j] = 0;
            }
            // Returns the high half shifted up with the low half zero-extended through uint,
            // matching the way Encrypt split the value.
            ulong num5 = (ulong)num2 << 32;
            num5 |= (uint)num;
            return (long)num5;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void Encrypt(long value)
        {
            // Does nothing under the same caller tests, so the stored value is left as it was.
            if (System.Reflection.Assembly.GetCallingAssembly() != typeof(IntegrityCheck.XteaState).Assembly)
            {
                return;
            }
            if (!IntegrityCheck.IsTrustedCaller())
            {
                return;
            }
            int[] key = new int[4];
            key[1] = 0x22222222;
            key[0] = 0x11111111;
            key[2] = 0x33333333;
            key[3] = 0x44444444;
            int delta = unchecked(-~-~~-(-~~-~1640531527));
            int num2 = (int)value;
            int num3 = (int)(value >> 32);
            int sum = 0;
            for (int i = 0; i != 32; i++)
            {
                num2 += (num3 << 4 ^ num3 >> 5) + num3 ^ sum + key[sum & 3];
                sum += delta;
                num3 += (num2 << 4 ^ num2 >> 5) + num2 ^ sum + key[sum >> 11 & 3];
            }
            for (int j = 0; j != 4; j++)
            {
                key[j] = 0;
            }
            this.low = num2;
            this.high = num3;
        }
    }
    private static class HashMixer
    {
        /// <summary>
        /// Subtraction binds before ^, so this is left ^ (right - ~constant), with wraparound.
        /// </summary>
        internal static int CombineXor(int left, int right)
        {
            return left ^ right - ~unchecked(-(-~~-~-~-1988396246));
        }
        internal static int CombineSub(int left, int right)
        {
            return unchecked(left - -~~-(-~-~~-633696073) ^ right + -~~-~-~-~1144393157);
        }
        internal static int CombineMix(int left, int right)
        {
            // Computes left ^ ((right - constant) ^ (left - right)), wrapping on overflow.
            return left ^ (right - unchecked(-~-~~-(-~~-1980997181)) ^ left - right);
        }
    }
    private sealed class SeedC
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int ComputeC()
        {
            return unchecked(IntegrityCheck.HashMixer.CombineMix(IntegrityCheck.HashMixer.CombineXor(IntegrityCheck.SeedA.ComputeA() ^ ~-(-~~-~-~-527758449), IntegrityCheck.GetMetadataToken(typeof(IntegrityCheck.SeedF))), IntegrityCheck.HashMixer.CombineSub(IntegrityCheck.GetMetadataToken(typeof(IntegrityCheck.SeedB)) ^ IntegrityCheck.GetMetadataToken(typeof(IntegrityCheck.SeedE)), ~-(-~~-~-~-~-307951761))));
        }
    }
    private sealed class SeedD
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int ComputeD()
        {
            return IntegrityCheck.HashMixer.CombineSub(IntegrityCheck.HashMixer.CombineSub(IntegrityCheck.SeedC.ComputeC(), IntegrityCheck.HashMixer.CombineXor(IntegrityCheck.GetMetadataToken(typeof(IntegrityCheck.SeedD)), IntegrityCheck.SeedA.ComputeA())), IntegrityCheck.GetMetadataToken(typeof(IntegrityCheck.SeedE)));
        }
    }
    private sealed class SeedE
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int ComputeE()
        {
            return IntegrityCheck.HashMixer.CombineXor(IntegrityCheck.GetMetadataToken(typeof(IntegrityCheck.SeedE)), IntegrityCheck.HashMixer.CombineMix(IntegrityCheck.HashMixer.CombineSub(IntegrityCheck.GetMetadataToken(typeof(IntegrityCheck.SeedD)), IntegrityCheck.GetMetadataToken(typeof(IntegrityCheck.SeedB))), IntegrityCheck.HashMixer.CombineMix(IntegrityCheck.GetMetadataToken(typeof(IntegrityCheck.SeedC)) ^ ~unchecked(-~-(-~~-(-~~1389437773))), IntegrityCheck.SeedD.ComputeD())));
        }
    }
    private sealed class SeedF
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int ComputeF()
        {
            return IntegrityCheck.HashMixer.CombineMix(IntegrityCheck.GetMetadataToken(typeof(IntegrityCheck.SeedF)), IntegrityCheck.HashMixer.CombineXor(IntegrityCheck.GetMetadataToken(typeof(IntegrityCheck.SeedB)), IntegrityCheck.HashMixer.CombineSub(IntegrityCheck.GetMetadataToken(typeof(IntegrityCheck.SeedA)), IntegrityCheck.HashMixer.CombineMix(IntegrityCheck.GetMetadataToken(typeof(IntegrityCheck.SeedC)), IntegrityCheck.HashMixer.CombineXor(IntegrityCheck.GetMetadataToken(typeof(IntegrityCheck.SeedD)), IntegrityCheck.GetMetadataToken(typeof(IntegrityCheck.SeedE)))))));
        }
    }
}
/// <summary>
/// The payload constructor stores the bytes and then calls the abstract Parse. Parse therefore runs
/// before the derived constructor body, while fields set in that body are still default.
/// </summary>
internal abstract class IBitSource
{
    protected byte[] payload;
    protected abstract void Parse();
    public abstract byte[] Serialize();
    public IBitSource()
    {
    }
    public IBitSource(byte[] payload)
    {
        this.payload = payload;
        this.Parse();
    }
}
internal sealed class ViewportInfo
{
    private int revision;
    private int buildNumber;
    private string authorName;
    private string title;
    private byte[] digestOne;
    private string subtitle;
    private byte[] digestTwo;
    private string comment;
    private byte[] digestThree;
    private string author;
    private bool parsed;
    /// <summary>
    /// Leaves all three digest arrays null and parsed false.
    /// </summary>
    public ViewportInfo()
    {
    }
    public ViewportInfo(byte[] data, PelvoLix.Zaldezo.FileVersion version)
    {
        this.digestOne = new byte[16];
        this.digestTwo = new byte[16];
        this.digestThree = new byte[16];
        this.Parse(data, version);
    }
    public string GetTitle()
    {
        return this.title;
    }
    public void SetTitle(string value)
    {
        this.title = value;
    }
    public int GetRevision()
    {
        return this.revision;
    }
    public void SetRevision(int value)
    {
        this.revision = value;
    }
    public int GetBuildNumber()
    {
        return this.buildNumber;
    }
    public void SetBuildNumber(int value)
    {
        this.buildNumber = value;
    }
    public string GetAuthorName()
    {
        return this.authorName;
    }
    public void SetAuthorName(string value)
    {
        this.authorName = value;
    }
    public byte[] GetDigestThree()
    {
        return this.digestThree;
    }
    public void SetDigestThree(byte[] value)
    {
        this.digestThree = value;
    }
    public string GetAuthor()
    {
        return this.author;
    }
    public void SetAuthor(string value)
    {
        this.author = value;
    }
    public byte[] GetDigestOne()
    {
        return this.digestOne;
    }
    public void SetDigestOne(byte[] value)
    {
        this.digestOne = value;
    }
    public string GetSubtitle()
    {
        return this.subtitle;
    }
    public void SetSubtitle(string value)
    {
        this.subtitle = value;
    }
    public byte[] GetDigestTwo()
    {
        return this.digestTwo;
    }
    public void SetDigestTwo(byte[] value)
    {
        this.digestTwo = value;
    }
    public string GetComment()
    {
        return this.comment;
    }
    public void SetComment(string value)
    {
        this.comment = value;
    }
    public bool IsParsed()
    {
        return this.parsed;
    }
    /// <summary>
    /// R18 accepts the ANSI layout, tested first, or the wide layout. R21, R24 and R27 accept only
    /// wide. Any other version, or a failed test, leaves parsed false.
    /// </summary>
    private void Parse(byte[] data, PelvoLix.Zaldezo.FileVersion version)
    {
        this.parsed = false;
        if (version == PelvoLix.Zaldezo.FileVersion.R18)
        {
            if (this.IsAnsiLayout(data))
            {
                this.ParseAnsi(data);
                this.parsed = true;
                return;
            }
            if (this.IsWideLayout(data))
            {
                this.ParseWide(data);
                this.parsed = true;
                return;
            }
        }
        else if (version == PelvoLix.Zaldezo.FileVersion.R21)
        {
            if (this.IsWideLayout(data))
            {
                this.ParseWide(data);
                this.parsed = true;
                return;
            }
        }
        else if (version == PelvoLix.Zaldezo.FileVersion.R24)
        {
            if (this.IsWideLayout(data))
            {
                this.ParseWide(data);
                this.parsed = true;
                return;
            }
        }
        else if (version == PelvoLix.Zaldezo.FileVersion.R27 && this.IsWideLayout(data))
        {
            this.ParseWide(data);
            this.parsed = true;
        }
    }
    /// <summary>
    /// Fields are read in the order title, revision, authorName, author, subtitle. buildNumber and
    /// the digests are left as they are, and comment becomes empty.
    /// </summary>
    private void ParseAnsi(byte[] data)
    {
        BitStream stream = new BitStream(data);
        this.title = this.ReadAnsiString(stream);
        this.revision = stream.ReadInt32();
        this.authorName = this.ReadAnsiString(stream);
        this.author = this.ReadAnsiString(stream);
        this.subtitle = this.ReadAnsiString(stream);
        this.comment = string.Empty;
    }
    /// <summary>
    /// Fields are read in the order revision, title, buildNumber, digestOne, subtitle, digestTwo,
    /// comment. The last part is optional: a FileCorruptException there gives an empty author and
    /// may leave digestThree partly filled.
    /// </summary>
    private void ParseWide(byte[] data)
    {
        BitStream stream = new BitStream(data);
        this.revision = stream.ReadInt32();
        this.title = this.ReadWideString(stream);
        this.buildNumber = stream.ReadInt32();
        int index = 0;
        int value;
        for (; index < 16; index++)
        {
            value = stream.ReadByte();
            this.digestOne[index] = (byte)value;
        }
        this.subtitle = this.ReadWideString(stream);
        index = 0;
        for (; index < 16; index++)
        {
            value = stream.ReadByte();
            this.digestTwo[index] = (byte)value;
        }
        this.comment = this.ReadWideString(stream);
        try
        {
            index = 0;
            for (; index < 16; index++)
            {
                value = stream.ReadByte();
                this.digestThree[index] = (byte)value;
            }
            this.author = this.ReadWideString(stream);
        }
        catch (PelvoLix.Zaldezo.Exceptions.FileCorruptException)
        {
            this.author = string.Empty;
        }
    }
    private string ReadAnsiString(BitStream stream)
    {
        string text = string.Empty;
        // The length prefix counts the terminator, so length 4 reads three characters and then one
        // terminator byte. Length 0 or 1 reads no characters but still consumes one byte.
        for (int length = stream.ReadUInt16(), i = 0; i < length - 1; i++)
        {
            int value = stream.ReadByte();
            text = text + System.Convert.ToChar(value);
        }
        stream.ReadByte();
        return text;
    }
    private string ReadWideString(BitStream stream)
    {
        string text = string.Empty;
        // Each character takes two bytes and only the low byte is kept. The terminator also takes
        // two bytes.
        for (int length = stream.ReadUInt16(), i = 0; i < length - 1; i++)
        {
            int value = stream.ReadByte();
            stream.ReadByte();
            text = text + System.Convert.ToChar(value);
        }
        stream.ReadByte();
        stream.ReadByte();
        return text;
    }
    private bool IsAnsiLayout(byte[] data)
    {
        bool result = false;
        string text = string.Empty;
        int index, value;
        int start = 2;
        // Offset 2 skips the UInt16 length of the first ANSI string. Reads 11 single-byte
        // characters, so data needs at least 13 bytes.
        for (index = 0; index < 11; index++)
        {
            value = data[start + index];
            text = text + System.Convert.ToChar(value);
        }
        if (text == StringLookup.GetString(-704703827))
        {
            result = true;
        }
        return result;
    }
    private bool IsWideLayout(byte[] data)
    {
        bool result = false;
        string text = string.Empty;
        int index, value;
        int start = 6;
        // Offset 6 skips the Int32 revision and the UInt16 length. Only every other byte, the low
        // half of each UTF-16 unit, is taken, for 11 characters, so data needs at least 27 bytes.
        for (index = 0; index < 22; index += 2)
        {
            value = data[start + index];
            text = text + System.Convert.ToChar(value);
        }
        if (text == StringLookup.GetString(-704703827))
        {
            result = true;
        }
        return result;
    }
    /// <summary>
    /// Always writes the wide layout from constants and looked-up strings, with zeroed digests.
    /// None of this object's fields are used.
    /// </summary>
    public byte[] BuildBytes()
    {
        byte[] result = null;
        BitStream stream = new BitStream();
        stream.StartWriting();
        stream.WriteInt32(2);
        this.WriteWideString(StringLookup.GetString(-704703841), stream);
        stream.WriteInt32(3);
        this.WriteEmptyDigest(stream);
        this.WriteWideString(StringLookup.GetString(-704703867), stream);
        this.WriteEmptyDigest(stream);
        this.WriteWideString(StringLookup.GetString(-704703877), stream);
        this.WriteEmptyDigest(stream);
        this.WriteWideString(StringLookup.GetString(-704703948), stream);
        result = stream.FinishWriting();
        return result;
    }
    private void WriteWideString(string text, BitStream stream)
    {
        // The prefix counts the terminator, matching ReadWideString. Each character is cut to its
        // low byte and followed by a zero byte.
        stream.WriteUInt16(text.Length + 1);
        for (int i = 0; i < text.Length; i++)
        {
            stream.WriteByte((byte)text[i]);
            stream.WriteByte((byte)0);
        }
        stream.WriteByte((byte)0);
        stream.WriteByte((byte)0);
    }
    private void WriteEmptyDigest(BitStream stream)
    {
        for (int i = 0; i < 16; i++)
        {
            stream.WriteByte((byte)0);
        }
    }
}
/// <summary>
/// Computes an Adler-32 sum. The seed's low and high halves start the two running sums, both are
/// reduced modulo 65521 after each block of at most 5552 bytes, and the result is high &lt;&lt; 16
/// | low.
/// </summary>
internal sealed class Crc32Calculator
{
    private byte[] data;
    private int remaining;
    private uint seed;
    private uint checksum;
    public Crc32Calculator(byte[] data, int length, uint seed)
    {
        this.data = data;
        this.remaining = length;
        this.seed = seed;
    }
    public uint GetChecksum()
    {
        return this.checksum;
    }
    public uint Compute()
    {
        int offset = 0;
        int block;
        uint low = this.seed & 65535u;
        uint high = this.seed >> 16;
        // Example: seed 1 with the single byte 97 gives low 98 and high 98, so the result is
        // 0x00620062.
        while (this.remaining != 0)
        {
            block = System.Math.Min(5552, this.remaining);
            // Compute uses up remaining, so a second call skips the loop and returns the seed
            // unchanged.
            this.remaining -= block;
            for (int i = 0; i < block; i++)
            {
                low += this.data[offset];
                offset++;
                high += low;
            }
            low %= 65521u;
            high %= 65521u;
        }
        // GetChecksum returns 0 until Compute has run.
        this.checksum = high << 16 | low & 65535u;
        return this.checksum;
    }
}
internal sealed class ChunkKeyComparer : System.Collections.Generic.IComparer<SeedBlock>
{
    /// <summary>
    /// Orders SeedBlock values by GetSeed, lowest first, and returns 0 when the seeds are equal.
    /// </summary>
    public int Compare(SeedBlock x, SeedBlock y)
    {
        int result;
        if (x.GetSeed() < y.GetSeed())
        {
            result = -1;
        }
        else if (x.GetSeed() == y.GetSeed())
        {
            result = 0;
        }
        else
        {
            result = 1;
        }
        return result;
    }
}
