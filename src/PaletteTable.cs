/*
 * Utility object for looking up palettes.
 */
using System;

using PelvoLix.Zaldezo;

/// <summary>
/// Table of the 256 indexed colours. Index 0 is filled in but treated as invalid by every lookup.
/// </summary>
internal sealed class PaletteTable {
  private Argb[] palette;
  
  /// <summary>
  /// Entries 1 to 9 are the basic colours and greys. Entries 10 to 249 run in groups of ten per
  /// hue, alternating full and pale shades at falling brightness. Entries 250 to 255 form a grey
  /// ramp.
  /// </summary>
  public PaletteTable() {
    this.palette = new Argb[256];
    
    this.palette[0] = new Argb(255, 255, 255);
    this.palette[1] = new Argb(255, 0, 0);
    this.palette[2] = new Argb(255, 255, 0);
    this.palette[3] = new Argb(0, 255, 0);
    this.palette[4] = new Argb(0, 255, 255);
    this.palette[5] = new Argb(0, 0, 255);
    this.palette[6] = new Argb(255, 0, 255);
    this.palette[7] = new Argb(255, 255, 255);
    this.palette[8] = new Argb(128, 128, 128);
    this.palette[9] = new Argb(192, 192, 192);
    this.palette[10] = new Argb(255, 0, 0);
    this.palette[11] = new Argb(255, 127, 127);
    this.palette[12] = new Argb(204, 0, 0);
    this.palette[13] = new Argb(204, 102, 102);
    this.palette[14] = new Argb(153, 0, 0);
    this.palette[15] = new Argb(153, 76, 76);
    this.palette[16] = new Argb(127, 0, 0);
    this.palette[17] = new Argb(127, 63, 63);
    this.palette[18] = new Argb(76, 0, 0);
    this.palette[19] = new Argb(76, 38, 38);
    this.palette[20] = new Argb(255, 63, 0);
    this.palette[21] = new Argb(255, 159, 127);
    this.palette[22] = new Argb(204, 51, 0);
    this.palette[23] = new Argb(204, 127, 102);
    this.palette[24] = new Argb(153, 38, 0);
    this.palette[25] = new Argb(153, 95, 76);
    this.palette[26] = new Argb(127, 31, 0);
    this.palette[27] = new Argb(127, 79, 63);
    this.palette[28] = new Argb(76, 19, 0);
    this.palette[29] = new Argb(76, 47, 38);
    this.palette[30] = new Argb(255, 127, 0);
    this.palette[31] = new Argb(255, 191, 127);
    this.palette[32] = new Argb(204, 102, 0);
    this.palette[33] = new Argb(204, 153, 102);
    this.palette[34] = new Argb(153, 76, 0);
    this.palette[35] = new Argb(153, 114, 76);
    this.palette[36] = new Argb(127, 63, 0);
    this.palette[37] = new Argb(127, 95, 63);
    this.palette[38] = new Argb(76, 38, 0);
    this.palette[39] = new Argb(76, 57, 38);
    this.palette[40] = new Argb(255, 191, 0);
    this.palette[41] = new Argb(255, 223, 127);
    this.palette[42] = new Argb(204, 153, 0);
    this.palette[43] = new Argb(204, 178, 102);
    this.palette[44] = new Argb(153, 114, 0);
    this.palette[45] = new Argb(153, 133, 76);
    this.palette[46] = new Argb(127, 95, 0);
    this.palette[47] = new Argb(127, 111, 63);
    this.palette[48] = new Argb(76, 57, 0);
    this.palette[49] = new Argb(76, 66, 38);
    this.palette[50] = new Argb(255, 255, 0);
    this.palette[51] = new Argb(255, 255, 127);
    this.palette[52] = new Argb(204, 204, 0);
    this.palette[53] = new Argb(204, 204, 102);
    this.palette[54] = new Argb(153, 153, 0);
    this.palette[55] = new Argb(153, 153, 76);
    this.palette[56] = new Argb(127, 127, 0);
    this.palette[57] = new Argb(127, 127, 63);
    this.palette[58] = new Argb(76, 76, 0);
    this.palette[59] = new Argb(76, 76, 38);
    this.palette[60] = new Argb(191, 255, 0);
    this.palette[61] = new Argb(223, 255, 127);
    this.palette[62] = new Argb(153, 204, 0);
    this.palette[63] = new Argb(178, 204, 102);
    this.palette[64] = new Argb(114, 153, 0);
    this.palette[65] = new Argb(133, 153, 76);
    this.palette[66] = new Argb(95, 127, 0);
    this.palette[67] = new Argb(111, 127, 63);
    this.palette[68] = new Argb(57, 76, 0);
    this.palette[69] = new Argb(66, 76, 38);
    this.palette[70] = new Argb(127, 255, 0);
    this.palette[71] = new Argb(191, 255, 127);
    this.palette[72] = new Argb(102, 204, 0);
    this.palette[73] = new Argb(153, 204, 102);
    this.palette[74] = new Argb(76, 153, 0);
    this.palette[75] = new Argb(114, 153, 76);
    this.palette[76] = new Argb(63, 127, 0);
    this.palette[77] = new Argb(95, 127, 63);
    this.palette[78] = new Argb(38, 76, 0);
    this.palette[79] = new Argb(57, 76, 38);
    this.palette[80] = new Argb(63, 255, 0);
    this.palette[81] = new Argb(159, 255, 127);
    this.palette[82] = new Argb(51, 204, 0);
    this.palette[83] = new Argb(127, 204, 102);
    this.palette[84] = new Argb(38, 153, 0);
    this.palette[85] = new Argb(95, 153, 76);
    this.palette[86] = new Argb(31, 127, 0);
    this.palette[87] = new Argb(79, 127, 63);
    this.palette[88] = new Argb(19, 76, 0);
    this.palette[89] = new Argb(47, 76, 38);
    this.palette[90] = new Argb(0, 255, 0);
    this.palette[91] = new Argb(127, 255, 127);
    this.palette[92] = new Argb(0, 204, 0);
    this.palette[93] = new Argb(102, 204, 102);
    this.palette[94] = new Argb(0, 153, 0);
    this.palette[95] = new Argb(76, 153, 76);
    this.palette[96] = new Argb(0, 127, 0);
    this.palette[97] = new Argb(63, 127, 63);
    this.palette[98] = new Argb(0, 76, 0);
    this.palette[99] = new Argb(38, 76, 38);
    this.palette[100] = new Argb(0, 255, 63);
    this.palette[101] = new Argb(127, 255, 159);
    this.palette[102] = new Argb(0, 204, 51);
    this.palette[103] = new Argb(102, 204, 127);
    this.palette[104] = new Argb(0, 153, 38);
    this.palette[105] = new Argb(76, 153, 95);
    this.palette[106] = new Argb(0, 127, 31);
    this.palette[107] = new Argb(63, 127, 79);
    this.palette[108] = new Argb(0, 76, 19);
    this.palette[109] = new Argb(38, 76, 47);
    this.palette[110] = new Argb(0, 255, 127);
    this.palette[111] = new Argb(127, 255, 191);
    this.palette[112] = new Argb(0, 204, 102);
    this.palette[113] = new Argb(102, 204, 153);
    this.palette[114] = new Argb(0, 153, 76);
    this.palette[115] = new Argb(76, 153, 114);
    this.palette[116] = new Argb(0, 127, 63);
    this.palette[117] = new Argb(63, 127, 95);
    this.palette[118] = new Argb(0, 76, 38);
    this.palette[119] = new Argb(38, 76, 57);
    this.palette[120] = new Argb(0, 255, 191);
    this.palette[121] = new Argb(127, 255, 223);
    this.palette[122] = new Argb(0, 204, 153);
    this.palette[123] = new Argb(102, 204, 178);
    this.palette[124] = new Argb(0, 153, 114);
    this.palette[125] = new Argb(76, 153, 133);
    this.palette[126] = new Argb(0, 127, 95);
    this.palette[127] = new Argb(63, 127, 111);
    this.palette[128] = new Argb(0, 76, 57);
    this.palette[129] = new Argb(38, 76, 66);
    this.palette[130] = new Argb(0, 255, 255);
    this.palette[131] = new Argb(127, 255, 255);
    this.palette[132] = new Argb(0, 204, 204);
    this.palette[133] = new Argb(102, 204, 204);
    this.palette[134] = new Argb(0, 153, 153);
    this.palette[135] = new Argb(76, 153, 153);
    this.palette[136] = new Argb(0, 127, 127);
    this.palette[137] = new Argb(63, 127, 127);
    this.palette[138] = new Argb(0, 76, 76);
    this.palette[139] = new Argb(38, 76, 76);
    this.palette[140] = new Argb(0, 191, 255);
    this.palette[141] = new Argb(127, 223, 255);
    this.palette[142] = new Argb(0, 153, 204);
    this.palette[143] = new Argb(102, 178, 204);
    this.palette[144] = new Argb(0, 114, 153);
    this.palette[145] = new Argb(76, 133, 153);
    this.palette[146] = new Argb(0, 95, 127);
    this.palette[147] = new Argb(63, 111, 127);
    this.palette[148] = new Argb(0, 57, 76);
    this.palette[149] = new Argb(38, 66, 76);
    this.palette[150] = new Argb(0, 127, 255);
    this.palette[151] = new Argb(127, 191, 255);
    this.palette[152] = new Argb(0, 102, 204);
    this.palette[153] = new Argb(102, 153, 204);
    this.palette[154] = new Argb(0, 76, 153);
    this.palette[155] = new Argb(76, 114, 153);
    this.palette[156] = new Argb(0, 63, 127);
    this.palette[157] = new Argb(63, 95, 127);
    this.palette[158] = new Argb(0, 38, 76);
    this.palette[159] = new Argb(38, 57, 76);
    this.palette[160] = new Argb(0, 63, 255);
    this.palette[161] = new Argb(127, 159, 255);
    this.palette[162] = new Argb(0, 51, 204);
    this.palette[163] = new Argb(102, 127, 204);
    this.palette[164] = new Argb(0, 38, 153);
    this.palette[165] = new Argb(76, 95, 153);
    this.palette[166] = new Argb(0, 31, 127);
    this.palette[167] = new Argb(63, 79, 127);
    this.palette[168] = new Argb(0, 19, 76);
    this.palette[169] = new Argb(38, 47, 76);
    this.palette[170] = new Argb(0, 0, 255);
    this.palette[171] = new Argb(127, 127, 255);
    this.palette[172] = new Argb(0, 0, 204);
    this.palette[173] = new Argb(102, 102, 204);
    this.palette[174] = new Argb(0, 0, 153);
    this.palette[175] = new Argb(76, 76, 153);
    this.palette[176] = new Argb(0, 0, 127);
    this.palette[177] = new Argb(63, 63, 127);
    this.palette[178] = new Argb(0, 0, 76);
    this.palette[179] = new Argb(38, 38, 76);
    this.palette[180] = new Argb(63, 0, 255);
    this.palette[181] = new Argb(159, 127, 255);
    this.palette[182] = new Argb(51, 0, 204);
    this.palette[183] = new Argb(127, 102, 204);
    this.palette[184] = new Argb(38, 0, 153);
    this.palette[185] = new Argb(95, 76, 153);
    this.palette[186] = new Argb(31, 0, 127);
    this.palette[187] = new Argb(79, 63, 127);
    this.palette[188] = new Argb(19, 0, 76);
    this.palette[189] = new Argb(47, 38, 76);
    this.palette[190] = new Argb(127, 0, 255);
    this.palette[191] = new Argb(191, 127, 255);
    this.palette[192] = new Argb(102, 0, 204);
    this.palette[193] = new Argb(153, 102, 204);
    this.palette[194] = new Argb(76, 0, 153);
    this.palette[195] = new Argb(114, 76, 153);
    this.palette[196] = new Argb(63, 0, 127);
    this.palette[197] = new Argb(95, 63, 127);
    this.palette[198] = new Argb(38, 0, 76);
    this.palette[199] = new Argb(57, 38, 76);
    this.palette[200] = new Argb(191, 0, 255);
    this.palette[201] = new Argb(223, 127, 255);
    this.palette[202] = new Argb(153, 0, 204);
    this.palette[203] = new Argb(178, 102, 204);
    this.palette[204] = new Argb(114, 0, 153);
    this.palette[205] = new Argb(133, 76, 153);
    this.palette[206] = new Argb(95, 0, 127);
    this.palette[207] = new Argb(111, 63, 127);
    this.palette[208] = new Argb(57, 0, 76);
    this.palette[209] = new Argb(66, 38, 76);
    this.palette[210] = new Argb(255, 0, 255);
    this.palette[211] = new Argb(255, 127, 255);
    this.palette[212] = new Argb(204, 0, 204);
    this.palette[213] = new Argb(204, 102, 204);
    this.palette[214] = new Argb(153, 0, 153);
    this.palette[215] = new Argb(153, 76, 153);
    this.palette[216] = new Argb(127, 0, 127);
    this.palette[217] = new Argb(127, 63, 127);
    this.palette[218] = new Argb(76, 0, 76);
    this.palette[219] = new Argb(76, 38, 76);
    this.palette[220] = new Argb(255, 0, 191);
    this.palette[221] = new Argb(255, 127, 223);
    this.palette[222] = new Argb(204, 0, 153);
    this.palette[223] = new Argb(204, 102, 178);
    this.palette[224] = new Argb(153, 0, 114);
    this.palette[225] = new Argb(153, 76, 133);
    this.palette[226] = new Argb(127, 0, 95);
    this.palette[227] = new Argb(126, 63, 111);
    this.palette[228] = new Argb(65, 0, 53);
    this.palette[229] = new Argb(76, 38, 66);
    this.palette[230] = new Argb(255, 0, 127);
    this.palette[231] = new Argb(255, 127, 191);
    this.palette[232] = new Argb(204, 0, 102);
    this.palette[233] = new Argb(204, 102, 153);
    this.palette[234] = new Argb(153, 0, 76);
    this.palette[235] = new Argb(153, 76, 114);
    this.palette[236] = new Argb(127, 0, 63);
    this.palette[237] = new Argb(127, 63, 95);
    this.palette[238] = new Argb(76, 0, 38);
    this.palette[239] = new Argb(76, 38, 57);
    this.palette[240] = new Argb(255, 0, 63);
    this.palette[241] = new Argb(255, 127, 159);
    this.palette[242] = new Argb(204, 0, 51);
    this.palette[243] = new Argb(204, 102, 127);
    this.palette[244] = new Argb(153, 0, 38);
    this.palette[245] = new Argb(153, 76, 95);
    this.palette[246] = new Argb(127, 0, 31);
    this.palette[247] = new Argb(127, 63, 79);
    this.palette[248] = new Argb(76, 0, 19);
    this.palette[249] = new Argb(76, 38, 47);
    this.palette[250] = new Argb(51, 51, 51);
    this.palette[251] = new Argb(91, 91, 91);
    this.palette[252] = new Argb(132, 132, 132);
    this.palette[253] = new Argb(173, 173, 173);
    this.palette[254] = new Argb(214, 214, 214);
    this.palette[255] = new Argb(255, 255, 255);
  }

