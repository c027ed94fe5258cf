using System;
using System.Collections.Generic;
using System.Linq;

namespace P7DataCenter
{
    /// <summary>Takings of an appointment: the price list of acts, the acts billed, the payments and the reminder.</summary>
    public static partial class PodosatDataProvider
    {
        #region Acts

        /// <summary>The acts of the price list, by description.</summary>
        public static List<Acte> GetActeList()
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                return dc.Acte.OrderBy(ro => ro.Acte_Description).ToList();
            }
        }

        public static void InsertActe(Acte acte)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                dc.Acte.Add(acte);
                dc.SaveChanges();
            }
        }

        /// <summary>Takes the act off the price list (the lines billed keep their copy of its description and price).</summary>
        public static void DeleteActe(string acteID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                dc.Acte.RemoveRange(dc.Acte.Where(ro => ro.Acte_ID == acteID));
                dc.SaveChanges();
            }
        }

        /// <summary>The acts billed in the appointment, in the order they were added.</summary>
        public static List<ActeDetail> GetActeDetails(string appointmentID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                return dc.ActeDetail.Where(ro => ro.Acde_AppointmentID == appointmentID).OrderBy(ro => ro.Acde_CreatedDate).ToList();
            }
        }

        public static void InsertActeDetail(ActeDetail acteDetail)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                dc.ActeDetail.Add(acteDetail);
                dc.SaveChanges();
            }
        }

        /// <summary>Changes the quantity of the billed act by the step; it stays at least 1.</summary>
        public static void ChangeActeDetailQuantity(string acteDetailID, int step)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                ActeDetail detail = dc.ActeDetail.First(ro => ro.Acde_ID == acteDetailID);
                detail.Acde_Quantity = Math.Max(1, (detail.Acde_Quantity ?? 1) + step);
                dc.SaveChanges();
            }
        }

        public static void DeleteActeDetail(string acteDetailID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                dc.ActeDetail.RemoveRange(dc.ActeDetail.Where(ro => ro.Acde_ID == acteDetailID));
                dc.SaveChanges();
            }
        }

        #endregion

        #region Payments

        /// <summary>The payments of the appointment, the earliest first.</summary>
        public static List<Payments> GetPaymentsOfAppointment(string appointmentID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                return dc.Payments.Where(ro => ro.Paym_AppointmentID == appointmentID).OrderBy(ro => ro.Paym_Date).ToList();
            }
        }

        public static void InsertPayment(Payments payment)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                dc.Payments.Add(payment);
                dc.SaveChanges();
            }
        }

        public static void UpdatePayment(Payments payment)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                Payments stored = dc.Payments.First(ro => ro.Paym_ID == payment.Paym_ID);
                dc.Entry(stored).CurrentValues.SetValues(payment);
                dc.SaveChanges();
            }
        }

        /// <summary>Deletes the payment: false where there is none of that ID.</summary>
        public static bool DeletePayment(string paymentID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                Payments stored = dc.Payments.FirstOrDefault(ro => ro.Paym_ID == paymentID);
                if (stored == null) return false;
                dc.Payments.Remove(stored);
                dc.SaveChanges();
                return true;
            }
        }

        #endregion

        #region Reminder and validation

        /// <summary>The reminder made on the appointment; null where there is none.</summary>
        public static Reminder getReminderOfAppointment(string appointmentID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                return dc.Reminder.FirstOrDefault(ro => ro.Remi_AppointmentID == appointmentID);
            }
        }

        /// <summary>Deletes the reminder, at the practitioner's request.</summary>
        public static void DeleteReminder(string reminderID, string practitionerID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                dc.Reminder.RemoveRange(dc.Reminder.Where(ro => ro.Remi_ID == reminderID));
                dc.SaveChanges();
            }
        }

        /// <summary>
        /// Stamps the appointment's acts and payments: a non-empty updatedBy records who changed them (and who made
        /// them, the first time), a non-empty validatedBy who validated them.
        /// </summary>
        public static void UpdateAppointmentValidationActeDetail(string appointmentID, string updatedBy, string validatedBy)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                Appointment appointment = dc.Appointment.FirstOrDefault(ro => ro.Appo_ID == appointmentID);
                if (appointment == null) return;
                if (!string.IsNullOrEmpty(updatedBy))
                {
                    appointment.Appo_ActeDetailCreatedBy = appointment.Appo_ActeDetailCreatedBy ?? updatedBy;
                    appointment.Appo_ActeDetailUpdatedBy = updatedBy;
                }
                if (!string.IsNullOrEmpty(validatedBy))
                {
                    appointment.Appo_ActeDetailValidatedBy = validatedBy;
                }
                dc.SaveChanges();
            }
        }

        #endregion
    }
}
