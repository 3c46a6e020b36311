using System;
using System.Collections.Generic;
using PelvoLix.Zaldezo.Exceptions;

namespace PelvoLix.Zaldezo
{
	///	<summary>
	///	Retains information about classes that are the basis for the Custom Objects
	///	contained in this DWG file.
	///	</summary>
	public class Classes
	{
		#region Private variables
		
		///	<summary>
		///	If the parsers must check the integrity of the section or not.
		///	</summary>
		private IntegrityCheckLevel level;

		///	<summary>
		///	The maximun class number in this section.
		///	</summary>
		private int maxClassNum;

		///	<summary>
		///	List to keep items for this enitity.
		///	</summary>
		private ClassDefinitionList definitions;

		///	<summary>
		///	For the API to access when adding items
		///	</summary>
		private IEntityPool<ClassDefinition> objList;
		#endregion

		/// <summary>
		/// range2 is used only for R24 and R27. Above 3, it means an extra 4-byte field follows the
		/// section size. Parsing runs in the constructor, so FileCorruptException escapes from
		/// construction.
		/// </summary>
		internal Classes(byte[] bytes, FileVersion version, int range2, IntegrityCheckLevel level)
		{
			this.definitions = new ClassDefinitionList();
			this.objList = this.definitions;
			this.level = level;

			this.ParseAll(bytes, version, range2);
		}

		///	<summary>
		///	Gets the maximun class number in this section.
		///	</summary>
		public int MaxClassNum
		{
			get { return this.maxClassNum; }
		}

		///	<summary>
		///	Gets the class defintions.
		///	</summary>
		public ClassDefinitionList Definitions
		{
			get { return this.definitions; }
		}

		#region Different versions parsing
		
		///	<summary>
		///	Parse the classes section using a version dependent parser.
		///	</summary>
		///	<param name="bytes">Section in bytes.</param>
		///	<param name="version">
		///	Version of the document.<para />
		///	It is to detect which parser function will handle it function.
		///	</param>
		private void ParseAll(byte[] bytes, FileVersion version, int range2)
		{
			// For any other version the list stays empty and MaxClassNum stays 0.
			if (version == FileVersion.R15)
			{
				this.ParseClassesR13AndR15(bytes);
			}
			else if (version == FileVersion.R18)
			{
				this.ParseClassesR18(bytes);
			}
			else if (version == FileVersion.R21)
			{
				this.ParseClassesR20(bytes);
			}
			else if (version == FileVersion.R24)
			{
				this.ParseClassesR24(bytes, range2);
			}
			else if (version == FileVersion.R27)
			{
				this.ParseClassesR24(bytes, range2);
			}
		}

		private void ParseClassesR13AndR15(byte[] bytes)
		{
			BitStream anFsRd;

			// The integrity pass reads the stored checksum that follows the size field and data.
			// It compares it with a CRC taken from byte 16, after the leading 16 bytes, over
			// sectionSize + 4 bytes, which covers the size field plus the data.
			if (this.level != IntegrityCheckLevel.None)
			{
				anFsRd = new BitStream(bytes);
				anFsRd.ReadUniqueId();
				int sectionSize = anFsRd.ReadInt32();
				// The size is validated before SkipBytes, so an oversized or negative value throws
				// FileCorruptException instead of reading past the array.
				CheckSectionSize(sectionSize, 4, bytes, "Classes::ParseClassesR13AndR15.");

				anFsRd.SkipBytes(sectionSize);
				int CheckSumRead = anFsRd.ReadUInt16();

				Crc16Calculator anFLFsRvgDW = new Crc16Calculator(bytes, 16, sectionSize + 4, 0xC0C1);
				int sectionCheckSum = anFLFsRvgDW.ComputeSum();

				if (CheckSumRead != sectionCheckSum)
				{
					throw new FileCorruptException ("Classes::ParseClassesR13AndR15.");
				}
			}

			anFsRd = new BitStream(bytes);

			anFsRd.ReadUniqueId();

			// Section size.
			int size_class_section = anFsRd.ReadInt32();

			int counter = 0;
			bool doI = true;
			int cc_st_pos = anFsRd.GetBitPosition();
			// This layout stores no class count, so the loop stops once the consumed bits pass the
			// section bits minus 8. For example, size 200 gives 1600 bits, and parsing ends after
			// the record that reaches beyond bit 1592. At least one record is always read, even
			// when the size is 0.
			while(doI)
			{
				// This is checked only at the start of each record. A record that begins inside
				// the array can still run past its end.
				CheckWithinSection(anFsRd, bytes, "Classes::ParseClassesR13AndR15.");
				ClassDefinition aClassDef = new ClassDefinition();

				string str_appname		= String.Empty;
				string str_className	= String.Empty;
				string str_dxftag		= String.Empty;
				counter++;

				int	cls_num = anFsRd.ReadCompactSmallInt();
				aClassDef.SetClassNumber(cls_num);

				//Flags
				int proxyFlags = anFsRd.ReadCompactSmallInt();
				aClassDef.SetProxyFlags(proxyFlags);

				str_appname = anFsRd.ReadString();
				aClassDef.SetAppName(str_appname);

				str_className = anFsRd.ReadString();
				aClassDef.SetClassName(str_className);

				str_dxftag = anFsRd.ReadString();
				aClassDef.SetDxfClassName(str_dxftag);

				int was_a_zombie = anFsRd.ReadOneBit();
				aClassDef.SetWasAZombie(was_a_zombie);

				int cls_id = anFsRd.ReadCompactSmallInt();
				aClassDef.SetClassId(cls_id);

				int cc_cu_pos = anFsRd.GetBitPosition();
				int bit_size = (cc_cu_pos - cc_st_pos);
				if (bit_size > ((size_class_section * 8) - 8))
				{
					doI = false;
				}

				// This holds the last record's number, which is the maximum only when the numbers
				// ascend.
				this.maxClassNum = cls_num;

				this.objList.AddFromPool (aClassDef);
			}
		}
		
