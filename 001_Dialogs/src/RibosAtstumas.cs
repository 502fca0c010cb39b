/*
 * Value type holding two strings, Gretimybe and Atstumas.
 */
namespace ZKada
{
    public struct RibosAtstumas
    {
        public string Gretimybe;
        public string Atstumas;
    }
}
