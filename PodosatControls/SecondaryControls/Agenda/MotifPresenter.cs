using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PodosatControls.SecondaryControls.Agenda
{
    /// <summary>A filter button of the agenda for one appointment type (motif), in the motif's colour: a click turns it on or off.</summary>
    public class MotifPresenter : UserControl
    {
        public delegate void ClickEventHandler(Object sender);
        public event ClickEventHandler Click;

        private readonly Border brdMotif;

        public string MotifCode { get; }

        /// <summary>Whether the agenda shows this motif's appointments (with no motif on, it shows all).</summary>
        public bool On { get; private set; }

        public MotifPresenter(string motifCode, string display, string color)
        {
            MotifCode = motifCode;
            brdMotif = new Border
            {
                Background = (Brush)new BrushConverter().ConvertFromString(color),
                CornerRadius = new CornerRadius(3),
                Margin = new Thickness(2),
                Padding = new Thickness(6, 2, 6, 2),
                BorderBrush = Brushes.Black,
                Opacity = 0.5,
                Cursor = Cursors.Hand,
                Child = new TextBlock { Text = display, Foreground = Brushes.White }
            };
            brdMotif.MouseLeftButtonUp += (s, e) =>
            {
                On = !On;
                brdMotif.Opacity = On ? 1 : 0.5;
                brdMotif.BorderThickness = new Thickness(On ? 2 : 0);
                Click?.Invoke(this);
            };
            Content = brdMotif;
        }
    }
}
