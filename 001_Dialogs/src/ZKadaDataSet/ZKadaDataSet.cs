using System.IO;
using Newtonsoft.Json;

namespace ZKada
{
    /// <summary>
    /// Įskiepio duomenų rinkinys: aplinkos nustatymai, klasifikatoriai, adresai, sąrašai.
    /// Kiekviena dalis savo faile (ZKadaDataSet.*.cs), kiekvienas narys užpildomas savo lauko inicializatoriumi.
    /// Duomenų failai (Duomenys/*) kopijuojami šalia ZKada bibliotekos.
    /// </summary>
    public partial class ZKadaDataSet
    {
        /// <summary>Duomenų failo kelias: šalia ZKada bibliotekos (MyCommands.MyAssemblyPath dar gali būti nenustatytas).</summary>
        public static string DuomenuFailas(string pavadinimas)
        {
            return Path.Combine(Path.GetDirectoryName(typeof(ZKadaDataSet).Assembly.Location), pavadinimas);
        }

        /// <summary>Nuskaito JSON duomenų failą.</summary>
        public static T Skaityk<T>(string pavadinimas)
        {
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(DuomenuFailas(pavadinimas)));
        }
    }
}
