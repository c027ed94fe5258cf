// Stand-in for TX Text Control's TXTextControl.WPF.RibbonReportingTab: a plain ribbon tab.
using System.Windows.Controls.Ribbon;

namespace TXTextControl.WPF
{
    public class RibbonReportingTab : RibbonTab
    {
        /// <summary>The names of the tab's items (resources and element names).</summary>
        public enum RibbonItem
        {
            Field,
            DeleteField,
            RemoveDataSource
        }
    }
}
