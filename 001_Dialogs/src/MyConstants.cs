/*
 * Shared constants and an address splitter. The regexes recognise cadastral and unique numbers,
 * plan markers and registry entry numbers, or filter typed characters; other constants name map
 * layers and street abbreviations. AdresasSiuntai finds the "LT-" postcode in an owner address,
 * splits the text around it into settlement, street, house and flat, and writes them as
 * semicolon-separated lines for a shipment file or an address book.
 */
using System;
using System.Text.RegularExpressions;

public static class MyConstants
{
    // Numeriai
    public static readonly Regex yraKadastroNr = new Regex(@"^\d{4}/\d{4}:\d{4}$");                 // 4400/0012:0345
    public static readonly Regex yraUnikalusNr = new Regex(@"^\d{4}-\d{4}-\d{4}(:\d{1,4})?$");      // 4400-1234-5678 arba 4400-1234-5678:0001
    /// <summary>
    /// Any line made only of a 1 to 3 digit number, or such numbers joined by hyphens, matches, and
    /// the certificate parser treats every such line as a marker.
    /// </summary>
    public static readonly Regex yraGretimybesEilesNr = new Regex(@"^\d{1,3}(-\d{1,3})*$");          // gretimybės žymė plane: 1 arba 1-2
    // NTR išrašo skyrių įrašų numeriai: 2.1. daiktai, 4.1. savininkai, 5.1. patikėtiniai, 6.1. kitos daiktinės teisės
    public static readonly Regex yraDaiktoNrNTR = new Regex(@"^2\.\d+\.$");
    /// <summary>
    /// The trailing dot is required: "4.1." matches, "4.1" does not.
    /// </summary>
    public static readonly Regex yraSavininkoNrNTR = new Regex(@"^4\.\d+\.$");
    public static readonly Regex yraPatiketinioNrNTR = new Regex(@"^5\.\d+\.$");
    public static readonly Regex yraKitosDaiktinesTeisesNrNTR = new Regex(@"^6\.\d+\.$");
    // Įvedami simboliai (PreviewTextInput)
    public static readonly Regex inputPositiveIntegerNumber = new Regex(@"^[0-9]+$");
    /// <summary>
    /// These check only which characters occur, not their order: "12//:" passes, while an empty
    /// string fails because of the +.
    /// </summary>
    public static readonly Regex inputKadastroNr = new Regex(@"^[0-9/:]+$");
    public static readonly Regex inputUnikalusNr = new Regex(@"^[0-9:-]+$");
    // Sluoksniai
    public const string DirvozemioVertinimoSluoksnis = "ZK3_Dirvozemio_vertinimas";
    public const string MiskoSklypuSluoksnis = "ZK3_Misko_sklypai";
    // Gatvių tipų santrumpos (su tarpu priekyje, kad nesutaptų su žodžio dalimi)
    public static readonly string[] GatviuSantrumpos = { " g.", " al.", " pr.", " pl.", " skg.", " tak.", " a.", " kel.", " krant.", " aklg.", " skv.", " aplinkl.", " tilt." };
}

namespace ZKada
{
    public struct AdresasSiuntai
    {
        public string Gyvenviete { get; }
        public string Gatve { get; }
        public string Namas { get; }
        public string Butas { get; }
        public string PastoKodas { get; }

        /// <summary>
        /// Every property gets "" first because a struct constructor must assign all of them before
        /// the branches fill some.
        /// </summary>
        public AdresasSiuntai(string adresasGretimybiuPazymoje)
        {
            Gyvenviete = "";
            Gatve = "";
            Namas = "";
            Butas = "";
            PastoKodas = "";
            int pastoKodoIndex = adresasGretimybiuPazymoje.IndexOf("LT-");
            // The postcode is the five characters right after "LT-".
            PastoKodas = adresasGretimybiuPazymoje.Substring(pastoKodoIndex + 3, 5);
            if (Extensions.IsNumeric(adresasGretimybiuPazymoje.Substring(0, 1))) //Tai reiskia, kad yra butas esantis miestelyje arba kaime, pvz. 6-2 Gegužiu raj.,Rodūnios k.,LT-17400,Lietuva; arba 2 Gegužiu raj.,Rodūnios k.,LT-17400,Lietuva
            {
                int firstSpaceIndex = adresasGretimybiuPazymoje.IndexOf(' ');
                Extensions.GetNamasButas(adresasGretimybiuPazymoje.Substring(0, firstSpaceIndex), out string namas, out string butas);
                Namas = namas;
                Butas = butas;
                // Runs from after the first space up to, but not including, the comma before
                // "LT-"; in the example above this gives "Gegužiu raj.,Rodūnios k.".
                Gyvenviete = adresasGretimybiuPazymoje.Substring(firstSpaceIndex+1, pastoKodoIndex - firstSpaceIndex- 2);
            }
            else //Jeigu tai vien tik namas ir aplink jis esanti gatve
            {
                if (adresasGretimybiuPazymoje.EndsWith("sav."))//tai reiskia, kad yra formate "19-1 Gamtininku g.,Granariu k.,Trakų r.sav.", kuomet miestelyje yra atskiras raj nurodytas
                {
                    Extensions.GetGatveNamasButasKaimasMiestelis(adresasGretimybiuPazymoje.Substring(0, pastoKodoIndex - 1), out string gatve, out string namas, out string butas, out string kaimasMiestelis);
                    Gatve = gatve;
                    Namas = namas;
                    Butas = butas;
                    if (kaimasMiestelis != null && kaimasMiestelis.EndsWith("mstl."))
                    {
                        Gyvenviete = MyCommands.DataSet.AdresaiLT.GetGyvenvietesVardininkas(kaimasMiestelis);//pakeiciam galuninke i vardinke, kuri nurodyta adresai.gpkg
                    }
                    else
                    {
                        Gyvenviete = kaimasMiestelis;
                    }
                }
                else
                {
                    int miestasIndex = adresasGretimybiuPazymoje.IndexOf("LT-");
                    // The +9 skips "LT-", five postcode digits and one separator, so the rest
                    // becomes the settlement.
                    Gyvenviete = adresasGretimybiuPazymoje.Substring(miestasIndex + 9);
                    Extensions.GetGatveNamasButas(adresasGretimybiuPazymoje.Substring(0, miestasIndex - 1), out string gatve, out string namas, out string butas);
                    Gatve = gatve;
                    Namas = namas;
                    Butas = butas;
                }
            }
        }

        public string GetSiuntosDuomenuEilute(string gavejoPavadinimas, string komentaras)
        {
            // Columns are fixed by the semicolons, so adding or removing one shifts every later
            // column.
            return "P2P_3_XS;;" + gavejoPavadinimas + ";;" + this.Gatve + ";" + this.Namas + ";" + this.Butas + ";" + this.Gyvenviete + ";" + this.PastoKodas + ";;;LT;;;20;;1;;;;;" + komentaras + ";;;;;;;;";
        }
        public string GetAdresuKnygosDuomenuEilute(string gavejoPavadinimas)
        {
            // Recipient first, then the address parts, with the postcode after three empty columns
            // and the country written out.
            return gavejoPavadinimas + ";;" + this.Gatve + ";" + this.Namas + ";" + this.Butas + ";" + this.Gyvenviete + ";;;;" + this.PastoKodas + ";Lietuva;;;;;;";
        }
    }
}
