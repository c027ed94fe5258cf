/*
 * Checks the summary that GetAppointmentDisplayForDocuments returns for naming a report folder.
 * The test seeds three appointments on the context: one linked to a practitioner and a type, one
 * with neither, and one deleted. It then reads each back by ID, along with an ID that matches no
 * appointment.
 */
using System;
using P7DataCenter;
using P7DataCenter.Models;
using PelbeTix.Model;
using Xunit;

namespace Tests
{
    public class PelbeTixTests
    {
        [Fact]
        public void ReportFolderIsNamedByItsAppointment()
        {
            string appt = Guid.NewGuid().ToString(), prac = Guid.NewGuid().ToString(), type = Guid.NewGuid().ToString();
            string bare = Guid.NewGuid().ToString(), deleted = Guid.NewGuid().ToString();
            DateTime start = new DateTime(2024, 3, 5, 14, 30, 0);
            using (Podosat7Entities dc = Database.Open())
            {
                // The appointment holds only IDs, while the view model carries the practitioner's
                // full name and the type's label.
                dc.Practitioner.Add(new Practitioner { Prac_ID = prac, Prac_FullName = "Jeanne Martin" });
                dc.AppointmentType.Add(new AppointmentType { Apty_ID = type, Apty_Label = "Bilan" });
                dc.Appointment.Add(new Appointment { Appo_ID = appt, Appo_PracticionnerID = prac, Appo_TypeID = type, Appo_StartDate = start });
                dc.Appointment.Add(new Appointment { Appo_ID = bare, Appo_StartDate = start });
                dc.Appointment.Add(new Appointment { Appo_ID = deleted, Appo_PracticionnerID = prac, Appo_Deleted = DateTime.Now });
                dc.SaveChanges();
            }

            AppointmentDisplayVM vm = PodosatDataProvider.GetAppointmentDisplayForDocuments(appt);
            Assert.Equal("Jeanne Martin", vm.Practitioner);
            Assert.Equal("Bilan", vm.AppointmentType);
            Assert.Equal(start, vm.StartDate);
            // No practitioner or type: empty labels. A folder of no appointment, or of a deleted one: skipped.
            AppointmentDisplayVM plain = PodosatDataProvider.GetAppointmentDisplayForDocuments(bare);
            Assert.Equal("", plain.Practitioner);
            Assert.Equal("", plain.AppointmentType);
            // A deleted appointment gives null just like an unknown ID, so callers must check for
            // null before naming a folder.
            Assert.Null(PodosatDataProvider.GetAppointmentDisplayForDocuments(deleted));
            Assert.Null(PodosatDataProvider.GetAppointmentDisplayForDocuments("not-an-appointment"));
        }
    }
}
