/*
 * Converts text strings taken from a PDF page's content into Unicode using the mapping tables of
 * each font on the page. For one page, the font resources are read twice. Fonts with a /ToUnicode
 * stream become tables of single codes and code ranges. Fonts whose /Encoding dictionary has a
 * /Differences array become code-to-glyph-name tables, resolved to characters through the AGL
 * list. Both results are keyed by font resource key, and GetUnicodeString takes one of each for
 * the current font and applies ToUnicode first, then Differences, else passes the codes through
 * unchanged.
 */
using ArcShapeFile;
using pg = PdfSharp.Pdf;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Content.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using ZKada;

internal static partial class PdfManager
{
    #region [ StructData  ]

    #endregion
    private struct FontTextObject
    {
        public string FontKey;
        public string TextObject;
    }
    #region [ CMapTounicode ]
    /// <summary>
    /// Entries are parsed from a ToUnicode CMap. A default instance has null lists, so instances
    /// passed on must come from GetCMap.
    /// </summary>
    private struct CMapToUnicode
    {
        public List<CMapRange> CMapRanges;
        public List<CMapChar> CMapChars;
        public int KodoIlgis;//šešioliktainių skaitmenų skaičius vienam kodui: 2 (vieno baito) arba 4
    }
    /// <summary>
    /// Maps each font resource key (for example "/F1") to its parsed ToUnicode tables. Fonts
    /// without /ToUnicode get no entry, so callers must handle a missing key.
    /// </summary>
    private static Dictionary<string, CMapToUnicode> GetPDFPageFontsToUnicodeCMap(PdfSharp.Pdf.PdfPage page)
    {
        Dictionary<string, CMapToUnicode> PDFPageFontsToUnicodeCMap = new Dictionary<string, CMapToUnicode>();

        PdfSharp.Pdf.PdfDictionary FontResourceDictionary = ((PdfSharp.Pdf.PdfDictionary)page.Resources).Elements.GetDictionary("/Font");
        if (FontResourceDictionary == null)
        {
            return PDFPageFontsToUnicodeCMap;//puslapis be šriftų (pvz. skenuotas)
        }

        foreach (string fontKey in FontResourceDictionary.Elements.Keys)
        {
            PdfSharp.Pdf.PdfDictionary FontDictionary = FontResourceDictionary.Elements.GetDictionary(fontKey);
            if (FontDictionary.Elements.ContainsKey("/ToUnicode"))
            {
                CMapToUnicode textFontCMapResult = GetCMap(FontDictionary.Elements.GetDictionary("/ToUnicode").Stream);
                PDFPageFontsToUnicodeCMap.Add(fontKey, textFontCMapResult);
            }
        }
        return PDFPageFontsToUnicodeCMap;
    }
    #endregion

