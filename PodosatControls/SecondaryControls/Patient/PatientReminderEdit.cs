using System;
using System.Windows;
using System.Windows.Controls;
using P7DataCenter;

namespace PodosatControls.SecondaryControls.Patient
{
    /// <summary>A reminder being written: its date and message. It can be saved once both are given.</summary>
    public class PatientReminderEdit : UserControl
    {
        private readonly DatePicker dtDate = new DatePicker { Name = "dtDate", Margin = new Thickness(0, 0, 5, 0) };
        private readonly TextBox txtMessage = new TextBox { Name = "txtMessage", MinWidth = 200, TextWrapping = TextWrapping.Wrap, AcceptsReturn = true };
        private readonly Reminder reminder;

        /// <summary>The reminder with the date and message typed.</summary>
        public Reminder CurrentReminder
        {
            get
            {
                reminder.Remi_Date = dtDate.SelectedDate;
                reminder.Remi_Message = txtMessage.Text;
                return reminder;
            }
        }

        public PatientReminderEdit(Reminder reminder)
        {
            this.reminder = reminder ?? new Reminder { Remi_Date = DateTime.Today };
            dtDate.SelectedDate = this.reminder.Remi_Date;
            txtMessage.Text = this.reminder.Remi_Message;
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(5, 2, 5, 2) };
            panel.Children.Add(dtDate);
            panel.Children.Add(txtMessage);
            Content = panel;
        }

        /// <summary>Whether a date and a message are given; the missing field is marked.</summary>
        public bool CanSaveReminder()
        {
            dtDate.BorderBrush = dtDate.SelectedDate == null ? Tools.BorderActiveBrush : Tools.BorderInactiveBrush;
            txtMessage.BorderBrush = string.IsNullOrWhiteSpace(txtMessage.Text) ? Tools.BorderActiveBrush : Tools.BorderInactiveBrush;
            return dtDate.SelectedDate != null && !string.IsNullOrWhiteSpace(txtMessage.Text);
        }
    }
}
