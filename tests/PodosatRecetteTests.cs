/*
 * Exercises the data calls behind an appointment's takings: billed act lines and their quantities,
 * payments, the appointment's reminder, and the validation stamps. Each test gets its ID from
 * NewAppointment and keys every row it writes to that ID. Expected totals are recomputed from the
 * stored lines through Total rather than read from a stored sum.
 */
using System;
using System.Linq;
using P7DataCenter;
using Xunit;
using static Tests.TestData;

namespace Tests
{
    /// <summary>The takings of an appointment (PodosatRecette), through the data calls its screen makes.</summary>
    public class PodosatRecetteTests
    {
        /// <summary>
        /// Multiplies each line's price by its quantity. The cast makes the product nullable, so a
        /// line with a null part adds nothing to the Sum, and an appointment with no lines totals
        /// 0.
        /// </summary>
        private static decimal? Total(string appointmentID) => PodosatDataProvider.GetActeDetails(appointmentID).Sum(ro => ro.Acde_TTC * (decimal?)ro.Acde_Quantity);

        [Fact]
        public void ActsAreBilledAndTheirQuantitiesChanged()
        {
            // NewActLine's save, then RecetteMain.AddActe (Acte_Validated) and the ActeDetailLine's −, + and delete.
            string appointmentID = NewAppointment();
            // A fresh Guid in the ID and the description keeps this act apart from acts left in
            // the list by earlier runs.
            Acte acte = new Acte { Acte_ID = Guid.NewGuid().ToString(), Acte_Description = "Soin " + Guid.NewGuid(), Acte_TTC = 25m };
            PodosatDataProvider.InsertActe(acte);
            Assert.Contains(PodosatDataProvider.GetActeList(), ro => ro.Acte_ID == acte.Acte_ID);

            // Line "a" copies the act's ID and its price of 25. Line "b" has no act, costs 30 and
            // is dated a second later.
            PodosatDataProvider.InsertActeDetail(new ActeDetail { Acde_ID = "a-" + appointmentID, Acde_AppointmentID = appointmentID, Acde_ActeID = acte.Acte_ID, Acde_Quantity = 1, Acde_TTC = acte.Acte_TTC, Acde_CreatedDate = DateTime.Now });
            PodosatDataProvider.InsertActeDetail(new ActeDetail { Acde_ID = "b-" + appointmentID, Acde_AppointmentID = appointmentID, Acde_Quantity = 1, Acde_TTC = 30m, Acde_CreatedDate = DateTime.Now.AddSeconds(1) });
            // The quantity changes by a delta, so line "a" goes from 1 to 2 and the total is 2 ×
            // 25 + 1 × 30 = 80.
            PodosatDataProvider.ChangeActeDetailQuantity("a-" + appointmentID, 1);
            Assert.Equal(80m, Total(appointmentID));

            // A quantity stays at least 1.
            PodosatDataProvider.ChangeActeDetailQuantity("b-" + appointmentID, -1);
            // Line "b" is read back by its ID; a delta of −1 on a quantity of 1 would have given
            // 0.
            Assert.Equal(1, PodosatDataProvider.GetActeDetails(appointmentID).Single(ro => ro.Acde_ID == "b-" + appointmentID).Acde_Quantity);

            PodosatDataProvider.DeleteActeDetail("a-" + appointmentID);
            // Only line "b" is left, so the total is 1 × 30.
            Assert.Equal(30m, Total(appointmentID));

            // An act taken off the list leaves the lines billed as they are.
            PodosatDataProvider.DeleteActe(acte.Acte_ID);
            Assert.DoesNotContain(PodosatDataProvider.GetActeList(), ro => ro.Acte_ID == acte.Acte_ID);
        }

