// Stand-in for Telerik's ScheduleView Appointment: the base of the schedule view's items, which tells
// of each change of its properties.
using System;
using System.ComponentModel;

namespace Telerik.Windows.Controls.ScheduleView
{
    public class Appointment : IAppointment, INotifyPropertyChanged
    {
        private DateTime start, end;
        private string subject, body;

        public event PropertyChangedEventHandler PropertyChanged;

        public DateTime Start { get => start; set { start = value; OnPropertyChanged("Start"); } }
        public DateTime End { get => end; set { end = value; OnPropertyChanged("End"); } }
        public string Subject { get => subject; set { subject = value; OnPropertyChanged("Subject"); } }
        public string Body { get => body; set { body = value; OnPropertyChanged("Body"); } }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public virtual IAppointment Copy()
        {
            Appointment copy = new Appointment();
            copy.CopyFrom(this);
            return copy;
        }

        /// <summary>Takes the other item's start, end, subject and body.</summary>
        public virtual void CopyFrom(IAppointment other)
        {
            Start = other.Start;
            End = other.End;
            Subject = other.Subject;
            Body = other.Body;
        }
    }
}