		///	<summary>
		///	Save all classes that are the basis for the different custom object types contained in this drawing.
		///	</summary>
		///	<value>
		///	Byte array of the classes section.
		///	</value>
		internal byte[] WriteR15Classes()
		{
			BitStream FsRd;

			//Write all the part excluding header and crc.
			FsRd = new BitStream();
			FsRd.StartWriting();
			// This is a placeholder, overwritten below once the body length is known.
			FsRd.WriteInt32(0); 	//Size
			int i = 0;
			ClassDefinition aClassDef;
			for (i = 0; i < this.definitions.Count; i++)
			{
				aClassDef = this.definitions[i];

				FsRd.WriteCompactSmallInt(aClassDef.ClassNumber);
				FsRd.WriteCompactSmallInt(aClassDef.ProxyFlags);

				FsRd.WriteLengthPrefixedString(aClassDef.AppName);
				FsRd.WriteLengthPrefixedString(aClassDef.ClassName);
				FsRd.WriteLengthPrefixedString(aClassDef.DXFClassName);

				FsRd.WriteOneBit(aClassDef.WasAZombie ? 1 : 0);
				FsRd.WriteCompactSmallInt(aClassDef.ClassId);
			}

			//complete the size.
			byte[] bytes = FsRd.FinishWriting();//get the passed bytes
			FsRd = new BitStream();
			FsRd.StartWriting();
			// For example, a 54-byte body stores 50.
			FsRd.WriteInt32(bytes.Length - 4);//size without the size field itself
			byte[] tbytes = FsRd.FinishWriting();

			//bytes doesn't have the header, so thers is not need to skip it.
			bytes[0] = tbytes[0];
			bytes[1] = tbytes[1];
			bytes[2] = tbytes[2];
			bytes[3] = tbytes[3];

			//Checksum
			Crc16Calculator CRC = new Crc16Calculator(bytes, (long)bytes.Length, 0xC0C1);
			ushort checksum = CRC.ComputeSum();

			FsRd = new BitStream();
			FsRd.StartWriting();
			FsRd.WriteUInt16((int)checksum);
			byte[] tt_bytes = FsRd.FinishWriting();//get the passed bytes

			//Final stream to write.
			byte[] Dogbits;
			// The layout is a 16-byte start sentinel, the body, a 2-byte CRC, and a 16-byte end
			// sentinel. A 54-byte body gives 88 bytes.
			Dogbits = new byte[16 + bytes.Length + 2 + 16];

			//Add header
			//Start sentinel
			Dogbits[0] = 0x8D;
			Dogbits[1] = 0xA1;
			Dogbits[2] = 0xC4;
			Dogbits[3] = 0xB8;
			Dogbits[4] = 0xC4;
			Dogbits[5] = 0xA9;
			Dogbits[6] = 0xF8;
			Dogbits[7] = 0xC5;
			Dogbits[8] = 0xC0;
			Dogbits[9] = 0xDC;
			Dogbits[10] = 0xF4;
			Dogbits[11] = 0x5F;
			Dogbits[12] = 0xE7;
			Dogbits[13] = 0xCF;
			Dogbits[14] = 0xB6;
			Dogbits[15] = 0x8A;

			//Add all parsed 
			for (i = 0; i < bytes.Length; i++)
			{
				Dogbits[16 + i] = bytes[i];
			}

			//Append CheckSum
			Dogbits[bytes.Length + 16 + 0] = tt_bytes[0];
			Dogbits[bytes.Length + 16 + 1] = tt_bytes[1];

			//End sentinel
			Dogbits[bytes.Length + 16 + 2] = 0x72;
			Dogbits[bytes.Length + 16 + 3] = 0x5E;
			Dogbits[bytes.Length + 16 + 4] = 0x3B;
			Dogbits[bytes.Length + 16 + 5] = 0x47;
			Dogbits[bytes.Length + 16 + 6] = 0x3B;
			Dogbits[bytes.Length + 16 + 7] = 0x56;
			Dogbits[bytes.Length + 16 + 8] = 0x07;
			Dogbits[bytes.Length + 16 + 9] = 0x3A;
			Dogbits[bytes.Length + 16 + 10] = 0x3F;
			Dogbits[bytes.Length + 16 + 11] = 0x23;
			Dogbits[bytes.Length + 16 + 12] = 0x0B;
			Dogbits[bytes.Length + 16 + 13] = 0xA0;
			Dogbits[bytes.Length + 16 + 14] = 0x18;
			Dogbits[bytes.Length + 16 + 15] = 0x30;
			Dogbits[bytes.Length + 16 + 16] = 0x49;
			Dogbits[bytes.Length + 16 + 17] = 0x75;

			return Dogbits;
		}

