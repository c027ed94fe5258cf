/*
 * Presents the field tree from GetReportFieldTreeForSatelliters as a drill-down list of
 * CustomReportFieldItem controls. Loading fills the panel with the top-level fields. Picking a
 * field that has children replaces the panel with those children, wired to the same handler.
 * Picking a leaf raises FieldSelected, and calling LoadMainTypes again returns to the top level.
 */
using P7DataCenter;
using P7DataCenter.Models;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace LanbeTo.Controls
{
    public partial class ExternalImageFieldsMain : UserControl
    {
        public delegate void FieldSelectedEventHandler(ReportItemVM item);

        public event FieldSelectedEventHandler FieldSelected;

        public ExternalImageFieldsMain()
        {
            InitializeComponent();

        }

        /// <summary>
        /// Each Loaded rebuilds the top level, so any deeper drill-down position is lost when the
        /// control reloads.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            LoadMainTypes();
        }

        public void LoadMainTypes()
        {
            List<ReportItemVM> reportFields = PodosatDataProvider.GetReportFieldTreeForSatelliters(PodosatControls.Tools.CurrentLanguage);
            List<CustomReportFieldItem> customItems = new List<CustomReportFieldItem>();
            foreach (var rf in reportFields)
            {
                customItems.Add(new CustomReportFieldItem(rf));
            }
            InitPanel(customItems);
        }

        private void InitPanel(List<CustomReportFieldItem> items)
        {
            spItems.Children.Clear();
            foreach (CustomReportFieldItem item in items)
            {

                // Items at every depth share Item_ItemSelected, which chooses between drilling
                // down and reporting a leaf.
                item.ItemSelected += Item_ItemSelected;
                spItems.Children.Add(item);
            }
        }

        private void Item_ItemSelected(ReportItemVM item)
        {
            // A field with a non-empty Items list is a branch, and its children replace the whole
            // panel instead of being added below. For example, picking a field with three children
            // leaves exactly three items shown. A null or empty list marks a leaf, which is passed
            // on only when FieldSelected has a subscriber.
            if (item.Items != null && item.Items.Count > 0)
            {
                spItems.Children.Clear();
                foreach (var subItem in item.Items)
                {
                    CustomReportFieldItem newItem = new CustomReportFieldItem(subItem);
                    newItem.ItemSelected += Item_ItemSelected;
                    spItems.Children.Add(newItem);
                }
            }
            else
            {
                // moeglichen Reportwert auf Hauptpanel eintragen
                if (FieldSelected != null)
                    FieldSelected(item);

            }
        }
    }
}
