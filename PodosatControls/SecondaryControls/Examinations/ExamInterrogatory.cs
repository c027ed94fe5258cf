using System.Windows;
using System.Windows.Controls;
using P7DataCenter;

namespace PodosatControls.SecondaryControls.Examinations
{
    /// <summary>
    /// The remarks of an examination (module code, e.g. "walking-exam", and exam ID): the comment, editable unless
    /// read-only; Save raises Saved with the text in CommentPhrase. Above it, the checklist that the settings keep
    /// for the exam (the items of the interrogatory header of the module's code that the practitioner's profile
    /// shows): a click on an item adds it to the remark, a line each.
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
            WrapPanel checklist = new WrapPanel { Margin = new Thickness(0, 0, 0, 5) };
            foreach (InterrogatoryChild item in PodosatDataProvider.GetInterrogatoryChildrenByCode(modulCode))
            {
                // As Personnalisation: an item is shown unless its profile parameter says "false".
                Parameter shown = PodosatDataProvider.GetParameterByProfil(Tools.CurrentPrat.Prac_ProfilID, item.Inch_ID);
                if (shown != null && shown.Param_Value?.ToLower() == "false") continue;
                Button btnItem = new Button { Content = item.Inch_Label, Margin = new Thickness(0, 0, 5, 5), Padding = new Thickness(6, 2, 6, 2), IsEnabled = !readOnly };
                btnItem.Click += (s, e) => txtComment.Text = string.IsNullOrEmpty(txtComment.Text) ? item.Inch_Label : txtComment.Text.TrimEnd() + "\n" + item.Inch_Label;
                checklist.Children.Add(btnItem);
            }
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(checklist, Dock.Top);
            panel.Children.Add(checklist);
            DockPanel.SetDock(btnSave, Dock.Bottom);
            panel.Children.Add(btnSave);
            panel.Children.Add(txtComment);
            Content = panel;
        }
    }
}
