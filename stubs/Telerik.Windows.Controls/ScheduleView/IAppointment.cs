// Stand-in for Telerik's IAppointment: an item of the schedule view, a span of time with a subject.
using System;

namespace Telerik.Windows.Controls.ScheduleView
{
    public interface IAppointment
    {
        DateTime Start { get; set; }
        DateTime End { get; set; }
        string Subject { get; set; }
        string Body { get; set; }
    }
}