  /*
   * Method returns ARGB value by EntityColor key.
   */
  public Argb
  GetArgb(EntityColor key) {
    // The key is treated as a palette index, so only values from 1 to 255 map to a colour.
    int idx = (int)key;

    // Index 0 and anything outside the table give null rather than an exception.
    if (idx > 0 && idx < 256) {
      return this.palette[idx];

    } else {
      return null;
    }
  }

  /*
   * Method returns RGB value by integer key.
   */
  public uint
  GetRgbValue(int key) {
    Argb argb;
    uint rgb = 16777215;

    if (key > 0 && key < 256) {
      argb = this.palette[key];
    } else {
      argb = null;
    }

    if (argb != null) {
      uint red = (uint)(argb.Red);
      uint green = (uint)(argb.Green);
      uint blue = (uint)(argb.Blue);

      red = red << 16;
      green = green << 8;

      rgb = red + green + blue;
    }

    return rgb;
  }

  /*
   * Method returns the index into the palette, that is closest to a specified RGB trio.
   */
  public int
  FindNearestIndex(int red, int green, int blue) {
    // default return value
    int coloAcCodeBest = 255;

    int diffRed;
    int diffGreen;
    int diffBlue;
    int sum;
    // The largest possible distance when every channel lies between 0 and 255.
    int sumBest = 765; // 255 + 255 + 255

    for (int idx = 1; idx < 256; idx ++) {
      diffRed = Math.Abs(red - this.palette[idx].Red);
      diffGreen = Math.Abs(green - this.palette[idx].Green);
      diffBlue = Math.Abs(blue - this.palette[idx].Blue);

      sum = diffRed + diffGreen + diffBlue;

      // A strict comparison means that an exact duplicate such as white (entries 7 and 255)
      // resolves to 7.
      if (sum < sumBest) {
        sumBest = sum;
        coloAcCodeBest = idx;
      }
    }

    return coloAcCodeBest;
  }

  /*
   * Method returns a palette entity, given an EntityColor.
   */
  public Color
  ToColor(EntityColor key){
    Color entry = new Color();
    entry.SetColorIndex((int)key);

    return entry;
  }
}
