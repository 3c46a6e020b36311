/*
 * Reads and writes a list of names and a list of entries. Each entry holds four strings, three
 * ints, a 16-bit value taken as a boolean and an int of flags. Strings are a length followed by
 * one byte per char in the narrow form, or a byte length followed by two bytes per char in the
 * wide form. Parse uses the narrow form for R18 and the wide form for R21, R24 and R27; any other
 * version leaves both lists empty. The parameterless constructor leaves both lists null.
 */
using System;
using System.Collections.Generic;
using PelvoLix.Zaldezo;

internal sealed class ResourceTable
{
    private List<string> names;
	private List<ArchiveHeader2> entries;

	public ResourceTable()
    {

    }

	public ResourceTable(byte[] data, FileVersion version)
	{
		names = new List<string>();
		entries = new List<ArchiveHeader2>();
		Parse(data, version);
	}

	public List<string> GetNames()
    {
        return names;
    }

	public void SetEntries(List<string> value)
	{
		names = value;
	}

	public List<ArchiveHeader2> GetEntries()
    {
        return entries;
    }

	public void SetEntries(List<ArchiveHeader2> value)
	{
		entries = value;
	}

	private void Parse(byte[] data, FileVersion version)
	{
		if (version == FileVersion.R18)
		{
			ParseNarrow(data);
			return;
		}
		else if (version == FileVersion.R21)
		{
			ParseWide(data);
			return;
		}
		else if (version == FileVersion.R24)
		{
			ParseWide(data);
			return;
		}
		else if (version == FileVersion.R27)
		{
			ParseWide(data);
			return;
		}
	}

	private void ParseNarrow(byte[] data)
	{
		BitStream reader = new BitStream(data);
		int nameCount = reader.ReadInt32();
		int entryCount;
		int i;
		for (i = 0; i < nameCount; i++)
		{
			string name = ReadNarrowString(reader);
			names.Add(name);
		}
		entryCount = reader.ReadInt32();
		for (i = 0; i < entryCount; i++)
		{
			ArchiveHeader2 entry = new ArchiveHeader2();
			entry.SetName(ReadNarrowString(reader));
			entry.SetVersion(ReadNarrowString(reader));
			entry.SetProduct(ReadNarrowString(reader));
			entry.SetComment(ReadNarrowString(reader));
			entry.SetMajor(reader.ReadInt32());
			entry.SetMinor(reader.ReadInt32());
			entry.SetBuild(reader.ReadInt32());
			// Only exactly 1 reads as true; serialization writes back 1 or 0.
			entry.SetIsValid(reader.ReadUInt16() == 1 ? true : false);
			entry.SetFlags(reader.ReadInt32());
			entries.Add(entry);
		}
	}

	private void ParseWide(byte[] data)
	{
		BitStream reader = new BitStream(data);
		int nameCount = reader.ReadInt32();
		int entryCount;
		int i;
		for (i = 0; i < nameCount; i++)
		{
			string name = ReadWideString(reader);
			names.Add(name);
		}
		entryCount = reader.ReadInt32();
		for (i = 0; i < entryCount; i++)
		{
			ArchiveHeader2 entry = new ArchiveHeader2();
			entry.SetName(ReadWideString(reader));
			entry.SetVersion(ReadWideString(reader));
			entry.SetProduct(ReadWideString(reader));
			entry.SetComment(ReadWideString(reader));
			entry.SetMajor(reader.ReadInt32());
			entry.SetMinor(reader.ReadInt32());
			entry.SetBuild(reader.ReadInt32());
			entry.SetIsValid(reader.ReadUInt16() == 1 ? true : false);
			entry.SetFlags(reader.ReadInt32());
			entries.Add(entry);
		}
	}

	private string ReadNarrowString(BitStream reader)
	{
		string text = string.Empty;
		int length = reader.ReadInt32();
		for (int i = 0; i < length; i++)
		{
			int code = reader.ReadByte();
			text = text + Convert.ToChar(code);
		}
		return text;
	}

	/// <summary>
	/// length counts bytes; each two-byte step keeps the first byte as the char code and skips the
	/// second. Example: length 6 gives 3 chars, and an odd length such as 5 still consumes 6 bytes.
	/// </summary>
	private string ReadWideString(BitStream reader)
	{
		string text = string.Empty;
		int length = reader.ReadInt32();
		for (int i = 0; i < length; i += 2)
		{
			int code = reader.ReadByte();
			reader.ReadByte();
			text = text + Convert.ToChar(code);
		}
		return text;
	}

	public byte[] SerializeNarrow()
	{
		byte[] result = null;
		BitStream writer = new BitStream();
		writer.StartWriting();
		writer.WriteInt32(names.Count);
		for (int i = 0; i < names.Count; i++)
		{
			WriteNarrowString(names[i], writer);
		}
		writer.WriteInt32(entries.Count);
		for (int i = 0; i < entries.Count; i++)
		{
			WriteNarrowString(entries[i].GetName(), writer);
			WriteNarrowString(entries[i].GetVersion(), writer);
			WriteNarrowString(entries[i].GetProduct(), writer);
			WriteNarrowString(entries[i].GetComment(), writer);
			writer.WriteInt32(entries[i].GetMajor());
			writer.WriteInt32(entries[i].GetMinor());
			writer.WriteInt32(entries[i].GetBuild());
			writer.WriteUInt16(entries[i].GetIsValid() == true ? 1 : 0);
			writer.WriteInt32(entries[i].GetFlags());
		}
		result = writer.FinishWriting();
		return result;
	}

	public byte[] SerializeWide()
	{
		byte[] result = null;
		BitStream writer = new BitStream();
		writer.StartWriting();
		writer.WriteInt32(names.Count);
		for (int i = 0; i < names.Count; i++)
		{
			WriteWideString(names[i], writer);
		}
		writer.WriteInt32(entries.Count);
		for (int i = 0; i < entries.Count; i++)
		{
			WriteWideString(entries[i].GetName(), writer);
			WriteWideString(entries[i].GetVersion(), writer);
			WriteWideString(entries[i].GetProduct(), writer);
			WriteWideString(entries[i].GetComment(), writer);
			writer.WriteInt32(entries[i].GetMajor());
			writer.WriteInt32(entries[i].GetMinor());
			writer.WriteInt32(entries[i].GetBuild());
			writer.WriteUInt16(entries[i].GetIsValid() == true ? 1 : 0);
			writer.WriteInt32(entries[i].GetFlags());
		}
		result = writer.FinishWriting();
		return result;
	}

	private void WriteNarrowString(string text, BitStream writer)
	{
		writer.WriteInt32(text.Length);
		for (int i = 0; i < text.Length; i++)
		{
			// The cast keeps only the low 8 bits of each char.
			writer.WriteByte((byte)text[i]);
		}
	}

	private void WriteWideString(string text, BitStream writer)
	{
		// Writes the byte count, twice the char count, which matches what ReadWideString steps
		// through.
		writer.WriteInt32(text.Length * 2);
		for (int i = 0; i < text.Length; i++)
		{
			writer.WriteByte((byte)text[i]);
			writer.WriteByte((byte)0);
		}
	}
}
