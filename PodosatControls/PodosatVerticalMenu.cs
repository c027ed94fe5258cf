using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Markup;

namespace PodosatControls
{
    /// <summary>
    /// A column of entries (PodosatVerticalMenuItem, named); a click on one marks it active and raises MenuClick
    /// with the entry as sender. OnlyImage hides the entries' captions.
    /// </summary>
    [ContentProperty("Items")]
    public class PodosatVerticalMenu : ContentControl
    {
        public delegate void MenuClickEventHandler(object sender);

        public event MenuClickEventHandler MenuClick;

        private readonly StackPanel panel = new StackPanel();
        private bool onlyImage;

        public ObservableCollection<PodosatVerticalMenuItem> Items { get; } = new ObservableCollection<PodosatVerticalMenuItem>();

        public bool OnlyImage
        {
            get => onlyImage;
            set { onlyImage = value; foreach (PodosatVerticalMenuItem item in Items) item.OnlyImage = value; }
        }

        public PodosatVerticalMenu()
        {
            Content = panel;
            Items.CollectionChanged += (s, e) =>
            {
                if (e.OldItems != null) foreach (PodosatVerticalMenuItem item in e.OldItems) { panel.Children.Remove(item); item.Click -= Item_Click; }
                if (e.NewItems != null) foreach (PodosatVerticalMenuItem item in e.NewItems) { panel.Children.Add(item); item.Click += Item_Click; item.OnlyImage = onlyImage; }
            };
        }

        /// <summary>Does what a click on the entry of that name does; nothing where there is none.</summary>
        public void ClickButton(string name)
        {
            PodosatVerticalMenuItem item = Items.FirstOrDefault(ro => ro.Name == name);
            if (item != null) Item_Click(item);
        }

        private void Item_Click(object sender)
        {
            foreach (PodosatVerticalMenuItem item in Items) item.Active = item == sender;
            MenuClick?.Invoke(sender);
        }
    }
}
