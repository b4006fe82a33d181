/*
 * Reads and edits per-user restriction rows in a SQL Server database. It lists users, warehouses,
 * organisational units, cash stations and own-company bank accounts, plus the profile tables that
 * link a user Guid to one of those Ids. DanePolaczeniaZeStartu holds the server, database and
 * login settings, and BazaHelper keeps them in a static field. BazaHelper also shares one static
 * SqlConnection and one connection-string builder across all its methods. SprawdzPolaczenie must
 * run first, because it is the only place that writes a connection string into that shared
 * connection. Each query, insert or delete method opens the shared connection if needed, runs one
 * SQL statement, closes the connection in finally and passes errors on to the caller, except
 * PobierzNIP, which swallows them.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace zenrilor.dodatki.nexo
{
    /// <summary>
    /// Dane połączenia ze startu aplikacji
    /// </summary>
    public class DanePolaczeniaZeStartu
    {
        /// <summary>
        /// The setters are internal, so code outside this assembly can only supply values through
        /// the constructors or Ustaw. Serwer and Baza become DataSource and InitialCatalog in
        /// BazaHelper.SprawdzPolaczenie.
        /// </summary>
        public string Serwer { get; internal set; }
        public string Baza { get; internal set; }
        /// <summary>
        /// When true, SprawdzPolaczenie turns on integrated (Windows) security and leaves BazaUser
        /// and BazaPassword out of the connection string. When false, those two are used as the SQL
        /// login.
        /// </summary>
        public bool Autentykacja { get; internal set; }
        public string BazaUser { get; internal set; }
        public string BazaPassword { get; internal set; }
        /// <summary>
        /// Leaves every value at its type default (null strings, Autentykacja false), so the values
        /// should be filled through Ustaw before SprawdzPolaczenie reads them.
        /// </summary>
        public DanePolaczeniaZeStartu() { }
        /// <summary>
        /// The defaults select integrated security. The user and password arguments only matter
        /// when autentykacja is passed as false.
        /// </summary>
        public DanePolaczeniaZeStartu(string serwer, string baza, bool autentykacja = true, string user = "sa", string pass = "")
        {
            this.Serwer = serwer;
            this.Baza = baza;
            this.Autentykacja = autentykacja;
            this.BazaUser = user;
            this.BazaPassword = pass;
        }
        /// <summary>
        /// Overwrites all five values at once, with the same defaults as the constructor, so an
        /// instance already held in BazaHelper.DanePolaczenia can be repointed. The new values take
        /// effect only at the next SprawdzPolaczenie call, which rebuilds the connection string
        /// from them.
        /// </summary>
        public void Ustaw(string serwer, string baza, bool autentykacja = true, string user = "sa", string pass = "")
        {
            this.Serwer = serwer;
            this.Baza = baza;
            this.Autentykacja = autentykacja;
            this.BazaUser = user;
            this.BazaPassword = pass;
        }
    }
    /// <summary>
    /// Static data-access layer. Every method works on the shared static fields below, so calls are
    /// not independent: they all reuse one connection object.
    /// </summary>
    public static class BazaHelper
    {
        /// <summary>
        /// Filled from DanePolaczenia in SprawdzPolaczenie. Its ConnectionString is what sqlConn
        /// receives.
        /// </summary>
        public static SqlConnectionStringBuilder serverConnBuilder = new SqlConnectionStringBuilder();
        /// <summary>
        /// The one connection that every method uses. It starts without a connection string, so the
        /// Pobierz, Dodaj and Usun methods can only open it after SprawdzPolaczenie has assigned
        /// one.
        /// </summary>
        public static SqlConnection sqlConn = new SqlConnection();
        /// <summary>
        /// The caller must set this before SprawdzPolaczenie runs. While it is null,
        /// SprawdzPolaczenie hits a NullReferenceException on its first read and passes it on.
        /// </summary>
        public static DanePolaczeniaZeStartu DanePolaczenia = null;

        /// <summary>
        /// Zamkniecie połączenia
        /// </summary>
        public static void Zamknij()
        {
            try
            {
                // Close and Dispose run only when the connection is open, so an already closed
                // connection is left untouched. Any error during closing is caught and ignored, so
                // Zamknij never throws.
                if (sqlConn.State == System.Data.ConnectionState.Open)
                {
                    sqlConn.Close();
                    sqlConn.Dispose();
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Metoda sprawdza poprawność połączenia (zwraca true, jeśli OK, a w przypadku wyjątku zwraca go spowrotem w wywołaniu)
        /// </summary>
        public static bool SprawdzPolaczenie()
        {
            // Wynik stays false only when an exception occurs, and every exception is rethrown. In
            // practice the method therefore returns true or throws.
            bool Wynik = false;
            try
            {
                // The connection string is rebuilt from DanePolaczenia on every call, so values
                // changed through Ustaw are picked up here.
                serverConnBuilder.DataSource = DanePolaczenia.Serwer;
                serverConnBuilder.InitialCatalog = DanePolaczenia.Baza;
                if (DanePolaczenia.Autentykacja)
                    serverConnBuilder.IntegratedSecurity = true;
                else
                {
                    // SQL-login path: the user and password come from DanePolaczenia.
                    serverConnBuilder.IntegratedSecurity = false;
                    serverConnBuilder.UserID = DanePolaczenia.BazaUser;
                    serverConnBuilder.Password = DanePolaczenia.BazaPassword;
                }
                // From this point sqlConn carries this connection string, which is how all the
                // other methods reach the database.
                sqlConn.ConnectionString = serverConnBuilder.ConnectionString;
                // Opening the connection is the actual test: login, server or database errors
                // surface here. The finally block closes the connection again, so a successful
                // check still leaves it closed.
                sqlConn.Open();
                Wynik = true;
            }
            catch (Exception Ex) { throw Ex; } //wyjątek wysyłamy dalej ze względu na wyświetlenie komunikatu
            finally { if (sqlConn.State == System.Data.ConnectionState.Open) sqlConn.Close(); }
            return Wynik;
        }
        /// <summary>
        /// Reads every row of Uzytkownicy into Uzytkownik objects, with Id as a Guid and Sygnatura
        /// and Nazwa as strings. An empty table yields an empty list rather than null.
        /// </summary>
        public static List<Uzytkownik> PobierzUzytkownikow()
        {
            List<Uzytkownik> lista = new List<Uzytkownik>();
            try
            {
                // The connection is opened only when it is not already open, so a connection left
                // open is reused. The finally block closes it in either case.
                if (sqlConn.State != System.Data.ConnectionState.Open)
                    sqlConn.Open();

                string sqltext = "SELECT Id, Sygnatura, Nazwa FROM [ModelDanychContainer].[Uzytkownicy]";

                SqlCommand cmd = new SqlCommand(sqltext, sqlConn);
                // Columns are read by position, so the SELECT list order must match the indexes
                // passed to GetGuid and GetString.
                using (SqlDataReader czytnik = cmd.ExecuteReader())
                {
                    while (czytnik.Read())
                    {
                        Uzytkownik user = new Uzytkownik();
                        // GetGuid needs a uniqueidentifier column. Any other column type throws
                        // InvalidCastException, which reaches the caller through the rethrow.
                        user.Id = czytnik.GetGuid(0);
                        user.Sygnatura = czytnik.GetString(1);
                        user.Nazwa = czytnik.GetString(2);
                        lista.Add(user);
                    }
                }
            }
            catch (Exception Ex) { throw Ex; } //wyjątek wysyłamy dalej ze względu na wyświetlenie komunikatu
            finally { if (sqlConn.State == System.Data.ConnectionState.Open) sqlConn.Close(); }
            return lista;
        }
        /// <summary>
        /// Same pattern as PobierzUzytkownikow, applied to Magazyny: Id is read as Int32, then
        /// Symbol and Nazwa.
        /// </summary>
        public static List<Magazyn> PobierzMagazyny()
        {
            List<Magazyn> lista = new List<Magazyn>();
            try
            {
                if (sqlConn.State != System.Data.ConnectionState.Open)
                    sqlConn.Open();

                string sqltext = "SELECT Id, Symbol, Nazwa FROM [ModelDanychContainer].[Magazyny]";

                SqlCommand cmd = new SqlCommand(sqltext, sqlConn);
                using (SqlDataReader czytnik = cmd.ExecuteReader())
                {
                    while (czytnik.Read())
                    {
                        Magazyn mag = new Magazyn();
                        // GetInt32 needs an int column. This Id is the value later written to
                        // MagazynProfile.Magazyn_Id by Dodaj_BlokadeMagazynu.
                        mag.Id = czytnik.GetInt32(0);
                        mag.Symbol = czytnik.GetString(1);
                        mag.Nazwa = czytnik.GetString(2);
                        lista.Add(mag);
                    }
                }
            }
            catch (Exception Ex) { throw Ex; } //wyjątek wysyłamy dalej ze względu na wyświetlenie komunikatu
            finally { if (sqlConn.State == System.Data.ConnectionState.Open) sqlConn.Close(); }
            return lista;
        }
        /// <summary>
        /// Organisational units from JednostkiOrganizacyjne. Only Id and Symbol are selected and
        /// set.
        /// </summary>
        public static List<Oddzial> PobierzOddzialy()
        {
            List<Oddzial> lista = new List<Oddzial>();
            try
            {
                if (sqlConn.State != System.Data.ConnectionState.Open)
                    sqlConn.Open();

                string sqltext = "SELECT Id, Symbol FROM [ModelDanychContainer].[JednostkiOrganizacyjne]";

                SqlCommand cmd = new SqlCommand(sqltext, sqlConn);
                using (SqlDataReader czytnik = cmd.ExecuteReader())
                {
                    while (czytnik.Read())
                    {
                        Oddzial oddzial = new Oddzial();
                        oddzial.Id = czytnik.GetInt32(0);
                        oddzial.Symbol = czytnik.GetString(1);
                        lista.Add(oddzial);
                    }
                }
            }
            catch (Exception Ex) { throw Ex; } //wyjątek wysyłamy dalej ze względu na wyświetlenie komunikatu
            finally { if (sqlConn.State == System.Data.ConnectionState.Open) sqlConn.Close(); }
            return lista;
        }
        /// <summary>
        /// Cash stations from CentraGromadzeniaFinansow_StanowiskoKasowe, read as an Int32 Id,
        /// Symbol and Opis.
        /// </summary>
        public static List<StanowiskoKasowe> PobierzStanowiskaKasowe()
        {
            List<StanowiskoKasowe> lista = new List<StanowiskoKasowe>();
            try
            {
                if (sqlConn.State != System.Data.ConnectionState.Open)
                    sqlConn.Open();

                string sqltext = "SELECT Id, Symbol, Opis FROM [ModelDanychContainer].[CentraGromadzeniaFinansow_StanowiskoKasowe]";

                SqlCommand cmd = new SqlCommand(sqltext, sqlConn);
                using (SqlDataReader czytnik = cmd.ExecuteReader())
                {
                    while (czytnik.Read())
                    {
                        StanowiskoKasowe sk = new StanowiskoKasowe();
                        sk.Id = czytnik.GetInt32(0);
                        sk.Symbol = czytnik.GetString(1);
                        sk.Opis = czytnik.GetString(2);
                        lista.Add(sk);
                    }
                }
            }
            catch (Exception Ex) { throw Ex; } //wyjątek wysyłamy dalej ze względu na wyświetlenie komunikatu
            finally { if (sqlConn.State == System.Data.ConnectionState.Open) sqlConn.Close(); }
            return lista;
        }
        /// <summary>
        /// Lists the bank accounts owned by the own company and fills Rachunek with the Id, Nazwa,
        /// Numer, the bank's short name and the currency symbol.
        /// </summary>
        public static List<Rachunek> PobierzRachunki()
        {
            List<Rachunek> lista = new List<Rachunek>();
            try
            {
                if (sqlConn.State != System.Data.ConnectionState.Open)
                    sqlConn.Open();

                // Extent1 and Extent2 join the general finance-centre row to its bank-account row
                // through their shared Id. Join4 keeps only accounts whose Wlasciciel_Id points to
                // a Firma or MojaFirma subject, and the final WHERE narrows this to MojaFirma.
                // Join7 adds the bank subject's NazwaSkrocona through PodmiotBankowy_Id, and
                // Extent10 adds the currency Symbol through Waluta_Id.
                string sqltext = @"SELECT 
    [Extent1].[Id] AS[Id], 
    [Extent1].[Nazwa] AS[Nazwa], 
    [Extent2].[Numer] AS[Numer], 
    [Join7].[NazwaSkrocona] AS[NazwaSkrocona], 
    [Extent10].[Symbol] AS[Symbol], 
    [Extent2].[RodzajBankowosci] AS[RodzajBankowosci], 
    [Extent2].[JestRachunkiemVAT] AS[JestRachunkiemVAT]
    FROM [ModelDanychContainer].[CentraGromadzeniaFinansow] AS[Extent1]
    INNER JOIN[ModelDanychContainer].[CentraGromadzeniaFinansow_RachunekBankowy] AS[Extent2] ON[Extent1].[Id] = [Extent2].[Id]
    INNER JOIN(SELECT[Extent3].[__MdmDiscriminator__] AS[__MdmDiscriminator__1], [Join3].[Id2], [Join3].[__MdmDiscriminator__2]
        FROM  [ModelDanychContainer].[Firmy] AS [Extent3]
        INNER JOIN  (SELECT[Extent4].[Id] AS[Id2], [Extent4].[__MdmDiscriminator__] AS [__MdmDiscriminator__2]
            FROM   [ModelDanychContainer].[Podmioty] AS [Extent4]
            LEFT OUTER JOIN [ModelDanychContainer].[Firmy] AS[Extent5] ON ([Extent5].[Firma_Podmiot_Id] IS NOT NULL) AND([Extent4].[Id] = [Extent5].[Firma_Podmiot_Id])
            LEFT OUTER JOIN[ModelDanychContainer].[CentraGromadzeniaFinansow_RachunekBankowy] AS[Extent6] ON([Extent6].[WlascicielPodstawowego_Id] IS NOT NULL) AND([Extent4].[Id] = [Extent6].[WlascicielPodstawowego_Id]) ) AS[Join3] ON[Join3].[Id2] = [Extent3].[Firma_Podmiot_Id] ) AS[Join4] ON([Join4].[__MdmDiscriminator__2] IN(N'Podmiot', N'PodmiotMojaFirma')) AND([Extent2].[Wlasciciel_Id] = [Join4].[Id2]) AND([Join4].[__MdmDiscriminator__1] IN(N'Firma', N'MojaFirma'))
    LEFT OUTER JOIN(SELECT[Extent7].[Id] AS[Id3], [Extent7].[NazwaSkrocona] AS[NazwaSkrocona], [Extent7].[__MdmDiscriminator__] AS[__MdmDiscriminator__3]
        FROM[ModelDanychContainer].[Podmioty] AS[Extent7]
        LEFT OUTER JOIN[ModelDanychContainer].[Firmy] AS[Extent8] ON([Extent8].[Firma_Podmiot_Id] IS NOT NULL) AND([Extent7].[Id] = [Extent8].[Firma_Podmiot_Id])
        LEFT OUTER JOIN[ModelDanychContainer].[CentraGromadzeniaFinansow_RachunekBankowy] AS[Extent9] ON([Extent9].[WlascicielPodstawowego_Id] IS NOT NULL) AND([Extent7].[Id] = [Extent9].[WlascicielPodstawowego_Id]) ) AS[Join7] ON([Join7].[__MdmDiscriminator__3] IN(N'Podmiot', N'PodmiotMojaFirma')) AND([Extent2].[PodmiotBankowy_Id] = [Join7].[Id3])
    LEFT OUTER JOIN[ModelDanychContainer].[Waluty] AS[Extent10] ON[Extent2].[Waluta_Id] = [Extent10].[Id]
    LEFT OUTER JOIN(SELECT[Extent11].[Id] AS[Id1], [Extent13].[Id] AS[Id4]
        FROM[ModelDanychContainer].[Podmioty] AS[Extent11]
        LEFT OUTER JOIN[ModelDanychContainer].[Firmy] AS[Extent12] ON([Extent12].[Firma_Podmiot_Id] IS NOT NULL) AND([Extent11].[Id] = [Extent12].[Firma_Podmiot_Id])
        INNER JOIN[ModelDanychContainer].[CentraGromadzeniaFinansow_RachunekBankowy] AS[Extent13] ON([Extent13].[WlascicielPodstawowego_Id] IS NOT NULL) AND([Extent11].[Id] = [Extent13].[WlascicielPodstawowego_Id])
        WHERE[Extent11].[__MdmDiscriminator__] IN(N'Podmiot', N'PodmiotMojaFirma') ) AS[Filter1] ON[Extent1].[Id] = [Filter1].[Id4]
    WHERE[Join4].[__MdmDiscriminator__1] = N'MojaFirma'";

                SqlCommand cmd = new SqlCommand(sqltext, sqlConn);
                using (SqlDataReader czytnik = cmd.ExecuteReader())
                {
                    while (czytnik.Read())
                    {
                        Rachunek r = new Rachunek();
                        // Positions 0 to 4 follow the SELECT list order: Id, Nazwa, Numer,
                        // NazwaSkrocona and Symbol.
                        r.Id = czytnik.GetInt32(0);
                        r.Nazwa = czytnik.GetString(1);
                        r.Numer = czytnik.GetString(2);
                        r.NazwaSkrocona = czytnik.GetString(3);
                        r.Symbol = czytnik.GetString(4);
                        lista.Add(r);
                    }
                }
            }
            catch (Exception Ex) { throw Ex; } //wyjątek wysyłamy dalej ze względu na wyświetlenie komunikatu
            finally { if (sqlConn.State == System.Data.ConnectionState.Open) sqlConn.Close(); }
            return lista;
        }
        /// <summary>
        /// Loads the warehouse restriction rows from MagazynProfile, where each row links a user
        /// Guid to a warehouse Id. These lists pair with the Dodaj_ and Usun_ methods below.
        /// </summary>
        public static List<BlokadaMagazyn> PobierzBlokadyMagazynu()
        {
            List<BlokadaMagazyn> lista = new List<BlokadaMagazyn>();
            try
            {
                if (sqlConn.State != System.Data.ConnectionState.Open)
                    sqlConn.Open();

                string sqltext = "SELECT Id, Magazyn_Id, Uzytkownik_Id FROM [ModelDanychContainer].[MagazynProfile]";

                SqlCommand cmd = new SqlCommand(sqltext, sqlConn);
                using (SqlDataReader czytnik = cmd.ExecuteReader())
                {
                    while (czytnik.Read())
                    {
                        BlokadaMagazyn bm = new BlokadaMagazyn();
                        bm.Id = czytnik.GetInt32(0);
                        bm.MagazynId = czytnik.GetInt32(1);
                        // Read as a Guid to match Uzytkownik.Id from PobierzUzytkownikow, so
                        // restriction rows can be matched to users by that value.
                        bm.UzytkownikId = czytnik.GetGuid(2);
                        lista.Add(bm);
                    }
                }
            }
            catch (Exception Ex) { throw Ex; } //wyjątek wysyłamy dalej ze względu na wyświetlenie komunikatu
            finally { if (sqlConn.State == System.Data.ConnectionState.Open) sqlConn.Close(); }
            return lista;
        }
        /// <summary>
        /// Organisational-unit restrictions. The JednostkaOrganizacyjna_Id column is stored in
        /// OddzialId.
        /// </summary>
        public static List<BlokadaOddzial> PobierzBlokadyOddzialow()
        {
            List<BlokadaOddzial> lista = new List<BlokadaOddzial>();
            try
            {
                if (sqlConn.State != System.Data.ConnectionState.Open)
                    sqlConn.Open();

                string sqltext = "SELECT Id, JednostkaOrganizacyjna_Id, Uzytkownik_Id FROM [ModelDanychContainer].[JednostkaOrganizacyjnaProfile]";

                SqlCommand cmd = new SqlCommand(sqltext, sqlConn);
                using (SqlDataReader czytnik = cmd.ExecuteReader())
                {
                    while (czytnik.Read())
                    {
                        BlokadaOddzial bo = new BlokadaOddzial();
                        bo.Id = czytnik.GetInt32(0);
                        bo.OddzialId = czytnik.GetInt32(1);
                        bo.UzytkownikId = czytnik.GetGuid(2);
                        lista.Add(bo);
                    }
                }
            }
            catch (Exception Ex) { throw Ex; } //wyjątek wysyłamy dalej ze względu na wyświetlenie komunikatu
            finally { if (sqlConn.State == System.Data.ConnectionState.Open) sqlConn.Close(); }
            return lista;
        }
        /// <summary>
        /// Cash-station restrictions. This table names its columns without underscores
        /// (StanowiskoKasoweId, UzytkownikId), unlike MagazynProfile and
        /// JednostkaOrganizacyjnaProfile.
        /// </summary>
        public static List<BlokadaStanowiskoKasowe> PobierzBlokadyStanowiskKasowych()
        {
            List<BlokadaStanowiskoKasowe> lista = new List<BlokadaStanowiskoKasowe>();
            try
            {
                if (sqlConn.State != System.Data.ConnectionState.Open)
                    sqlConn.Open();

                string sqltext = "SELECT Id, StanowiskoKasoweId, UzytkownikId FROM [ModelDanychContainer].[StanowiskoKasoweProfile]";

                SqlCommand cmd = new SqlCommand(sqltext, sqlConn);
                using (SqlDataReader czytnik = cmd.ExecuteReader())
                {
                    while (czytnik.Read())
                    {
                        BlokadaStanowiskoKasowe bsk = new BlokadaStanowiskoKasowe();
                        bsk.Id = czytnik.GetInt32(0);
                        bsk.StanowiskoKasoweId = czytnik.GetInt32(1);
                        bsk.UzytkownikId = czytnik.GetGuid(2);
                        lista.Add(bsk);
                    }
                }
            }
            catch (Exception Ex) { throw Ex; } //wyjątek wysyłamy dalej ze względu na wyświetlenie komunikatu
            finally { if (sqlConn.State == System.Data.ConnectionState.Open) sqlConn.Close(); }
            return lista;
        }
        /// <summary>
        /// Bank-account restrictions from RachunekBankowyProfile, which uses the same
        /// underscore-free column names as StanowiskoKasoweProfile.
        /// </summary>
        public static List<BlokadaRachunek> PobierzBlokadyRachunkow()
        {
            List<BlokadaRachunek> lista = new List<BlokadaRachunek>();
            try
            {
                if (sqlConn.State != System.Data.ConnectionState.Open)
                    sqlConn.Open();

                string sqltext = "SELECT Id, RachunekBankowyId, UzytkownikId FROM [ModelDanychContainer].[RachunekBankowyProfile]";

                SqlCommand cmd = new SqlCommand(sqltext, sqlConn);
                using (SqlDataReader czytnik = cmd.ExecuteReader())
                {
                    while (czytnik.Read())
                    {
                        BlokadaRachunek br = new BlokadaRachunek();
                        br.Id = czytnik.GetInt32(0);
                        br.RachunekBankowyId = czytnik.GetInt32(1);
                        br.UzytkownikId = czytnik.GetGuid(2);
                        lista.Add(br);
                    }
                }
            }
            catch (Exception Ex) { throw Ex; } //wyjątek wysyłamy dalej ze względu na wyświetlenie komunikatu
            finally { if (sqlConn.State == System.Data.ConnectionState.Open) sqlConn.Close(); }
            return lista;
        }

        /// <summary>
        /// Inserts one MagazynProfile row for the given user and warehouse. No Id is supplied, so
        /// the database provides it. The code does not check for an existing pair first, so any
        /// rule against duplicates lives in the database, and a violation reaches the caller as an
        /// exception.
        /// </summary>
        public static bool Dodaj_BlokadeMagazynu(Uzytkownik user, Magazyn mag)
        {
            bool Wynik = false;
            try
            {
                if (sqlConn.State != System.Data.ConnectionState.Open)
                    sqlConn.Open();

                string sqltext = "INSERT INTO [ModelDanychContainer].[MagazynProfile] (Uzytkownik_Id, Magazyn_Id) VALUES (@v1, @v2)";

                SqlCommand cmd = new SqlCommand(sqltext, sqlConn);
                // The values are passed as parameters, not concatenated into the SQL text. @v1
                // carries the user Guid and @v2 the warehouse Int32 Id.
                cmd.Parameters.AddWithValue("@v1", user.Id);
                cmd.Parameters.AddWithValue("@v2", mag.Id);

                // True when at least one row was written. A successful single-row INSERT reports
                // 1.
                if (cmd.ExecuteNonQuery() > 0)
                    Wynik = true;
            }
            catch (Exception e) { throw e; }
            finally { if (sqlConn.State == System.Data.ConnectionState.Open) sqlConn.Close(); }
            return Wynik;
        }
        /// <summary>
        /// Deletes by the user and warehouse pair, not by blokada.Id, so every row with that pair
        /// is removed, duplicates included. Returns false when nothing matched, for example when
        /// the restriction was already deleted.
        /// </summary>
        public static bool Usun_BlokadeMagazynu(BlokadaMagazyn blokada)
        {
            bool Wynik = false;
            try
            {
                if (sqlConn.State != System.Data.ConnectionState.Open)
                    sqlConn.Open();

                string sqltext = "DELETE FROM [ModelDanychContainer].[MagazynProfile] WHERE Uzytkownik_Id = @v1 AND Magazyn_Id = @v2";

                SqlCommand cmd = new SqlCommand(sqltext, sqlConn);
                cmd.Parameters.AddWithValue("@v1", blokada.UzytkownikId);
                cmd.Parameters.AddWithValue("@v2", blokada.MagazynId);

                if (cmd.ExecuteNonQuery() > 0)
                    Wynik = true;
            }
            catch (Exception e) { throw e; }
            finally { if (sqlConn.State == System.Data.ConnectionState.Open) sqlConn.Close(); }
            return Wynik;
        }
        /// <summary>
        /// Same insert pattern for JednostkaOrganizacyjnaProfile, taking the unit Id from oddzial.
        /// </summary>
        public static bool Dodaj_BlokadeOddzialu(Uzytkownik user, Oddzial oddzial)
        {
            bool Wynik = false;
            try
            {
                if (sqlConn.State != System.Data.ConnectionState.Open)
                    sqlConn.Open();

                string sqltext = "INSERT INTO [ModelDanychContainer].[JednostkaOrganizacyjnaProfile] (Uzytkownik_Id, JednostkaOrganizacyjna_Id) VALUES (@v1, @v2)";

                SqlCommand cmd = new SqlCommand(sqltext, sqlConn);
                cmd.Parameters.AddWithValue("@v1", user.Id);
                cmd.Parameters.AddWithValue("@v2", oddzial.Id);

                if (cmd.ExecuteNonQuery() > 0)
                    Wynik = true;
            }
            catch (Exception e) { throw e; }
            finally { if (sqlConn.State == System.Data.ConnectionState.Open) sqlConn.Close(); }
            return Wynik;
        }
        /// <summary>
        /// Deletes every JednostkaOrganizacyjnaProfile row for this user and blokada.OddzialId, and
        /// returns true if at least one row was removed.
        /// </summary>
        public static bool Usun_BlokadeOddzialu(BlokadaOddzial blokada)
        {
            bool Wynik = false;
            try
            {
                if (sqlConn.State != System.Data.ConnectionState.Open)
                    sqlConn.Open();

                string sqltext = "DELETE FROM [ModelDanychContainer].[JednostkaOrganizacyjnaProfile] WHERE Uzytkownik_Id = @v1 AND JednostkaOrganizacyjna_Id = @v2";

                SqlCommand cmd = new SqlCommand(sqltext, sqlConn);
                cmd.Parameters.AddWithValue("@v1", blokada.UzytkownikId);
                cmd.Parameters.AddWithValue("@v2", blokada.OddzialId);

                if (cmd.ExecuteNonQuery() > 0)
                    Wynik = true;
            }
            catch (Exception e) { throw e; }
            finally { if (sqlConn.State == System.Data.ConnectionState.Open) sqlConn.Close(); }
            return Wynik;
        }
        /// <summary>
        /// Inserts into StanowiskoKasoweProfile using that table's underscore-free column names,
        /// which must stay in step with the matching DELETE and SELECT.
        /// </summary>
        public static bool Dodaj_BlokadeStanowiskoKasowe(Uzytkownik user, StanowiskoKasowe stanowisko)
        {
            bool Wynik = false;
            try
            {
                if (sqlConn.State != System.Data.ConnectionState.Open)
                    sqlConn.Open();

                string sqltext = "INSERT INTO [ModelDanychContainer].[StanowiskoKasoweProfile] (UzytkownikId, StanowiskoKasoweId) VALUES (@v1, @v2)";

                SqlCommand cmd = new SqlCommand(sqltext, sqlConn);
                cmd.Parameters.AddWithValue("@v1", user.Id);
                cmd.Parameters.AddWithValue("@v2", stanowisko.Id);

                if (cmd.ExecuteNonQuery() > 0)
                    Wynik = true;
            }
            catch (Exception e) { throw e; }
            finally { if (sqlConn.State == System.Data.ConnectionState.Open) sqlConn.Close(); }
            return Wynik;
        }
        /// <summary>
        /// Removes all rows for the user and cash-station pair. Returns false when no such row
        /// existed.
        /// </summary>
        public static bool Usun_BlokadeStanowiskaKasowego(BlokadaStanowiskoKasowe blokada)
        {
            bool Wynik = false;
            try
            {
                if (sqlConn.State != System.Data.ConnectionState.Open)
                    sqlConn.Open();

                string sqltext = "DELETE FROM [ModelDanychContainer].[StanowiskoKasoweProfile] WHERE UzytkownikId = @v1 AND StanowiskoKasoweId = @v2";

                SqlCommand cmd = new SqlCommand(sqltext, sqlConn);
                cmd.Parameters.AddWithValue("@v1", blokada.UzytkownikId);
                cmd.Parameters.AddWithValue("@v2", blokada.StanowiskoKasoweId);

                if (cmd.ExecuteNonQuery() > 0)
                    Wynik = true;
            }
            catch (Exception e) { throw e; }
            finally { if (sqlConn.State == System.Data.ConnectionState.Open) sqlConn.Close(); }
            return Wynik;
        }
        /// <summary>
        /// Inserts a RachunekBankowyProfile row linking the user Guid to a Rachunek Id as read by
        /// PobierzRachunki.
        /// </summary>
        public static bool Dodaj_BlokadeRachunku(Uzytkownik user, Rachunek rachunek)
        {
            bool Wynik = false;
            try
            {
                if (sqlConn.State != System.Data.ConnectionState.Open)
                    sqlConn.Open();

                string sqltext = "INSERT INTO [ModelDanychContainer].[RachunekBankowyProfile] (UzytkownikId, RachunekBankowyId) VALUES (@v1, @v2)";

                SqlCommand cmd = new SqlCommand(sqltext, sqlConn);
                cmd.Parameters.AddWithValue("@v1", user.Id);
                cmd.Parameters.AddWithValue("@v2", rachunek.Id);

                if (cmd.ExecuteNonQuery() > 0)
                    Wynik = true;
            }
            catch (Exception e) { throw e; }
            finally { if (sqlConn.State == System.Data.ConnectionState.Open) sqlConn.Close(); }
            return Wynik;
        }
        /// <summary>
        /// Deletes by the user and RachunekBankowyId pair, like the other Usun_ methods, so all
        /// matching rows go.
        /// </summary>
        public static bool Usun_BlokadeRachunku(BlokadaRachunek blokada)
        {
            bool Wynik = false;
            try
            {
                if (sqlConn.State != System.Data.ConnectionState.Open)
                    sqlConn.Open();

                string sqltext = "DELETE FROM [ModelDanychContainer].[RachunekBankowyProfile] WHERE UzytkownikId = @v1 AND RachunekBankowyId = @v2";

                SqlCommand cmd = new SqlCommand(sqltext, sqlConn);
                cmd.Parameters.AddWithValue("@v1", blokada.UzytkownikId);
                cmd.Parameters.AddWithValue("@v2", blokada.RachunekBankowyId);

                if (cmd.ExecuteNonQuery() > 0)
                    Wynik = true;
            }
            catch (Exception e) { throw e; }
            finally { if (sqlConn.State == System.Data.ConnectionState.Open) sqlConn.Close(); }
            return Wynik;
        }
        /// <summary>
        /// Returns the NIPSformatowany value of the Podmioty row with Podtyp equal to 11, with
        /// spaces and hyphens removed.
        /// </summary>
        public static string PobierzNIP()
        {
            string nip = "";
            try
            {
                // Unlike the other readers, this method swallows errors: a failed open or query
                // returns whatever nip held at that point, normally its initial value, instead of
                // throwing.
                if (sqlConn.State != System.Data.ConnectionState.Open)
                    sqlConn.Open();

                string sqltext = "SELECT NIPSformatowany FROM [ModelDanychContainer].[Podmioty] WHERE Podtyp=11";

                SqlCommand cmd = new SqlCommand(sqltext, sqlConn);
                using (SqlDataReader czytnik = cmd.ExecuteReader())
                {
                    // If several rows match, the loop keeps the value from the last row read. When
                    // no row matches, nip keeps its initial value.
                    while (czytnik.Read())
                        nip = czytnik.GetString(0);
                }
            }
            catch (Exception) { }
            finally { if (sqlConn.State == System.Data.ConnectionState.Open) sqlConn.Close(); }
            // Strips separators, so for example "123-456-32-18" becomes "1234563218". This runs
            // after the finally block, so it also applies to a value left behind by a swallowed
            // error.
            nip = nip.Replace(" ", "").Replace("-", "").Trim();
            return nip;
        }
    }
}
