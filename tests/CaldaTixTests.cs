/*
 * Checks the home page's provider queries and the Tools settings they rely on, each test writing
 * its own rows through TestData's Add and NewID before calling PodosatDataProvider. The database
 * is shared and keeps rows between runs, so tests either key everything by fresh ids or compare
 * counts read before and after their inserts. Tests that change static Tools state (CurrentPrat,
 * ClikodocIntegration, stored parameters) put it back in a finally block so later tests see it
 * unchanged.
 */
using System;
using System.Linq;
using P7DataCenter;
using P7DataCenter.CustomClasses;
using PodosatControls;
using PodosatControls.Helpers;
using Xunit;
using static Tests.TestData;

namespace Tests
{
    /// <summary>The home page's data (CaldaTix ucHome): counts, appointments to come, team, notes, reminders, settings.</summary>
    public class CaldaTixTests
    {
        /// <summary>
        /// Only the fields given are set; patient, deletion date and subject stay null unless
        /// passed.
        /// </summary>
        private static Appointment Appointment(string prac, DateTime start, int duration = 30, string patient = null, DateTime? deleted = null, string subject = null)
        {
            return new Appointment { Appo_ID = NewID(), Appo_PracticionnerID = prac, Appo_StartDate = start, Appo_Duration = duration, Appo_PatientID = patient, Appo_Deleted = deleted, Appo_Subject = subject };
        }

        /// <summary>Now to the second: the database keeps times to the microsecond.</summary>
        private static DateTime Now()
        {
            DateTime now = DateTime.Now;
            // Drops the sub-second ticks (10,000,000 per second): 10:15:42.1234567 becomes
            // 10:15:42.0000000, so a time written and read back compares equal.
            return now.AddTicks(-(now.Ticks % TimeSpan.TicksPerSecond));
        }

        [Fact]
        public void CountsOfTheDayAreComparedWithYesterday()
        {
            Database.Open().Dispose();
            // Other tests' rows may already fall on today or yesterday, so the stats are read
            // first and only the changes are asserted.
            DeltaStatVM patientsBefore = PodosatDataProvider.GetPatientStat();
            DeltaStatVM appointmentsBefore = PodosatDataProvider.GetAppointmentStat();
            DateTime today = DateTime.Today, yesterday = today.AddDays(-1);
            // Patients: two alive created today, one created today but deleted, one created
            // yesterday at 23:00, so today +2 and Delta +1 (2 today minus 1 yesterday).
            // Appointments: one today, two alive yesterday, one yesterday deleted, one tomorrow,
            // so today +1 and Delta 1 − 2 = −1.
            Add(new Patient { Pati_ID = NewID(), Pati_CreatedDate = today.AddHours(9) },
                new Patient { Pati_ID = NewID(), Pati_CreatedDate = today },
                new Patient { Pati_ID = NewID(), Pati_CreatedDate = today, Pati_Deleted = today },
                new Patient { Pati_ID = NewID(), Pati_CreatedDate = yesterday.AddHours(23) },
                Appointment("p", today.AddHours(8)),
                Appointment("p", yesterday.AddHours(8)),
                Appointment("p", yesterday.AddHours(9)),
                Appointment("p", yesterday.AddHours(10), deleted: today),
                Appointment("p", today.AddDays(1)));

            DeltaStatVM patients = PodosatDataProvider.GetPatientStat();
            DeltaStatVM appointments = PodosatDataProvider.GetAppointmentStat();

            Assert.Equal(patientsBefore.TodaysCount + 2, patients.TodaysCount);
            Assert.Equal(patientsBefore.Delta + 1, patients.Delta);
            Assert.Equal(appointmentsBefore.TodaysCount + 1, appointments.TodaysCount);
            // The deleted appointment of yesterday and the one tomorrow change neither count.
            Assert.Equal(appointmentsBefore.Delta - 1, appointments.Delta);
        }

        [Fact]
        public void AppointmentsToFollowAreThePractitionersStillToComeToday()
        {
            string prac = NewID(), patient = NewID();
            DateTime now = DateTime.Now, tomorrow = DateTime.Today.AddDays(1);
            // later lies halfway from now to midnight and sooner a quarter of the way, so both
            // stay today and after now: at 20:00, sooner is 21:00 and later 22:00.
            DateTime later = now.AddTicks((tomorrow - now).Ticks / 2), sooner = now.AddTicks((tomorrow - now).Ticks / 4);
            // Left out are the appointment five minutes ago, tomorrow's, the deleted one and
            // another practitioner's, leaving sooner and later in start order.
            Add(new Patient { Pati_ID = patient, Pati_LastName = "Durand", Pati_FirstName = "Anne" },
                Appointment(prac, later, patient: patient, subject: "later"),
                Appointment(prac, sooner, subject: "sooner"),
                Appointment(prac, now.AddMinutes(-5)),
                Appointment(prac, tomorrow.AddHours(9)),
                Appointment(prac, later, deleted: now),
                Appointment(NewID(), later));

            var toFollow = PodosatDataProvider.GetConsultationsToFollow(prac);

            Assert.Equal(new[] { "sooner", "later" }, toFollow.Select(ro => ro.Subject));
            // The full name is last name then first name; "sooner" has no patient and still
            // appears.
            Assert.Equal("Durand Anne", toFollow[1].PatientFullName);
        }

