/*
 * Charts the ReturnByRegion results as a pie or as bars in one Telerik chart, with a separate
 * legend panel built by hand. Loading copies the chart palette into SolidBrushes and draws the
 * pie; the two button handlers redraw through FillPie or FillBars and then show or hide the legend
 * border while adjusting the chart margin. Each fill method clears the previous series mapping,
 * maps ChartObject fields onto data point members, installs a new default series definition,
 * reloads data for the current language and rebuilds spLegend. The fill methods read SolidBrushes,
 * so the Loaded handler must run before any button is used.
 */
using PodosatControls;
using PodosatControls.SecondaryControls.Statistics;
using P7DataCenter;
using P7DataCenter.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls.Charting;

namespace IxneTo.Patients
{
    public partial class ucByRegion : UserControl
    {
        #region Private variables

        /// <summary>
        /// Palette brushes copied on load; the custom legend picks from this list by item position.
        /// </summary>
        List<Brush> SolidBrushes;

        #endregion

        #region C'tor

        public ucByRegion()
        {
            InitializeComponent();
            // Runs after InitializeComponent so the LayoutRoot elements exist when they are
            // localised.
            MultiLanguageHelper.InitialiseUserInterface(LayoutRoot, "ucByRegion");
        }

        #endregion

        #region Private Events 

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Hiding the chart's own legend leaves spLegend as the only legend shown.
            rcPyramid.DefaultView.ChartLegend.Visibility = Visibility.Collapsed;
            // Set here, before the first FillPie, because both fill methods index into it.
            SolidBrushes = rcPyramid.DefaultView.ChartArea.PaletteBrushes.ToList();
            FillPie();
        }

        private void btnPieChart_Click(object sender)
        {
            FillPie();
            BrdLegend.Visibility = Visibility.Visible;
            // The visible legend border needs the 400-unit right margin kept free beside the
            // chart.
            brdChart.Margin = new Thickness(0, -1, 400, -1);
        }
        private void btnBarChart_Click(object sender)
        {
            FillBars();
            BrdLegend.Visibility = Visibility.Collapsed;
            // With the legend border collapsed, the chart border's right margin returns to 0 and
            // the bars take the full width.
            brdChart.Margin = new Thickness(0, -1, 0, -1);
        }

        #endregion

        #region Private Methods

        private void FillBars()
        {
            // Kept collapsed on every bar redraw, not only on load.
            rcPyramid.DefaultView.ChartLegend.Visibility = Visibility.Collapsed;
            BarSeriesDefinition chartDefinition = new BarSeriesDefinition();
            // Removing the old mapping avoids a second series being drawn over the first.
            rcPyramid.SeriesMappings.Clear();

            SeriesMapping mapping = new SeriesMapping();
            // Text gives each bar's axis category and Value its height; LabelText is the text
            // shown on the bar.
            mapping.ItemMappings.Add(new ItemMapping("Text", DataPointMember.XCategory));
            mapping.ItemMappings.Add(new ItemMapping("Value", DataPointMember.YValue));
            mapping.ItemMappings.Add(new ItemMapping("Value", DataPointMember.BubbleSize));
            mapping.ItemMappings.Add(new ItemMapping("Text", DataPointMember.XValue));
            mapping.ItemMappings.Add(new ItemMapping("LabelText", DataPointMember.Label));
            // Series label for the bar view.
            mapping.LegendLabel = "Secteurs géographiques";
            rcPyramid.SeriesMappings.Add(mapping);

            chartDefinition.ShowItemLabels = true;
            chartDefinition.ShowItemToolTips = true;

            rcPyramid.DefaultView.ChartArea.SmartLabelsEnabled = true;
            rcPyramid.DefaultSeriesDefinition.LegendDisplayMode = LegendDisplayMode.SeriesLabel;
            rcPyramid.DefaultSeriesDefinition = chartDefinition;
            rcPyramid.DefaultView.ChartArea.EnableAnimations = true;
            rcPyramid.DefaultView.ChartArea.AxisY.MajorGridLinesVisibility = Visibility.Visible;
            rcPyramid.DefaultView.ChartArea.SmartLabelsEnabled = true;

            // Reloaded on each redraw, in the language currently held by Tools.
            var results = PodosatDataProvider.ReturnByRegion(Tools.CurrentLanguage);

            rcPyramid.ItemsSource = results;
            // Cleared so swatches from the previous view do not accumulate.
            spLegend.Children.Clear();

            // The colour index is the item's list position, wrapping round past the palette size.
            // Equal items resolve to the first index and share a brush.
            foreach (ChartObject chartObject in results)
            {
                // Example: with 8 palette brushes, the item at position 9 takes brush 9 % 8 = 1,
                // the same colour as position 1.
                spLegend.Children.Add(new LegendPresenter(SolidBrushes[results.IndexOf(chartObject) % SolidBrushes.Count] as SolidColorBrush, chartObject.LabelText));
            }
        }