		private void ParseClassesR18(byte[] bytes)
		{
			BitStream anFsRd;

			if (this.level != IntegrityCheckLevel.None)
			{
				anFsRd = new BitStream(bytes);
				anFsRd.ReadUniqueId();
				int sectionSize = anFsRd.ReadInt32();
				CheckSectionSize(sectionSize, 4, bytes, "Classes::ParseClassesR18.");

				anFsRd.SkipBytes(sectionSize);
				int CheckSumRead = anFsRd.ReadUInt16();

				Crc16Calculator anFLFsRvgDW = new Crc16Calculator(bytes, 16, sectionSize + 4, 0xC0C1);
				int sectionCheckSum = anFLFsRvgDW.ComputeSum();

				if (CheckSumRead != sectionCheckSum)
				{
					throw new FileCorruptException ("Classes::ParseClassesR18.");
				}
			}

			anFsRd = new BitStream(bytes);

			anFsRd.ReadUniqueId();

			// Section size.
			int size_class_section = anFsRd.ReadInt32();

			// Unlike R15, this layout states the highest class number up front.
			this.maxClassNum = anFsRd.ReadCompactSmallInt();

			// RC Unknown
			// RC Unknown
			// B Unknown
			anFsRd.ReadByte();
			anFsRd.ReadByte();
			anFsRd.ReadOneBit();

			int cls_num = 0;
			int counter = 0;
			// The loop ends when a record's number reaches maxClassNum, so the records are
			// expected to be ascending. If maxClassNum is 0 or less, no record is read.
			while (cls_num < this.maxClassNum)
			{
				CheckWithinSection(anFsRd, bytes, "Classes::ParseClassesR18.");
				string str_appname = string.Empty;
				string str_className = string.Empty;
				string str_dxftag = string.Empty;
				counter++;

				ClassDefinition aClassDef = new ClassDefinition();

				cls_num = anFsRd.ReadCompactSmallInt();
				aClassDef.SetClassNumber(cls_num);

				//Flags
				int proxyFlags = anFsRd.ReadCompactSmallInt();
				aClassDef.SetProxyFlags(proxyFlags);

				str_appname = anFsRd.ReadString();
				aClassDef.SetAppName(str_appname);

				str_className = anFsRd.ReadString();
				aClassDef.SetClassName(str_className);

				str_dxftag = anFsRd.ReadString();
				aClassDef.SetDxfClassName(str_dxftag);

				int was_a_zombie = anFsRd.ReadOneBit();
				aClassDef.SetWasAZombie(was_a_zombie);

				int cls_id = anFsRd.ReadCompactSmallInt();
				aClassDef.SetClassId(cls_id);

				int obj_count = anFsRd.ReadSmallTagged();
				aClassDef.SetItemCount(obj_count);

				int dwg_ver = anFsRd.ReadSmallTagged();
				aClassDef.SetDwgVersion(dwg_ver);

				int md_version = anFsRd.ReadSmallTagged();
				aClassDef.SetMaintenanceVersion(md_version);

				// These two values are read only to advance the stream and are then discarded.
				int unknown_1 = anFsRd.ReadSmallTagged();
				int unknown_2 = anFsRd.ReadSmallTagged();

				this.objList.AddFromPool (aClassDef);
			}
		}

