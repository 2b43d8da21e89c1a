/*
 * Replaces an installed program with a freshly downloaded MSI package for one product row,
 * selected by Herstellerspezific_Nr. The constructor fills parallel tables in
 * SetManufacturerDaten, and Window_anpassen picks one row from them to set the window icon, title,
 * visible logo and MSIExec uninstall arguments. BT_Update_Click finds the install folder in the
 * registry and refuses to continue while the program runs. It then downloads the MSI into a
 * per-user folder, saves license files, uninstalls, installs the download and restores the saved
 * files, polling files and processes every 200 ms. The install and deinstall buttons start MSIExec
 * directly using the same shared fields.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using System.Net;
using System.Threading.Tasks;


namespace SpezificUpdateApp
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Parallel tables of 20 slots filled by SetManufacturerDaten: indexes 0 to 11 are set, the
        /// rest stay null, and every row is read with Herstellerspezific_Nr.
        /// </summary>
        private string[] Manufacturers;
        /// <summary>
        /// Row value from Manufacturers, used as the registry subkey name under SOFTWARE for
        /// indexes above 1 and as the folder name for the download.
        /// </summary>
        private string Manufacturer;
        /// <summary>
        /// Row index into all four tables and selector for the switch in Window_anpassen and the
        /// special cases in BT_Update_Click; Window_anpassen sets it to 4 before anything reads it.
        /// </summary>
        public int Herstellerspezific_Nr;
        /// <summary>
        /// Read from the registry value LIC_Typ only for indexes 0 and 1; for index 0 it picks the
        /// MSI file and decides whether Lic_Path.txt is saved and restored.
        /// </summary>
        public int Lic_Art;

        /// <summary>
        /// Holds "de-DE" for any of the listed German cultures and "en-US" otherwise; every text
        /// choice below compares against "de-DE".
        /// </summary>
        private string Sprache;
        private string[] ExeFilenames;
        private string[] MSI_names;
        private string[] Titles;
        /// <summary>
        /// Name without extension, used both to build the executable path and to look up running
        /// processes.
        /// </summary>
        private string ExeFilename;
        /// <summary>
        /// Starts as the table entry; BT_Update_Click may replace it for index 0 by license type,
        /// and it names both the file in the download URL and the local download file.
        /// </summary>
        private string MSI_name;
        /// <summary>
        /// MSIExec command line of the form /passive /x {product code}, set in the switch of
        /// Window_anpassen; it stays null for an index with no case.
        /// </summary>
        private string Deinstall_Arguments;


        public MainWindow()
        {
            // Must run before Window_anpassen, which touches the named XAML elements such as
            // Img_H0, TB_1 and BT_close.
            InitializeComponent();

            Window_anpassen();


        }


        /// <summary>
        /// Selects the product row and adapts the window to it: icon, title, logo image, uninstall
        /// arguments and the start texts in the chosen Sprache.
        /// </summary>
        private void Window_anpassen()
        {
            // The arrays must exist before SetManufacturerDaten writes into them.
            Manufacturers = new string[20];
            ExeFilenames = new string[20];
            MSI_names = new string[20];
            Titles = new string[20];
            // InstalledUICulture is the culture the operating system was installed with, not the
            // user's current UI culture; for example "de-CH" becomes "de-DE" and "fr-FR" becomes
            // "en-US".
            Sprache = CultureInfo.InstalledUICulture.ToString();
            if (Sprache == "de-DE" || Sprache == "de" || Sprache == "de-AT" || Sprache == "de-LI" || Sprache == "de-LU" || Sprache == "de-CH")
            {
                Sprache = "de-DE";
            }
            else
            {
                Sprache = "en-US";
            }
            // Changing this number selects another row; it must stay within 0 to 11 so that the
            // tables hold values and the switch has a case.
            Herstellerspezific_Nr = 4;
            SetManufacturerDaten();

            // Every logo image starts hidden, and the switch below makes one of them visible.
            Img_H0.Visibility = Visibility.Hidden;
            Img_H2.Visibility = Visibility.Hidden;
            Img_H3.Visibility = Visibility.Hidden;
            Img_H4.Visibility = Visibility.Hidden;
            Img_H5.Visibility = Visibility.Hidden;
            Img_H6.Visibility = Visibility.Hidden;
            Img_H7.Visibility = Visibility.Hidden;
            Img_H8.Visibility = Visibility.Hidden;
            Img_H9.Visibility = Visibility.Hidden;
            Img_H10.Visibility = Visibility.Hidden;
            Img_H11.Visibility = Visibility.Hidden;

            Manufacturer = Manufacturers[Herstellerspezific_Nr];
            ExeFilename = ExeFilenames[Herstellerspezific_Nr];
            MSI_name = MSI_names[Herstellerspezific_Nr];
            // Title is the window caption inherited from Window.
            Title = Titles[Herstellerspezific_Nr];

            // BitmapImage properties may only change between BeginInit and EndInit, so the switch
            // sits between them and its UriSource replaces this default; without a matching case
            // the default image stays.
            BitmapImage src = new BitmapImage();
            src.BeginInit();
            src.UriSource = new Uri(@"pack://application:,,/HerstellerLogo/DraveRexLogo_64x64.png");


            // Each case sets three things together: the icon source, the visible logo element and
            // the product code to uninstall. Cases 0 and 1 share the same icon and Img_H0.
            switch (Herstellerspezific_Nr)
            {
                case 0:
                    src.UriSource = new Uri(@"pack://application:,,/HerstellerLogo/DraveRexLogo_64x64.png");
                    Img_H0.Visibility = Visibility.Visible;
                    Deinstall_Arguments = @"/passive /x {87B1F59F-73BB-4866-B319-D2BD900B0D00}";
                    break;
                case 1:
                    src.UriSource = new Uri(@"pack://application:,,/HerstellerLogo/DraveRexLogo_64x64.png");
                    Img_H0.Visibility = Visibility.Visible;
                    Deinstall_Arguments = @"/passive /x {88A4E6BC-F585-4BF7-88ED-F76716A594D8}";
                    break;
                case 2:
                    src.UriSource = new Uri(@"pack://application:,,/HerstellerLogo/RenmebexLogo_transparent.png");
                    Img_H2.Visibility = Visibility.Visible;
                    Deinstall_Arguments = @"/passive /x {E763A3BE-E865-4C11-B31F-8E716544F507}";
                    break;
                case 3:
                    src.UriSource = new Uri(@"pack://application:,,/HerstellerLogo/GarnonexLogo.png");
                    Img_H3.Visibility = Visibility.Visible;
                    Deinstall_Arguments = @"/passive /x {6E5CD1FF-EAE5-453C-ACDD-51EB51908080}";
                    break;
                case 4:
                    src.UriSource = new Uri(@"pack://application:,,/HerstellerLogo/SELRANEX_Logo_Rechteck.png");
                    Img_H4.Visibility = Visibility.Visible;
                    Deinstall_Arguments = @"/passive /x {06B18BA7-4631-401B-89EA-A4E8951174DC}";
                    break;
                case 5:
                    src.UriSource = new Uri(@"pack://application:,,/HerstellerLogo/NorvoLogo_Rechteck.png");
                    Img_H5.Visibility = Visibility.Visible;
                    Deinstall_Arguments = @"/passive /x {A83E6060-3F7D-493A-94A0-E0631BC2C240}";
                    break;
                case 6:
                    src.UriSource = new Uri(@"pack://application:,,/HerstellerLogo/PellenexLogo_klein.png");
                    Img_H6.Visibility = Visibility.Visible;
                    Deinstall_Arguments = @"/passive /x {DC8EF0A0-A656-4F14-A5A3-592AE1776FD5}";
                    break;
                case 7:
                    src.UriSource = new Uri(@"pack://application:,,/HerstellerLogo/afos_icon_64x64.jpg");
                    Img_H7.Visibility = Visibility.Visible;
                    Deinstall_Arguments = @"/passive /x {6C3403A7-6FAF-491F-82A0-146024EF087A}";
                    break;
                case 8:
                    src.UriSource = new Uri(@"pack://application:,,/HerstellerLogo/DRAVATO_Logo_Rechteck.png");
                    Img_H8.Visibility = Visibility.Visible;
                    Deinstall_Arguments = @"/passive /x {FD27C51C-96BF-4F8B-BF63-B9CF4CF1CE67}";
                    break;
                case 9:
                    src.UriSource = new Uri(@"pack://application:,,/HerstellerLogo/Talnolin_Logo_rechteck.png");
                    Img_H9.Visibility = Visibility.Visible;
                    Deinstall_Arguments = @"/passive /x {6D38490A-FEEA-492D-8642-BC9A8ADCC245}";
                    break;
                case 10:
                    src.UriSource = new Uri(@"pack://application:,,/HerstellerLogo/Cydenex_Logo.png");
                    Img_H10.Visibility = Visibility.Visible;
                    Deinstall_Arguments = @"/passive /x {20423BBF-B397-4281-95ED-509CD571BA72}";
                    break;
                case 11:
                    src.UriSource = new Uri(@"pack://application:,,/HerstellerLogo/NORTEVEX_Logo128x128.png");
                    Img_H11.Visibility = Visibility.Visible;
                    Deinstall_Arguments = @"/passive /x {D461C9FA-D48E-45BD-B0C7-C8E7A356F7D6}";
                    break;
            }

            // Loading of the image happens here, after the final UriSource is known.
            src.EndInit();

            Icon = src;
            // English texts are set first and replaced only when Sprache is "de-DE".
            TB_1.Text = "Please exit the application. Only then you can start the update.";
            BT_close.Content = "Cancel";
            if (Sprache == "de-DE")
            {
                TB_1.Text = "Bitte schließen Sie die Anwendung. Erst dann starten Sie das Update.";
                BT_close.Content = "Abbrechen";
            }


        }


        /// <summary>
        /// Fills rows 0 to 11 of the four parallel tables; the same index must refer to the same
        /// product in each one, so a new product needs an entry in every table plus a case in the
        /// Window_anpassen switch.
        /// </summary>
        private void SetManufacturerDaten()
        {

            Manufacturers[0] = "DraveRexAnchorProfi";
            Manufacturers[1] = "DraveRexAnchorProfiUni";
            Manufacturers[2] = "Renmebex";
            Manufacturers[3] = "Garnonex";
            Manufacturers[4] = "SELRANEX";
            Manufacturers[5] = "Norvo";
            Manufacturers[6] = "Pellenex";
            Manufacturers[7] = "Calvotia";
            Manufacturers[8] = "DRAVATO";
            Manufacturers[9] = "Talnolin";
            Manufacturers[10] = "Cydenex";
            Manufacturers[11] = "NORTEVEX";

            ExeFilenames[0] = "DraveRexBemessung";
            ExeFilenames[1] = "DraveRexBemessung_U";
            ExeFilenames[2] = "RenmebexFixPro";
            ExeFilenames[3] = "GarnonexStudCalcPro";
            ExeFilenames[4] = "SELRANEX_Fastening";
            ExeFilenames[5] = "ProAnchorDesign";
            ExeFilenames[6] = "SK_AnchorDesign";
            ExeFilenames[7] = "AFOS";
            ExeFilenames[8] = "DesignIt";
            ExeFilenames[9] = "AnchorDesignPro";
            ExeFilenames[10] = "SDdesignPro";
            ExeFilenames[11] = "NORTEVEX_DesignPRO";


            MSI_names[0] = "DraveRexAP_Setup_FixUser.msi";
            MSI_names[1] = "DraveRexAP_Setup_Uni.msi";
            MSI_names[2] = "RenmebexFixPro.msi";
            MSI_names[3] = "GarnonexSetup_EN.msi";
            MSI_names[4] = "SELRANEXFastening.msi";
            MSI_names[5] = "ProAnchorDesign.msi";
            MSI_names[6] = "SK_AnchorDesign.msi";
            MSI_names[7] = "CalvotiaAFOS.msi";
            MSI_names[8] = "DRAVATODesignIt.msi";
            MSI_names[9] = "AnchorDesignPro.msi";
            MSI_names[10] = "Cydenex_SDdesignPro.msi";
            MSI_names[11] = "NORTEVEX_DesignPRO.msi";


            Titles[0] = "DraveRex Anchor Profi";
            Titles[1] = "DraveRex Anchor Profi Uni";
            Titles[2] = "Renmebex FixPro";
            Titles[3] = "Garnonex StudCalc-Pro";
            Titles[4] = "SELRANEX Fastening";
            Titles[5] = "Norvo Pro Anchor Design";
            Titles[6] = "SK Anchor Design";
            Titles[7] = "Calvotia AFOS";
            Titles[8] = "DRAVATO DesignIt";
            Titles[9] = "Talnolin Anchor DesignPro";
            Titles[10] = "Cydenex SDdesign Pro";
            Titles[11] = "NORTEVEX DesignPRO";


        }


        /// <summary>
        /// Starts MSIExec without waiting for it to finish.
        /// </summary>
        private void BT_Install_Click(object sender, RoutedEventArgs e)
        {
            ProcessStartInfo startInfo_Install = new ProcessStartInfo();
            // With UseShellExecute false and CreateNoWindow true, MSIExec is started directly
            // without a console window; its own dialogs still depend on the arguments.
            startInfo_Install.CreateNoWindow = true;
            startInfo_Install.UseShellExecute = false;
            string str_Msi = "MSIExec";
            startInfo_Install.FileName = str_Msi;
            // Only index 7 gets arguments: /i installs a package from a fixed local path, and /qb
            // shows the basic progress UI.
            if (Herstellerspezific_Nr == 7)
            {
                startInfo_Install.Arguments = "/i D:\\Projekt_Calvotia\\Calvotia_Setup_Archiv\\AFOS_Setup103_20201214\\CalvotiaAFOS.msi /qb";
            }
            Process.Start(startInfo_Install);


        }

        /// <summary>
        /// Starts MSIExec with the uninstall arguments prepared in Window_anpassen, without waiting
        /// for it to finish.
        /// </summary>
        private void BT_Deinstall_Click(object sender, RoutedEventArgs e)
        {
            ProcessStartInfo startInfo_Deinstall = new ProcessStartInfo();
            startInfo_Deinstall.CreateNoWindow = true;
            startInfo_Deinstall.UseShellExecute = false;
            string str_Msi = "MSIExec";
            startInfo_Deinstall.FileName = str_Msi;

            // /x removes the product with the given code, and /passive shows only a progress bar
            // without prompts.
            startInfo_Deinstall.Arguments = Deinstall_Arguments;

            Process.Start(startInfo_Deinstall);

        }

        /// <summary>
        /// Runs the whole update as an async event handler, so each await on the download or on
        /// Task.Delay returns control to the UI thread between steps.
        /// </summary>
        private async void BT_Update_Click(object sender, RoutedEventArgs e)
        {

            string str;

            RegistryKey registryKey_InstallFolder;
            // Indexes 0 and 1 use fixed registry subkey names, while every other index uses its
            // Manufacturer entry.
            if (Herstellerspezific_Nr == 0)
            {
                // OpenSubKey opens the key read-only and returns null when it does not exist,
                // which the check below handles.
                registryKey_InstallFolder = Registry.LocalMachine.OpenSubKey("SOFTWARE").OpenSubKey("DraveRex Anchor Profi");
            }
            else if (Herstellerspezific_Nr == 1)
            {
                registryKey_InstallFolder = Registry.LocalMachine.OpenSubKey("SOFTWARE").OpenSubKey("DraveRex Anchor Profi Uni");
            }
            else
            {
                registryKey_InstallFolder = Registry.LocalMachine.OpenSubKey("SOFTWARE").OpenSubKey(Manufacturer);
            }

            // Either a missing key or a missing Path_InstallFolder value counts as "not
            // installed".
            if (registryKey_InstallFolder == null || registryKey_InstallFolder.GetValue("Path_InstallFolder") == null)
            {
                str = "This software is not installed in this PC.";
                if (Sprache == "de-DE")
                {
                    str = "Die Software ist in diesem PC nicht installiert.";
                }
                MessageBox.Show(str, "Info", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Names are appended to this path without a separator, so the stored value must end
            // with a backslash: for example "C:\Prog\" + "App" + ".exe" gives "C:\Prog\App.exe".
            string Installationspfad = registryKey_InstallFolder.GetValue("Path_InstallFolder").ToString();
            if (Herstellerspezific_Nr == 0)
            {
                // The cast unboxes the registry value, so LIC_Typ must be stored as a DWORD; a
                // missing value yields null and the cast throws.
                Lic_Art = (int)registryKey_InstallFolder.GetValue("LIC_Typ");
            }
            if (Herstellerspezific_Nr == 1)
            {
                Lic_Art = (int)registryKey_InstallFolder.GetValue("LIC_Typ");
            }





            // The uninstall command is prepared here but only started after the download and the
            // license backup have succeeded.
            ProcessStartInfo startInfo_Deinstall = new ProcessStartInfo();
            startInfo_Deinstall.CreateNoWindow = true;
            startInfo_Deinstall.UseShellExecute = false;
            string str_Msi = "MSIExec";
            startInfo_Deinstall.FileName = str_Msi;



            string ExePath = Installationspfad + ExeFilename + ".exe";

            startInfo_Deinstall.Arguments = Deinstall_Arguments;
            // A second installation check: the registry entry alone is not enough, the executable
            // must also exist.
            if (File.Exists(ExePath) == false)
            {
                str = "This software is not installed in this PC.";
                if (Sprache == "de-DE")
                {
                    str = "Die Software ist in diesem PC nicht installiert.";
                }
                MessageBox.Show(str, "Info", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // GetProcessesByName expects the name without ".exe", and a match in any session on
            // the machine counts.
            bool isRunning = Process.GetProcessesByName(ExeFilename).Length > 0;
            // While the program runs, the handler only shows the warning in red; the user has to
            // close it and press the button again.
            if (isRunning)
            {
                TB_1.Foreground = Brushes.Red;
                TB_1.Text = "Please exit the application. Only then you can start the update.";
                if (Sprache == "de-DE")
                {
                    TB_1.Text = "Bitte schließen Sie die Anwendung. Erst dann starten Sie das Update.";
                }

            }
            else
            {
                // UpdateLayout requests a layout pass so the new status text is shown before the
                // long work starts.
                TB_1.Text = "Update start . . .";
                TB_1.Foreground = Brushes.Black;
                this.UpdateLayout();

                // Default download folder for every index other than 0 and 1; it must end with "/"
                // because MSI_name is appended directly.
                string url_update_folder = @"https://downloads.example/KundenSpezific/SpezificMsiFile/";


                // For index 0, Lic_Art chooses the MSI file. For 168, an existing FixUser license
                // file wins over the ACI file. For 6801, the FixR files are checked the same way.
                // 668 and 6802 need no file check. Any other value keeps the table entry.
                if (Herstellerspezific_Nr == 0)
                {
                    url_update_folder = @"https://downloads.example/DraveRexSoftware/DraveRexMsiFile/";
                    string str_DraveRex_Lic_FixUser = "DraveRex_Licence_FixUser.lic";
                    string str_DraveRex_ACI_Fix = "DraveRex_ACI_Fix.lic";
                    string str_DraveRex_Lic_FixR = "DraveRex_Licence_FixR.lic";
                    string str_DraveRex_ACI_FixR = "DraveRex_ACI_FixR.lic";
                    // Common application data folder with the product subfolder and a trailing
                    // backslash, so a file name can be appended directly.
                    string dataPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + @"\DraveRex Anchor Profi" + @"\";
                    switch (Lic_Art)
                    {
                        case 168:
                            if (System.IO.File.Exists(dataPath + str_DraveRex_Lic_FixUser))
                            {
                                MSI_name = "DraveRexAP_Setup_FixUser.msi";
                            }
                            else if (System.IO.File.Exists(dataPath + str_DraveRex_ACI_Fix))
                            {
                                MSI_name = "DraveRexAP_Setup_Fix_ACI.msi";

                            }
                            else
                            {
                                str = "Your license file is not valid.";
                                string caption = "Check license";
                                if (Sprache == "de-DE")
                                {
                                    str = "Ihre Lizenzdatei ist nicht gültig.";
                                    caption = "Licenz Prüfung";
                                }
                                // This return comes before IsEnabled is set to false, so the
                                // window stays usable.
                                MessageBox.Show(this, str, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                TB_1.Text = str;
                                return;
                            }
                            break;
                        case 668:
                            MSI_name = "DraveRexAP_Setup_ConUser.msi";

                            break;
                        case 6801:
                            if (System.IO.File.Exists(dataPath + str_DraveRex_Lic_FixR))
                            {
                                MSI_name = "DraveRexAP_Setup_FixR.msi";
                            }
                            else if (System.IO.File.Exists(dataPath + str_DraveRex_ACI_FixR))
                            {
                                MSI_name = "DraveRexAP_Setup_FixR_ACI.msi";

                            }
                            else
                            {
                                str = "Your license file is not valid.";
                                string caption = "Check license";
                                if (Sprache == "de-DE")
                                {
                                    str = "Ihre Lizenzdatei ist nicht gültig.";
                                    caption = "Licenz Prüfung";
                                }
                                MessageBox.Show(this, str, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                TB_1.Text = str;
                                return;
                            }



                            break;
                        case 6802:
                            MSI_name = "DraveRexAP_Setup_ConR.msi";

                            break;
                        default:
                            break;
                    }



                }
                // Index 1 uses the same download folder as index 0 but keeps its MSI name from the
                // table.
                if (Herstellerspezific_Nr == 1)
                {
                    url_update_folder = @"https://downloads.example/DraveRexSoftware/DraveRexMsiFile/";

                }



                //Update downloaden
                //Dateipfad in dem Update heruntergeladen und gespeichert wird
                string fileName = url_update_folder + MSI_name;

                // Per-user local application data folder named after Manufacturer; it holds the
                // downloaded MSI and the saved license files.
                var dataPath_Download = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\" + Manufacturer;
                if (!Directory.Exists(dataPath_Download)) { Directory.CreateDirectory(dataPath_Download); }
                string filename_Download = dataPath_Download + "\\" + MSI_name;
                // Disables the window and all its controls for the rest of the update; each early
                // return below sets it back to true.
                IsEnabled = false;
                try
                {
                    // ServicePointManager settings apply to the whole process; the flags allow any
                    // of the listed protocols for the download.
                    ServicePointManager.Expect100Continue = true;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls | SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls13;
                    WebClient wbClt = new WebClient();
                    // The proxy authenticates with the logged-on user's credentials, while the
                    // server itself gets a new empty NetworkCredential.
                    wbClt.Proxy.Credentials = CredentialCache.DefaultCredentials;
                    wbClt.Credentials = new NetworkCredential();
                    // Awaiting keeps the UI responsive; any exception during the download goes to
                    // the catch block below.
                    await wbClt.DownloadFileTaskAsync(new Uri(fileName), filename_Download);
                }
                catch (Exception)
                {
                    str = "Download of the new version was not seccessful. Please check the internet connection.";
                    string caption = "Software Update";
                    if (Sprache == "de-DE")
                    {
                        str = "Die neue Version konnte nicht heruntergeladen werden. Bitte prüfen Sie die Internetverbindung.";
                        caption = "Software Update";
                    }
                    TB_1.Text = str;
                    IsEnabled = true;
                    MessageBox.Show(this, str, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);

                    return;
                }

                string src_Lic = "";
                string dest_Lic = "";
                // License files are saved before uninstalling so they can be put back after the
                // reinstall. The conditions here match the restore step at the end.
                if (Herstellerspezific_Nr == 0)
                {
                    if (Lic_Art == 668 || Lic_Art == 6802)
                    {
                        src_Lic = Installationspfad + "Lic_Path.txt";
                        dest_Lic = dataPath_Download + "\\" + "Lic_Path.txt";
                        // The true flag overwrites a copy left from an earlier run; File.Copy
                        // throws if the source file is missing.
                        System.IO.File.Copy(src_Lic, dest_Lic, true);
                    }
                }
                if (Herstellerspezific_Nr == 1)
                {
                    src_Lic = Installationspfad + "DraveRex_Licence_Uni.lic";
                    dest_Lic = dataPath_Download + "\\" + "DraveRex_Licence_Uni.lic";
                    System.IO.File.Copy(src_Lic, dest_Lic, true);

                }


                int index_timeout;
                bool exi_bool;

                // Starts the uninstall and polls every 200 ms until the executable is gone and
                // MSIExec has exited.
                Process process_Deinstall = Process.Start(startInfo_Deinstall);
                exi_bool = true;
                index_timeout = 0;
                // exi_bool starts as true to force at least one pass. The timeout only cancels the
                // update while the executable still exists: after 301 passes index_timeout is
                // 60200, which exceeds 60000. Once the file is gone, the loop waits for the
                // process without any limit.
                while (exi_bool == true || process_Deinstall.HasExited == false)
                {
                    index_timeout = index_timeout + 200;
                    await Task.Delay(200);
                    exi_bool = File.Exists(ExePath);
                    if (index_timeout > 60000)
                    {
                        if (exi_bool == true)
                        {
                            str = "The automatic update is canceled.";
                            string caption = "Warning";
                            if (Sprache == "de-DE")
                            {
                                str = "Das automatische Update ist abgebrochen.";
                                caption = "Warnung";
                            }
                            MessageBox.Show(this, str, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            TB_1.Text = str;
                            TB_1.Foreground = Brushes.Red;
                            IsEnabled = true;
                            return;

                        }
                    }
                }


                // Confirms the downloaded MSI is on disk, waiting up to about 10 seconds. After
                // the awaited download, the first pass normally finds it after 200 ms.
                exi_bool = false;
                index_timeout = 0;
                while (exi_bool == false)
                {
                    index_timeout = index_timeout + 200;
                    await Task.Delay(200);
                    exi_bool = File.Exists(filename_Download);
                    if (index_timeout > 10000)
                    {
                        if (exi_bool == false)
                        {
                            str = "The automatic update is canceled. Download of the new version was not seccessful. Please check the internet connection.";
                            string caption = "Warning";
                            if (Sprache == "de-DE")
                            {
                                str = "Das automatische Update ist abgebrochen. Die neue Version konnte nicht heruntergeladen werden. Bitte prüfen Sie die Internetverbindung.";
                                caption = "Warnung";
                            }
                            MessageBox.Show(this, str, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            TB_1.Text = str;
                            TB_1.Foreground = Brushes.Red;
                            IsEnabled = true;
                            return;

                        }
                    }
                }

                ProcessStartInfo startInfo_Install = new ProcessStartInfo();
                startInfo_Install.CreateNoWindow = true;
                startInfo_Install.UseShellExecute = false;

                startInfo_Install.FileName = str_Msi;

                // The path is quoted so spaces in the user folder do not split the argument; /qb
                // shows MSIExec's basic progress UI.
                startInfo_Install.Arguments = "/i \"" + filename_Download + "\" /qb";



                Process process_Install = Process.Start(startInfo_Install);
                exi_bool = false;
                index_timeout = 0;
                // Loops until the executable exists and MSIExec has exited. The 60-second limit
                // cancels only while the executable is still missing; after that, the loop waits
                // for the process without limit.
                while (exi_bool == false || process_Install.HasExited == false)
                {
                    index_timeout = index_timeout + 200;
                    await Task.Delay(200);
                    exi_bool = File.Exists(ExePath);
                    if (index_timeout > 60000)
                    {
                        if (exi_bool == false)
                        {
                            // On cancel, the downloaded MSI and any saved license file stay in the
                            // download folder. The message gives their paths so the user can
                            // finish the install and the license restore by hand.
                            str = "The automatic update is canceled. Please double click the file '" + filename_Download + "' to continue the update. ";
                            string caption = "Warning";
                            string add_text = "";

                            if (Sprache == "de-DE")
                            {
                                str = "Das automatische Update ist abgebrochen. Bitte doppelklicken die Datei '" + filename_Download + "', um das Update fortzusetzen. ";
                                caption = "Warnung";
                            }

                            if (Herstellerspezific_Nr == 0)
                            {
                                if (Lic_Art == 668 || Lic_Art == 6802)
                                {
                                    dest_Lic = dataPath_Download + "\\" + "Lic_Path.txt";
                                    add_text = "Then copy the file '" + dest_Lic + "' back into the install folder.";

                                    if (Sprache == "de-DE")
                                    {
                                        add_text = "Dann kopieren Sie die Datei '" + dest_Lic + "' zurück in den Installationsordner.";
                                    }

                                    str = str + add_text;
                                }
                            }
                            if (Herstellerspezific_Nr == 1)
                            {
                                dest_Lic = dataPath_Download + "\\" + "DraveRex_Licence_Uni.lic";
                                add_text = "Then copy the file '" + dest_Lic + "' back into the install folder.";

                                if (Sprache == "de-DE")
                                {
                                    add_text = "Dann kopieren Sie die Datei '" + dest_Lic + "' zurück in den Installationsordner.";
                                }

                                str = str + add_text;
                            }


                            MessageBox.Show(this, str, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            TB_1.Text = str;
                            TB_1.Foreground = Brushes.Red;
                            IsEnabled = true;
                            return;

                        }
                    }

                }


                TB_1.Text = "The update is successful. Your software is now up to date.";
                if (Sprache == "de-DE")
                {
                    TB_1.Text = "Das Update ist erfolgreich. Ihre Software ist jetzt im neusten Stand.";
                }

                TB_1.Foreground = Brushes.Black;
                IsEnabled = true;
                // Hiding the button prevents a second update run from the same window.
                BT_Update.Visibility = Visibility.Hidden;
                BT_close.Content = "Close";
                if (Sprache == "de-DE")
                {
                    BT_close.Content = "Schließen";
                }
                this.UpdateLayout();

                // Rebuilds the same path as dataPath_Download.
                var dataPath_Download_del = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\" + Manufacturer;


                // Here src_Lic is the target in the install folder and dest_Lic is the saved copy;
                // the copy is written back over any file there and then deleted.
                if (Herstellerspezific_Nr == 0)
                {
                    if (Lic_Art == 668 || Lic_Art == 6802)
                    {
                        src_Lic = Installationspfad + "Lic_Path.txt";
                        dest_Lic = dataPath_Download_del + "\\" + "Lic_Path.txt";
                        System.IO.File.Copy(dest_Lic, src_Lic, true);
                        System.IO.File.Delete(dest_Lic);
                    }
                }
                if (Herstellerspezific_Nr == 1)
                {
                    src_Lic = Installationspfad + "DraveRex_Licence_Uni.lic";
                    dest_Lic = dataPath_Download_del + "\\" + "DraveRex_Licence_Uni.lic";
                    System.IO.File.Copy(dest_Lic, src_Lic, true);
                    System.IO.File.Delete(dest_Lic);
                }

                // Removes the downloaded package; the download folder itself is left in place.
                System.IO.File.Delete(filename_Download);





            }
        }

        /// <summary>
        /// Closing the only window ends the application under WPF's default shutdown mode.
        /// </summary>
        private void BT_close_Click(object sender, RoutedEventArgs e)
        {
            Close();

        }
    }
}
