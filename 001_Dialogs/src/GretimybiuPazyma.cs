using System;
using System.Collections.Generic;
using System.Linq;
using PdfSharp.Pdf.IO;

namespace ZKada
{
    public class GretimybiuPazyma
    {
        public string Data { get; }
        public Dictionary<string, Gretimybe> Gretimybes { get; set; }

        public GretimybiuPazyma(string pdfFile)
        {
            Gretimybes = new Dictionary<string, Gretimybe>();
            List<string> pdftexts;
            // The document is disposed before parsing; only the extracted strings are used
            // afterwards.
            using (PdfSharp.Pdf.PdfDocument pdfDoc = PdfReader.Open(pdfFile, PdfDocumentOpenMode.Import))
            {
                pdftexts = PdfManager.ExtractPDFTexts(pdfDoc);
            }
            bool isValid = false;
            if (pdftexts.Count > 0 && pdftexts[0].StartsWith("PAŽYMA APIE GRETIMŲ") && pdftexts.Count > 9 && pdftexts[9].StartsWith("Kadastr"))
            {isValid= true;}
            if (isValid)//nuo 0 iki 7 eilutes nereikia informacijos
                          
            {
                for (int i = 7; i < pdftexts.Count; i++)
                {
                    string eilute = pdftexts[i];

                    if (i == 7)
                    {
                        this.Data = eilute;//Pirma eilute yra data
                    }

                    if(MyConstants.yraGretimybesEilesNr.IsMatch(eilute))
                    {
                        // For a marker at index m the constructor leaves i at m+2, so the loop's
                        // i++ resumes at m+3 and the consumed lines are not rescanned.
                        Gretimybe gretimybe = new Gretimybe(pdftexts, ref i);
                        if (Gretimybes.ContainsKey(gretimybe.UnikalusNumeris))
                        {
                            //pvz.kad ta pati gretimybe turi keletas savininku skirtingose eilutese, reikia visas sujungti i viena
                            Gretimybes[gretimybe.UnikalusNumeris].JoinSavininkuEilute(gretimybe.SavininkuEilute);
                        }
                        else 
                        {
                            Gretimybes.Add(gretimybe.UnikalusNumeris, gretimybe);
                        }
                    }
                }

                foreach (var gretimybe in this.Gretimybes.Values)
                {
                    // Runs only after merging, so owner text split over several rows is parsed as
                    // one string.
                    gretimybe.FillSavininkai();
                }
            }
        }


        public class Gretimybe
        {
            public string KadastroNumeris { get; set; }
            public string UnikalusNumeris { get; set; }
            public string SavininkuEilute { get; set; }
            public List<Savininkas> Savininkai { get; set; }
            /// <summary>
            /// Reads the line before the marker as the cadastral number, the line after it as owner
            /// text and the next one as the unique number.
            /// </summary>
            public Gretimybe(List<string> pdftexts, ref int i)
            {
                Savininkai = new List<Savininkas>();
                i -= 1;//grizta atgal
                string text = pdftexts[i];
                if (text.StartsWith("*"))
                {
                    // Removes the "*" together with the character after it.
                    text = text.Substring(2);
                }
                KadastroNumeris = text.ToKadastroNr();
                i += 2;//Pereina per KM zymes
                SavininkuEilute = pdftexts[i];

                i += 1;
                text = pdftexts[i];
                UnikalusNumeris = text.ToUnikalusNr();
            }