		///	<summary>
		///	Save the set of class definitions into use by the file.
		///	</summary>
		///	<value>
		///	Bytes of the classes section.
		///	</value>
		internal byte[] WriteR18Classes()
		{
			BitStream FsRd;
			int i;

			//Write all the part excluding header and crc.
			FsRd = new BitStream();
			FsRd.StartWriting();
			FsRd.WriteInt32(0);		//Section size.
			// The writer stores the parsed maxClassNum but writes every definition in the list.
			// The bit it writes as 1 was read and ignored during parsing.
			FsRd.WriteCompactSmallInt(this.maxClassNum);
			FsRd.WriteByte(0x00);	//RC Unknown
			FsRd.WriteByte(0x00);	//RC Unknown
			FsRd.WriteOneBit(0x01);	//B Unknown
			ClassDefinition aClassDef;
			for (i = 0; i < this.definitions.Count; i++)
			{
				aClassDef = this.definitions[i];

				FsRd.WriteCompactSmallInt(aClassDef.ClassNumber);
				FsRd.WriteCompactSmallInt(aClassDef.ProxyFlags);
				FsRd.WriteLengthPrefixedString(aClassDef.AppName);
				FsRd.WriteLengthPrefixedString(aClassDef.ClassName);
				FsRd.WriteLengthPrefixedString(aClassDef.DXFClassName);
				FsRd.WriteOneBit(aClassDef.WasAZombie ? 1 : 0);
				FsRd.WriteCompactSmallInt(aClassDef.ClassId);
				FsRd.WriteSmallTagged(aClassDef.ItemCount);
				FsRd.WriteSmallTagged(aClassDef.DwgVersion);
				FsRd.WriteSmallTagged(aClassDef.MaintenanceVersion);
				FsRd.WriteSmallTagged(0x00);	//Unknown value
				FsRd.WriteSmallTagged(0x00);	//Unknown value
			}

			//complete the size.
			byte[] bytes;
			bytes = FsRd.FinishWriting();//get the passed bytes

			FsRd = new BitStream();
			FsRd.StartWriting();
			FsRd.WriteInt32(bytes.Length - 4);	//size without the size field itself

			byte[] tbytes;
			tbytes = FsRd.FinishWriting();

			bytes[0] = tbytes[0];
			bytes[1] = tbytes[1];
			bytes[2] = tbytes[2];
			bytes[3] = tbytes[3];

			//Checksum
			Crc16Calculator CRC = new Crc16Calculator(bytes, bytes.Length, 0xC0C1);
			ushort checksum = CRC.ComputeSum();

			FsRd = new BitStream();
			FsRd.StartWriting();
			FsRd.WriteUInt16(checksum);
			byte[] tt_bytes;
			tt_bytes = FsRd.FinishWriting();//get the passed bytes

			//Final stream to write.
			byte[] Dogbits;
			// From R18 onward, 8 zero bytes follow the end sentinel.
			Dogbits = new byte[16 + bytes.Length + 2 + 16 + 8];

			//Add header
			//Start sentinel
			Dogbits[0] = 0x8D;
			Dogbits[1] = 0xA1;
			Dogbits[2] = 0xC4;
			Dogbits[3] = 0xB8;
			Dogbits[4] = 0xC4;
			Dogbits[5] = 0xA9;
			Dogbits[6] = 0xF8;
			Dogbits[7] = 0xC5;
			Dogbits[8] = 0xC0;
			Dogbits[9] = 0xDC;
			Dogbits[10] = 0xF4;
			Dogbits[11] = 0x5F;
			Dogbits[12] = 0xE7;
			Dogbits[13] = 0xCF;
			Dogbits[14] = 0xB6;
			Dogbits[15] = 0x8A;

			//Add all parsed 
			for (i = 0; i < bytes.Length; i++)
			{
				Dogbits[16 + i] = bytes[i];
			}

			//Append CheckSum
			Dogbits[bytes.Length + 16 + 0] = tt_bytes[0];
			Dogbits[bytes.Length + 16 + 1] = tt_bytes[1];

			//End sentinel
			Dogbits[bytes.Length + 16 + 2] = 0x72;
			Dogbits[bytes.Length + 16 + 3] = 0x5E;
			Dogbits[bytes.Length + 16 + 4] = 0x3B;
			Dogbits[bytes.Length + 16 + 5] = 0x47;
			Dogbits[bytes.Length + 16 + 6] = 0x3B;
			Dogbits[bytes.Length + 16 + 7] = 0x56;
			Dogbits[bytes.Length + 16 + 8] = 0x07;
			Dogbits[bytes.Length + 16 + 9] = 0x3A;
			Dogbits[bytes.Length + 16 + 10] = 0x3F;
			Dogbits[bytes.Length + 16 + 11] = 0x23;
			Dogbits[bytes.Length + 16 + 12] = 0x0B;
			Dogbits[bytes.Length + 16 + 13] = 0xA0;
			Dogbits[bytes.Length + 16 + 14] = 0x18;
			Dogbits[bytes.Length + 16 + 15] = 0x30;
			Dogbits[bytes.Length + 16 + 16] = 0x49;
			Dogbits[bytes.Length + 16 + 17] = 0x75;

			//Padding
			Dogbits[bytes.Length + 16 + 18] = 0x00;
			Dogbits[bytes.Length + 16 + 19] = 0x00;
			Dogbits[bytes.Length + 16 + 20] = 0x00;
			Dogbits[bytes.Length + 16 + 21] = 0x00;
			Dogbits[bytes.Length + 16 + 22] = 0x00;
			Dogbits[bytes.Length + 16 + 23] = 0x00;
			Dogbits[bytes.Length + 16 + 24] = 0x00;
			Dogbits[bytes.Length + 16 + 25] = 0x00;

			return Dogbits;
		}

