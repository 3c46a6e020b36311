/*
 * Holds a drawing's summary information, reads it from bytes and writes it back in one of two
 * string encodings. It keeps eight strings, three dates, a list of custom name/value properties
 * and two trailing integers. R18 stores each string as a 16-bit length followed by one byte per
 * character; R21, R24 and R27 use two bytes per character. Both layouts share one order: the eight
 * strings, the three dates as day and millisecond pairs, a 16-bit property count with name and
 * value strings, then two 32-bit integers. Fields carry no tags, so every reader and writer must
 * keep that order.
 */
using System;
using System.Collections.Generic;
using PelvoLix.Zaldezo;

internal sealed class SummaryInfo
{
    private string m_strTDCREATE;
    private string m_strTDUPDATE;
    private string m_strTDINDWG;
    private string m_strTDUSRTIMER;
    private string m_strUSERI1;
    private string m_strUSERI2;
    private string m_strUSERI3;
    private string m_strUSERI4;
    private double m_dTDCREATE;
    private double m_dTDUPDATE;
    private double m_dTDINDWG;
    /// <summary>
    /// Only the byte-array constructor creates this list. With the parameterless constructor it
    /// stays null until SetProperties is called, and both builders read its Count.
    /// </summary>
    private List<NameValuePair> m_metaDataProperties;
    private int m_iMaintenanceVersionNumber;
    private int m_iEditingUsageTimer;

    public SummaryInfo()
    {

    }

    /// <summary>
    /// The list is created before parsing because the readers add to it rather than allocating it.
    /// </summary>
    public SummaryInfo(byte[] dataStream, FileVersion version)
    {
        m_metaDataProperties = new List<NameValuePair>();
        initialiseMetaData(dataStream, version);
    }

    public string GetTitle()
    {
        return m_strTDCREATE;
    }
    public void SetTitle(string tDCREATE)
    {
        m_strTDCREATE = tDCREATE;
    }
    public string GetSubject()
    {
        return m_strTDUPDATE;
    }
    public void SetSubject(string tDUPDATE)
    {
        m_strTDUPDATE = tDUPDATE;
    }
    public string GetAuthor()
    {
        return m_strTDINDWG;
    }
    public void SetAuthor(string tDINDWG)
    {
        m_strTDINDWG = tDINDWG;
    }
    public string GetKeywords()
    {
        return m_strTDUSRTIMER;
    }
    public void SetKeywords(string tDUSRTIMER)
    {
        m_strTDUSRTIMER = tDUSRTIMER;
    }
    public string GetComments()
    {
        return m_strUSERI1;
    }
    public void SetComments(string uSERI1)
    {
        m_strUSERI1 = uSERI1;
    }
    public string GetLastSavedBy()
    {
        return m_strUSERI2;
    }
    public void SetLastSavedBy(string uSERI2)
    {
        m_strUSERI2 = uSERI2;
    }
    public string GetRevisionNumber()
    {
        return m_strUSERI3;
    }
    public void SetRevisionNumber(string uSERI3)
    {
        m_strUSERI3 = uSERI3;
    }
    public string GetAppName()
    {
        return m_strUSERI4;
    }
    public void SetAppName(string uSERI4)
    {
        m_strUSERI4 = uSERI4;
    }
    public double GetCreatedTime()
    {
        return m_dTDCREATE;
    }
    public void SetCreatedTime(double dTDCREATE)
    {
        m_dTDCREATE = dTDCREATE;
    }
    public double GetModifiedTime()
    {
        return m_dTDUPDATE;
    }
    public void SetModifiedTime(double dTDUPDATE)
    {
        m_dTDUPDATE = dTDUPDATE;
    }
    public double GetPrintedTime()
    {
        return m_dTDINDWG;
    }
    public void SetPrintedTime(double dTDINDWG)
    {
        m_dTDINDWG = dTDINDWG;
    }
    public List<NameValuePair> GetProperties()
    {
        return m_metaDataProperties;
    }
    public void SetProperties(List<NameValuePair> metaDataProperties)
    {
        m_metaDataProperties = metaDataProperties;
    }
    public int GetRevisionCount()
    {
        return m_iMaintenanceVersionNumber;
    }
    public void SetRevisionCount(int maintenanceVersionNumber)
    {
        m_iMaintenanceVersionNumber = maintenanceVersionNumber;
    }
    public int GetFlags()
    {
        return m_iEditingUsageTimer;
    }
    public void SetFlags(int editingUsageTimer)
    {
        m_iEditingUsageTimer = editingUsageTimer;
    }

