/*
 * Collects SQL Server connection settings and a license key for a tax number, checks both, and
 * then opens MainWindow in full or demo mode. Saved profiles live as parallel semicolon-separated
 * settings strings that are split into lists when the window is created. A profile is the same
 * index in every list, and the list box shows only the nipy entries. Connection tests and version
 * reads share BazaHelper.sqlConn, which each operation opens and closes. License checks set the
 * demo field, and uruchomButton_Click reads it after checking again, then saves the fields and
 * shows MainWindow modally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Documents;
using System.Windows.Navigation;
using System.Configuration;

namespace zenrilor.dodatki.nexo
{
    public partial class StartWindow : Window
    {
        bool uruchomBylKlikniety = false;
        static bool przekierowywac = false;

        #region *** Logika Programu ***
        /// <summary>
        /// Starts true, and only SprawdzLicencje clears it, when the key matches and the license is
        /// unexpired and not blocked. uruchomButton_Click reads it and passes it to MainWindow. A
        /// key of "demo" skips SprawdzLicencje, so the field keeps whatever value it already had.
        /// </summary>
        bool demo = true; 
        
        #endregion


        #region Pobieranie listy profili i konfiguracja logowania

        /// <summary>
        /// Each list holds one column of the saved profiles, and index i in all of them is profile
        /// i. Splitting an empty setting on ';' gives a list with one empty string, so an empty
        /// store still shows one blank profile.
        /// </summary>
        List<string> serwery = Properties.Settings.Default.serwery.Split(';').ToList();
        List<string> sqlusery = Properties.Settings.Default.sqlusery.Split(';').ToList();
        List<string> sqlpassy = Properties.Settings.Default.sqlpassy.Split(';').ToList();
        List<string> podmioty = Properties.Settings.Default.podmioty.Split(';').ToList();
        List<string> autentykacje = Properties.Settings.Default.autentykacje.Split(';').ToList();
        List<string> nipy = Properties.Settings.Default.nipy.Split(';').ToList();
        List<string> klucze = Properties.Settings.Default.klucze.Split(';').ToList();
        List<string> loginy = Properties.Settings.Default.loginy.Split(';').ToList();
        string nipLicencji = "";

        #endregion

        #region Metody wykorzystywane w kodzie xaml

        /// <summary>
        /// The check uses the PerUserRoamingAndLocal level, so the copy runs only while no user
        /// config file exists; once Save has written one, Upgrade is not called again.
        /// </summary>
        static StartWindow()
        {
            //ustawienia poprzedniej wersji przenoszone raz, zanim powstaną ustawienia tej wersji
            if (!ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).HasFile)
                Properties.Settings.Default.Upgrade();
        }

        /// <summary>
        /// The combo handler is attached here, so every database picked later triggers a version
        /// read. PobierzInfoWersji returns at its first await, so the window opens without waiting
        /// for the network.
        /// </summary>
        public StartWindow()
        {
            InitializeComponent();

            podmiotyComboBox.SelectionChanged += OnPodmiotyComboBoxChanged;
            labelWersja.Text = "Wersja importera: " + UstawieniaGlobalne.Wersja;

            PobierzInfoWersji();
        }
        
        /// <summary>
        /// The lookup runs on a thread-pool thread, and the code after await resumes on the UI
        /// thread, where it can touch labelWersja. Equal versions turn the label green. A lower
        /// local version turns it red, appends "!" and names the newer version in the tooltip. A
        /// higher local version gets only an empty tooltip. Network and parse failures are
        /// swallowed, so the window still works offline.
        /// </summary>
        async void PobierzInfoWersji()
        {
            //pobranie info o wersji

            try
            {
                UstawieniaGlobalne.InfoOWersji = await Task.Run(() => { return ApiZenrilor.PobierzInfoWersji(UstawieniaGlobalne.Pobierz_DaneDodatku().Symbol); });

                // Element 0 is treated as the published version string; null means there is
                // nothing to compare.
                if (UstawieniaGlobalne.InfoOWersji[0] != null)
                {
                    try
                    {
                        // Version.Parse needs two to four numeric parts. For example, local
                        // "1.2.3" against published "1.3.0" gives moja < bieżąca, so the label
                        // turns red. A malformed string on either side throws, and the inner catch
                        // leaves the label in its default colour.
                        Version moja = Version.Parse(UstawieniaGlobalne.Wersja);
                        Version bieżąca = Version.Parse(UstawieniaGlobalne.InfoOWersji[0]);

                        labelWersja.ToolTip = new ToolTip();

                        if (bieżąca == moja)
                        {
                            labelWersja.Foreground = Brushes.DarkGreen;
                            ((ToolTip)labelWersja.ToolTip).Content = "Masz aktualna wersję importera";
                        }
                        else if (moja < bieżąca)
                        {
                            labelWersja.Foreground = Brushes.DarkRed;
                            labelWersja.Text = labelWersja.Text + "!";
                            ((ToolTip)labelWersja.ToolTip).Content = "Dostępna jest nowsza wersja importera - " + UstawieniaGlobalne.InfoOWersji[0];
                        }

                    }
                    catch
                    {
                        
                    }
                }
            }
            catch (Exception)
            {
               
            }
        }

        /// <summary>
        /// Fills the profile list and restores the last-used login fields. dostosowano is set only
        /// by a successful launch; if it is set, the connection test runs at once so the database
        /// combo is populated. The promo page loads even when restoring settings failed.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ladujNipy();

            //wczytanie ustawień logowania

            try
            {
                serwerTextBox.Text = Properties.Settings.Default.serwer;
                autentykacjaCheckBox.IsChecked = Properties.Settings.Default.autentykacja;
                userTextBox.Text = Properties.Settings.Default.sqluser;
                hasloTextBox.Password = Properties.Settings.Default.sqlpass;
                // The combo has no items yet, so this only sets its text; testButton_Click later
                // selects the matching item if the server has it.
                podmiotyComboBox.Text = Properties.Settings.Default.podmiot;
                textBoxNip.Text = Properties.Settings.Default.nip;
                textBoxKlucz.Text = Properties.Settings.Default.klucz;

                if(Properties.Settings.Default.dostosowano)
                {
                    // testButton_Click ignores its sender and arguments, so null is enough here.
                    testButton_Click(null, null);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            webBrowser.Navigate(UstawieniaGlobalne.PromoLink);
        }

        /// <summary>
        /// ContentRendered fires after the first render, so the license check, with its network
        /// call and possible message boxes, runs once the window is visible.
        /// </summary>
        private void Window_ContentRendered(object sender, System.EventArgs e)
        {
            buttonSprawdzLicencje_Click(null, null);
        }

        /// <summary>
        /// Rebuilt from nipy in order, so list index equals profile index; the selection, add and
        /// remove handlers rely on that match.
        /// </summary>
        private void ladujNipy()
        {
            profileListBox.Items.Clear();

            for (int i = 0; i < nipy.Count; i++)
                profileListBox.Items.Add(nipy[i]);

        }

        /// <summary>
        /// Copies the control values into the shared BazaHelper.serverConnBuilder and pushes the
        /// result onto sqlConn. With integrated security the builder keeps any UserID and Password
        /// from an earlier SQL login, but SqlClient then uses the Windows account. SqlConnection
        /// accepts a new ConnectionString only while closed, and the open/close pairs in this class
        /// keep it closed between operations.
        /// </summary>
        private void PobierzDanePolaczeniaSQL()
        {
            //pobranie z konrolek danych

            BazaHelper.serverConnBuilder.DataSource = serwerTextBox.Text;

            if (autentykacjaCheckBox.IsChecked.Value)
            {
                BazaHelper.serverConnBuilder.IntegratedSecurity = true;
            }
            else
            {
                BazaHelper.serverConnBuilder.IntegratedSecurity = false;
                BazaHelper.serverConnBuilder.UserID = userTextBox.Text;
                BazaHelper.serverConnBuilder.Password = hasloTextBox.Password;
            }

            BazaHelper.sqlConn.ConnectionString = BazaHelper.serverConnBuilder.ConnectionString;
        }

        /// <summary>
        /// Opens the connection, lists databases through GetSchema("Databases"), fills the combo
        /// with the matching names and restores the saved choice. Any failure marks the status red
        /// and shows the error. finally closes the connection in both cases.
        /// </summary>
        private void testButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            PobierzDanePolaczeniaSQL();

            //test

            try
            {
                BazaHelper.sqlConn.Open();
                statusLabel.Content = "Status: Połączony";

                statusLabel.Foreground = new SolidColorBrush(Colors.DarkGreen);

                podmiotyComboBox.Items.Clear();

                foreach (DataRow dr in BazaHelper.sqlConn.GetSchema("Databases").Rows)
                {
                    string nazwa = dr.Field<string>("database_name");

                    // Keeps only database names that start with the prefix tested here, and
                    // rejects the named system and launcher databases outright. For example,
                    // "Nexo_Firma" is added while "master" and "Other" are skipped.
                    if (nazwa.Equals("master") || nazwa.Equals("tempdb") || nazwa.Equals("model") || nazwa.Equals("msdb") ||
                        nazwa.Equals("InsERT_Launcher") || nazwa.StartsWith("Nexo_") == false)
                        continue;

                    podmiotyComboBox.Items.Add(nazwa);
                }

                // Setting SelectedIndex raises SelectionChanged, so OnPodmiotyComboBoxChanged also
                // reads the version. wersjaPodmiotu closes the shared connection on exit, and the
                // next call reopens it because it finds it closed.
                if (podmiotyComboBox.Items.Contains(Properties.Settings.Default.podmiot))
                {
                    podmiotyComboBox.SelectedIndex = podmiotyComboBox.Items.IndexOf(Properties.Settings.Default.podmiot);

                    try
                    {
                        labelWersjaWybranegoPodmiotu.Content = wersjaPodmiotu(podmiotyComboBox.Text);
                    }
                    catch (Exception x)
                    {
                        MessageBox.Show("Błąd podczas pobierania wersji podmiotu nexo: " + x.Message);
                    }
                }
                else
                {
                    // Falls back to the first listed database when the saved one is absent and the
                    // combo shows no text; with no databases the selection stays empty.
                    if (podmiotyComboBox.Items.Count > 0 && podmiotyComboBox.Text == "")
                        podmiotyComboBox.SelectedIndex = 0;
                }

            }
            catch (Exception x)
            {
                statusLabel.Content = "Status: Niepołączony";
                statusLabel.Foreground = new SolidColorBrush(Colors.DarkRed);

                MessageBox.Show(x.Message, "Nie można połączyć", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                try
                {
                    // A failed Open leaves the connection closed, so it is closed only when open.
                    // The empty catch keeps a close error from being raised out of the click
                    // handler.
                    if (BazaHelper.sqlConn.State == ConnectionState.Open)
                        BazaHelper.sqlConn.Close();
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Returns "(nie wybrano)" for an empty name and also when the table has no rows. Otherwise
        /// it returns "Major.Minor.Build", so a row of 3, 1, 2 gives "3.1.2". It opens the
        /// connection only when it is closed, which lets it run inside testButton_Click as well as
        /// on its own, and it always closes it afterwards. Errors are rethrown, and callers show
        /// them in a message box.
        /// </summary>
        private string wersjaPodmiotu(string podmiot)
        {
            string wersja = "(nie wybrano)";

            if (podmiot != "")
            {
                // The database name goes in brackets with each "]" doubled, the T-SQL rule for
                // delimited identifiers, so a]b becomes [a]]b].
                string query = "select VersionMajor, VersionMinor, VersionBuild  from [" + (podmiot ?? "").Replace("]", "]]") + "].[InsLauncher].[InstalledProducts]";

                try
                {
                    if (BazaHelper.sqlConn.State == ConnectionState.Closed)
                        BazaHelper.sqlConn.Open();

                    SqlDataAdapter da = new SqlDataAdapter(new SqlCommand(query, BazaHelper.sqlConn));
                    DataTable dredit = new DataTable();
                    da.Fill(dredit);

                    // Each row overwrites wersja, so when several rows come back the last one
                    // wins.
                    for (int j = 0; j < dredit.Rows.Count; j++)
                    {
                        wersja = dredit.Rows[j]["VersionMajor"].ToString() + "." + dredit.Rows[j]["VersionMinor"].ToString() + "." + dredit.Rows[j]["VersionBuild"].ToString();
                    }

                    da.Dispose();
                }
                catch
                {
                    throw;
                }
                finally
                {
                    if (BazaHelper.sqlConn.State == ConnectionState.Open)
                        BazaHelper.sqlConn.Close();
                }
            }

            return wersja;
        }

        /// <summary>
        /// Uses only the first newly selected item; clearing the selection adds no items and leaves
        /// the label as it was.
        /// </summary>
        private void OnPodmiotyComboBoxChanged(object sender, SelectionChangedEventArgs e)
        {
            string x = "";

            if (e.AddedItems.Count > 0)
            {
                x = e.AddedItems[0] as string;

                try
                {
                    labelWersjaWybranegoPodmiotu.Content = wersjaPodmiotu(x);
                }
                catch (Exception myex)
                {
                    MessageBox.Show("Błąd podczas pobierania wersji podmiotu nexo: " + myex.Message);
                }
            }
        }

        /// <summary>
        /// Checks the license first so demo matches the current key and tax number. &amp;&amp;
        /// binds tighter than ||, so the condition reads !demo || (demo &amp;&amp; Yes): a licensed
        /// run starts directly, and otherwise the user must agree to demo mode.
        /// </summary>
        private void uruchomButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            //sprawdzenie licencji

            buttonSprawdzLicencje_Click(null, null);

            if (!demo || demo && MessageBox.Show("Brak ważnej licencji. Program zostanie uruchomiony w wersji demo. Czy chcesz kontynuować?", "Czy uruchomić demo?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                try
                {

                    // Built from the field values, not from the builder, so nothing here tests the
                    // connection. The catch reports any exception from this point on, including
                    // one escaping MainWindow while it is shown, as a database connection error.
                    BazaHelper.DanePolaczenia = new DanePolaczeniaZeStartu(serwerTextBox.Text, podmiotyComboBox.Text, autentykacjaCheckBox.IsChecked.Value, userTextBox.Text, hasloTextBox.Password);

                    //zapamiętywanie zmiennych użytych w połączeniu

                    Properties.Settings.Default.serwer = serwerTextBox.Text;
                    Properties.Settings.Default.autentykacja = autentykacjaCheckBox.IsChecked.Value;
                    Properties.Settings.Default.sqluser = userTextBox.Text;
                    Properties.Settings.Default.sqlpass = hasloTextBox.Password;

                    Properties.Settings.Default.podmiot = podmiotyComboBox.Text;
                    Properties.Settings.Default.nip = textBoxNip.Text;
                    Properties.Settings.Default.klucz = textBoxKlucz.Text;

                    // Makes Window_Loaded run the connection test automatically on the next start.
                    Properties.Settings.Default.dostosowano = true;

                    Properties.Settings.Default.Save();

                    uruchomBylKlikniety = true;

                    //uruchomienie okna programu

                    MainWindow main = new MainWindow(demo, textBoxNip.Text);
                    // The window is hidden rather than closed, because Window_Closing would end
                    // the process. ShowDialog blocks until MainWindow closes, and nothing here
                    // shows the start window again.
                    this.Hide();
                    main.ShowDialog();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Błąd połączenia z bazą nexo", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private void anulujButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Copies the selected profile from every list into the fields, then checks the license
        /// again. "T" checks integrated security and any other value clears it. Changing IsChecked
        /// runs the Checked or Unchecked handler, which switches the login boxes.
        /// </summary>
        private void profileListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (profileListBox.SelectedIndex > -1)
            {
                serwerTextBox.Text = this.serwery[profileListBox.SelectedIndex];

                autentykacjaCheckBox.IsChecked = this.autentykacje[profileListBox.SelectedIndex] == "T" ? true : false;

                userTextBox.Text = this.sqlusery[profileListBox.SelectedIndex];
                hasloTextBox.Password = this.sqlpassy[profileListBox.SelectedIndex];

                podmiotyComboBox.Text = this.podmioty[profileListBox.SelectedIndex];

                textBoxNip.Text = this.nipy[profileListBox.SelectedIndex];
                textBoxKlucz.Text = this.klucze[profileListBox.SelectedIndex];

                buttonSprawdzLicencje_Click(null, null);
            }
        }

        /// <summary>
        /// Appends the current fields to each list in the same call, so the new profile gets the
        /// same index everywhere. For example, two profiles become three and the new one, at index
        /// 2, appears last. Identical values are not rejected, so adding twice gives two entries.
        /// </summary>
        private void dodajButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            serwery.Add(serwerTextBox.Text);
            Properties.Settings.Default.serwery = string.Join(";", serwery.ToArray());

            sqlusery.Add(userTextBox.Text);
            Properties.Settings.Default.sqlusery = string.Join(";", sqlusery.ToArray());

            sqlpassy.Add(hasloTextBox.Password);
            Properties.Settings.Default.sqlpassy = string.Join(";", sqlpassy.ToArray());

            podmioty.Add(podmiotyComboBox.Text);
            Properties.Settings.Default.podmioty = string.Join(";", podmioty.ToArray());

            nipy.Add(textBoxNip.Text);
            Properties.Settings.Default.nipy = string.Join(";", nipy.ToArray());

            klucze.Add(textBoxKlucz.Text);
            Properties.Settings.Default.klucze = string.Join(";", klucze.ToArray());

            if (autentykacjaCheckBox.IsChecked.Value)
                autentykacje.Add("T");
            else
                autentykacje.Add("N");

            Properties.Settings.Default.autentykacje = string.Join(";", autentykacje.ToArray());

            Properties.Settings.Default.Save();


            ladujNipy();
        }

        /// <summary>
        /// SelectedIndex is read before each RemoveAt. The list box keeps its items until
        /// ladujNipy, so the same index is removed from every list. The rebuild at the end clears
        /// the selection.
        /// </summary>
        private void usunButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (profileListBox.SelectedIndex > -1)
            {
                if (MessageBox.Show("Czy na pewno chcesz usunąć profil " + profileListBox.SelectedItem + "?", "Czy usunąć?",
                    MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    serwery.RemoveAt(profileListBox.SelectedIndex);
                    Properties.Settings.Default.serwery = string.Join(";", serwery.ToArray());

                    sqlusery.RemoveAt(profileListBox.SelectedIndex);
                    Properties.Settings.Default.sqlusery = string.Join(";", sqlusery.ToArray());

                    sqlpassy.RemoveAt(profileListBox.SelectedIndex);
                    Properties.Settings.Default.sqlpassy = string.Join(";", sqlpassy.ToArray());

                    podmioty.RemoveAt(profileListBox.SelectedIndex);
                    Properties.Settings.Default.podmioty = string.Join(";", podmioty.ToArray());

                    // Nothing in this class adds to loginy, so it can be shorter than the other
                    // lists, and the bound check skips removal then.
                    if (profileListBox.SelectedIndex < loginy.Count)
                        loginy.RemoveAt(profileListBox.SelectedIndex);
                    Properties.Settings.Default.loginy = string.Join(";", loginy.ToArray());

                    nipy.RemoveAt(profileListBox.SelectedIndex);
                    Properties.Settings.Default.nipy = string.Join(";", nipy.ToArray());

                    klucze.RemoveAt(profileListBox.SelectedIndex);
                    Properties.Settings.Default.klucze = string.Join(";", klucze.ToArray());

                    autentykacje.RemoveAt(profileListBox.SelectedIndex);
                    Properties.Settings.Default.autentykacje = string.Join(";", autentykacje.ToArray());

                    Properties.Settings.Default.Save();

                    ladujNipy();
                }
            }
        }

        /// <summary>
        /// Integrated security signs in with the Windows account, so the SQL login and password
        /// boxes are disabled; Unchecked enables them again.
        /// </summary>
        private void autentykacjaCheckBox_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            userTextBox.IsEnabled = false;
            hasloTextBox.IsEnabled = false;
        }

        private void autentykacjaCheckBox_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            userTextBox.IsEnabled = true;
            hasloTextBox.IsEnabled = true;
        }

        private void UI_ZmienStan(bool stan)
        {
            uruchomButton.IsEnabled = stan;
            anulujButton.IsEnabled = stan;
            testButton.IsEnabled = stan;
            hasloTextBox.IsEnabled = stan;
            textBoxKlucz.IsEnabled = stan;
            textBoxNip.IsEnabled = stan;
            serwerTextBox.IsEnabled = stan;
            userTextBox.IsEnabled = stan;
            dodajButton.IsEnabled = stan;
            usunButton.IsEnabled = stan;
            autentykacjaCheckBox.IsEnabled = stan;
            buttonSprawdzLicencje.IsEnabled = stan;
            podmiotyComboBox.IsEnabled = stan;
        }

        /// <summary>
        /// Shows the checking text, then either asks the server or, for the key "demo" in any case,
        /// shows DEMO in green without a network call. Both labels start red, so every server
        /// outcome that does not set green stays red. The tax number and key are saved even when
        /// the check fails, and save errors are ignored.
        /// </summary>
        private void buttonSprawdzLicencje_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            labelStatusLicencji.Content = "Sprawdzanie licencji...";
            labelStatusLicencjiDo.Content = "";

            if (textBoxKlucz.Text.ToLower() != "demo")
            {
                labelStatusLicencji.Foreground = System.Windows.Media.Brushes.DarkRed;
                labelStatusLicencjiDo.Foreground = System.Windows.Media.Brushes.DarkRed;
                SprawdzLicencje();
            }
            else
            {
                labelStatusLicencji.Content = "DEMO";
                labelStatusLicencjiDo.Content = "";
                labelStatusLicencji.Foreground = System.Windows.Media.Brushes.DarkGreen;
                labelStatusLicencjiDo.Foreground = System.Windows.Media.Brushes.DarkGreen;
            }

            try
            {
                Properties.Settings.Default.nip = textBoxNip.Text;
                Properties.Settings.Default.klucz = textBoxKlucz.Text;
                Properties.Settings.Default.Save();
            }
            catch
            {
            }
        }
        
        /// <summary>
        /// demo is set true first, so every failure path, thrown or not, leaves demo mode, and only
        /// the fully valid branch clears it. Spaces are stripped before comparing, so "AB CD"
        /// matches "ABCD". The expiry test compares two dates the service returns, not the local
        /// clock. Dates are shown day-month-year.
        /// </summary>
        private void SprawdzLicencje()
        {
            demo = true;

            try
            {
                //sprawdzenie klucza...


                string klucz = textBoxKlucz.Text.Replace(" ", "");
                UstawieniaGlobalne.PodanyKlucz = klucz;
                string format = "dd-MM-yyyy";

                ApiNexoDodatki.Licencja licencja = ApiZenrilor.PobierzLicencje(textBoxNip.Text, UstawieniaGlobalne.Pobierz_DaneDodatku().Symbol);

                if (licencja.Klucz != null && licencja.Klucz != "")
                {
                    if (licencja.Klucz == klucz)
                    {
                        if (licencja.WaznaDo >= licencja.DataDzis)
                        {
                            if (licencja.Zablokowana == false)
                            {
                                labelStatusLicencji.Content = "Aktywna";

                                if (licencja.CzyBezterminowa)
                                    labelStatusLicencjiDo.Content = "dożywotnio";
                                else
                                    labelStatusLicencjiDo.Content = "do " + licencja.WaznaDo.ToString(format);

                                demo = false;

                                labelStatusLicencji.Foreground = System.Windows.Media.Brushes.DarkGreen;
                                labelStatusLicencjiDo.Foreground = System.Windows.Media.Brushes.DarkGreen;
                            }
                            else
                            {
                                // Adds the colon only when a reason exists; the reason appears in
                                // the second label and its tooltip, and both stay red from the
                                // caller.
                                labelStatusLicencji.Content = licencja.ZablokowanaPowod != "" ? "Zablokowana:" : "Zablokowana";

                                labelStatusLicencjiDo.Content = licencja.ZablokowanaPowod;

                                demo = true;
                                labelStatusLicencjiDo.ToolTip = licencja.ZablokowanaPowod;
                            }
                        }
                        else
                        {
                            labelStatusLicencji.Content = "Wygasła";

                            labelStatusLicencjiDo.Content = licencja.WaznaDo.ToString(format);
                        }
                    }
                    else if (licencja.Klucz != klucz && licencja.WaznaDo >= licencja.DataDzis)
                    {
                        labelStatusLicencji.Content = "Błędny klucz";
                        labelStatusLicencjiDo.Content = "";
                    }
                    else
                    {
                        labelStatusLicencji.Content = "Błąd licencji";
                        labelStatusLicencjiDo.Content = "";
                    }
                }
                else
                {
                    labelStatusLicencji.Content = "Brak takiej licencji";
                    labelStatusLicencjiDo.Content = "";

                    MessageBox.Show("Nie odnaleziono takiej licencji.\n\nJeżeli zakupiłeś klucz, to być może wpisujesz klucz z innego dodatku." +
                        "Czyli np. klucz z importera towarów wpisywany w programie do importu dokumentu, albo klucz zakupiony dla dodatku pod Subiekta GT, " +
                        "a uruchamiany na dodaktu dla wersji nexo.", "Brak takiej licencji", MessageBoxButton.OK, MessageBoxImage.Warning);
                }


            }
            catch (Exception)
            {
                labelStatusLicencji.Content = "Błąd pobrania licencji";
                labelStatusLicencjiDo.Content = "";

                MessageBox.Show("Program nie mógł połączyć się z serwerem licencji.\n\nSprawdź połączenie z internetem.\n\n" +
                    "Niektóre firewalle lub antywirusy mogą blokować połączenie z serwerem licencji. Czasem przez zaawansowane konfiguracje sieci (np. proxy) również nie udaje się ustanowić połączenia."+
                    " Należy wtedy skontaktować się z administratorem sieci lokalnej lub dostawcą internetu.", "Brak połączenia", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        #endregion

        /// <summary>
        /// Passes the link's absolute URI to Process.Start and marks the event handled, so the
        /// hyperlink does not navigate inside the window.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            System.Diagnostics.Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        /// <summary>
        /// Ends the whole process with exit code 0 and never cancels, so closing this window also
        /// ends any other window still open.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            Environment.Exit(0);
        }

        private void textBoxNip_KeyUp(object sender, KeyEventArgs e)
        {
            // Enter in the tax-number box runs the same check as the button.
            if (e.Key == Key.Return)
            {
                buttonSprawdzLicencje_Click(null, null);
            }
        }

        private void webBrowser_NewWindow(object sender, CancelEventArgs e)
        {
            // Acts only when the sender is a WinForms WebBrowser. It cancels the popup and hands
            // the browser's StatusText to Process.Start instead.
            var webBrowser = sender as System.Windows.Forms.WebBrowser;
            if (webBrowser != null)
            {
                e.Cancel = true;

                Process.Start(webBrowser.StatusText);
            }
        }
        
    }
}