		private void ParseClassesR20(byte[] bytes)
		{
			BitStream anFsRd;
			if (this.level != IntegrityCheckLevel.None)
			{
				anFsRd = new BitStream(bytes);
				anFsRd.ReadUniqueId();
				int sectionSize = anFsRd.ReadInt32();
				CheckSectionSize(sectionSize, 4, bytes, "Classes::ParseClassesR20.");

				anFsRd.SkipBytes(sectionSize);
				int CheckSumRead = anFsRd.ReadUInt16();

				Crc16Calculator anFLFsRvgDW = new Crc16Calculator(bytes, 16, sectionSize + 4, 0xC0C1);
				int sectionCheckSum = anFLFsRvgDW.ComputeSum();

				if (CheckSumRead != sectionCheckSum)
				{
					throw new FileCorruptException("Classes::ParseClassesR20.");
				}
			}

			anFsRd = new BitStream(bytes);

			anFsRd.ReadUniqueId();

			// Section size.
			int size_class_section = anFsRd.ReadInt32();

			// Size of the section data in bits.
			anFsRd.ReadInt32();

			// In R21 and later the class number is a tagged value, and the strings are stored
			// apart from the records.
			this.maxClassNum = anFsRd.ReadSmallTagged();

			// B Unknown
			anFsRd.ReadOneBit();

			int cls_num = 0;
			int counter = 0;
			ClassDefinition aClassDef;
			// counter records how many records were read, which the string pass below then uses.
			while (cls_num < this.maxClassNum)
			{
				CheckWithinSection(anFsRd, bytes, "Classes::ParseClassesR20.");
				counter++;
				aClassDef = new ClassDefinition();

				cls_num = anFsRd.ReadCompactSmallInt();
				aClassDef.SetClassNumber(cls_num);

				//Flags
				int proxyFlags = anFsRd.ReadCompactSmallInt();
				aClassDef.SetProxyFlags(proxyFlags);

				aClassDef.SetWasAZombie(anFsRd.ReadOneBit());
				aClassDef.SetClassId(anFsRd.ReadCompactSmallInt());
				aClassDef.SetItemCount(anFsRd.ReadSmallTagged());
				aClassDef.SetDwgVersion(anFsRd.ReadSmallTagged());
				aClassDef.SetMaintenanceVersion(anFsRd.ReadSmallTagged());
				int unknown_1 = anFsRd.ReadSmallTagged();
				int unknown_2 = anFsRd.ReadSmallTagged();

				this.objList.AddFromPool (aClassDef);
			}

			// Strings follow the class records.
			string str_appname;
			string str_className;
			string str_dxftag;
			int index = 0;
			// The strings come in the same order as the records. definitions[index] lines up with
			// them only because the list was empty before this parse.
			while (counter > 0)
			{
				str_appname = string.Empty;
				str_className = string.Empty;
				str_dxftag = string.Empty;

				// Wide strings are used here, unlike the 8-bit strings of R15 and R18.
				str_appname = anFsRd.ReadStringWide();
				this.definitions[index].SetAppName(str_appname);
				str_className = anFsRd.ReadStringWide();
				this.definitions[index].SetClassName(str_className);
				str_dxftag = anFsRd.ReadStringWide();
				this.definitions[index].SetDxfClassName(str_dxftag);

				counter--;
				index++;
			}
		}

