using System.Collections.Generic;
using RPgretimybesSavininkas = ZKada.ZemesSklypoKadastroDuomenys.RPgretimybe.RPgretimybesSavininkas;

namespace ZKada
{
    public partial class ZKadaDataSet
    {
        /// <summary>
        /// Valstybinės žemės patikėtiniai pagal įmonės kodą (NŽT, LAKD, VMU), 1 - savivaldybė
        /// (jos pavadinimą, adresą ir kodą pagal sklypo savivaldybę įrašo atnaujinkSavivaldybeGalimoseRPgretimybese).
        /// </summary>
        public Dictionary<int, RPgretimybesSavininkas> GalimiGretimybesPatiketiniai = new Dictionary<int, RPgretimybesSavininkas> {
            { 188704927, new RPgretimybesSavininkas("NACIONALINĖ ŽEMĖS TARNYBA PRIE APLINKOS MINISTERIJOS", "188704927", "Vileišio g. 10, LT-10306 Vilnius", "", kviestinisAtstovauja, 2) },
            { 188710638, new RPgretimybesSavininkas("LIETUVOS AUTOMOBILIŲ KELIŲ DIREKCIJA", "188710638", "J. Basanavičiaus g. 36, LT-03109 Vilnius", "", kviestinisAtstovauja, 2) },
            { 132340880, new RPgretimybesSavininkas("VALSTYBINIŲ MIŠKŲ URĖDIJA", "132340880", "Pramonės pr. 11A, LT-51327 Kaunas", "", kviestinisAtstovauja, 2) },
            { 1, new RPgretimybesSavininkas("SAVIVALDYBĖS ADMINISTRACIJA", "", "", "", kviestinisAtstovauja, 2) } };
    }
}
