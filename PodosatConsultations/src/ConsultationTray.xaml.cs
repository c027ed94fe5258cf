/*
 * Hosts a patient consultation workspace: a tab strip, a list of appointment presenters and a
 * border that shows one page at a time. Loading picks the first appointment presenter, which sets
 * the static current appointment and patient in Tools that the pages and locks read. It then
 * rebuilds the tabs from captions and profile parameters, hides tabs the profile has no screen
 * right for, and opens either a requested location or the first visible tab. Each tab click may
 * take a consultation lock and replaces the bordered page with a new instance. Unloading clears
 * the practitioner's lock records and ends any process named "Sigma".
 */
using P7DataCenter;
using SelsaLia;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using PodosatControls.SecondaryControls.Consultation;
using static PodosatControls.Tools;
using Tools = PodosatControls.Tools;
using P7DataCenter.CustomClasses;
using PodosatLogManager;

namespace PodosatConsultations
{
    /// <summary>
    /// Interaction logic for ConsultationTray.xaml
    /// </summary>
    public partial class ConsultationTray : UserControl
    {

        /// <summary>
        /// Page to open on load instead of the first tab; Loaded resets it to general once used, so
        /// a later reload falls back to the default behaviour.
        /// </summary>
        public PodosatControls.Tools.Location LocationToGo { get; set; }

        public ConsultationTray(PodosatControls.Tools.Location locationToGo = Location.general)
        {
            InitializeComponent();
            LocationToGo = locationToGo;
            // Publishes this tray through the static Tools.CurrentNavigationControl; building
            // another tray replaces the earlier one there.
            Tools.CurrentNavigationControl = this;
        }

        /// <summary>
        /// Only Acquisitions is handled; any other location leaves the tray unchanged.
        /// </summary>
        public void ClickExtern(Location location)
        {
            switch (location)
            {
                case Location.Acquisitions:
                    ConsultationTab_Clicked(Acquisitions);
                    // The tab is marked active only when the click really placed an
                    // AcquisitionsMain in the border, which does not happen when no appointment is
                    // selected (a message is shown instead).
                    Acquisitions.Activated = brdContainer.Child is AcquisitionsMain;
                    break;
            }
        }

