// Stand-in for Telerik's SeriesMapping: which property of the items feeds which member of a data point.
using System.Collections.Generic;
using System.Linq;

namespace Telerik.Windows.Controls.Charting
{
    public class SeriesMapping
    {
        public List<ItemMapping> ItemMappings { get; } = new List<ItemMapping>();

        public string LegendLabel { get; set; }

        /// <summary>The value of the item's property mapped to the member; null where none is mapped.</summary>
        public object Read(object item, DataPointMember member)
        {
            ItemMapping mapping = ItemMappings.FirstOrDefault(ro => ro.DataPointMember == member);
            return mapping == null ? null : item?.GetType().GetProperty(mapping.FieldName)?.GetValue(item);
        }
    }
}
