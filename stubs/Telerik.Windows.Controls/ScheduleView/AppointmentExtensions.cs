// Stand-in for Telerik's extension methods of the schedule view's items.
using System;

namespace Telerik.Windows.Controls.ScheduleView
{
    public static class AppointmentExtensions
    {
        /// <summary>The length of the item: its end less its start.</summary>
        public static TimeSpan Duration(this IAppointment appointment)
        {
            return appointment.End - appointment.Start;
        }
    }
}
