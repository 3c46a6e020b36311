/// <summary>
/// Mutable name and value string pair. SummaryInfo uses it for custom properties, reading and
/// writing each pair as a name string followed by a value string. The parameterless constructor
/// leaves both null.
/// </summary>
internal sealed class NameValuePair
{
    private string m_strName;
    private string m_strValue;

    public NameValuePair()
    {
    }

    public NameValuePair(string name, string value)
    {
        m_strName = name;
        m_strValue = value;
    }

    public string GetName()
    {
        return m_strName;
    }

    public void SetName(string name)
    {
        m_strName = name;
    }

    public string GetValue()
    {
        return m_strValue;
    }

    public void SetValue(string value)
    {
        m_strValue = value;
    }
}
