/*
 * Runs one backup or restore of the Telderex7 SQL Server database on a BackgroundWorker as soon as
 * the window loads. The worker reads its orders from BackupParameters.txt in the working folder
 * and deletes that file. It then either backs the database up into a folder and zips that folder,
 * or unzips an archive over a folder and can restore the database backup the archive carried. A
 * reported failure sets Cancel so the completion handler skips its success message, and the window
 * is closed at the end.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Configuration;

namespace SelbeNex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Shared by the constructor, which attaches its handlers, and Window_Loaded, which starts
        /// it.
        /// </summary>
        BackgroundWorker bgWorker = new BackgroundWorker();
        public MainWindow()
        {

            InitializeComponent();
            // Both handlers are attached before the window can load, so the worker never starts
            // without them.
            bgWorker.RunWorkerCompleted += BgWorker_RunWorkerCompleted;
            bgWorker.DoWork += BgWorker_DoWork;
        }


        /// <summary>
        /// Runs on a pool thread. The parameter file is found relative to the current working
        /// directory, not the executable's folder.
        /// </summary>
        private void BgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {


                string[] args = Environment.GetCommandLineArgs();


                // Without the parameter file the work is cancelled at once, so the completion
                // handler shows nothing and only closes the window.
                if (!File.Exists("BackupParameters.txt"))
                {
                    MessageBox.Show("Appel erroné de la part de Telderex 7");
                    e.Cancel = true;
                    return;
                }

                string[] parameters = new string[] { };

                using (FileStream fs = new FileStream("BackupParameters.txt", FileMode.Open))
                {
                    byte[] bytes = new byte[fs.Length];
                    fs.Read(bytes,0, bytes.Length);
                    // The whole file is decoded as UTF-8 and split on "$". RemoveEmptyEntries
                    // drops empty fields, so an empty field moves every later one down an index.
                    parameters = System.Text.Encoding.UTF8.GetString(bytes).Split(new string[] { "$" }, StringSplitOptions.RemoveEmptyEntries);
                }
                // The file holds the database password: it is not left on disk once read.
                File.Delete("BackupParameters.txt");



                // Field order is operation, source, destination, connection string, then an
                // optional restore flag. With fewer than four fields the indexing throws, and the
                // catch below reports it.
                string operation = parameters[0];
                string source = parameters[1];
                string destination = parameters[2];
                string connexion = parameters[3];
                string restoreDataBaseAlso = "";
                if (parameters.Length > 4)
                {
                    restoreDataBaseAlso = parameters[4];
                }


                // Operation names are compared exactly and case-sensitively. Any other value does
                // nothing, and the completion handler then reports success.
                if (operation == "backup")
                {
                    if (Directory.Exists(destination))
                    {
                        

                        // Paths are built by plain concatenation, so destination must end with a
                        // separator: "C:\Data\" gives "C:\Data\DbBackup".
                        if (!Directory.Exists(destination+"DbBackup"))
                        {
                            Directory.CreateDirectory(destination+"DbBackup");
                        }

                        using (SqlConnection cn = new SqlConnection(connexion))
                        {
                            // SqlBackupPath is the folder the server writes the backup into, also
                            // joined by concatenation. The first eight hex digits of a new Guid
                            // give a name such as Telderex7_1a2b3c4d.bak.
                            string randomFileName = ConfigurationManager.AppSettings["SqlBackupPath"] + @"Telderex7_" + Guid.NewGuid().ToString().Substring(0, 8) + @".bak";

                            SqlCommand cmd = new SqlCommand(@"BACKUP DATABASE [Telderex7] TO  DISK = @backupFile", cn);
                            cmd.Parameters.AddWithValue("@backupFile", randomFileName);
                            
                            //backup database
                            cn.Open();
                                    
                            cmd.ExecuteScalar();

                            // The server wrote the file, and copying it into DbBackup puts it
                            // inside the folder zipped next. The whole destination folder is then
                            // zipped into source as Telderex7_Backup_dd_MM_yyyy_HH_mm.zip. A
                            // second backup in the same minute finds that archive present and
                            // throws.
                            File.Copy(randomFileName, destination + @"DbBackup\" + Path.GetFileName(randomFileName));

                            //zip folder
                            ZipFile.CreateFromDirectory(sourceDirectoryName: destination, destinationArchiveFileName: source + "\\Telderex7_Backup_" + $"{DateTime.Now:dd_MM_yyyy_HH_mm}" + @".zip");
                            
                        }

                        
                    }
                    else
                    {
                        // Close must run on the UI thread, hence the dispatcher. Invoke waits for
                        // the box, and the cancel keeps the success message from following it.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            MessageBox.Show("Paramère erroné de Telderex 7, \n\n le dossier de destination n'existe pas");
                            this.Close();
                        }));
                        e.Cancel = true;
                    }

                }
                else if (operation == "restore")
                {
                    
                    if (Directory.Exists(destination))
                    {
                        using (SqlConnection cn = new SqlConnection(connexion))
                        {
                            // Each file of the archive is written over the one of the same
                            // name in destination, its folders created first. The archive may
                            // carry several database backups: the newest is the one its own
                            // backup wrote, and it is the one restored.
                            string backupFile = "";
                            DateTimeOffset newestBackup = DateTimeOffset.MinValue;
                            // Here source is the archive file itself, not a folder.
                            using (ZipArchive archive = ZipFile.OpenRead(source))
                            {
                                foreach (ZipArchiveEntry entry in archive.Entries)
                                {
                                    string path = Path.Combine(destination, entry.FullName);
                                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                                    // Folder entries have an empty Name; their folder was created
                                    // just above, so nothing is extracted for them.
                                    if (entry.Name == "")
                                    {
                                        continue;
                                    }
                                    entry.ExtractToFile(path, true);
                                    // Only files directly inside a top-level DbBackup folder
                                    // count. Example: two such .bak entries stamped 10:00 and
                                    // 11:00 leave backupFile on the 11:00 one. With none,
                                    // backupFile stays empty and the File.Copy below throws if a
                                    // restore was asked for.
                                    if (Path.GetDirectoryName(entry.FullName) == "DbBackup" && entry.LastWriteTime > newestBackup)
                                    {
                                        backupFile = path;
                                        newestBackup = entry.LastWriteTime;
                                    }
                                }
                            }

                            //restore if option chosen
                            if (restoreDataBaseAlso == "true")
                            {

                                // The flag must be exactly "true". The backup is copied into
                                // SqlBackupPath under its own name so the server can read it. An
                                // older file of that name is deleted first because File.Copy does
                                // not overwrite.
                                string randomFileName = ConfigurationManager.AppSettings["SqlBackupPath"] + Path.GetFileName(backupFile);

                                if (File.Exists(randomFileName))
                                {
                                    File.Delete(randomFileName);
                                }
                                File.Copy(backupFile, randomFileName);

                                cn.Open();

                                // ROLLBACK IMMEDIATE rolls back other sessions' open transactions
                                // and disconnects them, so the restore gets the database to
                                // itself.
                                SqlCommand cmd = new SqlCommand(@"ALTER DATABASE [Telderex7] SET SINGLE_USER WITH ROLLBACK IMMEDIATE ", cn);
                                cmd.ExecuteNonQuery();
                                try
                                {
                                    // USE MASTER moves this connection off Telderex7, which the
                                    // restore requires. WITH REPLACE lets the backup overwrite the
                                    // existing database.
                                    cmd = new SqlCommand(@"USE MASTER RESTORE DATABASE [Telderex7] FROM DISK=@backupFile WITH REPLACE", cn);
                                    cmd.Parameters.AddWithValue("@backupFile", randomFileName);
                                    cmd.ExecuteNonQuery();
                                }
                                finally
                                {
                                    // Runs whether the restore succeeded or failed, so a failed
                                    // restore does not leave the database in single-user mode.
                                    cmd = new SqlCommand(@"ALTER DATABASE [Telderex7] SET MULTI_USER", cn);
                                    cmd.ExecuteNonQuery();
                                }
                            }

                        }
                    }
                    else
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            MessageBox.Show("Paramère erroné de Telderex 7, \n\n le dossier de destination n'existe pas");
                            this.Close();
                        }));
                        e.Cancel = true;
                    }
                }

            }
            catch (Exception ex)
            {
                // Still on the worker thread here. Close is posted to the UI thread without
                // waiting, and the cancel keeps the success message from following this one.
                MessageBox.Show(ex.Message);
                e.Cancel = true;
                this.Dispatcher.BeginInvoke(new Action(() => this.Close()));
            }


        }

        private void BgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A failure already reported by DoWork cancels the work: no success is shown then.
            // An exception that escaped DoWork is shown instead of the success.
            if (!e.Cancelled)
            {
                MessageBox.Show(e.Error != null ? e.Error.Message : "Transaction réussiée.");
            }
            // Closes the window whether the work succeeded, failed or was cancelled.
            this.Close();
        }




        /// <summary>
        /// Starting the work here rather than in the constructor lets the window appear before the
        /// work begins.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            bgWorker.RunWorkerAsync();
        }
    }
}
