/*
 * Charts the figures that PodosatDataProvider.ReturnBySender returns for the current language on
 * the one Telerik chart rcPyramid, as either a pie or a bar series, with a hand-built legend in
 * spLegend. Loaded hides the chart's own legend, copies the palette into SolidBrushes and draws
 * the pie. Each button handler then rebuilds the chart through FillPie or FillBars, shows or hides
 * the BrdLegend border and changes brdChart's right margin to match. Both fill methods fetch the
 * data again on every call and index SolidBrushes, so they depend on Loaded having run first.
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

    public partial class ucBySenderPractitioner : UserControl
    {
        /// <summary>
        /// Palette colours of the chart, taken once on load. Legend entry i uses brush i (wrapping
        /// round the palette), so the
        /// swatches match the slice or bar colours only while both follow list order.
        /// </summary>
        private List<Brush> SolidBrushes;

        /// <summary>
        /// InitializeComponent must come first so that LayoutRoot exists when MultiLanguageHelper
        /// walks it under the key ucBySenderPractitioner.
        /// </summary>
        public ucBySenderPractitioner()
        {
            this.InitializeComponent();
            MultiLanguageHelper.InitialiseUserInterface(this.LayoutRoot, "ucBySenderPractitioner");
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // FillPie never touches the built-in legend, so the pie view depends on this step and
            // shows only the spLegend swatches.
            this.rcPyramid.DefaultView.ChartLegend.Visibility = Visibility.Collapsed;
            // The palette is copied before the first fill because both fill methods index this
            // list. An empty palette would make their modulo throw DivideByZeroException.
            this.SolidBrushes = this.rcPyramid.DefaultView.ChartArea.PaletteBrushes.ToList();
            this.FillPie();
        }

        private void btnPieChart_Click(object sender)
        {
            this.FillPie();
            this.BrdLegend.Visibility = Visibility.Visible;
            // The 400 right margin narrows the chart while the legend border is visible; the bar
            // view sets it back to 0.
            this.brdChart.Margin = new Thickness(0, -1, 400, -1);
        }

        private void btnBarChart_Click(object sender)
        {
            this.FillBars();
            this.BrdLegend.Visibility = Visibility.Collapsed;
            this.brdChart.Margin = new Thickness(0, -1, 0, -1);
        }

        private void FillBars()
        {
            // The built-in legend is collapsed again here. spLegend is still refilled below, even
            // though its border is hidden in this view.
            this.rcPyramid.DefaultView.ChartLegend.Visibility = Visibility.Collapsed;
            // Clearing first keeps a single series mapping, so switching views repeatedly does not
            // stack series.
            this.rcPyramid.SeriesMappings.Clear();
            var chartDefinition = new BarSeriesDefinition();
            var mapping = new SeriesMapping();
            // Text supplies each bar's category and X value, and Value its height and bubble size.
            // LabelText only names the legend entry.
            mapping.ItemMappings.Add(new ItemMapping("Text", DataPointMember.XCategory));
            mapping.ItemMappings.Add(new ItemMapping("Value", DataPointMember.YValue));
            mapping.ItemMappings.Add(new ItemMapping("Value", DataPointMember.BubbleSize));
            mapping.ItemMappings.Add(new ItemMapping("Text", DataPointMember.XValue));
            mapping.ItemMappings.Add(new ItemMapping("LabelText", DataPointMember.LegendLabel));
            mapping.LegendLabel = "Secteurs géographiques";
            this.rcPyramid.SeriesMappings.Add(mapping);
            chartDefinition.ShowItemLabels = true;
            chartDefinition.ShowItemToolTips = true;
            this.rcPyramid.DefaultView.ChartArea.SmartLabelsEnabled = true;
            this.rcPyramid.DefaultSeriesDefinition.LegendDisplayMode = LegendDisplayMode.SeriesLabel;
            this.rcPyramid.DefaultSeriesDefinition = chartDefinition;
            this.rcPyramid.DefaultView.ChartArea.EnableAnimations = true;
            this.rcPyramid.DefaultView.ChartArea.AxisY.MajorGridLinesVisibility = Visibility.Visible;
            this.rcPyramid.DefaultView.ChartArea.SmartLabelsEnabled = true;
            // Each item takes the palette brush at its index, wrapping round past the end of
            // SolidBrushes.
            var senders = PodosatDataProvider.ReturnBySender(Tools.CurrentLanguage);
            this.rcPyramid.ItemsSource = senders;
            this.spLegend.Children.Clear();
            // IndexOf finds the first equal item, so a repeated item gets the brush of its first
            // occurrence. With 10 brushes, the item at index 12 gets brush 12 % 10 = 2. The as
            // cast passes null for any brush that is not a SolidColorBrush.
            foreach (ChartObject chartObject in senders)
                this.spLegend.Children.Add(new LegendPresenter(this.SolidBrushes[senders.IndexOf(chartObject) % this.SolidBrushes.Count] as SolidColorBrush, chartObject.LabelText));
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
            // Unlike the bar mapping, LabelText here feeds bubble size, X value and legend label,
            // while Value sets each slice's size.
            mapping.ItemMappings.Add(new ItemMapping("Text", DataPointMember.XCategory));
            mapping.ItemMappings.Add(new ItemMapping("Value", DataPointMember.YValue));
            mapping.ItemMappings.Add(new ItemMapping("LabelText", DataPointMember.BubbleSize));
            mapping.ItemMappings.Add(new ItemMapping("LabelText", DataPointMember.XValue));
            mapping.ItemMappings.Add(new ItemMapping("LabelText", DataPointMember.LegendLabel));
            mapping.LegendLabel = "Motifs";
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
            // The data is fetched afresh on each call rather than reused from the bar view.
            var senders = PodosatDataProvider.ReturnBySender(Tools.CurrentLanguage);
            this.rcPyramid.ItemsSource = senders;
            this.spLegend.Children.Clear();
            // Swatch order follows list order, which keeps the swatches in step with the slice
            // colours.
            foreach (ChartObject chartObject in senders)
                this.spLegend.Children.Add(new LegendPresenter(this.SolidBrushes[senders.IndexOf(chartObject) % this.SolidBrushes.Count] as SolidColorBrush, chartObject.LabelText));
        }
    }
}
