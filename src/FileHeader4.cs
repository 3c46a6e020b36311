/*
 * Holds a file header's values and converts them to and from bytes in two layouts: one with 32-bit
 * size and section fields, and one with 64-bit fields. The byte-array constructor picks the 64-bit
 * reader for R24 and R27, and the 32-bit reader for every other version. Both readers and both
 * builders keep the modification time as a double of whole days plus a fraction of a day, split
 * into two 32-bit integers on disk. On read, a count byte controls how many of the four start/end
 * pairs are present; the builders always write four fixed pairs.
 */
using System;
using PelvoLix.Zaldezo;

internal sealed class FileHeader4
{
    private long m_lNext;
    private long m_lOwner;
    /// <summary>
    /// Whole days plus a fraction of a day; for example, 2451545.5 is midday of day 2451545.
    /// </summary>
    private double m_dDate;
    /// <summary>
    /// Read only by the 32-bit layout. The 64-bit reader leaves it at zero, and BuildExtendedBytes
    /// does not write it.
    /// </summary>
    private int m_nSize;
    /// <summary>
    /// Number of start/end pairs present on read, from 0 to 255; values above 4 still read only
    /// four pairs.
    /// </summary>
    private int m_lFString;
    private long m_LockSectionStartValue;
    private long m_LockSectionEndValue;
    private long m_PasswordSectionStartValue;
    private long m_PasswordSectionEndValue;
    private long m_AuditDataSectionStartValue;
    private long m_AuditDataSectionEndValue;
    private long m_SecurityDescriptorStartValue;
    private long m_SecurityDescriptorEndValue;

    public FileHeader4()
    {
    }


    public FileHeader4(byte[] dataStream, FileVersion version)
    {
        switch (version)
        {
            case FileVersion.R24:
                {
                    initialiseR24(dataStream);
                }
                break;
            case FileVersion.R27:
                {
                    initialiseR24(dataStream);
                }
                break;
            default:
                {
                    initialiseR18(dataStream);
                }
                break;
        }
    }

    public long GetCreatedTicks()
    {
        return m_lNext;
    }
    public void SetCreatedTicks(long next)
    {
        m_lNext = next;
    }
    public long GetFileSize()
    {
        return m_lOwner;
    }
    public void SetFileSize(long owner)
    {
        m_lOwner = owner;
    }
    public double GetModifiedTime()
    {
        return m_dDate;
    }
    public void SetModifiedTime(double date)
    {
        m_dDate = date;
    }
    public int GetFormatVersion()
    {
        return m_nSize;
    }
    public void SetFormatVersion(int codePage)
    {
        m_nSize = codePage;
    }
    public int GetSectionCount()
    {
        return m_lFString;
    }
    public void SetSectionCount(int fLockSection)
    {
        m_lFString = fLockSection;
    }
    public long GetSectionOneStart()
    {
        return m_LockSectionStartValue;
    }
    public void SetSectionOneStart(long value)
    {
        m_LockSectionStartValue = value;
    }
    public long GetSectionOneEnd()
    {
        return m_LockSectionEndValue;
    }
    public void SetSectionOneEnd(long value)
    {
        m_LockSectionEndValue = value;
    }
    public long GetSectionTwoStart()
    {
        return m_PasswordSectionStartValue;
    }
    public void SetSectionTwoStart(long value)
    {
        m_PasswordSectionStartValue = value;
    }
    public long GetSectionTwoEnd()
    {
        return m_PasswordSectionEndValue;
    }
    public void SetSectionTwoEnd(long value)
    {
        m_PasswordSectionEndValue = value;
    }
    public long GetSectionThreeStart()
    {
        return m_AuditDataSectionStartValue;
    }
    public void SetSectionThreeStart(long value)
    {
        m_AuditDataSectionStartValue = value;
    }
    public long GetSectionThreeEnd()
    {
        return m_AuditDataSectionEndValue;
    }
    public void SetSectionThreeEnd(long value)
    {
        m_AuditDataSectionEndValue = value;
    }
    public long GetSectionFourStart()
    {
        return m_SecurityDescriptorStartValue;
    }
    public void SetSectionFourStart(long value)
    {
        m_SecurityDescriptorStartValue = value;
    }
    public long GetSectionFourEnd()
    {
        return m_SecurityDescriptorEndValue;
    }
    public void SetSectionFourEnd(long value)
    {
        m_SecurityDescriptorEndValue = value;
    }

    private void initialiseR18(byte[] dataStream)
    {
        // Fields are read in stream order, so each read depends on every earlier read having
        // consumed the right number of bytes.
        BitStream bitReader = new BitStream(dataStream);
        m_lNext = bitReader.ReadInt32();
        m_lOwner = bitReader.ReadInt32();
        int julianWholeDays;
        int timeOfDay;
        double fractionalPart;
        julianWholeDays = bitReader.ReadInt32();
        timeOfDay = bitReader.ReadInt32();
        // Time of day is stored in milliseconds; dividing by the 86,400,000 ms in a day turns it
        // into a fraction, so 43,200,000 adds 0.5.
        fractionalPart = timeOfDay / 8.64e+7;
        m_dDate = julianWholeDays + fractionalPart;
        m_nSize = bitReader.ReadInt32();
        m_lFString = bitReader.ReadByte();
        // Each further pair is present only when the count byte is large enough; pairs that are
        // absent stay zero.
        if (m_lFString >= 1)
        {
            m_LockSectionStartValue = bitReader.ReadInt32();
            m_LockSectionEndValue = bitReader.ReadInt32();
        }
        if (m_lFString >= 2)
        {
            m_PasswordSectionStartValue = bitReader.ReadInt32();
            m_PasswordSectionEndValue = bitReader.ReadInt32();
        }
        if (m_lFString >= 3)
        {
            m_AuditDataSectionStartValue = bitReader.ReadInt32();
            m_AuditDataSectionEndValue = bitReader.ReadInt32();
        }
        if (m_lFString >= 4)
        {
            m_SecurityDescriptorStartValue = bitReader.ReadInt32();
            m_SecurityDescriptorEndValue = bitReader.ReadInt32();
        }
    }

