/*
 * Groups five buyer text values into one value type, with a constructor that sets every property
 * from its arguments in the order they are declared.
 */
namespace JalveBex
{
    public struct BuyerData
    {
        public string Pavadinimas { get; set; }
        public string Adresas { get; set; }
        public string Kodas { get; set; }
        public string ElPastas { get; set; }
        public string Telefonas { get; set; }

        public BuyerData(string pavadinimas, string adresas, string kodas, string elPastas, string telefonas)
        {
            Pavadinimas = pavadinimas;
            Adresas = adresas;
            Kodas = kodas;
            ElPastas = elPastas;
            Telefonas = telefonas;
        }
    }
}
