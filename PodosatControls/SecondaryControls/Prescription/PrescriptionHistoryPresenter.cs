/*
 * Lists the prescriptions of one earlier appointment under its date, each one beside a Copy
 * button. Copy inserts a new prescription with a fresh ID on Tools.CurrentAppointment. The new
 * prescription keeps the heading and text, but records the current practitioner and the current
 * time as its creator. NeedsRefresh is then raised so a listener can reload the current
 * appointment's list. The panel's texts are passed through the "PrescriptionMain" translation only
 * after every line has been added.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using P7DataCenter;

namespace PodosatControls.SecondaryControls.Prescription
{
    /// <summary>
    /// The prescriptions of an earlier appointment; each can be copied to the appointment at work, after
    /// which NeedsRefresh asks for the current list to be read again.
    /// </summary>
    public class PrescriptionHistoryPresenter : UserControl
    {
        public event Action<object> NeedsRefresh;

        public Appointment CurrentAppointment { get; }

        public PrescriptionHistoryPresenter(string appointmentID)
        {
            CurrentAppointment = PodosatDataProvider.GetAppointmentByID(appointmentID);
            StackPanel panel = new StackPanel { Margin = new Thickness(10, 5, 10, 5) };
            panel.Children.Add(new TextBlock { Text = string.Format(Tools.DateFormat, CurrentAppointment?.Appo_StartDate), FontSize = 16 });
            foreach (P7DataCenter.Prescription prescription in PodosatDataProvider.GetPrescriptionsOfAppointment(appointmentID))
            {
                DockPanel line = new DockPanel();
                Button btnCopy = new Button { Name = "btnCopy", Content = "Copy", VerticalAlignment = VerticalAlignment.Center, Padding = new Thickness(8, 2, 8, 2) };
                // The lambda captures the foreach variable, which since C# 5 is a fresh variable
                // on each pass, so every button copies its own prescription.
                btnCopy.Click += (s, e) =>
                {
                    PodosatDataProvider.InsertPrescription(new P7DataCenter.Prescription
                    {
                        Prsc_ID = Guid.NewGuid().ToString(),
                        Prsc_AppointmentID = Tools.CurrentAppointment.Appo_ID,
                        Prsc_HeaderID = prescription.Prsc_HeaderID,
                        Prsc_Text = prescription.Prsc_Text,
                        Prsc_CreatedBy = Tools.CurrentPrat?.Prac_ID,
                        Prsc_CreatedDate = DateTime.Now
                    });
                    NeedsRefresh?.Invoke(this);
                };
                DockPanel.SetDock(btnCopy, Dock.Right);
                line.Children.Add(btnCopy);
                line.Children.Add(new PrescriptionPresenter(prescription));
                panel.Children.Add(line);
            }
            Content = panel;
            MultiLanguageHelper.InitialiseUserInterface(panel, "PrescriptionMain");
        }
    }
}
