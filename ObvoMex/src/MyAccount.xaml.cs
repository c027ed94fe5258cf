/*
 * Shows and edits the current practitioner's account page: profile fields, a drawn signature, a
 * logo, the report header type with its HTML cabinet content, and report header and footer texts
 * at four positions each. The constructor fetches the practitioner record. UserControl_Loaded
 * builds the per-practitioner folder and file paths and reloads the header, footer and embedded
 * editor on every pass, but fills everything else only on the first pass. Each panel works as a
 * view/edit pair: an edit button unlocks its controls, save writes to PodosatDataProvider or to
 * files in pDir, and cancel reloads the stored values. The postcode box and the city combo feed
 * each other, and one handler detaches the other to stop a loop.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;

using PodosatLogManager;
using PodosatControls;
using PodosatControls.Helpers;
using LanbeTo;

using P7DataCenter;
using P7DataCenter.CustomClasses;
using P7DataCenter.Helpers;
using Telerik.Windows.Documents.FormatProviders.Html;

namespace ObvoMex
{
    public partial class MyAccount : UserControl
    {
        /// <summary>
        /// Set at the end of the first Loaded pass. Combo filling, profile loading, image loading
        /// and reading the header type run once, while the rest of UserControl_Loaded repeats on
        /// every pass.
        /// </summary>
        private bool loaded = false;
        /// <summary>
        /// Bound to htmlPath and rebuilt on every Loaded pass. btnSaveSignature_Click exports it.
        /// </summary>
        private ReportZoneEditor reportEditor;
        /// <summary>
        /// Folder of the current practitioner under Tools.PractitionerRoot, holding Signature.png,
        /// Logo.png and CabinetSignature.html. It stays null until UserControl_Loaded runs, so the
        /// signature and logo handlers rely on that having happened.
        /// </summary>
        private string pDir;

        /// <summary>
        /// Full path of CabinetSignature.html. LoadHtml reads it, and the report editor is
        /// constructed with it.
        /// </summary>
        private string htmlPath = "";
        private string cabinetContentSourcePath = string.Empty;
        public delegate void SavedEventHandler(object sender);
        /// <summary>
        /// Raised by btnSave_Click right after the practitioner is stored and before the form is
        /// refreshed.
        /// </summary>
        public event SavedEventHandler Saved;

        public delegate void CancelledEventHandler(object sender);
        public event CancelledEventHandler Cancelled;

        /// <summary>
        /// Null when no record matches the current ID; btnSave_Click then creates a new
        /// practitioner instead of updating this one.
        /// </summary>
        public P7DataCenter.Practitioner CurrentPractitioner { get; set; }

        public MyAccount()
        {
            InitializeComponent();
            // Fetched once per control instance; btnSave_Click edits this same object in place and
            // saves it.
            CurrentPractitioner = PodosatDataProvider.GetPractitionerByID(Tools.CurrentPrat.Prac_ID);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

            // Created on demand so that the later File.Exists checks, the image saves and
            // File.Copy all have a folder to work in.
            pDir = Path.Combine(Tools.PractitionerRoot, Tools.CurrentPrat.Prac_ID);
            if (!Directory.Exists(pDir))
                Directory.CreateDirectory(pDir);

            htmlPath = System.IO.Path.Combine(pDir, "CabinetSignature.html");
            InitHeaderPart();
            InitFooterPart();

            // Position captions are looked up in the current language on each Loaded pass, so a
            // language change shows on the next pass.
            crbFooterLeft.Display = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "position", "left");
            crbFooterCenter.Display = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "position", "center");
            crbFooterRight.Display = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "position", "right");
            crbFooterFullRow.Display = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "position", "entire-line");

            crbHeaderLeft.Display = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "position", "left");
            crbHeaderCenter.Display = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "position", "center");
            crbHeaderRight.Display = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "position", "right");
            crbHeaderFullRow.Display = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "position", "entire-line");

            // A fresh editor is bound to the same htmlPath on each pass.
            reportEditor = new ReportZoneEditor(htmlPath);
            // Loaded runs again each time the settings tab is selected again: the previous editor goes first.
            grdCabinetContent.Children.Clear();
            grdCabinetContent.Children.Add(reportEditor);


            MultiLanguageHelper.InitialiseUserInterface(Layoutroot, "MyAccount");
            // The one-time block: running it again would overwrite unsaved form edits and reset
            // the radio buttons from the stored parameter.
            if (!loaded)
            {
                MultiLanguageHelper.FillCombobox(Prac_Speciality, "speciality", "", true, false);
                MultiLanguageHelper.FillCombobox(Prac_Title, "Prac_Title", "", true, false);
                if (CurrentPractitioner != null)
                {
                    LoadPractitioner();
                }

                loaded = true;

                // Each image is loaded only when its file exists in pDir; otherwise the Image
                // control is left unchanged.
                if (File.Exists(Path.Combine(pDir, "Signature.png")))
                {
                    imgSignature.Source = GDIHelper.ImageSourceFromPath(Path.Combine(pDir, "Signature.png"));
                }
                if (File.Exists(Path.Combine(pDir, "Logo.png")))
                {
                    imgLogo.Source = GDIHelper.ImageSourceFromPath(Path.Combine(pDir, "Logo.png"));
                }


                // The header type is stored as a parameter of the current user's profile, under
                // the name "ReportHeaderType".
                Parameter pReportHeaderType = PodosatDataProvider.GetParameterByProfil(Tools.CurrentPrat.Prac_ProfilID, "ReportHeaderType");

                // With no stored parameter, a default of "individuel" is saved and the radio
                // buttons are left as they are.
                if (pReportHeaderType == null)
                {
                    pReportHeaderType = new Parameter()
                    {
                        Param_AgencyID = Tools.CurrentPrat.Prac_ID,
                        Param_CreatedBy = Tools.CurrentPrat.Prac_ID,
                        Param_CreatedDate = DateTime.Now,
                        Param_ID = Guid.NewGuid().ToString(),
                        Param_Name = "ReportHeaderType",
                        Param_ProfilID = Tools.CurrentPrat.Prac_ID,
                        Param_Value = "individuel"
                    };

                    PodosatDataProvider.InsertOrUpdateParameter(pReportHeaderType, Tools.CurrentPrat.Prac_ID);

                }
                else
                {
                    // Only the exact value "cabinet" selects the cabinet mode, which shows the
                    // read-only content filled by LoadHtml. Any other value, including a different
                    // case, falls to individual mode.
                    if (pReportHeaderType.Param_Value == "cabinet")
                    {
                        rbCabinet.Checked = true;
                        rbIndividuel.Checked = false;
                        grdReadonlyCabientContent.Visibility = System.Windows.Visibility.Visible;
                        LoadHtml();
                    }
                    else
                    {
                        rbCabinet.Checked = false;
                        rbIndividuel.Checked = true;
                    }
                }
            }
        }

        /// <summary>
        /// Imports the HTML file into rrbContent through Telerik's HtmlFormatProvider. The using
        /// block disposes the stream after import. If the file is missing, rrbContent keeps
        /// whatever document it already had.
        /// </summary>
        private void LoadHtml()
        {
            if (File.Exists(htmlPath))
            {
                using (Stream stream = File.OpenRead(htmlPath))
                {
                    Telerik.Windows.Documents.Model.RadDocument doc = new HtmlFormatProvider().Import(stream);
                    rrbContent.Document = doc;

                }
            }
        }

        /// <summary>
        /// Copies CurrentPractitioner into both the read-only labels and the edit fields. The
        /// caller must make sure CurrentPractitioner is not null.
        /// </summary>
        private void LoadPractitioner()
        {
            // Stays empty when there is no city ID or no city matches it, so the label shows
            // nothing.
            string pCity = "";
            if (CurrentPractitioner.Prac_CityID != null)
            {
                City pObjCity = PodosatDataProvider.GetCityByID(CurrentPractitioner.Prac_CityID);
                if (pObjCity != null)
                    pCity = pObjCity.City_Name;
            }
            lblPrac_FirstName.Text = CurrentPractitioner.Prac_FirstName;
            lblPrac_LastName.Text = CurrentPractitioner.Prac_LastName;
            lblPrac_MailAddress.Text = CurrentPractitioner.Prac_MailAddress;
            lblPrac_Address.Text = CurrentPractitioner.Prac_Address1;
            lblPostCode.Text = CurrentPractitioner.Prac_PostCode;
            lblCityName.Text = pCity;
            lblPrac_Adeli.Text = CurrentPractitioner.Prac_IDNumber;
            lblPrac_RPPS.Text = CurrentPractitioner.Prac_RPPSNumber;
            lblPrac_MailAddress.Text = CurrentPractitioner.Prac_MailAddress;

            // The twelve-asterisk placeholder is never the real password. btnSave_Click compares
            // against this exact text to decide whether the password was changed.
            Prac_Password.Password = "************";
            lblPassword.Text = "************";

            // Codes are shown through their caption in the current language; the combos below hold
            // the raw codes.
            lblPrac_Profession.Text = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "Speciality", CurrentPractitioner.Prac_Speciality);
            lblPrac_Title.Text = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "Prac_Title", CurrentPractitioner.Prac_Title);


            Prac_FirstName.Text = CurrentPractitioner.Prac_FirstName;
            Prac_LastName.Text = CurrentPractitioner.Prac_LastName;

            // With no stored value, the first entry of the combo is selected.
            if (CurrentPractitioner.Prac_Speciality != null)
                Prac_Speciality.SelectedValue = CurrentPractitioner.Prac_Speciality;
            else
                Prac_Speciality.SelectedIndex = 0;
            if (CurrentPractitioner.Prac_Title != null)
                Prac_Title.SelectedValue = CurrentPractitioner.Prac_Title;
            else
                Prac_Title.SelectedIndex = 0;

            Prac_IdentityNumber.Text = CurrentPractitioner.Prac_IDNumber;
            Prac_RPPS.Text = CurrentPractitioner.Prac_RPPSNumber;
            Prac_MailAddress.Text = CurrentPractitioner.Prac_MailAddress;
            // Setting Text fires txtPostCode_TextChanged, which fills cmbCity for three or more
            // characters and opens its drop-down. That is why the city is chosen only afterwards
            // and the drop-down is then closed. If the text is unchanged, no event fires and the
            // list stays as it was.
            txtPostCode.Text = CurrentPractitioner.Prac_PostCode;
            if (cmbCity.Items.Count > 0 && CurrentPractitioner.Prac_CityID != null)
            {
                cmbCity.SelectedValue = CurrentPractitioner.Prac_CityID;
                cmbCity.IsDropDownOpen = false;
            }
            Prac_Address.Text = CurrentPractitioner.Prac_Address1;
            lblPrac_PhoneNumber.Text = CurrentPractitioner.Prac_MobileNumber;
            Prac_PhoneNumber.Text = CurrentPractitioner.Prac_PhoneNumber;

        }
        /// <summary>
        /// Rebuilds the city choices from the postcode on every text change. Errors are logged, not
        /// shown.
        /// </summary>
        private void txtPostCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // The list and selection are cleared first, so a too-short postcode leaves no
                // stale city selected.
                cmbCity.ItemsSource = null;
                cmbCity.SelectedIndex = -1;

                // At least three characters are needed: "75" only clears the list, while "750"
                // queries cities whose postcode matches.
                if (txtPostCode.Text.Length > 2)
                {
                    List<CustomItem> CityCollection = PodosatDataProvider.GetCitiesByPostcode(txtPostCode.Text);
                    cmbCity.ItemsSource = CityCollection;
                    cmbCity.IsDropDownOpen = true;
                }



            }
            catch (Exception Ex)
            {
                LogManager.ParseError(Ex, "PostCodeChangedPrac", false);
            }
        }

        /// <summary>
        /// When a real city is picked, copies its postcode (held in the item's Tag) into the
        /// postcode box. Items whose Value is "none" are ignored, and so are items whose Tag
        /// already equals the text.
        /// </summary>
        private void cmbCity_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbCity.SelectedItem != null && (cmbCity.SelectedItem as CustomItem).Value != "none" && txtPostCode.Text != (cmbCity.SelectedItem as CustomItem).Tag)
            {
                // Detached while the text is set, because TextChanged would clear ItemsSource and
                // the selection just made.
                txtPostCode.TextChanged -= txtPostCode_TextChanged;
                txtPostCode.Text = (cmbCity.SelectedItem as CustomItem).Tag;
                txtPostCode.TextChanged += txtPostCode_TextChanged;
            }
        }

        private void btnEditProfil_Click(object sender, RoutedEventArgs e)
        {
            grdEditProfil.Visibility = Visibility.Visible;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            grdEditProfil.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Saves the profile only when first name, last name and mail are all non-empty. Otherwise
        /// it only marks the empty boxes.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (Prac_FirstName.Text.Length > 0 && Prac_LastName.Text.Length > 0 && Prac_MailAddress.Text.Length > 0)
            {
                // No existing record: a new ID is made, and the agency, headquarters and creator
                // are taken from Tools.CurrentPrat.
                if (CurrentPractitioner == null)
                    {
                    CurrentPractitioner = new P7DataCenter.Practitioner();
                    CurrentPractitioner.Prac_ID = Guid.NewGuid().ToString();
                    CurrentPractitioner.Prac_AgencyID = Tools.CurrentPrat.Prac_AgencyID;
                    CurrentPractitioner.Prac_HeadQuarterID = Tools.CurrentPrat.Prac_HeadQuarterID;
                    CurrentPractitioner.Prac_CreatedBy = Tools.CurrentPrat.Prac_ID;
                    CurrentPractitioner.Prac_CreatedDate = DateTime.Now;

                    CurrentPractitioner.Prac_Type = "practitioner";
                }
                else
                {
                    CurrentPractitioner.Prac_UpdatedBy = Tools.CurrentPrat.Prac_ID;
                    CurrentPractitioner.Prac_UpdatedDate = DateTime.Now;
                }

                CurrentPractitioner.Prac_RPPSNumber = Prac_RPPS.Text;
                CurrentPractitioner.Prac_FirstName = Prac_FirstName.Text;
                CurrentPractitioner.Prac_LastName = Prac_LastName.Text;
                // Derived on each save from the two name boxes: first name "A" and last name "B"
                // give "A B".
                CurrentPractitioner.Prac_FullName = CurrentPractitioner.Prac_FirstName + " " + CurrentPractitioner.Prac_LastName;
                CurrentPractitioner.Prac_Language = Tools.CurrentLanguage;

                // With no selection, the previously stored speciality is kept. Title and city
                // below are set to null instead.
                if (Prac_Speciality.SelectedValue != null)
                    CurrentPractitioner.Prac_Speciality = Prac_Speciality.SelectedValue.ToString();
                // Only text other than the placeholder counts as a new password. It is passed
                // through PasswordEncyripter.CalculateMD5Hash, and the result is stored.
                if (Prac_Password.Password != "************")
                    CurrentPractitioner.Prac_Password = PasswordEncyripter.CalculateMD5Hash(Prac_Password.Password);

                CurrentPractitioner.Prac_PostCode = txtPostCode.Text;

                // No selected city clears the stored city ID, even if a postcode was typed.
                if (cmbCity.SelectedValue != null)
                    CurrentPractitioner.Prac_CityID = cmbCity.SelectedValue.ToString();
                else
                    CurrentPractitioner.Prac_CityID = null;

                CurrentPractitioner.Prac_PhoneNumber = Prac_PhoneNumber.Text;
                // Phone and mobile both take the one phone box. LoadPractitioner shows the mobile
                // field in the phone label.
                CurrentPractitioner.Prac_MobileNumber = Prac_PhoneNumber.Text;
                CurrentPractitioner.Prac_MailAddress = Prac_MailAddress.Text;
                CurrentPractitioner.Prac_Address1 = Prac_Address.Text;
                CurrentPractitioner.Prac_IDNumber = Prac_IdentityNumber.Text;

                if (Prac_Title.SelectedValue != null)
                    CurrentPractitioner.Prac_Title = Prac_Title.SelectedValue.ToString();
                else
                    CurrentPractitioner.Prac_Title = null;

                PodosatDataProvider.SavePractitioner(CurrentPractitioner);

                // Listeners run before the form refreshes, while the edit panel is still visible.
                if (Saved != null)
                    Saved.Invoke(this);

                // Reloads labels and fields from the saved object, then hides the edit panel.
                LoadPractitioner();
                grdEditProfil.Visibility = Visibility.Collapsed;

            }
            else
            {

                // The brush is set only on boxes that are empty. Boxes filled since an earlier
                // attempt keep their highlight.
                if (Prac_FirstName.Text.Length == 0)
                    Prac_FirstName.BorderBrush = Tools.BorderActiveBrush;
                if (Prac_MailAddress.Text.Length == 0)
                    Prac_MailAddress.BorderBrush = Tools.BorderActiveBrush;
                if (Prac_LastName.Text.Length == 0)
                    Prac_LastName.BorderBrush = Tools.BorderActiveBrush;
            }
        }

        private void imgSaveSignature_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SaveSignature();
        }

        /// <summary>
        /// Renders the ink canvas to Signature.png in pDir, clears the ink, then shows the saved
        /// file in imgSignature. Any existing file is replaced because the stream uses
        /// FileMode.Create.
        /// </summary>
        private void SaveSignature()
        {
            FileStream fs = new FileStream(Path.Combine(pDir, "Signature.png"), FileMode.Create);
            //Save By RenderTargetBitmap
            RenderTargetBitmap renderT = new RenderTargetBitmap((int)cnvSignature.Width, (int)cnvSignature.Height, 96d, 96d, PixelFormats.Default);
            renderT.Render(cnvSignature);
            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(renderT));
            encoder.Save(fs);

            // Closed before the path is reread below, so the file is complete when it is loaded.
            fs.Close();

            cnvSignature.Strokes.Clear();

            imgSignature.Source = GDIHelper.ImageSourceFromPath(Path.Combine(pDir, "Signature.png"));
        }

        private void imgClearSignature_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            cnvSignature.Strokes.Clear();
        }
        #region Signature

        private void btnEditSignaturePart_Click(object sender, RoutedEventArgs e)
        {
            SignatureEditMode();
        }

        /// <summary>
        /// Switches the signature panel to editing: it shows the ink canvas, the browse button and
        /// the edit buttons, and enables both header-type choices. The HTML editor grid appears
        /// only when cabinet is selected.
        /// </summary>
        private void SignatureEditMode()
        {
            brdSignatureImage.Visibility = Visibility.Collapsed;
            brdSignature.Visibility = Visibility.Visible;
            rbIndividuel.IsEnabled = rbCabinet.IsEnabled = true;
            btnBrowse.Visibility = Visibility.Visible;
            tbEnteteContent.Visibility = Visibility.Collapsed;
            btnEditSignaturePart.Visibility = Visibility.Collapsed;
            spEditSignaturePart.Visibility = Visibility.Visible;
            grdReadonlyCabientContent.Visibility = Visibility.Collapsed;
            if (rbCabinet.Checked)
            {
                grdCabinetContent.Visibility = Visibility.Visible;


            }
            else
            {
                grdCabinetContent.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Switches back to the display layout and locks the choices. In cabinet mode it reloads
        /// the read-only HTML from htmlPath, so the view reflects the file as it is now.
        /// </summary>
        private void SignatureViewMode()
        {
            brdSignatureImage.Visibility = Visibility.Visible;
            btnEditSignaturePart.Visibility = Visibility.Visible;


            brdSignature.Visibility = Visibility.Collapsed;
            rbIndividuel.IsEnabled = rbCabinet.IsEnabled = false;
            btnBrowse.Visibility = Visibility.Collapsed;
            spEditSignaturePart.Visibility = Visibility.Collapsed;
            grdCabinetContent.Visibility = Visibility.Collapsed;

            if (rbCabinet.Checked)
            {
                tbEnteteContent.Visibility = System.Windows.Visibility.Visible;
                grdReadonlyCabientContent.Visibility = System.Windows.Visibility.Visible;
                LoadHtml();

            }
            else
            {
                tbEnteteContent.Visibility = System.Windows.Visibility.Collapsed;
                grdReadonlyCabientContent.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Stores the chosen header type, copies any newly browsed logo, saves any drawn signature,
        /// exports the editor, then returns to view mode.
        /// </summary>
        private void btnSaveSignature_Click(object sender, RoutedEventArgs e)
        {
            // A new ID is made on each save. InsertOrUpdateParameter receives it together with the
            // name "ReportHeaderType" and the profile ID.
            Parameter p = new Parameter()
            {
                Param_AgencyID = Tools.CurrentPrat.Prac_AgencyID,
                Param_CreatedBy = Tools.CurrentPrat.Prac_ID,
                Param_CreatedDate = DateTime.Now,
                Param_ID = Guid.NewGuid().ToString(),
                Param_Name = "ReportHeaderType",
                Param_ProfilID = Tools.CurrentPrat.Prac_ProfilID,
            };

            if (rbIndividuel.Checked)
                p.Param_Value = "individuel";
            else
                p.Param_Value = "cabinet";

            PodosatDataProvider.InsertOrUpdateParameter(p, Tools.CurrentPrat.Prac_ID);

            // An empty path means no logo was browsed in this session, so the current Logo.png
            // stays.
            if (txtLogoPath.Text != "")
            {


                // File.Copy without overwrite throws when the target exists, so the old logo is
                // deleted first.
                if (File.Exists(Path.Combine(pDir, "Logo.png")))
                    File.Delete(Path.Combine(pDir, "Logo.png"));

                File.Copy(txtLogoPath.Text, Path.Combine(pDir, "Logo.png"));
            }

            // With no ink on the canvas, the existing Signature.png is kept rather than replaced
            // by a blank image.
            if (this.cnvSignature.Strokes.Count > 0)
                SaveSignature();


            // Runs before SignatureViewMode, which rereads htmlPath through LoadHtml when cabinet
            // is checked.
            reportEditor.ExportDocument();

            SignatureViewMode();
        }


        private void btnCancelSignature_Click(object sender, RoutedEventArgs e)
        {
            SignatureViewMode();
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The file dialog's result is not checked. A cancelled dialog leaves FileName
                // empty, so the logo path and preview stay as they were.
                System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
                dlg.Filter = "Images|*.png;*.jpg;*.bmp";
                dlg.Multiselect = false;
                dlg.ShowDialog();
                if (!string.IsNullOrEmpty(dlg.FileName))
                {
                    txtLogoPath.Text = dlg.FileName;
                    // Only a preview: the file is copied into pDir when btnSaveSignature_Click
                    // runs.
                    this.imgLogo.Source = GDIHelper.ImageSourceFromPath(dlg.FileName);

                }
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "BrowseLogo", false);
            }
        }

        /// <summary>
        /// Shows the editor grid at once while in edit mode. The choice is stored only when the
        /// signature part is saved.
        /// </summary>
        private void rbCabinet_Click(object sender)
        {
            grdCabinetContent.Visibility = Visibility.Visible;



        }



        /// <summary>
        /// Hides the cabinet editor when individual mode is chosen.
        /// </summary>
        private void rbIndividuel_Click(object sender)
        {
            grdCabinetContent.Visibility = Visibility.Collapsed;



        }

        #endregion

        #region Header and Footer
        private void btnEditHeader_Click(object sender, RoutedEventArgs e)
        {
            EnableHeaderPart();
        }

        private void btnSaveHeader_Click(object sender, RoutedEventArgs e)
        {
            SaveHeaderPart();
            DisableHeaderPart();
        }

        /// <summary>
        /// Relocks the fields, then reloads the four stored texts so unsaved edits are dropped.
        /// </summary>
        private void btnCancelHeader_Click(object sender, RoutedEventArgs e)
        {
            DisableHeaderPart();
            InitHeaderPart();
        }

        private void DisableHeaderPart()
        {
            crbHeaderLeft.ReadOnly = true;
            crbHeaderCenter.ReadOnly = true;
            crbHeaderRight.ReadOnly = true;
            crbHeaderFullRow.ReadOnly = true;
            spHeaderButtons.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void EnableHeaderPart()
        {
            crbHeaderLeft.ReadOnly = false;
            crbHeaderCenter.ReadOnly = false;
            crbHeaderRight.ReadOnly = false;
            crbHeaderFullRow.ReadOnly = false;
            spHeaderButtons.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Each position is read under the current practitioner's ID and a key of the form
        /// "header-" plus left, center, right or entire-line. The same keys are used by
        /// SaveHeaderPart.
        /// </summary>
        private void InitHeaderPart()
        {
            crbHeaderLeft.DocumentContent = PodosatDataProvider.GetTemplateStaticContent(Tools.CurrentPrat.Prac_ID, "header-left");
            crbHeaderCenter.DocumentContent = PodosatDataProvider.GetTemplateStaticContent(Tools.CurrentPrat.Prac_ID, "header-center");
            crbHeaderRight.DocumentContent = PodosatDataProvider.GetTemplateStaticContent(Tools.CurrentPrat.Prac_ID, "header-right");
            crbHeaderFullRow.DocumentContent = PodosatDataProvider.GetTemplateStaticContent(Tools.CurrentPrat.Prac_ID, "header-entire-line");
        }

        /// <summary>
        /// Writes all four positions, whether edited or not.
        /// </summary>
        private void SaveHeaderPart()
        {
            PodosatDataProvider.SaveTemplateStaticContent(Tools.CurrentPrat.Prac_ID, "header-left", crbHeaderLeft.DocumentContent);
            PodosatDataProvider.SaveTemplateStaticContent(Tools.CurrentPrat.Prac_ID, "header-center", crbHeaderCenter.DocumentContent);
            PodosatDataProvider.SaveTemplateStaticContent(Tools.CurrentPrat.Prac_ID, "header-right", crbHeaderRight.DocumentContent);
            PodosatDataProvider.SaveTemplateStaticContent(Tools.CurrentPrat.Prac_ID, "header-entire-line", crbHeaderFullRow.DocumentContent);
        }

        private void btnEditFooter_Click(object sender, RoutedEventArgs e)
        {
            EnableFooterPart();
        }

        private void btnSaveFooter_Click(object sender, RoutedEventArgs e)
        {
            SaveFooterPart();
            DisableFooterPart();
        }

        /// <summary>
        /// Same as the header: stored texts are reloaded and the fields locked, which discards
        /// edits.
        /// </summary>
        private void btnCancelFooter_Click(object sender, RoutedEventArgs e)
        {
            InitFooterPart();
            DisableFooterPart();
        }

        private void DisableFooterPart()
        {
            crbFooterLeft.ReadOnly = true;
            crbFooterCenter.ReadOnly = true;
            crbFooterRight.ReadOnly = true;
            crbFooterFullRow.ReadOnly = true;
            spFooterButtons.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void EnableFooterPart()
        {
            crbFooterLeft.ReadOnly = false;
            crbFooterCenter.ReadOnly = false;
            crbFooterRight.ReadOnly = false;
            crbFooterFullRow.ReadOnly = false;
            spFooterButtons.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Uses the "footer-" keys, which mirror the header keys one for one.
        /// </summary>
        private void InitFooterPart()
        {
            crbFooterLeft.DocumentContent = PodosatDataProvider.GetTemplateStaticContent(Tools.CurrentPrat.Prac_ID, "footer-left");
            crbFooterCenter.DocumentContent = PodosatDataProvider.GetTemplateStaticContent(Tools.CurrentPrat.Prac_ID, "footer-center");
            crbFooterRight.DocumentContent = PodosatDataProvider.GetTemplateStaticContent(Tools.CurrentPrat.Prac_ID, "footer-right");
            crbFooterFullRow.DocumentContent = PodosatDataProvider.GetTemplateStaticContent(Tools.CurrentPrat.Prac_ID, "footer-entire-line");
        }

        private void SaveFooterPart()
        {
            PodosatDataProvider.SaveTemplateStaticContent(Tools.CurrentPrat.Prac_ID, "footer-left", crbFooterLeft.DocumentContent);
            PodosatDataProvider.SaveTemplateStaticContent(Tools.CurrentPrat.Prac_ID, "footer-center", crbFooterCenter.DocumentContent);
            PodosatDataProvider.SaveTemplateStaticContent(Tools.CurrentPrat.Prac_ID, "footer-right", crbFooterRight.DocumentContent);
            PodosatDataProvider.SaveTemplateStaticContent(Tools.CurrentPrat.Prac_ID, "footer-entire-line", crbFooterFullRow.DocumentContent);
        }
        #endregion

    }
}
