// Stand-in for Microsoft SQL Server with the Subiekt nexo company databases: a small TDS 7.4 server on 127.0.0.1
// that System.Data.SqlClient connects to. It knows only what the program sends: PRELOGIN (no TLS), LOGIN7 with
// the one SQL login it was started with, SQL batches and sp_executesql RPCs; the statements run in Bazy (SQLite).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace SerwerNexoSql
{
    /// <summary>
    /// Accepts loopback TCP connections and serves each on its own task. TDS packets are put back
    /// together into one message, which is answered as a PRELOGIN, login, SQL batch or RPC with
    /// tokens gathered in an Odpowiedz buffer, and statements run through Bazy. Unlike SQL Server,
    /// it closes the connection on any other request type, such as attention.
    /// </summary>
    public sealed class SerwerTds : IDisposable
    {
        static readonly byte[] Kolacja = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        readonly TcpListener sluchacz;
        readonly string uzytkownik;
        readonly string haslo;

        public Bazy Bazy { get; }

        public int Port => ((IPEndPoint)sluchacz.LocalEndpoint).Port;

        /// <param name="port">0 wybiera wolny port</param>
        public SerwerTds(int port, string uzytkownik, string haslo)
        {
            this.uzytkownik = uzytkownik;
            this.haslo = haslo;
            Bazy = new Bazy(AppContext.BaseDirectory);
            sluchacz = new TcpListener(IPAddress.Loopback, port);
        }

        public void Start()
        {
            sluchacz.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient klient;
                    try { klient = await sluchacz.AcceptTcpClientAsync(); }
                    catch (Exception) { return; } // serwer zatrzymany
                    _ = Task.Run(() => Obsluz(klient));
                }
            });
        }

        public void Dispose()
        {
            sluchacz.Stop();
            Bazy.Dispose();
        }

        void Obsluz(TcpClient klient)
        {
            using (klient)
            using (NetworkStream strumien = klient.GetStream())
            {
                string baza = "master";
                try
                {
                    while (true)
                    {
                        byte[] dane = CzytajKomunikat(strumien, out byte typ);
                        if (dane == null)
                            return;

                        Odpowiedz o = new Odpowiedz();
                        bool dalej = true;
                        switch (typ)
                        {
                            case 0x12: PreLogin(o); break;
                            case 0x10: dalej = Logowanie(dane, o, ref baza); break;
                            case 0x01: Polecenie(dane, o, baza); break;
                            case 0x03: Procedura(dane, o, baza); break;
                            default: return;
                        }
                        Wyslij(strumien, o.Bajty());
                        if (!dalej)
                            return;
                    }
                }
                catch (IOException) { }
                catch (ObjectDisposedException) { }
            }
        }

        static byte[] CzytajKomunikat(Stream strumien, out byte typ)
        {
            MemoryStream dane = new MemoryStream();
            byte[] naglowek = new byte[8];
            while (true)
            {
                try { strumien.ReadExactly(naglowek); }
                catch (EndOfStreamException) { typ = 0; return null; }
                typ = naglowek[0];
                byte[] tresc = new byte[((naglowek[2] << 8) | naglowek[3]) - 8];
                strumien.ReadExactly(tresc);
                dane.Write(tresc);
                if ((naglowek[1] & 0x01) != 0) // koniec komunikatu
                    return dane.ToArray();
            }
        }

        static void Wyslij(Stream strumien, byte[] dane)
        {
            const int MaksDanych = 4096 - 8;
            byte numer = 1;
            int poz = 0;
            do
            {
                int n = Math.Min(MaksDanych, dane.Length - poz);
                byte[] pakiet = new byte[n + 8];
                pakiet[0] = 0x04; // tabular result
                pakiet[1] = (byte)(poz + n >= dane.Length ? 1 : 0);
                pakiet[2] = (byte)((n + 8) >> 8);
                pakiet[3] = (byte)(n + 8);
                pakiet[6] = numer++;
                Array.Copy(dane, poz, pakiet, 8, n);
                strumien.Write(pakiet);
                poz += n;
            }
            while (poz < dane.Length);
        }

        static void PreLogin(Odpowiedz o)
        {
            // VERSION, ENCRYPTION (0x02: nieobsługiwane, bez TLS), INSTOPT, THREADID, MARS
            byte[][] opcje = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
            int poz = opcje.Length * 5 + 1;
            for (int i = 0; i < opcje.Length; i++)
            {
                o.W.Write(new byte[] { (byte)i, (byte)(poz >> 8), (byte)poz, 0, (byte)opcje[i].Length });
                poz += opcje[i].Length;
            }
            o.W.Write((byte)0xFF);
            foreach (byte[] opcja in opcje)
                o.W.Write(opcja);
        }

        bool Logowanie(byte[] d, Odpowiedz o, ref string baza)
        {
            string Pole(int poz, bool zakodowane = false)
            {
                byte[] b = new byte[BitConverter.ToUInt16(d, poz + 2) * 2];
                Array.Copy(d, BitConverter.ToUInt16(d, poz), b, 0, b.Length);
                if (zakodowane)
                    for (int i = 0; i < b.Length; i++)
                    {
                        int x = b[i] ^ 0xA5;
                        b[i] = (byte)((x << 4) | (x >> 4));
                    }
                return Encoding.Unicode.GetString(b);
            }

            string user = Pole(40), podaneHaslo = Pole(44, true), podanaBaza = Pole(68);
            // Only the single login passed to the constructor is accepted, with name and password
            // compared as exact, case-sensitive strings.
            if (user != uzytkownik || podaneHaslo != haslo)
            {
                o.Blad(18456, 14, "Login failed for user '" + user + "'.");
                o.Done(0xFD, 0x0002, 0, 0);
                return false;
            }
            if (podanaBaza != "")
            {
                if (!Bazy.Istnieje(podanaBaza))
                {
                    o.Blad(4060, 11, "Cannot open database \"" + podanaBaza + "\" requested by the login. The login failed.");
                    o.Done(0xFD, 0x0002, 0, 0);
                    return false;
                }
                // The session database changes only here; a USE statement is not handled and
                // reaches SQLite, which has no USE statement.
                baza = podanaBaza;
            }

            string biezaca = baza;
            o.Token(0xE3, w => { w.Write((byte)1); o.BVarchar(w, biezaca); o.BVarchar(w, "master"); });
            o.Token(0xE3, w => { w.Write((byte)7); w.Write((byte)Kolacja.Length); w.Write(Kolacja); w.Write((byte)0); });
            o.Token(0xAD, w =>
            {
                w.Write((byte)1);
                w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
                o.BVarchar(w, "Microsoft SQL Server");
                w.Write(new byte[] { 15, 0, 0x07, 0xD0 });
            });
            string rozmiarPakietu = BitConverter.ToUInt32(d, 8).ToString();
            // The packet-size change always reports 4096, and Wyslij always splits responses at
            // 4096 bytes, whatever size the client asked for.
            o.Token(0xE3, w => { w.Write((byte)4); o.BVarchar(w, rozmiarPakietu); o.BVarchar(w, "4096"); });
            o.Done(0xFD, 0, 0, 0);
            return true;
        }

        void Polecenie(byte[] d, Odpowiedz o, string baza)
        {
            int naglowki = BitConverter.ToInt32(d, 0);
            string sql = Encoding.Unicode.GetString(d, naglowki, d.Length - naglowki);
            try
            {
                Wyniki(o, Bazy.Wykonaj(sql, baza, new Dictionary<string, object>()), 0xFD);
                o.Done(0xFD, 0, 0, 0);
            }
            catch (Exception ex)
            {
                // Every failure is reported as error 50000, severity 16, with the SQLite or .NET
                // message, unlike SQL Server's specific error numbers.
                o.Blad(50000, 16, ex.Message);
                o.Done(0xFD, 0x0002, 0, 0);
            }
        }

        // sp_executesql: @stmt, @params, potem parametry nazwane
        void Procedura(byte[] d, Odpowiedz o, string baza)
        {
            try
            {
                int p = BitConverter.ToInt32(d, 0);
                int dlugoscNazwy = BitConverter.ToUInt16(d, p);
                // Unlike SQL Server, only sp_executesql called by its procedure ID is accepted;
                // procedures called by name are rejected.
                if (dlugoscNazwy != 0xFFFF || BitConverter.ToUInt16(d, p + 2) != 10)
                    throw new NotSupportedException("Obsługiwana jest tylko procedura sp_executesql.");
                p += 6; // 0xFFFF, ProcID, flagi

                List<KeyValuePair<string, object>> parametry = new List<KeyValuePair<string, object>>();
                while (p < d.Length)
                {
                    int dl = d[p++];
                    string nazwa = Encoding.Unicode.GetString(d, p, dl * 2);
                    p += dl * 2 + 1; // nazwa, status
                    parametry.Add(new KeyValuePair<string, object>(nazwa, CzytajWartosc(d, ref p)));
                }

                Dictionary<string, object> nazwane = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                for (int i = 2; i < parametry.Count; i++)
                    nazwane[parametry[i].Key] = parametry[i].Value;

                Wyniki(o, Bazy.Wykonaj((string)parametry[0].Value, baza, nazwane), 0xFF);
                o.W.Write((byte)0x79); // RETURNSTATUS
                o.W.Write(0);
                o.Done(0xFE, 0, 0x00E0, 0);
            }
            catch (Exception ex)
            {
                o.Blad(50000, 16, ex.Message);
                o.Done(0xFE, 0x0002, 0, 0);
            }
        }

        static object CzytajWartosc(byte[] d, ref int p)
        {
            byte typ = d[p++];
            int dl;
            switch (typ)
            {
                case 0xE7: // NVARCHAR: u16 maks., kolacja, u16 długość
                    p += 7;
                    dl = BitConverter.ToUInt16(d, p);
                    p += 2;
                    if (dl == 0xFFFF)
                        return DBNull.Value;
                    break;
                case 0x63: // NTEXT: u32 maks., kolacja, u32 długość
                    p += 9;
                    dl = BitConverter.ToInt32(d, p);
                    p += 4;
                    break;
                case 0x24: // GUIDN
                case 0x26: // INTN
                    p++;
                    dl = d[p++];
                    if (dl == 0)
                        return DBNull.Value;
                    p += dl;
                    if (typ == 0x24)
                        return new Guid(new ReadOnlySpan<byte>(d, p - dl, dl));
                    switch (dl)
                    {
                        case 1: return (long)d[p - 1];
                        case 2: return (long)BitConverter.ToInt16(d, p - 2);
                        case 4: return (long)BitConverter.ToInt32(d, p - 4);
                        default: return BitConverter.ToInt64(d, p - 8);
                    }
                default:
                    // Only NVARCHAR, NTEXT, uniqueidentifier and integer parameters are read;
                    // other parameter types fail here.
                    throw new NotSupportedException("Nieobsługiwany typ parametru 0x" + typ.ToString("X2") + ".");
            }
            p += dl;
            return Encoding.Unicode.GetString(d, p - dl, dl);
        }

        static void Wyniki(Odpowiedz o, WynikPolecenia wynik, byte tokenDone)
        {
            foreach (ZbiorWynikow zbior in wynik.Zbiory)
            {
                o.W.Write((byte)0x81); // COLMETADATA
                o.W.Write((ushort)zbior.Kolumny.Count);
                foreach (Kolumna k in zbior.Kolumny)
                {
                    o.W.Write(0u);
                    o.W.Write((ushort)0x0009);
                    // Result columns are sent only as uniqueidentifier, int or bigint, or
                    // nvarchar(4000), so a client sees dates and decimals as strings.
                    if (k.Typ == TypKolumny.Guid)
                        o.W.Write(new byte[] { 0x24, 16 });
                    else if (k.Typ == TypKolumny.Int)
                        o.W.Write(new byte[] { 0x26, k.Rozmiar });
                    else
                    {
                        o.W.Write((byte)0xE7);
                        o.W.Write((ushort)8000);
                        o.W.Write(Kolacja);
                    }
                    o.BVarchar(o.W, k.Nazwa.Length > 128 ? k.Nazwa.Substring(0, 128) : k.Nazwa);
                }

                foreach (object[] wiersz in zbior.Wiersze)
                {
                    o.W.Write((byte)0xD1); // ROW
                    for (int i = 0; i < wiersz.Length; i++)
                    {
                        object v = wiersz[i];
                        Kolumna k = zbior.Kolumny[i];
                        if (k.Typ == TypKolumny.Tekst)
                        {
                            if (v == DBNull.Value)
                                o.W.Write((ushort)0xFFFF);
                            else
                            {
                                byte[] b = Encoding.Unicode.GetBytes((string)v);
                                o.W.Write((ushort)b.Length);
                                o.W.Write(b);
                            }
                        }
                        else if (v == DBNull.Value)
                            o.W.Write((byte)0);
                        else if (k.Typ == TypKolumny.Guid)
                        {
                            o.W.Write((byte)16);
                            o.W.Write(Guid.Parse(v.ToString()).ToByteArray());
                        }
                        else
                        {
                            o.W.Write(k.Rozmiar);
                            if (k.Rozmiar == 4) o.W.Write((int)(long)v); else o.W.Write((long)v);
                        }
                    }
                }
                o.Done(tokenDone, 0x0011, 0x00C1, zbior.Wiersze.Count);
            }
            if (wynik.Zbiory.Count == 0)
                o.Done(tokenDone, 0x0011, 0x00C3, wynik.Zmienione);
        }

        sealed class Odpowiedz
        {
            readonly MemoryStream bufor = new MemoryStream();
            public readonly BinaryWriter W;

            public Odpowiedz() { W = new BinaryWriter(bufor); }

            public byte[] Bajty() => bufor.ToArray();

            public void BVarchar(BinaryWriter w, string s)
            {
                w.Write((byte)s.Length);
                w.Write(Encoding.Unicode.GetBytes(s));
            }

            /// <summary>Token z długością u16 przed treścią.</summary>
            public void Token(byte token, Action<BinaryWriter> tresc)
            {
                W.Write(token);
                MemoryStream m = new MemoryStream();
                tresc(new BinaryWriter(m));
                W.Write((ushort)m.Length);
                W.Write(m.ToArray());
            }

            public void Done(byte token, ushort status, ushort polecenie, long wiersze)
            {
                W.Write(token);
                W.Write(status);
                W.Write(polecenie);
                W.Write(wiersze);
            }

            public void Blad(int numer, byte klasa, string tekst)
            {
                Token(0xAA, w =>
                {
                    w.Write(numer);
                    w.Write((byte)1);
                    w.Write(klasa);
                    w.Write((ushort)tekst.Length);
                    w.Write(Encoding.Unicode.GetBytes(tekst));
                    BVarchar(w, "SerwerNexoSql");
                    BVarchar(w, "");
                    // Every error carries line number 1 and server name SerwerNexoSql, not the
                    // line of the failing statement.
                    w.Write(1);
                });
            }
        }
    }
}
