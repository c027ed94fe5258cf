using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PodosatControls.SecondaryControls.Impressions
{
    /// <summary>A merge field of the print configurator's list: its caption; a click inserts it (Tag holds the field).</summary>
    public class ImpressionFieldPresenter : Border
    {
        private readonly TextBlock text = new TextBlock { Margin = new Thickness(6, 3, 6, 3), TextWrapping = TextWrapping.Wrap };

        public event Action<object> Click;

        public ImpressionFieldPresenter()
        {
            Child = text;
            Cursor = Cursors.Hand;
            Background = Brushes.Transparent;
            Margin = new Thickness(40, 1, 10, 1);
            MouseLeftButtonUp += (s, e) => Click?.Invoke(this);
        }

        public string Display { get => text.Text; set => text.Text = value; }
    }
}
