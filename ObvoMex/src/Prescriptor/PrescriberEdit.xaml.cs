/*
 * Provides a WPF control that creates a new prescriber record or edits an existing one. The
 * constructor picks the mode from the id it receives: it either loads the record into
 * CurrentPrescriber or hides the delete button. On the first Loaded event, the control fills the
 * speciality, title and country lists and then copies the record into the input fields. The post
 * code box and the city list are kept in step with each other. Save checks the names and the mail
 * address, writes the fields back into CurrentPrescriber, stores the record and raises Saved.
 * Delete stores the record flagged as deleted and also raises Saved, while Cancel only raises
 * Cancelled.
 */
using P7DataCenter;
using PodosatLogManager;
using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace ObvoMex.Prescriptor
{
    /// <summary>
    /// Interaction logic for PrescriberEdit.xaml
    /// </summary>
    public partial class PrescriberEdit : UserControl
    {
        /// <summary>
        /// Raised after a successful save and also after a delete, so a host gets one notification
        /// for both outcomes; the sender is this control.
        /// </summary>
        public delegate void SavedEventHandler(object sender);
        public event SavedEventHandler Saved;

        /// <summary>
        /// Raised only by the cancel button; nothing is saved or reset before it fires.
        /// </summary>
        public delegate void CancelledEventHandler(object sender);
        public event CancelledEventHandler Cancelled;
        /// <summary>
        /// Guards UserControl_Loaded, because WPF raises Loaded again each time the control
        /// re-enters the visual tree, and refilling the lists would overwrite any edits in
        /// progress.
        /// </summary>
        private bool loaded;

        /// <summary>
        /// Stays null in creation mode until the first save creates the record, and btnSave_Click
        /// uses that null to choose between creating and updating.
        /// </summary>
        public P7DataCenter.Prescriber CurrentPrescriber { get; set; }

        /// <summary>
        /// Création du controle d'edition des données d'un prescripteur
        /// </summary>
        /// <param name="id">Guid du prescripteur (vide si création)</param>
        public PrescriberEdit(string id)
        {
            InitializeComponent();
            #region LoadingBasedOnContext
            // A null or empty id means creation mode: CurrentPrescriber stays null and the delete
            // button is hidden, so btnDelete_Click can only run when a record was loaded.
            if (string.IsNullOrEmpty(id))
            {
                //Cas d'une création d'un nouveau prescripteur

                //Aucun chargement de donnée spécifique pour un prescripteur 
                //vide
                this.btnDelete.Visibility = Visibility.Collapsed;
            }
            else
            {
                //Cas d'un édition d'un prescrpteur existant: chargement 
                //du prescripteur
                CurrentPrescriber = P7DataCenter.PodosatDataProvider.GetPrescriberByIDAdmin(id);
            }
            #endregion
        }

        /// <summary>
        /// Chargement des données du prescripteur sélectionné
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (loaded == false)
            {
                //chargement des données des sous controles
                PodosatControls.MultiLanguageHelper.InitialiseUserInterface(Layoutroot, "PrescriptorEdit");

                //Transfomation des speciality, profession et titre du pratitien en une liste déroulante
                PodosatControls.MultiLanguageHelper.FillCombobox(this.Pres_Speciality, "speciality", "", true, false);
                // The family keys "speciality" and "Prac_Title" are the same ones the translation
                // windows below receive for these two lists.
                PodosatControls.MultiLanguageHelper.FillCombobox(this.Pres_Title, "Prac_Title", "", true, false);
                PodosatControls.MultiLanguageHelper.FillCombobox(this.cmbPrescriptorCountry, "Country", PodosatControls.Tools.CurrentPrat.Prac_Country, true, false);

                // The lists are filled before the record is copied in, so the SelectedValue
                // assignments in LoadPractitioner have items to match.
                if (CurrentPrescriber != null)
                {
                    LoadPractitioner();
                }
                loaded = true;
            }
        }

        private void LoadPractitioner()
        {
            // Copies each stored value into its field. Missing profession or title values fall
            // back to the first list entry, and a missing country falls back to the current
            // practitioner's country.
            Pres_FirstName.Text = CurrentPrescriber.Pres_FirstName;
            Pres_LastName.Text = CurrentPrescriber.Pres_LastName;

            if (CurrentPrescriber.Pres_Profession != null) { Pres_Speciality.SelectedValue = CurrentPrescriber.Pres_Profession; } else { Pres_Speciality.SelectedIndex = 0; }
            if (CurrentPrescriber.Pres_Title != null) { Pres_Title.SelectedValue = CurrentPrescriber.Pres_Title; } else { Pres_Title.SelectedIndex = 0; }
            Pres_Adeli.Text = CurrentPrescriber.Pres_ADELI;
            Pres_RPPS.Text = CurrentPrescriber.Pres_RPPS;
            if (CurrentPrescriber.Pres_CountryID != null)
            {
                cmbPrescriptorCountry.SelectedValue = CurrentPrescriber.Pres_CountryID;
            }
            else
            {
                cmbPrescriptorCountry.SelectedValue = PodosatControls.Tools.CurrentPrat.Prac_Country;
            }
            Pres_IdentityNumber.Text = CurrentPrescriber.Pres_IDNumber;
            Pres_MailAddress.Text = CurrentPrescriber.Pres_MailAddress;
            txtPrescriptorPostCode.Text = CurrentPrescriber.Pres_PostCode;
            // The post code is assigned just above, and txtPostCode_TextChanged fills the city
            // list from it. The list stays empty for codes of two characters or fewer, so the
            // stored city is only selected when matching items exist. The drop-down that the post
            // code handler opened is then closed.
            if (cmbPrescriptorCity.Items.Count > 0 && CurrentPrescriber.Pres_CityID != null)
            {
                cmbPrescriptorCity.SelectedValue = CurrentPrescriber.Pres_CityID;
                cmbPrescriptorCity.IsDropDownOpen = false;
            }

            Pres_Address.Text = CurrentPrescriber.Pres_Address1;
            Pres_Mobile.Text = CurrentPrescriber.Pres_SecondPhoneNumber;
            Pres_PhoneNumber.Text = CurrentPrescriber.Pres_PhoneNumber;
        }

        private void txtPostCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // The old list and selection are cleared on every change, so an edited post code
                // never keeps a city from the previous code.
                cmbPrescriptorCity.ItemsSource = null;
                cmbPrescriptorCity.SelectedIndex = -1;

                // Cities are only looked up once the code has at least three characters. For
                // example, "75" leaves the list empty, while "750" triggers a query and opens the
                // drop-down.
                if (txtPrescriptorPostCode.Text.Length > 2)
                {
                    List<P7DataCenter.CustomClasses.CustomItem> lstCity = P7DataCenter.PodosatDataProvider.GetCitiesByPostcode(txtPrescriptorPostCode.Text);
                    cmbPrescriptorCity.ItemsSource = lstCity;
                    cmbPrescriptorCity.IsDropDownOpen = true;
                }
            }
            catch (Exception ex)
            {
                // A failed lookup is logged and the list stays empty, so typing is never
                // interrupted by an exception.
                LogManager.ParseError(ex, "PostCodeChangedPres", false);
            }
        }

        private void cmbCity_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbPrescriptorCity.SelectedItem != null)
            {
                // Items whose Value is "none" are skipped, so the post code is left unchanged for
                // them.
                if ((cmbPrescriptorCity.SelectedItem as P7DataCenter.CustomClasses.CustomItem).Value != "none")
                {
                    if (txtPrescriptorPostCode.Text != (cmbPrescriptorCity.SelectedItem as P7DataCenter.CustomClasses.CustomItem).Tag)
                    {
                        // The handler is detached while the city's post code (its Tag) is written
                        // back. Otherwise the TextChanged handler would clear the city list and
                        // the selection the user just made.
                        this.txtPrescriptorPostCode.TextChanged -= new TextChangedEventHandler(txtPostCode_TextChanged);
                        txtPrescriptorPostCode.Text = (cmbPrescriptorCity.SelectedItem as P7DataCenter.CustomClasses.CustomItem).Tag;
                        this.txtPrescriptorPostCode.TextChanged += new TextChangedEventHandler(txtPostCode_TextChanged);
                    }
                }
            }
        }

        /// <summary>
        /// Sauvegarde du prescripteur
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            #region Check
            // Borders are reset first, so only fields that fail this attempt end up highlighted.
            Pres_FirstName.BorderBrush = PodosatControls.Tools.ControlBorderBrush;
            Pres_LastName.BorderBrush = Pres_MailAddress.BorderBrush = PodosatControls.Tools.ControlBorderBrush;
            // First and last names are required. The mail address is optional, but when present it
            // must be accepted by the MailAddress constructor.
            if ((Pres_FirstName.Text.Length > 0) && (Pres_LastName.Text.Length > 0))
            {
                if (Pres_MailAddress.Text.Length > 0)
                {
                    try
                    {
                        MailAddress varMail = new MailAddress(Pres_MailAddress.Text);
                    }
                    catch (Exception)
                    {
                        Pres_MailAddress.BorderBrush = PodosatControls.Tools.BorderActiveBrush;
                        LogManager.TorravexMessageBox(P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(PodosatControls.Tools.CurrentLanguage, "messages", "wrong-mail-format"), PodosatControls.Tools.ProductName, false);
                        // An invalid mail address stops the save entirely, and no field is written
                        // to the record.
                        return;
                    }
                }
                #endregion

                #region Création ou édité
                if (CurrentPrescriber == null)
                {
                    CurrentPrescriber = new P7DataCenter.Prescriber();
                    // A new record gets a fresh GUID string as its id, plus the current
                    // practitioner's agency and creator stamp.
                    CurrentPrescriber.Pres_ID = Guid.NewGuid().ToString();
                    CurrentPrescriber.Pres_AgencyID = PodosatControls.Tools.CurrentPrat.Prac_AgencyID;
                    CurrentPrescriber.Pres_CreatedBy = PodosatControls.Tools.CurrentPrat.Prac_ID;
                    CurrentPrescriber.Pres_CreatedDate = DateTime.Now;
                }
                else
                {
                    //Edition du prescripteur,
                    CurrentPrescriber.Pres_UpdatedBy = PodosatControls.Tools.CurrentPrat.Prac_ID;
                    CurrentPrescriber.Pres_UpdatedDate = DateTime.Now;
                }
                CurrentPrescriber.Pres_FirstName = Pres_FirstName.Text;
                CurrentPrescriber.Pres_LastName = Pres_LastName.Text;
                CurrentPrescriber.Pres_ADELI = Pres_Adeli.Text;
                CurrentPrescriber.Pres_RPPS = Pres_RPPS.Text;
                // Built from the two name fields with a single space, for example "Jean" and
                // "Martin" give "Jean Martin".
                CurrentPrescriber.Pres_FullName = CurrentPrescriber.Pres_FirstName + " " + CurrentPrescriber.Pres_LastName;

				// With no selection, the stored profession is kept as it is.
				if (Pres_Speciality.SelectedValue != null)
                    CurrentPrescriber.Pres_Profession = Pres_Speciality.SelectedValue.ToString();

                // With no selection, the stored country is kept as it is.
                if (cmbPrescriptorCountry.SelectedValue != null)
                {
                    CurrentPrescriber.Pres_CountryID = cmbPrescriptorCountry.SelectedValue.ToString();
                }

				CurrentPrescriber.Pres_PostCode = txtPrescriptorPostCode.Text;
				// Unlike profession and country, an empty city selection clears the stored city
				// instead of keeping it.
				if (cmbPrescriptorCity.SelectedValue != null)
					CurrentPrescriber.Pres_CityID = cmbPrescriptorCity.SelectedValue.ToString();
				else
					CurrentPrescriber.Pres_CityID = null;

				CurrentPrescriber.Pres_PhoneNumber = Pres_PhoneNumber.Text;
				CurrentPrescriber.Pres_SecondPhoneNumber = Pres_Mobile.Text;

				CurrentPrescriber.Pres_MailAddress = Pres_MailAddress.Text;

				CurrentPrescriber.Pres_Address1 = Pres_Address.Text;
				CurrentPrescriber.Pres_IDNumber = Pres_IdentityNumber.Text;

				// With no title selected, the title already held by the record is kept.
				if (Pres_Title.SelectedValue != null)
					CurrentPrescriber.Pres_Title = Pres_Title.SelectedValue.ToString();


				//Sauvegarde du prescripteur
				P7DataCenter.PodosatDataProvider.SavePrescriber(CurrentPrescriber);

                #region Réinialisation de l'écran
                // Saved is raised only after SavePrescriber returns.
                if (Saved != null)
                {
                    Saved(this);
                }
                #endregion
            }
            else
            {
                // In the failed-validation path, the mail format is checked only to colour its
                // border. No message is shown and nothing is saved.
                if (Pres_MailAddress.Text.Length > 0)
                {
                    try
                    {
                        MailAddress varMail = new MailAddress(Pres_MailAddress.Text);
                        Pres_MailAddress.BorderBrush = PodosatControls.Tools.ControlBorderBrush;
                    }
                    catch (Exception)
                    {
                        Pres_MailAddress.BorderBrush = PodosatControls.Tools.BorderActiveBrush;
                    }
                }

                if (Pres_FirstName.Text.Length == 0) Pres_FirstName.BorderBrush = PodosatControls.Tools.BorderActiveBrush;
                if (Pres_LastName.Text.Length == 0) Pres_LastName.BorderBrush = PodosatControls.Tools.BorderActiveBrush;
            }
            #endregion
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            #region Annulation
            // No field is reset here; any cleanup is left to the Cancelled subscribers.
            if (Cancelled != null)
            {
                Cancelled(this);
            }
            #endregion
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            #region Delete
            // The record is only changed after the user answers Yes to the confirmation box.
            if (PodosatLogManager.LogManager.TorravexMessageBox(PodosatControls.Tools.DeleteItemMessage, "Cadélio", true) == MessageBoxResult.Yes)
            {
                CurrentPrescriber.Pres_UpdatedBy = PodosatControls.Tools.CurrentPrat.Prac_ID;
                // The delete sets Pres_Deleted and saves through the same SavePrescriber call
                // rather than removing the record.
                CurrentPrescriber.Pres_Deleted = true;
                CurrentPrescriber.Pres_UpdatedDate = DateTime.Now;
                P7DataCenter.PodosatDataProvider.SavePrescriber(CurrentPrescriber);

                if (Saved != null)
                {
                    Saved(this);
                }
            }
            #endregion
        }

        private void imgSpeciality_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Opens the translation window modally for the "speciality" family, passing the
            // speciality list; the call blocks until that window closes.
            var wnd_AddTranslation = new wndTranslation("speciality", Pres_Speciality);
            wnd_AddTranslation.ShowDialog();
        }

        private void imgTitle_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Opens the translation window modally for the "Prac_Title" family, passing the title
            // list; the call blocks until that window closes.
            var wnd_AddTranslation = new wndTranslation("Prac_Title", Pres_Title);
            wnd_AddTranslation.ShowDialog();
        }
    }
}