            public void FillSavininkai()
            {
                string s = SavininkuEilute;
                if (s.Contains("Patikėtinis"))
                {
                    // The +13 skips the 11 letters of "Patikėtinis" and two more characters, so
                    // only the text after that label is split.
                    s = s.Substring(s.IndexOf("Patikėtinis") + 13);
                }
                List<int> commaIndex = Extensions.GetIndexes(s, ",");
                int lastIndexOf = 0;
                // Each owner takes two commas: the first separates name and code, the second ends
                // them. With 4 commas i is 1 and 3, giving two owners; with fewer than two commas
                // no owner is added.
                for (int i = 1; i <= commaIndex.Count - 1; i=i+2)
                {
                    Savininkas savininkas = new Savininkas();
                    savininkas.PavadinimasKodasArbaVardasPavardeGimimoData = s.Substring(lastIndexOf, commaIndex[i] - lastIndexOf);
                    // The +2 skips the comma and the following space.
                    lastIndexOf = commaIndex[i] + 2;
                    if (i == commaIndex.Count-1)
                    {
                        savininkas.Adresas = s.Substring(lastIndexOf);
                    }
                    else
                    {
                        // The position returned after this comma, with "LT" passed in the list, is
                        // taken as where the next owner's name starts.
                        int startIndexOfLastWord = Extensions.GetFirstIndexOfDoubleUpperCase(s, commaIndex[i], new List<string> { "LT" });
                        // A "k." within 6 characters or "vs." within 7 of that position marks a
                        // settlement inside this address, so the search restarts from there; it
                        // stops when neither is found or the position is not above 0.
                        while (startIndexOfLastWord > 0)
                        {
                            int kIndexOf = s.IndexOf("k.", startIndexOfLastWord, Math.Min(6, s.Length - startIndexOfLastWord));
                            int vsIndexOf = s.IndexOf("vs.", startIndexOfLastWord, Math.Min(7, s.Length - startIndexOfLastWord));
                            if (kIndexOf > 0 || vsIndexOf > 0)//tikrina ar nera taip, kad kazkoks butas, esantis gyvenvietese yra laikomas, kaip kitas savininkas
                            {
                                if (kIndexOf > 0)
                                {
                                    startIndexOfLastWord = Extensions.GetFirstIndexOfDoubleUpperCase(s, kIndexOf, new List<string> { "LT" });
                                }
                                else
                                {
                                    startIndexOfLastWord = Extensions.GetFirstIndexOfDoubleUpperCase(s, vsIndexOf, new List<string> { "LT" });
                                }
                            }
                            else
                            {
                                break;
                            }
                            
                        }
                        if (startIndexOfLastWord > 0)
                        {
                            // The -1 leaves out the character just before the next name, and the
                            // next owner then starts exactly at that name.
                            savininkas.Adresas = s.Substring(lastIndexOf, startIndexOfLastWord - lastIndexOf-1);
                            lastIndexOf = startIndexOfLastWord;
                        }
                        else
                        {
                            savininkas.Adresas = s.Substring(lastIndexOf);
                        }
                    }


                    Savininkai.Add(savininkas);
                }
            }

            /// <summary>
            /// Builds "name|address" pairs joined by "; ", or an empty string when there are no
            /// owners.
            /// </summary>
            public string ToListSavininkaiAdresai()
            {
                string text= "";
                for (int i = 0; i < Savininkai.Count; i++)
                {
                    if (i == 0)
                    {
                        text = $"{Savininkai[i].PavadinimasKodasArbaVardasPavardeGimimoData}|{Savininkai[i].Adresas}";
                    }
                    else
                    {
                        text += $"; {Savininkai[i].PavadinimasKodasArbaVardasPavardeGimimoData}|{Savininkai[i].Adresas}";
                    }
                }
                return text;
            }

            /// <summary>
            /// Keeps one space at the join: a trailing space is added if missing and one leading
            /// space of the new piece is dropped.
            /// </summary>
            public void JoinSavininkuEilute(string savEilute)
            {
                if (!SavininkuEilute.EndsWith(" "))
                {
                    SavininkuEilute += " ";
                }
                if (savEilute.StartsWith(" "))
                {
                    savEilute = savEilute.Substring(1);
                }
                SavininkuEilute += savEilute;
            }
        }

        public class Savininkas
        {
            public string PavadinimasKodasArbaVardasPavardeGimimoData { get; set; }
            public string Adresas { get; set; }
            public Savininkas()
            {

            }
        }
    }
}