    /// <summary>
    /// R18 uses single-byte strings, and R21, R24 and R27 share the two-byte reader. Any other
    /// version parses nothing and leaves every field at its default.
    /// </summary>
    private void initialiseMetaData(byte[] dataStream, FileVersion version)
    {
        if (version == FileVersion.R18)
        {
            initialiseMetaDataR18(dataStream);
        }
        else if (version == FileVersion.R21)
        {
            initialiseMetaDataR21(dataStream);
        }
        else if (version == FileVersion.R24)
        {
            initialiseMetaDataR21(dataStream);
        }
        else if (version == FileVersion.R27)
        {
            initialiseMetaDataR21(dataStream);
        }
    }

    private void initialiseMetaDataR18(byte[] dataStream)
    {
        BitStream bitReader = new BitStream(dataStream);
        // The eight strings are read in a fixed order before anything else, so changing that order
        // would misplace every later field.
        m_strTDCREATE = readMetaDataPropertyR18(bitReader);
        m_strTDUPDATE = readMetaDataPropertyR18(bitReader);
        m_strTDINDWG = readMetaDataPropertyR18(bitReader);
        m_strTDUSRTIMER = readMetaDataPropertyR18(bitReader);
        m_strUSERI1 = readMetaDataPropertyR18(bitReader);
        m_strUSERI2 = readMetaDataPropertyR18(bitReader);
        m_strUSERI3 = readMetaDataPropertyR18(bitReader);
        m_strUSERI4 = readMetaDataPropertyR18(bitReader);

        int julianWholeDays, timeOfDay;
        double fractionalPart;
        julianWholeDays = bitReader.ReadInt32();
        timeOfDay = bitReader.ReadInt32();
        // The second integer is milliseconds since the start of the day, so 21,600,000 adds 0.25
        // to the day count.
        fractionalPart = timeOfDay / 86400000.0;
        m_dTDCREATE = julianWholeDays + fractionalPart;

        julianWholeDays = bitReader.ReadInt32();
        timeOfDay = bitReader.ReadInt32();
        fractionalPart = timeOfDay / 86400000.0;
        m_dTDUPDATE = julianWholeDays + fractionalPart;

        julianWholeDays = bitReader.ReadInt32();
        timeOfDay = bitReader.ReadInt32();
        fractionalPart = timeOfDay / 86400000.0;
        m_dTDINDWG = julianWholeDays + fractionalPart;

        {
            // The count is 16 bits, so at most 65,535 pairs can be read; each pair is a name
            // string followed by a value string.
            int count = bitReader.ReadUInt16();
            for (int i = 0; i < count; i++)
            {
                NameValuePair mdp = new NameValuePair();
                mdp.SetName(readMetaDataPropertyR18(bitReader));
                mdp.SetValue(readMetaDataPropertyR18(bitReader));
                m_metaDataProperties.Add(mdp);
            }
        }

        // Read last, after the property list, so a wrong property count shifts these two values.
        m_iMaintenanceVersionNumber = bitReader.ReadInt32();
        m_iEditingUsageTimer = bitReader.ReadInt32();
    }

    /// <summary>
    /// Same field order as initialiseMetaDataR18; only the string reader differs.
    /// </summary>
    private void initialiseMetaDataR21(byte[] dataStream)
    {
        BitStream bitReader = new BitStream(dataStream);
        m_strTDCREATE = readMetaDataPropertyR21(bitReader);
        m_strTDUPDATE = readMetaDataPropertyR21(bitReader);
        m_strTDINDWG = readMetaDataPropertyR21(bitReader);
        m_strTDUSRTIMER = readMetaDataPropertyR21(bitReader);
        m_strUSERI1 = readMetaDataPropertyR21(bitReader);
        m_strUSERI2 = readMetaDataPropertyR21(bitReader);
        m_strUSERI3 = readMetaDataPropertyR21(bitReader);
        m_strUSERI4 = readMetaDataPropertyR21(bitReader);

        int julianWholeDays, timeOfDay;
        double fractionalPart;
        julianWholeDays = bitReader.ReadInt32();
        timeOfDay = bitReader.ReadInt32();
        fractionalPart = timeOfDay / 86400000.0;
        m_dTDCREATE = julianWholeDays + fractionalPart;

        julianWholeDays = bitReader.ReadInt32();
        timeOfDay = bitReader.ReadInt32();
        fractionalPart = timeOfDay / 86400000.0;
        m_dTDUPDATE = julianWholeDays + fractionalPart;

        julianWholeDays = bitReader.ReadInt32();
        timeOfDay = bitReader.ReadInt32();
        fractionalPart = timeOfDay / 86400000.0;
        m_dTDINDWG = julianWholeDays + fractionalPart;

        {
            int count = bitReader.ReadUInt16();
            for (int i = 0; i < count; i++)
            {
                NameValuePair mdp = new NameValuePair();
                mdp.SetName(readMetaDataPropertyR21(bitReader));
                mdp.SetValue(readMetaDataPropertyR21(bitReader));
                m_metaDataProperties.Add(mdp);
            }
        }

        m_iMaintenanceVersionNumber = bitReader.ReadInt32();
        m_iEditingUsageTimer = bitReader.ReadInt32();
    }

