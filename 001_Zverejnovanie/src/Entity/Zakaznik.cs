/*
 * Two plain property bags with no logic, validation or serialization attributes, so each value is
 * only as checked as the code that sets it.
 */
namespace Zverejnovanie.Entity
{
    public class Zakaznik
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int PocetObyv { get; set; }
        public string TypO { get; set; }
    }

    public class ZmluvaZakaznika
    {
        public int Id { get; set; }
        public string CisloZml { get; set; }
        public string TypZmluvy { get; set; }
        public int PocetObyv { get; set; }
        public int Pc { get; set; }
        public int CisloDodatku { get; set; }
        public string Poznamka { get; set; }
        public int Period { get; set; }
    }
}
