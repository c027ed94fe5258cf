using System;
using System.Linq;
using P7DataCenter;
using PodosatControls;
using Xunit;

namespace Tests
{
    /// <summary>The consultation tray (ConsultationTray): the data calls and the navigation that its jobs run through.</summary>
    public class PodosatConsultationsTests
    {
        private static string NewID() => Guid.NewGuid().ToString();

        [Fact]
        public void OpeningTakesTheConsultationLockAndLeavingFreesThePractitionersLocksOnly()
        {
            string me = NewID(), other = NewID(), appo = NewID(), otherAppo = NewID();
            using (Podosat7Entities dc = Database.Open())
            {
                dc.Practitioner.Add(new Practitioner { Prac_ID = me, Prac_FullName = "Dr Lefèvre" });
                dc.LockRecord.Add(new LockRecord { Lock_ID = NewID(), Lock_Type = "patient", Lock_ObjectID = NewID(), Lock_PractitionerID = me });
                dc.LockRecord.Add(new LockRecord { Lock_ID = NewID(), Lock_Type = "consultation", Lock_ObjectID = otherAppo, Lock_PractitionerID = other });
                dc.SaveChanges();
            }
            // UserControl_Loaded and ConsultationTab_Clicked: the lock is taken where no one else holds it.
            Assert.Equal("", PodosatDataProvider.LockedBy(me, "consultation", appo, "FR"));
            PodosatDataProvider.LockConsultation(me, appo);
            Assert.EndsWith("Dr Lefèvre", PodosatDataProvider.LockedBy(other, "consultation", appo, "FR"));

            // UserControl_Unloaded: every lock of the practitioner goes, another practitioner's stays.
            PodosatDataProvider.ClearLockRecords(me);
            Assert.Equal("", PodosatDataProvider.LockedBy(other, "consultation", appo, "FR"));
            using (Podosat7Entities dc = Database.Open())
            {
                Assert.False(dc.LockRecord.Any(ro => ro.Lock_PractitionerID == me));
                Assert.Equal(other, dc.LockRecord.Single(ro => ro.Lock_ObjectID == otherAppo).Lock_PractitionerID);
            }
        }

        [Fact]
        public void TabsFollowTheConsultationItemsInOrderAndTheProfilesParameterByCode()
        {
            string profil = NewID(), anamnesis = NewID(), exam = NewID(), deleted = NewID();
            using (Podosat7Entities dc = Database.Open())
            {
                dc.CustomCaption.Add(new CustomCaption { Capt_ID = exam, Capt_Family = "consultation-items", Capt_Code = "exam", Capt_Order = 2 });
                dc.CustomCaption.Add(new CustomCaption { Capt_ID = anamnesis, Capt_Family = "consultation-items", Capt_Code = "anamnesis", Capt_Order = 1 });
                dc.CustomCaption.Add(new CustomCaption { Capt_ID = deleted, Capt_Family = "consultation-items", Capt_Code = "pedicure", Capt_Order = 0, Capt_Deleted = DateTime.Now });
                dc.SaveChanges();
            }
            PodosatDataProvider.InsertOrUpdateParameter(new Parameter { Param_ProfilID = profil, Param_Name = "exam", Param_Value = "False" }, "test");

            var mine = PodosatDataProvider.GetCaptionsByFamily("consultation-items").Where(ro => ro.Capt_ID == anamnesis || ro.Capt_ID == exam || ro.Capt_ID == deleted);
            Assert.Equal(new[] { "anamnesis", "exam" }, mine.Select(ro => ro.Capt_Code));
            // A tab without parameter is kept; one whose parameter isn't "true" is dropped.
            Assert.Null(PodosatDataProvider.GetParameterByProfil(profil, "anamnesis"));
            Assert.NotEqual("true", PodosatDataProvider.GetParameterByProfil(profil, "exam").Param_Value.ToLower());
        }

        [Fact]
        public void PickingAnAppointmentReadsItsPatient()
        {
            string patient = NewID(), appo = NewID();
            using (Podosat7Entities dc = Database.Open())
            {
                dc.Patient.Add(new Patient { Pati_ID = patient, Pati_FirstName = "Luc", Pati_LastName = "Moreau", Pati_Gender = "M", Pati_FootSize = 43.5m, Pati_BirthDate = new DateTime(1970, 3, 1) });
                dc.Appointment.Add(new Appointment { Appo_ID = appo, Appo_PatientID = patient, Appo_StartDate = new DateTime(2025, 4, 2, 9, 30, 0) });
                dc.SaveChanges();
            }
            VAppointment appointment = PodosatDataProvider.GetVAppointmentByID(appo);
            VPatient p = PodosatDataProvider.GetVPatientByID(appointment.Appo_PatientID, "FR");
            Assert.Equal(("M", 43.5m, "Luc", "Moreau", new DateTime(1970, 3, 1)), (p.Pati_Gender, p.Pati_FootSize, p.Pati_FirstName, p.Pati_LastName, p.Pati_BirthDate.Value));
        }

        private class Tray
        {
            public int Moves;
            public void Next() => Moves++;
        }

        [Fact]
        public void NextFromAModuleMovesTheRegisteredTray()
        {
            object saved = Tools.CurrentNavigationControl;
            try
            {
                Tray tray = new Tray();
                Tools.CurrentNavigationControl = tray;
                Tools.NextConsultationItem();
                Assert.Equal(1, tray.Moves);
                Tools.CurrentNavigationControl = null;
                Tools.NextConsultationItem();
            }
            finally
            {
                Tools.CurrentNavigationControl = saved;
            }
        }
    }
}