        /// <summary>
        /// Every tab click first takes the consultation lock for the current practitioner when no
        /// one holds it and an appointment is selected. This assumes CurrentPrat is set, since it
        /// is read before any null check.
        /// </summary>
        private void ConsultationTab_Clicked(object sender)
        {
            if (Tools.CurrentAppointment != null && string.IsNullOrEmpty(PodosatDataProvider.LockedBy(Tools.CurrentPrat.Prac_ID, "consultation", Tools.CurrentAppointment.Appo_ID, Tools.CurrentLanguage)))
            {
                PodosatDataProvider.LockConsultation(Tools.CurrentPrat.Prac_ID, Tools.CurrentAppointment.Appo_ID);
            }

            // Tabs are matched by their XAML Name; a name with no branch, such as Prescription,
            // changes nothing beyond the lock step above. Every branch builds a new page, so state
            // from a previous visit to a tab is not kept.
            if ((sender as ConsultationTab).Name == "tbPatientTab")
            {
                // Detaching the old page first means it is out of the tree before the new page's
                // constructor runs.
                brdContainer.Child = null;
                brdContainer.Child = new NorbeTro.AnamnezMainPage();
            }
            else if ((sender as ConsultationTab).Name == "Interrogatory")
            {
                // Interrogatory, Recette, Acquisitions and ProtocoledExam need a selected
                // appointment; without one the border keeps its current page and a localized
                // message is shown.
                if (Tools.CurrentAppointment != null)
                {
                    brdContainer.Child = null;
                    brdContainer.Child = new PodosatInterrogatory.InterrogatoryMain(Tools.CurrentPatient.Pati_ID);
                }
                else
                {
                    LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "selectappoitnment"), Tools.ProductName, false);


                }
            }
            else if ((sender as ConsultationTab).Name == "Recette")
            {
                if (Tools.CurrentAppointment != null)
                {
                    brdContainer.Child = null;
                    brdContainer.Child = new PodosatRecette.RecetteMain();
                }
                else
                {
                    LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "selectappoitnment"), Tools.ProductName, false);
                }
            }
            else if ((sender as ConsultationTab).Name == "Prescription")
            {
            }
            else if ((sender as ConsultationTab).Name == "Acquisitions")
            {
                if (Tools.CurrentAppointment != null)
                {
                    brdContainer.Child = null;
                    // LocationToGo is handed on so the acquisitions page can open at the requested
                    // spot.
                    AcquisitionsMain acquisitionsMain = new AcquisitionsMain(Tools.CurrentPatient.Pati_ID, LocationToGo);
                    brdContainer.Child = acquisitionsMain;
                }
                else
                {
                    LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "selectappoitnment"), Tools.ProductName, false);
                }
            }
            else if ((sender as ConsultationTab).Name == "ProtocoledExam")
            {
                if (Tools.CurrentAppointment != null)
                {
                    brdContainer.Child = null;
                    PodosatProtocoledExaminations.ucMain ucMain = new PodosatProtocoledExaminations.ucMain();

                    brdContainer.Child = ucMain;
                }
                else
                {
                    LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "selectappoitnment"), Tools.ProductName, false);
                }
            }
            else if ((sender as ConsultationTab).Name == "Story")
            {
                brdContainer.Child = null;
                PodosatAppointmentHistory.ucMain historyControl = new PodosatAppointmentHistory.ucMain();

                brdContainer.Child = historyControl;
            }
            else if ((sender as ConsultationTab).Name == "Reports")
            {
                brdContainer.Child = null;
                global::LanbeTo.ClientPart.ReportingMainPage reportingMainPage = new global::LanbeTo.ClientPart.ReportingMainPage(string.Empty, string.Empty, string.Empty, string.Empty);
                brdContainer.Child = reportingMainPage;
            }
            else if ((sender as ConsultationTab).Name == "Examinations")
            {
                brdContainer.Child = null;
                SelsaLia.MainControl mainControl = new SelsaLia.MainControl();

                brdContainer.Child = mainControl;
            }
            else if ((sender as ConsultationTab).Name == "OrthesisPlantaires")
            {
                brdContainer.Child = null;
                PodosatAtelier.MainControl atelierControl = new PodosatAtelier.MainControl(Tools.CurrentPatient.Pati_ID);

                brdContainer.Child = atelierControl;
            }
            else if ((sender as ConsultationTab).Name == "Pedicury")
            {
                brdContainer.Child = null;
                PodosatPedicuryModul.MainControl pedicuryControl = new PodosatPedicuryModul.MainControl();

                brdContainer.Child = pedicuryControl;
            }
        }

        /// <summary>
        /// Replaces whatever page is shown with a control supplied by outside code, bypassing the
        /// tabs, the lock step and the appointment check.
        /// </summary>
        public void AddUserControlFromExternalPage(UserControl  uc)
        {
            brdContainer.Child = null;
            brdContainer.Child = uc;
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The lock is taken here too, so it is held even before a tab is clicked.
            if (Tools.CurrentAppointment != null && string.IsNullOrEmpty(PodosatDataProvider.LockedBy(Tools.CurrentPrat.Prac_ID, "consultation", Tools.CurrentAppointment.Appo_ID, Tools.CurrentLanguage)))
            {
                PodosatDataProvider.LockConsultation(Tools.CurrentPrat.Prac_ID, Tools.CurrentAppointment.Appo_ID);
            }

            string caption = Tools.CurrentPatient.FullName;
            if (Tools.CurrentAppointment != null)
            {
                caption = caption + " (" + string.Format("{0:dd-MM-yyyy HH:mm}", Tools.CurrentAppointment.Appo_StartDate) + ")";
            }
            // Adds a presenter for the current appointment just before the last child of the list.
            LoadAppointment(Tools.CurrentAppointment);
           
            // Reading Children[0] assumes the list holds at least one child; when it is a
            // presenter, clicking it sets the current appointment and reloads the current patient
            // from the database.
            UIElement ce = this.spConsultationList.Children[0];
            if (ce.GetType() == typeof(ConsultationPresenter))
            {
                Cp_Click(ce as ConsultationPresenter);
            }
            bool externOpened = false;
            // FormulaAtelier is excluded here and handled after the tabs are rebuilt; externOpened
            // records whether the requested page actually appeared, so the default first tab does
            // not replace it.
            if (LocationToGo != Location.general && LocationToGo != Location.FormulaAtelier)
            {
                ClickExtern(LocationToGo);
                LocationToGo = Location.general;
                externOpened = brdContainer.Child != null;
            }

            // The caption family sets both which tabs exist and their order: tabs are re-added in
            // caption order and matched by Tag equal to the caption code. Tabs with no matching
            // caption are dropped, and Prescription is always dropped.
            List<CustomCaption> consultationTabs = PodosatDataProvider.GetCaptionsByFamily("consultation-items");
            List<ConsultationTab> consultationTabListTmp = new List<ConsultationTab>();
            foreach (var a in spTabs.Children)
            {
                if ((a as ConsultationTab).Name == "Prescription")
                    continue;
                consultationTabListTmp.Add(a as ConsultationTab);
            }
            spTabs.Children.Clear();
            foreach (var item in consultationTabs)
            {
                Parameter par = PodosatDataProvider.GetParameterByProfil(Tools.CurrentPrat.Prac_ProfilID, item.Capt_Code);
                // A missing parameter shows the tab. Otherwise the value is compared
                // case-insensitively, so "True" or "TRUE" keeps it and "false" removes it.
                if ((par == null) || (par.Param_Value.ToLower() == "true"))
                {
                    ConsultationTab cons = consultationTabListTmp.FirstOrDefault(ro => ro.Tag.ToString() == item.Capt_Code);
                    if (cons != null)
                    {
                        // The tab text comes from the caption in the current language, overriding
                        // any XAML content.
                        cons.Content = PodosatControls.MultiLanguageHelper.GetCaptionCurrentDisplay(item, Tools.CurrentLanguage);
                        spTabs.Children.Add(cons);
                    }
                }
            }

            ApplyRights();
            // For FormulaAtelier no page is opened; only the OrthesisPlantaires tab is marked
            // active and LocationToGo is reset.
            if (LocationToGo != Location.FormulaAtelier)
            {
                OrthesisPlantaires.Activated = false;
                // Opens the first visible tab, unless a requested location was already opened.
                // ApplyRights runs before this, so tabs without rights are skipped.
                foreach (ConsultationTab cons in spTabs.Children)
                {
                    if (!externOpened && cons.Visibility == Visibility.Visible)
                    {
                        ConsultationTab_Clicked(cons);
                        cons.Activated = true;
                        break;
                    }
                }
            }
            else
            {
                LocationToGo = Location.general;
                OrthesisPlantaires.Activated = true;
            }
        }

        /// <summary>
        /// Each tab is collapsed when its profile has no screen right or Screen_View is false.
        /// Mapping: Examinations, ProtocoledExaminations to ProtocoledExam, Receipt to Recette,
        /// Acquisition, FormulaAtelier to OrthesisPlantaires, Letters to Prescription, Synthesis to
        /// Reports, Certificates to Pedicury. Tabs not named here keep their visibility. It only
        /// collapses, never shows, so a tab hidden elsewhere stays hidden.
        /// </summary>
        private void ApplyRights()
        {
            ProfilScreenConfiguration psc = PodosatControls.Tools.GetScreenRight(ScreenTypes.Examinations);
            if (psc == null || psc.Screen_View == false)
            {
                Examinations.Visibility = Visibility.Collapsed;
            }
            psc = PodosatControls.Tools.GetScreenRight(ScreenTypes.ProtocoledExaminations);
            if (psc == null || psc.Screen_View == false)
            {
                ProtocoledExam.Visibility = Visibility.Collapsed;
            }
            psc = PodosatControls.Tools.GetScreenRight(ScreenTypes.Receipt);
            if (psc == null || psc.Screen_View == false)
            {
                Recette.Visibility = Visibility.Collapsed;
            }
            psc = PodosatControls.Tools.GetScreenRight(ScreenTypes.Acquisition);
            if (psc == null || psc.Screen_View == false)
            {
                Acquisitions.Visibility = Visibility.Collapsed;
            }
            psc = PodosatControls.Tools.GetScreenRight(ScreenTypes.FormulaAtelier);
            if (psc == null || psc.Screen_View == false)
            {
                OrthesisPlantaires.Visibility = Visibility.Collapsed;
            }
            psc = PodosatControls.Tools.GetScreenRight(ScreenTypes.Letters);
            if (psc == null || psc.Screen_View == false)
            {
                Prescription.Visibility = Visibility.Collapsed;
            }
            psc = PodosatControls.Tools.GetScreenRight(ScreenTypes.Synthesis);
            if (psc == null || psc.Screen_View == false)
            {
                Reports.Visibility = Visibility.Collapsed;
            }
            psc = PodosatControls.Tools.GetScreenRight(ScreenTypes.Certificates);
            if (psc == null || psc.Screen_View == false)
            {
                Pedicury.Visibility = Visibility.Collapsed;
            }
        }

        public void LoadAppointment(P7DataCenter.VAppointment appointment)
        {
            // Each presenter's Click runs Cp_Click, so choosing a presenter switches the current
            // appointment and patient.
            ConsultationPresenter cp = new ConsultationPresenter(appointment);
            cp.Click += new ConsultationPresenter.ClickEventHandler(Cp_Click);
            // Insertion at Count - 1 keeps the last child of the list at the end; with two
            // children the new presenter lands at index 1, ahead of that last one.
            spConsultationList.Children.Insert(spConsultationList.Children.Count - 1, cp);
        }

        private void Cp_Click(object sender)
        {
            // Overwrites the static current appointment, which the lock step and the
            // appointment-dependent tabs read afterwards.
            Tools.CurrentAppointment = (sender as ConsultationPresenter).CurrentAppointment;
            P7DataCenter.VPatient p = PodosatDataProvider.GetVPatientByID(Tools.CurrentAppointment.Appo_PatientID, Tools.CurrentLanguage);
            // A missing foot size becomes 0. Only the ID, names, birth date, gender and foot size
            // are copied into the new PatientVM.
            Tools.CurrentPatient = new PatientVM(p.Pati_Gender, p.Pati_FootSize.HasValue ? Convert.ToInt32(p.Pati_FootSize) : 0)
            {
                Pati_ID = p.Pati_ID,
                Pati_FirstName = p.Pati_FirstName,
                Pati_LastName = p.Pati_LastName,
                Pati_BirthDate = p.Pati_BirthDate                
            };
        }

        /// <summary>
        /// Moves from the first active, visible tab to the one right after it in spTabs. For
        /// example, with five tabs and the active one at index 2, index 3 is opened and becomes the
        /// only active tab. If the active tab is last, nothing happens.
        /// </summary>
        public void Next()
        {
            foreach (ConsultationTab consultationTab in spTabs.Children)
            {
                if (consultationTab.Activated == true && consultationTab.Visibility == Visibility.Visible)
                {
                    int i = spTabs.Children.IndexOf(consultationTab);
                    if (i < spTabs.Children.Count - 1)
                    {
                        ConsultationTab next = spTabs.Children[i + 1] as ConsultationTab;
                        ConsultationTab_Clicked(next);
                        // All tabs are deactivated before the new one is activated, so exactly one
                        // stays marked.
                        foreach (object cons in spTabs.Children)
                        {
                            (cons as ConsultationTab).Activated = false;
                        }
                        next.Activated = true;
                        break;
                    }
                    else
                    {
                        return;
                    }
                }
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Releases the lock records held by the practitioner, the counterpart of the locks
            // taken on load and on tab clicks.
            if (Tools.CurrentPrat != null)
            {
                PodosatDataProvider.ClearLockRecords(Tools.CurrentPrat.Prac_ID);
            }
            // Any failure while listing or ending the processes, such as one that already exited,
            // is ignored so the unload still finishes.
            try
            {
                foreach (Process process in Process.GetProcessesByName("Sigma"))
                {
                    process.Kill();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
