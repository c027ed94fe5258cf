/*
 * Charts the age statistics from PodosatDataProvider.ReturnAgeStat on the Telerik chart rcPyramid
 * as a pie, bar or 3D pyramid series, with a hand-built legend in spLegend. Loaded hides the
 * chart's own legend, sets its header, blanks the Y axis title, copies the palette into
 * SolidBrushes and draws the pie. The button handlers switch between FillPie and FillBars, show or
 * hide the BrdLegend border and adjust brdChart's right margin to match. Each fill method clears
 * the series mappings and builds a new one. It then fetches the data anew, empties it unless
 * Tools.OptionAvailable(4) holds, and rebuilds the legend swatches by list position.
 */
namespace IxneTo.Patients
{
    using PodosatControls;
    using PodosatControls.SecondaryControls.Statistics;
    using P7DataCenter;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using P7DataCenter.Models;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.Charting;

    public partial class ucPyramide : UserControl
    {
        /// <summary>
        /// Holds the chart palette, copied once in Loaded. Legend entry i takes brush i modulo the
        /// count, so every fill method needs Loaded to have run first. An empty palette would throw
        /// DivideByZeroException in that modulo.
        /// </summary>
        private List<Brush> SolidBrushes;

        public ucPyramide()
        {
            this.InitializeComponent();
            // InitializeComponent must run first so that LayoutRoot exists when
            // MultiLanguageHelper walks it under the key ucPyramide.
            MultiLanguageHelper.InitialiseUserInterface(this.LayoutRoot, "ucPyramide");
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.rcPyramid.DefaultView.ChartLegend.Visibility = Visibility.Collapsed;
            // The legend header and the blank Y axis title are set only here; no fill method sets
            // them again.
            this.rcPyramid.DefaultView.ChartLegend.Header = "Âges";
            this.rcPyramid.DefaultView.ChartArea.AxisY.Title = "";
            this.SolidBrushes = this.rcPyramid.DefaultView.ChartArea.PaletteBrushes.ToList();
            // The pie is the first view shown, and it relies on the built-in legend having been
            // collapsed two lines above.
            this.FillPie();
        }

        private void FillBars()
        {
            // Only FillBars collapses the built-in legend itself; the pie and pyramid views rely
            // on Loaded having done so.
            this.rcPyramid.DefaultView.ChartLegend.Visibility = Visibility.Collapsed;
            // Clearing keeps exactly one series mapping across view switches.
            this.rcPyramid.SeriesMappings.Clear();
            var chartDefinition = new BarSeriesDefinition();
            var mapping = new SeriesMapping();
            // Bars use Text as category and X value, and Value as height and bubble size.
            // LabelText only names the legend entry.
            mapping.ItemMappings.Add(new ItemMapping("Text", DataPointMember.XCategory));
            mapping.ItemMappings.Add(new ItemMapping("Value", DataPointMember.YValue));
            mapping.ItemMappings.Add(new ItemMapping("Value", DataPointMember.BubbleSize));
            mapping.ItemMappings.Add(new ItemMapping("Text", DataPointMember.XValue));
            mapping.ItemMappings.Add(new ItemMapping("LabelText", DataPointMember.LegendLabel));
            mapping.LegendLabel = "Âges";
            this.rcPyramid.SeriesMappings.Add(mapping);
            chartDefinition.ShowItemLabels = true;
            chartDefinition.ShowItemToolTips = true;
            this.rcPyramid.DefaultView.ChartArea.SmartLabelsEnabled = true;
            this.rcPyramid.DefaultSeriesDefinition.LegendDisplayMode = LegendDisplayMode.SeriesLabel;
            this.rcPyramid.DefaultSeriesDefinition = chartDefinition;
            this.rcPyramid.DefaultView.ChartArea.EnableAnimations = true;
            this.rcPyramid.DefaultView.ChartArea.AxisY.MajorGridLinesVisibility = Visibility.Visible;
            this.rcPyramid.DefaultView.ChartArea.SmartLabelsEnabled = true;
            var AgesSourceList = PodosatDataProvider.ReturnAgeStat();
            // When OptionAvailable(4) is false, the list the provider returned is emptied before
            // binding. Chart and legend then both come out empty, and the loop below adds nothing.
            if (!Tools.OptionAvailable(4)) AgesSourceList.Clear();
            this.rcPyramid.ItemsSource = AgesSourceList;
            this.spLegend.Children.Clear();
            // One palette brush per age group, by position, wrapping round past the end of
            // SolidBrushes.
            foreach (ChartObject chartObject in AgesSourceList)
                this.spLegend.Children.Add(new LegendPresenter(this.SolidBrushes[AgesSourceList.IndexOf(chartObject) % this.SolidBrushes.Count] as SolidColorBrush, chartObject.LabelText));
        }

