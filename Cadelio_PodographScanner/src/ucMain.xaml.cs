/*
 * Hosts the podograph workflow for the current patient and appointment: a collapsible history list
 * of saved acquisitions, a viewer for the chosen one's left and right images, and a scanner panel
 * for new scans. Each foot is scanned in a modal Acquisition window. When that window closes, the
 * bitmap is shrunk to a third, written to a temp file, and its path kept in leftPath or rightPath.
 * Saving copies the pending files into a timestamped folder under root, records the acquisition
 * and rebuilds the history list.
 */
using P7DataCenter;
using PodosatControls;
using PodosatLogManager;
using System;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Cadelio_PodographScanner.Controls;
using PribeDex;
using PribeDex.Helpers;

namespace Cadelio_PodographScanner
{
    /// <summary>
    /// Description d'interaction pour ucMain.xaml
    /// </summary>
    public partial class ucMain : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Temp-file paths of the pending left and right scans; null or empty means that foot has
        /// no pending scan. Save and Cancel both reset them.
        /// </summary>
        private string leftPath;
        private string rightPath;
        /// <summary>
        /// Appointment folder that holds one subfolder per saved acquisition. It is set in the
        /// constructor, so Tools must already hold the current patient and appointment when the
        /// control is built.
        /// </summary>
        private string root = "";

        public ucMain()
        {
            InitializeComponent();
            this.root = System.IO.Path.Combine(Tools.PatientsRoot, Tools.CurrentPatient.Pati_ID, "Appointments", Tools.CurrentAppointment.Appo_ID, "Podograph");
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!Directory.Exists(this.root))
                Directory.CreateDirectory(this.root);

