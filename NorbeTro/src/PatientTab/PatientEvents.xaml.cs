/*
 * Shows the current patient's events as a stack of PatientEvent rows and stores each row when it
 * raises Saved. Rows are built from the database on first load, the add button appends a blank
 * one, and every row is wired to Pe_Saved. A save writes the event, copies its attached document
 * into a per-event folder, then rebuilds every row from the database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using P7DataCenter;
using PodosatControls;
using PodosatControls.SecondaryControls.Patient;
using PodosatLogManager;

namespace NorbeTro.PatientTab
{
    /// <summary>
    /// Logique d'interaction pour PatientEvents.xaml
    /// </summary>
    public partial class PatientEvents : UserControl
    {
        private bool initialised;
        public string LockedBy { get; set; }

        /// <summary>
        /// Rows with no CurrentEvent are skipped, so the list can be shorter than the number of
        /// children in spEvents.
        /// </summary>
        public List<P7DataCenter.PatientEvents> Events
        {
            get
            {
                List<P7DataCenter.PatientEvents> liste = new List<P7DataCenter.PatientEvents>();
                
                foreach (PatientEvent pe in this.spEvents.Children)
                {
                    if (pe != null && pe.CurrentEvent != null)
                        liste.Add(pe.CurrentEvent);
                }
                
                return liste;
            }
        }

        public bool Readonly { get; set; }

        /// <summary>
        /// Readonly is only read on the first Loaded, to collapse grdPlus.
        /// </summary>
        public PatientEvents(bool _readOnly = false)
        {
            InitializeComponent();
            this.Readonly = _readOnly;
        }

        private void btnNewEvent_Click(object sender, RoutedEventArgs e)
        {

            if (!Tools.OptionAvailable(10)) { Tools.ShowVersionMessageBox(); return; }

            // While the consultation is locked, the lock text is passed to the message box and no
            // row is added.
            if (!string.IsNullOrEmpty(this.LockedBy))
            {
                LogManager.TorravexMessageBox(this.LockedBy, Tools.ProductName, false);
                return;
            }

            PatientEvent pe = new PatientEvent(null, false);
            pe.Saved += new PatientEvent.SavedEventHandler(Pe_Saved);
            this.spEvents.Children.Add(pe);
        }

        private void Pe_Saved(object sender)
        {
            PatientEvent pe = sender as PatientEvent;
            // Only the file name is stored in the event; the file itself is copied below into the
            // event's folder.
            if (pe.DocumentPath != null)
            {
                pe.CurrentEvent.Event_DocumentPath = Path.GetFileName(pe.DocumentPath);
            }

            if (pe.ToUpdate)
            {
                PodosatDataProvider.UpdateEvent(pe.CurrentEvent);
            }
            else
            {
                PodosatDataProvider.InsertEvent(pe.CurrentEvent);
            }


            this.spEvents.Children.Remove(sender as PatientEvent);

            // Event_ID is read after the save call. PatientsRoot is joined to the patient id with
            // no separator: root R, patient 12 and event 5 give R12\PatientEventDocuments\5.
            string eventDirectory = String.Format(@"{0}{1}\PatientEventDocuments\{2}", Tools.PatientsRoot, Tools.CurrentPatient.Pati_ID, pe.CurrentEvent.Event_ID);

            if (!Directory.Exists(eventDirectory))
                Directory.CreateDirectory(eventDirectory);

            string fileName = String.Format(@"{0}\{1}", eventDirectory, Path.GetFileName(pe.DocumentPath));

            // File.Copy without overwrite throws when the target exists, so an earlier copy with
            // the same name is deleted first.
            if (File.Exists(fileName))
                File.Delete(fileName);

            if (pe.DocumentPath != null)
                File.Copy(pe.DocumentPath, fileName);

            this.spEvents.Children.Remove(sender as PatientEvent);

            this.FillEvents();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

            // The lock is re-read on every load, but rows only receive it when FillEvents runs, on
            // first load or after a save.
            if (Tools.CurrentAppointment != null)
            {
                this.LockedBy = PodosatDataProvider.LockedBy(Tools.CurrentPrat.Prac_ID, "consultation", Tools.CurrentAppointment.Appo_ID, Tools.CurrentLanguage);
            }

            if (!this.initialised)
            {
                if(this.Readonly)
                {
                    this.grdPlus.Visibility = Visibility.Collapsed;
                }

                this.FillEvents();
                this.dgEvents.DataContext = this;
                initialised = true;
            }
        }

        private void FillEvents()
        {
            // Without a current patient the rows are left as they are; otherwise clearing first
            // keeps a rebuild from duplicating rows.
            if (Tools.CurrentPatient != null)
            {
                List<P7DataCenter.PatientEvents> events = PodosatDataProvider.GetEventsOfPatient(Tools.CurrentPatient.Pati_ID);

                this.spEvents.Children.Clear();
                foreach (P7DataCenter.PatientEvents item in events)
                {
                    PatientEvent pe = new PatientEvent(item.Event_ID, true);
                    pe.LockedBy = this.LockedBy;
                    pe.Saved += new PatientEvent.SavedEventHandler(Pe_Saved);
                    this.spEvents.Children.Add(pe);
                }
            }
        }
    }
}
