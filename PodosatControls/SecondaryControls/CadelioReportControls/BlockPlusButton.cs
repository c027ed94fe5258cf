using System.Windows.Controls;

namespace PodosatControls.SecondaryControls.CadelioReportControls
{
    /// <summary>A button of the template editor that adds a block (its Code: the column count) or a header or footer.</summary>
    public class BlockPlusButton : Button
    {
        private string display;

        public string Display
        {
            get => display;
            set
            {
                display = value;
                Content = "+  " + value;
            }
        }

        public string Code { get; set; }
    }
}
