/*
 * Shows a patient's 2D scans of the left and right foot: it lists earlier scans, lets the user
 * draw on both feet with a shared tool, records new scans and prints a layout of one or both feet.
 * Each scan is a folder under rootPath that is listed only if an acquisition record with source
 * "Visio" carries the same folder name. A new scan goes from the Acquisition window through
 * Ack_Closed and ValidateScan, which write the foot images and the record and then select the
 * scan. Print options live as state on the toggle borders (Tag or Background), which
 * GeneratePreview reads each time to redraw the preview.
 */
using Torravex2D;
using Torravex2DVisiolib;
using ChooseFont;
using P7DataCenter;
using P7DataCenter.Models;
using VelvenoImagePrinter;
using PodosatControls;
using PodosatControls.Helpers;
using PodosatControls.SecondaryControls.Visio;
using PodosatLogManager;
using PribeDex;
using PribeDex.Helpers;
using ElneNor.Helpers;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ElneNor
{
    /// <summary>
    /// Interaction logic for VisioMainPage.xaml
    /// </summary>
    public partial class VisioMainPage : UserControl
    {
        #region private fields
        private System.Drawing.Image bmImToPrint = null;
        /// <summary>
        /// Backing field of CurrentVisioItem; null means no scan is selected and the text fields
        /// are locked.
        /// </summary>
        private VisioVM _currentVisioItem = null;
        private ucDraw ucDrawLeft;
        private ucDraw ucDrawRight;
        /// <summary>
        /// Caption used as the name of a scan folder that has no Info.txt; it is filled in
        /// UserControl_Loaded, so it is still empty before the control loads.
        /// </summary>
        private string noTitle = "";
        /// <summary>
        /// Evaluated once, at construction, so Tools.CurrentAppointment must already be set; every
        /// scan folder of this page sits directly under this path.
        /// </summary>
        private string rootPath = System.IO.Path.Combine(Tools.AppointmentRoot, Tools.CurrentAppointment.Appo_ID, "VisioScans");
        /// <summary>
        /// A border with this brush marks a selected print option; GeneratePreview only checks that
        /// Background is not null, so any brush counts as selected.
        /// </summary>
        private SolidColorBrush activeColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(203, 205, 255));
        double scalingFactor = 1;
        #endregion

        #region public properties

        /// <summary>
        /// Setting the item also syncs the four text boxes: null clears and locks them, and a scan
        /// fills them from its fields and unlocks them.
        /// </summary>
        public VisioVM CurrentVisioItem
        {
            get { return _currentVisioItem; }
            set
            {
                _currentVisioItem = value;
                // With null the boxes are read-only, so Visio_KeyUp cannot save edits without a
                // selected scan.
                if (value == null)
                {
                    visio_title.IsReadOnly = remark_global.IsReadOnly = remark_left.IsReadOnly = remark_right.IsReadOnly = true;
                    visio_title.Text = "";
                    remark_left.Text = "";
                    remark_right.Text = "";
                    remark_global.Text = "";
                }

                else
                {
                    visio_title.IsReadOnly = remark_global.IsReadOnly = remark_left.IsReadOnly = remark_right.IsReadOnly = false;
                    visio_title.Text = value.Name;
                    remark_left.Text = value.LeftComment;
                    remark_right.Text = value.RightComment;
                    remark_global.Text = value.GlobalComment;
                }
            }
        }



        #endregion

        #region constructors 
        /// <summary>
        /// Builds one drawing surface per foot, each given the current language and the patient's
        /// full name, and places them in their grids.
        /// </summary>
        public VisioMainPage()
        {
            // Must run before the setter below, which writes to the named text boxes created here.
            InitializeComponent();
            CurrentVisioItem = null;
            ucDrawLeft = new ucDraw(Tools.CurrentLanguage, Tools.CurrentPatient.FullName);
            ucDrawRight = new ucDraw(Tools.CurrentLanguage, Tools.CurrentPatient.FullName);
            grdLeftFoot.Children.Add(ucDrawLeft);
            grdRightFoot.Children.Add(ucDrawRight);
            scalingFactor = ElneNor.Helpers.ScreenHelper.ScreenInfos();
        }
        #endregion

        #region private methods
        /// <summary>
        /// Opens the scan list: the main content moves 400 to the right to make room for it, the
        /// right-hand panel is hidden and the list is rebuilt.
        /// </summary>
        private void burgerClick(object sender, RoutedEventArgs e)
        {
            this.grdMainContent.Margin = new Thickness(400, 0, 0, 0);
            brdScanList.Visibility = Visibility.Visible;
            brdRightContent.Visibility = Visibility.Hidden;
            grdFootContainer.Margin = new Thickness(58, 0, 0, 0);
            LoadScans();
        }

        /// <summary>
        /// Rebuilds the scan list from the folders under rootPath, keeping only folders whose name
        /// matches the file name of an acquisition path from the data provider. A folder without
        /// Info.txt gets fresh info built from its own name, which is then saved. Presenters are
        /// added newest first.
        /// </summary>
        private void LoadScans()
        {
            List<VisioImagePresenter> visios = new List<VisioImagePresenter>();
            List<AcquisitionVM> Acquisitions = PodosatDataProvider.GetWorkShopAcquisitionsBySource(Tools.CurrentPatient.Pati_ID, Tools.CurrentLanguage, "Visio");
            // ValidateScan stores the full folder path as the object path, so the last path
            // segment is the folder name compared below.
            List<string> lstAcPath = new List<string>();
            foreach (AcquisitionVM item in Acquisitions)
            {
                lstAcPath.Add(Path.GetFileName(item.ObjectPath));
            }

            // Throws if rootPath does not exist; UserControl_Loaded creates it first.
            string[] vdirs = Directory.GetDirectories(rootPath);
            spPreviousScans.Children.Clear();


            foreach (string dir in vdirs)
            {
                string folderName = Path.GetFileName(dir);
                // Folders with no matching record are skipped, so a folder stays hidden once its
                // record is gone.
                if (lstAcPath.Any(ro => ro == folderName))
                {
                    try
                    {
                        VisioVM info;
                        string infoPath = Path.Combine(dir, "Info.txt");
                        if (File.Exists(infoPath))
                            info = VisioHelper.Deserialise(infoPath);

                        else
                        {
                            // Reads the name written by ValidateScan ("dd_MM_yyyy_HH_mm_ss"):
                            // tokens 0 to 4 are day, month, year, hour and minute.
                            string[] splitedName = folderName.Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
                            info = new VisioVM(Guid.NewGuid().ToString());
                            // Seconds are set to 0, so a folder named with seconds 12 gets a date
                            // whose seconds are 0. A name with fewer than five tokens, or a token
                            // that is not a number, throws here and is caught below.
                            info.Date = new DateTime(int.Parse(splitedName[2]), int.Parse(splitedName[1]), int.Parse(splitedName[0]), int.Parse(splitedName[3]), int.Parse(splitedName[4]), 0);
                            info.Name = noTitle;
                            info.LeftComment = "";
                            info.RightComment = "";
                            info.GlobalComment = "";
                            info.RootPath = dir;
                            info.PatientID = Tools.CurrentPatient.Pati_ID;
                            // Saves the built info, so the next load takes the Info.txt branch and
                            // keeps the same generated ID.
                            VisioHelper.Serialize(info);
                        }


                        var vp = new VisioImagePresenter(info);
                        vp.Clicked += Vp_Clicked;
                        vp.Deleted += Vp_Deleted;
                        visios.Add(vp);
                    }
                    catch (Exception ex)
                    {
                        // One unreadable folder is logged and skipped; the rest of the list still
                        // loads.
                        LogManager.ParseError(ex, "LoadVisioScans", false);
                    }
                }
            }
            // Sorting by date puts the newest scan at index 0, which ValidateScan relies on to
            // select a scan it has just saved.
            foreach (VisioImagePresenter vp in visios.OrderByDescending(ro => ro.CurrentVisio.Date))
            {
                spPreviousScans.Children.Add(vp);
            }
        }

        /// <summary>
        /// Removes the acquisition record, hides both drawing surfaces and clears the selection. It
        /// then reopens the list, whose rebuild no longer matches the folder once its record is
        /// gone.
        /// </summary>
        private void Vp_Deleted(VisioVM sender)
        {
            PodosatDataProvider.DeleteWorkshopAcquisition(sender.ID);
            ucDrawLeft.Visibility = Visibility.Hidden;
            ucDrawRight.Visibility = Visibility.Hidden;
            CurrentVisioItem = null;
            // Passing null as the event args is fine, since burgerClick does not read them.
            burgerClick(btn_OpenBurger, null);
        }

        /// <summary>
        /// Opens a scan from the list: it selects its info, loads both feet with their drawing
        /// data, closes the list and shows the date in the "dd/MM/yyyy HH:mm" format.
        /// </summary>
        private void Vp_Clicked(object sender)
        {
            CurrentVisioItem = (sender as VisioImagePresenter).CurrentVisio;

            string leftPath = Path.Combine(CurrentVisioItem.RootPath, "Left.png");
            string leftXmlPath = Path.Combine(CurrentVisioItem.RootPath, "Left.xml");
            string rightPath = Path.Combine(CurrentVisioItem.RootPath, "Right.png");
            string rightXmlPath = Path.Combine(CurrentVisioItem.RootPath, "Right.xml");
            // Only Left.png is checked; if it exists the right foot is loaded from its own paths
            // without a separate check.
            if (File.Exists(leftPath))
            {
                ucDrawLeft.LoadDefaultImage(leftPath, leftXmlPath);
                // Each foot gets its PNG plus the XML beside it, e.g. Right.png with Right.xml.
                ucDrawRight.LoadDefaultImage(rightPath, rightXmlPath);
                imgPrint.Visibility = Visibility.Visible;
            }
            else
            {
                LogManager.ParseError(new Exception(Tools.UnExpectedErrorMessage), Tools.ProductName, true);
                imgPrint.Visibility = Visibility.Hidden;
            }
            // Runs on both branches, so the list closes even when the images are missing and the
            // print button is hidden.
            CloseList();
            ucDrawLeft.ResetScaling();
            ucDrawRight.ResetScaling();
            tbScanDate.Text = string.Format("{0:dd/MM/yyyy HH:mm}", CurrentVisioItem.Date);
            ucDrawLeft.Visibility = Visibility.Visible;
            ucDrawRight.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Maps the menu's active tool to the same drawing tool on both feet, so the two surfaces
        /// always use the same tool. Colors and fonts open dialogs instead.
        /// </summary>
        private void vmMainMenu_MenuClick(object sender)
        {
            var vsToolMenu = sender as VisioMainMenu;
            if (vsToolMenu.ActiveToolType == VisioMainMenu.ToolType.RubberTool)
            {
                ucDrawLeft.SetTool(ToolType.tsRubber);
                ucDrawRight.SetTool(ToolType.tsRubber);
            }
            else if (vsToolMenu.ActiveToolType == VisioMainMenu.ToolType.LoupeTool)
            {
                ucDrawLeft.SetTool(ToolType.tsZoom);
                ucDrawRight.SetTool(ToolType.tsZoom);
            }
            else if (vsToolMenu.ActiveToolType == VisioMainMenu.ToolType.MainTool)
            {
                ucDrawLeft.SetTool(ToolType.tsPenAdvanced);
                ucDrawRight.SetTool(ToolType.tsPenAdvanced);
            }
            else if (vsToolMenu.ActiveToolType == VisioMainMenu.ToolType.LineTool)
            {
                ucDrawLeft.SetTool(ToolType.tsLine);
                ucDrawRight.SetTool(ToolType.tsLine);
            }
            else if (vsToolMenu.ActiveToolType == VisioMainMenu.ToolType.RectTool)
            {
                ucDrawLeft.SetTool(ToolType.tsRect);
                ucDrawRight.SetTool(ToolType.tsRect);
            }
            else if (vsToolMenu.ActiveToolType == VisioMainMenu.ToolType.ColorsTool)
            {
                // The dialog starts from the left surface's color; Wc_Closed applies the choice to
                // both feet after it closes.
                wndColor wc = new wndColor();
                wc.Closed += Wc_Closed;
                wc.SetColor(ucDrawLeft.GetColor());
                wc.ShowDialog();
            }
            else if (vsToolMenu.ActiveToolType == VisioMainMenu.ToolType.FontTool)
                ShowFontDialog();
        }

        /// <summary>
        /// Opens a font dialog seeded with the left surface's font size and typeface, and applies
        /// the result to both feet.
        /// </summary>
        private void ShowFontDialog()
        {
            var dialogData = ucDrawLeft.GetDialogDatas();

            ChooseFont.FontDialog fd = new ChooseFont.FontDialog();
            fd.Background = System.Windows.SystemColors.ControlBrush;
            fd.Title = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "selectfont");
            fd.FaceSize = dialogData.FaceSize;
            fd.Typeface = dialogData.Typeface;
            // ShowDialog returns a nullable bool; both false and null count as a cancel and leave
            // the fonts as they were.
            if (fd.ShowDialog() != true)
                return;

            ucDrawLeft.SetFont(fd);
            ucDrawRight.SetFont(fd);
        }

        /// <summary>
        /// Applies the color chosen in the color window to both feet; when no color was chosen,
        /// nothing changes.
        /// </summary>
        private void Wc_Closed(object sender, EventArgs e)
        {
            if ((sender as wndColor).SelectedColor.HasValue)
            {
                ucDrawLeft.SetColor((sender as wndColor).SelectedColor.Value);
                ucDrawRight.SetColor((sender as wndColor).SelectedColor.Value);
            }

        }

        private void btnCloseList_Click(object sender, RoutedEventArgs e)
        {
            CloseList();
        }

        /// <summary>
        /// Reverses burgerClick: the list is hidden, the right-hand panel comes back and the foot
        /// container leaves a 465 right margin for that panel.
        /// </summary>
        private void CloseList()
        {
            this.grdMainContent.Margin = new Thickness(70, 0, 0, 0);
            brdScanList.Visibility = Visibility.Hidden;
            brdRightContent.Visibility = Visibility.Visible;
            grdFootContainer.Margin = new Thickness(58, 0, 465, 0);
        }

        #endregion

        /// <summary>
        /// Creates the scan root if needed, loads the caption for untitled scans and renders an
        /// empty preview. Any failure is logged, not thrown.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // LoadScans lists this directory and would throw if it were missing.
                if (!Directory.Exists(rootPath))
                    Directory.CreateDirectory(rootPath);
                noTitle = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "display", "without-title");
                // No foot is selected at this point, so the print button is hidden. No scan is
                // current either, so GenerateBitmapImage returns null and AdaptImage does nothing.
                GeneratePreview();
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "VisioMainLoaded", false);
            }
        }

        /// <summary>
        /// Clears the selection, closes the list and opens the Acquisition window as a dialog with
        /// the scanner named in the app settings under "DefaultScanner".
        /// </summary>
        private void btnNewAcquisition_Click(object sender, RoutedEventArgs e)
        {
            // Clears and locks the text boxes before the scan starts.
            CurrentVisioItem = null;
            CloseList();
            Window ack = new Acquisition(ConfigurationManager.AppSettings["DefaultScanner"]);
            ack.Closed += Ack_Closed;
            ack.ShowDialog();
        }

        /// <summary>
        /// Handles the scan result: with no bitmap nothing is saved, an error message is logged,
        /// and otherwise near-black pixels are made transparent before the bitmap is split into
        /// feet.
        /// </summary>
        private void Ack_Closed(object sender, EventArgs e)
        {
            ScanResult res = (sender as Acquisition).Result;
            // ValidateScan does nothing with null, so a scan with no bitmap leaves the page
            // unchanged.
            if (res.BitmapImage == null)
                ValidateScan(null);
            else
            {
                if (string.IsNullOrEmpty(res.ErrorMessage))
                {
                    // Visits every pixel with GetPixel and SetPixel, so the time grows with width
                    // times height.
                    for (int i = 0; i < res.BitmapImage.Width; i++)
                    {
                        for (int j = 0; j < res.BitmapImage.Height; j++)
                        {
                            System.Drawing.Color acolor = res.BitmapImage.GetPixel(i, j);
                            // A pixel turns transparent only when all three channels are 0 to 24:
                            // (20, 10, 5) turns transparent, (30, 10, 5) stays.
                            if (acolor.R < 25 && acolor.G < 25 && acolor.B < 25)
                                res.BitmapImage.SetPixel(i, j, System.Drawing.Color.Transparent);
                        }
                    }

                    // ValidateScan takes entry 0 as the left foot and entry 1 as the right, so the
                    // split must give at least two images.
                    var list = UserMethods.SplitBitmaps(res.BitmapImage);
                    ValidateScan(list);
                }
                else
                {
                    LogManager.ParseError(new Exception(res.ErrorMessage), "Cadélio", true);
                }
            }
        }

        /// <summary>
        /// Saves a new scan: it writes both raw foot images into a new timestamped folder, crops
        /// them, then creates, saves and records the scan info. It then reloads the list and opens
        /// the newest entry.
        /// </summary>
        private void ValidateScan(BitmapImage[] images)
        {
            if (images != null)
            {
                var currentDateTime = DateTime.Now;
                // Includes seconds, so folders from different seconds never collide; a second scan
                // within the same second reuses the folder, and FileMode.Create overwrites its
                // files.
                string newPath = currentDateTime.ToString("dd_MM_yyyy_HH_mm_ss");
                string newPathAbs = Path.Combine(rootPath, newPath);
                string LeftTifPath = Path.Combine(newPathAbs, "Left_Brut.png");
                string RightTifPath = Path.Combine(newPathAbs, "Right_Brut.png");
                string info = Path.Combine(newPathAbs, "Info.txt");
                // The folder must exist before the FileStreams below can create files in it.
                if (!Directory.Exists(newPathAbs))
                    Directory.CreateDirectory(newPathAbs);
                BitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(images[0]));
                using (Stream stream = new FileStream(LeftTifPath, FileMode.Create))
                {
                    encoder.Save(stream);
                }
                VisioHelper.CropImage(LeftTifPath, true);

                // A fresh encoder, so the right file holds only the right frame and not both.
                encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(images[1]));
                using (Stream stream = new FileStream(RightTifPath, FileMode.Create))
                {
                    encoder.Save(stream);
                }
                VisioHelper.CropImage(RightTifPath, false);
                // The setter fills the text boxes from this new, still empty item before the lines
                // below copy the boxes back into it.
                CurrentVisioItem = new VisioVM(Guid.NewGuid().ToString());
                CurrentVisioItem.PatientID = PodosatControls.Tools.CurrentPatient.Pati_ID;
                CurrentVisioItem.RootPath = newPathAbs;
                CurrentVisioItem.Date = currentDateTime;
                CurrentVisioItem.Name = visio_title.Text;
                CurrentVisioItem.LeftComment = remark_left.Text;
                CurrentVisioItem.RightComment = remark_right.Text;
                CurrentVisioItem.GlobalComment = remark_global.Text;
                VisioHelper.Serialize(CurrentVisioItem);
                // The object path is the full folder path, whose last segment is what LoadScans
                // matches against folder names.
                PodosatDataProvider.InsertWorkshopAcquisition(new WorkshopAcquisitions() { Acq_Date = DateTime.Now, Acq_ID = CurrentVisioItem.ID, Acq_ObjectPath = newPathAbs, Acq_PatientID = Tools.CurrentPatient.Pati_ID, Acq_AppointmentID = Tools.CurrentAppointment.Appo_ID, Acq_ScanType = "2D", Acq_Source = "Visio", Acq_Title = "" });
                LoadScans();

                // After the reload, index 0 holds the newest-dated scan, which is this one unless
                // another scan has a later date.
                if (spPreviousScans.Children.Count > 0)
                    Vp_Clicked(spPreviousScans.Children[0] as VisioImagePresenter);
            }

        }

        /// <summary>
        /// Every key release in a text box saves all four fields into the scan info. Only the box
        /// tagged "title" also updates the acquisition record's title.
        /// </summary>
        private void Visio_KeyUp(object sender, KeyEventArgs e)
        {
            if (CurrentVisioItem != null)
            {
                UpdateCurrentVisio();
                // The Tag check lets one handler serve all four boxes, with only the title going
                // to the data provider.
                if ((sender as TextBox).Tag != null && (sender as TextBox).Tag.ToString() == "title")
                    PodosatDataProvider.UpdateWorkshopAcquisition(CurrentVisioItem.ID, visio_title.Text);
            }
        }

        #region impression

        /// <summary>
        /// Opens the print panel for the current scan: it sets the preview to a 0.7 width-to-height
        /// ratio, resets zoom on both feet and shows Left.png and Right.png as thumbnails.
        /// </summary>
        private void imgPrint_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // 0.7 is close to the A4 portrait ratio 21 / 29.7 (about 0.707); GeneratePreview
            // recomputes this for landscape.
            brdPreview.Width = brdPreview.ActualHeight * 0.7;
            grdPrint.Visibility = Visibility.Visible;
            imgPrintPreview.Source = null;
            ucDrawLeft.ResetScaling();
            ucDrawRight.ResetScaling();
            BitmapImage leftBitmap = new BitmapImage();
            leftBitmap.BeginInit();
            leftBitmap.UriSource = new Uri(Path.Combine(CurrentVisioItem.RootPath, "Left.png"));
            // OnLoad reads the whole file at EndInit, so the image does not keep reading the PNG
            // file afterwards.
            leftBitmap.CacheOption = BitmapCacheOption.OnLoad;
            leftBitmap.EndInit();
            imgLeft.Source = leftBitmap;
            BitmapImage rightBitmap = new BitmapImage();
            rightBitmap.BeginInit();
            rightBitmap.UriSource = new Uri(Path.Combine(CurrentVisioItem.RootPath, "Right.png"));
            rightBitmap.CacheOption = BitmapCacheOption.OnLoad;
            rightBitmap.EndInit();
            imgRight.Source = rightBitmap;

        }

        /// <summary>
        /// Closes the print panel and resets the options to their defaults: no foot selected, A4
        /// and portrait. It also puts the surfaces back on their colored background.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            ucDrawLeft.SetBackgroundToColor();
            ucDrawRight.SetBackgroundToColor();
            grdPrint.Visibility = Visibility.Hidden;
            brdLeft.Tag = null;
            brdLeft.Background = null;
            brdRight.Tag = null;
            brdRight.Background = null;
            brdA3.Background = null;
            brdA4.Background = activeColor;
            brdPortrait.Background = activeColor;
            brdLanscape.Background = null;
        }

        /// <summary>
        /// Hands ReadyToPrint.jpg from the scan folder to the print form with a caption of the scan
        /// date and the patient's name.
        /// </summary>
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            string ToPrint = string.Format("{0:dd/MM/yyyy HH:mm}", CurrentVisioItem.Date) + " - " + Tools.CurrentPatient.FullName;
            Form1 frm = new Form1(Path.Combine(CurrentVisioItem.RootPath, "ReadyToPrint.jpg"), ToPrint);
            frm.Show();
        }

        /// <summary>
        /// Toggles the left foot in the printout: a Tag of 1 marks it selected, null unselected.
        /// The preview is redrawn either way.
        /// </summary>
        private void btnLeft_Click(object sender, RoutedEventArgs e)
        {
            if (brdLeft.Tag == null)
            {
                brdLeft.Tag = 1;
                brdLeft.Background = activeColor;
            }
            else
            {
                brdLeft.Tag = null;
                brdLeft.Background = null;
            }
            GeneratePreview();
        }

        private void btnRight_Click(object sender, RoutedEventArgs e)
        {
            if (brdRight.Tag == null)
            {
                brdRight.Tag = 1;
                brdRight.Background = activeColor;
            }
            else
            {
                brdRight.Tag = null;
                brdRight.Background = null;
            }

            GeneratePreview();
        }

        private void btnA4_Click(object sender, RoutedEventArgs e)
        {
            brdA4.Background = activeColor;
            brdA3.Background = null;
            GeneratePreview();
        }

        private void btnA3_Click(object sender, RoutedEventArgs e)
        {
            brdA4.Background = null;
            brdA3.Background = activeColor;
            GeneratePreview();
        }

        /// <summary>
        /// Sizes the preview image so that it fills the same share of the preview panel as the
        /// image would fill of the paper. At 37.79 px/cm, a 397 px wide image is about 10.5 cm; on
        /// A4 the factor is 21 / 10.5 = 2, so the preview width is half the panel width times
        /// VisioHelper.ScaleFactor.
        /// </summary>
        private void AdaptImage(BitmapImage bmp, double paperWidthInCm, double paperHeightInCm)
        {
            if (bmp != null)
            {
                // 96 pixels per inch divided by 2.54 cm per inch, about 37.795.
                double cmToPix = 37.79;
                double panelWidthInPixel = brdPreview.Width;
                double panelHeightInPixel = brdPreview.ActualHeight;
                double imageWidthInPixel = bmp.Width;
                double imageHeightInPixel = bmp.Height;
                double imageWidthInCm = imageWidthInPixel / cmToPix;
                double imageHeightInCm = imageHeightInPixel / cmToPix;
                // Paper size divided by image size: a value above 1 means the image covers less
                // than the paper, so the preview shrinks by that factor.
                double subsamplingFactorLarge = paperWidthInCm / imageWidthInCm;
                double subsamplingFactorHeight = paperHeightInCm / imageHeightInCm;
                // Width uses brdPreview.Width, which GeneratePreview sets just before calling,
                // while height uses the laid-out ActualHeight.
                imgPrintPreview.Width = (panelWidthInPixel / subsamplingFactorLarge) * VisioHelper.ScaleFactor;
                imgPrintPreview.Height = (panelHeightInPixel / subsamplingFactorHeight) * VisioHelper.ScaleFactor;
            }

        }

        private void btnPortrait_Click(object sender, RoutedEventArgs e)
        {
            brdPortrait.Background = activeColor;
            brdLanscape.Background = null;
            GeneratePreview();
        }

        private void btnLanscape_Click(object sender, RoutedEventArgs e)
        {
            brdPortrait.Background = null;
            brdLanscape.Background = activeColor;
            GeneratePreview();
        }

        /// <summary>
        /// Renders the canvas of each selected foot to a "...ToPrint.png" in the scan folder and
        /// composes the printable image with the date and the patient's name. An unselected foot is
        /// passed as an empty path.
        /// </summary>
        private BitmapImage GenerateBitmapImage()
        {
            string pathleft = string.Empty;
            string pathRight = string.Empty;

            // The canvas is rendered afresh on each call, so drawing done since the last preview
            // is included.
            if (brdLeft.Tag != null)
            {
                pathleft = Path.Combine(CurrentVisioItem.RootPath, "LeftToPrint.png");
                var leftImage = VisioHelper.GetImageFromView(ucDrawLeft.ReturnDrawingCanvas());
                using (FileStream fs = new FileStream(pathleft, FileMode.Create))
                {
                    VisioHelper.SaveAsPng(leftImage, fs);
                }
            }
            if (brdRight.Tag != null)
            {
                pathRight = Path.Combine(CurrentVisioItem.RootPath, "RightToPrint.png");
                var rightImage = VisioHelper.GetImageFromView(ucDrawRight.ReturnDrawingCanvas());
                using (FileStream fs = new FileStream(pathRight, FileMode.Create))
                {
                    VisioHelper.SaveAsPng(rightImage, fs);
                }
            }
            // With no current scan there is nothing to compose, and the preview stays empty.
            if (CurrentVisioItem != null)
                return PodosatControls.Helpers.GDIHelper.GenerateImageToPrint(pathleft, pathRight, string.Format("{0:dd/MM/yyyy HH:mm}", CurrentVisioItem.Date), Tools.CurrentPatient.FullName);
            return null;
        }
        /// <summary>
        /// Redraws the preview from the current options: the print button shows only when at least
        /// one foot is selected. The paper defaults to A4 portrait (21 × 29.7 cm), becomes 29.7 ×
        /// 42 for A3, and swaps sides for landscape.
        /// </summary>
        private void GeneratePreview()
        {
            if (brdLeft.Tag != null || brdRight.Tag != null)
                btnPrint.Visibility = Visibility.Visible;
            else
                btnPrint.Visibility = Visibility.Hidden;

            // Portrait width is 0.7 of the height; the landscape branch replaces it with height /
            // 0.7.
            brdPreview.Width = brdPreview.ActualHeight * 0.7;
            var img = GenerateBitmapImage();
            imgPrintPreview.Source = img;
            double paperWidthInCm = 21.0;//A4
            double paperHeightInCm = 29.7;//A4
            if (brdA3.Background != null)
            {
                paperWidthInCm = 29.7;//A3
                paperHeightInCm = 42.0;//A3
            }
            // Landscape swaps the paper sides: A3 gives 42 × 29.7 and A4 gives 29.7 × 21.
            if (brdLanscape.Background != null)
            {
                brdPreview.Width = brdPreview.ActualHeight / 0.7;
                if (brdA3.Background != null)
                {
                    paperWidthInCm = 42.0;//A3
                    paperHeightInCm = 29.7;//A3
                }
                else
                {
                    paperWidthInCm = 29.7;//A4
                    paperHeightInCm = 21.0;//A4
                }
            }
            AdaptImage(img, paperWidthInCm, paperHeightInCm);
        }

        /// <summary>
        /// Runs on mouse down, before MouseLeftButtonUp opens the print panel, so both surfaces are
        /// on white while the print images are rendered; btnCancel switches them back to color.
        /// </summary>
        private void imgPrint_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            ucDrawLeft.SetBackgroundToWhite();
            ucDrawRight.SetBackgroundToWhite();
        }
        #endregion

        /// <summary>
        /// Copies the four text boxes into the current scan info and saves it; without a current
        /// scan nothing is written.
        /// </summary>
        private void UpdateCurrentVisio()
        {
            if (CurrentVisioItem != null)
            {
                CurrentVisioItem.Name = visio_title.Text;
                CurrentVisioItem.LeftComment = remark_left.Text;
                CurrentVisioItem.RightComment = remark_right.Text;
                CurrentVisioItem.GlobalComment = remark_global.Text;
                VisioHelper.Serialize(CurrentVisioItem);
            }
        }
    }
}
