/*
 * Pulls readable text out of the page content streams of a PdfSharp document by scanning the raw
 * operator text with string searches. ExtractPDFTexts drives the work: for each page it looks up
 * per-font Unicode maps, cuts each BT…ET block into font runs with GetFontTextObjects, then pulls
 * the operands of Tj, TJ and ' operators with GetDecodedPDFFontTexts and GetOperatorText. The
 * decoded pieces of each run are joined into one string per run. AGL is a separate glyph-name
 * table loaded by Initialize_AGL and is not used by the methods here.
 */
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Content.Objects;
using PdfSharp.Pdf.IO;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Resources;


internal static partial class PdfManager
{
    /// <summary>
    /// Glyph name to Unicode value pairs; stays null until Initialize_AGL runs.
    /// </summary>
    private static List<CMapGlyph> AGL;

    /// <summary>
    /// Adobe Glyph List (glyphlist.txt šalia ZKada.dll, eilutes "pavadinimas;XXXX") i AGL
    /// </summary>
    private static void Initialize_AGL()
    {
        // The file path comes from ZKada.ZKadaDataSet.DuomenuFailas, so the file must exist there
        // or ReadAllLines throws.
        string failas = ZKada.ZKadaDataSet.DuomenuFailas("glyphlist.txt");
        // Lines starting with '#' are skipped, and only lines that split into exactly two fields
        // are kept, so a line with an extra ';' is dropped; fields are not trimmed.
        AGL = File.ReadAllLines(failas).Where(e => !e.StartsWith("#")).Select(e => e.Split(';')).Where(d => d.Length == 2)
            .Select(d => new CMapGlyph { GlyphName = d[0], UnicodeValue = d[1] }).ToList();
    }

    /// <summary>
    /// Create List of PdfFonts (Text Encoded) as Key - Value Pairs for Key = "/Fx" and Value = FontTextObject (Glyph_IDs in Hexadecimal Format)
    /// </summary>
    /// <param name="PDFTextObject"></param>
    /// <returns></returns>
    private static List<FontTextObject> GetFontTextObjects(string PDFTextObject)
    {
        // Each result pairs a font key such as "/F1" with all text after its Tf operator, up to
        // the next font switch.
        List<FontTextObject> allFontObject = new List<FontTextObject>();
        string tfOperator;
        int FontTextObjectStartIndex;
        // One line ending is chosen for the whole block: if any Tf uses CRLF, an LF-only Tf
        // elsewhere in the block is not found.
        if (PDFTextObject.Contains("Tf\r\n"))
        {
            tfOperator = "Tf\r\n";
        }
        else
        {
            tfOperator = "Tf\n";
        }

        // Start from Last Font Text Object
        while ((FontTextObjectStartIndex = PDFTextObject.LastIndexOf(tfOperator)) >= 0)
        {
            // Each pass takes the last remaining Tf, records it, then truncates the string before
            // its font key, so runs are gathered from the end back to the start.
            bool fontKeyFound = false;
            // Find the index of Font Referece Key by searching backword from Text Start Index
            for (int i = FontTextObjectStartIndex; i >= 0; i--)
            {
                // find first occurrence of "/" from Text Start Index
                int lastIndex = PDFTextObject.IndexOf("/", i, 1);
                // IndexOf with count 1 tests only the character at i, so this finds the nearest
                // '/' at or before the Tf. For "/F1 12 Tf\n(Hi) Tj\n" the Tf is at 7 and the '/'
                // at 0, giving key "/F1".
                if (lastIndex >= 0)
                {
                    // Find the  Font Reference Key
                    string fontkey = PDFTextObject.Substring(lastIndex, PDFTextObject.IndexOf(" ", lastIndex) - lastIndex);
                    // Get the Font Text
                    string strTextObject = PDFTextObject.Substring((FontTextObjectStartIndex + tfOperator.Length - 1), PDFTextObject.Length - (FontTextObjectStartIndex + tfOperator.Length - 1));
                    // No Need to find for Any More
                    FontTextObject fobj = default(FontTextObject);
                    // The stored text starts at the last character of the Tf operator, the '\n',
                    // because GetOperatorText finds string starts by searching for "\n(" and
                    // "\n[".
                    fobj.FontKey = fontkey;
                    fobj.TextObject = strTextObject;
                    allFontObject.Add(fobj);

                    // Truncate the text and Reapeat the process for Last Font Referece
                    PDFTextObject = PDFTextObject.Substring(0, lastIndex);
                    fontKeyFound = true;
                    break;
                }
            }
            // Stops when no '/' precedes the Tf or nothing is left; otherwise the same Tf would be
            // found again.
            if (!fontKeyFound || PDFTextObject.Length <= 0)
            {
                break;
            }
        }
        // Restores document order, since runs were collected last to first.
        allFontObject.Reverse();
        return allFontObject;
    }

