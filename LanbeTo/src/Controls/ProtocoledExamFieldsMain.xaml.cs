/*
 * Lists the fields from GetReportFieldTreeForProtocoledExam as a flat panel of
 * CustomReportFieldItem controls and forwards any picked field through FieldSelected. The panel is
 * never replaced when an item is picked. Any field, with or without children, goes straight to the
 * host.
 */
using P7DataCenter;
using P7DataCenter.Models;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace LanbeTo.Controls
{
    public partial class ProtocoledExamFieldsMain : UserControl
    {
        public delegate void FieldSelectedEventHandler(ReportItemVM item);

        public event FieldSelectedEventHandler FieldSelected;

        private int _currentLevel;
        /// <summary>
        /// CurrentLevel only stores a number, and nothing in this control reads it or reacts when
        /// it changes.
        /// </summary>
        public int CurrentLevel
        {
            get { return _currentLevel; }
            set
            {
                if (_currentLevel != value)
                {
                    _currentLevel = value;
                }

            }
        }

        public ProtocoledExamFieldsMain()
        {
            InitializeComponent();

        }

        /// <summary>
        /// Each Loaded reloads the field list from the data provider.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            LoadMainTypes();
        }

        private void ResetMainTypes()
        {
        }

        public void LoadMainTypes()
        {
           
            List<ReportItemVM> reportFields = PodosatDataProvider.GetReportFieldTreeForProtocoledExam(PodosatControls.Tools.CurrentLanguage);
            List<CustomReportFieldItem> customItems = new List<CustomReportFieldItem>();

            foreach (var rf in reportFields)
            {
                customItems.Add(new CustomReportFieldItem(rf));
            }
            InitPanel(customItems);
        }

        private void InitPanel(List<CustomReportFieldItem> items)
        {
            // Clearing first keeps repeated loads from stacking duplicate items in the panel.
            spItems.Children.Clear();
            foreach (CustomReportFieldItem item in items)
            {
                item.ItemSelected += Item_ItemSelected;
                spItems.Children.Add(item);

            }
        }

        private void Item_ItemSelected(ReportItemVM item)
        {

            // The field is passed on only when a handler is attached; otherwise the pick is
            // dropped without notice.
            if (FieldSelected != null)
                FieldSelected(item);
        }

    }
}