    /// <summary>
    /// Same sequence as initialiseR18, except that the first two fields and the section pairs are
    /// 64-bit, and there is no 32-bit field between the date and the count byte.
    /// </summary>
    private void initialiseR24(byte[] dataStream)
    {
        BitStream bitReader = new BitStream(dataStream);
        m_lNext = bitReader.ReadInt64();
        m_lOwner = bitReader.ReadInt64();
        int julianWholeDays;
        int timeOfDay;

        double fractionalPart;
        julianWholeDays = bitReader.ReadInt32();
        timeOfDay = bitReader.ReadInt32();
        fractionalPart = timeOfDay / 8.64e+7;
        m_dDate = julianWholeDays + fractionalPart;
        m_lFString = bitReader.ReadByte();
        if (m_lFString >= 1)
        {
            m_LockSectionStartValue = bitReader.ReadInt64();
            m_LockSectionEndValue = bitReader.ReadInt64();
        }
        if (m_lFString >= 2)
        {
            m_PasswordSectionStartValue = bitReader.ReadInt64();
            m_PasswordSectionEndValue = bitReader.ReadInt64();
        }
        if (m_lFString >= 3)
        {
            m_AuditDataSectionStartValue = bitReader.ReadInt64();
            m_AuditDataSectionEndValue = bitReader.ReadInt64();
        }
        if (m_lFString >= 4)
        {
            m_SecurityDescriptorStartValue = bitReader.ReadInt64();
            m_SecurityDescriptorEndValue = bitReader.ReadInt64();
        }
    }

    /// <summary>
    /// Writes the 32-bit layout that initialiseR18 reads. The first field is always written as zero
    /// rather than the stored value, and m_lOwner is cast to 32 bits, which drops its high bits.
    /// </summary>
    public byte[] BuildLegacyBytes()
    {
        byte[] result = null;
        BitStream bitwriter;
        bitwriter = new BitStream();
        bitwriter.StartWriting();

        bitwriter.WriteInt32(0);
        bitwriter.WriteInt32((int)m_lOwner);

        int julianWholeDays, timeOfDay;
        double fractionalPart;

        // Math.Floor keeps the fraction non-negative even for negative dates, and the cast to int
        // truncates to whole milliseconds, so 2451545.5 becomes day 2451545 and time 43,200,000.
        julianWholeDays = (int)Math.Floor(m_dDate);
        fractionalPart = m_dDate - julianWholeDays;
        fractionalPart = fractionalPart * 86400000;
        timeOfDay = (int)fractionalPart;
        bitwriter.WriteInt32(julianWholeDays);
        bitwriter.WriteInt32(timeOfDay);
        bitwriter.WriteInt32(m_nSize);
        // The count byte is always 4, followed by four fixed pairs rather than the stored section
        // values.
        bitwriter.WriteByte((byte)4);
        bitwriter.WriteInt32(50);
        bitwriter.WriteInt32(0);
        bitwriter.WriteInt32(100);
        bitwriter.WriteInt32(0);
        bitwriter.WriteInt32(512);
        bitwriter.WriteInt32(0);
        bitwriter.WriteInt32(-1);
        bitwriter.WriteInt32(0);
        result = bitwriter.FinishWriting();
        return result;
    }

    /// <summary>
    /// Writes the 64-bit layout that initialiseR24 reads, with the same zero first field and the
    /// same four fixed pairs; unlike BuildLegacyBytes, it writes no 32-bit field after the date.
    /// </summary>
    public byte[] BuildExtendedBytes()
    {
        byte[] result = null;
        BitStream bitwriter;
        bitwriter = new BitStream();
        bitwriter.StartWriting();

        bitwriter.WriteInt64(0);
        bitwriter.WriteInt64(m_lOwner);

        int julianWholeDays, timeOfDay;
        double fractionalPart;

        julianWholeDays = (int)Math.Floor(m_dDate);
        fractionalPart = m_dDate - julianWholeDays;
        fractionalPart = fractionalPart * 86400000;
        timeOfDay = (int)fractionalPart;
        bitwriter.WriteInt32(julianWholeDays);
        bitwriter.WriteInt32(timeOfDay);
        bitwriter.WriteByte((byte)4);
        bitwriter.WriteInt64(50);
        bitwriter.WriteInt64(0);
        bitwriter.WriteInt64(100);
        bitwriter.WriteInt64(0);
        bitwriter.WriteInt64(512);
        bitwriter.WriteInt64(0);
        bitwriter.WriteInt64(-1);
        bitwriter.WriteInt64(0);
        result = bitwriter.FinishWriting();
        return result;
    }
}
