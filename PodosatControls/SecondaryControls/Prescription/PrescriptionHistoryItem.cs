/*
 * Shows an earlier appointment as a clickable entry, labelled with its start date in
 * Tools.DateFormat followed by its subject. A left click raises Opened with the entry as sender.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using P7DataCenter;

namespace PodosatControls.SecondaryControls.Prescription
{
    /// <summary>An earlier appointment in the browse list of prescriptions: its date; a click opens it (Opened).</summary>
    public class PrescriptionHistoryItem : UserControl
    {
        public event Action<object> Opened;

        public Appointment CurrentAppointment { get; }

        public PrescriptionHistoryItem(string appointmentID)
        {
            // An unknown ID leaves CurrentAppointment null. The null-conditional reads then give a
            // label with no date or subject instead of throwing.
            CurrentAppointment = PodosatDataProvider.GetAppointmentByID(appointmentID);
            Content = new Border
            {
                BorderBrush = Brushes.LightGray,
                BorderThickness = new Thickness(1),
                Padding = new Thickness(8, 4, 8, 4),
                Background = Brushes.Transparent,
                Cursor = Cursors.Hand,
                Child = new TextBlock { Text = string.Format(Tools.DateFormat, CurrentAppointment?.Appo_StartDate) + " " + CurrentAppointment?.Appo_Subject }
            };
            MouseLeftButtonUp += (s, e) => Opened?.Invoke(this);
        }
    }
}
