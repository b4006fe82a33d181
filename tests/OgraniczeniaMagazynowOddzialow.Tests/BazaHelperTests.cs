/*
 * Tests the static BazaHelper against the shared fixture's SQL server. The first test builds a
 * connection with no catalogue through serverConnBuilder and sqlConn, lists the databases and
 * reads the company version. The other tests connect through BazaNexo.Polacz and check login
 * failure and the company NIP. They also add and remove blocks of users on a warehouse, a branch,
 * a cash desk and a bank account. Each block test goes through DodajIUsun, so the demo data ends
 * up as it started.
 */
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Xunit;

namespace zenrilor.dodatki.nexo.Tests
{
    /// <summary>
    /// Joining this collection shares one BazaNexo server across the class and keeps these tests
    /// off the static BazaHelper at the same time as other collection members.
    /// </summary>
    [Collection("Baza nexo")]
    public class BazaHelperTests
    {
        readonly BazaNexo baza;

        public BazaHelperTests(BazaNexo baza) { this.baza = baza; }

        [Fact]
        public void Polaczenie_ze_startu_listuje_podmioty_nexo_i_czyta_wersje_podmiotu()
        {
            // jak PobierzDanePolaczeniaSQL, testButton_Click i wersjaPodmiotu w StartWindow
            BazaHelper.serverConnBuilder.DataSource = baza.Adres;
            // An empty catalogue opens the login's default database, so the schema query lists
            // every database rather than one company.
            BazaHelper.serverConnBuilder.InitialCatalog = "";
            // This uses SQL login with the fixture's user and password instead of Windows
            // authentication.
            BazaHelper.serverConnBuilder.IntegratedSecurity = false;
            BazaHelper.serverConnBuilder.UserID = BazaNexo.Uzytkownik;
            BazaHelper.serverConnBuilder.Password = BazaNexo.Haslo;
            // Builder changes reach the shared connection only once copied here, and sqlConn must
            // be closed while its string is set.
            BazaHelper.sqlConn.ConnectionString = BazaHelper.serverConnBuilder.ConnectionString;

            BazaHelper.sqlConn.Open();
            try
            {
                // In the "Databases" schema collection, each row carries its name in the
                // database_name column.
                var nazwy = BazaHelper.sqlConn.GetSchema("Databases").Rows.Cast<DataRow>().Select(dr => dr.Field<string>("database_name")).ToList();
                Assert.Contains("master", nazwy);
                Assert.Contains("Nexo_Demo", nazwy);

                DataTable dredit = new DataTable();
                // The three-part name reads the company database even though the connection has no
                // catalogue.
                new SqlDataAdapter(new SqlCommand("select VersionMajor, VersionMinor, VersionBuild  from [Nexo_Demo].[InsLauncher].[InstalledProducts]", BazaHelper.sqlConn)).Fill(dredit);
                DataRow w = Assert.Single(dredit.Rows.Cast<DataRow>());
                // The three columns are joined with dots, so 48, 1 and 5 give "48.1.5".
                Assert.Equal("48.1.5", w["VersionMajor"] + "." + w["VersionMinor"] + "." + w["VersionBuild"]);
            }
            finally { BazaHelper.sqlConn.Close(); }
        }

        [Fact]
        public void Otwarcie_sprawdza_logowanie_i_podaje_NIP_wlasnej_firmy_bez_kresek()
        {
            // A wrong password must come back as SqlException number 18456, SQL Server's
            // login-failed error.
            SqlException blad = Assert.Throws<SqlException>(() => baza.Polacz("zle-haslo"));
            Assert.Equal(18456, blad.Number);
            // bez połączenia listy zgłaszają błąd (okno go pokazuje), a NIP jest pusty, więc nie pasuje do licencji
            Assert.Throws<SqlException>(() => BazaHelper.PobierzUzytkownikow());
            Assert.Equal("", BazaHelper.PobierzNIP());

            // Polacz with the default password replaces the failed connection data left by the
            // call above.
            baza.Polacz();
            Assert.Equal("1234563218", BazaHelper.PobierzNIP());
        }

        [Fact]
        public void Blokada_magazynu()
        {
            baza.Polacz();
            // Single fails the test if no user or several users have this name.
            Uzytkownik user = BazaHelper.PobierzUzytkownikow().Single(u => u.Nazwa == "Magazynier");
            Magazyn mag = BazaHelper.PobierzMagazyny().Single(m => m.Symbol == "HURT");
            // DodajIUsun first asserts that the pair is absent, so a block left over from an
            // interrupted run fails the test at once.
            BazaNexo.DodajIUsun(() => BazaHelper.Dodaj_BlokadeMagazynu(user, mag), BazaHelper.PobierzBlokadyMagazynu,
                b => b.UzytkownikId == user.Id && b.MagazynId == mag.Id, BazaHelper.Usun_BlokadeMagazynu);
        }

        [Fact]
        public void Blokada_oddzialu()
        {
            baza.Polacz();
            Uzytkownik user = BazaHelper.PobierzUzytkownikow().Single(u => u.Nazwa == "Kasjer");
            Oddzial oddzial = BazaHelper.PobierzOddzialy().Single(o => o.Symbol == "ODDZ-KRK");
            BazaNexo.DodajIUsun(() => BazaHelper.Dodaj_BlokadeOddzialu(user, oddzial), BazaHelper.PobierzBlokadyOddzialow,
                b => b.UzytkownikId == user.Id && b.OddzialId == oddzial.Id, BazaHelper.Usun_BlokadeOddzialu);
        }

        [Fact]
        public void Blokada_stanowiska_kasowego()
        {
            baza.Polacz();
            Uzytkownik user = BazaHelper.PobierzUzytkownikow().Single(u => u.Nazwa == "Kasjer");
            StanowiskoKasowe stanowisko = BazaHelper.PobierzStanowiskaKasowe().Single(s => s.Symbol == "KASA2");
            BazaNexo.DodajIUsun(() => BazaHelper.Dodaj_BlokadeStanowiskoKasowe(user, stanowisko), BazaHelper.PobierzBlokadyStanowiskKasowych,
                b => b.UzytkownikId == user.Id && b.StanowiskoKasoweId == stanowisko.Id, BazaHelper.Usun_BlokadeStanowiskaKasowego);
        }

        [Fact]
        public void Blokada_rachunku_wlasnej_firmy()
        {
            baza.Polacz();
            // Sorting by Id fixes the order for the comparison below, without relying on the order
            // PobierzRachunki returns.
            var rachunki = BazaHelper.PobierzRachunki().OrderBy(r => r.Id).ToList();
            Assert.Equal(new[] { "PKO BP PLN", "mBank EUR" }, rachunki.Select(r => r.NazwaSkrocona + " " + r.Symbol));
            // ComboText puts the account number, the account name and the currency in brackets.
            Assert.Equal("12 1020 1026 0000 1102 0000 0001 Rachunek podstawowy [PLN]", rachunki[0].ComboText);

            Uzytkownik user = BazaHelper.PobierzUzytkownikow().Single(u => u.Nazwa == "Kasjer");
            Rachunek rachunek = rachunki[1];
            BazaNexo.DodajIUsun(() => BazaHelper.Dodaj_BlokadeRachunku(user, rachunek), BazaHelper.PobierzBlokadyRachunkow,
                b => b.UzytkownikId == user.Id && b.RachunekBankowyId == rachunek.Id, BazaHelper.Usun_BlokadeRachunku);
        }
    }
}