    /// <summary>
    /// The 16-bit length counts the terminator, so length - 1 bytes become characters and one more
    /// byte is consumed; a stored length of 4 yields three characters. A length of 0 or 1 gives an
    /// empty string but still reads one terminator byte.
    /// </summary>
    private string readMetaDataPropertyR18(BitStream bitReader)
    {
        string propertyValue = string.Empty;
        int stringLength = bitReader.ReadUInt16();
        for (int j = 0; j < stringLength - 1; j++)
        {
            int character = bitReader.ReadByte();
            // Convert.ToChar maps each byte to the character with the same code, from 0 to 255.
            propertyValue += Convert.ToChar(character);
        }
        bitReader.ReadByte();

        return propertyValue;
    }

    /// <summary>
    /// Each character takes two bytes, of which only the first is kept, and the terminator is two
    /// bytes. A stored length of 3 reads two pairs for two characters plus two terminator bytes,
    /// six bytes in all after the length.
    /// </summary>
    private string readMetaDataPropertyR21(BitStream bitReader)
    {
        string propertyValue = string.Empty;
        int stringLength = bitReader.ReadUInt16();
        for (int j = 0; j < stringLength - 1; j++)
        {
            int character = bitReader.ReadByte();
            bitReader.ReadByte();
            propertyValue += Convert.ToChar(character);
        }
        bitReader.ReadByte();
        bitReader.ReadByte();

        return propertyValue;
    }

    /// <summary>
    /// Writes the layout that initialiseMetaDataR18 reads, in the same field order, so its output
    /// can be parsed again.
    /// </summary>
    public byte[] BuildR18Bytes()
    {
        byte[] result = null;
        BitStream bitwriter;
        bitwriter = new BitStream();
        bitwriter.StartWriting();

        writeMetaDataPropertyR18(bitwriter, m_strTDCREATE);
        writeMetaDataPropertyR18(bitwriter, m_strTDUPDATE);
        writeMetaDataPropertyR18(bitwriter, m_strTDINDWG);
        writeMetaDataPropertyR18(bitwriter, m_strTDUSRTIMER);
        writeMetaDataPropertyR18(bitwriter, m_strUSERI1);
        writeMetaDataPropertyR18(bitwriter, m_strUSERI2);
        writeMetaDataPropertyR18(bitwriter, m_strUSERI3);
        writeMetaDataPropertyR18(bitwriter, m_strUSERI4);

        int julianWholeDays, timeOfDay;
        double fractionalPart;

        // Splits each date into whole days and truncated milliseconds. Math.Floor keeps the
        // fraction non-negative, so 2451545.75 becomes day 2451545 and 64,800,000 ms.
        julianWholeDays = (int)Math.Floor(m_dTDCREATE);
        fractionalPart = m_dTDCREATE - julianWholeDays;
        fractionalPart = fractionalPart * 86400000;
        timeOfDay = (int)fractionalPart;
        bitwriter.WriteInt32(julianWholeDays);
        bitwriter.WriteInt32(timeOfDay);

        julianWholeDays = (int)Math.Floor(m_dTDUPDATE);
        fractionalPart = m_dTDUPDATE - julianWholeDays;
        fractionalPart = fractionalPart * 86400000;
        timeOfDay = (int)fractionalPart;
        bitwriter.WriteInt32(julianWholeDays);
        bitwriter.WriteInt32(timeOfDay);

        julianWholeDays = (int)Math.Floor(m_dTDINDWG);
        fractionalPart = m_dTDINDWG - julianWholeDays;
        fractionalPart = fractionalPart * 86400000;
        timeOfDay = (int)fractionalPart;
        bitwriter.WriteInt32(julianWholeDays);
        bitwriter.WriteInt32(timeOfDay);

        // The count is taken from the list itself, so it stays in step with the pairs written
        // below.
        bitwriter.WriteUInt16(m_metaDataProperties.Count);
        for (int i = 0; i < m_metaDataProperties.Count; i++)
        {
            writeMetaDataPropertyR18(bitwriter, m_metaDataProperties[i].GetName());
            writeMetaDataPropertyR18(bitwriter, m_metaDataProperties[i].GetValue());
        }

        // The two trailing integers are the stored revision count and flags.
        bitwriter.WriteInt32(m_iMaintenanceVersionNumber);
        bitwriter.WriteInt32(m_iEditingUsageTimer);

        result = bitwriter.FinishWriting();

        return result;
    }

