/*
 * Displays one node of a report-field tree as a clickable row and raises ItemSelected with that
 * node when it is clicked; the hosting panel decides whether to drill down or accept it. On load,
 * each row sets its border from its position among the parent Panel's children, so a stack of rows
 * looks like one rounded box.
 */
using P7DataCenter.Models;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace LanbeTo.Controls
{
    /// <summary>
    /// Interaction logic for CustomReportFieldItem.xaml
    /// </summary>
    public partial class CustomReportFieldItem : UserControl
    {
        public event ItemSelectedEventHandler ItemSelected;
        public ReportItemVM CurrentItem { get; set; }
        /// <summary>
        /// Holds the controls that were shown one level up, so a host's back action can put them
        /// back. It is empty by default.
        /// </summary>
        public List<CustomReportFieldItem> ParentItems { get; set; }
        public CustomReportFieldItem(ReportItemVM item)
        {
            InitializeComponent();
            CurrentItem = item;
            ParentItems = new List<CustomReportFieldItem>();

            // The right arrow shows only for nodes with children, as a hint that clicking drills
            // down.
            if (item.Items == null || item.Items.Count == 0)
            {
                imgRight.Visibility = Visibility.Hidden;
            }
        }

        public delegate void ItemSelectedEventHandler(ReportItemVM item);

        private void btnClickMe_Click(object sender, RoutedEventArgs e)
        {
            if (ItemSelected != null)
            {
                ItemSelected(this.CurrentItem);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            tbDisplay.Text = CurrentItem.Display;
            int _index = (this.Parent as Panel).Children.IndexOf(this);
            if (_index == 0)
            {
                brdLayout.BorderThickness = new Thickness(0, 0, 0, 1);
                brdLayout.CornerRadius = new CornerRadius(6, 6, 0, 0);
            }
            // A lone row has index 0 and is also last, so this branch overrides the first one. It
            // ends up with no border and only its bottom corners rounded.
            if (_index == (this.Parent as Panel).Children.Count - 1)
            {
                brdLayout.BorderThickness = new Thickness(0);
                brdLayout.CornerRadius = new CornerRadius(0, 0, 6, 6);
            }
            else if (_index != 0)
            {
                brdLayout.BorderThickness = new Thickness(0, 0, 0, 1);
                brdLayout.CornerRadius = new CornerRadius(0);
            }
        }
    }
}
