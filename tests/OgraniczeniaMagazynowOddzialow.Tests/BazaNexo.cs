using System;
using System.Collections.Generic;
using SerwerNexoSql;
using Xunit;

namespace zenrilor.dodatki.nexo.Tests
{
    /// <summary>
    /// Zastępczy SQL Server z bazą Nexo_Demo na wolnym porcie, wspólny dla testów kolekcji "Baza nexo".
    /// BazaHelper jest statyczny, więc testy tej kolekcji nie biegną równolegle.
    /// </summary>
    public sealed class BazaNexo : IDisposable
    {
        public const string Uzytkownik = "nexo";
        public const string Haslo = "Haslo#123";
        /// <summary>
        /// Port 0 asks for a free port; Adres reads the one actually used from Serwer.Port.
        /// </summary>
        public readonly SerwerTds Serwer = new SerwerTds(0, Uzytkownik, Haslo);

        public BazaNexo() { Serwer.Start(); }

        public string Adres => "127.0.0.1," + Serwer.Port;

        /// <summary>Jak uruchomButton_Click i konstruktor MainWindow.</summary>
        public void Polacz(string haslo = Haslo)
        {
            BazaHelper.DanePolaczenia = new DanePolaczeniaZeStartu(Adres, "Nexo_Demo", false, Uzytkownik, haslo);
            // Throws SqlException for a wrong password, as Otwarcie_sprawdza_logowanie expects.
            BazaHelper.SprawdzPolaczenie();
        }

        /// <summary>Dodanie blokady, jej obecność na liście i usunięcie (drugie usunięcie nic nie zmienia); dane zostają jak były.</summary>
        public static void DodajIUsun<T>(Func<bool> dodaj, Func<List<T>> pobierz, Predicate<T> para, Func<T, bool> usun)
        {
            // Checked first, so a block left over from a failed run fails the test instead of
            // being counted.
            Assert.DoesNotContain(pobierz(), para);
            Assert.True(dodaj());
            T blokada = Assert.Single(pobierz(), para);
            Assert.True(usun(blokada));
            Assert.False(usun(blokada));
            Assert.DoesNotContain(pobierz(), para);
        }

        public void Dispose() => Serwer.Dispose();
    }

    [CollectionDefinition("Baza nexo")]
    public class KolekcjaBazyNexo : ICollectionFixture<BazaNexo> { }
}