            this.LoadScans();
            this.ExpandHistory();
        }

        private void imgExpand_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.ExpandHistory();
        }

        private void imgCollapse_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.CollapseHistory();
        }

        /// <summary>
        /// Narrows the left panel to a 50-wide strip that shows only the burger icon, and sets the
        /// middle border's left margin to 75 (50 plus 25). ExpandHistory reverses this with 400 and
        /// 425.
        /// </summary>
        private void CollapseHistory()
        {
            this.imgBurger.Visibility = System.Windows.Visibility.Visible;
            this.btnScan.Visibility = System.Windows.Visibility.Hidden;
            this.brdLeft.Width = 50;
            this.brdMiddle.Margin = new Thickness(75, 10, 10, 10);
            this.imgCollapse.Visibility = System.Windows.Visibility.Hidden;
            this.tbPreviousPrescriptions.Visibility = System.Windows.Visibility.Hidden;
            this.svHistoryItems.Visibility = System.Windows.Visibility.Hidden;
            this.imgBurger.Visibility = System.Windows.Visibility.Visible;
        }

        private void ExpandHistory()
        {
            this.brdLeft.Width = 400;
            this.brdMiddle.Margin = new Thickness(425, 10, 10, 10);
            this.imgCollapse.Visibility = System.Windows.Visibility.Visible;
            this.tbPreviousPrescriptions.Visibility = System.Windows.Visibility.Visible;
            this.imgBurger.Visibility = System.Windows.Visibility.Hidden;
            this.svHistoryItems.Visibility = System.Windows.Visibility.Visible;
            this.btnScan.Visibility = System.Windows.Visibility.Visible;
            // Each expand also rebuilds the history list from the data provider.
            this.LoadScans();
        }

        private void imgBurger_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.ExpandHistory();
        }

        private void imgCloseHistory_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.CollapseHistory();
        }

        private void LoadScans()
        {
            try
            {
                // The panel is cleared first so a reload replaces the items instead of appending.
                // If the query throws, the error is logged and any items added before the failure
                // stay.
                this.spHistoryItems.Children.Clear();
                // The query receives the patient ID, the current language and the Podograph
                // source; no appointment ID is passed.
                foreach (P7DataCenter.Models.AcquisitionVM acq in PodosatDataProvider.GetWorkShopAcquisitionsBySource(Tools.CurrentPatient.Pati_ID, Tools.CurrentLanguage, "Podograph"))
                {
                    PodographPresenter pp = new PodographPresenter(acq);
                    pp.Margin = new Thickness(2);
                    // Items are rebuilt on every load, so each new item gets its own Click and
                    // Deleted handlers here.
                    pp.Click += Pp_Click;
                    pp.Deleted += Pp_Deleted;
                    this.spHistoryItems.Children.Add(pp);
                }

            }
            catch (Exception e)
            {
                LogManager.ParseError(e, "LoadPodographScans", false);
            }
        }

        private void Pp_Deleted(object sender)
        {
            // Nothing happens unless the user answers Yes. If the removed item was selected, the
            // viewer is cleared first. The record is then deleted by acquisition ID and the list
            // is rebuilt.
            MessageBoxResult MsgResult = LogManager.CapronMessageBox(Tools.DeleteItemMessage, "Cadélio", true);
            if (MsgResult == MessageBoxResult.Yes)
            {
                if ((sender as PodographPresenter).Selected)
                {
                    this.imgLeft1.Source = null;
                    this.imgRight1.Source = null;
                }
                PodosatDataProvider.DeleteWorkshopAcquisition((sender as PodographPresenter).CurrentAcquisition.ID);
                LoadScans();
            }
        }

        private void Pp_Click(object sender)
        {
            // The viewer is cleared first so that a missing Left.jpg or Right.jpg leaves that side
            // empty instead of showing the previous acquisition. Either file can be absent,
            // because saving writes only the feet that were scanned.
            this.imgLeft1.Source = null;
            this.imgRight1.Source = null;
            if (File.Exists(System.IO.Path.Combine((sender as PodographPresenter).CurrentAcquisition.ObjectPath, "Left.jpg")))
                this.imgLeft1.Source = GetImageFromPath(System.IO.Path.Combine((sender as PodographPresenter).CurrentAcquisition.ObjectPath, "Left.jpg"));

            if (File.Exists(System.IO.Path.Combine((sender as PodographPresenter).CurrentAcquisition.ObjectPath, "Right.jpg")))
                this.imgRight1.Source = GetImageFromPath(System.IO.Path.Combine((sender as PodographPresenter).CurrentAcquisition.ObjectPath, "Right.jpg"));

            (sender as PodographPresenter).Selected = true;
        }

        private void btnScan_Click(object sender, RoutedEventArgs e)
        {
            this.StartScan();
        }

        private void StartScan()
        {
            // Only shows the scanner panel; the scans themselves start from the per-foot buttons.
            this.grdScanner.Visibility = System.Windows.Visibility.Visible;
        }

        private void Ack_Closed(object sender, EventArgs e)
        {
            // A missing bitmap or any error message shows the generic error. Only a bitmap with no
            // error message is kept. A bitmap that comes with an error message is also logged with
            // that message.
            ScanResult result = (sender as Acquisition).Result;
            if (result.BitmapImage == null || !string.IsNullOrEmpty(result.ErrorMessage))
                LogManager.ShowErrorMessage();
            if (result.BitmapImage != null)
            {
                if (string.IsNullOrEmpty(result.ErrorMessage))
                {
                    Bitmap picture = result.BitmapImage;
                    this.SaveImageToTempFolder(picture);
                }
                else
                    LogManager.ParseError(new Exception(result.ErrorMessage), "Cadélio", true);
            }
        }

        private void SaveImageToTempFolder(Bitmap img)
        {
            // The temp name is the first 10 characters of a new GUID, an underscore and the foot.
            // Both sides are divided by 3 with integer division, so a 3000×1801 scan is saved at
            // 1000×600.
            string FileName = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString().Substring(0, 10) + "_" + this.scannedFoot + ".jpg");
            Bitmap bmp = new Bitmap(img, new System.Drawing.Size(img.Width / 3, img.Height / 3));
            bmp.Save(FileName);
            bmp.Dispose();
            // Any value other than "left" goes to the right side, so the foot button must set
            // scannedFoot before the window opens.
            if (this.scannedFoot == "left")
            {
                this.leftPath = FileName;
                this.imgLeft.Source = GetImageFromPath(FileName);
            }
            else
            {
                this.rightPath = FileName;
                this.imgRight.Source = GetImageFromPath(FileName);
            }
        }

        private void ValidateScan(string pth)
        {
            // Records the saved folder as a new 2D Podograph acquisition for the current patient
            // and appointment, with a fresh GUID, the current time and an empty title. The list is
            // then reloaded so the new item shows.
            PodosatDataProvider.InsertWorkshopAcquisition(new WorkshopAcquisitions()
            {
                Acq_Date = DateTime.Now,
                Acq_ID = Guid.NewGuid().ToString(),
                Acq_ObjectPath = pth,
                Acq_PatientID = Tools.CurrentPatient.Pati_ID,
                Acq_ScanType = "2D",
                Acq_AppointmentID = Tools.CurrentAppointment.Appo_ID,
                Acq_Source = "Podograph",
                Acq_Title = ""
            });
            this.LoadScans();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.imgLeft.Source = null;
            this.imgRight.Source = null;
            this.leftPath = null;
            this.rightPath = null;
            this.grdScanner.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Foot that the open Acquisition window is scanning, "left" or "right".
        /// SaveImageToTempFolder reads it when the window closes.
        /// </summary>
        private string scannedFoot = "";

        private void btnScanLeft_Click(object sender, RoutedEventArgs e)
        {
            this.scannedFoot = "left";
            // The scanner identifier comes from the PodographScanner app setting. Closed is
            // subscribed before ShowDialog, which blocks until the window closes, so the scan is
            // stored before this handler returns.
            Window ack = new Acquisition(System.Configuration.ConfigurationManager.AppSettings["PodographScanner"]);
            ack.Closed += Ack_Closed;
            ack.ShowDialog();
        }

        private void btnScanRight_Click(object sender, RoutedEventArgs e)
        {
            this.scannedFoot = "right";
            Window ack = new Acquisition(System.Configuration.ConfigurationManager.AppSettings["PodographScanner"]);
            ack.Closed += Ack_Closed;
            ack.ShowDialog();
        }

        private void btnSave1_Click(object sender, RoutedEventArgs e)
        {
            // Saving needs at least one pending scan; otherwise the click does nothing. The folder
            // name uses the current time in dd_MM_yyyy_HH_mm_ss form, which PodographPresenter
            // later splits on underscores to build its header.
            if (!string.IsNullOrEmpty(this.leftPath) || !string.IsNullOrEmpty(this.rightPath))
            {
                DateTime now = DateTime.Now;
                string acq = now.ToString("dd_MM_yyyy_HH_mm_ss");
                string fileDirectory = System.IO.Path.Combine(this.root, acq);
                if (!Directory.Exists(fileDirectory))
                    Directory.CreateDirectory(fileDirectory);
                if (!string.IsNullOrEmpty(this.leftPath))
                {
                    string file = System.IO.Path.Combine(this.root, acq, "Left.jpg");
                    File.Copy(this.leftPath, file);
                }
                if (!string.IsNullOrEmpty(this.rightPath))
                {
                    string file = System.IO.Path.Combine(this.root, acq, "Right.jpg");
                    File.Copy(this.rightPath, file);
                }
                this.ValidateScan(fileDirectory);
                // After the record is inserted, the pending paths and previews are reset and the
                // scanner panel is hidden, just as Cancel does.
                this.imgLeft.Source = null;
                this.imgRight.Source = null;
                this.leftPath = null;
                this.rightPath = null;
                this.grdScanner.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        private BitmapImage GetImageFromPath(string filePath)
        {
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = new Uri(filePath);
            // With OnLoad the image is read fully at EndInit and the file is released, so the file
            // is not held open while the image is shown.
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.EndInit();
            return bitmap;
        }
    }
}
