using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Torravex2DVisiolib
{
    /// <summary>A scan in the Visio list: its title and date. A click raises Clicked, its cross Deleted.</summary>
    public class VisioImagePresenter : UserControl
    {
        public delegate void ClickedEventHandler(object sender);

        public delegate void DeletedEventHandler(VisioVM sender);

        public event ClickedEventHandler Clicked;

        public event DeletedEventHandler Deleted;

        public VisioVM CurrentVisio { get; }

        public VisioImagePresenter(VisioVM visio)
        {
            CurrentVisio = visio;
            // A Transparent background, unlike null, makes the empty parts of the grid
            // hit-testable, so MouseLeftButtonUp fires anywhere on the row.
            Grid grid = new Grid { Height = 50, Margin = new Thickness(5, 2, 5, 2), Background = Brushes.Transparent, Cursor = Cursors.Hand };
            // The right margin of 40 keeps the text clear of the 30-wide delete button aligned to
            // the right.
            StackPanel text = new StackPanel { Margin = new Thickness(5, 0, 40, 0), VerticalAlignment = VerticalAlignment.Center };
            text.Children.Add(new TextBlock { Text = visio.Name, FontWeight = FontWeights.Bold });
            text.Children.Add(new TextBlock { Text = string.Format("{0:dd/MM/yyyy HH:mm}", visio.Date) });
            Button remove = new Button { Content = "X", Width = 30, Height = 30, HorizontalAlignment = HorizontalAlignment.Right };
            remove.Click += (s, e) => Deleted?.Invoke(CurrentVisio);
            grid.MouseLeftButtonUp += (s, e) => Clicked?.Invoke(this);
            grid.Children.Add(text);
            grid.Children.Add(remove);
            Content = new Border { BorderBrush = Brushes.LightGray, BorderThickness = new Thickness(0, 0, 0, 1), Child = grid };
        }
    }
}