        [Fact]
        public void TeamAvailabilityTellsWhoIsInAnAppointmentNow()
        {
            string agency = NewID(), me = NewID(), busy = NewID(), free = NewID();
            DateTime now = Now();
            // Ten minutes ago, but never before today's midnight: at 00:05 started is 00:00, so
            // the busy appointment still falls on today.
            DateTime started = now.AddMinutes(-10) < DateTime.Today ? DateTime.Today : now.AddMinutes(-10);
            // The asked practitioner (A), the deleted one (D) and the one of another agency (E)
            // are left out. B's 30-minute appointment began at most ten minutes ago, so it covers
            // now; C's first ended before started and the second begins in a minute.
            Add(new Practitioner { Prac_ID = me, Prac_AgencyID = agency, Prac_LastName = "A" },
                new Practitioner { Prac_ID = busy, Prac_AgencyID = agency, Prac_LastName = "B" },
                new Practitioner { Prac_ID = free, Prac_AgencyID = agency, Prac_LastName = "C" },
                new Practitioner { Prac_ID = NewID(), Prac_AgencyID = agency, Prac_LastName = "D", Prac_Deleted = true },
                new Practitioner { Prac_ID = NewID(), Prac_AgencyID = NewID(), Prac_LastName = "E" },
                Appointment(busy, started, 30),
                Appointment(free, started.AddMinutes(-60), 30),
                Appointment(free, now.AddMinutes(1), 30));

            var team = PodosatDataProvider.GetTeamAvailibility(me, "FR");

            Assert.Equal(new[] { "B", "C" }, team.Select(ro => ro.FullName));
            Assert.False(team[0].IsAvailable);
            // BusyUntil is the start plus the duration, which matches exactly because started was
            // cut to the second.
            Assert.Equal(started.AddMinutes(30), team[0].BusyUntil);
            // The status text is the caption of code "busy" in family "display" for the language
            // asked.
            Assert.Equal(PodosatDataProvider.GetCaptionByFamilyAndCode("FR", "display", "busy"), team[0].Status);
            Assert.True(team[1].IsAvailable);
            Assert.Null(team[1].BusyUntil);
            // A practitioner who is in no agency row gives an empty list, not null.
            Assert.Empty(PodosatDataProvider.GetTeamAvailibility(NewID(), "FR"));
        }

        [Fact]
        public void NotesAreAddedThenEditedAndListedLatestFirst()
        {
            string prac = NewID();
            Notes older = new Notes { Note_ID = NewID(), Note_PractitionerID = prac, Note_Text = "old", Note_CreatedDate = DateTime.Now.AddDays(-1) };
            Notes newer = new Notes { Note_ID = NewID(), Note_PractitionerID = prac, Note_Text = "new", Note_CreatedDate = DateTime.Now };
            Database.Open().Dispose();
            PodosatDataProvider.InsertOrUpdateNote(older);
            PodosatDataProvider.InsertOrUpdateNote(newer);
            // A note of another practitioner, without a created date, must not enter the list.
            PodosatDataProvider.InsertOrUpdateNote(new Notes { Note_ID = NewID(), Note_PractitionerID = NewID(), Note_Text = "other" });

            // Saving again with the same Note_ID updates the row instead of adding one, so the
            // list holds two notes, the edited one first by its later date.
            newer.Note_Text = "edited";
            PodosatDataProvider.InsertOrUpdateNote(newer);

            Assert.Equal(new[] { "edited", "old" }, PodosatDataProvider.GetNotesOfPractitioner(prac).Select(ro => ro.Note_Text));
        }

