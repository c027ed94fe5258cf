// Stand-in for Telerik's ItemMapping: a property name of the items and the data point member it feeds.
namespace Telerik.Windows.Controls.Charting
{
    public class ItemMapping
    {
        public ItemMapping(string fieldName, DataPointMember dataPointMember)
        {
            FieldName = fieldName;
            DataPointMember = dataPointMember;
        }

        public string FieldName { get; set; }

        public DataPointMember DataPointMember { get; set; }
    }
}
