using System;
using ApiNexoDodatki;

namespace zenrilor.dodatki.nexo
{
    public static class UstawieniaGlobalne
    {
        public static string Wersja = "1.1.1";
        public static string PromoLink = "http://www.vendor.example/promo_launcher/nexo.php";
        public static string PodanyKlucz = "";
        public static string[] InfoOWersji;
        /// <summary>
        /// One shared instance. Pobierz_DaneDodatku refills it and returns the same object on every
        /// call.
        /// </summary>
        private static DaneProgramu DaneDodatku = new DaneProgramu();

        /// <summary>
        /// Wype³nia dane dodatku 
        /// </summary>
        public static DaneProgramu Pobierz_DaneDodatku()
        {
            DaneDodatku.Symbol = "blokadaMagOddz_NEXO"; //Symbol w systemie licencji
            DaneDodatku.Wersja = Wersja; //wersja w systemie licencji
            DaneDodatku.Nazwa = "Subiekt nexo - Blokada Magazynów i Oddziałów"; // Nazwa dodatku dla licencji i aktualizacji
            return DaneDodatku;
        }

        /// <summary>
        /// Czy licencja jest wa¿na czyli czy jest zablokowana, czy wa¿na i czy klucz jest w porz¹dku.
        /// </summary>
        /// <param name="nip"></param>
        public static bool CzyWaznaLicencja(string nip)
        {
            //demo jest domyœlnie zablokowane wiêc w przypadku pustego wracamy pust¹ licencje czyli zablokowan¹.
            bool licencja = false;
            // Any exception leaves licencja false, so a failed lookup or a null licence reads as
            // blocked.
            try
            {

                // "demo" skips the lookup and always returns false.
                if (nip != "demo") //to wykonujemy
                {
                    DaneProgramu dane = Pobierz_DaneDodatku(); //to nam wype³ni dane producenckie o naszym module
                    if (dane != null) //jeœli dane maj¹ cokolwiek to pobierzmy licencje
                    {
                        Licencja lic = ApiZenrilor.PobierzLicencje(nip, dane.Symbol);
                    
                        // The key must be non-empty and equal to PodanyKlucz, so an empty
                        // PodanyKlucz never passes. Expiry is checked against DataDzis from the
                        // licence, not the local clock, and the expiry day itself still counts as
                        // valid.
                        if (lic.Klucz!= null && lic.Klucz != "" && lic.Klucz == PodanyKlucz && lic.WaznaDo >= lic.DataDzis) //Jeœli w licencji coœ jest.
                        {
                            if(lic.Zablokowana == false)
                            { 
                                //Jeœli jest OK i nie zablokowana i jest sam¹ sob¹ to mo¿emy wracaæ wynik, czy wa¿na, zgodznoœc z UstawieniaGlobalne.PodanyKlucz i czy nie zablokowana.
                                //UstawieniaGlobalne.PodanyKlucz to klucz podany dla modu³u. Resztê wyci¹gamy z licencji.        
                                licencja = true;
                            }
                            else
                            {
                                licencja = false;
                            }
                        }
                    }
                }
            }
            catch { } //zmienna "licencja" domyœlnie ma wartoœæ false wiêc wrócimy na blokadê.
            return licencja;
        }
    }

    public class Uzytkownik
    {
        public Guid Id { get; set; }
        public string Sygnatura { get; set; }
        public string Nazwa { get; set; }
    }
}