    /// <summary>
    /// Returns one decoded string per text-showing operator in the run, in order. Each pass handles
    /// whichever of Tj, TJ or ' occurs first, then drops everything up to that operator.
    /// </summary>
    private static List<string> GetDecodedPDFFontTexts(string FontTextObject, CMapToUnicode FontCMapToUnicode, CMapDifferences FontCMapDifferences)
    {
        List<string> lstText = new List<string>();
        string showEachLineTextOperator;
        if (FontTextObject.Contains("Tj\r\n"))
        {
            showEachLineTextOperator = "Tj\r\n";
        }
        else
        {
            showEachLineTextOperator = "Tj\n";
        }

        string showAnyLineTextOperator;
        if (FontTextObject.Contains("TJ\r\n"))
        {
            showAnyLineTextOperator = "TJ\r\n";
        }
        else
        {
            showAnyLineTextOperator = "TJ\n";
        }

        string showLineandSpaceTextOperator;
        if (FontTextObject.Contains("'\r\n"))
        {
            showLineandSpaceTextOperator = "'\r\n";
        }
        else
        {
            showLineandSpaceTextOperator = "'\n";
        }

        int showEachLineTextOperatorIndex = -1;
        int showAnyLineTextOperatorIndex = -1;
        int showLineandSpaceTextOperatorIndex = -1;
        string PDFTextObject;

        // The loop ends when the remaining text is empty or an operator yields no text, so an
        // operand GetOperatorText cannot read also stops every later operator in the run.
        do
        {
            showEachLineTextOperatorIndex = FontTextObject.IndexOf(showEachLineTextOperator);
            showAnyLineTextOperatorIndex = FontTextObject.IndexOf(showAnyLineTextOperator);
            showLineandSpaceTextOperatorIndex = FontTextObject.IndexOf(showLineandSpaceTextOperator);

            PDFTextObject = "";
            string textType = "";

            // A missing operator has index -1, so each branch requires its own index to be
            // non-negative and smaller than every other index that was found.
            if ((showEachLineTextOperatorIndex < showAnyLineTextOperatorIndex | showAnyLineTextOperatorIndex == -1)
                & (showEachLineTextOperatorIndex < showLineandSpaceTextOperatorIndex | showLineandSpaceTextOperatorIndex == -1)
                & showEachLineTextOperatorIndex >= 0)
            {
                PDFTextObject = GetOperatorText(FontTextObject, showEachLineTextOperatorIndex, ref textType);
                // The cut keeps the operator's trailing '\n'. For "\n(A) Tj\n(B) Tj\n" the first
                // Tj is at 5, so the rest starts at 7 as "\n(B) Tj\n", ready for the next "\n("
                // search.
                FontTextObject = FontTextObject.Substring(showEachLineTextOperatorIndex + showEachLineTextOperator.Length - 1, FontTextObject.Length - showEachLineTextOperatorIndex - showEachLineTextOperator.Length + 1);
            }
            else if ((showAnyLineTextOperatorIndex < showLineandSpaceTextOperatorIndex | showLineandSpaceTextOperatorIndex == -1)
                & (showAnyLineTextOperatorIndex < showEachLineTextOperatorIndex | showEachLineTextOperatorIndex == -1)
                & showAnyLineTextOperatorIndex >= 0)
            {
                PDFTextObject = GetOperatorText(FontTextObject, showAnyLineTextOperatorIndex, ref textType);
                FontTextObject = FontTextObject.Substring((showAnyLineTextOperatorIndex + showAnyLineTextOperator.Length - 1), FontTextObject.Length - showAnyLineTextOperatorIndex - showAnyLineTextOperator.Length + 1);
            }
            else if ((showLineandSpaceTextOperatorIndex < showAnyLineTextOperatorIndex | showAnyLineTextOperatorIndex == -1)
                & (showLineandSpaceTextOperatorIndex < showEachLineTextOperatorIndex | showEachLineTextOperatorIndex == -1)
                & showLineandSpaceTextOperatorIndex >= 0)
            {
                PDFTextObject = GetOperatorText(FontTextObject, showLineandSpaceTextOperatorIndex, ref textType);
                FontTextObject = FontTextObject.Substring((showLineandSpaceTextOperatorIndex + showLineandSpaceTextOperator.Length - 1), FontTextObject.Length - showLineandSpaceTextOperatorIndex - showLineandSpaceTextOperator.Length + 1);
            }

            if (PDFTextObject.Length > 0)
            {
                // textType is set by GetOperatorText to "txt" or "hex" and tells GetUnicodeString
                // how to read the operand.
                string fonttext = GetUnicodeString(PDFTextObject, FontCMapToUnicode, FontCMapDifferences, textType);
                lstText.Add(fonttext);
            }
        }
        while (FontTextObject.Length > 0 & PDFTextObject.Length > 0);

        return lstText;
    }

