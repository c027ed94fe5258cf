/*
 * Row that only displays one reminder's date and message; the reminder given is kept as
 * CurrentReminder.
 */
using System.Windows;
using System.Windows.Controls;
using P7DataCenter;

namespace PodosatControls.SecondaryControls.Patient
{
    /// <summary>A reminder of the patient: its date and its message.</summary>
    public class PatientReminderView : UserControl
    {
        public Reminder CurrentReminder { get; }

        public PatientReminderView(Reminder reminder, string patientID, bool editable)
        {
            CurrentReminder = reminder;
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(5, 2, 5, 2) };
            // Tools.DateFormat is used as a composite format string; a null Remi_Date is formatted
            // as an empty string in its place.
            panel.Children.Add(new TextBlock { Text = string.Format(Tools.DateFormat, reminder.Remi_Date), MinWidth = 80 });
            panel.Children.Add(new TextBlock { Text = reminder.Remi_Message, TextWrapping = TextWrapping.Wrap });
            Content = panel;
        }
    }
}
