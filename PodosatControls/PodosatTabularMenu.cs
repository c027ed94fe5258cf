/*
 * Keeps a horizontal StackPanel of tabs in step with MenuItems, so each add, remove or reset of
 * the collection is copied into the panel's children, and tabs show in the order they were added.
 * The active tab is not stored apart; it is read from and written to each item's Active flag.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Controls;

namespace PodosatControls
{
    /// <summary>
    /// A row of tabs (MenuItems), one of them active at a time.
    /// </summary>
    public class PodosatTabularMenu : ContentControl
    {
        private readonly StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };

        public ObservableCollection<PodosatTabularMenuItem> MenuItems { get; } = new ObservableCollection<PodosatTabularMenuItem>();

        /// <summary>The active tab; setting it makes the other tabs inactive.</summary>
        public PodosatTabularMenuItem ActiveMenuItem
        {
            get => MenuItems.FirstOrDefault(ro => ro.Active);
            set
            {
                // Setting null, or a tab that is not in MenuItems, leaves every tab inactive.
                foreach (PodosatTabularMenuItem item in MenuItems) item.Active = item == value;
            }
        }

        public PodosatTabularMenu()
        {
            Content = panel;
            MenuItems.CollectionChanged += (s, e) =>
            {
                // A Reset, as raised by Clear, carries no OldItems, so the panel must be emptied
                // here or the old tabs would stay on screen.
                if (e.Action == NotifyCollectionChangedAction.Reset) panel.Children.Clear();
                if (e.OldItems != null) foreach (PodosatTabularMenuItem item in e.OldItems) panel.Children.Remove(item);
                if (e.NewItems != null) foreach (PodosatTabularMenuItem item in e.NewItems) panel.Children.Add(item);
            };
        }
    }
}
