/*
 * Shows one scan folder as a card in a Telerik list box. When it is built, it reads the folder's
 * subfolders, a serialized ScanResult file and two optional JPEG images to fill in the title,
 * status, colours and thumbnails, and it decides whether the delete button may stay. Height
 * toggles between 100 (collapsed) and 150 (expanded), and the hover and selection border depends
 * on that height. Deleting goes through the ucIntegration held in Tag and then removes the SQLite
 * project and the list item, so the creator must set Tag and Listboxitem before the buttons are
 * used.
 */
using P7DataCenter;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls;
using PrideVik.LIB.Classes;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace PrideVik.LIB.Controls
{
    /// <summary>
    /// Logique d'interaction pour ucScanItem.xaml
    /// </summary>
    public partial class ucScanItem : UserControl
    {
        public string FolderPath { get; set; }
        public RadListBoxItem Listboxitem { get; set; }
        public string ProjectID { get; set; } = string.Empty;
        public WorkshopProject CurrentProject { get; set; }
        string productionType;
        string patientID;
        string birthDate;
        string firstName;
        string lastName;
        string gender;
        string projectNo;
        private bool _selected = false;
        /// <summary>
        /// Setting this to true paints the purple border. Setting it to false also collapses the
        /// card back to height 100 and clears the border.
        /// </summary>
        public bool Selected
        {
            get { return _selected; }
            set
            {
                _selected = value;
                if (_selected)
                    brdLayout.BorderBrush = new SolidColorBrush(Color.FromRgb(111,93,245));
                else
                {
                    this.Height = 100;
                    brdLayout.BorderBrush = new SolidColorBrush(Colors.Transparent);
                }
            }
        }
        /// <summary>
        /// Initialise runs before any field is assigned, so it can only use its folderPath
        /// argument. _projectID is kept as projectNo and loads CurrentProject, while ProjectID may
        /// later be overwritten from the scan file.
        /// </summary>
        public ucScanItem(string folderPath, string _patientID,string _birthDate, string _firstName, string _lastName, string _gender,string _projectID, string _productionType)
        {
            InitializeComponent();
            Initialise(folderPath);
            FolderPath = folderPath;
            patientID = _patientID;
            birthDate = _birthDate;
            firstName = _firstName;
            lastName = _lastName;
            gender = _gender;
            projectNo = _projectID;
            productionType = _productionType;
            CurrentProject = PodosatDataProvider.GetWorkshopProjectByID(_projectID);
        }
        private void Initialise(string folderPath )
        {
            // Directory.GetDirectories throws if the folder does not exist, so the constructor
            // fails for a missing path.
            string[] subdirectoryEntries = Directory.GetDirectories(folderPath);
            bool exists = false;
            // exists becomes true at the first subfolder whose name starts with "Projects" and
            // holds any subfolder other than DeletedScans. For example, Projects\DeletedScans
            // alone leaves it false, while Projects\A sets it true and stops the search.
            foreach (string subdirectory in subdirectoryEntries)
            {
                exists = false;
                // Takes the text after the last backslash, so paths are expected to use Windows
                // separators.
                string folderName = subdirectory.Substring(subdirectory.LastIndexOf('\\') + 1);
                if (folderName.StartsWith("Projects"))
                {
                    foreach (string projectName in Directory.GetDirectories(subdirectory))
                    {
                        string folder = projectName.Substring(projectName.LastIndexOf('\\') + 1);
                        if (folder != "DeletedScans")
                        {
                            exists = true;
                            break;
                        }
                    }
                }
                if (exists)
                {
                    break;
                }
            }
            // The button is only ever hidden here, never shown again, so once it is hidden a later
            // Reinitialise keeps it hidden.
            if (exists)
            {
                btnDelete.Visibility = Visibility.Hidden;
            }

            var projectFolder = folderPath.Substring(folderPath.LastIndexOf("\\") + 1).Replace("Project_","");
            if (File.Exists(folderPath + "\\ScanObject.cprn"))
            {
                using (FileStream fs = File.OpenRead(folderPath + "\\ScanObject.cprn"))
                {
                    // Deserialization goes through ScanResultBinder for type resolution, and the
                    // cast throws if the file holds another type.
                    BinaryFormatter format = new BinaryFormatter { Binder = new ScanResultBinder() };
                    ScanResult scanR = (ScanResult)format.Deserialize(fs);
                    // This ProjectID is the one the delete button later uses to remove the SQLite
                    // record.
                    ProjectID = scanR.ProjectID;
                    fs.Close();

                    if (!String.IsNullOrEmpty(scanR.Title))
                        lblName.Content = scanR.Title;

                    // Statuses are matched as exact strings. "Pret à envoyer" turns the card
                    // orange, and "Envoyé" turns it green and also blocks deletion.
                    if (scanR.ProjectStatus == "Pret à envoyer")
                    {
                        brdBg.Background = new SolidColorBrush(Colors.Orange);
                        lblStatus.Content = "N° : " + scanR.ProjectNo + " - Pret à envoyer";
                        lblStatus.Foreground = brdBg.Background;
                    }
                    else if (scanR.ProjectStatus == "Envoyé")
                    {
                        brdBg.Background = new SolidColorBrush(Colors.Green);
                        lblStatus.Content = "N° : " + scanR.ProjectNo + " - Envoyé";
                        btnDelete.Visibility = Visibility.Hidden;
                        lblStatus.Foreground = brdBg.Background;
                    }
                    else
                    {
                        // Any other status gets an optional number prefix. For example, ProjectNo
                        // "12" and status "X" give "N° : 12 - X", while an empty number shows just
                        // "X".
                        lblStatus.Content = (!String.IsNullOrEmpty(scanR.ProjectNo) ? "N° : " + scanR.ProjectNo +" - ": "")+scanR.ProjectStatus;
                    }
                }
            }
            if (File.Exists(folderPath + "\\left.jpg"))
            {
                BitmapImage bi3 = new BitmapImage();
                
                bi3.BeginInit();
                // OnLoad reads the whole image at EndInit, so the JPEG file is not held open after
                // loading.
                bi3.CacheOption = BitmapCacheOption.OnLoad;
                bi3.UriSource = new Uri(folderPath + "\\left.jpg");
                bi3.EndInit();
                imgLeft.Background =new ImageBrush(bi3);
            }
            if (File.Exists(folderPath + "\\right.jpg"))
            {
                BitmapImage bi3 = new BitmapImage();

                bi3.BeginInit();
                bi3.CacheOption = BitmapCacheOption.OnLoad;
                bi3.UriSource = new Uri(folderPath + "\\right.jpg");
                bi3.EndInit();
                imgRight.Background = new ImageBrush(bi3);
            }
        }

        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            // The hover highlight only applies while the card is collapsed.
            if(this.Height == 100)
                brdLayout.BorderBrush = new SolidColorBrush(Color.FromRgb(111, 93, 245));
        }

        private void brdLayout_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving keeps the border if the card is selected, so the selection highlight
            // survives the pointer moving away.
            if(this.Height == 100 && !Selected)
                brdLayout.BorderBrush = new SolidColorBrush(Colors.Transparent);

        }

        private void btnMenu_Click(object sender, RoutedEventArgs e)
        {
            // Switches between the collapsed height of 100 and the expanded height of 150.
            if (this.Height == 100)
                this.Height = 150;
            else
                this.Height = 100;
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (UserMethods.TorravexMessageBox("Voulez-vous supprimer le scan ?", "Créatool", true) == System.Windows.Forms.DialogResult.Yes)
            {
                // Tag must hold a ucIntegration. The database row and list item are removed only
                // if DeleteScan reports success.
                if ((this.Tag as ucIntegration).DeleteScan(FolderPath))
                {
                    // ProjectID is still empty when there was no ScanObject.cprn and Validate was
                    // never called, so no database call is made.
                    if (!string.IsNullOrEmpty(ProjectID))
                    {
                        SqliteHelper.DeleteProject(ProjectID);
                    }
                    RadListBox radListBox = this.Listboxitem.Parent as RadListBox;
                    radListBox.Items.Remove(Listboxitem);
                    // Clears the selection so the removed card is not left as the selected item.
                    radListBox.SelectedIndex = -1;
                }
            }

        }

        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            // Opening a card means selecting it in its parent list, so whatever handles that
            // list's selection does the work.
            RadListBox radListBox = this.Listboxitem.Parent as RadListBox;
            radListBox.SelectedIndex = radListBox.Items.IndexOf(Listboxitem);
        }
        /// <summary>
        /// Updates the label and background in memory only, without reading or writing the scan
        /// file. A later Reinitialise shows whatever the file holds.
        /// </summary>
        public void Validate(string _projectID, string projectNo)
        {
            lblStatus.Content = "N° : " + projectNo + " Pret à envoyer";
            brdBg.Background = new SolidColorBrush(Colors.Green);
            ProjectID = _projectID;
        }
        public void Reinitialise()
        {
            // Rereads the folder saved by the constructor to refresh the card from disk.
            Initialise(FolderPath);
        }
    }
}
