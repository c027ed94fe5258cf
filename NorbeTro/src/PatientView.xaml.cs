/*
 * Shows one patient's record as read-only and handles the actions that start from it. On Loaded it
 * hides buttons, fields and sections according to screen rights, per-field profile rights and
 * licensed options, then fills in captions. LoadPatient fetches the patient by ID and fills every
 * data field, along with the pathologies, reminders, medical team and templates. The handlers open
 * documents and mail in the main window, which they reach by casting Tools.MainWindow to
 * PatientsMain. They also add reminders, and hand the patient over to PatientEdit or delete it
 * once a lock check passes. CurrentPatient must be set before Loaded fires; otherwise reading its
 * name throws, and the rest of the try block is skipped.
 */
using PelbeTix;
using PelbeTix.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PodosatControls;
using PodosatControls.Helpers;
using PodosatControls.SecondaryControls.Mail;
using PodosatControls.SecondaryControls.Patient;
using PodosatControls.SecondaryControls.Prescriber;
using PodosatLogManager;
using P7DataCenter;
using P7DataCenter.CustomClasses;
using P7DataCenter.Models;
using System.Windows.Input;
using PelbeTix.Model;
using PodosatControls.SecondaryControls;
using NorbeTro.PatientTab;

namespace NorbeTro
{
    /// <summary>
    /// Logique d'interaction pour PatientView.xaml
    /// </summary>
    public partial class PatientView : UserControl
    {
        /// <summary>
        /// Replaced by each LoadPatient call and read by nearly every handler below, so it always
        /// reflects the patient shown most recently.
        /// </summary>
        public VPatient CurrentPatient { get; set; }
        /// <summary>
        /// Used only after a deletion, to reload the patient list and start a new patient.
        /// </summary>
        public PatientsMain MainPage { get; set; }
        // Patient Rights
        private ProfilScreenConfiguration patientRight = Tools.GetScreenRight(Tools.ScreenTypes.Patient);

        /// <summary>
        /// Only stores the owning page; CurrentPatient stays unset until the setter or LoadPatient
        /// assigns it.
        /// </summary>
        public PatientView(PatientsMain mainPage)
        {
            InitializeComponent();
            MainPage = mainPage;
        }

        /// <summary>
        /// Applies rights first so that controls are hidden before captions and patient text
        /// appear. The finally block runs even if the try fails, so the caption fill and the
        /// option-based hiding happen in every case.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                #region Rights
                // A null screen right counts as no right, so the consultations button starts
                // collapsed.
                ProfilScreenConfiguration screenRight = Tools.GetScreenRight(Tools.ScreenTypes.Screen);
                if (screenRight == null || screenRight.Screen_View == false)
                {
                    btnConsultations.Visibility = Visibility.Collapsed;
                }

                // Patient Right
                if (patientRight == null || patientRight.Screen_Edit == false)
                {
                    btnEdit.Visibility = Visibility.Collapsed;
                }

                // Patient Right
                if (patientRight == null || patientRight.Screen_Delete == false)
                {
                    btnDelete.Visibility = Visibility.Collapsed;
                }


                // Field-level rights come from the current practitioner's profile and are applied
                // by name to the basic and other-information panels.
                var rights = P7DataCenter.PodosatDataProvider.GetProfilRights(Tools.CurrentPrat.Prac_ProfilID);
                ApplyRights(rights);
                #endregion

                MultiLanguageHelper.InitialiseUserInterface(Layoutroot, "PatientView");
                LoadDiversTexts();

                // WPF can raise Loaded again when the control is put back into the visual tree, so
                // this check keeps a second ucFoyar from being added.
                if (grdFoyer.Children.Count == 0)
                {
                    grdFoyer.Children.Add(new ucFoyar(true));
                }

                // Throws when CurrentPatient is null; the catch logs the error and the remaining
                // steps of the try block are skipped.
                txt_new_patient.Text = CurrentPatient.Pati_FullName;