        private void FillPie()
        {
            this.rcPyramid.SeriesMappings.Clear();
            var labelSettings = new RadialLabelSettings();
            labelSettings.SpiderModeEnabled = true;
            labelSettings.ShowConnectors = true;
            labelSettings.Distance = 15;
            var chartDefinition = new PieSeriesDefinition();
            var mapping = new SeriesMapping();
            chartDefinition.LabelSettings = labelSettings;
            mapping.ItemMappings.Add(new ItemMapping("Text", DataPointMember.XCategory));
            mapping.ItemMappings.Add(new ItemMapping("Value", DataPointMember.YValue));
            // In the pie, LabelText feeds bubble size, X value and legend label, while Value sets
            // each slice's size.
            mapping.ItemMappings.Add(new ItemMapping("LabelText", DataPointMember.BubbleSize));
            mapping.ItemMappings.Add(new ItemMapping("LabelText", DataPointMember.XValue));
            mapping.ItemMappings.Add(new ItemMapping("LabelText", DataPointMember.LegendLabel));
            mapping.LegendLabel = "Âges";
            this.rcPyramid.SeriesMappings.Add(mapping);
            chartDefinition.ShowItemLabels = true;
            chartDefinition.ShowItemToolTips = true;
            this.rcPyramid.DefaultView.ChartArea.SmartLabelsEnabled = true;
            this.rcPyramid.DefaultSeriesDefinition.LegendDisplayMode = LegendDisplayMode.SeriesLabel;
            this.rcPyramid.DefaultSeriesDefinition = chartDefinition;
            this.rcPyramid.DefaultView.ChartArea.EnableAnimations = true;
            this.rcPyramid.DefaultView.ChartArea.AxisX.DefaultLabelFormat = "#LABEL";
            this.rcPyramid.DefaultView.ChartArea.AxisY.MajorGridLinesVisibility = Visibility.Visible;
            this.rcPyramid.DefaultView.ChartArea.SmartLabelsEnabled = true;
            // The data is fetched again on every call, so switching back to the pie rereads the
            // statistics.
            var AgesSourceList = PodosatDataProvider.ReturnAgeStat();
            if (!Tools.OptionAvailable(4)) AgesSourceList.Clear();
            this.rcPyramid.ItemsSource = AgesSourceList;
            this.spLegend.Children.Clear();
            // The legend swatches follow list order, matching the slices only while the chart also
            // colours items in list order.
            foreach (ChartObject chartObject in AgesSourceList)
                this.spLegend.Children.Add(new LegendPresenter(this.SolidBrushes[AgesSourceList.IndexOf(chartObject) % this.SolidBrushes.Count] as SolidColorBrush, chartObject.LabelText));
        }

        /// <summary>
        /// Draws the same age data as a 3D pyramid series with the pie's mapping and the same
        /// option check. It leaves the built-in legend as Loaded set it.
        /// </summary>
        private void FillPyramide()
        {
            this.rcPyramid.SeriesMappings.Clear();
            var chartDefinition = new Pyramid3DSeriesDefinition();
            var mapping = new SeriesMapping();
            mapping.ItemMappings.Add(new ItemMapping("Text", DataPointMember.XCategory));
            mapping.ItemMappings.Add(new ItemMapping("Value", DataPointMember.YValue));
            mapping.ItemMappings.Add(new ItemMapping("LabelText", DataPointMember.BubbleSize));
            mapping.ItemMappings.Add(new ItemMapping("LabelText", DataPointMember.XValue));
            mapping.ItemMappings.Add(new ItemMapping("LabelText", DataPointMember.LegendLabel));
            mapping.LegendLabel = "Âges";
            this.rcPyramid.SeriesMappings.Add(mapping);
            chartDefinition.ShowItemLabels = true;
            chartDefinition.ShowItemToolTips = true;
            this.rcPyramid.DefaultView.ChartArea.SmartLabelsEnabled = true;
            this.rcPyramid.DefaultSeriesDefinition.LegendDisplayMode = LegendDisplayMode.SeriesLabel;
            this.rcPyramid.DefaultSeriesDefinition = chartDefinition;
            this.rcPyramid.DefaultView.ChartArea.EnableAnimations = true;
            this.rcPyramid.DefaultView.ChartArea.AxisX.DefaultLabelFormat = "#LABEL";
            this.rcPyramid.DefaultView.ChartArea.AxisY.MajorGridLinesVisibility = Visibility.Visible;
            this.rcPyramid.DefaultView.ChartArea.SmartLabelsEnabled = true;
            var AgesSourceList = PodosatDataProvider.ReturnAgeStat();
            // The same rule as the other views applies: without option 4 the pyramid is bound to
            // an empty list.
            if (!Tools.OptionAvailable(4)) AgesSourceList.Clear();
            this.rcPyramid.ItemsSource = AgesSourceList;
            this.spLegend.Children.Clear();
            foreach (ChartObject chartObject in AgesSourceList)
                this.spLegend.Children.Add(new LegendPresenter(this.SolidBrushes[AgesSourceList.IndexOf(chartObject) % this.SolidBrushes.Count] as SolidColorBrush, chartObject.LabelText));
        }

        private void btnPieChart_Click(object sender)
        {
            this.FillPie();
            this.BrdLegend.Visibility = Visibility.Visible;
            // The 400 right margin narrows the chart while the legend border is visible beside it.
            this.brdChart.Margin = new Thickness(0, -1, 400, -1);
        }

        private void btnBarChart_Click(object sender)
        {
            this.FillBars();
            // Hiding the legend border and zeroing the margin lets the bars use the full width;
            // spLegend is still filled behind the collapsed border.
            this.BrdLegend.Visibility = Visibility.Collapsed;
            this.brdChart.Margin = new Thickness(0, -1, 0, -1);
        }
    }
}
