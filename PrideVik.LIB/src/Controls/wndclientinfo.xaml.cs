/*
 * Edits the practice details and logo, which are saved as a binary-serialized Cabinet in
 * CabinetInfo.cprn inside a MonCabinet folder under the LocalRoot setting. Window_Loaded must run
 * first: it sets root, creates the folder if needed, and fills the fields and savedLogoPath from
 * the file. Browsing stores the chosen image path in btnBrowse.Tag, and saving copies that image
 * into the folder under a new name before writing the file. Paths are joined by plain
 * concatenation, so LocalRoot must end with a separator.
 */
using System;
using System.Configuration;
using System.IO;
using System.Windows;
using System.Runtime.Serialization.Formatters.Binary;
using Microsoft.Win32;
using PrideVik.LIB.Classes;

namespace PrideVik.LIB.Controls
{
    public partial class wndClientInfo : Window
    {
        private string root;
        /// <summary>
        /// Logo file name relative to the MonCabinet folder, as read from the saved file. It is
        /// null when nothing was loaded.
        /// </summary>
        private string savedLogoPath;
        public wndClientInfo()
        {
            InitializeComponent();
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new System.Windows.Forms.OpenFileDialog();
            dlg.Multiselect = false;
            dlg.Title = "Sélectionner le logo";
            dlg.Filter = "Fichiers image (*.jpg, *.jpeg, *.jpe, *.jfif, *.png) | *.jpg; *.jpeg; *.jpe; *.jfif; *.png";
            dlg.ShowDialog();
            // A cancelled dialog leaves FileName empty, so the preview and Tag keep their previous
            // values.
            if (!string.IsNullOrEmpty(dlg.FileName))
            {
                imgLogo.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(dlg.FileName));
                // Tag carries the full source path until save copies the file.
                btnBrowse.Tag = dlg.FileName;
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            PrideVik.LIB.Classes.Cabinet cab = new PrideVik.LIB.Classes.Cabinet();
            // Without a new pick in this session, the previously stored LogoPath is kept.
            cab.LogoPath = savedLogoPath;
            if(btnBrowse.Tag !=null)
            {
                // The name is "logo_", then the first four hex digits of a new GUID, then the
                // source extension; for example, C:\img\logo.png becomes logo_3f9a.png. Only this
                // relative name is stored.
                var t = "logo_" + System.Guid.NewGuid().ToString().Substring(0, 4) + Path.GetExtension(btnBrowse.Tag.ToString());
                // File.Copy does not overwrite, so an existing target name throws; no handler
                // catches it here, and nothing is saved.
                File.Copy(btnBrowse.Tag.ToString(), root + @"MonCabinet\" + t);
                cab.LogoPath = t;
            }
            // FileMode.Create replaces any earlier CabinetInfo.cprn in full.
            using (FileStream fs = new FileStream(root + @"MonCabinet\CabinetInfo.cprn", FileMode.Create))
            {
                BinaryFormatter bf = new BinaryFormatter();

                cab.CabinetName = txtClientCode.Text;
                cab.FirstName = txtFirstName.Text;
                cab.LastName = txtLastame.Text;
                cab.Profession = txtProfession.Text;
                cab.Address = txtAddress.Text;
                cab.CP = txtCp.Text;
                cab.City = txtCity.Text;
                cab.Phone = txtPhone.Text;
                cab.Mobile = txtMobile.Text ;
                cab.MailAddress = txtMailAddress.Text;
                bf.Serialize(fs, cab);
                this.Close();
                
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {

            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
                   
            root = ConfigurationManager.AppSettings["LocalRoot"];

            // A freshly created folder has no saved file, so the fields stay empty and
            // savedLogoPath stays null.
            if (!Directory.Exists(root+ "MonCabinet"))
            {
                Directory.CreateDirectory(root + "MonCabinet");
                return;
            }
            if (File.Exists(root + @"MonCabinet\CabinetInfo.cprn"))
            {
                using (FileStream fs = File.OpenRead(root + "MonCabinet\\CabinetInfo.cprn"))
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    var cab= (PrideVik.LIB.Classes.Cabinet)formatter.Deserialize(fs);
                    fs.Close();
                    this.txtAddress.Text =cab.Address;
                    this.txtCity.Text = cab.City;
                    txtClientCode.Text = cab.CabinetName;
                    txtCp.Text = cab.CP;
                    this.txtFirstName.Text =cab.FirstName;
                    this.txtLastame.Text = cab.LastName;
                    this.txtMailAddress.Text =cab.MailAddress;
                    this.txtMobile.Text = cab.Mobile;
                    this.txtPhone.Text =cab.Phone;
                    this.txtProfession.Text =cab.Profession;
                    savedLogoPath = cab.LogoPath;
                    if (!string.IsNullOrEmpty(cab.LogoPath))
                    {
                        // new Uri without a kind needs an absolute path, so LocalRoot must be
                        // absolute for the logo to load.
                        imgLogo.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(root + "MonCabinet\\"+ cab.LogoPath));
                    }
                  
                }
            }
        }
    }
}
