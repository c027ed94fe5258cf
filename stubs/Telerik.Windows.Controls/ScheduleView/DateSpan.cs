// Stand-in for Telerik's date span: the range of dates that the schedule view shows.
using System;

namespace Telerik.Windows.Controls.ScheduleView
{
    public class DateSpan
    {
        public DateSpan(DateTime start, DateTime end)
        {
            Start = start;
            End = end;
        }

        public DateTime Start { get; }
        public DateTime End { get; }
    }
}
