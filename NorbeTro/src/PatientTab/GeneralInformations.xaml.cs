/*
 * Shows and edits the current patient's identity, linked practitioner, pathologies, address,
 * contact and insurance details, and saves each edit at once. On load it fills the lookup combo
 * boxes, copies the patient into the controls, attaches most change handlers, and then applies the
 * practitioner profile's field rights. Most handlers end in UpdatePatient, which reloads the
 * patient record, copies every field from the controls and saves the whole record. Pathology combo
 * boxes are saved separately through UpdatePathologies. The city can be found from the post code
 * or, after a 500 ms pause in typing, from the typed city name; the timer callback is marshalled
 * back to the UI dispatcher.
 */
using P7DataCenter;
using P7DataCenter.CustomClasses;
using PodosatControls;
using System;
using System.Timers;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using PodosatLogManager;

namespace NorbeTro.PatientTab
{
    public partial class GeneralInformations : UserControl
    {
        /// <summary>
        /// Chooses which lookup the timer callback runs; while false it searches cities by the text
        /// typed into cmbCity.
        /// </summary>
        private bool searchFromPostCode = false;
        /// <summary>
        /// Read only by LoadPatient to fill the controls; UpdatePatient fetches a fresh copy of the
        /// record before saving.
        /// </summary>
        public Patient CurrentPatient { get; set; }
        /// <summary>
        /// Debounce timer for the city name search; System.Timers.Timer raises Elapsed on a
        /// thread-pool thread, not on the UI thread.
        /// </summary>
        private Timer tmrSearch = new Timer(500);
        /// <summary>
        /// Phone text captured on PreviewKeyDown, before the key changes it, and restored when the
        /// new text holds a character that is not allowed.
        /// </summary>
        private string lastModifiedPhone = "";
        /// <summary>
        /// Each entry is a one-character string compared against every character of a phone field.
        /// </summary>
        private string[] allowedChars = new string[] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "0", "(", ")", " ", "-", "+" };
        /// <summary>
        /// Name characters that are accepted after accent removal: only uppercase A–Z, apostrophe,
        /// hyphen and the four listed letters, so lowercase letters, digits or a space make the
        /// field revert.
        /// </summary>
        private string[] allowedNameChars = new string[] { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z", "\'", "-", "é", "à", "è", "ç" };
        private string lastModifiedNameField = "";

        /// <summary>
        /// Tools.CurrentPatient must already be set, because the record is loaded by its ID here;
        /// the timer is hooked up here but only started by cmbCity_KeyUp.
        /// </summary>
        public GeneralInformations()
        {
            InitializeComponent();
            CurrentPatient = PodosatDataProvider.GetPatientByID(Tools.CurrentPatient.Pati_ID);
            tmrSearch.Elapsed += TmrSearch_Elapsed;
        }

        private void imgNewPathologie_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            PodosatControls.SecondaryControls.Patient.PathologieCombobox cmb = new PodosatControls.SecondaryControls.Patient.PathologieCombobox(false);
            cmb.SelectionChanged += CmbPath_SelectionChanged;
            cmb.Removed += CmbPath_Removed;
            // Inserting at Count - 1 keeps the panel's current last child in last place.
            wpPathologies.Children.Insert(wpPathologies.Children.Count - 1, cmb);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // If an appointment is open and its consultation is locked by anyone, the form is made
            // read-only before it is filled.
            if(Tools.CurrentAppointment != null && !string.IsNullOrEmpty(PodosatDataProvider.LockedBy(Tools.CurrentPrat.Prac_ID, "consultation", Tools.CurrentAppointment.Appo_ID, Tools.CurrentLanguage)))
            {
                MakeReadonly();
            }

            MultiLanguageHelper.InitialiseUserInterface(Layoutroot, "PatientEdit");

            // The combo boxes must be filled before LoadPatient, which selects items by matching
            // their codes against the patient.
            MultiLanguageHelper.FillCombobox(cmbGender, "Pati_Gender", "", true, false);
            MultiLanguageHelper.FillCombobox(cmbTitle, "Pati_Title", "", true, false);
            MultiLanguageHelper.FillCombobox(cmbCountry, "Country", Tools.CurrentPrat.Prac_Country, true, false);

            List<CustomItem> practitioners = PodosatDataProvider.GetPractitioners(Tools.CurrentPrat.Prac_AgencyID, Tools.CurrentLanguage);

            cmbLinkedPractitioner.ItemsSource = practitioners;
            // Index 0 is the default, and UpdatePatient treats index 0 as no linked practitioner.
            cmbLinkedPractitioner.SelectedIndex = 0;

            LoadPatient();

            //Ajout du foyer
            grdFoyer.Children.Clear();
            grdFoyer.Children.Add(new ucFoyar(false));

            #region Events
            txtInsuranceFirstName.TextChanged += TextBox_TextChanged;
            txtInsuranceLastName.TextChanged += TextBox_TextChanged;
            txtSecurityNumber.TextChanged += TextBox_TextChanged;
            txtAddress.TextChanged += TextBox_TextChanged;
            dtBirthDate.SelectedDateChanged += DtBirthDate_SelectedDateChanged;
            cmbGender.SelectionChanged += Cmb_SelectionChanged;
            cmbTitle.SelectionChanged += Cmb_SelectionChanged;
            cmbCity.SelectionChanged += Cmb_SelectionChanged;
            cmbCountry.SelectionChanged += Cmb_SelectionChanged;
            cmbGender.SelectionChanged += Cmb_SelectionChanged;
            // The three name fields go through accent removal and the character filter in
            // TxtWithoutAccent_TextChanged before any save.
            txtBirthName.TextChanged += TxtWithoutAccent_TextChanged;
            Pati_FirstName.TextChanged += TxtWithoutAccent_TextChanged;
            Pati_LastName.TextChanged += TxtWithoutAccent_TextChanged;

            //Positionnement des events après première population des champs
            cmbLinkedPractitioner.SelectionChanged += CmbLinkedPractitioner_SelectionChanged;
            // Runs after MakeReadonly and LoadPatient, so profile rights can further hide or
            // disable controls that are already filled.
            LoadProfilRights();
            #endregion
        }