    /// <summary>
    /// Reads the operand that ends just before an operator and sets TextType. It handles a literal
    /// "(…)", an array "[…]" and a hex "&lt;…&gt;" operand.
    /// </summary>
    private static string GetOperatorText(string FontTextObject, int OpertatorIndex, ref string TextType)
    {
        string pdfText = "";
        int StartIndex = -1;
        string searchstring = "";
        int EndIndex;
        bool textIndexDone = false;

        // Only the operator position and the two characters before it are checked, so the operand
        // must close within two characters, as in "(A) Tj" or "(A)Tj".
        for (EndIndex = OpertatorIndex; EndIndex >= OpertatorIndex - 2; EndIndex += -1)
        {
            switch (FontTextObject.Substring(EndIndex, 1))
            {
                case ")":
                    TextType = "txt";
                    searchstring = "\n(";
                    textIndexDone = true;
                    break;
                case "]":
                    TextType = "txt";
                    searchstring = "\n[";
                    textIndexDone = true;
                    break;
                case ">":
                    TextType = "hex";
                    searchstring = "<";
                    textIndexDone = true;
                    break;
            }
            if (textIndexDone)
                break;
        }

        // If no closing delimiter is found, an empty string is returned and the caller stops
        // decoding this run.
        if (textIndexDone)
        {
            // Searches backward for the opening text, which for literals and arrays must follow a
            // newline. For "\n(AB) Tj" the ')' is at 4, "\n(" is at 0, and the text is "AB".
            for (int i = EndIndex - 1; i >= 0; i--)
            {
                if (StartIndex < 0)
                {
                    StartIndex = FontTextObject.IndexOf(searchstring, i, searchstring.Length);
                }
                if (StartIndex >= 0)
                {
                    pdfText = FontTextObject.Substring(StartIndex + searchstring.Length, EndIndex - (searchstring.Length + StartIndex));

                    // In arrays, escaped ')' is kept so the element parsing below can still tell
                    // it from a closing parenthesis.
                    if (searchstring != "\n[")
                    {
                        pdfText = pdfText.Replace(@"\)", ")");
                    }
                    pdfText = pdfText.Replace(@"\(", "(");
                    // when decoded back the pdfText with control characters searching with similar unencoded string will fail hencewith handling backword slash
                    pdfText = pdfText.Replace(@"\\", @"\");
                    // Escapes are undone in sequence, so "\\" becomes "\" before "\n" and "\r"
                    // become real line breaks.
                    pdfText = pdfText.Replace(@"\n", "\n");
                    pdfText = pdfText.Replace(@"\r", "\r");

                    // Array operands keep only their parenthesised strings, each prefixed with
                    // '|', and drop kerning numbers. "(Hel) -20 (lo)" becomes "|Hel|lo".
                    if (searchstring == "\n[")
                    {
                        string tmppdfText = pdfText;
                        pdfText = "";
                        string strtxt = "";
                        while (true)
                        {
                            int startindex = tmppdfText.IndexOf("(");
                            if (startindex < 0)
                                break;
                            int endindex;
                            // The search for ')' starts two characters past '(', so one-character
                            // strings like "(A)" still close at the right place.
                            int searchfrom = startindex + 2;
                            while (true)
                            {
                                endindex = tmppdfText.IndexOf(")", searchfrom);
                                if (endindex <= 0)
                                {
                                    break;
                                }
                                else
                                {
                                    // A ')' preceded by a backslash is escaped: the backslash is
                                    // removed and the search goes on past it.
                                    if (tmppdfText.Substring(endindex - 1, 1) == @"\")
                                    {
                                        tmppdfText = tmppdfText.Remove(endindex - 1, 1);
                                        searchfrom = endindex;
                                    }
                                    else
                                        break;
                                }
                            }
                            if (endindex <= 0)
                                break;
                            // An empty element "()" or a missing closing parenthesis ends the
                            // array parsing and keeps the elements read so far.
                            strtxt = tmppdfText.Substring(startindex + 1, endindex - startindex - 1);
                            if (strtxt.Length > 0)
                            {
                                pdfText += @"|" + strtxt;
                                tmppdfText = tmppdfText.Substring(endindex + 1, tmppdfText.Length - endindex - 1);
                                if (tmppdfText.Length <= 0)
                                {
                                    break;
                                }
                            }
                            else
                                break;
                        }
                    }
                    break;
                }
            }
        }

        return pdfText;
    }

    /// <summary>
    /// Copy all strings in a PDF
    /// </summary>
    /// <param name="doc"></param>
    public static List<string> ExtractPDFTexts(PdfDocument doc)
    {
        // Returns one string per font run per BT…ET block, across all pages in order.
        List<string> PDFTexts = new List<string>();
        foreach (PdfPage page in doc.Pages)
        {
            Dictionary<string, CMapToUnicode> fonts = GetPDFPageFontsToUnicodeCMap(page);
            Dictionary<string, CMapDifferences> fontsdifferencescmap = GetPDFPageFontsDifferenceCMap(page);
            // page.Contents is cast to PdfArray, and each element's stream is read as text.
            for (int i = 0; i <= ((PdfArray)page.Contents).Elements.Count - 1; i++)
            {
                string pdfContentstream = ((PdfArray)page.Contents).Elements.GetDictionary(i).Stream.ToString();
                // Only text between BT and ET lines is examined; the pattern allows CRLF or LF
                // after each marker.
                foreach (string PDFTextObject in GetListOfStrings(pdfContentstream, @"BT\r?\n(.*?)ET\r?\n"))
                {
                    List<FontTextObject> fontTextObjects = GetFontTextObjects(PDFTextObject);
                    foreach (FontTextObject FontObject in fontTextObjects)
                    {
                        string key = FontObject.FontKey;
                        string FontTextObject = FontObject.TextObject;
                        // Fonts without a ToUnicode or Differences entry get empty maps, so
                        // decoding still runs for them.
                        CMapToUnicode tounicodecmap = new CMapToUnicode();
                        tounicodecmap.CMapChars = new List<CMapChar>();
                        tounicodecmap.CMapRanges = new List<CMapRange>();
                        CMapDifferences differencecmap = new CMapDifferences();
                        differencecmap.CMapChars = new List<CMapChar>();
                        if (fonts.ContainsKey(key))
                        {
                            tounicodecmap = fonts[key];
                        }
                        // Pieces are separated by a space only for fonts that have a Differences
                        // map; otherwise they are joined directly.
                        string Wordspliter = "";
                        if (fontsdifferencescmap.ContainsKey(key))
                        {
                            differencecmap = fontsdifferencescmap[key];
                            Wordspliter = " ";
                        }
                        List<string> decodedStrings = GetDecodedPDFFontTexts(FontTextObject, tounicodecmap, differencecmap);
                        string strtxt = "";
                        int j = 0;
                        foreach (string decodedString in decodedStrings)
                        {
                            string str = decodedString;
                            // Replace runs once, so four spaces become two, not one.
                            if (str.Contains("  "))
                                str = str.Replace("  ", " ");
                            j++;
                            // The first piece starts the text; later pieces are joined with no
                            // separator after text ending in "LT-".
                            if (j == 1)
                                strtxt = str;
                            else if (strtxt.EndsWith("LT-"))
                                strtxt += str;
                            else
                                strtxt += Wordspliter + str;
                        }
                        // Runs that decode to nothing are left out of the result.
                        if (strtxt.Length > 0)
                            PDFTexts.Add(strtxt);
                    }
                }
            }
        }

        return PDFTexts;
    }
}
