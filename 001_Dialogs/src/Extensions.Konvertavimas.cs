/*
 * Extension methods that turn Lithuanian registry text and CAD geometry into the forms the rest of
 * the program uses. The string helpers rewrite place-name endings by suffix rules and pull street,
 * house, flat, village, share fraction, unique number and cadastral number out of free text. The
 * number helpers read numbers with either ',' or '.' as the decimal mark and print them with
 * InvariantCulture. The geometry helpers convert planar coordinates to latitude and longitude.
 * They also move polygons between AutoCAD polylines and hatches and ClipperLib integer paths and
 * PolyTrees, scaling by a multiplier that defaults to 100000 and must match on both sides.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using ClipperLib;
using System;
using System.Collections.Generic;
using System.Linq;


namespace ZKada
{
    public static partial class Extensions
    {
        /// <summary>
        /// Returns the inflected form of a place name: a fixed table of compound names is tried
        /// first, then the ending is matched on its last three, two and then one characters, and
        /// the first matching rule replaces it. For example "Kaunas" ends in "as" and gives
        /// "Kauno", and "Šiauliai" ends in "ai" and gives "Šiaulių". Names shorter than three
        /// characters come back unchanged, and a name that matches no rule at any level returns "".
        /// </summary>
        public static string ToKilmininkas(this string tekstas)
        {
            string Kilmininkas = "";

            switch (tekstas)
            {
                case "Naujoji Akmenė":
                    Kilmininkas = "Naujosios Akmenės"; break;
                case "Senoji Varėna":
                    Kilmininkas = "Senosios Varėnos"; break;
                case "Didžioji Riešė":
                    Kilmininkas = "Didžiosios Riešės"; break;
                case "Didžiosios Kabiškės":
                    Kilmininkas = "Didžiųjų Kabiškių"; break;
                case "Didieji Lygainiai":
                    Kilmininkas = "Didžiųjų Lygainių"; break;
                case "Naujasis Daugėliškis":
                    Kilmininkas = "Naujojo Daugėliškio"; break;
                case "Naujoji Kietaviškė":
                    Kilmininkas = "Naujosios Kietaviškės"; break;
                case "Senoji Radiškė":
                    Kilmininkas = "Senosios Radiškės"; break;
                case "Senoji Įpiltis":
                    Kilmininkas = "Senosios Įpilties"; break;
                case "Naujoji Ūta":
                    Kilmininkas = "Naujosios Ūtos"; break;
                case "Tyrulių pelkės":
                    Kilmininkas = tekstas; break;                    
                case "Senieji Trakai":
                    Kilmininkas = "Senųjų Trakų"; break;
                case "Žarėnai-Latveliai":
                    Kilmininkas = "Žarėnų-Latvelių"; break;
                default:
                    // Without this guard the three-character Substring below would throw on short
                    // input.
                    if (tekstas.Length < 3) { Kilmininkas = tekstas; break; }//per trumpas pavadinimas
                    string SubString = tekstas.Substring(tekstas.Length - 3, 3);
                    string MainString = tekstas.Substring(0, tekstas.Length - 3);
                    switch (SubString)
                    {
                        case "tis":
                            Kilmininkas = MainString + "čio"; break;
                        case "nys":
                            Kilmininkas = MainString + "nių"; break;
                        case "jys":
                            Kilmininkas = MainString + "jo"; break;
                        case "dis":
                            Kilmininkas = MainString + "džio"; break;
                        case "dys":
                            Kilmininkas = MainString + "džio"; break;
                        default:
                            // The three-letter endings are tried before the two-letter ones, so
                            // "tis" wins over "is" and "dys" over "ys".
                            SubString = tekstas.Substring(tekstas.Length - 2, 2);
                            MainString = tekstas.Substring(0, tekstas.Length - 2);
                            switch (SubString)
                            {
                                case "us":
                                    Kilmininkas = MainString + "aus"; break;
                                case "as":
                                    Kilmininkas = MainString + "o"; break;
                                case "ai":
                                    Kilmininkas = MainString + "ų"; break;
                                case "ės":
                                    Kilmininkas = MainString + "ių"; break;
                                case "ji":
                                    Kilmininkas = MainString + "sios"; break;                                
                                case "is":
                                    Kilmininkas = MainString + "io"; break;
                                case "os":
                                    Kilmininkas = MainString + "ų"; break;
                                case "io":
                                    Kilmininkas = tekstas; break;
                                case "ys":
                                    Kilmininkas = MainString + "io"; break;
                                default:
                                    // A different variable from SubString and MainString above,
                                    // holding the one-character tail.
                                    string Substring = tekstas.Substring(tekstas.Length - 1, 1);
                                    string Mainstring = tekstas.Substring(0, tekstas.Length - 1);
                                    switch (Substring)
                                    {
                                        case "ė":
                                            Kilmininkas = Mainstring + "ės"; break;
                                        case "a":
                                            Kilmininkas = Mainstring + "os"; break;
                                    }
                                    break;
                            }
                            break;                         
                    }
                    break;
            }

            return Kilmininkas;            
        }        
        /// <summary>
        /// Upper-cases only the first character with the current culture, leaving the rest as is;
        /// "vilnius" gives "Vilnius", and null or "" gives "".
        /// </summary>
        public static string FirstCharToUpper(this string input)
        {
            if (String.IsNullOrEmpty(input))
                return string.Empty;
            return input[0].ToString().ToUpper() + input.Substring(1);
        }
        /// <summary>
        /// Splits an owner line into its name part and the text after the separator, trying ", a.k.
        /// " before ", gim. ". A line that contains the marker but not the full comma-space
        /// separator comes back as one element. A line with neither marker gives an empty list.
        /// </summary>
        public static List<string> SplitPavadinimas_Kodas(this string savininkoEilute)
        {
            List<string> Split = new List<string> { };
            if (savininkoEilute.Contains("a.k."))
            {
                string[] split = new string[] { ", a.k. " }; Split = savininkoEilute.Split(split, StringSplitOptions.RemoveEmptyEntries).ToList();
            }
            else if (savininkoEilute.Contains("gim."))
            {
                string[] split = new string[] { ", gim. " }; Split =  savininkoEilute.Split(split, StringSplitOptions.RemoveEmptyEntries).ToList();
            }            

            return Split;
        }
        /// <summary>
        /// Splits on '-' into house and flat, so "12A-5" gives "12A" and "5" and "7" gives "7" and
        /// "". Pieces after a second '-' are dropped.
        /// </summary>
        public static void GetNamasButas(this string namasButasEilute, out string namas, out string butas)
        {
          string[] splits = namasButasEilute.Split('-'); 
          namas = splits[0];
          if (splits.Length > 1) butas = splits[1];
          else butas = "";          
        }
        /// <summary>
        /// Finds the first entry of MyConstants.GatviuSantrumpos that occurs in the line at an
        /// index above 0; a match at the very start is ignored. List order decides which
        /// abbreviation wins. The street is everything up to and including the first '.' at or
        /// after that match. The text from two characters past the dot, which skips the dot and one
        /// separator, goes to GetNamasButas. With no match, all three outputs stay "".
        /// </summary>
        public static void GetGatveNamasButas(this string gatveNamasButasEilute, out string gatve, out string namas, out string butas)
        {
            gatve = ""; namas = ""; butas = "";
            foreach (string Gatvesantrump in MyConstants.GatviuSantrumpos)
            {
                // IndexOf(string) here is culture-sensitive.
                int GatvesStart = gatveNamasButasEilute.IndexOf(Gatvesantrump);
                if (GatvesStart > 0)
                {
                    int Length = gatveNamasButasEilute.Length;//0 based
                    int DotIndx = gatveNamasButasEilute.IndexOf('.', GatvesStart);
                    gatve = gatveNamasButasEilute.Substring(0, DotIndx + 1);
                    // The length Length - DotIndx - 2 takes exactly the rest of the string after
                    // the skipped separator.
                    GetNamasButas(gatveNamasButasEilute.Substring(DotIndx + 2, Length - DotIndx - 2), out namas, out butas);
                    break;                    
                }
            }
        }
        /// <summary>
        /// Like GetGatveNamasButas, but a place name may follow the house number. After the street
        /// abbreviation's dot, the first space found from two characters on ends the house part.
        /// The first capital letter after that space starts the village or town. Everything before
        /// it, minus the one separator character, is parsed by GetGatveNamasButas, which searches
        /// for the abbreviation again.
        /// </summary>
        public static void GetGatveNamasButasKaimasMiestelis(this string gatveNamasButasKaimasMiestelisEilute, out string gatve, out string namas, out string butas, out string kaimasMiestelis)
        {
            gatve = ""; namas = ""; butas = ""; kaimasMiestelis = "";
            foreach (string Gatvesantrump in MyConstants.GatviuSantrumpos)
            {
                int GatvesStart = gatveNamasButasKaimasMiestelisEilute.IndexOf(Gatvesantrump);
                if (GatvesStart > 0)
                {
                    int Length = gatveNamasButasKaimasMiestelisEilute.Length;//0 based
                    int NamoPabaiga = gatveNamasButasKaimasMiestelisEilute.IndexOf(' ', gatveNamasButasKaimasMiestelisEilute.IndexOf('.', GatvesStart) + 2);//namo numeris gali būti su raide, pvz. 5A
                    // When no space follows the house number, the search starts at Length, and
                    // GetFirstIndexOfUpperCase then returns -1.
                    int CapitalLetterIndex = GetFirstIndexOfUpperCase(gatveNamasButasKaimasMiestelisEilute, NamoPabaiga < 0 ? Length : NamoPabaiga);                    
                    // With no place name, the whole line is parsed as street, house and flat, and
                    // kaimasMiestelis stays "".
                    if (CapitalLetterIndex < 0) { GetGatveNamasButas(gatveNamasButasKaimasMiestelisEilute, out gatve, out namas, out butas); break; }//nėra kaimo ar miestelio
                    GetGatveNamasButas(gatveNamasButasKaimasMiestelisEilute.Substring(0, CapitalLetterIndex - 1), out gatve, out namas, out butas);
                    kaimasMiestelis = gatveNamasButasKaimasMiestelisEilute.Substring(CapitalLetterIndex, Length - CapitalLetterIndex);
                    break;
                }
            }
        }
        /// <summary>
        /// Collects every start index of value, including overlapping ones, because the next search
        /// begins one character after the last hit; "aaaa" with "aa" gives 0, 1 and 2.
        /// </summary>
        public static List<int> GetIndexes(this string text, string value)
        {
            List<int> indexes = new List<int>();
            for (int index = text.IndexOf(value); index > -1; index = text.IndexOf(value, index + 1))
            {
                indexes.Add(index);
            }
            return indexes;
        }
        /// <summary>
        /// Returns the index of the first upper-case letter at or after startIndex, or -1 when
        /// there is none or startIndex is at or past the end.
        /// </summary>
        public static int GetFirstIndexOfUpperCase(this string text, int startIndex)
        {
            int FirstIndexOfUpperCase = -1;
            char[] allChars = text.ToCharArray();
            if (allChars.Length > startIndex)
            {
                for (int i = startIndex; i < allChars.Length; i++)
                {
                    if (Char.IsUpper(allChars[i]))
                    {
                        FirstIndexOfUpperCase = i; break;
                    }
                }
            }
            return FirstIndexOfUpperCase;
        }
        /// <summary>
        /// Returns the index of the first pair of adjacent upper-case letters at or after
        /// startIndex whose two-character text is not in exeptionTexts, or -1. Because i must stay
        /// below Length - 2, a pair whose second letter is the last character is never reported.
        /// For "abCDe" with no exceptions the result is 2, but for "abcDE" it is -1.
        /// </summary>
        public static int GetFirstIndexOfDoubleUpperCase(this string text, int startIndex,  List<string> exeptionTexts)
        {
            int FirstIndexOfUpperCase = -1;
            char[] allChars = text.ToCharArray();
            if (allChars.Length > startIndex)
            {
                for (int i = startIndex; i < allChars.Length - 1; i++)
                {                    
                    if (Char.IsUpper(allChars[i]) && i < allChars.Length - 2 && Char.IsUpper(allChars[i+1]))//i < Length - 2 kad nuo eilutes galo patikrintu nuo -3
                    {                              
                        string DoubleUpper = new String(new Char[] { allChars[i], allChars[i+1] });
                        if (!exeptionTexts.Contains(DoubleUpper))
                        {                            
                            FirstIndexOfUpperCase = i; break;
                        }                        
                    }
                }
            }
            return FirstIndexOfUpperCase;
        }
        /// <summary>
        /// Reads the first "digits/digits" fraction in the text as a share, so "1/3 dalis" gives
        /// about 0.333. The result is 1 when no fraction is present. A zero denominator yields an
        /// infinite or NaN double, not an exception.
        /// </summary>
        public static double GetDaiktoDalis(this string EiluteDaiktas)
        {
            double Dalis = 1;         
            //Get Fractional plot size                   
            System.Text.RegularExpressions.Regex Regex = new System.Text.RegularExpressions.Regex(@"(\d+/\d+)");
            System.Text.RegularExpressions.Match match = Regex.Match(EiluteDaiktas);
            if (match.Success)
            {
                var numbers = match.Value.Split('/');
                if (numbers.Length == 2 && numbers[0].IsNumeric() && numbers[1].IsNumeric())
                {
                    bool success;
                    double Skaitiklis = numbers[0].ToMyDouble(out success);
                    double Vardiklis = numbers[1].ToMyDouble(out success);
                    Dalis = Skaitiklis / Vardiklis;
                }
            }
            return Dalis;            
        }
        /// <summary>
        /// Returns the first group in the text shaped like dddd-dddd-dddd, or "" when there is
        /// none.
        /// </summary>
        public static string GetUnikalusNr(this string EiluteDaiktas)
        {
            string UnikalusNr = "";
            //Get Unikalus Nr            
            System.Text.RegularExpressions.Regex Regex = new System.Text.RegularExpressions.Regex(@"(\d{4}-\d{4}-\d{4})");
            System.Text.RegularExpressions.Match match = Regex.Match(EiluteDaiktas);
            if (match.Success)
            {
                UnikalusNr = match.Value;
            }
            
            return UnikalusNr;
        }
        /// <summary>
        /// Joins the items with '|', writing an empty item as a pair of Lithuanian quotation marks
        /// so it stays visible. ["a", "", "b"] gives "a|„“|b", and an empty list gives "".
        /// </summary>
        public static string GetString(this List<string> ListString)
        {
            string outstring = "";
            for (int i = 0; i < ListString.Count; i++)
            {
                string FeatureAttributeValue = ListString[i];
                if (FeatureAttributeValue.Length == 0)
                {
                    FeatureAttributeValue = "„" + FeatureAttributeValue + "“";
                }
                if (i == 0)
                {
                    outstring = FeatureAttributeValue;
                }
                else outstring = outstring + "|" + FeatureAttributeValue;
            }
            return outstring;
        }
        /// <summary>
        /// Pulls a number out of surrounding text and reformats it. Commas become dots, then
        /// everything before the first digit is cut off. Characters are then removed from the end
        /// until what is left parses, and that value is printed with afterDecimal decimals. "apie
        /// 12,5 m2" becomes "12.5 m2", then "12.5 " fails because trailing white space is not
        /// allowed, and "12.5" parses to "12.50". Text with no digit ends up as "".
        /// </summary>
        public static string NumberAsStringFormString(this string txt, int afterDecimal = 2)
        {         
            string outtxt = txt.Replace(',', '.');
            int textLenght = outtxt.Length;
            for (int i = 0; i <= textLenght - 1; i++)
            {
                int Skaicius;
                string DabartinisKaract = outtxt.Substring(i, 1);
                bool IsSkaicius = int.TryParse(DabartinisKaract, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out Skaicius);
                if (IsSkaicius)
                {
                    // Any sign before the first digit is cut off here, so "-3" comes out as
                    // "3.00".
                    outtxt = outtxt.Substring(i, textLenght - i);
                    break;
                }
            }
            textLenght = outtxt.Length;
            for (int i = 0; i <= textLenght; i++)
            {
                // textLenght stays at the trimmed length, so each pass removes one more character
                // than the last. The final pass tries "".
                outtxt = outtxt.Substring(0, textLenght - i);
                double Skaicius;
                bool IsSkaicius = double.TryParse(outtxt, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out Skaicius);
                if (IsSkaicius)
                {
                    outtxt = Skaicius.AsString(afterDecimal);
                    break;
                }
            }            
            return outtxt;
        }
        /// <summary>
        /// Treats ',' and '.' alike as the decimal mark. Only a leading sign and a decimal point
        /// are allowed, with no spaces, thousands separators or exponent. On failure it returns 0
        /// with succeded false.
        /// </summary>
        public static double ToMyDouble(this string txt, out bool succeded)
        {
            txt = txt.Replace(',', '.');            
            succeded = double.TryParse(txt, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint,  System.Globalization.CultureInfo.InvariantCulture, out double Skaicius);
            return Skaicius;
        }
        public static int ToMyInteger(this string txt, out bool succeded)
        {
            // NumberStyles.None accepts plain digits only, so "-5", " 5" and "5.0" all fail and
            // return 0.
            succeded = int.TryParse(txt, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out int Skaicius);
            return Skaicius;
        }
        public static double Fix(this double value)
        {
            // Drops the fraction toward zero: 2.7 gives 2 and -2.7 gives -2.
            return Math.Truncate(value);
        }
        public static string AsString(this double value, int digitsAfterDecimal = 2)
        {
            // Fixed-point text with a '.' decimal mark whatever the current culture; 3.14159 with
            // 2 digits gives "3.14".
            return value.ToString("F" + digitsAfterDecimal, System.Globalization.CultureInfo.InvariantCulture);
        }
        public static bool IsNumeric(this string value)
        {
            // Uses the same parsing as ToMyDouble, so "1,5" counts as numeric and "1 000" does
            // not.
            bool Numeric = false;            
            value.ToMyDouble(out Numeric);
            return Numeric;
        }
        private static string FC_DictName = "ESRI_FEATURES";
        private static string FC_Attr = "ESRI_ATTRIBUTES";
        private static string PRJ_RecordName = "ESRI_PRJ";
        /// <summary>
        /// Cuts the string into pieces of chunkSize; the last piece holds the remainder, so
        /// "abcdefg" with 3 gives "abc", "def" and "g". An empty string gives an empty list.
        /// </summary>
        public static List<string> SplitByChunkSize(this string str, int chunkSize)
        {
            List<string> StringsList = new List<string>();
            int lenth = str.Length;
            for (int i = 0; i < lenth; i += chunkSize)
            {
                if (i + chunkSize > lenth)
                {
                    chunkSize = lenth - i;
                }
                StringsList.Add(str.Substring(i, chunkSize));
            }
            return StringsList;
        }
        /// <summary>
        /// Normalises a cadastral number to the form AAAA/BBBB:CCCC. When both '/' and ':' appear
        /// after the first character, numeric parts shorter than four characters are zero-padded:
        /// "4400/12:3" gives "4400/0012:0003". Eight bare characters get ":0000" appended after the
        /// split, and twelve are split 4/4:4. Any other input is returned as is.
        /// </summary>
        public static string ToKadastroNr(this string n)
          {
              //KADASTRO NR  TIPAS-> SAVIVALDYBES KODAS-> EILES NUMERIS->SKLYPO NUMERIS

              string KadastroNr = n;
              int IndexRait = n.IndexOf("/");
              int IndexDvitaskis = n.IndexOf(":");
              if (IndexRait > 0 && IndexDvitaskis > 0)
              {
                  string FirstPart = n.Substring(0, IndexRait);

                  string Sklypas = n.Substring(IndexDvitaskis + 1, n.Length - IndexDvitaskis - 1);
                  if (Sklypas.Length < 4 && Sklypas.IsNumeric())//Kad 284307010011 nesukrepsintu
                  {                     
                      int Number = Sklypas.ToMyInteger(out bool succeded);
                      // "D4" pads with leading zeros to four digits, so 3 becomes "0003"; longer
                      // parts are left alone by the length check above.
                      Sklypas = Number.ToString("D4");
                  }

                  string Blokas = n.Substring(IndexRait + 1, IndexDvitaskis - IndexRait - 1);
                  if (Blokas.Length < 4 && Blokas.IsNumeric())//Kad 284307010011 nesukrepsintu
                  {
                      int Number = Blokas.ToMyInteger(out bool succeded);
                      Blokas = Number.ToString("D4");
                  }

                  KadastroNr = FirstPart + '/' + Blokas + ':' + Sklypas;
              }
              else if (n.Length == 8)
              {
                  KadastroNr = n.Substring(0, 4) + '/' + n.Substring(4, 4) + ":0000";//Kad ir 00221111 nesukrepsintu
              }
              else if (n.Length == 12)
              {
                  KadastroNr = n.Substring(0, 4) + '/' + n.Substring(4, 4) + ':' + n.Substring(n.Length - 4, 4);//Kad ir 00221111 nesukrepsintu
              }
              return KadastroNr;
          }
        /// <summary>
        /// Inserts dashes into a 12-character numeric string, so "123412341234" gives
        /// "1234-1234-1234"; any other input comes back unchanged.
        /// </summary>
        public static string ToUnikalusNr(this string n)
        {
            string UnikalusNr = n;
            if (n.Length == 12 && n.IsNumeric())
            {
                string FirstPart = n.Substring(0, 4);
                string SecondPart = n.Substring(4, 4);
                string ThirdPart = n.Substring(8, 4);
                UnikalusNr = FirstPart + '-' + SecondPart + '-' + ThirdPart;
            }
            return UnikalusNr;
        }
        /// <summary>
        /// Parses hexadecimal text as a character code, so "0041" gives 'A'. Text that is not
        /// hexadecimal makes int.Parse throw.
        /// </summary>
        public static char ToCharFromHEX(this string hex)
        {
            return (char)int.Parse(hex, System.Globalization.NumberStyles.HexNumber);
        }
        /// <summary>
        /// Converts square metres to hectares as text with four decimals: 25000 gives "2.5000", and
        /// zero or negative gives "".
        /// </summary>
        public static string KvmToHA(this int plotasKvm)
        {
            string Hectares = "";
            if (plotasKvm > 0) Hectares = (plotasKvm/10000.0).AsString(4);       
            
            return Hectares;
        }
        /// <summary>
        /// Same as the int overload, but the text is parsed with ToMyDouble first; text that does
        /// not parse reads as 0 and gives "".
        /// </summary>
        public static string KvmToHA(this string kvm)
        {
            string Hectares = "";
            if (kvm.Length > 0)
            {
                bool isNumeric;
                double plotasKvm = kvm.ToMyDouble(out isNumeric);
                if (plotasKvm > 0)
                {
                    plotasKvm = plotasKvm / 10000.0;
                    Hectares = plotasKvm.AsString(4);
                }
            }
            return Hectares;
        }
        /// <summary>
        /// Returns hectares as a number, with 0 for zero or negative input.
        /// </summary>
        public static double KvmToHA(this double kvm)
        {
            double Hectares = 0;
            if (kvm > 0)
            {                
                Hectares = (kvm / 10000.0);
            }
            return Hectares;
        }
        /// <summary>
        /// Parses hectares and returns square metres rounded to an integer, so "1,25" gives 12500.
        /// Unparseable, zero or negative input gives 0.
        /// </summary>
        public static int HaToKvm(this string HA)
        {
            int plotasKvm = 0;
            if (HA.Length > 0)
            {
                bool isNumeric;
                double Hectares = HA.ToMyDouble(out isNumeric);
                if (Hectares > 0)
                {
                    Hectares = Hectares * 10000.0;                    
                    plotasKvm = (int)Math.Round(Hectares);
                }
            }
            return plotasKvm;
        }
        /// <summary>
        /// Builds initials from each space-separated word: "Ab Cd" gives "A. C.". Repeated spaces
        /// are skipped, and "" gives "".
        /// </summary>
        public static string ToInicialai(this string vardasPavarde)
        {
            string inicialai = "";
            string[] splits = vardasPavarde.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < splits.Length; i++)
            {
                if (i == 0) inicialai = splits[i].Substring(0, 1) + '.';
                else inicialai = inicialai + ' ' + splits[i].Substring(0, 1) + '.';
            }
            return inicialai;
        }
        public static double ConvertDegreesToRadians(this double degrees)
        {
            return (Math.PI / 180) * degrees;
        }
        public static double ConvertRadiansToDegrees(this double radians)
        {
            return (180 / Math.PI) * radians;
        }
        /// <summary>
        /// Inverse Transverse Mercator on an ellipsoid with semi-major axis 6378137 and flattening
        /// 0.0033528106647474805. It uses scale factor m0 = 0.9998, a false easting of 500000 on
        /// xy[0] and a central meridian of 24 degrees. xy[1] is the northing from the equator. The
        /// result is [latitude, longitude] in degrees.
        /// </summary>
        public static double[] ConvertLKS94ToWGS84(this double[] xy)
        {
            double[] lativ = new double[2];
            double PI = Math.PI;
            double X = xy[0]; double Y = xy[1];
            int Hemisp = 1;//1 N, -1 S          
            double m0 = 0.9998;
            double a_rad = 6378137;
            double f_rad = 0.0033528106647474805;
            double b_rad = a_rad * (1 - f_rad);
            double e_rad = Math.Sqrt((a_rad * a_rad - b_rad * b_rad) / (a_rad * a_rad));
            double et_rad = Math.Sqrt((a_rad * a_rad - b_rad * b_rad) / (b_rad * b_rad));
            double n_rad = (a_rad - b_rad) / (a_rad + b_rad);
            // Meridian arc length per degree, in the series form in n; it is used just below to
            // turn the northing into a first latitude estimate.
            double m1_rad = a_rad * (1 - n_rad) * (1 - n_rad * n_rad) * (1 + 9.0 / 4 * n_rad * n_rad + 225.0 / 64 * Math.Pow(n_rad, 4)) * (PI / 180);
            double M_rad = (Y - 0) * Hemisp;
            double X_rad = (X - 500000) * Hemisp;

            double lat_rad = (M_rad / m0) * PI / (180 * m1_rad);
            // Footpoint latitude: the rectifying latitude corrected by the sine series in n.
            lat_rad = lat_rad + (3 * n_rad / 2 - 27 * Math.Pow(n_rad, 3) / 32) * Math.Sin(2 * lat_rad) + (21 * n_rad * n_rad / 16 - 55 * Math.Pow(n_rad, 4) / 32) * Math.Sin(4 * lat_rad) + 151 * Math.Pow(n_rad, 3) / 96 * Math.Sin(6 * lat_rad) + 1097 * Math.Pow(n_rad, 4) / 512 * Math.Sin(8 * lat_rad);
            double RM_rad = a_rad * (1 - e_rad * e_rad) / Math.Pow((1 - e_rad * e_rad * Math.Sin(lat_rad) * Math.Sin(lat_rad)), 1.5);
            double RN_rad = a_rad / Math.Sqrt(1 - e_rad * e_rad * Math.Sin(lat_rad) * Math.Sin(lat_rad));
            double eta2_rad = RN_rad / RM_rad;
            double tan = Math.Tan(lat_rad);
            // X is reused from here on as the easting divided by m0 times the prime vertical
            // radius; the series terms below are powers of this ratio.
            X = X_rad / (m0 * RN_rad);

            double lati = tan / (m0 * RM_rad) * (X_rad * X / 2);
            double lati2 = tan / (m0 * RM_rad) * (X_rad * Math.Pow(X, 3) / 24) * (-4 * eta2_rad * eta2_rad + 9 * eta2_rad * (1 - tan * tan) + 12 * tan * tan);
            double lati3 = tan / (m0 * RM_rad) * (X_rad * Math.Pow(X, 5) / 720) * (8 * Math.Pow(eta2_rad, 4) * (11 - 24 * tan * tan) - 12 * Math.Pow(eta2_rad, 3) * (21 - 71 * tan * tan) + 15 * eta2_rad * eta2_rad * (15 - 98 * tan * tan + 15 * Math.Pow(tan, 4)) + 180 * eta2_rad * (5 * tan * tan - 3 * Math.Pow(tan, 4)) + 360 * Math.Pow(tan, 4));
            double lati4 = tan / (m0 * RM_rad) * (X_rad * Math.Pow(X, 7) / 40320) * (1385 + 3633 * tan * tan + 4095 * Math.Pow(tan, 4) + 1575 * Math.Pow(tan, 6));
            // The latitude series subtracts alternating corrections in powers of X from the
            // footpoint latitude.
            double Lati = ConvertRadiansToDegrees(lat_rad - lati + lati2 - lati3 + lati4);


            double sec = 1 / Math.Cos(lat_rad);
            double lon = X * sec;
            double lon2 = Math.Pow(X, 3) / 6 * sec * (eta2_rad + 2 * tan * tan);
            double lon3 = Math.Pow(X, 5) / 120 * sec * (-4 * Math.Pow(eta2_rad, 3) * (1 - 6 * tan * tan) + eta2_rad * eta2_rad * (9 - 68 * tan * tan) + 72 * eta2_rad * tan * tan + 24 * Math.Pow(tan, 4));
            double lon4 = Math.Pow(X, 7) / 5040 * sec * (61 + 662 * tan * tan + 1320 * Math.Pow(tan, 4) + 720 * Math.Pow(tan, 6));

            // The longitude series gives the offset from the central meridian in radians, to which
            // 24 degrees is added.
            double lon_rad = lon - lon2 + lon3 - lon4 + ConvertDegreesToRadians(24);
            double Long = ConvertRadiansToDegrees(lon_rad);
            lativ[0] = Lati; lativ[1] = Long;
            return lativ;
        }
        /// <summary>
        /// Sums the areas of every outer polyline minus its inner polylines, rounding each
        /// polyline's area to a whole number before it is added or taken away. It also counts all
        /// inner polylines. The transaction must be open, and every id must refer to a Polyline or
        /// the cast throws. An empty list gives 0 and 0.
        /// </summary>
        public static void GetPolylinesPolygonsInfo(this List<PolylinesPolygon> PolylinesPolygons , Transaction acTrans, out int Area, out int InnerCount)
        {
            Area = 0; InnerCount = 0;
            if (PolylinesPolygons.Count > 0)
            {                
                foreach (PolylinesPolygon polylinesPolygon in PolylinesPolygons)
                {
                    Polyline Outer = (Polyline)acTrans.GetObject(polylinesPolygon.OuterPolyline, OpenMode.ForRead);
                    Area = Area + (int)Math.Round(Outer.Area, 0);
                    if (polylinesPolygon.InnerPolylines.Count > 0)
                    {
                        foreach (ObjectId innerPolWid in polylinesPolygon.InnerPolylines)
                        {
                            Polyline Inner = (Polyline)acTrans.GetObject(innerPolWid, OpenMode.ForRead);
                            Area = Area - (int)Math.Round(Inner.Area, 0);
                            InnerCount++;
                        }

                    }
                }
            }           
            
        }
        /// <summary>
        /// Converts one polygon with holes to Clipper paths, outer first. The outer is reversed if
        /// needed so Clipper.Orientation is true, and each hole so it is false, which is the
        /// winding Clipper expects for outers and holes. An invalid outer id gives an empty list.
        /// </summary>
        public static List<List<IntPoint>> ToClippPaths(this PolylinesPolygon PolPolyg, Transaction acTrans)
        {
            List<List<IntPoint>> ClippPaths = new List<List<IntPoint>>();            
            if (PolPolyg.OuterPolyline.IsValid)
            {                
                List<IntPoint> ExternalClippPath = ((Polyline)acTrans.GetObject(PolPolyg.OuterPolyline, OpenMode.ForRead)).ToClippPath();
                if (!Clipper.Orientation(ExternalClippPath))
                {
                    ExternalClippPath.Reverse();
                }
                ClippPaths.Add(ExternalClippPath);
                foreach (ObjectId InnerPol in PolPolyg.InnerPolylines)
                {
                    List<IntPoint> InternalClippPath = ((Polyline)acTrans.GetObject(InnerPol, OpenMode.ForRead)).ToClippPath();                    
                    if (Clipper.Orientation(InternalClippPath))
                    {
                        InternalClippPath.Reverse();
                    }
                    ClippPaths.Add(InternalClippPath);
                }

            }
            return ClippPaths;
        }

        /// <summary>
        /// Scales integer Clipper coordinates back to drawing units. The multiplier must be the one
        /// used when the coordinates were scaled up; with the default, IntPoint(150000, 250000)
        /// becomes (1.5, 2.5).
        /// </summary>
        public static Point2d ToPoint2d(this IntPoint intp, long DoubleToLongMultiplier = 100000)
        {
            return new Point2d((double)intp.X / DoubleToLongMultiplier, (double)intp.Y / DoubleToLongMultiplier);
        }
        /// <summary>
        /// Clipper.PointInPolygon returns 0 outside, 1 inside and -1 on the boundary, so a point on
        /// an edge counts as inside here.
        /// </summary>
        public static bool IsInClipperPolygon(this IntPoint intp, List<IntPoint> ClippPath)
        {
            bool IsIn = false;
            if (Clipper.PointInPolygon(intp, ClippPath) != 0)
            {
                IsIn = true;
            }
            return IsIn;
        }
        /// <summary>
        /// True when every vertex of the inner path is inside or on the outer path; only vertices
        /// are tested, not edges. An empty inner path gives true.
        /// </summary>
        public static bool IsInClipperPolygon(this List<IntPoint> internalClippPath, List<IntPoint> externalClippPath)
        {
            foreach (IntPoint intp in internalClippPath)
            {
                if (!intp.IsInClipperPolygon(externalClippPath)) return false;
            }
            return true;
        }
        /// <summary>
        /// Builds a new polyline in memory with zero bulge and width, converting with the default
        /// multiplier. It is not added to any database here, and Closed is not set.
        /// </summary>
        public static Polyline ToPolyline(this List<IntPoint> ClippPath)
        {
            Polyline Poliline = new Polyline();
            for (int i = 0; i < ClippPath.Count; i++)
            {
                Poliline.AddVertexAt(i, ClippPath[i].ToPoint2d(), 0, 0, 0);
            }
            return Poliline;
        }
        /// <summary>
        /// Builds a polyline hatch loop with the default multiplier, appending the first vertex
        /// again when the path does not already end where it starts, so the loop is closed.
        /// </summary>
        public static HatchLoop ToHatchLoop(this List<IntPoint> ClippPath)
        {
            HatchLoop hatchLoop = new HatchLoop(HatchLoopTypes.Polyline);

            for (int i = 0; i < ClippPath.Count; i++)
            {
                hatchLoop.Polyline.Add(new BulgeVertex(ClippPath[i].ToPoint2d(), 0));
            }
            if (ClippPath[0] != ClippPath[ClippPath.Count - 1]) //Gali buti kad gatves poligonas turi tik trj viru apjungiamu bet nera priskirtas Merge atributas
            {
                hatchLoop.Polyline.Add(new BulgeVertex(ClippPath[0].ToPoint2d(), 0));
            }
            return hatchLoop;
        }       
        /// <summary>
        /// Same as the one-argument overload, but with a chosen loop type and multiplier. The last
        /// vertex is added after the loop, and the first is repeated only when it differs from the
        /// last.
        /// </summary>
        public static HatchLoop ToHatchLoop(this List<IntPoint> ClippPath, HatchLoopTypes HatchLoopType, long DoubleToLongMultiplier = 100000)
        {
            HatchLoop hatchLoop = new HatchLoop(HatchLoopType);
            int LastClippPathIndex = ClippPath.Count - 1; //Paskutinis daznai sutampa su pirmuoju
            bool FirstEqualLast = ClippPath[0] == ClippPath[LastClippPathIndex];
            for (int i = 0; i < LastClippPathIndex; i++)
            {
                hatchLoop.Polyline.Add(new BulgeVertex(ClippPath[i].ToPoint2d(DoubleToLongMultiplier), 0));
            }
            hatchLoop.Polyline.Add(new BulgeVertex(ClippPath[LastClippPathIndex].ToPoint2d(DoubleToLongMultiplier), 0));
            if (!FirstEqualLast) //Gali buti kad gatves poligonas turi tik trj viru apjungiamu bet nera priskirtas Merge atributas
            {
                hatchLoop.Polyline.Add(new BulgeVertex(ClippPath[0].ToPoint2d(DoubleToLongMultiplier), 0));
            }
            return hatchLoop;
        }
        /// <summary>
        /// Creates at most one hatch from a PolyTree, adding it to CurSpace and the transaction on
        /// the first contour that still has more than two vertices after cleaning. Each top-level
        /// contour and its direct children become loops, but deeper nesting is not visited. It
        /// returns null when nothing survives cleaning.
        /// </summary>
        public static Hatch ToDBHatch(this PolyTree Iskarpa, Transaction acTrans, BlockTableRecord CurSpace, double Tolerance)
        {
            
            Hatch Hatch = null;
            // Used as Clipper's CleanPolygon distance in scaled integer units; a Tolerance of 0.01
            // gives 1001.41.
            double MinimalArea = 100000.0 * Tolerance + 1.41;
            foreach (PolyNode CPath in Iskarpa.Childs)
            {
                List<IntPoint> ClippPath = CPath.Contour;

                ClippPath = Clipper.CleanPolygon(ClippPath, MinimalArea);
                if (ClippPath.Count > 2)
                {
                    if (Hatch == null)
                    {
                        Hatch = new Hatch();
                        CurSpace.AppendEntity(Hatch);
                        acTrans.AddNewlyCreatedDBObject(Hatch, true);
                    }
                    HatchLoop hatchLoop = ClippPath.ToHatchLoop();
                    Hatch.AppendLoop(hatchLoop);

                    foreach (PolyNode CPathchild in CPath.Childs)
                    {
                        ClippPath = CPathchild.Contour;
                        ClippPath = Clipper.CleanPolygon(ClippPath, MinimalArea);
                        if (ClippPath.Count > 2)
                        {
                            hatchLoop = ClippPath.ToHatchLoop();
                            Hatch.AppendLoop(hatchLoop);
                        }
                    }
                }
            }
            return Hatch;
        }
        /// <summary>
        /// Gathers the loops of all top-level nodes and flags a multipolygon when more than one
        /// non-hole loop is found anywhere in the tree.
        /// </summary>
        public static HashSet<HatchLoop> ToHatchLoops(this PolyTree polyTree, out bool IsMultiPolygon, long DoubleToLongMultiplier = 100000)
        {
            HashSet<HatchLoop> Loops = new HashSet<HatchLoop>();
            IsMultiPolygon = false;
            int ExternalLoopCount = 0;
            foreach (PolyNode child in polyTree.Childs)
            {
                HashSet<HatchLoop> childLoops = child.ToHatchLoops(out int childExternalLoopCount, DoubleToLongMultiplier);
                ExternalLoopCount = ExternalLoopCount + childExternalLoopCount;
                foreach (HatchLoop hatchLoop in childLoops)
                {
                    Loops.Add(hatchLoop);
                }
            }
            if (ExternalLoopCount > 1) IsMultiPolygon = true;
            return Loops;
        }
        /// <summary>
        /// Recursively turns a node and its descendants into hatch loops, marking holes Outermost
        /// and other contours External. It counts the External loops it adds. If a node's contour
        /// has two or fewer points after cleaning, its whole subtree is skipped.
        /// </summary>
        public static HashSet<HatchLoop> ToHatchLoops(this PolyNode polyNode, out int ExternalLoopCount, long DoubleToLongMultiplier = 100000)
        {
            HashSet<HatchLoop> Loops = new HashSet<HatchLoop>();
            ExternalLoopCount = 0;
            // CleanPolygon distance in scaled units; the default multiplier gives the square root
            // of 20, about 4.47.
            double MinimalArea = Math.Sqrt(DoubleToLongMultiplier * 0.0002);
            List<IntPoint> ClippPath = polyNode.Contour;
            ClippPath = Clipper.CleanPolygon(ClippPath, MinimalArea);
            if (ClippPath.Count > 2)
            {
                if (polyNode.IsHole)
                {
                    Loops.Add(ClippPath.ToHatchLoop(HatchLoopTypes.Polyline | HatchLoopTypes.Outermost, DoubleToLongMultiplier));
                }
                else
                {
                    Loops.Add(ClippPath.ToHatchLoop(HatchLoopTypes.External | HatchLoopTypes.Polyline, DoubleToLongMultiplier));
                    ExternalLoopCount++;
                }
                foreach (PolyNode child in polyNode.Childs)
                {
                    HashSet<HatchLoop> childLoops = child.ToHatchLoops(out int childExternalLoopCount1, DoubleToLongMultiplier);
                    foreach (HatchLoop hatchLoop in childLoops)
                    {
                        Loops.Add(hatchLoop);
                    }
                    ExternalLoopCount = ExternalLoopCount + childExternalLoopCount1;
                }
            }

            return Loops;
        }
        /// <summary>
        /// Lists the node's contour followed by all of its descendants' contours, depth-first, so
        /// every hole comes after its outer.
        /// </summary>
        public static List<List<IntPoint>> ToClippPaths(this PolyNode polyNode)
        {
            List<List<IntPoint>> ClippPaths = new List<List<IntPoint>>();
            ClippPaths.Add(polyNode.Contour);
            foreach (PolyNode child in polyNode.Childs)
            {
                ClippPaths.AddRange(child.ToClippPaths());
            }
            return ClippPaths;
        }
        /// <summary>
        /// Sums the signed Clipper areas of the node and all descendants, divided by the multiplier
        /// squared, so 2.5e10 scaled units gives 2.5. Holes come out of Clipper with the opposite
        /// winding, so their negative area is subtracted.
        /// </summary>
        public static double Area(this PolyNode polyNode, long DoubleToLongMultiplier = 100000)
        {
            double Area = Clipper.Area(polyNode.Contour) / (DoubleToLongMultiplier * DoubleToLongMultiplier);

            foreach (PolyNode childPolyNode in polyNode.Childs)
            {
                Area += childPolyNode.Area(DoubleToLongMultiplier);
            }
            
            return Area;
        }
        /// <summary>
        /// Walks the depth-first path list; each positively oriented path starts a new group, and
        /// each other path joins the most recent group as a hole. The first path is expected to be
        /// positively oriented, because no group exists before it.
        /// </summary>
        public static List<List<List<IntPoint>>> ToSingleClippPathsList(this PolyNode polyNode)//Suskaido i atskirus kintamuosius PolyNode isskaidytus poligonus
        {
            List<List<List<IntPoint>>> sepPols = new List<List<List<IntPoint>>>();
            foreach (List<IntPoint> ClippPath in polyNode.ToClippPaths())
            {
                if (Clipper.Orientation(ClippPath))
                {
                    sepPols.Add(new List<List<IntPoint>>());
                    sepPols[sepPols.Count-1].Add(ClippPath);
                }
                else
                {
                    sepPols[sepPols.Count - 1].Add(ClippPath);
                }
            }            
            return sepPols;
        }
    }
}
