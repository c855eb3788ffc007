/*
 * Parses a bitmap font description text into a table of glyphs keyed by their letter string, and
 * works out the four texture UV corners of each glyph. Loading is lazy: getBaseSize and getChar
 * call loadFont when loaded is false, and after that they reuse charTable. getChar falls back to
 * the "?" glyph for any letter that is not in the table.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class EvilGuiEffects {
    public EvilGuiEffects() {
    }

}
/// <summary>
/// Metrics for one glyph in texture pixels, the UV corners derived from them, and the letter string
/// used as its key.
/// </summary>
public class EvilGuiChar {
    public int id;
    public int x;
    public int y;
    public int width;
    public int height;
    public int xoffset;
    public int yoffset;
    public int xadvance;
    public Vector2 uv1;
    public Vector2 uv2;
    public Vector2 uv3;
    public Vector2 uv4;
    public string letter;
}

[System.Serializable]
public class EvilGuiFont {
    public string fontName;
    public TextAsset fontDescriptionFile;
    public Texture2D fontTexture;
    public Dictionary<string, EvilGuiChar> charTable;
    public bool loaded;

    protected int baseSize;

    #region baseSize
    public float getBaseSize() {
        if(!loaded)
            loadFont();
        return baseSize;
    }
    #endregion
    #region loadFont
    public void loadFont() {
        string[] lines = fontDescriptionFile.text.Split('\n');
        charTable = new Dictionary<string, EvilGuiChar>();
        string[] intClasses;

        intClasses = lines[0].Split(' ');
        // The base size is taken from the third space-separated token of the first line, using the
        // text after '='.
        baseSize = System.Convert.ToInt32(intClasses[2].Split('=').GetValue(1) as string);

        intClasses = lines[1].Split(' ');
        // Texture width and height come from the fourth and fifth tokens of the second line, and
        // they are the divisors for every UV below.
        int fntWidth = System.Convert.ToInt32(intClasses[3].Split('=').GetValue(1) as string);
        int fntHeight = System.Convert.ToInt32(intClasses[4].Split('=').GetValue(1) as string);
        foreach (string inLine in lines) {
            // Collapsing whitespace runs to one space keeps each field at a fixed token index, so
            // row[1] through row[11] can be read by position.
            string line = System.Text.RegularExpressions.Regex.Replace(inLine, @"\s+", " "); // Remove all concecutive whitespace
            string[] row = line.Split(' ');

            if (row[0] == "char") {
                EvilGuiChar chr = new EvilGuiChar();
                chr.id = System.Convert.ToInt32(row[1].Split('=').GetValue(1) as string);
                // The glyph rect is grown by one pixel on every side: x and y move back by 1 and
                // width and height gain 2. For example x=10, width=8 becomes x=9, width=10, and
                // the offsets gain 1 to match.
                chr.x = System.Convert.ToInt32(row[2].Split('=').GetValue(1) as string) - 1;
                chr.y = System.Convert.ToInt32(row[3].Split('=').GetValue(1) as string) - 1;
                chr.width = System.Convert.ToInt32(row[4].Split('=').GetValue(1) as string) + 2;
                chr.height = System.Convert.ToInt32(row[5].Split('=').GetValue(1) as string) + 2;
                chr.xoffset = System.Convert.ToInt32(row[6].Split('=').GetValue(1) as string) + 1;
                chr.yoffset = System.Convert.ToInt32(row[7].Split('=').GetValue(1) as string) + 1;
                chr.xadvance = System.Convert.ToInt32(row[8].Split('=').GetValue(1) as string);
                // The letter field is the twelfth token and is split only at the first '=', so a
                // glyph whose letter is '=' keeps it. After the trailing '\r' is removed, the
                // first and last characters are cut off.
                chr.letter = row[11].Split(new char[] { '=' }, 2).GetValue(1) as string;
                chr.letter = chr.letter.Replace("\r", string.Empty);
                chr.letter = chr.letter.Substring(1, chr.letter.Length - 2);
                if (chr.letter == "space") chr.letter = " ";

                // V is flipped with 1 - y/height. With fntHeight=256 and y=63, V is about 0.754.
                // uv1 and uv2 are the top edge, left and right, and uv3 and uv4 are the bottom
                // edge.
                chr.uv1 = new Vector2((float)chr.x / fntWidth, 1.0f - (float)chr.y / fntHeight);
                chr.uv2 = new Vector2(((float)chr.x + (float)chr.width) / fntWidth, 1.0f - (float)chr.y / fntHeight);
                chr.uv3 = new Vector2((float)chr.x / fntWidth, 1.0f - ((float)chr.y + (float)chr.height) / fntHeight);
                chr.uv4 = new Vector2(((float)chr.x + (float)chr.width) / fntWidth, 1.0f - ((float)chr.y + (float)chr.height) / fntHeight);

                // Dictionary.Add throws if two char lines produce the same letter.
                charTable.Add(chr.letter, chr);
            }
        }
        loaded = true;
    }
    #endregion
    #region getChar
    public EvilGuiChar getChar(string _char) {

        if(!loaded)
            loadFont();

        if(charTable.ContainsKey(_char))
            return charTable[_char];
        // If the font has no "?" glyph, this lookup throws KeyNotFoundException.
        return charTable["?"];
    }
    #endregion



}
