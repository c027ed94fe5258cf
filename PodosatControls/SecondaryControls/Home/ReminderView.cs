using System;
using System.Windows;
using System.Windows.Controls;
using P7DataCenter.CustomClasses;

namespace PodosatControls.SecondaryControls.Home
{
    /// <summary>A reminder on the home page: its date, patient and message, and a button to edit it.</summary>
    public class ReminderView : UserControl
    {
        public delegate void EditClickedEventHandler(Object sender);
        public event EditClickedEventHandler EditClicked;

        public ReminderVM CurrentReminder { get; }

        public ReminderView(ReminderVM reminder)
        {
            CurrentReminder = reminder;
            Grid grid = new Grid { Margin = new Thickness(5, 2, 5, 2) };
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            StackPanel text = new StackPanel();
            text.Children.Add(new TextBlock { Text = string.Format(Tools.DateFormat, reminder.Remi_Date) + (string.IsNullOrEmpty(reminder.PatientFullName) ? "" : " - " + reminder.PatientFullName), FontWeight = FontWeights.Bold });
            text.Children.Add(new TextBlock { Text = reminder.Remi_Message, TextWrapping = TextWrapping.Wrap });
            Button btnEdit = new Button { Content = "...", Width = 24, VerticalAlignment = VerticalAlignment.Top };
            btnEdit.Click += (s, e) => EditClicked?.Invoke(this);
            Grid.SetColumn(btnEdit, 1);
            grid.Children.Add(text);
            grid.Children.Add(btnEdit);
            Content = grid;
        }
    }
}
