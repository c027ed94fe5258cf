// Stand-in for Telerik's AppointmentCreatingEventArgs: the item about to be made in the schedule
// view; cancelling stops the view from adding it.
using System.ComponentModel;
using Telerik.Windows.Controls.ScheduleView;

namespace Telerik.Windows.Controls
{
    public class AppointmentCreatingEventArgs : CancelEventArgs
    {
        public AppointmentCreatingEventArgs(IAppointment appointment)
        {
            Appointment = appointment;
        }

        public IAppointment Appointment { get; }
    }
}
