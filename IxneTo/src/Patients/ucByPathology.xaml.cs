/*
 * Charts the ReturnByPathlogy results in one Telerik chart that switches between a pie view and a
 * bar view, with a hand-built legend beside it. On load the palette brushes are copied into
 * SolidBrushes and the pie is drawn; each button handler redraws through FillPie or FillBars and
 * then shows or hides the legend border. Both fill methods clear the old series mapping, map
 * ChartObject properties onto data point members, replace the default series definition, fetch the
 * data for the current language and rebuild spLegend. SolidBrushes is read by both fill methods,
 * so UserControl_Loaded has to run before any button click.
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
    public partial class ucByPathology : UserControl
    {
        #region Private variables
        
        /// <summary>
        /// Snapshot of the chart palette taken on load; legend swatches index into it so they
        /// follow the palette order.
        /// </summary>
        List<Brush> SolidBrushes;

        #endregion

        #region C'tor
        public ucByPathology()
        {
            InitializeComponent();
            // Must follow InitializeComponent, since it walks the LayoutRoot tree that the XAML
            // has just built.
            MultiLanguageHelper.InitialiseUserInterface(LayoutRoot, "ucByPathology");
        }

        #endregion

        #region Private Events 

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The built-in legend stays hidden; spLegend, rebuilt by each fill method, takes its
            // place.
            rcPyramid.DefaultView.ChartLegend.Visibility = Visibility.Collapsed;
            // Filled before FillPie, which indexes into this list on its first run.
            SolidBrushes = rcPyramid.DefaultView.ChartArea.PaletteBrushes.ToList();
            FillPie();
        }

        private void btnPieChart_Click(object sender)
        {
            FillPie();
            BrdLegend.Visibility = Visibility.Visible;
            // The pie view keeps a right margin of 400 on the chart border, leaving room for the
            // visible legend border.
            brdChart.Margin = new Thickness(0, -1, 400, -1);
        }

        private void btnBarChart_Click(object sender)
        {
            FillBars();
            BrdLegend.Visibility = Visibility.Collapsed;
            // Bars show their categories on the axis, so the legend border is hidden and the right
            // margin drops to 0.
            brdChart.Margin = new Thickness(0, -1, 0, -1);
        }
       
        #endregion

        #region Private Methods

        private void FillBars()
        {
            rcPyramid.DefaultView.ChartLegend.Visibility = Visibility.Collapsed;
            BarSeriesDefinition chartDefinition = new BarSeriesDefinition();
            // Clearing first leaves one series per redraw instead of stacking a new mapping on the
            // previous one.
            rcPyramid.SeriesMappings.Clear();

            SeriesMapping mapping = new SeriesMapping();
            // Text names each bar's category and Value sets its height, while LabelText is the
            // text printed on the bar.
            mapping.ItemMappings.Add(new ItemMapping("Text", DataPointMember.XCategory));
            mapping.ItemMappings.Add(new ItemMapping("Value", DataPointMember.YValue));
            mapping.ItemMappings.Add(new ItemMapping("Value", DataPointMember.BubbleSize));
            mapping.ItemMappings.Add(new ItemMapping("Text", DataPointMember.XValue));
            mapping.ItemMappings.Add(new ItemMapping("LabelText", DataPointMember.Label));
            mapping.LegendLabel = "Motifs";
            rcPyramid.SeriesMappings.Add(mapping);

            chartDefinition.ShowItemLabels = true;
            chartDefinition.ShowItemToolTips = true;

            rcPyramid.DefaultView.ChartArea.SmartLabelsEnabled = true;
            rcPyramid.DefaultSeriesDefinition.LegendDisplayMode = LegendDisplayMode.SeriesLabel;
            rcPyramid.DefaultSeriesDefinition = chartDefinition;
            rcPyramid.DefaultView.ChartArea.EnableAnimations = true;
            rcPyramid.DefaultView.ChartArea.AxisY.MajorGridLinesVisibility = Visibility.Visible;
            rcPyramid.DefaultView.ChartArea.SmartLabelsEnabled = true;

            // Data is fetched again on every redraw, in the language currently held by Tools.
            var results = PodosatDataProvider.ReturnByPathlogy(Tools.CurrentLanguage);

            rcPyramid.ItemsSource = results;
            // Old swatches are removed so the legend lists only the items just bound.
            spLegend.Children.Clear();

            // The legend brush is chosen by list position, wrapping round when the list holds more
            // items than there are palette brushes. With equal items, IndexOf returns the first match
            // and they share one colour.
            foreach (ChartObject chartObject in results)
            {
                // A palette brush that is not a SolidColorBrush reaches LegendPresenter as null.
                spLegend.Children.Add(new LegendPresenter(SolidBrushes[results.IndexOf(chartObject) % SolidBrushes.Count] as SolidColorBrush, chartObject.LabelText));
            }
        }

        private void FillPie()
        {
            // Each switch of view replaces the mapping rather than adding to it.
            rcPyramid.SeriesMappings.Clear();
            RadialLabelSettings radialLabelSettings = new RadialLabelSettings();
            radialLabelSettings.SpiderModeEnabled = true;
            radialLabelSettings.ShowConnectors = true;
            // Spider mode lays labels out around the pie, joined to their slices by connectors 15
            // units out.
            radialLabelSettings.Distance = 15;
            
            PieSeriesDefinition chartDefinition = new PieSeriesDefinition();
            chartDefinition.LabelSettings = radialLabelSettings;
            
            SeriesMapping mapping = new SeriesMapping();

            mapping.ItemMappings.Add(new ItemMapping("Text", DataPointMember.XCategory));
            mapping.ItemMappings.Add(new ItemMapping("Value", DataPointMember.YValue));
            // Unlike the bar mapping, LabelText feeds the bubble size, X value and label here, so
            // every slice label shows that text.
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
            // The #LABEL format makes the axis show each point's label text instead of a formatted
            // value.
            rcPyramid.DefaultView.ChartArea.AxisX.DefaultLabelFormat = "#LABEL";
            rcPyramid.DefaultView.ChartArea.AxisY.MajorGridLinesVisibility = Visibility.Visible;
            rcPyramid.DefaultView.ChartArea.SmartLabelsEnabled = true;

            var results = PodosatDataProvider.ReturnByPathlogy(Tools.CurrentLanguage);

            rcPyramid.ItemsSource = results;
            spLegend.Children.Clear();

            // Example: with 10 palette brushes and 12 items, the items at positions 10 and 11 take
            // brushes 0 and 1.
            foreach (ChartObject chartObject in results)
            {
                spLegend.Children.Add(new LegendPresenter(SolidBrushes[results.IndexOf(chartObject) % SolidBrushes.Count] as SolidColorBrush, chartObject.LabelText));
            }
        }

        #endregion
    }
}
