/*
 * Charts the values returned by PodosatDataProvider.ReturnByMotif for the current language, as
 * either a pie or a bar chart in rcPyramid, with a legend built by hand in spLegend. Loaded copies
 * the chart area's palette into SolidBrushes and draws the pie. The two buttons then switch
 * between FillPie and FillBars. Each of these clears the series mappings, builds a new mapping and
 * series definition, queries the data again and rebuilds the legend. SolidBrushes must be filled
 * by Loaded before either Fill method runs, because the legend indexes into it.
 */
using PodosatControls;
using PodosatControls.SecondaryControls.Statistics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Charting;

namespace IxneTo.Patients
{
    public partial class ucByConsultationType : UserControl
    {
        /// <summary>
        /// Copy of the chart area's palette, taken once on Loaded, so legend swatches use the same
        /// brushes as the chart.
        /// </summary>
        private List<Brush> SolidBrushes;

        public ucByConsultationType()
        {
            InitializeComponent();
            MultiLanguageHelper.InitialiseUserInterface(this.LayoutRoot, "ucByConsultationType");
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The built-in legend stays hidden; spLegend and BrdLegend show the legend instead.
            this.rcPyramid.DefaultView.ChartLegend.Visibility = Visibility.Collapsed;
            this.SolidBrushes = this.rcPyramid.DefaultView.ChartArea.PaletteBrushes.ToList();
            this.FillPie();
        }

        private void btnPieChart_Click(object sender)
        {
            this.FillPie();
            this.BrdLegend.Visibility = Visibility.Visible;
            // In pie mode the right margin of 400 leaves room for the visible legend border; bar
            // mode sets it back to 0 and hides the legend.
            this.brdChart.Margin = new Thickness(0.0, -1.0, 400.0, -1.0);
        }

        private void btnBarChart_Click(object sender)
        {
            this.FillBars();
            this.BrdLegend.Visibility = Visibility.Collapsed;
            this.brdChart.Margin = new Thickness(0.0, -1.0, 0.0, -1.0);
        }

        private void FillBars()
        {
            this.rcPyramid.DefaultView.ChartLegend.Visibility = Visibility.Collapsed;
            // Clearing first keeps a single series, so switching modes replaces the previous
            // mapping instead of stacking another one.
            this.rcPyramid.SeriesMappings.Clear();
            BarSeriesDefinition barSeriesDefinition = new BarSeriesDefinition();
            SeriesMapping mapping = new SeriesMapping();
            // In bar mode the category text goes to XCategory and the number to YValue, and the bar
            // label shows the raw Value.
            mapping.ItemMappings.Add(new ItemMapping("Value", DataPointMember.YValue));
            mapping.ItemMappings.Add(new ItemMapping("Text", DataPointMember.XCategory));
            mapping.ItemMappings.Add(new ItemMapping("Value", DataPointMember.LabelTextFirstLine));
            mapping.ItemMappings.Add(new ItemMapping("Text", DataPointMember.LegendLabel));
            mapping.ItemMappings.Add(new ItemMapping("LabelText", DataPointMember.LabelText));
            mapping.LegendLabel = "Motifs";
            this.rcPyramid.SeriesMappings.Add(mapping);
            barSeriesDefinition.ShowItemLabels = true;
            barSeriesDefinition.ShowItemToolTips = true;
            this.rcPyramid.DefaultView.ChartArea.SmartLabelsEnabled = true;
            rcPyramid.DefaultSeriesDefinition.LegendDisplayMode = LegendDisplayMode.Items;
            // The chart type follows whichever Fill method ran last, because each one installs its
            // own new series definition here.
            this.rcPyramid.DefaultSeriesDefinition = barSeriesDefinition;
            this.rcPyramid.DefaultView.ChartArea.EnableAnimations = true;
            this.rcPyramid.DefaultView.ChartArea.AxisY.MajorGridLinesVisibility = Visibility.Visible;
            this.rcPyramid.DefaultView.ChartArea.SmartLabelsEnabled = true;
            // The data is fetched again on every switch, using the language current at that
            // moment.
            List<P7DataCenter.Models.ChartObject> chartObjectList = P7DataCenter.PodosatDataProvider.ReturnByMotif(Tools.CurrentLanguage);
            this.rcPyramid.ItemsSource = chartObjectList;
            // Cleared before refilling, so legend entries do not pile up across switches.
            this.spLegend.Children.Clear();
            // IndexOf returns the first match, so two equal items get the same colour. Lists
            // longer than the palette wrap round it.
            foreach (P7DataCenter.Models.ChartObject chartObject in chartObjectList)
                this.spLegend.Children.Add(new LegendPresenter(this.SolidBrushes[chartObjectList.IndexOf(chartObject) % this.SolidBrushes.Count] as SolidColorBrush, chartObject.LabelText));
        }