    /// <summary>
    /// Writes the two-byte-per-character layout read by initialiseMetaDataR21, which serves R21,
    /// R24 and R27.
    /// </summary>
    public byte[] BuildR21Bytes()
    {
        byte[] result = null;
        BitStream bitwriter;
        bitwriter = new BitStream();
        bitwriter.StartWriting();

        writeMetaDataPropertyR21(bitwriter, m_strTDCREATE);
        writeMetaDataPropertyR21(bitwriter, m_strTDUPDATE);
        writeMetaDataPropertyR21(bitwriter, m_strTDINDWG);
        writeMetaDataPropertyR21(bitwriter, m_strTDUSRTIMER);
        writeMetaDataPropertyR21(bitwriter, m_strUSERI1);
        writeMetaDataPropertyR21(bitwriter, m_strUSERI2);
        writeMetaDataPropertyR21(bitwriter, m_strUSERI3);
        writeMetaDataPropertyR21(bitwriter, m_strUSERI4);

        int julianWholeDays, timeOfDay;
        double fractionalPart;

        julianWholeDays = (int)Math.Floor(m_dTDCREATE);
        fractionalPart = m_dTDCREATE - julianWholeDays;
        fractionalPart = fractionalPart * 86400000;
        timeOfDay = (int)fractionalPart;
        bitwriter.WriteInt32(julianWholeDays);
        bitwriter.WriteInt32(timeOfDay);

        julianWholeDays = (int)Math.Floor(m_dTDUPDATE);
        fractionalPart = m_dTDUPDATE - julianWholeDays;
        fractionalPart = fractionalPart * 86400000;
        timeOfDay = (int)fractionalPart;
        bitwriter.WriteInt32(julianWholeDays);
        bitwriter.WriteInt32(timeOfDay);

        julianWholeDays = (int)Math.Floor(m_dTDINDWG);
        fractionalPart = m_dTDINDWG - julianWholeDays;
        fractionalPart = fractionalPart * 86400000;
        timeOfDay = (int)fractionalPart;
        bitwriter.WriteInt32(julianWholeDays);
        bitwriter.WriteInt32(timeOfDay);

        bitwriter.WriteUInt16(m_metaDataProperties.Count);
        for (int i = 0; i < m_metaDataProperties.Count; i++)
        {
            writeMetaDataPropertyR21(bitwriter, m_metaDataProperties[i].GetName());
            writeMetaDataPropertyR21(bitwriter, m_metaDataProperties[i].GetValue());
        }

        bitwriter.WriteInt32(m_iMaintenanceVersionNumber);
        bitwriter.WriteInt32(m_iEditingUsageTimer);

        result = bitwriter.FinishWriting();

        return result;
    }

    /// <summary>
    /// Writes the length including the terminator, then one byte per character and a zero byte. A
    /// null value throws NullReferenceException at value.Length.
    /// </summary>
    private void writeMetaDataPropertyR18(BitStream bitwriter, string value)
    {
        bitwriter.WriteUInt16(value.Length + 1);
        for (int i = 0; i < value.Length; i++)
        {
            // The cast keeps only the low 8 bits, so characters above 255 do not survive a round
            // trip.
            bitwriter.WriteByte((byte)value[i]);
        }
        bitwriter.WriteByte((byte)0);
    }

    /// <summary>
    /// Writes the low byte of each character followed by a zero byte, then a two-byte zero
    /// terminator. The length still counts characters plus one, not bytes.
    /// </summary>
    private void writeMetaDataPropertyR21(BitStream bitwriter, string value)
    {
        bitwriter.WriteUInt16(value.Length + 1);
        for (int i = 0; i < value.Length; i++)
        {
            bitwriter.WriteByte((byte)value[i]);
            bitwriter.WriteByte((byte)0);
        }
        bitwriter.WriteByte((byte)0);
        bitwriter.WriteByte((byte)0);
    }
}