		///	<summary>
		///	Save the set of class definitions into use by the file.
		///	</summary>
		///	<value>
		///	Bytes of the classes section.
		///	</value>
		internal byte[] WriteR21Classes()
		{
			BitStream FsRd;
			int i;

			//Start list.
			FsRd = new BitStream();
			FsRd.StartWriting();
			FsRd.WriteInt32(0);		// Size of the section.
			FsRd.WriteInt32(0);		// Size of the section data in bits.
			FsRd.WriteSmallTagged(this.maxClassNum);
			FsRd.WriteOneBit(0x01);	// B Unknown
			ClassDefinition aClassDef;
			for (i = 0; i < this.definitions.Count; i++)
			{
				aClassDef = this.definitions[i];

				FsRd.WriteCompactSmallInt(aClassDef.ClassNumber);
				FsRd.WriteCompactSmallInt(aClassDef.ProxyFlags);
				FsRd.WriteOneBit(aClassDef.WasAZombie ? 1 : 0);
				FsRd.WriteCompactSmallInt(aClassDef.ClassId);
				FsRd.WriteSmallTagged(aClassDef.ItemCount);
				FsRd.WriteSmallTagged(aClassDef.DwgVersion);
				FsRd.WriteSmallTagged(aClassDef.MaintenanceVersion);
				FsRd.WriteSmallTagged(0x00);	// Unknown value
				FsRd.WriteSmallTagged(0x00);	// Unknown value
			}

			//Start of the strings, offset in the bit stream.
			int classes_size = FsRd.GetBitPosition();

			//Strings section
			for (i = 0; i < this.definitions.Count; i++)
			{
				aClassDef = this.definitions[i];

				FsRd.WriteStringWide(aClassDef.AppName);
				FsRd.WriteStringWide(aClassDef.ClassName);
				FsRd.WriteStringWide(aClassDef.DXFClassName);
			}

			//End of the strings, offset in the bit stream.
			int classes_size_end = FsRd.GetBitPosition();

			//Data
			int classes_data_size = classes_size_end - classes_size;

			// Past 15 bits, the size takes two 16-bit words: the high bits first, then the low 15
			// bits with the top bit set. The bit after it is always written as 1.
			if (classes_data_size > 0x7fff)
			{
				FsRd.WriteUInt16(classes_data_size >> 15);
				classes_data_size = classes_data_size & 0x7fff | 0x8000;
			}
			FsRd.WriteUInt16(classes_data_size);
			FsRd.WriteOneBit(0x01);

			int total_bits = FsRd.GetBitPosition();

			byte[] cur_array;
			cur_array = FsRd.FinishWriting();

			//Size of the section
			FsRd = new BitStream();
			FsRd.StartWriting();
			// The section size leaves out only its own 4 bytes.
			FsRd.WriteInt32(cur_array.Length - 4);
			byte[] tbytes;
			tbytes = FsRd.FinishWriting();

			//Size of the section data in bits
			FsRd = new BitStream();
			FsRd.StartWriting();
			// Only the first 32-bit field is subtracted. For example, total_bits 1000 stores 968.
			FsRd.WriteInt32(total_bits - 32);
			byte[] bits_bytes;
			bits_bytes = FsRd.FinishWriting();

			// Both placeholders are overwritten in place, at bytes 0–3 and 4–7.
			cur_array[0] = tbytes[0];
			cur_array[1] = tbytes[1];
			cur_array[2] = tbytes[2];
			cur_array[3] = tbytes[3];
			cur_array[4] = bits_bytes[0];
			cur_array[5] = bits_bytes[1];
			cur_array[6] = bits_bytes[2];
			cur_array[7] = bits_bytes[3];

			//CheckSum
			Crc16Calculator CRC = new Crc16Calculator(cur_array, cur_array.Length, 0xC0C1);
			ushort checksum = CRC.ComputeSum();

			FsRd = new BitStream();
			FsRd.StartWriting();
			FsRd.WriteUInt16(checksum);
			byte[] CIs;

			//Get the passed bytes
			CIs = FsRd.FinishWriting();

			//Final stream to write.
			byte[] Dogbits;
			Dogbits = new byte[16 + cur_array.Length + 2 + 16 + 8];

			//Add header
			//Start sentinel
			Dogbits[0] = 0x8D;
			Dogbits[1] = 0xA1;
			Dogbits[2] = 0xC4;
			Dogbits[3] = 0xB8;
			Dogbits[4] = 0xC4;
			Dogbits[5] = 0xA9;
			Dogbits[6] = 0xF8;
			Dogbits[7] = 0xC5;
			Dogbits[8] = 0xC0;
			Dogbits[9] = 0xDC;
			Dogbits[10] = 0xF4;
			Dogbits[11] = 0x5F;
			Dogbits[12] = 0xE7;
			Dogbits[13] = 0xCF;
			Dogbits[14] = 0xB6;
			Dogbits[15] = 0x8A;

			//Add all parsed 
			for (i = 0; i < cur_array.Length; i++)
			{
				Dogbits[16 + i] = cur_array[i];
			}

			//Append CheckSum
			Dogbits[cur_array.Length + 16 + 0] = CIs[0];
			Dogbits[cur_array.Length + 16 + 1] = CIs[1];

			//End sentinel
			Dogbits[cur_array.Length + 16 + 2] = 0x72;
			Dogbits[cur_array.Length + 16 + 3] = 0x5E;
			Dogbits[cur_array.Length + 16 + 4] = 0x3B;
			Dogbits[cur_array.Length + 16 + 5] = 0x47;
			Dogbits[cur_array.Length + 16 + 6] = 0x3B;
			Dogbits[cur_array.Length + 16 + 7] = 0x56;
			Dogbits[cur_array.Length + 16 + 8] = 0x07;
			Dogbits[cur_array.Length + 16 + 9] = 0x3A;
			Dogbits[cur_array.Length + 16 + 10] = 0x3F;
			Dogbits[cur_array.Length + 16 + 11] = 0x23;
			Dogbits[cur_array.Length + 16 + 12] = 0x0B;
			Dogbits[cur_array.Length + 16 + 13] = 0xA0;
			Dogbits[cur_array.Length + 16 + 14] = 0x18;
			Dogbits[cur_array.Length + 16 + 15] = 0x30;
			Dogbits[cur_array.Length + 16 + 16] = 0x49;
			Dogbits[cur_array.Length + 16 + 17] = 0x75;

			//Padding
			Dogbits[cur_array.Length + 16 + 18] = 0x00;
			Dogbits[cur_array.Length + 16 + 19] = 0x00;
			Dogbits[cur_array.Length + 16 + 20] = 0x00;
			Dogbits[cur_array.Length + 16 + 21] = 0x00;
			Dogbits[cur_array.Length + 16 + 22] = 0x00;
			Dogbits[cur_array.Length + 16 + 23] = 0x00;
			Dogbits[cur_array.Length + 16 + 24] = 0x00;
			Dogbits[cur_array.Length + 16 + 25] = 0x00;

			return Dogbits;
		}