        private void FillPie()
        {
            this.rcPyramid.SeriesMappings.Clear();
            RadialLabelSettings radialLabelSettings = new RadialLabelSettings();
            radialLabelSettings.SpiderModeEnabled = true;
            radialLabelSettings.ShowConnectors = true;
            // Spider mode with connectors draws the slice labels outside the pie, 15 units away,
            // each joined to its slice by a line.
            radialLabelSettings.Distance = 15.0;
            PieSeriesDefinition pieSeriesDefinition = new PieSeriesDefinition();
            SeriesMapping mapping = new SeriesMapping();
            pieSeriesDefinition.LabelSettings = radialLabelSettings;
            mapping.ItemMappings.Add(new ItemMapping("Value", DataPointMember.YValue));
            mapping.ItemMappings.Add(new ItemMapping("Text", DataPointMember.XCategory));
            // Unlike bar mode, the pie shows LabelText on its labels and in the legend label
            // instead of the raw Value and Text.
            mapping.ItemMappings.Add(new ItemMapping("LabelText", DataPointMember.LabelTextFirstLine));
            mapping.ItemMappings.Add(new ItemMapping("LabelText", DataPointMember.LegendLabel));
            mapping.ItemMappings.Add(new ItemMapping("LabelText", DataPointMember.LabelText));
            mapping.LegendLabel = "Motifs";
            this.rcPyramid.SeriesMappings.Add(mapping);
            pieSeriesDefinition.ShowItemLabels = true;
            pieSeriesDefinition.ShowItemToolTips = true;
            this.rcPyramid.DefaultView.ChartArea.SmartLabelsEnabled = true;
            rcPyramid.DefaultSeriesDefinition.LegendDisplayMode = LegendDisplayMode.Items;
            this.rcPyramid.DefaultSeriesDefinition = pieSeriesDefinition;
            this.rcPyramid.DefaultView.ChartArea.EnableAnimations = true;
            this.rcPyramid.DefaultView.ChartArea.AxisX.DefaultLabelFormat = "#LABEL";
            this.rcPyramid.DefaultView.ChartArea.AxisY.MajorGridLinesVisibility = Visibility.Visible;
            this.rcPyramid.DefaultView.ChartArea.SmartLabelsEnabled = true;
            List<P7DataCenter.Models.ChartObject> chartObjectList = P7DataCenter.PodosatDataProvider.ReturnByMotif(Tools.CurrentLanguage);
            this.rcPyramid.ItemsSource = chartObjectList;
            this.spLegend.Children.Clear();
            // Same colouring as in FillBars; for example, with a palette of 10 brushes the item at
            // index 12 takes brush 2.
            foreach (P7DataCenter.Models.ChartObject chartObject in chartObjectList)
                this.spLegend.Children.Add(new LegendPresenter(this.SolidBrushes[chartObjectList.IndexOf(chartObject) % this.SolidBrushes.Count] as SolidColorBrush, chartObject.LabelText));
        }
    }
}
