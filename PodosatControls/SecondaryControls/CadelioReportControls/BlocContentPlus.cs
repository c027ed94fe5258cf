using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PodosatControls.SecondaryControls.CadelioReportControls
{
    /// <summary>A choice of content (ContentCode: text, table, schema-legend, …) for the selected column of a block.</summary>
    public class BlocContentPlus : ContentControl
    {
        public delegate void ClickHandler(object sender, string contentCode);

        /// <summary>Raised with the content code on a click.</summary>
        public event ClickHandler Click;

        private string display;

        public BlocContentPlus()
        {
            Cursor = Cursors.Hand;
            Margin = new Thickness(0, 2, 0, 2);
        }

        public string Display
        {
            get => display;
            set
            {
                display = value;
                Content = "+  " + value;
            }
        }

        public string ContentCode { get; set; }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            Click?.Invoke(this, ContentCode);
        }
    }
}
