using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using P7DataCenter;
using PodosatLogManager;

namespace PodosatControls.SecondaryControls.Patient
{
    /// <summary>
    /// An event of the patient's history: year, month, type (family "EventType"), name, information and
    /// an attached file. A stored event is read by its ID; Save raises Saved, and the owner stores it.
    /// </summary>
    public class PatientEvent : UserControl
    {
        public delegate void SavedEventHandler(object sender);

        public event SavedEventHandler Saved;

        private readonly TextBox txtYear = new TextBox { Name = "txtYear", Width = 50 };
        private readonly TextBox txtMonth = new TextBox { Name = "txtMonth", Width = 40 };
        private readonly ComboBox cmbType = new ComboBox { Name = "cmbType", MinWidth = 100 };
        private readonly TextBox txtName = new TextBox { Name = "txtName", MinWidth = 120 };
        private readonly TextBox txtInformations = new TextBox { Name = "txtInformations", MinWidth = 150, TextWrapping = TextWrapping.Wrap };
        private readonly TextBlock tbDocument = new TextBlock { Name = "tbDocument", VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(5, 0, 5, 0) };

        /// <summary>The event with the fields typed (a new one carries the current patient's ID).</summary>
        public P7DataCenter.PatientEvents CurrentEvent { get; private set; }

        /// <summary>The file chosen to attach (its full path); null where none was chosen.</summary>
        public string DocumentPath { get; private set; }

        /// <summary>Whether the event is a stored one (saved by an update), else a new one.</summary>
        public bool ToUpdate { get; }

        /// <summary>The message naming who holds the consultation; while set, the event can't be saved.</summary>
        public string LockedBy { get; set; }

        public PatientEvent(string eventID, bool stored)
        {
            ToUpdate = stored && eventID != null;
            MultiLanguageHelper.FillCombobox(cmbType, "EventType", "", true);
            CurrentEvent = ToUpdate ? PodosatDataProvider.GetEventByID(eventID) : new P7DataCenter.PatientEvents { Event_PatientID = Tools.CurrentPatient?.Pati_ID, Event_CreatedBy = Tools.CurrentPrat?.Prac_ID };
            txtYear.Text = CurrentEvent.Event_Year?.ToString();
            txtMonth.Text = CurrentEvent.Event_Month;
            cmbType.SelectedValue = CurrentEvent.Event_Type;
            txtName.Text = CurrentEvent.Event_Name;
            txtInformations.Text = CurrentEvent.Event_Informations;
            tbDocument.Text = CurrentEvent.Event_DocumentPath;

            Button btnDocument = new Button { Name = "btnDocument", Content = "📎" };
            Button btnSave = new Button { Name = "btnSave", Content = "✔", Margin = new Thickness(5, 0, 0, 0) };
            btnDocument.Click += BtnDocument_Click;
            btnSave.Click += BtnSave_Click;
            WrapPanel panel = new WrapPanel { Margin = new Thickness(5, 2, 5, 2) };
            foreach (UIElement element in new UIElement[] { txtYear, txtMonth, cmbType, txtName, txtInformations, btnDocument, tbDocument, btnSave })
                panel.Children.Add(element);
            Content = panel;
        }

        private void BtnDocument_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            if (dlg.ShowDialog() == true)
            {
                DocumentPath = dlg.FileName;
                tbDocument.Text = System.IO.Path.GetFileName(dlg.FileName);
            }
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(LockedBy))
            {
                LogManager.TorravexMessageBox(LockedBy, Tools.ProductName, false);
                return;
            }
            CurrentEvent.Event_Year = int.TryParse(txtYear.Text, out int year) ? year : (int?)null;
            CurrentEvent.Event_Month = txtMonth.Text;
            CurrentEvent.Event_Type = cmbType.SelectedValue as string;
            CurrentEvent.Event_Name = txtName.Text;
            CurrentEvent.Event_Informations = txtInformations.Text;
            Saved?.Invoke(this);
        }
    }
}