                // Afficher option consultation
                if (Tools.MainWindow != null)
                {
                    // The main window's setting runs after the screen-right check above and
                    // can only show the button when the screen right allows it.
                    if (!(Tools.MainWindow as PatientsMain).ShowConsultationButton)
                    {
                        btnConsultations.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    else if (screenRight != null && screenRight.Screen_View == true)
                    {
                        btnConsultations.Visibility = System.Windows.Visibility.Visible;
                    }
                }

                // Affichage du motif d'inactivité
                if (CurrentPatient.Pati_Status == "inactive")
                    grdMotif.Visibility = Visibility.Visible;


                // ToolTips

                ApplicationHelper.SetToolTip(imgMailOff);
                ApplicationHelper.SetToolTip(imgMailOn);
            }
            catch (Exception ex)
            {
                // After logging, execution still continues into the finally block, so captions and
                // option visibility are still applied.
                LogManager.ParseError(ex, "PatientViewLoaded");
            }
            finally
            {
                // Initialiser textes et libellés
                foreach (var c in grdBasicInfos.Children)
                {
                    // TextBlocks whose Name starts with "_" hold patient values written by
                    // LoadPatient and are left alone; every other named TextBlock gets the caption
                    // whose code equals its Name in the "display" family.
                    if (c is TextBlock && (c as TextBlock).Uid != null && (c as TextBlock).Name != null && !(c as TextBlock).Name.StartsWith("_"))
                    {
                        (c as TextBlock).Text = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "display", (c as TextBlock).Name);
                    }
                }

                // Without option 6, the living-environment header and its frame are hidden.
                if (!Tools.OptionAvailable(6))
                {
                    tbLivingEnvironment.Visibility = Visibility.Collapsed;
                    grdLiveFrame.Visibility = Visibility.Collapsed;
                }

                if (!Tools.OptionAvailable(7))
                {
                    // Without option 7, the whole other-information block is hidden, profession,
                    // sport, status and both various rows included.
                    tbOtherInformations.Visibility = Visibility.Collapsed;
                    grdProfession.Visibility = Visibility.Collapsed;
                    grdSport.Visibility = Visibility.Collapsed;
                    grdStatus.Visibility = Visibility.Collapsed;
                    grdDivers12.Visibility = Visibility.Collapsed;
                    grdDivers34.Visibility = Visibility.Collapsed;
                }

                // This check is inverted compared with the others: when option 8 is missing, the
                // license border is shown and holds the version message.
                if (!Tools.OptionAvailable(8))
                {
                    brdLicenseInfo.Visibility = Visibility.Visible;
                    tbLicenseInfo1.Text = Tools.VersionMessage;
                }

                if (!Tools.OptionAvailable(7))
                {
                    grdRemark.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Reads four label texts from parameters of the admin profile; a missing parameter leaves
        /// that label's XAML default. An exception is logged, and labels already set keep their new
        /// text.
        /// </summary>
        private void LoadDiversTexts()
        {
            try
            {
                var t1 = PodosatDataProvider.GetParameterByProfil(Tools.AdminProfilID, "Divers_Text_1");
                if (t1 != null)
                {
                    tbDivers1.Text = t1.Param_Value;
                }

                var t2 = PodosatDataProvider.GetParameterByProfil(Tools.AdminProfilID, "Divers_Text_2");
                if (t2 != null)
                {
                    tbDivers2.Text = t2.Param_Value;
                }

                var t3 = PodosatDataProvider.GetParameterByProfil(Tools.AdminProfilID, "Divers_Text_3");
                if (t3 != null)
                {
                    tbDivers3.Text = t3.Param_Value;
                }

                var t4 = PodosatDataProvider.GetParameterByProfil(Tools.AdminProfilID, "Divers_Text_4");
                if (t4 != null)
                {
                    tbDivers4.Text = t4.Param_Value;
                }
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "LoadDiversTextsPatientEdit");
            }
        }

