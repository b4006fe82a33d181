// Stand-in for SQL Server's query engine with the Subiekt nexo company databases: each database is one
// in-memory SQLite connection (Microsoft.Data.Sqlite) that does the real work; its schemas
// ([ModelDanychContainer], [InsLauncher]) are attached in-memory databases. The T-SQL that the program sends
// is rewritten just enough for SQLite to run it. A company database is loaded from its script, Nexo_*.sql.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SerwerNexoSql
{
    /// <summary>
    /// Runs the program's T-SQL on one in-memory SQLite connection per database, loaded from the
    /// Nexo_*.sql scripts; unlike SQL Server, nothing persists after Dispose, and one lock
    /// serializes every statement across all databases.
    /// </summary>
    public enum TypKolumny { Guid, Int, Tekst }

    public sealed class Kolumna
    {
        public string Nazwa;
        public TypKolumny Typ;
        public byte Rozmiar;
    }

    public sealed class ZbiorWynikow
    {
        public List<Kolumna> Kolumny = new List<Kolumna>();
        public List<object[]> Wiersze = new List<object[]>();
    }

    public sealed class WynikPolecenia
    {
        public List<ZbiorWynikow> Zbiory = new List<ZbiorWynikow>();
        public int Zmienione;
    }

    public sealed class Bazy : IDisposable
    {
        // łańcuchy (z N'...'), nazwy w nawiasach, komentarze, słowa, białe znaki, pozostałe znaki
        static readonly Regex Token = new Regex(@"[Nn]?'(?:[^']|'')*'|\[(?:[^\]]|\]\])*\]|--[^\n]*|/\*.*?\*/|\w+|\s+|.", RegexOptions.Singleline);
        static readonly Regex JesliObiekt = new Regex(@"^\s*IF\s+OBJECT_ID\('([^']*)'\)\s+IS\s+NULL\s+(.*?)\s+ELSE\s+(.*)$", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        static readonly Regex WykonajSql = new Regex(@"^\s*EXEC\s+sp_executesql\s+N'((?:[^']|'')*)'\s*,\s*N'(?:[^']|'')*'((?:\s*,\s*@\w+\s*=\s*@\w+)*)\s*$", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        static readonly Regex Przypisanie = new Regex(@"(@\w+)\s*=\s*(@\w+)");

        readonly Dictionary<string, SqliteConnection> polaczenia = new Dictionary<string, SqliteConnection>(StringComparer.OrdinalIgnoreCase);

        public Bazy(string folder)
        {
            polaczenia["master"] = Otworz();
            foreach (string plik in Directory.GetFiles(folder, "Nexo_*.sql").OrderBy(p => p, StringComparer.Ordinal))
            {
                string nazwa = Path.GetFileNameWithoutExtension(plik);
                polaczenia[nazwa] = Otworz();
                Wykonaj(File.ReadAllText(plik), nazwa, new Dictionary<string, object>());
            }
            // Unlike SQL Server's sysdatabases, this table has only name, dbid and crdate, and
            // crdate is the time the stub started.
            Wykonaj("CREATE TABLE sysdatabases (name NVARCHAR(128), dbid SMALLINT, crdate DATETIME)", "master", new Dictionary<string, object>());
            short dbid = 1;
            foreach (string nazwa in Nazwy)
                Wykonaj("INSERT INTO sysdatabases VALUES (@n, @id, @d)", "master", new Dictionary<string, object>
                {
                    ["@n"] = nazwa, ["@id"] = (long)dbid++, ["@d"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
                });
        }

        public IEnumerable<string> Nazwy => polaczenia.Keys.ToList();

        public bool Istnieje(string baza) => polaczenia.ContainsKey(baza);

        static SqliteConnection Otworz()
        {
            SqliteConnection c = new SqliteConnection("Data Source=:memory:");
            c.Open();
            return c;
        }

        /// <summary>
        /// Wykonuje polecenie T-SQL w bazie sesji (albo w bazie wskazanej nazwą trzyczłonową) z parametrami @nazwa.
        /// </summary>
        public WynikPolecenia Wykonaj(string sql, string bazaSesji, IDictionary<string, object> parametry)
        {
            lock (polaczenia)
            {
                // Only an IF OBJECT_ID(...) IS NULL ... ELSE ... covering the whole batch is
                // understood; other IF statements reach SQLite, which has no IF statement.
                Match m = JesliObiekt.Match(sql);
                if (m.Success)
                    return Wykonaj(CzyIstniejeObiekt(m.Groups[1].Value, bazaSesji) ? m.Groups[3].Value : m.Groups[2].Value, bazaSesji, parametry);

                m = WykonajSql.Match(sql);
                // Unlike SQL Server, sp_executesql is handled only when each argument is written
                // as @name = @outerParameter, not as a literal.
                if (m.Success)
                {
                    Dictionary<string, object> wewnetrzne = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    foreach (Match p in Przypisanie.Matches(m.Groups[2].Value))
                        wewnetrzne[p.Groups[1].Value] = parametry[p.Groups[2].Value];
                    return Wykonaj(m.Groups[1].Value.Replace("''", "'"), bazaSesji, wewnetrzne);
                }

                string baza = bazaSesji;
                string tekst = Przepisz(sql, ref baza);

                using (SqliteCommand cmd = polaczenia[baza].CreateCommand())
                {
                    cmd.CommandText = tekst;
                    foreach (KeyValuePair<string, object> p in parametry)
                        cmd.Parameters.AddWithValue(p.Key, p.Value is Guid g ? g.ToString("D") : p.Value ?? DBNull.Value);

                    WynikPolecenia wynik = new WynikPolecenia();
                    using (SqliteDataReader czytnik = cmd.ExecuteReader())
                    {
                        do
                        {
                            if (czytnik.FieldCount > 0)
                                wynik.Zbiory.Add(Czytaj(czytnik));
                        }
                        while (czytnik.NextResult());
                        wynik.Zmienione = Math.Max(0, czytnik.RecordsAffected);
                    }
                    return wynik;
                }
            }
        }

        bool CzyIstniejeObiekt(string nazwa, string bazaSesji)
        {
            try
            {
                Wykonaj("SELECT 1 FROM " + nazwa + " WHERE 1 = 0", bazaSesji, new Dictionary<string, object>());
                return true;
            }
            catch (SqliteException)
            {
                return false;
            }
        }

        static ZbiorWynikow Czytaj(SqliteDataReader czytnik)
        {
            ZbiorWynikow zbior = new ZbiorWynikow();
            string[] zadeklarowane = new string[czytnik.FieldCount];
            for (int i = 0; i < czytnik.FieldCount; i++)
            {
                try { zadeklarowane[i] = czytnik.GetDataTypeName(i).ToUpperInvariant(); }
                catch (InvalidOperationException) { zadeklarowane[i] = ""; }
            }

            while (czytnik.Read())
            {
                object[] wiersz = new object[czytnik.FieldCount];
                czytnik.GetValues(wiersz);
                zbior.Wiersze.Add(wiersz);
            }

            // typ kolumny wg typu zadeklarowanego, a dla wyrażeń wg wartości
            for (int i = 0; i < czytnik.FieldCount; i++)
            {
                List<object> wartosci = zbior.Wiersze.Select(w => w[i]).Where(v => v != DBNull.Value).ToList();
                Kolumna k = new Kolumna { Nazwa = czytnik.GetName(i), Typ = TypKolumny.Tekst };
                // Unlike SQL Server, only uniqueidentifier and integer columns keep a type; dates,
                // decimals and all other values become invariant-culture strings.
                if (zadeklarowane[i].Contains("UNIQUEIDENTIFIER"))
                    k.Typ = TypKolumny.Guid;
                else if (wartosci.All(v => v is long) && (wartosci.Count > 0 || zadeklarowane[i].Contains("INT")))
                {
                    k.Typ = TypKolumny.Int;
                    k.Rozmiar = (byte)(wartosci.All(v => (long)v >= int.MinValue && (long)v <= int.MaxValue) ? 4 : 8);
                }
                else
                {
                    foreach (object[] wiersz in zbior.Wiersze)
                        if (wiersz[i] != DBNull.Value)
                            wiersz[i] = Convert.ToString(wiersz[i], CultureInfo.InvariantCulture);
                }
                zbior.Kolumny.Add(k);
            }
            return zbior;
        }

        /// <summary>
        /// T-SQL na SQLite: N'...' bez N, [Baza].[Schemat].[Tabela] i master..tabela bez bazy (ta staje się bazą polecenia),
        /// CREATE SCHEMA jako dołączona baza w pamięci, INT IDENTITY jako INTEGER PRIMARY KEY, uniqueidentifier bez rozróżniania wielkości liter.
        /// </summary>
        string Przepisz(string sql, ref string baza)
        {
            List<string> t = Token.Matches(sql).Select(m => m.Value).ToList();
            for (int i = 0; i < t.Count; i++)
            {
                string s = t[i];
                string nazwa = s.StartsWith("[") ? s.Substring(1, s.Length - 2).Replace("]]", "]") : s;
                if (s.Length > 1 && (s[0] == 'N' || s[0] == 'n') && s[1] == '\'')
                    t[i] = s.Substring(1);
                else if (polaczenia.ContainsKey(nazwa) && (i == 0 || t[i - 1] != ".") && i + 3 < t.Count && t[i + 1] == "." && (t[i + 2] == "." || t[i + 3] == "."))
                {
                    baza = nazwa;
                    t.RemoveRange(i, t[i + 2] == "." ? 3 : 2);
                    i--;
                }
                else if (nazwa.Equals("IDENTITY", StringComparison.OrdinalIgnoreCase) && i + 1 < t.Count && t[i + 1] == "(")
                {
                    t.RemoveRange(i, t.IndexOf(")", i) - i + 1);
                    int j = i - 1;
                    while (string.IsNullOrWhiteSpace(t[j])) j--;
                    if (t[j].Equals("INT", StringComparison.OrdinalIgnoreCase)) t[j] = "INTEGER";
                    i--;
                }
                else if (nazwa.Equals("UNIQUEIDENTIFIER", StringComparison.OrdinalIgnoreCase))
                    t[i] = s + " COLLATE NOCASE";
                else if (s.Equals("CREATE", StringComparison.OrdinalIgnoreCase) && i + 2 < t.Count && t[i + 2].Equals("SCHEMA", StringComparison.OrdinalIgnoreCase))
                {
                    t[i] = "ATTACH ':memory:' AS";
                    t.RemoveRange(i + 1, 2);
                }
            }
            return string.Concat(t);
        }

        public void Dispose()
        {
            foreach (SqliteConnection c in polaczenia.Values)
                c.Dispose();
        }
    }
}