        [Fact]
        public void HomeRemindersFollowTheReminderMode()
        {
            string prac = NewID(), patient = NewID();
            DateTime today = DateTime.Today;
            // Only this reminder has a patient, so its row carries the patient's name.
            Reminder late = new Reminder { Remi_ID = NewID(), Remi_PractitionerID = prac, Remi_Date = today.AddDays(-2), Remi_PatientID = patient, Remi_Message = "late" };
            Add(new Patient { Pati_ID = patient, Pati_LastName = "Petit", Pati_FirstName = "Léa" },
                late,
                new Reminder { Remi_ID = NewID(), Remi_PractitionerID = prac, Remi_Date = today, Remi_Message = "today" },
                new Reminder { Remi_ID = NewID(), Remi_PractitionerID = prac, Remi_Date = today.AddDays(3), Remi_Message = "in 3 days" },
                new Reminder { Remi_ID = NewID(), Remi_PractitionerID = prac, Remi_Date = today.AddDays(10), Remi_Message = "in 10 days" },
                new Reminder { Remi_ID = NewID(), Remi_PractitionerID = NewID(), Remi_Date = today, Remi_Message = "other's" });

            // Day mode gives the overdue and today's reminders; week mode adds the one in 3 days
            // but not the one in 10; the other practitioner's never shows.
            var day = PodosatDataProvider.GetHomeReminders(prac, PodosatDataProvider.ReminderModeDay);
            var week = PodosatDataProvider.GetHomeReminders(prac, PodosatDataProvider.ReminderModeWeek);

            Assert.Equal(new[] { "late", "today" }, day.Select(ro => ro.Remi_Message));
            Assert.Equal(new[] { "late", "today", "in 3 days" }, week.Select(ro => ro.Remi_Message));
            // Last name then first name, as for appointments.
            Assert.Equal("Petit Léa", day[0].PatientFullName);

            // Editing from the list: the reminder shown is found by its id, then saved again.
            Reminder edited = PodosatDataProvider.GetReminderByID((day[0] as Reminder).Remi_ID);
            // Moved 20 days ahead, the reminder leaves even the week list.
            edited.Remi_Date = today.AddDays(20);
            PodosatDataProvider.InsertOrUpdateReminder(edited);
            // The same Remi_ID is saved again, so the list loses the reminder rather than gaining
            // a copy.
            Assert.Equal(new[] { "today", "in 3 days" }, PodosatDataProvider.GetHomeReminders(prac, PodosatDataProvider.ReminderModeWeek).Select(ro => ro.Remi_Message));
        }

        [Fact]
        public void ParametersSetTheReminderModeAndTheOnlineAgenda()
        {
            // CurrentPrat is static and read by other tests, so it is kept here and restored in
            // finally.
            Practitioner saved = Tools.CurrentPrat;
            string profil = NewID();
            try
            {
                Database.Open().Dispose();
                Tools.CurrentPrat = new Practitioner { Prac_ID = NewID(), Prac_ProfilID = profil };
                // No reminder-mode row exists for the new profile, so CheckParameters falls back
                // to day mode, and the global integration flag is false.
                PodosatDataProvider.InsertOrUpdateParameter(new Parameter { Param_ProfilID = "global-parameter", Param_Name = "clikodoc-integration", Param_Value = "false" }, "test");
                // CheckParameters copies the stored parameters into Tools (ReminderMod, the online
                // agenda), so it must run after each change for the asserts to see it.
                ApplicationHelper.CheckParameters();
                Assert.Equal(PodosatDataProvider.ReminderModeDay, Tools.ReminderMod);
                Assert.Equal(Tools.OnlineAgenda.None, Tools.OnlineAgendaType());

                // The reminder mode is read per profile of the current practitioner, the
                // integration flag from "global-parameter".
                PodosatDataProvider.InsertOrUpdateParameter(new Parameter { Param_ProfilID = profil, Param_Name = "reminder-mode", Param_Value = PodosatDataProvider.ReminderModeWeek }, "test");
                PodosatDataProvider.InsertOrUpdateParameter(new Parameter { Param_ProfilID = "global-parameter", Param_Name = "clikodoc-integration", Param_Value = "true" }, "test");
                ApplicationHelper.CheckParameters();
                Assert.Equal(PodosatDataProvider.ReminderModeWeek, Tools.ReminderMod);
                Assert.Equal(Tools.OnlineAgenda.ClikOdoc, Tools.OnlineAgendaType());
            }
            finally
            {
                // Both the stored flag and Tools.ClikodocIntegration are reset, since later tests
                // read either one.
                PodosatDataProvider.InsertOrUpdateParameter(new Parameter { Param_ProfilID = "global-parameter", Param_Name = "clikodoc-integration", Param_Value = "false" }, "test");
                Tools.ClikodocIntegration = false;
                Tools.CurrentPrat = saved;
            }
        }

        [Fact]
        public void ScreenRightIsThatOfThePractitionersProfile()
        {
            Practitioner saved = Tools.CurrentPrat;
            string profil = NewID();
            try
            {
                // A Home row for this profile with Screen_View false; the right found must carry
                // that value.
                Add(new ProfilScreenConfiguration { Screen_ID = NewID(), Screen_ProfilID = profil, Screen_Type = "Home", Screen_View = false });
                Tools.CurrentPrat = new Practitioner { Prac_ID = NewID(), Prac_ProfilID = profil };
                Assert.False(Tools.GetScreenRight(Tools.ScreenTypes.Home).Screen_View);

                Tools.CurrentPrat = new Practitioner { Prac_ID = NewID(), Prac_ProfilID = NewID() };
                // A profile without any configuration row gives null, not a default right.
                Assert.Null(Tools.GetScreenRight(Tools.ScreenTypes.Home));
            }
            finally
            {
                Tools.CurrentPrat = saved;
            }
        }
    }
}