        /// <summary>
        /// Only entries whose Conf_View is false have an effect. Each one hides matching tagged
        /// controls in both panels, and three names hide whole sections; those are compared in
        /// lower case, so "Pathologie_Section" matches too.
        /// </summary>
        private void ApplyRights(List<ProfilFieldConfiguration> profilRights)
        {
            foreach (var right in profilRights)
            {
                if (right.Conf_View == false)
                {
                    HideRelatedControls(right.Conf_FieldName, grdBasicInfos);
                    HideRelatedControls(right.Conf_FieldName, grdOtherInformations);
                    if (right.Conf_FieldName.ToLower() == "pathologie_section")
                    {
                        tbPathologies.Visibility = wpPathologies.Visibility = Visibility.Collapsed;
                    }
                    else if (right.Conf_FieldName.ToLower() == "rappels_section")
                    {
                        grdRappels.Visibility = Visibility.Collapsed;
                    }
                    else if (right.Conf_FieldName.ToLower() == "mt_section")
                    {
                        tb_MedicalTeam.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }


        /// <summary>
        /// Looks only at direct children of the panel and only at TextBlock and Border. The Tag's
        /// string must equal fieldName exactly and with the same case, unlike the section names in
        /// ApplyRights.
        /// </summary>
        private void HideRelatedControls(string fieldName, Panel pnl)
        {
            foreach (var ctrl in pnl.Children)
            {
                if (ctrl is TextBlock && (ctrl as TextBlock).Tag != null && (ctrl as TextBlock).Tag.ToString() == fieldName)
                {
                    (ctrl as TextBlock).Visibility = Visibility.Collapsed;
                }
                else if (ctrl is Border && (ctrl as Border).Tag != null && (ctrl as Border).Tag.ToString() == fieldName)
                {
                    (ctrl as Border).Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Clears and rebuilds the pathology panel for CurrentPatient, with each presenter switched
        /// on; if an error occurs partway, it is logged and the presenters already added stay.
        /// </summary>
        private void GetPathologies()
        {
            try
            {
                wpPathologies.Children.Clear();

                // Get Pathologies of patient
                var pathologies = PodosatDataProvider.GetPathologiesOfPatient(CurrentPatient.Pati_ID);
                foreach (var p in pathologies)
                {
                    var patPathology = new PathologyPresenter(p, true);
                    patPathology.On = true;
                    patPathology.Margin = new Thickness(5, 2.5, 10, 2.5);
                    wpPathologies.Children.Add(patPathology);
                }
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "InitialisePathologies");
            }
        }


        #region Public Members

        /// <summary>
        /// Rebuilds the whole view for another patient. Fresh events and documents controls come
        /// first, then button visibility and the first tab, and only then is the patient fetched.
        /// Any exception is logged and stops the fill where it happened; the scroll reset in
        /// finally always runs.
        /// </summary>
        public void LoadPatient(string patientID)
        {
            try
            {
                grdEvents.Children.Clear();
                // A new instance on each load keeps state from the previous patient out of these
                // tabs.
                grdEvents.Children.Add(new PatientTab.PatientEvents(true));

                grdDocuments.Children.Clear();
                grdDocuments.Children.Add(new PatientDocuments(true));

                #region Rights

                // Unlike Loaded, this also makes the button visible again when the right allows
                // it, undoing a collapse made by btnConsultations_Click or HideConsultationButton.
                ProfilScreenConfiguration screenRight = Tools.GetScreenRight(Tools.ScreenTypes.Screen);
                if (screenRight == null || screenRight.Screen_View == false)
                {
                    btnConsultations.Visibility = Visibility.Collapsed;
                }
                else
                {
                    btnConsultations.Visibility = Visibility.Visible;
                }
                #endregion

                // If the tab changes here, tcTabs_SelectionChanged runs with an index other than 4
                // and hides the main window's document viewer.
                tcTabs.SelectedIndex = 0;
                CurrentPatient = PodosatDataProvider.GetVPatientByID(patientID, Tools.CurrentLanguage);

                txt_new_patient.Text = CurrentPatient.Pati_FullName;

                // Medecin référent
                if (!string.IsNullOrEmpty(CurrentPatient.Pati_PracticionerID))
                {
                    // Shows the referring practitioner's full name; an empty ID gives empty text
                    // instead.
                    var referer = PodosatDataProvider.GetPractitionerByID(CurrentPatient.Pati_PracticionerID);
                    _Pati_Practitioner.Text = referer.Prac_FullName;
                }
                else
                {
                    _Pati_Practitioner.Text = "";
                }

                _Pati_FirstName.Text = CurrentPatient.Pati_FirstName;
                __Pati_LastName.Text = CurrentPatient.Pati_LastName;
                _txt_Pati_FullName.Text = CurrentPatient.Pati_UsedName;
                _txtPatientBirthPlace.Text = CurrentPatient.Pati_BirthPlace;
                _Pati_Reason.Text = CurrentPatient.PatientReason;
                _Pati_Status.Text = CurrentPatient.PatientStatus;
                _Pati_Address.Text = CurrentPatient.Pati_Address;
                // Subtracts calendar years, then takes one off if this year's birthday is still
                // ahead. Example: someone born in mid-June, viewed in early March 24 years later,
                // gets 24, then 23, because the birth date is later than today moved back 24
                // years.
                int age = DateTime.Now.Year - CurrentPatient.Pati_BirthDate.Value.Year;
                if (CurrentPatient.Pati_BirthDate.Value.Date > DateTime.Today.AddYears(-age))
                    age--;
                // Produces the date as dd/MM/yyyy followed by the age and the localized "yearsold"
                // caption in brackets, for example "(23 <caption>)".
                _Pati_BirthDate.Text = string.Format("{0:dd/MM/yyyy}",
                    CurrentPatient.Pati_BirthDate) +
                    " (" + age.ToString() + " " + P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentPrat.Prac_Language, "captions", "yearsold") + ")";

                txtRemark.Text = CurrentPatient.Pati_Remark;
                _Pati_City.Text = CurrentPatient.City_Name;
                _Pati_Country.Text = CurrentPatient.Country;
                _Pati_Email.Text = CurrentPatient.Pati_MailAddress;
                _Pati_FirstNameIfDiff.Text = CurrentPatient.Pati_FirstNameIfDiff;
                _Pati_Gender.Text = CurrentPatient.Gender;
                _Pati_LastNameIfDiff.Text = CurrentPatient.Pati_LastNameIfDiff;
                _Pati_PhoneNumber.Text = CurrentPatient.Pati_PhoneNumber;

                _Pati_PostCode.Text = CurrentPatient.Pati_PostCode;
                _pati_Mobile.Text = CurrentPatient.Pati_MobileNumber;
                _Pati_ThirdPhone.Text = CurrentPatient.Pati_OfficeNumber;

                _Pati_SecurityNumber.Text = CurrentPatient.Pati_SecurityNumber;
                // N0 gives a whole number with the current culture's group separators; a null
                // value formats as an empty string. A default template further down can overwrite
                // this value.
                _Pati_ShoeSize.Text = string.Format("{0:N0}", CurrentPatient.Pati_FootSize);
                _Pati_Title.Text = CurrentPatient.Title;

                _Pati_Various1.Text = CurrentPatient.Pati_Various1;
                _Pati_Various2.Text = CurrentPatient.Pati_Various2;
                _Pati_Various3.Text = CurrentPatient.Pati_Various3;
                _Pati_Various4.Text = CurrentPatient.Pati_Various4;
                _Pati_Profession.Text = CurrentPatient.Profession;
                _Pati_Sport1.Text = CurrentPatient.Sport1;
                _Pati_Sport2.Text = CurrentPatient.Sport2;
                _Pati_Height1.Text = string.Format("{0:N0}", CurrentPatient.Pati_Height);
                _Pati_Weight1.Text = string.Format("{0:N0}", CurrentPatient.Pati_Weight);
                _Pati_IMC.Text = CurrentPatient.Pati_IMC;
                _Pati_Family.Text = CurrentPatient.Pati_FamilialCadre;
                _Pati_Life.Text = CurrentPatient.Pati_LifeLine;

                // Affichage du motif d'inactivité
                if (CurrentPatient.Pati_Status == "inactive")
                    grdMotif.Visibility = Visibility.Visible;

                // Constitute Pathologies
                GetPathologies();

                // Constitute Reminders
                spReminders.Children.Clear();
                // The reminder list is rebuilt from the database on every load, so reminders added
                // by btnValidateReminder_Click also appear after a reload.
                var reminders = PodosatDataProvider.GetRemindersOfPatient(CurrentPatient.Pati_ID);
                foreach (var reminder in reminders)
                {
                    spReminders.Children.Add(new PatientReminderView(reminder, CurrentPatient.Pati_ID, false));
                }

                // Remark
                if (Tools.ShowRemark)
                {
                    // Tools.ShowRemark is shared, so the choice made through shRemark_Click
                    // carries over to the next patient. The switch's On state is the opposite of
                    // ShowRemark.
                    shRemark.On = false;
                    txtRemark.Text = CurrentPatient.Pati_Remark;
                }
                else
                {
                    shRemark.On = true;
                    txtRemark.Text = "";
                }

                // Load medical team
                var team = PodosatDataProvider.GetMedicalTeamOfPatient(CurrentPatient.Pati_ID, Tools.CurrentPrat.Prac_Language);
                // Cleared only after the team is fetched, so a failed fetch leaves the previous
                // patient's team on screen.
                spMedicalTeam.Children.Clear();
                foreach (var m in team)
                {
                    spMedicalTeam.Children.Add(new PrescriberListView(m));
                }


                // Load associated templates
                var templates = PodosatDataProvider.GetAssociatedTemplates(CurrentPatient.Pati_ID);
                spAssociatedTemplates.Children.Clear();

                // Pate_Default set to null counts as not default. The first default template sets
                // the shoe size and template caption; all the templates that are not default are
                // listed separately below.
                var defTemplate = templates.FirstOrDefault(ro => ro.Pate_Default.GetValueOrDefault());
                _Pati_Template.Text = "";
                if (defTemplate != null)
                {
                    if (defTemplate.Pate_ShoeSize != null)
                    {
                        _Pati_ShoeSize.Text = defTemplate.Pate_ShoeSize.Value.ToString();
                    }

                    if (defTemplate.Pate_TemplateID != null)
                    {
                        _Pati_Template.Text = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentPrat.Prac_Language, "Template", defTemplate.Pate_TemplateID);
                    }
                }

                foreach (var t in templates.Where(ro => !ro.Pate_Default.GetValueOrDefault()))
                {
                    // When Pate_ShoeSize is null, the nullable's ToString gives an empty string.
                    var aTemplate = new AssociatedTemplatesView(t.Pate_ShoeSize.ToString(), PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentPrat.Prac_Language, "Template", t.Pate_TemplateID));
                    spAssociatedTemplates.Children.Add(aTemplate);
                }


                // IMC evaluation
                if (!string.IsNullOrEmpty(CurrentPatient.Pati_IMC))
                {
                    // Colors the indicator border from the Pati_IMC string, only when that string
                    // is non-empty.
                    Tools.SetImcColor(brdIndicator, CurrentPatient.Pati_IMC);
                }
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "LoadPatientToView");
            }
            finally
            {
                svDivers.ScrollToTop();
            }
        }

        /// <summary>
        /// Changing the index raises tcTabs_SelectionChanged, which creates the document list or
        /// hides the viewer.
        /// </summary>
        public void SetSelectedTab(int index)
        {
            tcTabs.SelectedIndex = index;
        }
        #endregion

        #region Event Handlers

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        private void tcTabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Tab 4 holds the document manager. Its list is created on the first visit only, and
            // only when a patient is set; any other tab hides the main window's document viewer.
            if (tcTabs.SelectedIndex == 4) // Document management
            {
                if (grdDocumentManager.Children.Count == 0 && CurrentPatient != null)
                {
                    grdDocumentManager.Children.Clear();
                    var dl = new ucDocumentList(true);
                    dl.DocumentSelected += new ucDocumentList.DocumentSelectedEventHandler(Dl_DocumentSelected);
                    grdDocumentManager.Children.Add(dl);
                }
            }
            else
            {
                (Tools.MainWindow as PatientsMain).HideDocumentViewer();
            }

            svDivers.ScrollToTop();
        }

