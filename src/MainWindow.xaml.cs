/*
 * Lets an operator hide warehouses, branches, cash stations and bank accounts from chosen users by
 * adding and removing block records through the static BazaHelper. The constructor checks the
 * database connection. The content-rendered handler then applies the demo flag or the NIP check
 * and sends a usage log. After that it loads the five reference lists into combo boxes and only
 * then the four block lists into grids, because each block row gets its display names by Id lookup
 * in those reference lists. Add handlers reject duplicates against the in-memory block list, ask
 * for confirmation, cap demo mode at two blocks per category, insert and reload. Remove handlers
 * take the row object from the clicked button and reload the same way.
 */
using ApiNexoDodatki;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
namespace zenrilor.dodatki.nexo
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// When true, the NIP comparison at start-up is skipped and each add handler refuses a new
        /// block once its category already lists two.
        /// </summary>
        private bool demo;
        /// <summary>
        /// Sent with every usage log and, outside demo mode, compared with the database NIP; the
        /// constructor overwrites the initial value and the rendered handler strips its dashes.
        /// </summary>
        private string nip = "demo";
        /// <summary>
        /// Lookup source for UzytkownikNazwa in all four block loaders, so it has to be loaded
        /// before any of them; a failed load leaves the previous list, initially empty.
        /// </summary>
        private List<Uzytkownik> ListaUzytkownikow_All = new List<Uzytkownik>();
        /// <summary>
        /// Source of warehouse names for WczytajBlokadyMagazynow, matched by Id.
        /// </summary>
        private List<Magazyn> ListaMagazynow_All = new List<Magazyn>();
        /// <summary>
        /// Looked up by Id to fill OddzialSymbol on branch blocks.
        /// </summary>
        private List<Oddzial> ListaOddzialow_All = new List<Oddzial>();
        /// <summary>
        /// Warehouse blocks from the last load, used for the duplicate check and the demo count;
        /// the whole list is replaced on each reload rather than updated after an insert or delete.
        /// </summary>
        private List<BlokadaMagazyn> ListaBlokadMag_All = new List<BlokadaMagazyn>();
        /// <summary>
        /// Branch blocks from the last load, used by buttonBlokadaOddzialu_Click for its duplicate
        /// check and demo count.
        /// </summary>
        private List<BlokadaOddzial> ListaBlokadOddzialow_All = new List<BlokadaOddzial>();
        /// <summary>
        /// Cash stations whose Symbol labels the station blocks.
        /// </summary>
        private List<StanowiskoKasowe> ListaStanowisk_All = new List<StanowiskoKasowe>();
        /// <summary>
        /// Station blocks from the last load, checked for duplicates and the demo cap in
        /// buttonBlokadaStanowiska_Click.
        /// </summary>
        private List<BlokadaStanowiskoKasowe> ListaBlokadStanowisk_All = new List<BlokadaStanowiskoKasowe>();
        /// <summary>
        /// Bank accounts in the order BazaHelper returns them; only the combo box copy is sorted,
        /// and block lookups go by Id so order does not matter here.
        /// </summary>
        private List<Rachunek> ListaRachunkow_All = new List<Rachunek>();
        /// <summary>
        /// Account blocks, whose RachunekNazwa is filled from ComboText of the matching account.
        /// </summary>
        private List<BlokadaRachunek> ListaBlokadRachunkow_All = new List<BlokadaRachunek>();

        /// <summary>
        /// Stores the mode and NIP, then checks the database; on failure it shows the error, logs
        /// it and closes the window, and nothing is loaded from here.
        /// </summary>
        public MainWindow(bool demo, string nip)
        {
            InitializeComponent();
            this.demo = demo;
            this.nip = nip;

            //sprawdz polaczenie
            try
            {
                BazaHelper.SprawdzPolaczenie();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Błąd podczas sprawdzania połączenia z bazą nexo:\n\n" + ex.Message, "Błąd", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                // Passing the message makes WyslijLog send it as the log text in place of the host
                // name.
                WyslijLog(ex.Message);
                this.Close();
            }
        }
        /// <summary>
        /// Runs start-up in a fixed order once the content is shown: mode check, log, five
        /// reference loads, four block loads, then the promo page.
        /// </summary>
        private void kreatorWindow_ContentRendered(object sender, EventArgs e)
        {

            // Demo mode only warns; the NIP comparison is skipped entirely.
            if (demo)
            {
                System.Windows.MessageBox.Show("Program działa w wersji demo. \n\nTo znaczy, że można dodać do 2 blokad magazynu i oddziału. \nJeśli chcesz skorzystać z pełnej funkcjonalności musisz zakupić licencję.", "Wersja demo", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
            }
            else
            {
                // The dash-free value is written back to the field, so the log sent below carries
                // it too; czyNipPoprawny also strips spaces, but only on its own copy.
                nip = nip.Replace("-", "");
                //sprawdz nip
                if (!czyNipPoprawny(nip))
                {
                    // Logged without error text, so the host name is sent, just before the process
                    // ends.
                    WyslijLog();
                    System.Windows.MessageBox.Show("Podany NIP nie odpowiada numerowi NIP wybranego podmiotu w Subiekcie nexo. Sprawdź poprawność numeru NIP. \n\nAby skorzystaj z wersji demonstracyjnej wpisz \"demo\" w pola NIP i Klucz.", "Błąd", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    // Ends the process at once, so none of the loads below run for a rejected NIP.
                    System.Environment.Exit(0);
                }
            }

            // WyslijLog contains no await, so the whole report is built and sent before the loads
            // begin.
            WyslijLog();
            // Reference lists come first: the block loaders call First() on them, and a missing
            // entry makes that throw, which the block loader reports as an error.
            WczytajListeMagazynow();
            WczytajListaOddzialow();
            WczytajListeUzytkownikow();
            WczytajListeStanowiskKasowych();
            WczytajListeRachunkow();
            // Block loads follow; each fills its names from the lists loaded above and binds its
            // grid.
            WczytajBlokadyMagazynow();
            WczytajBlokadyOddzialow();
            WczytajBlokadyStanowisk();
            WczytajBlokadyRachunkow();
            // The returned task is not awaited; the navigation is queued on the dispatcher and
            // runs after this handler returns.
            ZaladujPromoBox();
        }
        /// <summary>
        /// Sends one session report through ApiZenrilor.WyslijLog with either the given error text
        /// or, when none is given, the machine's host name. It first gathers an IP address and a
        /// database label; failures while building the label and sending are swallowed by the outer
        /// catch.
        /// </summary>
        private async void WyslijLog(string blad = null)
        {
            // Kept as the text sent when neither a public nor a local IPv4 address can be found.
            string ip = "nie pobrano";

            //zewnetrzne IP
            try
            {
                // If this throws, the catch falls back to the first IPv4 address of the local
                // host.
                ip = ApiZenrilor.GetPublicIP();
            }
            catch
            {
                //local ip
                IPAddress localIP = Dns.GetHostEntry(Dns.GetHostName()).AddressList.Where(a => a.AddressFamily == AddressFamily.InterNetwork).FirstOrDefault();
                // Only IPv4 addresses were kept, so a host with none leaves the placeholder in
                // place.
                if (localIP != null)
                {
                    ip = localIP.ToString();
                }
            }

            try
            {
                // Resolved only for its HostName, which becomes the log text when no error is
                // given.
                var computer = Dns.GetHostEntry(Dns.GetHostName());
                // Database name from the current connection settings, sent as the label in the
                // log.
                string baza = BazaHelper.DanePolaczenia.Baza;
                try
                {
                    // Nested try so that a failed NIP read only drops the suffix and the log is
                    // still sent.
                    string bazaNIP = BazaHelper.PobierzNIP();
                    // Example: with baza "Firma", nip "demo" and a database NIP of "1234567890",
                    // the label becomes "Firma(1234567890)"; equal NIPs send the plain name.
                    if (bazaNIP != nip)
                    {
                        baza = baza + "(" + bazaNIP + ")";
                    }
                }
                catch { }

                // Only the fifth argument differs between the two calls: the error text or the
                // host name.
                if (blad != null)
                {
                    ApiZenrilor.WyslijLog(UstawieniaGlobalne.Pobierz_DaneDodatku().Symbol, nip, UstawieniaGlobalne.Wersja, ip, blad, baza);
                }
                else
                {
                    ApiZenrilor.WyslijLog(UstawieniaGlobalne.Pobierz_DaneDodatku().Symbol, nip, UstawieniaGlobalne.Wersja, ip, computer.HostName, baza);
                }
            }
            catch
            { }
        }
        /// <summary>
        /// Queues navigation of the embedded browser to UstawieniaGlobalne.PromoLink on the
        /// window's dispatcher.
        /// </summary>
        private async Task ZaladujPromoBox()
        {
            await Dispatcher.InvokeAsync(() =>
            {

                webBrowser.Navigate(UstawieniaGlobalne.PromoLink);
            });
        }
        /// <summary>
        /// Closes the database through BazaHelper, then ends the process, so closing this window
        /// ends the whole application.
        /// </summary>
        private void kreatorWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            BazaHelper.Zamknij();
            System.Environment.Exit(0);
        }
        /// <summary>
        /// Returns true when the value from BazaHelper.PobierzNIP contains the given NIP once
        /// spaces and dashes are removed. Example: "123-456-78 90" becomes "1234567890" and passes
        /// against a stored "1234567890". Because the test is Contains, a shorter run of the stored
        /// digits such as "4567" passes as well.
        /// </summary>
        private bool czyNipPoprawny(string nip)
        {
            nip = nip.Replace(" ", "").Replace("-", "").ToString();
            if (BazaHelper.PobierzNIP().Contains(nip))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Stops the embedded browser from opening its own window and hands the link to the default
        /// handler through Process.Start instead.
        /// </summary>
        private void webBrowser_NewWindow(object sender, CancelEventArgs e)
        {
            if (sender is System.Windows.Forms.WebBrowser browser)
            {
                // Cancelled before the URL check, so text that fails the check opens nowhere.
                e.Cancel = true;
                Uri adres;
                // Only an absolute http or https address taken from the browser's status text is
                // opened; other schemes and text that is not an absolute URI are dropped.
                if (Uri.TryCreate(browser.StatusText, UriKind.Absolute, out adres)
                    && (adres.Scheme == Uri.UriSchemeHttp || adres.Scheme == Uri.UriSchemeHttps))
                {
                    System.Diagnostics.Process.Start(adres.AbsoluteUri);
                }
            }
        }


        #region METODY

        /// <summary>
        /// Reloads warehouse blocks, fills each block's MagazynNazwa and UzytkownikNazwa by Id
        /// lookup in the reference lists, and rebinds the grid. If a block refers to a warehouse or
        /// user missing from those lists, First() throws and the error box is shown. The grid then
        /// keeps its previous rows while ListaBlokadMag_All already holds the new ones.
        /// </summary>
        private void WczytajBlokadyMagazynow()
        {
            try
            {
                // Assigned before the names are filled, so the field holds the new rows even if
                // the loop below throws.
                ListaBlokadMag_All = BazaHelper.PobierzBlokadyMagazynu();

                for (int i = 0; i < ListaBlokadMag_All.Count; i++)
                {
                    // Example: a block with MagazynId 7 takes the Nazwa of the warehouse whose Id
                    // is 7; with no such warehouse First() throws and the loop stops.
                    ListaBlokadMag_All[i].MagazynNazwa = ListaMagazynow_All.Where(m => m.Id == ListaBlokadMag_All[i].MagazynId).First().Nazwa;
                    ListaBlokadMag_All[i].UzytkownikNazwa = ListaUzytkownikow_All.Where(m => m.Id == ListaBlokadMag_All[i].UzytkownikId).First().Nazwa;
                }

                // Clearing the source and then assigning a fresh copy makes the grid drop its old
                // rows and rebuild from the new list.
                this.dataGridViewMagazyny.ItemsSource = null;
                this.dataGridViewMagazyny.ItemsSource = ListaBlokadMag_All.ToList();

            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Błąd podczas pobierania ustawionych blokad magazynów: " + ex.Message, "Błąd", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            finally
            {
                // Runs after success and failure alike so the shared connection is not left open
                // after the fetch.
                if (BazaHelper.sqlConn.State == System.Data.ConnectionState.Open) BazaHelper.sqlConn.Close();
            }

        }
        /// <summary>
        /// Same pattern as the warehouse loader: reload branch blocks, fill OddzialSymbol and
        /// UzytkownikNazwa by Id, rebind dataGridViewOddzialy, close the shared connection.
        /// </summary>
        private void WczytajBlokadyOddzialow()
        {
            try
            {
                ListaBlokadOddzialow_All = BazaHelper.PobierzBlokadyOddzialow();

                for (int i = 0; i < ListaBlokadOddzialow_All.Count; i++)
                {
                    // Branches are labelled by Symbol, matching what the branch combo box shows.
                    ListaBlokadOddzialow_All[i].OddzialSymbol = ListaOddzialow_All.Where(m => m.Id == ListaBlokadOddzialow_All[i].OddzialId).First().Symbol;
                    ListaBlokadOddzialow_All[i].UzytkownikNazwa = ListaUzytkownikow_All.Where(m => m.Id == ListaBlokadOddzialow_All[i].UzytkownikId).First().Nazwa;
                }

                this.dataGridViewOddzialy.ItemsSource = null;
                this.dataGridViewOddzialy.ItemsSource = ListaBlokadOddzialow_All.ToList();

            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Błąd podczas pobierania ustawionych blokad oddziałów: " + ex.Message, "Błąd", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            finally
            {
                if (BazaHelper.sqlConn.State == System.Data.ConnectionState.Open) BazaHelper.sqlConn.Close();
            }

        }
        /// <summary>
        /// Same pattern for cash station blocks, each labelled with its station's Symbol.
        /// </summary>
        private void WczytajBlokadyStanowisk()
        {
            try
            {
                ListaBlokadStanowisk_All = BazaHelper.PobierzBlokadyStanowiskKasowych(); 

                for (int i = 0; i < ListaBlokadStanowisk_All.Count; i++)
                {
                    // StanowiskoKasoweId is the key into ListaStanowisk_All; a station missing
                    // from that list aborts the whole load.
                    ListaBlokadStanowisk_All[i].StanowiskoSymbol = ListaStanowisk_All.Where(m => m.Id == ListaBlokadStanowisk_All[i].StanowiskoKasoweId).First().Symbol;
                    ListaBlokadStanowisk_All[i].UzytkownikNazwa = ListaUzytkownikow_All.Where(m => m.Id == ListaBlokadStanowisk_All[i].UzytkownikId).First().Nazwa;
                }

                this.dataGridViewStanowiska.ItemsSource = null;
                this.dataGridViewStanowiska.ItemsSource = ListaBlokadStanowisk_All.ToList(); 

            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Błąd podczas pobierania ustawionych blokad stanowisk: " + ex.Message, "Błąd", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            finally
            {
                if (BazaHelper.sqlConn.State == System.Data.ConnectionState.Open) BazaHelper.sqlConn.Close();
            }

        }
        /// <summary>
        /// Same pattern for bank account blocks, each labelled with its account's ComboText.
        /// </summary>
        private void WczytajBlokadyRachunkow()
        {
            try
            {
                ListaBlokadRachunkow_All = BazaHelper.PobierzBlokadyRachunkow(); 

                for (int i = 0; i < ListaBlokadRachunkow_All.Count; i++)
                {
                    // ComboText is also what the account combo displays, so the grid and the
                    // picker show the same label.
                    ListaBlokadRachunkow_All[i].RachunekNazwa = ListaRachunkow_All.Where(m => m.Id == ListaBlokadRachunkow_All[i].RachunekBankowyId).First().ComboText;
                    ListaBlokadRachunkow_All[i].UzytkownikNazwa = ListaUzytkownikow_All.Where(m => m.Id == ListaBlokadRachunkow_All[i].UzytkownikId).First().Nazwa;
                }

                this.dataGridViewRachunki.ItemsSource = null;
                this.dataGridViewRachunki.ItemsSource = ListaBlokadRachunkow_All.ToList(); 

            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Błąd podczas pobierania ustawionych blokad rachunków: " + ex.Message, "Błąd", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            finally
            {
                if (BazaHelper.sqlConn.State == System.Data.ConnectionState.Open) BazaHelper.sqlConn.Close();
            }

        }

        /// <summary>
        /// Loads users and gives each of the four user combo boxes a list displayed by Nazwa. The
        /// same list feeds UzytkownikNazwa in every block loader, so this load must succeed before
        /// them.
        /// </summary>
        private void WczytajListeUzytkownikow()
        {
            try
            {
                ListaUzytkownikow_All = BazaHelper.PobierzUzytkownikow();
                // ToList hands each combo its own list instance.
                this.comboBoxUzytkownik.ItemsSource = ListaUzytkownikow_All.ToList();
                this.comboBoxUzytkownik.DisplayMemberPath = "Nazwa";

                this.comboBoxUzytkownikOddzial.ItemsSource = ListaUzytkownikow_All.ToList();
                this.comboBoxUzytkownikOddzial.DisplayMemberPath = "Nazwa";

                this.comboBoxUzytkownikStan.ItemsSource = ListaUzytkownikow_All.ToList();
                this.comboBoxUzytkownikStan.DisplayMemberPath = "Nazwa";

                this.comboBoxUzytkownikRachunki.ItemsSource = ListaUzytkownikow_All.ToList();
                this.comboBoxUzytkownikRachunki.DisplayMemberPath = "Nazwa";

            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Błąd podczas pobierania użytkowników: " + ex.Message, "Błąd", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            finally
            {
                if (BazaHelper.sqlConn.State == System.Data.ConnectionState.Open) BazaHelper.sqlConn.Close();
            }
        }
        /// <summary>
        /// Loads warehouses into the warehouse combo, shown by Nazwa, and keeps the full list for
        /// block name lookup.
        /// </summary>
        private void WczytajListeMagazynow()
        {
            try
            {
                ListaMagazynow_All = BazaHelper.PobierzMagazyny();
                this.comboBoxMagazyn.ItemsSource = ListaMagazynow_All.ToList();
                this.comboBoxMagazyn.DisplayMemberPath = "Nazwa";
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Błąd podczas pobierania magazynów: " + ex.Message, "Błąd", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            finally
            {
                if (BazaHelper.sqlConn.State == System.Data.ConnectionState.Open) BazaHelper.sqlConn.Close();
            }
        }
        /// <summary>
        /// Loads branches into the branch combo, shown by Symbol.
        /// </summary>
        private void WczytajListaOddzialow()
        {
            try
            {
                ListaOddzialow_All = BazaHelper.PobierzOddzialy();
                this.comboBoxOddzial.ItemsSource = ListaOddzialow_All.ToList();
                this.comboBoxOddzial.DisplayMemberPath = "Symbol";
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Błąd podczas pobierania oddziałów: " + ex.Message, "Błąd", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            finally
            {
                if (BazaHelper.sqlConn.State == System.Data.ConnectionState.Open) BazaHelper.sqlConn.Close();
            }
        }
        /// <summary>
        /// Loads cash stations into the station combo, shown by Symbol; their Opis appears only in
        /// the add confirmation.
        /// </summary>
        private void WczytajListeStanowiskKasowych()
        {
            try
            {
                ListaStanowisk_All = BazaHelper.PobierzStanowiskaKasowe();
                this.comboBoxStanowiska.ItemsSource = ListaStanowisk_All.ToList();
                this.comboBoxStanowiska.DisplayMemberPath = "Symbol";
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Błąd podczas pobierania stanowisk kasowych: " + ex.Message, "Błąd", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            finally
            {
                if (BazaHelper.sqlConn.State == System.Data.ConnectionState.Open) BazaHelper.sqlConn.Close();
            }
        }
        /// <summary>
        /// Loads bank accounts; the combo gets a copy sorted by ComboText while the field keeps the
        /// original order.
        /// </summary>
        private void WczytajListeRachunkow()
        {
            try
            {
                ListaRachunkow_All = BazaHelper.PobierzRachunki();
                // Example: accounts with ComboText "B" and "A" appear in the combo as "A", then
                // "B".
                this.comboBoxRachunki.ItemsSource = ListaRachunkow_All.OrderBy(x => x.ComboText).ToList();
                this.comboBoxRachunki.DisplayMemberPath = "ComboText";
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Błąd podczas pobierania rachunków: " + ex.Message, "Błąd", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            finally
            {
                if (BazaHelper.sqlConn.State == System.Data.ConnectionState.Open) BazaHelper.sqlConn.Close();
            }
        }


        #endregion

        #region click

        /// <summary>
        /// Adds a warehouse block for the selected pair. Checks run in this order: both selections
        /// present, no block for the pair in ListaBlokadMag_All, user confirmation, demo cap, then
        /// the insert. Only a successful insert reloads the grid. The demo cap exception and
        /// database exceptions end in the same error box.
        /// </summary>
        private void buttonBlokadaMag_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            //sprawdz wybrane
            Magazyn mag = comboBoxMagazyn.SelectedItem as Magazyn;
            Uzytkownik user = comboBoxUzytkownik.SelectedItem as Uzytkownik;
            // A missing selection returns silently, with no message.
            if (mag == null || user == null) return;

            // Duplicates are checked against the list from the last load, not against the
            // database.
            if (ListaBlokadMag_All.Where(b => b.MagazynId == mag.Id && b.UzytkownikId == user.Id).FirstOrDefault() != null)
            {
                System.Windows.MessageBox.Show("Istnieje już blokada dla tego użytkownika i magazynu", "Blokada istnieje", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return;
            }

            //dodaj
            try
            {
                if (System.Windows.MessageBox.Show("Czy na pewno ukryć użytkownikowi " + user.Nazwa + " widoczność magazynu " + mag.Nazwa + "?", "Czy na pewno?", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    if (demo)
                    {
                        // Example: in demo mode with two blocks listed, Count is 2 and the insert
                        // is refused; with one it proceeds, so at most two blocks per category are
                        // reached.
                        if (ListaBlokadMag_All.Count >= 2)
                        {
                            throw new Exception("Wersja demo - nie można dodać więcej blokad. Należy zakupić pełną wersję programu.");
                        }
                    }
                    //jesli jest ok
                    if (BazaHelper.Dodaj_BlokadeMagazynu(user, mag))
                    {
                        // A false return from the insert skips this and shows the generic message
                        // below without reloading.
                        System.Windows.MessageBox.Show("Dodano pomyślnie", "Dodano", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                        // The reload refreshes both the grid and the list used by the next
                        // duplicate and demo checks.
                        WczytajBlokadyMagazynow();
                    }
                    else
                    {
                        System.Windows.MessageBox.Show("Wystąpił nieznany błąd podczas dodawania blokady :(\n\nByć może utracono połączenie z bazą w trakcie wykonywania operacji (np. firewalle, antywirusy, fizyczne odłączenie komputera od sieci lub serwera).", "Błąd", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    }
                }

            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Błąd podczas dodawania blokady:\n\n" + ex.Message, "Błąd", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Same flow for a branch block, using comboBoxOddzial and comboBoxUzytkownikOddzial and
        /// the branch block list for the duplicate check and demo cap.
        /// </summary>
        private void buttonBlokadaOddzialu_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            //sprawdz wybrane
            Oddzial oddzial = comboBoxOddzial.SelectedItem as Oddzial;
            Uzytkownik user = comboBoxUzytkownikOddzial.SelectedItem as Uzytkownik;
            if (oddzial == null || user == null) return;

            if (ListaBlokadOddzialow_All.Where(b => b.OddzialId == oddzial.Id && b.UzytkownikId == user.Id).FirstOrDefault() != null)
            {
                System.Windows.MessageBox.Show("Istnieje już blokada dla tego użytkownika i oddziału", "Blokada istnieje", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return;
            }

            //dodaj
            try
            {
                if (System.Windows.MessageBox.Show("Czy na pewno ukryć użytkownikowi " + user.Nazwa + " widoczność oddziału " + oddzial.Symbol + "?", "Czy na pewno?", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    if (demo)
                    {
                        // The cap counts branch blocks only, independent of the other categories.
                        if (ListaBlokadOddzialow_All.Count >= 2)
                        {
                            throw new Exception("Wersja demo - nie można dodać więcej blokad. Należy zakupić pełną wersję programu.");
                        }
                    }
                    //jesli jest ok
                    if (BazaHelper.Dodaj_BlokadeOddzialu(user, oddzial))
                    {
                        System.Windows.MessageBox.Show("Dodano pomyślnie", "Dodano", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                        WczytajBlokadyOddzialow();
                    }
                    else
                    {
                        System.Windows.MessageBox.Show("Wystąpił nieznany błąd podczas dodawania blokady :(\n\nByć może utracono połączenie z bazą w trakcie wykonywania operacji (np. firewalle, antywirusy, fizyczne odłączenie komputera od sieci lub serwera).", "Błąd", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    }
                }

            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Błąd podczas dodawania blokady:\n\n" + ex.Message, "Błąd", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Same flow for a cash station block; the confirmation shows both the station Symbol and
        /// its Opis.
        /// </summary>
        private void buttonBlokadaStanowiska_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            //sprawdz wybrane
            StanowiskoKasowe stanowisko = comboBoxStanowiska.SelectedItem as StanowiskoKasowe;
            Uzytkownik user = comboBoxUzytkownikStan.SelectedItem as Uzytkownik;
            if (stanowisko == null || user == null) return;

            if (ListaBlokadStanowisk_All.Where(b => b.StanowiskoKasoweId == stanowisko.Id && b.UzytkownikId == user.Id).FirstOrDefault() != null)
            {
                System.Windows.MessageBox.Show("Istnieje już blokada dla tego użytkownika i stanowiska kasowego", "Blokada istnieje", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return;
            }

            //dodaj
            try
            {
                if (System.Windows.MessageBox.Show("Czy na pewno ukryć użytkownikowi " + user.Nazwa + " widoczność stanowiska " + stanowisko.Symbol + " (" + stanowisko.Opis + ")?", "Czy na pewno?", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    if (demo)
                    {
                        // Counts station blocks only, as listed at the last load.
                        if (ListaBlokadStanowisk_All.Count >= 2)
                        {
                            throw new Exception("Wersja demo - nie można dodać więcej blokad. Należy zakupić pełną wersję programu.");
                        }
                    }
                    //jesli jest ok
                    if (BazaHelper.Dodaj_BlokadeStanowiskoKasowe(user, stanowisko))
                    {
                        System.Windows.MessageBox.Show("Dodano pomyślnie", "Dodano", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                        WczytajBlokadyStanowisk();
                    }
                    else
                    {
                        System.Windows.MessageBox.Show("Wystąpił nieznany błąd podczas dodawania blokady :(\n\nByć może utracono połączenie z bazą w trakcie wykonywania operacji (np. firewalle, antywirusy, fizyczne odłączenie komputera od sieci lub serwera).", "Błąd", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    }

                }

            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Błąd podczas dodawania blokady:\n\n" + ex.Message, "Błąd", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Same flow for a bank account block; the confirmation names the account by Nazwa while
        /// the grid shows ComboText.
        /// </summary>
        private void buttonBlokadaRachunku_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            //sprawdz wybrane
            Rachunek rachunek = comboBoxRachunki.SelectedItem as Rachunek;
            Uzytkownik user = comboBoxUzytkownikRachunki.SelectedItem as Uzytkownik;
            if (rachunek == null || user == null) return;

            if (ListaBlokadRachunkow_All.Where(b => b.RachunekBankowyId == rachunek.Id && b.UzytkownikId == user.Id).FirstOrDefault() != null)
            {
                System.Windows.MessageBox.Show("Istnieje już blokada dla tego użytkownika i rachunku", "Blokada istnieje", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return;
            }

            //dodaj
            try
            {
                if (System.Windows.MessageBox.Show("Czy na pewno ukryć użytkownikowi " + user.Nazwa + " widoczność rachunku " + rachunek.Nazwa + "?", "Czy na pewno?", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    if (demo)
                    {
                        // Counts account blocks only, as listed at the last load.
                        if (ListaBlokadRachunkow_All.Count >= 2)
                        {
                            throw new Exception("Wersja demo - nie można dodać więcej blokad. Należy zakupić pełną wersję programu.");
                        }
                    }
                    //jesli jest ok
                    if (BazaHelper.Dodaj_BlokadeRachunku(user, rachunek))
                    {
                        System.Windows.MessageBox.Show("Dodano pomyślnie", "Dodano", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                        WczytajBlokadyRachunkow();
                    }
                    else
                    {
                        System.Windows.MessageBox.Show("Wystąpił nieznany błąd podczas dodawania blokady :(\n\nByć może utracono połączenie z bazą w trakcie wykonywania operacji (np. firewalle, antywirusy, fizyczne odłączenie komputera od sieci lub serwera).", "Błąd", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    }


                }

            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Błąd podczas dodawania blokady:\n\n" + ex.Message, "Błąd", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }
        
        /// <summary>
        /// Removes the warehouse block whose row holds the clicked button; that button's
        /// DataContext is the bound BlokadaMagazyn. After confirmation BazaHelper deletes it and
        /// the grid is reloaded. A false result shows a message that also names missing permissions
        /// as a cause.
        /// </summary>
        private void ButtonUsunBlokMag_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //pobierz zaznaczony wiersz
                BlokadaMagazyn blokada = (sender as System.Windows.Controls.Button).DataContext as BlokadaMagazyn;
                // A DataContext of another type yields null and the click does nothing.
                if (blokada != null)
                {
                    if (System.Windows.MessageBox.Show("Czy na pewno usunąć użytkownikowi " + blokada.UzytkownikNazwa + " blokadę widoczności magazynu " + blokada.MagazynNazwa + "?", "Czy na pewno?", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Information) == MessageBoxResult.Yes)
                    {
                        //jesli jest ok
                        if (BazaHelper.Usun_BlokadeMagazynu(blokada))
                        {
                            System.Windows.MessageBox.Show("Usunięto blokadę pomyślnie", "Usunięto", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                            // The reload also drops the block from ListaBlokadMag_All, so the same
                            // pair can be added again.
                            WczytajBlokadyMagazynow();
                        }
                        else
                        {
                            System.Windows.MessageBox.Show("Wystąpił nieznany błąd podczas usuwania blokady :(\n\nByć może utracono połączenie z bazą w trakcie wykonywania operacji (np. firewalle, antywirusy, fizyczne odłączenie komputera od sieci lub serwera) lub użytkownik nie ma uprawnień do takiej operacji.", "Błąd", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Błąd podczas usuwania blokady:\n\n" + ex.Message, "Błąd", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }

        }
        /// <summary>
        /// Same removal flow for a branch block row, confirmed with the block's OddzialSymbol.
        /// </summary>
        private void ButtonUsunBlokOddz_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //pobierz zaznaczony wiersz
                BlokadaOddzial blokada = (sender as System.Windows.Controls.Button).DataContext as BlokadaOddzial;
                if (blokada != null)
                {
                    if (System.Windows.MessageBox.Show("Czy na pewno usunąć użytkownikowi " + blokada.UzytkownikNazwa + " blokadę widoczności oddziału " + blokada.OddzialSymbol + "?", "Czy na pewno?", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Information) == MessageBoxResult.Yes)
                    {
                        //jesli jest ok
                        if (BazaHelper.Usun_BlokadeOddzialu(blokada))
                        {
                            System.Windows.MessageBox.Show("Usunięto blokadę pomyślnie", "Usunięto", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                            WczytajBlokadyOddzialow();
                        }
                        else
                        {
                            System.Windows.MessageBox.Show("Wystąpił nieznany błąd podczas usuwania blokady :(\n\nByć może utracono połączenie z bazą w trakcie wykonywania operacji (np. firewalle, antywirusy, fizyczne odłączenie komputera od sieci lub serwera) lub użytkownik nie ma uprawnień do takiej operacji.", "Błąd", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Błąd podczas usuwania blokady:\n\n" + ex.Message, "Błąd", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }

        }
        /// <summary>
        /// Same removal flow for a cash station block row, confirmed with the block's
        /// StanowiskoSymbol.
        /// </summary>
        private void ButtonUsunBlokStanowiska_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //pobierz zaznaczony wiersz
                BlokadaStanowiskoKasowe blokada = (sender as System.Windows.Controls.Button).DataContext as BlokadaStanowiskoKasowe;
                if (blokada != null)
                {
                    if (System.Windows.MessageBox.Show("Czy na pewno usunąć użytkownikowi " + blokada.UzytkownikNazwa + " blokadę widoczności stanowiska kasowego " + blokada.StanowiskoSymbol + "?", "Czy na pewno?", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Information) == MessageBoxResult.Yes)
                    {
                        //jesli jest ok
                        if (BazaHelper.Usun_BlokadeStanowiskaKasowego(blokada))
                        {
                            System.Windows.MessageBox.Show("Usunięto blokadę pomyślnie", "Usunięto", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                            WczytajBlokadyStanowisk();
                        }
                        else
                        {
                            System.Windows.MessageBox.Show("Wystąpił nieznany błąd podczas usuwania blokady :(\n\nByć może utracono połączenie z bazą w trakcie wykonywania operacji (np. firewalle, antywirusy, fizyczne odłączenie komputera od sieci lub serwera) lub użytkownik nie ma uprawnień do takiej operacji.", "Błąd", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Błąd podczas usuwania blokady:\n\n" + ex.Message, "Błąd", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }

        }
        /// <summary>
        /// Same removal flow for a bank account block row, confirmed with RachunekNazwa, which the
        /// loader filled from the account's ComboText.
        /// </summary>
        private void ButtonUsunBlokRachunku_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //pobierz zaznaczony wiersz
                BlokadaRachunek blokada = (sender as System.Windows.Controls.Button).DataContext as BlokadaRachunek;
                if (blokada != null)
                {
                    if (System.Windows.MessageBox.Show("Czy na pewno usunąć użytkownikowi " + blokada.UzytkownikNazwa + " blokadę widoczności rachunku " + blokada.RachunekNazwa + "?", "Czy na pewno?", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Information) == MessageBoxResult.Yes)
                    {
                        //jesli jest ok
                        if (BazaHelper.Usun_BlokadeRachunku(blokada))
                        {
                            System.Windows.MessageBox.Show("Usunięto blokadę pomyślnie", "Usunięto", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                            // Reloading refreshes the account grid and ListaBlokadRachunkow_All
                            // together.
                            WczytajBlokadyRachunkow();
                        }
                        else
                        {
                            System.Windows.MessageBox.Show("Wystąpił nieznany błąd podczas usuwania blokady :(\n\nByć może utracono połączenie z bazą w trakcie wykonywania operacji (np. firewalle, antywirusy, fizyczne odłączenie komputera od sieci lub serwera) lub użytkownik nie ma uprawnień do takiej operacji.", "Błąd", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Błąd podczas usuwania blokady:\n\n" + ex.Message, "Błąd", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }

        }

        #endregion

    }
}
