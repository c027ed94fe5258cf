/*
 * Provides a form for creating, editing and soft-deleting a practitioner record through
 * PodosatDataProvider, and reports the outcome to its host through the Saved and Cancelled events.
 * The constructor loads an existing record when given an id. The first Loaded event fills the
 * translated combo boxes and then copies that record into the controls. Typing a postcode reloads
 * the city list, and picking a city writes its postcode back into the box. Saving checks the
 * required fields, copies the controls back onto CurrentPractitioner (creating it first when
 * absent), persists it and raises Saved.
 */
using P7DataCenter;
using P7DataCenter.CustomClasses;
using P7DataCenter.Helpers;
using P7DataCenter.Models;
using PodosatControls;
using PodosatLogManager;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ObvoMex.Practitioner
{
    public partial class PractitionerEdit : UserControl
    {
        /// <summary>
        /// Set after the first Loaded pass, because WPF can raise Loaded again whenever the control
        /// re-enters the visual tree; without it the lists would be refilled and the user's edits
        /// overwritten by LoadPractitioner.
        /// </summary>
        private bool loaded;
        public delegate void SavedEventHandler(object sender);

        /// <summary>
        /// Raised after a successful save and also after a confirmed delete, so the host reacts to
        /// both the same way.
        /// </summary>
        public event SavedEventHandler Saved;

        public delegate void CancelledEventHandler(object sender);

        public event CancelledEventHandler Cancelled;

        /// <summary>
        /// Null for a new practitioner until btnSave_Click creates one; when non-null it is the
        /// object that save and delete modify and persist.
        /// </summary>
        public P7DataCenter.Practitioner CurrentPractitioner { get; set; }

        /// <summary>
        /// A non-empty id fetches the stored record and returns early, keeping the delete button; a
        /// null or empty id means a new entry, so delete is hidden.
        /// </summary>
        public PractitionerEdit(string id)
        {
            InitializeComponent();
            if (!string.IsNullOrEmpty(id))
            {
                CurrentPractitioner = PodosatDataProvider.GetPractitionerByID(id);
                return;
            }

            btnDelete.Visibility = Visibility.Collapsed;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!loaded)
            {
                MultiLanguageHelper.InitialiseUserInterface(Layoutroot, "PractitionerEdit");
                MultiLanguageHelper.FillCombobox(Prac_Speciality, "speciality", "", addBlank: true);
                MultiLanguageHelper.FillCombobox(Prac_Gender, "Pati_Gender", "", addBlank: true);
                MultiLanguageHelper.FillCombobox(Prac_Title, "Prac_Title", "", addBlank: true);
                MultiLanguageHelper.FillCombobox(Prac_Status, "Prac_Status", "", addBlank: true);
                var aList = PodosatDataProvider.GetProfilList(Tools.CurrentLanguage);
                // Default status for a new entry; LoadPractitioner later replaces it for an
                // existing record.
                Prac_Status.SelectedIndex = 1;
                // Index 0 becomes a "none" entry with ID "0", which is why btnSave_Click requires
                // SelectedIndex > 0 before saving.
                aList.Insert(0, new ProfilVM() { ID = "0", Display = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "listitems", "none") });
                cmbPractitionerProfil.ItemsSource = aList;
                cmbPractitionerProfil.SelectedIndex = 0;
                // Country defaults to the country of the currently logged-in practitioner.
                MultiLanguageHelper.FillCombobox(cmbPractitionerCountry, "Country", Tools.CurrentPrat.Prac_Country, addBlank: true);
                // Runs only after every list is filled, so the SelectedValue assignments in
                // LoadPractitioner can find matching items.
                if (CurrentPractitioner != null)
                {
                    LoadPractitioner();
                }

                loaded = true;
            }
        }

        /// <summary>
        /// Each nullable code selects its matching item, or index 0 when it is null. Country is the
        /// exception and falls back to the current user's country instead.
        /// </summary>
        private void LoadPractitioner()
        {
            Prac_FirstName.Text = CurrentPractitioner.Prac_FirstName;
            Prac_LastName.Text = CurrentPractitioner.Prac_LastName;
            if (CurrentPractitioner.Prac_Speciality != null)
            {
                Prac_Speciality.SelectedValue = CurrentPractitioner.Prac_Speciality;
            }
            else
            {
                Prac_Speciality.SelectedIndex = 0;
            }

            if (CurrentPractitioner.Prac_Title != null)
            {
                Prac_Title.SelectedValue = CurrentPractitioner.Prac_Title;
            }
            else
            {
                Prac_Title.SelectedIndex = 0;
            }

            if (CurrentPractitioner.Prac_Status != null)
            {
                Prac_Status.SelectedValue = CurrentPractitioner.Prac_Status;
            }
            else
            {
                Prac_Status.SelectedIndex = 0;
            }

            if (CurrentPractitioner.Prac_Gender != null)
            {
                Prac_Gender.SelectedValue = CurrentPractitioner.Prac_Gender;
            }
            else
            {
                Prac_Gender.SelectedIndex = 0;
            }

            if (CurrentPractitioner.Prac_Country != null)
            {
                cmbPractitionerCountry.SelectedValue = CurrentPractitioner.Prac_Country;
            }
            else
            {
                cmbPractitionerCountry.SelectedValue = Tools.CurrentPrat.Prac_Country;
            }

            Prac_IDNumber.Text = CurrentPractitioner.Prac_IDNumber;
            Prac_RPPS.Text = CurrentPractitioner.Prac_RPPSNumber;
            Prac_IdentityNumber.Text = CurrentPractitioner.Prac_IDNumber;
            Prac_MailAddress.Text = CurrentPractitioner.Prac_MailAddress;
            // A fixed mask rather than the stored value; btnSave_Click recognises it and then
            // leaves the stored password hash unchanged.
            Prac_Password.Password = "************";
            // Setting the postcode fires txtPostCode_TextChanged, which fills the city list
            // synchronously when the postcode is longer than two characters. That is why the city
            // is selected only afterwards and only if items exist.
            txtPractitionerPostCode.Text = CurrentPractitioner.Prac_PostCode;
            if (cmbPractitionerCity.Items.Count > 0 && CurrentPractitioner.Prac_CityID != null)
            {
                cmbPractitionerCity.SelectedValue = CurrentPractitioner.Prac_CityID;
                // Closes the drop-down that the postcode handler opened while loading.
                cmbPractitionerCity.IsDropDownOpen = false;
            }

            Prac_Address.Text = CurrentPractitioner.Prac_Address1;
            Prac_Mobile.Text = CurrentPractitioner.Prac_MobileNumber;
            Prac_PhoneNumber.Text = CurrentPractitioner.Prac_PhoneNumber;
            cmbPractitionerProfil.SelectedValue = CurrentPractitioner.Prac_ProfilID;
        }

        /// <summary>
        /// Any text change first empties the city list and selection. Cities are queried only past
        /// two characters, so "75" leaves the list empty while "750" loads and opens it. Lookup
        /// errors are logged instead of thrown.
        /// </summary>
        private void txtPostCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                cmbPractitionerCity.ItemsSource = null;
                cmbPractitionerCity.SelectedIndex = -1;
                if (txtPractitionerPostCode.Text.Length > 2)
                {
                    List<CustomItem> aListe = PodosatDataProvider.GetCitiesByPostcode(txtPractitionerPostCode.Text);
                    cmbPractitionerCity.ItemsSource = aListe;
                    cmbPractitionerCity.IsDropDownOpen = true;
                }
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "PostCodeChangedPrac");
            }
        }

        /// <summary>
        /// Copies the chosen city's Tag into the postcode box unless the item is the "none" entry
        /// or the postcode already matches.
        /// </summary>
        private void cmbCity_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbPractitionerCity.SelectedItem != null
                && (cmbPractitionerCity.SelectedItem as CustomItem).Value != "none"
                && txtPractitionerPostCode.Text != (cmbPractitionerCity.SelectedItem as CustomItem).Tag)
            {
                // The handler is detached during the write because otherwise the TextChanged
                // handler would clear and reload the city list, discarding the selection just
                // made.
                txtPractitionerPostCode.TextChanged -= txtPostCode_TextChanged;
                txtPractitionerPostCode.Text = (cmbPractitionerCity.SelectedItem as CustomItem).Tag;
                txtPractitionerPostCode.TextChanged += txtPostCode_TextChanged;
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Required: first name, last name, mail address, a non-empty password (the mask
            // counts) and a profile other than the "none" entry at index 0.
            if (Prac_FirstName.Text.Length > 0 && Prac_LastName.Text.Length > 0 && Prac_MailAddress.Text.Length > 0 && Prac_Password.Password.Length > 0 && cmbPractitionerProfil.SelectedIndex > 0)
            {
                // A new record gets a fresh GUID id, the current user's agency and headquarter
                // ids, creation stamps and the type "practitioner"; an existing one only gets
                // update stamps.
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

                CurrentPractitioner.Prac_FirstName = Prac_FirstName.Text;
                CurrentPractitioner.Prac_LastName = Prac_LastName.Text;
                CurrentPractitioner.Prac_FullName = CurrentPractitioner.Prac_FirstName + " " + CurrentPractitioner.Prac_LastName;
                CurrentPractitioner.Prac_Language = Tools.CurrentLanguage;
                // Speciality, status, gender and country keep their previous values when nothing
                // is selected, whereas city and title are explicitly cleared to null.
                if (Prac_Speciality.SelectedValue != null)
                {
                    CurrentPractitioner.Prac_Speciality = Prac_Speciality.SelectedValue.ToString();
                }

                if (Prac_Status.SelectedValue != null)
                {
                    CurrentPractitioner.Prac_Status = Prac_Status.SelectedValue.ToString();
                }

                if (Prac_Gender.SelectedValue != null)
                {
                    CurrentPractitioner.Prac_Gender = Prac_Gender.SelectedValue.ToString();
                }

                if (cmbPractitionerCountry.SelectedValue != null)
                {
                    CurrentPractitioner.Prac_Country = cmbPractitionerCountry.SelectedValue.ToString();
                }

                CurrentPractitioner.Prac_PostCode = txtPractitionerPostCode.Text;
                if (cmbPractitionerCity.SelectedValue != null)
                {
                    CurrentPractitioner.Prac_CityID = cmbPractitionerCity.SelectedValue.ToString();
                }
                else
                {
                    CurrentPractitioner.Prac_CityID = null;
                }

                CurrentPractitioner.Prac_PhoneNumber = Prac_PhoneNumber.Text;
                CurrentPractitioner.Prac_MobileNumber = Prac_Mobile.Text;
                CurrentPractitioner.Prac_MailAddress = Prac_MailAddress.Text;
                CurrentPractitioner.Prac_RPPSNumber = Prac_RPPS.Text;
                CurrentPractitioner.Prac_IDNumber = Prac_IDNumber.Text;
                CurrentPractitioner.Prac_Address1 = Prac_Address.Text;
                // Only a typed password replaces the stored one, saved as its MD5 hash; leaving
                // the mask untouched keeps the existing hash.
                if (Prac_Password.Password != "************")
                {
                    CurrentPractitioner.Prac_Password = PasswordEncyripter.CalculateMD5Hash(Prac_Password.Password);
                }

                CurrentPractitioner.Prac_IDNumber = Prac_IdentityNumber.Text;
                if (Prac_Title.SelectedValue != null)
                {
                    CurrentPractitioner.Prac_Title = Prac_Title.SelectedValue.ToString();
                }
                else
                {
                    CurrentPractitioner.Prac_Title = null;
                }

                // Cannot be null here because the validation above guarantees a profile beyond
                // index 0 is selected.
                CurrentPractitioner.Prac_ProfilID = cmbPractitionerProfil.SelectedValue.ToString();
                PodosatDataProvider.SavePractitioner(CurrentPractitioner);
                // Saved fires only after SavePractitioner returns; if that call throws, the event
                // is not raised.
                if (Saved != null)
                {
                    Saved(this);
                }
            }
            else
            {
                // On failure each empty required field is highlighted with the active border
                // brush, and the record is neither changed nor saved.
                if (Prac_FirstName.Text.Length == 0)
                {
                    Prac_FirstName.BorderBrush = Tools.BorderActiveBrush;
                }

                if (Prac_MailAddress.Text.Length == 0)
                {
                    Prac_MailAddress.BorderBrush = Tools.BorderActiveBrush;
                }

                if (Prac_LastName.Text.Length == 0)
                {
                    Prac_LastName.BorderBrush = Tools.BorderActiveBrush;
                }

                if (Prac_Password.Password.Length == 0)
                {
                    Prac_Password.BorderBrush = Tools.BorderActiveBrush;
                }

                if (cmbPractitionerProfil.SelectedIndex == 0)
                {
                    cmbPractitionerProfil.BorderBrush = Tools.BorderActiveBrush;
                }
            }
        }

        /// <summary>
        /// Only notifies the host; no field of CurrentPractitioner has been modified at this point,
        /// because fields are copied only on save.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (Cancelled != null)
            {
                Cancelled(this);
            }
        }

        /// <summary>
        /// Deletion is a soft delete that sets the deleted flag, stamps the update and saves the
        /// record. It runs only when the user answers Yes in the confirmation dialog, and it relies
        /// on CurrentPractitioner being set, which holds whenever the button is visible.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (LogManager.TorravexMessageBox(Tools.DeleteItemMessage, "Cadélio", true) == MessageBoxResult.Yes)
            {
                CurrentPractitioner.Prac_UpdatedBy = Tools.CurrentPrat.Prac_ID;
                CurrentPractitioner.Prac_Deleted = true;
                CurrentPractitioner.Prac_UpdatedDate = DateTime.Now;
                PodosatDataProvider.SavePractitioner(CurrentPractitioner);
                if (Saved != null)
                {
                    Saved(this);
                }
            }
        }

        /// <summary>
        /// Opens a modal translation window for the "speciality" family, bound to the speciality
        /// combo box.
        /// </summary>
        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            wndTranslation aWindows = new wndTranslation("speciality", Prac_Speciality);
            aWindows.ShowDialog();
        }

        /// <summary>
        /// Opens a modal translation window for the "Prac_Title" family, bound to the title combo
        /// box.
        /// </summary>
        private void imgSpeciality_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            wndTranslation aWindows = new wndTranslation("Prac_Title", Prac_Title);
            aWindows.ShowDialog();
        }
    }
}
