using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PodosatLogManager;

namespace PodosatControls.SecondaryControls.Personnalisation
{
    /// <summary>
    /// A choice (ID and label) that a click switches on or off (Active: the other choices of its panel go off) and then raises Click; while LockedBy holds
    /// a lock message, the click shows it and changes nothing.
    /// </summary>
    public class CustomRadioButton : UserControl
    {
        public delegate void ClickEventHandler(object sender);

        public event ClickEventHandler Click;

        private readonly Border band = new Border { BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(3), Padding = new Thickness(8, 4, 8, 4), Margin = new Thickness(2) };
        private bool active;

        public string ID { get; }
        public string DisplayText { get; }
        public string LockedBy { get; set; }

        public bool Active
        {
            get => active;
            set { active = value; band.BorderBrush = value ? Tools.BorderActiveBrush : Tools.BorderInactiveBrush; band.Background = value ? Brushes.LightGray : Brushes.White; }
        }

        public CustomRadioButton(string id, string label)
        {
            ID = id;
            DisplayText = label;
            band.Child = new TextBlock { Text = label };
            Content = band;
            Cursor = System.Windows.Input.Cursors.Hand;
            Active = false;
            band.MouseLeftButtonUp += (s, e) =>
            {
                if (!string.IsNullOrEmpty(LockedBy)) { LogManager.TorravexMessageBox(LockedBy, Tools.ProductName); return; }
                Active = !Active;
                if (Active && Parent is Panel panel)
                    foreach (UIElement other in panel.Children) if (other is CustomRadioButton sibling && sibling != this) sibling.Active = false;
                Click?.Invoke(this);
            };
        }
    }
}
