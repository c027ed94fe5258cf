// Stand-in for Telerik's iCalendar exporter: writes the schedule view's items as an iCalendar
// (RFC 5545) calendar, one VEVENT each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Telerik.Windows.Controls.ScheduleView.ICalendar
{
    public class AppointmentCalendarExporter
    {
        public void Export(IEnumerable<IAppointment> appointments, TextWriter writer)
        {
            writer.NewLine = "\r\n";
            writer.WriteLine("BEGIN:VCALENDAR");
            writer.WriteLine("VERSION:2.0");
            writer.WriteLine("PRODID:-//Podosat7//Agenda//FR");
            string stamp = DateTime.UtcNow.ToString("yyyyMMdd'T'HHmmss'Z'", CultureInfo.InvariantCulture);
            foreach (IAppointment appointment in appointments)
            {
                // This stub writes only the start, end, subject and body of each item, while
                // Telerik's exporter also writes recurrence rules and further appointment data.
                writer.WriteLine("BEGIN:VEVENT");
                writer.WriteLine("UID:" + Guid.NewGuid());
                writer.WriteLine("DTSTAMP:" + stamp);
                writer.WriteLine("DTSTART:" + appointment.Start.ToString("yyyyMMdd'T'HHmmss", CultureInfo.InvariantCulture));
                writer.WriteLine("DTEND:" + appointment.End.ToString("yyyyMMdd'T'HHmmss", CultureInfo.InvariantCulture));
                writer.WriteLine("SUMMARY:" + Escape(appointment.Subject));
                if (!string.IsNullOrEmpty(appointment.Body)) writer.WriteLine("DESCRIPTION:" + Escape(appointment.Body));
                writer.WriteLine("END:VEVENT");
            }
            writer.WriteLine("END:VCALENDAR");
        }

        /// <summary>A text value as iCalendar writes it: backslash, semicolon and comma escaped, line breaks as \n.</summary>
        private static string Escape(string text)
        {
            return (text ?? "").Replace("\\", "\\\\").Replace(";", "\\;").Replace(",", "\\,").Replace("\r\n", "\\n").Replace("\n", "\\n");
        }
    }
}