        /// <summary>
        /// On the first selection, the main window's document viewer is shown and the window
        /// switches to consultation mode; after that, each selected document goes straight to
        /// CurrentDocumentViewer.
        /// </summary>
        private void Dl_DocumentSelected(DocumentInfo info)
        {
            if ((Tools.MainWindow as PatientsMain).CurrentDocumentViewer == null)
            {
                (Tools.MainWindow as PatientsMain).ShowDocumentViewer();
                (Tools.MainWindow as PatientsMain).CurrentMode = PatientsMain.Mode.ConsultationView;
                (Tools.MainWindow as PatientsMain).ChangeDisplayMode(true);
            }

            (Tools.MainWindow as PatientsMain).CurrentDocumentViewer.ShowDocument(info);
        }

        private void grdAnamnesis_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// A non-empty string from LockedBy is both the lock flag and the text shown, and nothing
        /// further happens. Otherwise the full Patient entity is fetched, a PatientEdit opened on
        /// the current tab replaces this view in the same parent Grid, and the cast assumes that
        /// Parent is a Grid.
        /// </summary>
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            #region Concurrency Handling

            var lockedBy = PodosatDataProvider.LockedBy(Tools.CurrentPrat.Prac_ID, "patient", CurrentPatient.Pati_ID, Tools.CurrentLanguage);
            if (!string.IsNullOrEmpty(lockedBy))
            {
                LogManager.TorravexMessageBox(lockedBy, Tools.ProductName, false);
                return;
            }