        private void FillPie()
        {
            // Replaces any bar mapping left from the previous view.
            rcPyramid.SeriesMappings.Clear();
            RadialLabelSettings radialLabelSettings = new RadialLabelSettings();
            radialLabelSettings.SpiderModeEnabled = true;
            radialLabelSettings.ShowConnectors = true;
            // Labels sit round the pie in spider mode, connected to their slices, at a distance of
            // 15.
            radialLabelSettings.Distance = 15;

            PieSeriesDefinition chartDefinition = new PieSeriesDefinition();
            chartDefinition.LabelSettings = radialLabelSettings;

            SeriesMapping mapping = new SeriesMapping();

            mapping.ItemMappings.Add(new ItemMapping("Text", DataPointMember.XCategory));
            mapping.ItemMappings.Add(new ItemMapping("Value", DataPointMember.YValue));
            // LabelText feeds the bubble size, X value and label, so each slice carries the item's
            // label text.
            mapping.ItemMappings.Add(new ItemMapping("LabelText", DataPointMember.BubbleSize));
            mapping.ItemMappings.Add(new ItemMapping("LabelText", DataPointMember.XValue));
            mapping.ItemMappings.Add(new ItemMapping("LabelText", DataPointMember.Label));
            mapping.LegendLabel = "Motifs";
            rcPyramid.SeriesMappings.Add(mapping);

            chartDefinition.ShowItemLabels = true;
            chartDefinition.ShowItemToolTips = true;

            rcPyramid.DefaultView.ChartArea.SmartLabelsEnabled = true;
            rcPyramid.DefaultSeriesDefinition.LegendDisplayMode = LegendDisplayMode.SeriesLabel;
            rcPyramid.DefaultSeriesDefinition = chartDefinition;
            rcPyramid.DefaultView.ChartArea.EnableAnimations = true;
            // The #LABEL format shows point labels on the axis in place of formatted values.
            rcPyramid.DefaultView.ChartArea.AxisX.DefaultLabelFormat = "#LABEL";
            rcPyramid.DefaultView.ChartArea.AxisY.MajorGridLinesVisibility = Visibility.Visible;
            rcPyramid.DefaultView.ChartArea.SmartLabelsEnabled = true;

            // The same ReturnByRegion call as the bar view, so both views chart one data set.
            var results = PodosatDataProvider.ReturnByRegion(Tools.CurrentLanguage);

            rcPyramid.ItemsSource = results;
            spLegend.Children.Clear();

            foreach (ChartObject chartObject in results)
            {
                // A palette brush of another type than SolidColorBrush becomes null in the legend
                // entry.
                spLegend.Children.Add(new LegendPresenter(SolidBrushes[results.IndexOf(chartObject) % SolidBrushes.Count] as SolidColorBrush, chartObject.LabelText));
            }
        }

        #endregion
    }
}
