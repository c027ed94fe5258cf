// Stand-in for Telerik's RadScheduleView: a WPF ListBox of the items of AppointmentsSource by start,
// for the week of CurrentDate (VisibleRange). A double click on an item asks to edit it, elsewhere to
// make one at the current hour of CurrentDate; no time grid and no dialog of its own are rebuilt.
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls.ScheduleView;

namespace Telerik.Windows.Controls
{
    public class RadScheduleView : ListBox
    {
        private DateTime currentDate = DateTime.Today;

        public event EventHandler<AppointmentCreatingEventArgs> AppointmentCreating;
        public event EventHandler<AppointmentEditingEventArgs> AppointmentEditing;
        public event EventHandler<ShowDialogEventArgs> ShowDialog;
        public event EventHandler VisibleRangeChanged;

        public RadScheduleView()
        {
            DisplayMemberPath = "Subject";
        }

        public IEnumerable AppointmentsSource
        {
            get => ItemsSource;
            set
            {
                ItemsSource = value;
                Items.SortDescriptions.Clear();
                Items.SortDescriptions.Add(new SortDescription("Start", ListSortDirection.Ascending));
            }
        }

        /// <summary>The day shown; its week is the visible range.</summary>
        public DateTime CurrentDate
        {
            get => currentDate;
            set
            {
                DateTime weekBefore = VisibleRange.Start;
                currentDate = value;
                if (VisibleRange.Start != weekBefore) VisibleRangeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>From the Monday of CurrentDate's week to the next Monday.</summary>
        public DateSpan VisibleRange
        {
            get
            {
                DateTime monday = currentDate.Date.AddDays(-(((int)currentDate.DayOfWeek + 6) % 7));
                return new DateSpan(monday, monday.AddDays(7));
            }
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            CancelEventArgs asked;
            if (ContainerFromElement(this, e.OriginalSource as DependencyObject) is ListBoxItem item && item.DataContext is IAppointment appointment)
            {
                AppointmentEditingEventArgs editing = new AppointmentEditingEventArgs(appointment);
                AppointmentEditing?.Invoke(this, editing);
                asked = editing;
            }
            else
            {
                DateTime start = currentDate.Date.AddHours(DateTime.Now.Hour);
                AppointmentCreatingEventArgs creating = new AppointmentCreatingEventArgs(new Appointment { Start = start, End = start.AddMinutes(30) });
                AppointmentCreating?.Invoke(this, creating);
                asked = creating;
            }
            if (!asked.Cancel) ShowDialog?.Invoke(this, new ShowDialogEventArgs());
        }
    }
}
