using System.Windows;
using System.Windows.Controls;

namespace PodosatControls.SecondaryControls.Pedicury
{
    /// <summary>
    /// The comment of a pathology on the pedicure examination: its caption (Display) with the number of its marks
    /// (Count), and the text. TextChanged is raised when the practitioner edits the text, not when Text is set.
    /// </summary>
    public class PedicuryComment : UserControl
    {
        public delegate void TextChangedEventHandler(object sender);

        public event TextChangedEventHandler TextChanged;

        private readonly TextBlock tbDisplay = new TextBlock { FontWeight = FontWeights.Bold, Margin = new Thickness(0, 0, 0, 2) };
        private readonly TextBox txtComment = new TextBox { TextWrapping = TextWrapping.Wrap, AcceptsReturn = true, MinHeight = 40 };
        private string display;
        private int count;
        private bool setting;

        public string Display
        {
            get => display;
            set { display = value; ShowHeader(); }
        }

        public int Count
        {
            get => count;
            set { count = value; ShowHeader(); }
        }

        public string Text
        {
            get => txtComment.Text;
            set { setting = true; txtComment.Text = value ?? ""; setting = false; }
        }

        public bool Enabled
        {
            get => !txtComment.IsReadOnly;
            set => txtComment.IsReadOnly = !value;
        }

        public PedicuryComment()
        {
            Margin = new Thickness(10, 4, 10, 4);
            StackPanel panel = new StackPanel();
            panel.Children.Add(tbDisplay);
            panel.Children.Add(txtComment);
            Content = panel;
            txtComment.TextChanged += (s, e) => { if (!setting) TextChanged?.Invoke(this); };
        }

        /// <summary>Clears the text shown, as Text = "" does, without raising TextChanged.</summary>
        public void ResetText()
        {
            Text = string.Empty;
        }

        private void ShowHeader()
        {
            tbDisplay.Text = display + " (" + count + ")";
        }
    }
}
