/*
 * An editor for writing one prescription under a chosen heading: a coloured title, a scrollable
 * set of phrase buttons, a free text box, and Back and Save buttons. The control is built once and
 * reused. LoadHeader must run before Save, because it sets the heading ID the prescription is
 * filed under and resets the text and the phrases. Clicking a phrase appends its text to the box.
 * Save inserts a prescription on Tools.CurrentAppointment, clears the text and raises Saved, while
 * Back only raises Back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using P7DataCenter;

namespace PodosatControls.SecondaryControls.Prescription
{
    /// <summary>
    /// Writes a prescription under a heading: each of the heading's phrases adds its text, the text can be
    /// edited, and Save stores it on the appointment at work (Saved); Back leaves without saving.
    /// </summary>
    public class PrescriptionPhraser : UserControl
    {
        private readonly TextBlock tbHeader = new TextBlock { Name = "tbHeader", FontSize = 18, Padding = new Thickness(10, 5, 10, 5) };
        private readonly WrapPanel wpLines = new WrapPanel { Margin = new Thickness(5) };
        private readonly TextBox txtPrescription = new TextBox { Name = "txtPrescription", AcceptsReturn = true, TextWrapping = TextWrapping.Wrap, MinHeight = 120, Margin = new Thickness(5) };
        private readonly Button btnBack = new Button { Name = "btnBack", Content = "Back", Margin = new Thickness(5), Padding = new Thickness(10, 3, 10, 3) };
        private readonly Button btnSave = new Button { Name = "btnSave", Content = "Save", Margin = new Thickness(5), Padding = new Thickness(10, 3, 10, 3) };
        private string headerID;

        public event Action<object> Back;
        public event Action<object> Saved;

        public PrescriptionPhraser()
        {
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(btnBack);
            buttons.Children.Add(btnSave);
            DockPanel layout = new DockPanel();
            DockPanel.SetDock(tbHeader, Dock.Top);
            DockPanel.SetDock(buttons, Dock.Bottom);
            // Both bottom-docked elements stack upward in the order they are added. The buttons
            // therefore sit at the very bottom with the text box just above them, and the phrase
            // scroller, added last, fills the space that is left.
            DockPanel.SetDock(txtPrescription, Dock.Bottom);
            layout.Children.Add(tbHeader);
            layout.Children.Add(buttons);
            layout.Children.Add(txtPrescription);
            layout.Children.Add(new ScrollViewer { Content = wpLines, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
            Content = layout;
            btnBack.Click += (s, e) => Back?.Invoke(this);
            btnSave.Click += BtnSave_Click;
            MultiLanguageHelper.InitialiseUserInterface(layout, "PrescriptionPhraser");
        }

        /// <summary>Opens the heading: its phrases, one under the other where compact (beside the headings), else side by side.</summary>
        public void LoadHeader(string headerID, bool compact, string colorCode)
        {
            // Kept for BtnSave_Click; it is null until LoadHeader has run.
            this.headerID = headerID;
            // Throws for a colour string BrushConverter cannot read. At that point only headerID
            // has been changed.
            Brush color = (Brush)new BrushConverter().ConvertFromString(colorCode);
            tbHeader.Text = PodosatDataProvider.GetPrescriptionHeaderByID(headerID)?.Prhe_Display;
            tbHeader.Background = color;
            // Opening a heading drops any unsaved text left from the previous one.
            txtPrescription.Text = "";
            wpLines.Orientation = compact ? Orientation.Vertical : Orientation.Horizontal;
            wpLines.Children.Clear();
            foreach (PrescriptionLine line in PodosatDataProvider.GetPrescriptionLines(headerID))
            {
                // Phrases hidden from the profile on the settings page are left out, as the headings are.
                Parameter shown = PodosatDataProvider.GetParameterByProfil(Tools.CurrentPrat?.Prac_ProfilID, line.Prli_ID);
                if (shown != null && string.Equals(shown.Param_Value, "false", StringComparison.OrdinalIgnoreCase))
                    continue;
                Button phrase = new Button { Content = line.Prli_Display, BorderBrush = color, Margin = new Thickness(3), Padding = new Thickness(8, 3, 8, 3) };
                // The first phrase goes in as it is, and each later one starts on a new line. For
                // example, clicking A and then B gives "A" and then "A", a newline, "B". Text
                // typed by hand counts as well, so a phrase added after typed text also starts on
                // a new line.
                phrase.Click += (s, e) => txtPrescription.Text += (txtPrescription.Text.Length == 0 ? "" : Environment.NewLine) + line.Prli_Display;
                wpLines.Children.Add(phrase);
            }
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            // Blank or whitespace-only text saves nothing and raises no event.
            if (string.IsNullOrWhiteSpace(txtPrescription.Text))
                return;
            PodosatDataProvider.InsertPrescription(new P7DataCenter.Prescription
            {
                Prsc_ID = Guid.NewGuid().ToString(),
                Prsc_AppointmentID = Tools.CurrentAppointment.Appo_ID,
                Prsc_HeaderID = headerID,
                Prsc_Text = txtPrescription.Text,
                Prsc_CreatedBy = Tools.CurrentPrat?.Prac_ID,
                Prsc_CreatedDate = DateTime.Now
            });
            // The text is cleared after the insert, so pressing Save again does not store the same
            // prescription twice.
            txtPrescription.Text = "";
            Saved?.Invoke(this);
        }
    }
}