		private void ParseClassesR24(byte[] bytes, int range2)
		{
			BitStream anFsRd;
			if (this.level != IntegrityCheckLevel.None)
			{
				anFsRd = new BitStream(bytes);
				anFsRd.ReadUniqueId();
				int sectionSize = anFsRd.ReadInt32();
				// When range2 is above 3, the extra 4-byte field raises the fixed overhead to 8
				// bytes. The skip grows by 4, and the CRC span becomes sectionSize + 8.
				CheckSectionSize(sectionSize, range2 > 3 ? 8 : 4, bytes, "Classes::ParseClassesR24.");

				if (range2 > 3)
				{
					anFsRd.SkipBytes(sectionSize + 4);
				}
				else
				{
					anFsRd.SkipBytes(sectionSize);
				}
				int CheckSumRead = anFsRd.ReadUInt16();

				Crc16Calculator anFLFsRvgDW;
				if (range2 > 3)
				{
					anFLFsRvgDW = new Crc16Calculator(bytes, 16, sectionSize + 8, 0xC0C1);
				}
				else
				{
					anFLFsRvgDW = new Crc16Calculator(bytes, 16, sectionSize + 4, 0xC0C1);
				}
				int sectionCheckSum = anFLFsRvgDW.ComputeSum();

				if (CheckSumRead != sectionCheckSum)
				{
					throw new FileCorruptException("Classes::ParseClassesR24.");
				}
			}

			anFsRd = new BitStream(bytes);

			anFsRd.ReadUniqueId();

			// Section size
			int size_class_section = anFsRd.ReadInt32();
			if (range2 > 3)
			{
				// This is the extra field present when range2 is above 3. It is read and ignored.
				anFsRd.ReadInt32();
			}

			// Size of the section data in bits.
			anFsRd.ReadInt32();

			// The rest of the layout matches R21.
			this.maxClassNum = anFsRd.ReadSmallTagged();

			// B Unknown
			anFsRd.ReadOneBit();

			int cls_num = 0;
			int counter = 0;
			ClassDefinition aClassDef;
			while (cls_num < this.maxClassNum)
			{
				CheckWithinSection(anFsRd, bytes, "Classes::ParseClassesR24.");
				counter++;
				aClassDef = new ClassDefinition();

				cls_num = anFsRd.ReadCompactSmallInt();
				aClassDef.SetClassNumber(cls_num);

				//Flags
				int proxyFlags = anFsRd.ReadCompactSmallInt();
				aClassDef.SetProxyFlags(proxyFlags);

				aClassDef.SetWasAZombie(anFsRd.ReadOneBit());
				aClassDef.SetClassId(anFsRd.ReadCompactSmallInt());
				aClassDef.SetItemCount(anFsRd.ReadSmallTagged());
				aClassDef.SetDwgVersion(anFsRd.ReadSmallTagged());
				aClassDef.SetMaintenanceVersion(anFsRd.ReadSmallTagged());
				int unknown_1 = anFsRd.ReadSmallTagged();
				int unknown_2 = anFsRd.ReadSmallTagged();

				this.objList.AddFromPool (aClassDef);
			}

			// Strings follow the class records.
			string str_appname;
			string str_className;
			string str_dxftag;
			int index = 0;
			while (counter > 0)
			{
				str_appname = string.Empty;
				str_className = string.Empty;
				str_dxftag = string.Empty;

				str_appname = anFsRd.ReadStringWide();
				this.definitions[index].SetAppName(str_appname);
				str_className = anFsRd.ReadStringWide();
				this.definitions[index].SetClassName(str_className);
				str_dxftag = anFsRd.ReadStringWide();
				this.definitions[index].SetDxfClassName(str_dxftag);

				counter--;
				index++;
			}
		}
		
