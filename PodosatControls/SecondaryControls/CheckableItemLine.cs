using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PodosatControls.SecondaryControls
{
    /// <summary>
    /// A line of the settings lists: a check box and a label (a click on the label raises Clicked, a click on
    /// the box raises Checked); or, for a new item, a text box and an add button that raises Saved.
    /// </summary>
    public class CheckableItemLine : UserControl
    {
        public delegate void ClickedEventHandler(object sender);
        public delegate void CheckedEventHandler(object sender);
        public delegate void SavedEventHandler(object sender);

        public event ClickedEventHandler Clicked;
        public event CheckedEventHandler Checked;
        public event SavedEventHandler Saved;

        private readonly CheckBox chkItem = new CheckBox { VerticalAlignment = VerticalAlignment.Center };
        private readonly TextBox txtNew = new TextBox { MinWidth = 150 };

        /// <summary>The item's parent (a header's ID), where it has one.</summary>
        public string HeaderID { get; }

        protected string ItemID { get; }

        public bool IsChecked => chkItem.IsChecked == true;

        /// <summary>The text typed in a new item's line.</summary>
        public string NewText => txtNew.Text;

        public CheckableItemLine(string headerID, string itemID, string display, bool isChecked, bool isNew)
        {
            HeaderID = headerID;
            ItemID = itemID;
            StackPanel line = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(2) };
            if (isNew)
            {
                Button btnAdd = new Button { Content = "+", Width = 22, Margin = new Thickness(4, 0, 0, 0) };
                btnAdd.Click += (s, e) => { if (NewText.Trim().Length > 0) Saved?.Invoke(this); };
                line.Children.Add(txtNew);
                line.Children.Add(btnAdd);
            }
            else
            {
                chkItem.IsChecked = isChecked;
                chkItem.Click += (s, e) => OnChecked();
                TextBlock tbLabel = new TextBlock { Text = display, Margin = new Thickness(4, 0, 0, 0), Cursor = Cursors.Hand };
                tbLabel.MouseLeftButtonUp += (s, e) => Clicked?.Invoke(this);
                line.Children.Add(chkItem);
                line.Children.Add(tbLabel);
            }
            Content = line;
        }

        protected virtual void OnChecked()
        {
            Checked?.Invoke(this);
        }
    }
}