        [Fact]
        public void PaymentsAreAddedEditedAndDeleted()
        {
            // btnAddPayment_Click (insert, then update after Pl_EditClick) and Pl_DeleteClick.
            string appointmentID = NewAppointment();
            // The cheque is kept as an object so the same instance can be edited and passed to
            // UpdatePayment.
            Payments cheque = new Payments { Paym_ID = Guid.NewGuid().ToString(), Paym_AppointmentID = appointmentID, Paym_Date = DateTime.Now, Paym_Method = "check", Paym_CheckNumber = "123", Paym_Amount = 30m, Paym_Status = "paid" };
            PodosatDataProvider.InsertPayment(cheque);
            PodosatDataProvider.InsertPayment(new Payments { Paym_ID = Guid.NewGuid().ToString(), Paym_AppointmentID = appointmentID, Paym_Date = DateTime.Now.AddMinutes(1), Paym_Method = "cash", Paym_Amount = 20m, Paym_Status = "paid" });

            cheque.Paym_Method = "bankcard";
            cheque.Paym_CheckNumber = null;
            cheque.Paym_Amount = 35m;
            // The update is matched on Paym_ID. It changes the method, clears the check number and
            // raises the amount from 30 to 35.
            PodosatDataProvider.UpdatePayment(cheque);
            // First() is expected to be the cheque, the earlier-dated of the two payments.
            Payments stored = PodosatDataProvider.GetPaymentsOfAppointment(appointmentID).First();
            Assert.Equal(("bankcard", (string)null, 35m), (stored.Paym_Method, stored.Paym_CheckNumber, stored.Paym_Amount.Value));
            // The edited cheque plus the cash: 35 + 20 = 55.
            Assert.Equal(55m, PodosatDataProvider.GetPaymentsOfAppointment(appointmentID).Sum(ro => ro.Paym_Amount));

            Assert.True(PodosatDataProvider.DeletePayment(cheque.Paym_ID));
            // DeletePayment reports whether a row went. A second delete of the same ID finds
            // nothing and gives false.
            Assert.False(PodosatDataProvider.DeletePayment(cheque.Paym_ID));
            // Single also proves that exactly one payment is left.
            Assert.Equal("cash", PodosatDataProvider.GetPaymentsOfAppointment(appointmentID).Single().Paym_Method);
        }

        [Fact]
        public void ReminderOfTheAppointmentIsSavedAndDeleted()
        {
            // btnSave_Click: a new reminder, the same one changed, then deleted when its date is cleared.
            string appointmentID = NewAppointment();
            Assert.Null(PodosatDataProvider.getReminderOfAppointment(appointmentID));
            Reminder reminder = new Reminder { Remi_ID = Guid.NewGuid().ToString(), Remi_AppointmentID = appointmentID, Remi_Date = new DateTime(2024, 5, 1), Remi_Message = "Rappel", Remi_PractitionerID = "prac" };
            PodosatDataProvider.InsertOrUpdateReminder(reminder);
            reminder.Remi_Message = "Relance";
            // The second save has the same Remi_ID, so the reminder is updated rather than added,
            // and reading it back gives the new message.
            PodosatDataProvider.InsertOrUpdateReminder(reminder);
            Assert.Equal("Relance", PodosatDataProvider.getReminderOfAppointment(appointmentID).Remi_Message);

            PodosatDataProvider.DeleteReminder(reminder.Remi_ID, "prac");
            Assert.Null(PodosatDataProvider.getReminderOfAppointment(appointmentID));
        }

        [Fact]
        public void ValidationOfTheActsIsStampedOnTheAppointment()
        {
            // ValidationUpdateChanged after each change, cvValidator_Validated, then GetVAppointmentByID.
            string appointmentID = NewAppointment();
            // Each call gives a practitioner or a validator, leaving the other empty. The expected
            // stamps show that the first practitioner is kept as creator and a later one as
            // updater. An empty value leaves its stamp unchanged.
            PodosatDataProvider.UpdateAppointmentValidationActeDetail(appointmentID, "prac1", string.Empty);
            PodosatDataProvider.UpdateAppointmentValidationActeDetail(appointmentID, "prac2", string.Empty);
            PodosatDataProvider.UpdateAppointmentValidationActeDetail(appointmentID, string.Empty, "admin");

            VAppointment appointment = PodosatDataProvider.GetVAppointmentByID(appointmentID);
            Assert.Equal(("prac1", "prac2", "admin"), (appointment.Appo_ActeDetailCreatedBy, appointment.Appo_ActeDetailUpdatedBy, appointment.Appo_ActeDetailValidatedBy));
            // Stamping the acts leaves the other sections' stamps, such as the protocoled exam's,
            // null.
            Assert.Null(appointment.Appo_ProtocoledExamICreatedBy);
        }
    }
}