		///	<summary>
		///	Save the set of class definitions into use by the file.
		///	</summary>
		///	<value>
		///	Bytes of the classes section.
		///	</value>
		internal byte[] WriteR24Classes()
		{
			BitStream FsRd;
			int i;

			//Start list.
			FsRd = new BitStream();
			FsRd.StartWriting();
			// The writer always emits this field, which matches the parser only when range2 is
			// above 3. The field stays zero.
			FsRd.WriteInt32(0);	// Size of the section.
			FsRd.WriteInt32(0);	// Unknown
			FsRd.WriteInt32(0);	// Size of the section data in bits.
			FsRd.WriteSmallTagged(this.maxClassNum);
			FsRd.WriteOneBit(0x01);	// B Unknown
			ClassDefinition aClassDef;
			for (i = 0; i < this.definitions.Count; i++)
			{
				aClassDef = this.definitions[i];

				FsRd.WriteCompactSmallInt(aClassDef.ClassNumber);
				FsRd.WriteCompactSmallInt(aClassDef.ProxyFlags);
				FsRd.WriteOneBit(aClassDef.WasAZombie ? 1 : 0);
				FsRd.WriteCompactSmallInt(aClassDef.ClassId);
				FsRd.WriteSmallTagged(aClassDef.ItemCount);
				FsRd.WriteSmallTagged(aClassDef.DwgVersion);
				FsRd.WriteSmallTagged(aClassDef.MaintenanceVersion);
				FsRd.WriteSmallTagged(0x00);	// Unknown value
				FsRd.WriteSmallTagged(0x00);	// Unknown value
			}

			//Start of the strings, offset in the bit stream.
			int classes_size = FsRd.GetBitPosition();

			//Strings section
			for (i = 0; i < this.definitions.Count; i++)
			{
				aClassDef = this.definitions[i];

				FsRd.WriteStringWide(aClassDef.AppName);
				FsRd.WriteStringWide(aClassDef.ClassName);
				FsRd.WriteStringWide(aClassDef.DXFClassName);
			}

			//End of the strings, offset in the bit stream.
			int classes_size_end = FsRd.GetBitPosition();

			//Data
			int classes_data_size = classes_size_end - classes_size;

			if (classes_data_size > 0x7fff)
			{
				FsRd.WriteUInt16(classes_data_size >> 15);
				classes_data_size = classes_data_size & 0x7fff | 0x8000;
			}
			FsRd.WriteUInt16(classes_data_size);
			FsRd.WriteOneBit(0x01);

			int total_bits = FsRd.GetBitPosition();

			byte[] cur_array;
			cur_array = FsRd.FinishWriting();

			//Size of the section
			FsRd = new BitStream();
			FsRd.StartWriting();
			// The size leaves out the size field and the extra field, 8 bytes in all.
			FsRd.WriteInt32(cur_array.Length - 8);
			byte[] tbytes;
			tbytes = FsRd.FinishWriting();

			//Size of the section data in bits
			FsRd = new BitStream();
			FsRd.StartWriting();
			// 64 bits are subtracted, covering the size field and the extra field. For example,
			// total_bits 1000 stores 936.
			FsRd.WriteInt32(total_bits - 64);
			byte[] bits_bytes;
			bits_bytes = FsRd.FinishWriting();

			cur_array[0] = tbytes[0];
			cur_array[1] = tbytes[1];
			cur_array[2] = tbytes[2];
			cur_array[3] = tbytes[3];

			// Bytes 4–7 are not patched, so the extra field is still written as 0.
			cur_array[8] = bits_bytes[0];
			cur_array[9] = bits_bytes[1];
			cur_array[10] = bits_bytes[2];
			cur_array[11] = bits_bytes[3];

			//CheckSum
			Crc16Calculator CRC = new Crc16Calculator(cur_array, cur_array.Length, 0xC0C1);
			ushort checksum = CRC.ComputeSum();

			FsRd = new BitStream();
			FsRd.StartWriting();
			FsRd.WriteUInt16(checksum);
			byte[] CIs;

			//Get the passed bytes
			CIs = FsRd.FinishWriting();

			//Final stream to write.
			byte[] Dogbits;
			Dogbits = new byte[16 + cur_array.Length + 2 + 16 + 8];

			//Add header
			//Start sentinel
			Dogbits[0] = 0x8D;
			Dogbits[1] = 0xA1;
			Dogbits[2] = 0xC4;
			Dogbits[3] = 0xB8;
			Dogbits[4] = 0xC4;
			Dogbits[5] = 0xA9;
			Dogbits[6] = 0xF8;
			Dogbits[7] = 0xC5;
			Dogbits[8] = 0xC0;
			Dogbits[9] = 0xDC;
			Dogbits[10] = 0xF4;
			Dogbits[11] = 0x5F;
			Dogbits[12] = 0xE7;
			Dogbits[13] = 0xCF;
			Dogbits[14] = 0xB6;
			Dogbits[15] = 0x8A;

			//Add all parsed 
			for (i = 0; i < cur_array.Length; i++)
			{
				Dogbits[16 + i] = cur_array[i];
			}

			//Append CheckSum
			Dogbits[cur_array.Length + 16 + 0] = CIs[0];
			Dogbits[cur_array.Length + 16 + 1] = CIs[1];

			//End sentinel
			Dogbits[cur_array.Length + 16 + 2] = 0x72;
			Dogbits[cur_array.Length + 16 + 3] = 0x5E;
			Dogbits[cur_array.Length + 16 + 4] = 0x3B;
			Dogbits[cur_array.Length + 16 + 5] = 0x47;
			Dogbits[cur_array.Length + 16 + 6] = 0x3B;
			Dogbits[cur_array.Length + 16 + 7] = 0x56;
			Dogbits[cur_array.Length + 16 + 8] = 0x07;
			Dogbits[cur_array.Length + 16 + 9] = 0x3A;
			Dogbits[cur_array.Length + 16 + 10] = 0x3F;
			Dogbits[cur_array.Length + 16 + 11] = 0x23;
			Dogbits[cur_array.Length + 16 + 12] = 0x0B;
			Dogbits[cur_array.Length + 16 + 13] = 0xA0;
			Dogbits[cur_array.Length + 16 + 14] = 0x18;
			Dogbits[cur_array.Length + 16 + 15] = 0x30;
			Dogbits[cur_array.Length + 16 + 16] = 0x49;
			Dogbits[cur_array.Length + 16 + 17] = 0x75;

			//Padding
			Dogbits[cur_array.Length + 16 + 18] = 0x00;
			Dogbits[cur_array.Length + 16 + 19] = 0x00;
			Dogbits[cur_array.Length + 16 + 20] = 0x00;
			Dogbits[cur_array.Length + 16 + 21] = 0x00;
			Dogbits[cur_array.Length + 16 + 22] = 0x00;
			Dogbits[cur_array.Length + 16 + 23] = 0x00;
			Dogbits[cur_array.Length + 16 + 24] = 0x00;
			Dogbits[cur_array.Length + 16 + 25] = 0x00;

			return Dogbits;
		}

		/// <summary>
		/// Allowed space is 16 sentinel bytes, extra size-field bytes, and 2 checksum bytes. For
		/// example, a 120-byte array with extra 4 allows a size of at most 98. A negative size also
		/// throws.
		/// </summary>
		private static void CheckSectionSize(int sectionSize, int extra, byte[] bytes, string where)
		{
			// 16 bytes sentinel, size fields and data, then 2 bytes checksum.
			if (sectionSize < 0 || (long)sectionSize > (long)bytes.Length - 16 - extra - 2)
			{
				throw new FileCorruptException(where);
			}
		}

		private static void CheckWithinSection(BitStream stream, byte[] bytes, string where)
		{
			// The position is in bits, so it is compared with the array length × 8. The long
			// arithmetic keeps large arrays from overflowing.
			if ((long)stream.GetBitPosition() >= (long)bytes.Length * 8)
			{
				throw new FileCorruptException(where);
			}
		}
		#endregion
	}
}
