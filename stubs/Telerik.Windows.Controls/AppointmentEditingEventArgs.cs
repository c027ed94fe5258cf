// Stand-in for Telerik's AppointmentEditingEventArgs: the item about to be edited in the schedule
// view; cancelling stops the view's own editing.
using System.ComponentModel;
using Telerik.Windows.Controls.ScheduleView;

namespace Telerik.Windows.Controls
{
    public class AppointmentEditingEventArgs : CancelEventArgs
    {
        public AppointmentEditingEventArgs(IAppointment appointment)
        {
            Appointment = appointment;
        }

        public IAppointment Appointment { get; }
    }
}
