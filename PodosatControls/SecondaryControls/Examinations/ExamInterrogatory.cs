using System.Windows;
using System.Windows.Controls;
using P7DataCenter;

namespace PodosatControls.SecondaryControls.Examinations
{
    /// <summary>
    /// The remarks of an examination (module code, e.g. "walking-exam", and exam ID): the comment, editable unless
    /// read-only; Save raises Saved with the text in CommentPhrase.
    /// </summary>
    public class ExamInterrogatory : UserControl
    {
        public delegate void SavedEventHandler(object sender);

        public event SavedEventHandler Saved;

        private readonly TextBox txtComment = new TextBox { AcceptsReturn = true, TextWrapping = TextWrapping.Wrap, MinHeight = 120, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };

        public string CommentPhrase { get => txtComment.Text; set => txtComment.Text = value ?? ""; }

        public ExamInterrogatory(string modulCode, string examID, string comment, bool readOnly)
        {
            txtComment.Text = comment ?? "";
            txtComment.IsReadOnly = readOnly;
            Button btnSave = new Button { Content = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "labels", "save") ?? "Enregistrer", HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 5, 0, 0), Padding = new Thickness(10, 4, 10, 4), IsEnabled = !readOnly };
            btnSave.Click += (s, e) => Saved?.Invoke(this);
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(btnSave, Dock.Bottom);
            panel.Children.Add(btnSave);
            panel.Children.Add(txtComment);
            Content = panel;
        }
    }
}