        private void CmbLinkedPractitioner_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdatePatient();
        }

        /// <summary>
        /// Text boxes become read-only, while combo boxes and the pathology panel are disabled; the
        /// first name, last name and birth date controls are left as they are.
        /// </summary>
        private void MakeReadonly()
        {
            txtBirthName.IsReadOnly = true;
            cmbTitle.IsEnabled = false;
            cmbTitle.IsEditable = true;
            wpPathologies.IsEnabled = false;
            cmbLinkedPractitioner.IsEnabled = false;
            cmbLinkedPractitioner.IsEditable = true;
            imgNewPathologie.Visibility = Visibility.Collapsed;

            txtAddress.IsReadOnly = true;
            txtPostCode.IsReadOnly = true;
            txtMail.IsReadOnly = true;
            txtPhone.IsReadOnly = true;
            txtMobile.IsReadOnly = true;
            txtPhonePro.IsReadOnly = true;
            cmbCity.IsEditable = true;
            cmbCity.IsEnabled = false;
            cmbCountry.IsEditable = true;
            cmbCountry.IsEnabled = false;
            txtInsuranceFirstName.IsReadOnly = true;
            txtInsuranceLastName.IsReadOnly = true;
            txtSecurityNumber.IsReadOnly = true;
        }

        /// <summary>
        /// Only the direct children of the three grids are checked, because CheckFieldRights does
        /// not walk into nested panels.
        /// </summary>
        private void LoadProfilRights()
        {
            List<ProfilFieldConfiguration> rights = PodosatDataProvider.GetProfilRights(Tools.CurrentPrat.Prac_ProfilID);

            foreach(object item in grdBasicInfos.Children)
            {
                CheckFieldRights(item, rights);
            }
            
            foreach (object item in grdInsurance.Children)
            {
                CheckFieldRights(item, rights);
            }
            foreach (object item in grdFollowing.Children)
            {
                CheckFieldRights(item, rights);
            }

            // Post code and city are kept locked together: if either one ends up disabled, the
            // other is disabled too.
            if (!txtPostCode.IsEnabled)
            {
                cmbCity.IsEnabled = false;
            }
            else
            {
                if (!cmbCity.IsEnabled)
                {
                    txtPostCode.IsEnabled = false;
                }
            }



        }

        /// <summary>
        /// Matches a control by its Name against Conf_FieldName, using the first match. The cases
        /// are checked in order: hidden wins over read-only, and read-only wins over required.
        /// Children that are not Controls, and Controls with no matching entry, are left as they
        /// are.
        /// </summary>
        private void CheckFieldRights(object item, List<ProfilFieldConfiguration> rights)
        {
            if (item is Control == true)
            {
                Control ctrl = (Control)item;
                ProfilFieldConfiguration confProfilField = rights.Where(ro => ro.Conf_FieldName == ctrl.Name).FirstOrDefault();

                if (confProfilField != null)
                {
                    if (confProfilField.Conf_View == false)
                    {
                        ctrl.Visibility = Visibility.Collapsed;
                    }
                    else if (confProfilField.Conf_Edit == false)
                    {
                        ctrl.IsEnabled = false;
                    }
                    else if (confProfilField.Conf_Required == true)
                    {
                        // For example, a Uid of "Phone" becomes "Phone *".
                        ctrl.Uid = ctrl.Uid  + " *";

                        if (ctrl is ComboBox == true)
                        {
                            ((ComboBox)ctrl).IsEditable = true;
                        }
                    }
                }
            }
        }

        #region Chargement Initial des données
        private void Cmb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdatePatient();
        }

        private void DtBirthDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared date does not trigger a save, so the stored birth date stays unchanged.
            if (dtBirthDate.SelectedDate != null)
            {
                UpdatePatient();
            }
        }

        /// <summary>
        /// Each combo box is selected by matching its items against the stored codes; if nothing
        /// matches, the combo box keeps no selection.
        /// </summary>
        private void LoadPatient()
        {
            Pati_FirstName.Text = CurrentPatient.Pati_FirstName;
            Pati_LastName.Text = CurrentPatient.Pati_LastName;
            txtBirthName.Text = CurrentPatient.Pati_BirthName;
            dtBirthDate.SelectedDate = CurrentPatient.Pati_BirthDate;

            foreach (CaptionVM item in cmbGender.Items)
            {
                if (item.Code == CurrentPatient.Pati_Gender)
                {
                    cmbGender.SelectedItem = item;
                    break;
                }
            }
            foreach (CaptionVM item in cmbTitle.Items)
            {
                if (item.Code == CurrentPatient.Pati_Title)
                {
                    cmbTitle.SelectedItem = item;
                    break;
                }
            }
            if (!string.IsNullOrEmpty(CurrentPatient.Pati_PracticionerID))
            {
                cmbLinkedPractitioner.SelectedValue = CurrentPatient.Pati_PracticionerID;
            }

            txtAddress.Text = CurrentPatient.Pati_Address;
            txtPostCode.Text = CurrentPatient.Pati_PostCode;
            // This loop can only find the city if cmbCity already holds items at this point, for
            // example from a post code lookup raised by setting txtPostCode.Text just above.
            foreach (CustomItem item in cmbCity.Items)
            {
                if (item.Value == CurrentPatient.Pati_CityID)
                {
                    cmbCity.SelectedItem = item;
                    break;
                }
            }
            // txtPostCode_TextChanged opens the drop-down when it fills the city list, so it is
            // closed here once loading is done.
            cmbCity.IsDropDownOpen = false;
            txtPhone.Text = CurrentPatient.Pati_PhoneNumber;
            txtMobile.Text = CurrentPatient.Pati_MobileNumber;
            txtPhonePro.Text = CurrentPatient.Pati_OfficeNumber;
            foreach (CaptionVM item in cmbCountry.Items)
            {
                if (item.Code == CurrentPatient.Pati_CountryCode)
                {
                    cmbCountry.SelectedItem = item;
                    break;
                }
            }
            txtMail.Text = CurrentPatient.Pati_MailAddress;
            txtInsuranceFirstName.Text = CurrentPatient.Pati_FirstNameIfDiff;
            txtInsuranceLastName.Text = CurrentPatient.Pati_LastNameIfDiff;
            txtSecurityNumber.Text = CurrentPatient.Pati_SecurityNumber;

            List<Pathology> pathologies = PodosatDataProvider.GetPathologiesOfPatient(CurrentPatient.Pati_ID);
            // Each pathology is inserted at index 0, so the combo boxes appear in the reverse
            // order of the returned list. With no pathologies, a single empty combo box is added,
            // built with the constructor flag set to true.
            if (pathologies.Count > 0)
            {
                foreach (Pathology item in pathologies)
                {
                    PodosatControls.SecondaryControls.Patient.PathologieCombobox cmb = new PodosatControls.SecondaryControls.Patient.PathologieCombobox(false);
                    cmb.Path_ID = item.Path_ID;
                    cmb.Removed += CmbPath_Removed;
                    cmb.SelectionChanged += CmbPath_SelectionChanged;
                    wpPathologies.Children.Insert(0, cmb);
                }
            }
            else
            {
                PodosatControls.SecondaryControls.Patient.PathologieCombobox cmb = new PodosatControls.SecondaryControls.Patient.PathologieCombobox(true);
                cmb.SelectionChanged += CmbPath_SelectionChanged;
                cmb.Removed += CmbPath_Removed;
                wpPathologies.Children.Insert(0, cmb);
            }
        }

        private void CmbPath_SelectionChanged(object sender, object newValue)
        {
            UpdatePathologies();
        }

        /// <summary>
        /// Collects the Path_ID of every pathology combo box that has one and sends the full list
        /// on each change; combo boxes with nothing selected are skipped, and duplicate IDs are
        /// sent as they are.
        /// </summary>
        private void UpdatePathologies()
        {
            List<string> lstPathologiesID = new List<string>();
            foreach (Object cmb in wpPathologies.Children)
            {
                if (cmb is PodosatControls.SecondaryControls.Patient.PathologieCombobox && !string.IsNullOrEmpty((cmb as PodosatControls.SecondaryControls.Patient.PathologieCombobox).Path_ID))
                {
                    lstPathologiesID.Add((cmb as PodosatControls.SecondaryControls.Patient.PathologieCombobox).Path_ID);
                }
            }
            PodosatDataProvider.AssociatePathologies(Tools.CurrentPatient.Pati_ID, lstPathologiesID);
        }

        private void CmbPath_Removed(object sender)
        {
            UpdatePathologies();
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdatePatient();
        }

        /// <summary>
        /// Reloads the record before copying the form into it, so fields this form does not show
        /// keep their stored values, while every field shown here is overwritten.
        /// </summary>
        private void UpdatePatient()
        {

            Patient patient = PodosatDataProvider.GetPatientByID(Tools.CurrentPatient.Pati_ID);
            patient.Pati_UpdatedBy = Tools.CurrentPrat.Prac_ID;
            patient.Pati_UpdatedDate = DateTime.Now;
            // Both sent markers are cleared on every save.
            patient.Pati_SentToFreeStep = null;
            patient.Pati_SentToSigmaRS = null;

            // The SelectedIndex check further down overwrites this result, so only that check
            // decides the stored practitioner.
            if (cmbLinkedPractitioner.SelectedItem != null && cmbLinkedPractitioner.SelectedValue.ToString() != "none")
            {
                patient.Pati_PracticionerID = cmbLinkedPractitioner.SelectedValue.ToString();
            }
            else
            {
                patient.Pati_PracticionerID = null;
            }
            patient.Pati_LastName = Pati_LastName.Text;
            patient.Pati_BirthName = txtBirthName.Text;
            patient.Pati_FirstName = Pati_FirstName.Text;
            // For example, "JEAN" and "DUPONT" give "JEAN DUPONT"; an empty first name leaves a
            // leading space.
            patient.Pati_FullName = Pati_FirstName.Text + " " + Pati_LastName.Text;
            // A missing birth date, gender or title keeps the stored value, whereas a missing city
            // or country below sets the field to null.
            if (dtBirthDate.SelectedDate != null)
            {
                patient.Pati_BirthDate = (DateTime)dtBirthDate.SelectedDate;
            }
            if (cmbGender.SelectedItem != null)
            {
                patient.Pati_Gender = ((CaptionVM)cmbGender.SelectedItem).Code;
            }
            if (cmbTitle.SelectedItem != null)
            {
                patient.Pati_Title = ((CaptionVM)cmbTitle.SelectedItem).Code;
            }
            if (cmbLinkedPractitioner.SelectedIndex > 0)
            {
                patient.Pati_PracticionerID = ((CustomItem)cmbLinkedPractitioner.SelectedItem).Value;
            }
            else
            {
                patient.Pati_PracticionerID = null;
            }
            patient.Pati_Address = txtAddress.Text;
            patient.Pati_PostCode = txtPostCode.Text;
            if (cmbCity.SelectedItem != null)
            {
                patient.Pati_CityID = ((CustomItem)cmbCity.SelectedItem).Value;
            }
            else
            {
                patient.Pati_CityID = null;
            }
            patient.Pati_PhoneNumber = txtPhone.Text;
            patient.Pati_MobileNumber = txtMobile.Text;
            patient.Pati_OfficeNumber = txtPhonePro.Text;
            patient.Pati_FirstNameIfDiff = txtInsuranceFirstName.Text;
            patient.Pati_LastNameIfDiff = txtInsuranceLastName.Text;
            patient.Pati_SecurityNumber = txtSecurityNumber.Text;

            if (cmbCountry.SelectedItem != null)
            {
                patient.Pati_CountryCode = ((CaptionVM)cmbCountry.SelectedItem).Code;
            }
            else
            {
                patient.Pati_CountryCode = null;
            }
            
            patient.Pati_MailAddress = txtMail.Text;
            PodosatDataProvider.SavePatient(patient, Tools.CurrentLanguage);
        }



        /// <summary>
        /// Every edit clears the city list and its selection. After load, that selection change
        /// runs Cmb_SelectionChanged, which saves the new post code with no city. A lookup needs
        /// more than two characters: "75" does none, "750" does one. Errors are logged rather than
        /// raised.
        /// </summary>
        private void txtPostCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                cmbCity.ItemsSource = null;
                cmbCity.SelectedIndex = -1;

                if (txtPostCode.Text.Length > 2)
                {
                    List<CustomItem> cityList = PodosatDataProvider.GetCitiesByPostcode(txtPostCode.Text);
                    cmbCity.ItemsSource = cityList;
                    cmbCity.IsDropDownOpen = true;
                }
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "PostCodeChanged");
            }
        }

        /// <summary>
        /// Every key release restarts the timer, so a search runs once, 500 ms after the last key,
        /// and only when the text is longer than two characters.
        /// </summary>
        private void cmbCity_KeyUp(object sender, KeyEventArgs e)
        {
            tmrSearch.Stop();
            if (cmbCity.Text.Length > 2)
            {
                tmrSearch.Start();
            }
        }

        private void TmrSearch_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stopped first so it fires only once. The work is sent to the dispatcher because the
            // controls may only be touched on the UI thread.
            tmrSearch.Stop();
            this.Dispatcher.BeginInvoke((Action)(() => {
                List<CustomItem> cityList;
                if (searchFromPostCode == true)
                {
                    cityList = PodosatDataProvider.GetCitiesByPostcode(txtPostCode.Text);
                }
                else
                {
                    cityList = PodosatDataProvider.GetCitiesByName(cmbCity.Text);
                }
                
                // Setting the source to null first forces the combo box to rebind even when a list
                // is already shown.
                cmbCity.ItemsSource = null;
                cmbCity.ItemsSource = cityList;
                cmbCity.IsDropDownOpen = true;
                cmbCity.Focus();
            }));
        }

        private void cmbCity_DropDownClosed(object sender, EventArgs e)
        {
            // When a real city (value other than "none") is picked whose post code in Tag differs
            // from the field, the post code is copied in. The handler is detached meanwhile so it
            // does not clear the city list and the selection just made.
            if (cmbCity.SelectedItem != null && (cmbCity.SelectedItem as CustomItem).Value != "none" && txtPostCode.Text != (cmbCity.SelectedItem as CustomItem).Tag)
            {
                txtPostCode.TextChanged -= txtPostCode_TextChanged;
                txtPostCode.Text = (cmbCity.SelectedItem as CustomItem).Tag;
                txtPostCode.TextChanged += txtPostCode_TextChanged;
            }
            // The closed combo box shows Display, and the open drop-down shows CombinedValue (set
            // in cmbCity_DropDownOpened).
            cmbCity.DisplayMemberPath = "Display";
        }

        private void cmbCity_DropDownOpened(object sender, EventArgs e)
        {
            cmbCity.DisplayMemberPath = "CombinedValue";
        }

        private void txtMail_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Colour and Tag are reset first, so an address that becomes valid again loses its
                // error mark.
                txtMail.Foreground = txtMobile.Foreground;
                txtMail.Tag = "ok";

                if (txtMail.Text.Length > 0)
                {
                    // The MailAddress constructor throws on a malformed address, which sends
                    // control to the catch block and skips the save. An empty field is saved
                    // without a check.
                    System.Net.Mail.MailAddress mailCheck = new System.Net.Mail.MailAddress(txtMail.Text);
                }
                UpdatePatient();
            }
            catch (Exception)
            {
                // Any exception thrown by UpdatePatient above also lands here and marks the field
                // red.
                txtMail.Tag = "error";
                txtMail.Foreground = new SolidColorBrush(Colors.Red);
            }
        }
        #endregion

        #region Events de saisie
        private void txtPhoneFormat_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // PreviewKeyDown fires before the text changes, so this holds the last text before the
            // keystroke.
            lastModifiedPhone = (sender as TextBox).Text;
        }

        /// <summary>
        /// For example, "01 23-45" passes and is saved; typing a letter reverts to the text
        /// captured before that key. The handler is detached while restoring, so the restore does
        /// not run this check again.
        /// </summary>
        private void txtPhone_TextChanged(object sender, TextChangedEventArgs e)
        {
            bool containsUnauthorizedchar = false;

            string newTxt = (sender as TextBox).Text;

            for(int i = 0; i < newTxt.Length; i++)
            {
                char c = newTxt[i];
                if(allowedChars.Contains(c.ToString()) == false)
                {
                    containsUnauthorizedchar = true;
                    break;
                }
            }

            if(containsUnauthorizedchar == true)
            {
                (sender as TextBox).TextChanged -= txtPhone_TextChanged;
                (sender as TextBox).Text = lastModifiedPhone;
                (sender as TextBox).CaretIndex = (sender as TextBox).Text.Length;
                (sender as TextBox).TextChanged += txtPhone_TextChanged;
            }
            else
            {
                UpdatePatient();
            }
        }

        /// <summary>
        /// The handler stays detached for the whole body, because it rewrites Text itself: first
        /// with accents removed, then, if a character is not allowed, with the text captured before
        /// the keystroke. Only text that passes the check is saved, and the caret is moved to the
        /// end each time.
        /// </summary>
        private void TxtWithoutAccent_TextChanged(object sender, TextChangedEventArgs e)
        {
            (sender as TextBox).TextChanged -= TxtWithoutAccent_TextChanged;

            (sender as TextBox).Text = Tools.RemoveAccents((sender as TextBox).Text);
            (sender as TextBox).CaretIndex = (sender as TextBox).Text.Length;
            
            bool containsUnauthorizedchar = false;

            string newTxt = (sender as TextBox).Text;

            for (int i = 0; i < newTxt.Length; i++)
            {
                char c = newTxt[i];
                if (allowedNameChars.Contains(c.ToString()) == false)
                {
                    containsUnauthorizedchar = true;
                    break;
                }
            }

            if (containsUnauthorizedchar == true)
            {
                (sender as TextBox).Text = lastModifiedNameField;
                (sender as TextBox).CaretIndex = (sender as TextBox).Text.Length;
            }
            else
            {
                UpdatePatient();
            }

            (sender as TextBox).TextChanged += TxtWithoutAccent_TextChanged;
        }

        private void TxtWithoutAccent_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // One field is shared by all three name boxes and holds whichever box last received a
            // key.
            lastModifiedNameField = (sender as TextBox).Text;
        }

        /// <summary>
        /// Keeps only the digits and acts once there are at least eight. For example, "25.12.1980"
        /// gives "25121980", then "25/12/1980", and any digits after the eighth are dropped.
        /// DateTime.Parse uses the current culture, so the day and month order follows it. Text
        /// that cannot be parsed is cleared.
        /// </summary>
        private void SetDateFormat(object sender, KeyEventArgs e)
        {
            DatePicker dt = (DatePicker)sender;
            string formatted = new string(dt.Text.Where(c => char.IsDigit(c)).ToArray());
            if (formatted.Length >= 8)
            {
                formatted = formatted.Substring(0, 8);
                string finalDate = formatted.Insert(2, "/").Insert(5, "/");
                try
                {
                    dt.Text = "";
                    dt.SelectedDate = DateTime.Parse(finalDate);
                }
                catch (Exception)
                {

                    dt.Text = "";
                }
            }
        }


        #endregion

        private void imgCityPlus_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The country comes from the practitioner if set, otherwise from the selected country,
            // and otherwise defaults to "FR". The city dialog opens as a modal window with the
            // current post code.
            string country = Tools.CurrentPrat.Prac_Country;

            if(string.IsNullOrEmpty(country) && cmbCountry.SelectedValue != null)
            {
                country = cmbCountry.SelectedValue.ToString();
            }

            if (string.IsNullOrEmpty(country))
            {
                country = "FR";
            }

            Window cc = new CityCreator(txtPostCode.Text, country);
            cc.Closed += Cc_Closed;
            cc.ShowDialog();
        }

        private void Cc_Closed(object sender, EventArgs e)
        {
            if((sender as Window).DialogResult == true)
            {
                // Clearing first makes the next assignment always count as a change, so
                // TextChanged fires and the post code lookup can refill cmbCity before the new
                // city is selected.
                txtPostCode.Text = "";
                City city = (sender as CityCreator).City;
                txtPostCode.Text = city.City_PostCode;
                cmbCity.SelectedValue = city.City_ID;
                cmbCity.IsDropDownOpen = false;
            }
        }
    }
}
