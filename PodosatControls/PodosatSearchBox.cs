/*
 * Wraps a text box that reports a search on Enter, and also whenever a key release leaves the box
 * empty, so clearing the field resets the search.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace PodosatControls
{
    /// <summary>A search field: Enter (or emptying it) raises SearchStarted with the text.</summary>
    public class PodosatSearchBox : UserControl
    {
        public delegate void SearchStartedHandler(string searchText);

        public event SearchStartedHandler SearchStarted;

        private readonly TextBox txtSearch = new TextBox { MinWidth = 150 };

        public string SearchText => txtSearch.Text;

        public PodosatSearchBox()
        {
            txtSearch.KeyUp += (s, e) =>
            {
                // Only KeyUp triggers this, so text cleared without a key, such as through the
                // context menu, raises nothing.
                if (e.Key == Key.Enter || txtSearch.Text.Length == 0)
                    SearchStarted?.Invoke(txtSearch.Text);
            };
            Content = txtSearch;
        }
    }
}
