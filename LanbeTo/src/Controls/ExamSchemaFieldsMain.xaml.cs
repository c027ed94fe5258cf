/*
 * Shows a drill-down menu of exam-schema fields that starts from three fixed roots: the exam field
 * tree and two pedicure schema images. Clicking a row with children replaces the panel contents
 * with those children, and clicking a leaf raises FieldSelected with it. Captions are fetched in
 * Loaded before LoadMainTypes builds the roots, so the roots get localized text only if they are
 * first built after load. The only way back up within this control is to call LoadMainTypes again.
 */
using P7DataCenter;
using P7DataCenter.Models;
using PodosatControls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace LanbeTo.Controls
{
    /// <summary>
    /// Interaction logic for ExamSchemaFieldsMain.xaml
    /// </summary>
    public partial class ExamSchemaFieldsMain : UserControl
    {
        private int _currentLevel;
        private ReportItemVM rpiExam;
        private ReportItemVM rpiPedicurie;
        private ReportItemVM rpiPedicurieCompare;

        private String examCaption;
        private String pedicurieCaption;
        private String pedicurieCompareCaption;
        public bool Photo { get; set; }
        public event FieldSelectedEventHandler FieldSelected;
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
                }
            }
        }
        /// <summary>
        /// The flag is stored and used when the exam tree is first fetched in LoadMainTypes.
        /// </summary>
        public ExamSchemaFieldsMain(Boolean _photo)
        {
            InitializeComponent();
            Photo = _photo;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            examCaption = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "captions", "Examen");
            pedicurieCaption = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "captions", "Pedicurie");
            pedicurieCompareCaption = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "captions", "Pedicurie-compare");

            LoadMainTypes(Photo);
        }

        public void LoadMainTypes(Boolean _photo)
        {
            // The roots are built once and cached. Later calls reuse the same view models,
            // including the tree fetched earlier, and only recreate the row controls.
            if (rpiExam == null)
            {
                rpiExam = new ReportItemVM("1", "Examen", examCaption);
                rpiPedicurie = new ReportItemVM("2", "pedicurie-schema", pedicurieCaption);
                // The pedicure roots carry an image path and are assigned no children here, so
                // with a null or empty list their rows act as leaves and go straight to
                // FieldSelected.
                rpiPedicurie.ImagePath = "\\Examinations\\Pedicurie.jpg";

                rpiExam.Items = PodosatDataProvider.GetReportFieldTreeForExamSchemas(Tools.CurrentLanguage, Photo);

                rpiPedicurieCompare = new ReportItemVM("3", "pedicurie-schema-compare", pedicurieCaption);
                rpiPedicurieCompare = new ReportItemVM("3", "pedicurie-schema-compare", pedicurieCompareCaption);
                rpiPedicurieCompare.ImagePath = "\\Examinations\\Pedicurie_Compare.jpg";
            }

            CustomReportFieldItem reportItemExam = new CustomReportFieldItem(rpiExam);
            CustomReportFieldItem reportItemPedicurie = new CustomReportFieldItem(rpiPedicurie);
            CustomReportFieldItem reportItemPedicurieCompare = new CustomReportFieldItem(rpiPedicurieCompare);

            this.InitPanel(new List<CustomReportFieldItem>() { reportItemExam, reportItemPedicurie, reportItemPedicurieCompare });
        }

        private void InitPanel(List<CustomReportFieldItem> items)
        {
            // Clearing first means that repeated calls replace the listed rows rather than append
            // to them.
            this.spItems.Children.Clear();
            foreach (CustomReportFieldItem item in items)
            {
                item.ItemSelected += Item_ItemSelected;

                this.spItems.Children.Add(item);
            }
        }
        /// <summary>
        /// Drill-down replaces the rows in place, and the previous rows are discarded rather than
        /// kept for a back step. Each new row is wired to this same handler, so deeper levels keep
        /// drilling until a leaf is reached.
        /// </summary>
        private void Item_ItemSelected(ReportItemVM item)
        {
            if (item.Items != null && item.Items.Count > 0)
            {
                this.spItems.Children.Clear();
                foreach (ReportItemVM it in item.Items)
                {
                    CustomReportFieldItem reportField = new CustomReportFieldItem(it);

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

        public delegate void FieldSelectedEventHandler(ReportItemVM item);
    }
}