            #endregion

            (Tools.MainWindow as PatientsMain).CurrentMode = PatientsMain.Mode.Edit;
            Patient p = PodosatDataProvider.GetPatientByID(CurrentPatient.Pati_ID);

            (Parent as Grid).Children.Add(new PatientEdit(p, tcTabs.SelectedIndex));
            (Parent as Grid).Children.Remove(this);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            grdNewReminder.Visibility = Visibility.Collapsed;
            // The last child is the PatientReminderEdit added by btnNewReminder_Click.
            grdNewReminder.Children.Remove(grdNewReminder.Children[grdNewReminder.Children.Count - 1]);
        }

        private void btnValidateReminder_Click(object sender, RoutedEventArgs e)
        {
            // Relies on btnNewReminder_Click having added the editor as the last child of
            // grdNewReminder.
            var reminder = grdNewReminder.Children[grdNewReminder.Children.Count - 1] as PatientReminderEdit;
            // If the editor refuses to save, nothing changes and the editor stays open for
            // correction.
            if (reminder.CanSaveReminder())
            {
                var newReminder = reminder.CurrentReminder;
                grdNewReminder.Visibility = Visibility.Collapsed;
                grdNewReminder.Children.Remove(reminder);

                // The view is added to the list before the reminder is stored, so it shows even
                // though no reload happens.
                spReminders.Children.Add(new PatientReminderView(newReminder, CurrentPatient.Pati_ID, false));
                P7DataCenter.PodosatDataProvider.AddReminderToPatient(newReminder, CurrentPatient.Pati_ID, Tools.CurrentPrat.Prac_ID);
            }
        }

