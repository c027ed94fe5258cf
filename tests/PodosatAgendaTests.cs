/*
 * Checks the two agenda queries. GetAppointmentList returns the appointments between two times,
 * joined with patient name and type label, and filtered by practitioner, a comma-led list of type
 * IDs, and room. GetAvailableSlots proposes free start times of a given duration. The Appointment
 * helper builds unsaved rows with fresh IDs, which the tests pass to Add. The list tests pick a
 * random day far ahead so that their range holds only their own rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using P7DataCenter;
using Xunit;
using static Tests.TestData;

namespace Tests
{
    /// <summary>The agenda (PodosatAgenda ucAgenda): the appointments of the visible range by filter, and the free slots proposed.</summary>
    public class PodosatAgendaTests
    {
        private static Appointment Appointment(DateTime start, int duration, string prac = null, string type = null, string room = null, string patient = null, DateTime? deleted = null)
        {
            return new Appointment { Appo_ID = NewID(), Appo_StartDate = start, Appo_Duration = duration, Appo_PracticionnerID = prac, Appo_TypeID = type, Appo_Room = room, Appo_PatientID = patient, Appo_Deleted = deleted };
        }

        [Fact]
        public void LoadAppointmentsListsTheRangeWithPatientAndMotif()
        {
            // LoadAppointments(true): the visible range widened by a day, no filter ("none", "", "none").
            DateTime day = new DateTime(2091, 3, 5).AddDays(new Random().Next(3000));
            string patient = NewID(), type = NewID();
            // "later" is passed before "earlier", so the expected earlier-then-later order shows
            // the list is sorted by start time.
            Appointment later = Appointment(day.AddHours(14), 45, type: type, patient: patient, room: "r1");
            Appointment earlier = Appointment(day.AddHours(9), 30);
            // A deleted appointment inside the range and one starting exactly at the range end
            // both stay out, so the end bound is exclusive.
            Appointment deleted = Appointment(day.AddHours(10), 30, deleted: day);
            Appointment outside = Appointment(day.AddDays(1), 30);
            Add(new Patient { Pati_ID = patient, Pati_FullName = "Durand Marie" }, new AppointmentType { Apty_ID = type, Apty_Label = "Bilan" },
                later, earlier, deleted, outside);

            List<VAppointment> list = PodosatDataProvider.GetAppointmentList(day, day.AddDays(1), "none", "", "none");

            Assert.Equal(new[] { earlier.Appo_ID, later.Appo_ID }, list.Select(ro => ro.Appo_ID));
            VAppointment shown = list[1];
            Assert.Equal("Durand Marie", shown.Pati_FullName);
            // Appo_Motif is the label of the type found through Appo_TypeID.
            Assert.Equal("Bilan", shown.Appo_Motif);
            Assert.Equal(type, shown.Appo_TypeID);
            Assert.Equal(45, shown.Appo_Duration);
            Assert.Equal("r1", shown.Appo_Room);
            // An appointment without a patient is still listed, with a null name.
            Assert.Null(list[0].Pati_FullName);
        }

        [Fact]
        public void LoadAppointmentsFiltersByPractitionerMotifsAndRoom()
        {
            // LoadAppointments(false): the practitioner and room of the combos (blank: all) and the motifs on, as ",A,B".
            DateTime day = new DateTime(2091, 3, 5).AddDays(new Random().Next(3000));
            // Two practitioners, three types and one room are spread so that each filter drops a
            // different row.
            string prac = NewID(), other = NewID(), a = NewID(), b = NewID(), c = NewID(), room = NewID();
            Appointment pa = Appointment(day.AddHours(8), 30, prac, a);
            Appointment pbRoom = Appointment(day.AddHours(9), 30, prac, b, room);
            Appointment pc = Appointment(day.AddHours(10), 30, prac, c, room);
            Appointment oa = Appointment(day.AddHours(11), 30, other, a, room);
            Add(pa, pbRoom, pc, oa);
            List<string> Ids(string p, string motifs, string r) => PodosatDataProvider.GetAppointmentList(day, day.AddDays(1), p, motifs, r).Select(ro => ro.Appo_ID).ToList();

            Assert.Equal(new[] { pa.Appo_ID, pbRoom.Appo_ID, pc.Appo_ID }, Ids(prac, "", ""));
            // The motif string ",a,b" selects types a and b. pc, of type c, drops out, while oa
            // stays because the practitioner filter is blank.
            Assert.Equal(new[] { pa.Appo_ID, pbRoom.Appo_ID, oa.Appo_ID }, Ids("", "," + a + "," + b, ""));
            Assert.Equal(new[] { pbRoom.Appo_ID, pc.Appo_ID, oa.Appo_ID }, Ids("", "", room));
            // The filters combine: only pbRoom is prac's, of type a or b, and in the room.
            Assert.Equal(new[] { pbRoom.Appo_ID }, Ids(prac, "," + a + "," + b, room));
            // A practitioner with no appointments yields an empty list, not every appointment.
            Assert.Empty(Ids(NewID(), "", ""));
        }

        [Fact]
        public void FindSlotProposesFreeSlotsBetweenThePractitionersAndTheRoomsAppointments()
        {
            // Sf_Triggered: slots of the finder's duration up to the end of the visible range.
            DateTime tomorrow = DateTime.Today.AddDays(1);
            string prac = NewID(), room = NewID();
            // Only prac's live appointments and the room's appointment block a slot: prac from
            // 8:00 to 9:00, the room from 9:30 to 10:00, and prac from 13:00 to 13:20. Another
            // practitioner's 10:00 hour outside the room, and prac's deleted 11:00 hour, do not
            // block.
            Add(Appointment(tomorrow.AddHours(8), 60, prac),
                Appointment(tomorrow.AddHours(9.5), 30, NewID(), room: room),
                Appointment(tomorrow.AddHours(10), 60, NewID()),
                Appointment(tomorrow.AddHours(11), 60, prac, deleted: DateTime.Today),
                Appointment(tomorrow.AddHours(13), 20, prac));
            List<DateTime> Tomorrows(DateTime until) => PodosatDataProvider.GetAvailableSlots(prac, room, 60, until).Where(ro => ro.Date == tomorrow).ToList();

            // With the limit at noon, 9:00 would clash with the room at 9:30, so the free hours
            // are 10:00 and 11:00, and nothing starts at 12:00.
            Assert.Equal(new[] { tomorrow.AddHours(10), tomorrow.AddHours(11) }, Tomorrows(tomorrow.AddHours(12)));
            List<DateTime> wholeDay = Tomorrows(tomorrow.AddDays(1));
            // Over the whole day, 12:00 is free as well.
            Assert.Equal(new[] { 10, 11, 12 }, wholeDay.Take(3).Select(ro => ro.Hour));
            // 13:00 is taken by the 20-minute appointment, and the next proposal is 13:30, after
            // it ends at 13:20.
            Assert.Equal(tomorrow.AddHours(13.5), wholeDay[3]);
            // The last slot starts an hour and a half before SlotDayEndHour, which fits hourly
            // slots keeping the half-hour offset from 13:30.
            Assert.Equal(tomorrow.AddHours(PodosatDataProvider.SlotDayEndHour - 1.5), wholeDay.Last());
            // No slot over the whole result lies before now, allowing a minute for the time the
            // call takes.
            Assert.All(PodosatDataProvider.GetAvailableSlots(prac, room, 60, tomorrow.AddDays(1)), ro => Assert.True(ro >= DateTime.Now.AddMinutes(-1)));
        }

        [Fact]
        public void FindSlotWithoutADurationProposesNothing()
        {
            // A duration that is no whole number reaches GetAvailableSlots as 0.
            Database.Open().Dispose();
            // Even over three days, a zero duration gives no slot at all.
            Assert.Empty(PodosatDataProvider.GetAvailableSlots(NewID(), "", 0, DateTime.Today.AddDays(3)));
        }
    }
}