    #region [ CMapDifferences ] OLD STYLE
    private struct CMapDifferences
    {
        public List<CMapChar> CMapChars;
    }
    /// <summary>
    /// Keys and layout match the ToUnicode map, but only fonts whose /Encoding is a dictionary
    /// holding /Differences get an entry.
    /// </summary>
    private static Dictionary<string, CMapDifferences> GetPDFPageFontsDifferenceCMap(PdfSharp.Pdf.PdfPage page)
    {
        Dictionary<string, CMapDifferences> PDFPageFontsDifferenceCMap = new Dictionary<string, CMapDifferences>();
        PdfSharp.Pdf.PdfDictionary FontResourceDictionary = ((PdfSharp.Pdf.PdfDictionary)page.Resources).Elements.GetDictionary("/Font");
        if (FontResourceDictionary == null)
        {
            return PDFPageFontsDifferenceCMap;//puslapis be šriftų (pvz. skenuotas)
        }
        foreach (string fontKey in FontResourceDictionary.Elements.Keys)
        {
            PdfSharp.Pdf.PdfDictionary FontDictionary = FontResourceDictionary.Elements.GetDictionary(fontKey);
            // Check if there's an "Encoding" key in the Font Dictionary
            if (FontDictionary.Elements.ContainsKey("/Encoding"))
            {
                PdfSharp.Pdf.PdfItem FontDictionaryEncodingPdfItem = null;
                FontDictionary.Elements.TryGetValue("/Encoding", out FontDictionaryEncodingPdfItem);
                // An indirect /Encoding is resolved here so that the type check below sees the
                // actual object.
                if (FontDictionaryEncodingPdfItem is PdfSharp.Pdf.Advanced.PdfReference)
                {
                    FontDictionaryEncodingPdfItem = ((PdfSharp.Pdf.Advanced.PdfReference)FontDictionaryEncodingPdfItem).Value;//netiesioginis objektas (pvz. 12 0 R)
                }
                // Check if the value for "Encoding" is a Dictionary (e.g. <<  >>) and not a Stream (e.g. << /Differences [ ]>>)
                if ((FontDictionaryEncodingPdfItem != null) && (FontDictionaryEncodingPdfItem.GetType().Name == "PdfDictionary"))
                {
                    PdfSharp.Pdf.PdfDictionary FontEncodingDictionary = FontDictionary.Elements.GetDictionary("/Encoding");
                    // Check if there's a "Differences" key 
                    if (FontEncodingDictionary.Elements.ContainsKey("/Differences"))
                    {
                        CMapDifferences textFontCMapDifferencesResult = GetDifferencesCMap(FontEncodingDictionary.Elements.GetArray("/Differences"));
                        PDFPageFontsDifferenceCMap.Add(fontKey, textFontCMapDifferencesResult);
                    }
                }
            }
        }
        return PDFPageFontsDifferenceCMap;
    }
    /// <summary>
    /// A Differences array lists a start code followed by consecutive glyph names. For example, [32
    /// /space /exclam 65 /A] yields 32→space, 33→exclam and 65→A.
    /// </summary>
    private static CMapDifferences GetDifferencesCMap(PdfSharp.Pdf.PdfArray DifferencesArray)
    {
        // A trick to get around CMapDifferences Is Nothing error. Assign variable to struct and it will hold null values.
        CMapDifferences differencesCMap = new CMapDifferences();
        differencesCMap.CMapChars = new List<CMapChar>();
        int i = 0;
        CMapChar tmpCMapChar = new CMapChar();
        int starting_value = 0;
        foreach (PdfSharp.Pdf.PdfItem o in DifferencesArray.Elements.Items)
        {
            if (o.GetType().Name == "PdfInteger")
            {
                tmpCMapChar = new CMapChar();
                // Starting at -1 lets the first name after an integer increment to 0 and take the
                // integer's own code. Later names get the start code plus their offset.
                i = -1;
                starting_value = Convert.ToInt32(o.ToString());
                tmpCMapChar.Character = Convert.ToChar(starting_value);
            }
            else if (o.GetType().Name == "PdfName")
            {
                i += 1;
                if (i == 0)
                {
                    tmpCMapChar.UnicodeCharacter = getUnicodeChar(o.ToString());
                    // CMapChar is a struct, so Add stores a copy, and reusing tmpCMapChar
                    // afterwards leaves earlier entries intact.
                    differencesCMap.CMapChars.Add(tmpCMapChar);
                }
                else if (i >= 1)
                {
                    tmpCMapChar.Character = Convert.ToChar(starting_value + i);
                    tmpCMapChar.UnicodeCharacter = getUnicodeChar(o.ToString());
                    differencesCMap.CMapChars.Add(tmpCMapChar);
                }
            }
        }
        return differencesCMap;
    }
    private struct CMapGlyph
    {
        public string GlyphName;
        public string UnicodeValue;
    }
    /// <summary>
    /// Looks up a glyph name in AGL, loading that list on first use. It returns '\0' when no entry
    /// with a four-digit hex value matches.
    /// </summary>
    private static char getUnicodeChar(string GlyphName)
    {
        char unicodeCharacter = '\0'; // e.g. default(char);
        if (AGL == null)
        {
            Initialize_AGL();
        }
        if (GlyphName.StartsWith("/"))
        {
            GlyphName = GlyphName.Remove(0, 1);
        }
        // When several entries share the name, the last one with a four-digit value wins. Longer
        // values are ignored.
        foreach (CMapGlyph item in AGL.Where(s => s.GlyphName == GlyphName))
        {
            if (item.UnicodeValue.Length == 4)
            {
                unicodeCharacter = Extensions.ToCharFromHEX(item.UnicodeValue);
            }
        }
        return unicodeCharacter;
    }
    #endregion
    #region [ CMap ]
    private struct CMapChar
    {
        public char Character;
        public char UnicodeCharacter;
    }
    /// <summary>
    /// Codes from BeginCharacter through EndCharacter, inclusive, map to consecutive Unicode values
    /// starting at BeginUnicodeCharacter.
    /// </summary>
    private struct CMapRange
    {
        public char BeginCharacter;
        public char EndCharacter;
        public char BeginUnicodeCharacter;
    }
    /// <summary>
    /// Pulls every bfchar and bfrange block out of the CMap text with regexes and parses them line
    /// by line. This relies on one mapping per line.
    /// </summary>
    private static CMapToUnicode GetCMap(PdfSharp.Pdf.PdfDictionary.PdfStream ToUnicodeStream)
    {
        CMapToUnicode textFontCMapResult = new CMapToUnicode();
        textFontCMapResult.CMapChars = new List<CMapChar>();
        textFontCMapResult.CMapRanges = new List<CMapRange>();
        string CMapString = ToUnicodeStream.ToString();
        List<string> bfcharList = GetListOfStrings(CMapString, "beginbfchar(.*?)endbfchar");
        List<string> bfrangeList = GetListOfStrings(CMapString, "beginbfrange(.*?)endbfrange");
        char[] splitCharsBy = { '\n' };
        foreach (var entry in bfcharList)
        {
            foreach (var l in entry.Split(splitCharsBy, StringSplitOptions.RemoveEmptyEntries))
            {
                // A bfchar line such as "<0003> <0020>" yields the tokens "0003" and "0020". Lines
                // without exactly two tokens are skipped.
                List<string> tmp = GetListOfStrings(l, "<(.*?)>");
                if (tmp.Count == 2)
                {
                    textFontCMapResult.CMapChars.Add(new CMapChar() { Character = tmp[0].ToCharFromHEX(), UnicodeCharacter = tmp[1].ToCharFromHEX() });
                    // The code width is taken from the source token's length, so "0003" gives 4.
                    // The last parsed line decides the value.
                    textFontCMapResult.KodoIlgis = tmp[0].Length;
                }
            }
        }
        foreach (var entry in bfrangeList)
        {
            foreach (var l in entry.Split(splitCharsBy, StringSplitOptions.RemoveEmptyEntries))
            {
                List<string> tmp = GetListOfStrings(l, "<(.*?)>");
                // Only the "<lo> <hi> <dst>" form is kept. A range with an array destination
                // yields more tokens and is skipped.
                if (tmp.Count == 3)
                {
                    textFontCMapResult.CMapRanges.Add(new CMapRange() { BeginCharacter = tmp[0].ToCharFromHEX(), EndCharacter = tmp[1].ToCharFromHEX(), BeginUnicodeCharacter = tmp[2].ToCharFromHEX() });
                    textFontCMapResult.KodoIlgis = tmp[0].Length;
                }
            }
        }
        return textFontCMapResult;
    }
    #endregion
    #region [ Regex Text Objects ]
    /// <summary>
    /// Returns capture group 1 of each match in order. Singleline lets "." cross line breaks, and
    /// the lazy ".*?" stops at the nearest end marker.
    /// </summary>
    private static List<string> GetListOfStrings(string data, string pattern)
    {
        List<string> ObjectList = new List<string>();
        foreach (Match ObjectMatch in Regex.Matches(data, pattern, RegexOptions.Singleline))
        {
            ObjectList.Add(ObjectMatch.Groups[1].Value);
        }
        return ObjectList;
    }
    #endregion
    #region [ Get UnicodeString ]
    /// <summary>
    /// PDFText is the string's contents without its delimiters. TextType "hex" means a &lt;...&gt;
    /// string and "txt" a literal one. The Differences table is consulted only when the ToUnicode
    /// table is empty.
    /// </summary>
    private static string GetUnicodeString(string PDFText, CMapToUnicode TextFontCMapToUnicode, CMapDifferences TextFontCMapDifferences, string TextType)
    {
        string returnText = "";
        if (TextFontCMapToUnicode.CMapChars.Count > 0 | TextFontCMapToUnicode.CMapRanges.Count > 0)
        {
            char[] PdfText = new char[0];
            // Any other TextType leaves the array empty, so the result is "".
            switch (TextType)
            {
                case "hex":
                    PdfText = HexEncodedStringToCharArray(PDFText, TextFontCMapToUnicode.KodoIlgis);
                    break;
                case "txt":
                    PdfText = PDFText.ToCharArray();
                    break;
            }
            for (int i = 0; i <= PdfText.Length - 1; i++)
            {
                bool foundItem = false;
                // Exact bfchar mappings take priority. Ranges are tried only for codes with no
                // single mapping, and the first matching range is used.
                foreach (CMapChar CMapChar in TextFontCMapToUnicode.CMapChars)
                {
                    if (PdfText[i].Equals(CMapChar.Character))
                    {
                        PdfText[i] = CMapChar.UnicodeCharacter;
                        foundItem = true;
                        break;
                    }
                }
                if (!foundItem)
                {
                    foreach (CMapRange CMapRange in TextFontCMapToUnicode.CMapRanges)
                    {
                        int BeginRangeComparison = PdfText[i].CompareTo(CMapRange.BeginCharacter);
                        int EndRangeComparison = PdfText[i].CompareTo(CMapRange.EndCharacter);
                        if ((BeginRangeComparison >= 0 && EndRangeComparison <= 0))
                        {
                            // The code is shifted by the negated result of comparing the range's
                            // start code with its start Unicode value.
                            PdfText[i] = Convert.ToChar(Convert.ToInt32(PdfText[i]) + -CMapRange.BeginCharacter.CompareTo(CMapRange.BeginUnicodeCharacter));
                            break;
                        }
                    }
                }
            }
            returnText = new String(PdfText);
        }
        else if (TextFontCMapDifferences.CMapChars.Count > 0)
        {
            // Escaped parentheses from literal strings are unescaped before mapping. This is
            // needed because the escapes would otherwise be mapped as separate codes.
            PDFText = PDFText.Replace(@"\(", "(");
            PDFText = PDFText.Replace(@"\)", ")");
            if (TextType == "hex")
            {
                PDFText = new String(HexEncodedStringToCharArray(PDFText, 2));//vieno baito kodai
            }
            char[] DifferencesText = PDFText.ToCharArray();//kiekvienas simbolis keičiamas tik vieną kartą
            for (int i = 0; i <= DifferencesText.Length - 1; i++)
            {
                foreach (CMapChar CMapChar in TextFontCMapDifferences.CMapChars)
                {
                    if (DifferencesText[i].Equals(CMapChar.Character))
                    {
                        DifferencesText[i] = CMapChar.UnicodeCharacter;
                        break;
                    }
                }
            }
            PDFText = new String(DifferencesText);
            returnText = PDFText;
        }
        else
        {
            // With no table for the font, hex strings are read as one-byte codes and literal text
            // is returned as is.
            returnText = TextType == "hex" ? new String(HexEncodedStringToCharArray(PDFText, 2)) : PDFText;
        }
        // Line feeds are dropped, and a string that is a single space becomes empty.
        returnText = returnText.Replace("\n", "");
        if (returnText == " ")
        {
            returnText = "";
        }
        return returnText;
    }
    #endregion
    #region [ HEX to char Conversion ]
    /// <summary>
    /// Splits the hex digits into codes of KodoIlgis digits each. For example, "0041 0042" becomes
    /// two chars with a width of 4 and four chars with a width of 2.
    /// </summary>
    private static char[] HexEncodedStringToCharArray(string s, int KodoIlgis)
    {
        s = s.Replace(" ", "").Replace("\n", "").Replace("\r", "");
        // The parity check counts digits regardless of code width. A width-4 string of 6 digits
        // passes, and its last 2 digits are dropped by the division below.
        if ((s.Length & 1) == 1)
        {
            throw new FormatException("Odd string length when even string length is required.");
        }
        int n = s.Length / KodoIlgis;
        char[] chars = new char[n];
        for (int i = 0; i <= (n - 1); i++)
        {
            chars[i] = s.Substring(i * KodoIlgis, KodoIlgis).ToCharFromHEX();
        }
        return chars;
    }
    #endregion
}
