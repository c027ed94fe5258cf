/*
 * Lets the user pick a backup destination folder or a .zip source, then hands the work to the
 * external SelbeNex.exe manager. Both start buttons build one "$"-joined parameter string from the
 * operation, the folder or archive, the backup/restore root, the SQL Server connection string, a
 * database flag and the main application folder. They write that string as UTF-8 to
 * BackupParameters.txt and start the manager, which reads the file. Neither handler waits for the
 * process or checks its result. Restores need a Yes confirmation and pass the chkDb checkbox as
 * the flag, while backups always pass false.
 */
using PodosatControls;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Windows.Forms;
using PodosatLogManager;
using P7DataCenter;
using CadelioUtilities;

namespace ObvoMex
{
    /// <summary>
    /// Interaction logic for BackupRestorePage.xaml
    /// </summary>
    public partial class BackupRestorePage : System.Windows.Controls.UserControl
    {
        public BackupRestorePage()
        {
            InitializeComponent();
        }

        private void btnBrowse1_Click(object sender, RoutedEventArgs e)
        {
            // A new dialog starts with an empty SelectedPath, so cancelling leaves txtDestination
            // as it was.
            FolderBrowserDialog destination = new FolderBrowserDialog();
            destination.ShowDialog();
            if (!string.IsNullOrEmpty(destination.SelectedPath))
            {
                txtDestination.Text = destination.SelectedPath;
            }
        }

        private void btnBrowse2_Click(object sender, RoutedEventArgs e)
        {
            // As with the folder dialog, FileName stays empty on cancel, so txtSource keeps its
            // previous text.
            OpenFileDialog source = new OpenFileDialog();
            source.Multiselect = false;
            source.Filter = "Fichiers .zip|*.zip";
            source.ShowDialog();
            if (!string.IsNullOrEmpty(source.FileName))
            {
                txtSource.Text = source.FileName;
            }
        }

        /// <summary>SelbeNex connects to SQL Server: the backup and the restore hand it this connection string.</summary>
        private static string SqlServerConnectionString()
        {
            Utility utility = new Utility();
            // Rebuilt on each call from the provider's server address and the Utility credentials;
            // MultipleActiveResultSets lets one connection run several commands at once.
            return "data source=" + PodosatDataProvider.ServerAddress + ";initial catalog=Cadelio;user id=" + utility.DatabaseUserID + ";password=" + utility.DatabasePassword + ";MultipleActiveResultSets=True;";
        }

        private void btnStartBackup_Click(object sender, RoutedEventArgs e)
        {
            // An empty destination stops here with a localized message, before any parameter file
            // is written.
            if (string.IsNullOrEmpty(txtDestination.Text))
            {
                LogManager.TorravexMessageBox(P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "empty-destination"), Tools.ProductName);
                return;
            }
            string operation = "backup";
            string backupRestoreFolder = Tools.BackupRestoreRoot;
            string destinationFolder = txtDestination.Text;
            string mainapplicationPath = System.IO.Path.GetDirectoryName(Tools.FreeStepExePath);
            string connectionString = SqlServerConnectionString();
            // A relative path resolves against the process's current directory; if the manager is
            // missing, no parameter file is written and a message is shown.
            if (File.Exists(@"SelbeNex.exe"))
            {
                string param;

                // FileMode.Create overwrites any earlier parameter file. The using block closes it
                // before the manager starts, so the file is fully written when launched. It holds the
                // database password: SelbeNex deletes it once read.
                using (FileStream fs = new FileStream("BackupParameters.txt", FileMode.Create))
                {
                    // Fields are positional, e.g. "backup$D:\Save$<root>$data
                    // source=...;$false$C:\App"; the order here and in the restore handler must
                    // match what SelbeNex reads.
                    param = (operation + "$" + destinationFolder + "$" + backupRestoreFolder + "$" + connectionString+ "$" + "false" + "$" + mainapplicationPath);
                    var bytes = System.Text.Encoding.UTF8.GetBytes(param);
                    fs.Write(bytes, 0, bytes.Length);
                }
                System.Diagnostics.ProcessStartInfo processInfo = new System.Diagnostics.ProcessStartInfo(@"SelbeNex.exe");
                // The process is started without waiting, so the click returns as soon as it
                // launches.
                System.Diagnostics.Process process = System.Diagnostics.Process.Start(processInfo);
            }
            else
            {
                LogManager.TorravexMessageBox(P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "message", "backup-manager-not-found"), Tools.ProductName);
                return;
            }
        }

        private void btnStartRestore_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(txtSource.Text))
            {
                LogManager.TorravexMessageBox(P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "message", "empty-source"), Tools.ProductName);
                return;
            }
            // The restore goes ahead only when the user answers Yes to the localized question.
            if (LogManager.TorravexMessageBox(P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "message", "restore-question"), "Cadélio", true) == MessageBoxResult.Yes)
            {
                string operation = "restore";
                string backupRestoreFolder = Tools.BackupRestoreRoot;
                // The second slot carries the source .zip path here, in the same position the
                // backup uses for its destination folder.
                string destinationFolder = txtSource.Text;
                string connectionString = SqlServerConnectionString();
                string mainapplicationPath = System.IO.Path.GetDirectoryName(Tools.FreeStepExePath);

                if (File.Exists(@"SelbeNex.exe"))
                {
                    string param;
                    using (FileStream fs = new FileStream("BackupParameters.txt", FileMode.Create))
                    {
                        // The flag comes from chkDb instead of the fixed "false" of backups, e.g.
                        // "restore$C:\b.zip$<root>$<conn>$true$C:\App".
                        param = (operation + "$" + destinationFolder + "$" + backupRestoreFolder + "$" + connectionString + (this.chkDb.Checked ? "$true" : "$false") + "$" + mainapplicationPath);
                        var bytes = System.Text.Encoding.UTF8.GetBytes(param);
                        fs.Write(bytes, 0, bytes.Length);
                    }
                    System.Diagnostics.ProcessStartInfo processInfo = new System.Diagnostics.ProcessStartInfo(@"SelbeNex.exe");
                    System.Diagnostics.Process process = System.Diagnostics.Process.Start(processInfo);
                }
                else
                {
                    LogManager.TorravexMessageBox(P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "message", "backup-manager-not-found"), Tools.ProductName);
                    return;
                }
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Localization runs on Loaded for this page, with the "BackupRestorePage" key.
            MultiLanguageHelper.InitialiseUserInterface(Layoutroot, "BackupRestorePage");
        }
    }
}
