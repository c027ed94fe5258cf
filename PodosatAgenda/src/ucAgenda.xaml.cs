/*
 * Hosts the agenda screen. Appointments for the scheduler's visible range, widened by a day on
 * each side, are fetched with the practitioner, room and motif filters and converted by
 * MeetingAppointment.AppointmentListToMeetingAppointmentList. appointmentList keeps the last load
 * and also receives the free-slot placeholders (Appo_ID "-1") that a SlotFinder produces. Creating
 * or opening an appointment is intercepted and shown as an edit or read-only panel on top of
 * grdRightMain, and a PatientEdit overlay can pass a newly created patient to the edit panel.
 * UserControl_Loaded sets up rights, motif buttons and filters before the first load.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using P7DataCenter;
using System.Collections.Generic;
using System.Linq;
using PodosatControls.SecondaryControls.Agenda;
using Telerik.Windows.Controls.ScheduleView;
using PodosatControls;
using PodosatAgenda.Model;
using PodosatLogManager;
using NorbeTro;
using Microsoft.Win32;
using System.IO;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView.ICalendar;
using System.Globalization;

namespace PodosatAgenda {
    /// <summary>
    /// Interaction logic for ucAgenda.xaml
    /// </summary>
    public partial class ucAgenda : UserControl {
        /// <summary>
        /// Raised when the home label is clicked, with the control itself passed as sender.
        /// </summary>
        public delegate void HomeClickedEventHandler(object sender);
        public event HomeClickedEventHandler HomeClicked;
        /// <summary>
        /// Rows last shown in schAgenda; each LoadAppointments call replaces this list, which also
        /// drops any slot placeholders.
        /// </summary>
        private List<VAppointment> appointmentList;

        public ucAgenda() {
            InitializeComponent();
        }

        private void CmbPractitioner_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            LoadAppointments(false);
        }

        private void CmbRoom_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            LoadAppointments(false);
        }


        private CultureInfo currentCulture;
        /// <summary>
        /// Every appointment type ID in provider order, including the first item, which gets no
        /// button; positions here index Tools.StaticColors.
        /// </summary>
        private List<string> motifIDs;
        private bool filtersLoaded;


        /// <summary>
        /// motifIDs is captured before the first entry is removed, so each button's color index
        /// matches the one MeetingAppointment uses for the same type ID. An empty result makes
        /// ret[0] throw; this is caught and logged, and no buttons are added.
        /// </summary>
        private void LoadMotifs() {
            try {
                List<P7DataCenter.CustomClasses.CustomItem> ret = PodosatDataProvider.GetAppoinmentTypes(Tools.CurrentLanguage);
                motifIDs = ret.Select(ro => ro.Value).ToList();
                ret.Remove(ret[0]);
                foreach (var item in ret) {
                    MotifPresenter mp = new MotifPresenter(item.Value, item.Display, Tools.StaticColors[motifIDs.IndexOf(item.Value)]);
                    mp.Click += Mp_Click;
                    wpMotifs.Children.Add(mp);
                }


            } catch (Exception ex) {
                LogManager.ParseError(ex, "LoadMotifs", false);
            }
        }

        private void Mp_Click(object sender) {
            LoadAppointments(false);
        }

        private void tbHome_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            if (HomeClicked != null) {
                HomeClicked(this);
            }
        }

        private void btnAgenda_Click(object sender, RoutedEventArgs e) {
            rcCalendar.SelectedDate = DateTime.Now;
            rcCalendar.DisplayDate = DateTime.Now;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e) {
            MultiLanguageHelper.InitialiseUserInterface(Layoutroot, "PatientEdit");
            tbCurrentDte.Text = DateTime.Now.ToString("MMM yyyy", currentCulture);
            // The rights, motifs and filter lists are read once; the filters reload only once both
            // lists hold their blank first item.
            if (!filtersLoaded) {
                filtersLoaded = true;
                // Rights for the appointments screen; a null result or Screen_Create false blocks
                // both creating and opening appointments in the scheduler.
                right = Tools.GetScreenRight(Tools.ScreenTypes.Apointments);
                LoadMotifs();
                cmbByPractitioner.DisplayMemberPath = "Display";
                cmbByPractitioner.ItemsSource = PodosatDataProvider.GetPractitioners(Tools.CurrentPrat?.Prac_AgencyID, Tools.CurrentLanguage);
                cmbByPractitioner.SelectedIndex = 0;
                MultiLanguageHelper.FillCombobox(cmbByRoom, "Appo_Room", "", true);
                // The handlers are attached only after the initial selections are set, so filling
                // the combos does not trigger filtered loads before the full load below.
                cmbByPractitioner.SelectionChanged += CmbPractitioner_SelectionChanged;
                cmbByRoom.SelectionChanged += CmbRoom_SelectionChanged;
            }
            LoadAppointments(true);
        }

        /// <summary>
        /// With all true, no filter is applied ("none" for practitioner and room, an empty motif
        /// list); otherwise the current combo selections and motif buttons are sent. In both cases
        /// the fetched window runs from one day before to one day after the visible range.
        /// </summary>
        private void LoadAppointments(bool all) {
            if (all) {
                appointmentList = PodosatDataProvider.GetAppointmentList(schAgenda.VisibleRange.Start.AddDays(-1), schAgenda.VisibleRange.End.AddDays(1), "none", "", "none");
            } else {
                string motifsID = "";
                foreach (MotifPresenter mp in wpMotifs.Children) {
                    if (mp.On) {
                        // Builds a comma-led list: buttons with codes A and B switched on give
                        // ",A,B"; with none on, the string stays empty.
                        motifsID += "," + mp.MotifCode;
                    }
                }
                // A combo with no selected item falls back to "none", the same value used for an
                // unfiltered load.
                string cmbByPractitionerID = (cmbByPractitioner.SelectedItem as P7DataCenter.CustomClasses.CustomItem)?.Value ?? "none";
                string cmbByRoomID = (cmbByRoom.SelectedItem as P7DataCenter.CustomClasses.CaptionVM)?.Code ?? "none";
                appointmentList = PodosatDataProvider.GetAppointmentList(schAgenda.VisibleRange.Start.AddDays(-1), schAgenda.VisibleRange.End.AddDays(1), cmbByPractitionerID, motifsID, cmbByRoomID);
            }
            schAgenda.AppointmentsSource = MeetingAppointment.AppointmentListToMeetingAppointmentList(appointmentList, motifIDs);
        }

        private void rcCalendar_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (rcCalendar.SelectedDate != null) {
                // Moving CurrentDate can shift the visible range, which then reloads through
                // schAgenda_VisibleRangeChanged.
                schAgenda.CurrentDate = rcCalendar.SelectedDate.Value;
            }
        }

        private void schAgenda_VisibleRangeChanged(object sender, EventArgs e) {
            try {
                LoadAppointments(false);


            } catch (Exception ex) {
                LogManager.ParseError(ex, "AgendaVisibleRangeChanged", false);
            }
        }


        /// <summary>
        /// Each click adds a new SlotFinder on top of grdDisplay; other handlers read the topmost
        /// child as the active finder.
        /// </summary>
        private void btnFindSlot_Click(object sender, RoutedEventArgs e) {
            SlotFinder sf = new SlotFinder();
            sf.Triggered += Sf_Triggered;
            sf.Closed += Sf_Closed;
            grdDisplay.Children.Add(sf);
        }

        /// <summary>
        /// Removes the slot placeholders from appointmentList and redraws the remaining rows
        /// without fetching again.
        /// </summary>
        private void Sf_Closed(object sender) {
            {
                var toRemove = appointmentList.Where(ro => ro.Appo_ID == "-1").ToList();
                foreach (VAppointment va in toRemove) {
                    appointmentList.Remove(va);
                }
                schAgenda.AppointmentsSource = MeetingAppointment.AppointmentListToMeetingAppointmentList(appointmentList, motifIDs);
            }

        }

        private void Sf_Triggered(object sender) {
            try {
                SlotFinder sf = sender as SlotFinder;
                int duration = sf.Duration;
                List<DateTime> availableSlots = PodosatDataProvider.GetAvailableSlots(sf.PractitionerID, sf.RoomID, duration, schAgenda.VisibleRange.End);
                List<VAppointment> newAppointments = new List<VAppointment>();
                foreach (DateTime dte in availableSlots) {
                    // Each slot becomes a placeholder row with ID "-1" and no motif, so it is
                    // drawn with the placeholder brush, and opening it leads to a prefilled edit
                    // panel.
                    newAppointments.Add(new VAppointment() {
                        Appo_ID = "-1",
                        Appo_StartDate = dte,
                        Appo_Duration = duration,
                        Appo_Subject = ""
                    });
                }
                {
                    // Placeholders from an earlier search are removed first, so repeated searches
                    // replace their slots instead of stacking them.
                    var toRemove = appointmentList.Where(ro => ro.Appo_ID == "-1").ToList();
                    foreach (VAppointment va in toRemove) {
                        appointmentList.Remove(va);
                    }
                }
                appointmentList.AddRange(newAppointments);
                schAgenda.AppointmentsSource = MeetingAppointment.AppointmentListToMeetingAppointmentList(appointmentList, motifIDs);
            } catch (Exception ex) {
                LogManager.ParseError(ex, "SlotFinderTriggered", false);
            }

        }

        private void schAgenda_AppointmentCreating(object sender, AppointmentCreatingEventArgs e) {
            // Cancelling stops the scheduler's own creation; the edit panel below takes its place.
            e.Cancel = true;
            if (right == null || right.Screen_Create == false) {
                return;
            }
            // Any edit or view panel on top of grdRightMain is removed first so that only one
            // appointment panel shows. This reads the last child, so grdRightMain must hold at
            // least one child here.
            if (grdRightMain.Children[grdRightMain.Children.Count - 1] is ucAppointmentEdit) {
                grdRightMain.Children.Remove(grdRightMain.Children[grdRightMain.Children.Count - 1]);
            } else if (grdRightMain.Children[grdRightMain.Children.Count - 1] is ucAppointmentView) {
                grdRightMain.Children.Remove(grdRightMain.Children[grdRightMain.Children.Count - 1]);
            }
            ucAppointmentEdit ae = new ucAppointmentEdit(null, e.Appointment.Start);
            ae.NewPatientClicked += Ae_NewPatientClicked;
            ae.RefreshNeeded += Ae_RefreshNeeded;
            grdRightMain.Children.Add(ae);
        }

        private void Ae_RefreshNeeded(object sender) {
            // When the edit panel asks for a refresh, it and any SlotFinder on top of grdDisplay
            // are closed. The filtered reload then replaces appointmentList, which drops the slot
            // placeholders.
            if (grdRightMain.Children[grdRightMain.Children.Count - 1] is ucAppointmentEdit) {
                grdRightMain.Children.Remove(grdRightMain.Children[grdRightMain.Children.Count - 1]);
            }
            if (grdDisplay.Children[grdDisplay.Children.Count - 1] is SlotFinder) {
                grdDisplay.Children.Remove(grdDisplay.Children[grdDisplay.Children.Count - 1]);
            }
            LoadAppointments(false);
        }

        private void schAgenda_AppointmentEditing(object sender, AppointmentEditingEventArgs e) {
            e.Cancel = true;
            if (right == null || right.Screen_Create == false) {
                return;
            }
            if (grdRightMain.Children[grdRightMain.Children.Count - 1] is ucAppointmentEdit) {
                grdRightMain.Children.Remove(grdRightMain.Children[grdRightMain.Children.Count - 1]);
            } else if (grdRightMain.Children[grdRightMain.Children.Count - 1] is ucAppointmentView) {
                grdRightMain.Children.Remove(grdRightMain.Children[grdRightMain.Children.Count - 1]);
            }
            // A placeholder ID "-1" opens an edit panel prefilled from the topmost SlotFinder; any
            // other ID opens the read-only view for that appointment.
            string appoID = (e.Appointment as MeetingAppointment).AppoID;
            if (appoID == "-1") {
                SlotFinder sf = grdDisplay.Children[grdDisplay.Children.Count - 1] as SlotFinder;
                // Duration comes from the placeholder's span: 09:30 to 10:15 gives 45 minutes.
                double duration = e.Appointment.Duration().TotalMinutes;
                ucAppointmentEdit ae = new ucAppointmentEdit(null, e.Appointment.Start, sf.MotifID, sf.RoomID, sf.PractitionerID, Convert.ToInt32(duration));
                ae.NewPatientClicked += Ae_NewPatientClicked;
                ae.RefreshNeeded += Ae_RefreshNeeded;
                grdRightMain.Children.Add(ae);
            } else {
                ucAppointmentView av = new ucAppointmentView(appoID);
                av.RefreshNeeded += Av_RefreshNeeded;
                av.EditClicked += Av_EditClicked;
                grdRightMain.Children.Add(av);
            }


        }

        private void Ae_NewPatientClicked(object sender) {
            grdNewPatient.Visibility = Visibility.Visible;
            // The overlay hosts a fresh PatientEdit, whose NewPatientCreated result goes to the
            // edit panel on top of grdRightMain.
            PatientEdit pe = new PatientEdit(null, -1,true);
            pe.NewPatientCreated += Pe_NewPatientCreated;
            brdNewPatient.Child = pe;
        }

        private void Pe_NewPatientCreated(string patientId) {
            // The new patient is read back by ID and handed to the panel on top of grdRightMain,
            // which must be a ucAppointmentEdit; the overlay then closes.
            VPatient vp = PodosatDataProvider.GetVPatientByID(patientId,Tools.CurrentLanguage);
            (grdRightMain.Children[grdRightMain.Children.Count - 1] as ucAppointmentEdit).ExternallySelectedPatient = new P7DataCenter.CustomClasses.PatientVM() {
                Pati_ID = patientId,
                Pati_FirstName=vp.Pati_FirstName,
                Pati_LastName=vp.Pati_LastName,
                Pati_BirthDate=vp.Pati_BirthDate
            };
            brdNewPatient.Child = null;
            grdNewPatient.Visibility = Visibility.Collapsed;
        }

        private void Av_EditClicked(object sender) {
            if (grdRightMain.Children[grdRightMain.Children.Count - 1] is ucAppointmentView) {
                grdRightMain.Children.Remove(grdRightMain.Children[grdRightMain.Children.Count - 1]);
            }

            // The view is swapped for an edit panel on the same appointment ID.
            ucAppointmentEdit ae = new ucAppointmentEdit((sender as ucAppointmentView).CurrentAppointment.Appo_ID);
            ae.RefreshNeeded += Ae_RefreshNeeded;
            ae.NewPatientClicked += Ae_NewPatientClicked;
            grdRightMain.Children.Add(ae);
        }

        private void Av_RefreshNeeded(object sender) {
            // Same closing steps as Ae_RefreshNeeded, but for the read-only view panel.
            if (grdRightMain.Children[grdRightMain.Children.Count - 1] is ucAppointmentView) {
                grdRightMain.Children.Remove(grdRightMain.Children[grdRightMain.Children.Count - 1]);
            }
            if (grdDisplay.Children[grdDisplay.Children.Count - 1] is SlotFinder) {
                grdDisplay.Children.Remove(grdDisplay.Children[grdDisplay.Children.Count - 1]);
            }
            LoadAppointments(false);
        }



        private void schAgenda_ShowDialog(object sender, ShowDialogEventArgs e) {
            // Every built-in ScheduleView dialog is suppressed, and this control shows its own
            // panels instead.
            e.Cancel = true;
        }

        P7DataCenter.ProfilScreenConfiguration right;


        private void imgPrint_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            try {
                SaveFileDialog dlg = new SaveFileDialog();
                dlg.Filter = "Fichiers ICS (.ics)|*.ics";
                dlg.ShowDialog();
                if (!string.IsNullOrEmpty(dlg.FileName)) {
                    // A cancelled dialog leaves FileName empty, so nothing is written; an existing
                    // file is overwritten by File.CreateText.
                    using (var writer = File.CreateText(dlg.FileName)) {
                        var exporter = new AppointmentCalendarExporter();
                        // Exports what the scheduler currently holds as iCalendar, including any
                        // slot placeholders on show.
                        var appointments = schAgenda.AppointmentsSource.OfType<MeetingAppointment>();
                        exporter.Export(appointments, writer);
                    }
                }
            } catch (Exception ex) {
                LogManager.ParseError(ex, "ExportAgenda", false);
            }
        }
        

        #region PatientEditPanel
        private void imgClosePatientEdit_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            // Closes the overlay without handing any patient to the edit panel.
            grdNewPatient.Visibility = Visibility.Collapsed;
            brdNewPatient.Child = null;
        }
        #endregion
    }
}