        private void btnNewReminder_Click(object sender, RoutedEventArgs e)
        {
            #region Rights

            // Without option 5, only the version message box is shown and no editor opens.
            if (!Tools.OptionAvailable(5))
            {
                Tools.ShowVersionMessageBox();
                return;
            }
            #endregion

            grdNewReminder.Visibility = Visibility.Visible;
            // Added as the last child, where the validate and cancel handlers look for it.
            grdNewReminder.Children.Add(new PatientReminderEdit(null));
        }


        /// <summary>
        /// Toggles the shared flag and updates the switch and text to match, using the same
        /// inverted On state as LoadPatient.
        /// </summary>
        private void shRemark_Click(object sender)
        {
            if (Tools.ShowRemark)
            {
                Tools.ShowRemark = false;
                shRemark.On = true;
                txtRemark.Text = "";
            }
            else
            {
                Tools.ShowRemark = true;
                shRemark.On = false;
                txtRemark.Text = CurrentPatient.Pati_Remark;
            }
        }

        private void imgMailOff_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            #region Rights
            // Without option 35, only the version message box is shown and the mail editor stays
            // closed.
            if (!Tools.OptionAvailable(35))
            {
                Tools.ShowVersionMessageBox();
                return;
            }
            #endregion

            (Tools.MainWindow as PatientsMain).HideDocumentViewer();
            // The two icons swap places to show that an editor is open; closing it through
            // MailSender_Unloaded or imgMailOn swaps them back.
            imgMailOff.Visibility = System.Windows.Visibility.Collapsed;
            imgMailOn.Visibility = System.Windows.Visibility.Visible;
            var mailSender = new MailSender(CurrentPatient, "");
            // The editor's Unloaded event restores the icons however the editor gets closed.
            mailSender.Unloaded += new RoutedEventHandler(MailSender_Unloaded);
            (Tools.MainWindow as PatientsMain).ShowMailEditor(mailSender);
            (Tools.MainWindow as PatientsMain).CurrentMode = PatientsMain.Mode.ConsultationView;
            (Tools.MainWindow as PatientsMain).ChangeDisplayMode(true);
        }

        private void MailSender_Unloaded(object sender, RoutedEventArgs e)
        {
            imgMailOff.Visibility = System.Windows.Visibility.Visible;
            imgMailOn.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void imgMailOn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Closes the editor from this view; the icons are reset here as well, because the
            // editor's Unloaded handler restores the same state.
            imgMailOff.Visibility = System.Windows.Visibility.Visible;
            imgMailOn.Visibility = System.Windows.Visibility.Collapsed;
            (Tools.MainWindow as PatientsMain).HideMailEditor();
        }

        private void btnConsultations_Click(object sender, RoutedEventArgs e)
        {
            (Tools.MainWindow as PatientsMain).ChangeDisplayMode(true);
            // The button stays hidden until ShowConsultationButton or LoadPatient brings it back.
            btnConsultations.Visibility = System.Windows.Visibility.Collapsed;
        }

        public void HideConsultationButton()
        {
            btnConsultations.Visibility = Visibility.Collapsed;
        }

        public void ShowConsultationButton()
        {
            // Shows the button only when the screen right allows viewing; otherwise its current
            // visibility is left as it is.
            ProfilScreenConfiguration screenRight = Tools.GetScreenRight(Tools.ScreenTypes.Screen);
            if (screenRight != null && screenRight.Screen_View == true)
                btnConsultations.Visibility = Visibility.Visible;
        }

        private void grdOtherInformations_Loaded(object sender, RoutedEventArgs e)
        {
            svDivers.ScrollToTop();
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            #region Concurrency Handling

            // Uses the same lock check as btnEdit_Click; a locked patient cannot be deleted, and
            // the lock message is shown instead.
            var lockedBy = PodosatDataProvider.LockedBy(Tools.CurrentPrat.Prac_ID, "patient", CurrentPatient.Pati_ID, Tools.CurrentLanguage);
            if (!string.IsNullOrEmpty(lockedBy))
            {
                LogManager.TorravexMessageBox(lockedBy, Tools.ProductName, false);
                return;
            }

            #endregion

            // Only a Yes answer to the localized confirmation deletes the patient. After that, the
            // shared current patient is cleared, the list reloads, and the main page opens a blank
            // new patient with the display mode switched back.
            if (LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "delete-patient"), "Cadélio", true) == MessageBoxResult.Yes)
            {
                PodosatDataProvider.DeletePatient(CurrentPatient.Pati_ID, Tools.CurrentPrat.Prac_ID);
                Tools.CurrentPatient = null;
                MainPage.LoadPatients();
                MainPage.NewPatient();
                MainPage.ChangeDisplayMode(false);
            }
        }
        #endregion
    }
}
