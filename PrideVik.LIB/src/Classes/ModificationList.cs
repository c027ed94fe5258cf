/*
 * Holds one recorded model change: its code, display text, new value and optional previous value.
 */
namespace PrideVik.LIB.Classes
{
    public class ModificationList
    {
        public string Code { get; set; }
        public string Display { get; set; }
        public double Value { get; set; }
        public double? PreviousValue { get; set; }
    }
}
