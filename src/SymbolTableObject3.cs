/*
 * A DrawingObject marked as a symbol table. Its constructor sets objectKind and passes ls(d) and
 * OTC to layers.EncodeHandle. ReadFromBytes hands the bytes to the reader chosen by FileVersion.
 */
using System;
using System.Collections.Generic;
using PelvoLix.Zaldezo;

internal sealed partial class SymbolTableObject3 : DrawingObject
{
        List<ulong> Handles;
        System.Int32 Size = 11,
                CRC = 72, Header = 21, Class = 47;
        System.Int32 Lenght21 = 25, EOFLength = 19;
        System.Int32 OTC = 7, CRC4 = 33;
        const int EMPTYSIZE = 9;
        UInt64 ETB = 1122835048654784263;

        public SymbolTableObject3(Drawing d, LayerList layers, ulong eod) : base(d)
        {
                objectKind = ObjectType.SymbolTable;
                layers.EncodeHandle(ls(d), OTC, false);
        }

        internal override void ReadFromBytes(byte[] data, FileVersion v)
        {
                //Decode per version
                if (v == FileVersion.R15)
                        ReadR15(data);
                // Each version matches at most one branch; any version other than R15, R18, R21,
                // R24 and R27 reads nothing and raises no error.
                if (v == FileVersion.R18)
                        ReadR18(data);
                if (v == FileVersion.R21)
                        ReadR21(data);
                if (v == FileVersion.R24)
                        ReadR24(data);
                if (v == FileVersion.R27)
                        ReadR27(data);
        }
}
