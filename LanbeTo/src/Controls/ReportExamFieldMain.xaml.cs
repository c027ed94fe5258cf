/*
 * Shows a drill-down menu of report fields under two roots, the exam and pedicure field trees,
 * with a back image that returns one level up. Selecting a row with children copies the current
 * rows into each child's ParentItems, swaps in the children and raises CurrentLevel; selecting a
 * leaf raises FieldSelected. The back handler restores the rows held by the first visible row and
 * lowers CurrentLevel. The CurrentLevel setter shows the back image only above level 0.
 */
using P7DataCenter;
using P7DataCenter.Models;
using PodosatControls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LanbeTo.Controls
{
    /// <summary>
    /// Interaction logic for ReportExamFieldMain.xaml
    /// </summary>
    public partial class ReportExamFieldMain : UserControl
    {
        private ReportItemVM rpiExam;
        private ReportItemVM rpiPedicurie;

        private String examCaption;
        private String pedicurieCaption;

        private int _currentLevel;
        public event ExamSchemaFieldsMain.FieldSelectedEventHandler FieldSelected;

        public int CurrentLevel
        {
            get
            {
                return _currentLevel;
            }
            set
            {
                if (_currentLevel != value)
                {
                    _currentLevel = value;
                    if (value == 0)
                    {
                        imgBack.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        imgBack.Visibility = Visibility.Visible;
                    }
                }
            }
        }
        public ReportExamFieldMain()
        {
            InitializeComponent();

            // Captions are read in the constructor, so they are ready before the first
            // LoadMainTypes call from Loaded.
            examCaption = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "captions", "Examen");
            pedicurieCaption = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "captions", "Pedicurie");
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            LoadMainTypes();
        }

        public void LoadMainTypes()
        {
            // Resetting the level to 0 hides the back image. The top-level rows have empty
            // ParentItems, so going back from them would empty the panel.
            this.CurrentLevel = 0;
            if (rpiExam == null)
            {
                rpiExam = new ReportItemVM("1", "Examen", examCaption);
                rpiPedicurie = new ReportItemVM("2", "Pedicurie", pedicurieCaption);

                // The two trees differ only by the suffix passed to the provider. They are fetched
                // once and then cached along with the roots.
                rpiExam.Items = PodosatDataProvider.GetReportFieldTree("-exam", Tools.CurrentLanguage);
                rpiPedicurie.Items = PodosatDataProvider.GetReportFieldTree("-pedi", Tools.CurrentLanguage);
            }

            CustomReportFieldItem reportItemExam = new CustomReportFieldItem(rpiExam);
            CustomReportFieldItem reportItemPedicurie = new CustomReportFieldItem(rpiPedicurie);

            this.InitPanel(new List<CustomReportFieldItem>() { reportItemExam, reportItemPedicurie });
        }

        private void InitPanel(List<CustomReportFieldItem> items)
        {
            this.spItems.Children.Clear();
            foreach (CustomReportFieldItem item in items)
            {
                item.ItemSelected += Item_ItemSelected;

                this.spItems.Children.Add(item);
            }
        }

        private void Item_ItemSelected(ReportItemVM item)
        {
            if (item.Items != null && item.Items.Count > 0)
            {
                // The current rows are copied before the panel is cleared, so the back action can
                // restore these exact controls. All of the children share this one list.
                List<CustomReportFieldItem> currentItems = new List<CustomReportFieldItem>();
                foreach (CustomReportFieldItem control in this.spItems.Children)
                {
                    currentItems.Add(control);
                }
                // The level comes from the node rather than a counter: a node whose Level is 2
                // sets it to 3.
                this.CurrentLevel = item.Level + 1;

                this.spItems.Children.Clear();
                foreach (ReportItemVM it in item.Items)
                {
                    CustomReportFieldItem reportField = new CustomReportFieldItem(it);
                    reportField.ParentItems = currentItems;

                    reportField.ItemSelected += Item_ItemSelected;
                    this.spItems.Children.Add(reportField);
                }
            }
            else
            {
                if (this.FieldSelected != null)
                {
                    this.FieldSelected(item);
                }
            }
        }

        private void imgBack_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.spItems.Children.Count > 0)
            {
                CustomReportFieldItem item = this.spItems.Children[0] as CustomReportFieldItem;

                this.spItems.Children.Clear();
                // Removing the handler before adding it leaves each restored row with exactly one
                // subscription, whether or not it still held one.
                foreach (CustomReportFieldItem it in item.ParentItems)
                {
                    it.ItemSelected -= Item_ItemSelected;
                    it.ItemSelected += Item_ItemSelected;
                    this.spItems.Children.Add(it);
                }
            }
            // This decrements by one even when the panel was empty. Going from level 1 to 0 hides
            // the back image again.
            this.CurrentLevel--;
        }
    }
}
