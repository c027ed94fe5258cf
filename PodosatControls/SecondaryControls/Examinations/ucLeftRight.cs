using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using P7DataCenter;

namespace PodosatControls.SecondaryControls.Examinations
{
    /// <summary>
    /// A finding of an examination on the left and right side: its caption (family "labels", code = the control's
    /// Name), a left and a right button (LeftActive, RightActive; a click raises LeftClicked / RightClicked) and a
    /// comment box (Text; a change raises TextChanged), offered by a click on the caption where Tag names the exam's comment property.
    /// </summary>
    public class ucLeftRight : UserControl
    {
        public delegate void LeftClickedEventHandler(object sender);
        public delegate void RightClickedEventHandler(object sender);
        public delegate void TextChangedEventHandler(object sender);

        public event LeftClickedEventHandler LeftClicked;
        public event RightClickedEventHandler RightClicked;
        public event TextChangedEventHandler TextChanged;

        private readonly TextBlock tbCaption = new TextBlock { Margin = new Thickness(2), TextWrapping = TextWrapping.Wrap, MinWidth = 120 };
        private readonly Button btnLeft = new Button { Content = "G", MinWidth = 30, Margin = new Thickness(2) };
        private readonly Button btnRight = new Button { Content = "D", MinWidth = 30, Margin = new Thickness(2) };
        private readonly TextBox txtComment = new TextBox { MinWidth = 120, Margin = new Thickness(2), Visibility = Visibility.Collapsed };
        private bool leftActive, rightActive, readOnly;
        private string displayCode;

        /// <summary>The caption's code (family "labels"); the control's Name where none is given.</summary>
        public string DisplayCode
        {
            get => displayCode;
            set { displayCode = value; tbCaption.Text = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "labels", value) ?? value; }
        }

        /// <summary>A read-only finding: its sides and comment can't be changed.</summary>
        public bool Readonly
        {
            get => readOnly;
            set { readOnly = value; btnLeft.IsHitTestVisible = !value; btnRight.IsHitTestVisible = !value; txtComment.IsReadOnly = value; }
        }

        /// <summary>A disabled finding is greyed.</summary>
        public bool Disabled
        {
            get => !IsEnabled;
            set => IsEnabled = !value;
        }

        public bool LeftActive
        {
            get => leftActive;
            set { leftActive = value; btnLeft.Background = value ? Tools.BorderActiveBrush : SystemColors.ControlBrush; }
        }

        public bool RightActive
        {
            get => rightActive;
            set { rightActive = value; btnRight.Background = value ? Tools.BorderActiveBrush : SystemColors.ControlBrush; }
        }

        public string Text
        {
            get => txtComment.Text;
            set { txtComment.Text = value; if (!string.IsNullOrEmpty(value)) txtComment.Visibility = Visibility.Visible; }
        }

        public ucLeftRight()
        {
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(2) };
            panel.Children.Add(btnLeft);
            panel.Children.Add(tbCaption);
            panel.Children.Add(btnRight);
            StackPanel root = new StackPanel();
            root.Children.Add(panel);
            root.Children.Add(txtComment);
            Content = root;
            btnLeft.Click += (s, e) => LeftClicked?.Invoke(this);
            btnRight.Click += (s, e) => RightClicked?.Invoke(this);
            tbCaption.MouseLeftButtonUp += (s, e) => { if (Tag != null) FocusTextBox(); };
            txtComment.TextChanged += (s, e) => TextChanged?.Invoke(this);
            Loaded += (s, e) => { if (displayCode == null && !string.IsNullOrEmpty(Name)) DisplayCode = Name; };
        }

        /// <summary>Both sides inactive and no comment.</summary>
        public void Reset()
        {
            LeftActive = false;
            RightActive = false;
            txtComment.Text = "";
            txtComment.Visibility = Visibility.Collapsed;
        }

        /// <summary>Shows a text under the finding in place of the comment box.</summary>
        public void ShowLabel(string text)
        {
            txtComment.Visibility = Visibility.Collapsed;
            ((StackPanel)Content).Children.Add(new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(2) });
        }

        /// <summary>Shows the comment box and puts the caret in it.</summary>
        public void FocusTextBox()
        {
            txtComment.Visibility = Visibility.Visible;
            txtComment.Focus();
        }
    }
}
