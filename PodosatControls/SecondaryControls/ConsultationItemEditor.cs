/*
 * Edits the agenda's appointment types as a stack of lines: one per stored type, then an empty
 * line for a new type. Each line's button saves its label and duration through
 * PodosatDataProvider.SaveAppointmentType, then rebuilds every line from the provider, so the list
 * shows what was stored.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using P7DataCenter;
using P7DataCenter.CustomClasses;

namespace PodosatControls.SecondaryControls
{
    /// <summary>The appointment types of the agenda: label and duration (minutes) of each, saved line by line, and a line for a new type.</summary>
    public class ConsultationItemEditor : UserControl
    {
        private readonly StackPanel spTypes = new StackPanel();

        public ConsultationItemEditor()
        {
            Content = spTypes;
            LoadTypes();
        }

        private void LoadTypes()
        {
            spTypes.Children.Clear();
            // Items whose Value is empty are skipped; Value becomes the line's type ID, Display
            // its label and Tag its duration text.
            foreach (CustomItem type in PodosatDataProvider.GetAppoinmentTypes(Tools.CurrentLanguage).Where(ro => ro.Value != ""))
            {
                spTypes.Children.Add(TypeLine(type.Value, type.Display, type.Tag));
            }
            spTypes.Children.Add(TypeLine(null, "", ""));
        }

        private UIElement TypeLine(string typeID, string label, string duration)
        {
            TextBox txtLabel = new TextBox { Text = label, Width = 200 };
            TextBox txtDuration = new TextBox { Text = duration, Width = 50, Margin = new Thickness(4, 0, 0, 0) };
            Button btnSave = new Button { Content = typeID == null ? "+" : "OK", Width = 30, Margin = new Thickness(4, 0, 0, 0) };
            btnSave.Click += (s, e) =>
            {
                if (txtLabel.Text.Trim().Length == 0) return;
                // A duration that does not parse as a short (empty, letters, above 32767) is saved
                // as 0, since TryParse sets minutes to 0 on failure.
                short.TryParse(txtDuration.Text, out short minutes);
                // The new-type line has a null typeID and gets a fresh GUID; other lines keep
                // their ID.
                PodosatDataProvider.SaveAppointmentType(new AppointmentType { Apty_ID = typeID ?? Guid.NewGuid().ToString(), Apty_Label = txtLabel.Text, Apty_Duration = minutes, Apty_CreatedBy = Tools.CurrentPrat.Prac_ID, Apty_CreatedDate = DateTime.Now });
                LoadTypes();
            };
            StackPanel line = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(2) };
            line.Children.Add(txtLabel);
            line.Children.Add(txtDuration);
            line.Children.Add(btnSave);
            return line;
        }
    }
}
