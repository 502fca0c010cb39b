using System;

namespace ZKada
{
    public struct AdresasSiuntai
    {
        public string Gyvenviete { get; }
        public string Gatve { get; }
        public string Namas { get; }
        public string Butas { get; }
        public string PastoKodas { get; }

        public AdresasSiuntai(string adresasGretimybiuPazymoje)
        {
            Gyvenviete = "";
            Gatve = "";
            Namas = "";
            Butas = "";
            PastoKodas = "";
            int pastoKodoIndex = adresasGretimybiuPazymoje.IndexOf("LT-");
            PastoKodas = adresasGretimybiuPazymoje.Substring(pastoKodoIndex + 3, 5);
            if (Extensions.IsNumeric(adresasGretimybiuPazymoje.Substring(0, 1))) //Tai reiskia, kad yra butas esantis miestelyje arba kaime, pvz. 6-2 Gegužiu raj.,Rodūnios k.,LT-17400,Lietuva; arba 2 Gegužiu raj.,Rodūnios k.,LT-17400,Lietuva
            {
                int firstCommaIndex = adresasGretimybiuPazymoje.IndexOf(Convert.ToChar(" "));
                Extensions.GetNamasButas(adresasGretimybiuPazymoje.Substring(0, firstCommaIndex), out string namas, out string butas);
                Namas = namas;
                Butas = butas;
                string miestas = adresasGretimybiuPazymoje.Substring(firstCommaIndex+1, pastoKodoIndex - firstCommaIndex- 2);
                Gyvenviete = miestas;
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
            return "P2P_3_XS;;" + gavejoPavadinimas + ";;" + this.Gatve + ";" + this.Namas + ";" + this.Butas + ";" + this.Gyvenviete + ";" + this.PastoKodas + ";;;LT;;;20;;1;;;;;" + komentaras + ";;;;;;;;";
        }
        public string GetAdresuKnygosDuomenuEilute(string gavejoPavadinimas)
        {
            return gavejoPavadinimas + ";;" + this.Gatve + ";" + this.Namas + ";" + this.Butas + ";" + this.Gyvenviete + ";;;;" + this.PastoKodas + ";Lietuva;;;;;;";
        }
    }
}
