using System.Windows;
using System.Windows.Controls;
using P7DataCenter;

namespace PodosatControls.SecondaryControls.Personnalisation
{
    /// <summary>
    /// A caption of a family, its text in the language at work edited in place; the line of an empty code
    /// adds a caption to the family. Saving raises Saved.
    /// </summary>
    public class CustomCaptionLine : UserControl
    {
        public delegate void SavedEventHandler(object sender);

        public event SavedEventHandler Saved;

        private readonly TextBox txtCaption = new TextBox { MinWidth = 200 };

        public string Family { get; }

        public string Code { get; }

        public CustomCaptionLine(string family, string code)
        {
            Family = family;
            Code = code;
            if (!string.IsNullOrEmpty(code))
            {
                txtCaption.Text = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, family, code);
            }
            Button btnSave = new Button { Content = string.IsNullOrEmpty(code) ? "+" : "OK", Width = 30, Margin = new Thickness(4, 0, 0, 0) };
            btnSave.Click += (s, e) => Save();
            StackPanel line = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(2) };
            line.Children.Add(txtCaption);
            line.Children.Add(btnSave);
            Content = line;
        }

        private void Save()
        {
            if (txtCaption.Text.Trim().Length == 0) return;
            PodosatDataProvider.SaveCaptionText(Family, Code, Tools.CurrentLanguage, txtCaption.Text);
            Saved?.Invoke(this);
        }
    }
}
