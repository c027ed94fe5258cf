// Stand-in for Telerik's RadChart: no chart renderer here; it keeps the series set by the code and
// lists each item of ItemsSource as "category: value" after the first series mapping.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Telerik.Windows.Controls.Charting;

namespace Telerik.Windows.Controls
{
    public class RadChart : ContentControl
    {
        private object itemsSource;

        public ChartDefaultView DefaultView { get; } = new ChartDefaultView();

        public List<SeriesMapping> SeriesMappings { get; } = new List<SeriesMapping>();

        public ISeriesDefinition DefaultSeriesDefinition { get; set; } = new BarSeriesDefinition();

        public object ItemsSource
        {
            get { return itemsSource; }
            set
            {
                itemsSource = value;
                SeriesMapping mapping = SeriesMappings.FirstOrDefault();
                ItemsControl list = new ItemsControl();
                if (value is IEnumerable items && mapping != null)
                {
                    foreach (object item in items)
                    {
                        list.Items.Add(mapping.Read(item, DataPointMember.XCategory) + ": " + mapping.Read(item, DataPointMember.YValue));
                    }
                }
                Content = list;
            }
        }
    }
}
