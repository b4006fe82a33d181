// Stand-in for the maker's licence, update and log client (ApiNexoDodatki / ApiZenrilor),
// which talks to the maker's servers and cannot be had here. Only the members the program calls.
// The licence server always refuses: no key, setting or date makes a licence pass here.
using System;
using System.Diagnostics;
using System.Net;

namespace ApiNexoDodatki
{
    public class DaneProgramu
    {
        public string Symbol { get; set; }
        public string Wersja { get; set; }
        public string Nazwa { get; set; }
    }

    public class Licencja
    {
        public string Klucz { get; set; }
        public DateTime WaznaDo { get; set; }
        public DateTime DataDzis { get; set; }
        public bool Zablokowana { get; set; }
        public string ZablokowanaPowod { get; set; }
        public bool CzyBezterminowa { get; set; }
    }
}

namespace zenrilor.dodatki.nexo
{
    using ApiNexoDodatki;

    public static class ApiZenrilor
    {
        /// <summary>
        /// Serwer licencji odmawia zawsze: licencja bez klucza ("Brak takiej licencji").
        /// </summary>
        public static Licencja PobierzLicencje(string nip, string symbol)
        {
            return new Licencja { DataDzis = DateTime.Today, ZablokowanaPowod = "" };
        }

        /// <summary>
        /// [0] to najnowsza wersja dodatku; null, gdy nowsza nie jest znana.
        /// </summary>
        public static string[] PobierzInfoWersji(string symbol)
        {
            return new string[] { null };
        }

        public static string GetPublicIP()
        {
            throw new WebException("Brak połączenia z serwerem producenta.", WebExceptionStatus.NameResolutionFailure);
        }

        public static void WyslijLog(string symbol, string nip, string wersja, string ip, string info, string baza)
        {
            Trace.WriteLine(string.Join(" | ", DateTime.Now.ToString("s"), symbol, nip, wersja, ip, info, baza), "WyslijLog");
        }
    }
}
