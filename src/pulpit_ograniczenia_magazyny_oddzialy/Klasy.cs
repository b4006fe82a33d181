/*
 * Plain data holders with no logic beyond one computed property. Each Blokada class pairs a user
 * Guid with the int id of one resource and carries display names alongside. The other four classes
 * hold an int Id and text fields for those resources. No state is shared and no call order is
 * needed.
 */
using System;

namespace zenrilor.dodatki.nexo
{
    public class BlokadaMagazyn
    {
        /// <summary>
        /// The record's own Id, separate from MagazynId, which points at a Magazyn.
        /// </summary>
        public int Id { get; set; }
        public int MagazynId { get; set; }
        public Guid UzytkownikId { get; set; }
        public string MagazynNazwa { get; set; }
        public string UzytkownikNazwa { get; set; }
    }
    public class BlokadaOddzial
    {
        public int Id { get; set; }
        public int OddzialId { get; set; }
        public Guid UzytkownikId { get; set; }
        public string OddzialSymbol { get; set; }
        public string UzytkownikNazwa { get; set; }
    }
    public class BlokadaStanowiskoKasowe
    {
        public int Id { get; set; }
        public int StanowiskoKasoweId { get; set; }
        public Guid UzytkownikId { get; set; }
        public string StanowiskoSymbol { get; set; }
        public string UzytkownikNazwa { get; set; }
    }
    public class BlokadaRachunek
    {
        public int Id { get; set; }
        public int RachunekBankowyId { get; set; }
        public string RachunekNazwa { get; set; }
        public Guid UzytkownikId { get; set; }
        public string UzytkownikNazwa { get; set; }
    }
    public class Magazyn
    {
        public int Id { get; set; }
        public string Symbol { get; set; }
        public string Nazwa { get; set; }
    }
    public class Oddzial
    {
        public int Id { get; set; }
        public string Symbol { get; set; }
    }
    public class StanowiskoKasowe
    {
        public int Id { get; set; }
        public string Symbol { get; set; }
        public string Opis { get; set; }
    }
    public class Rachunek
    {
        public int Id { get; set; }
        public string Nazwa { get; set; }
        public string Numer { get; set; }
        public string NazwaSkrocona { get; set; }
        public string Symbol { get; set; }
        /// <summary>
        /// Rebuilt on every read from the current Numer, Nazwa and Symbol: Numer "123", Nazwa
        /// "Main", Symbol "A" gives "123 Main [A]". Null parts concatenate as empty strings, so
        /// all-null fields give "  []".
        /// </summary>
        public string ComboText { get { return Numer + " " + Nazwa + " [" + Symbol + "]"; } }//tylko tekst dla combo
    }
}
