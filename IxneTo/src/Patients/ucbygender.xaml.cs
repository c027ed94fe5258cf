/*
 * Charts genders as a pie in rcChart from ReturnGendersAsPercent for the current language, with a
 * legend built by hand in spLegend. Loaded hides the built-in legend, blanks the Y axis title and
 * copies the palette into SolidBrushes before it calls FillPie. FillPie rebuilds the mapping and
 * pie definition, sets ItemsSource and then fills the legend from the same list. SolidBrushes must
 * therefore be set before FillPie runs.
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
    public partial class ucByGender : UserControl
    {
        /// <summary>
        /// Palette copy taken on Loaded; legend entries pick their swatch from it by list position.
        /// </summary>
        private List<Brush> SolidBrushes;

        public ucByGender()
        {
            InitializeComponent();
            MultiLanguageHelper.InitialiseUserInterface(this.LayoutRoot, "ucByGender");
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.rcChart.DefaultView.ChartLegend.Visibility = Visibility.Collapsed;
            this.rcChart.DefaultView.ChartArea.AxisY.Title = "";
            this.SolidBrushes = this.rcChart.DefaultView.ChartArea.PaletteBrushes.ToList();
            this.FillPie(true);
        }

        private void FillPie(bool Percents)
        {
            // Clearing first means a repeated call replaces the series rather than adding a second
            // one.
            this.rcChart.SeriesMappings.Clear();
            RadialLabelSettings radialLabelSettings = new RadialLabelSettings();
            radialLabelSettings.Distance = 15.0;
            radialLabelSettings.LabelOffset = 0.5;
            PieSeriesDefinition pieSeriesDefinition = new PieSeriesDefinition();
            SeriesMapping mapping = new SeriesMapping();
            pieSeriesDefinition.LabelSettings = radialLabelSettings;
            mapping.ItemMappings.Add(new ItemMapping("Value", DataPointMember.YValue));
            mapping.ItemMappings.Add(new ItemMapping("Text", DataPointMember.XCategory));
            mapping.ItemMappings.Add(new ItemMapping("LabelText", DataPointMember.LabelTextFirstLine));
            mapping.ItemMappings.Add(new ItemMapping("LabelText", DataPointMember.LegendLabel));
            mapping.ItemMappings.Add(new ItemMapping("LabelText", DataPointMember.LabelText));
            // Name given to the series mapping; each slice's own legend label comes from LabelText
            // through the mapping above.
            mapping.LegendLabel = "Sexe";
            this.rcChart.SeriesMappings.Add(mapping);
            pieSeriesDefinition.ShowItemLabels = true;
            pieSeriesDefinition.ShowItemToolTips = true;
            this.rcChart.DefaultSeriesDefinition.LegendDisplayMode = LegendDisplayMode.Items;
            this.rcChart.DefaultSeriesDefinition = pieSeriesDefinition;
            this.rcChart.DefaultView.ChartArea.EnableAnimations = true;
            this.rcChart.DefaultView.ChartArea.AxisX.DefaultLabelFormat = "#LABEL";
            List<P7DataCenter.Models.ChartObject> chartObjectList;
            if (Percents)
                chartObjectList = P7DataCenter.PodosatDataProvider.ReturnGendersAsPercent(Tools.CurrentLanguage);
            else
                chartObjectList = P7DataCenter.PodosatDataProvider.ReturnGendersAsPercent(Tools.CurrentLanguage);
            this.rcChart.ItemsSource = chartObjectList;
            this.spLegend.Children.Clear();
            // Each item takes the palette brush at its own position in the list, so the second
            // item gets brush 1. The legend text comes from Text, whereas the chart's labels come
            // from LabelText.
            foreach (P7DataCenter.Models.ChartObject chartObject in chartObjectList)
                this.spLegend.Children.Add(new LegendPresenter(this.SolidBrushes[chartObjectList.IndexOf(chartObject)] as SolidColorBrush, chartObject.Text));
        }
    }
}
