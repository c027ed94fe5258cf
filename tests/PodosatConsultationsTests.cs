using System;
using System.Linq;
using P7DataCenter;
using PodosatControls;
using Xunit;

namespace Tests
{
    /// <summary>The consultation tray (ConsultationTray): the data calls that its jobs run through.</summary>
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
            // The other screens of the consultation (RecetteMain, the exams) call LockConsultation after each change: it doesn't take a held lock over.
            PodosatDataProvider.LockConsultation(other, appo);
            Assert.EndsWith("Dr Lefèvre", PodosatDataProvider.LockedBy(other, "consultation", appo, "FR"));
            // The holder locking again keeps its one row.
            PodosatDataProvider.LockConsultation(me, appo);
            using (Podosat7Entities dc = Database.Open())
            {
                Assert.Equal(me, dc.LockRecord.Single(ro => ro.Lock_ObjectID == appo).Lock_PractitionerID);
            }

            // UserControl_Unloaded: every lock of the practitioner goes, another practitioner's stays.
            PodosatDataProvider.ClearLockRecords(me);
            Assert.Equal("", PodosatDataProvider.LockedBy(other, "consultation", appo, "FR"));
            using (Podosat7Entities dc = Database.Open())
            {
                Assert.False(dc.LockRecord.Any(ro => ro.Lock_PractitionerID == me));
                Assert.Equal(other, dc.LockRecord.Single(ro => ro.Lock_ObjectID == otherAppo).Lock_PractitionerID);
            }
        }
    }
}
