using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using P7DataCenter.Models;

namespace P7DataCenter
{
    /// <summary>
    /// Protocoled examinations of an appointment (scored questionnaires: examinations, questions, answers), the
    /// validation stamps of an appointment and the lock of a consultation.
    /// </summary>
    public static partial class PodosatDataProvider
    {
        #region Protocoled examinations

        /// <summary>The examinations in their order, each with its caption, its score and its share of questions answered in the appointment.</summary>
        public static List<EPHeaderVM> GetEPHeaders(string language, string appointmentID)
        {
            List<ProtocoledExamHeader> headers;
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                headers = dc.ProtocoledExamHeader.Where(ro => ro.Preh_Deleted == null).OrderBy(ro => ro.Preh_Order).ToList();
            }
            return headers.Select(ro => new EPHeaderVM
            {
                HeaderID = ro.Preh_ID,
                Code = ro.Preh_Code,
                ReportCode = ro.Preh_ReportCode,
                Display = GetCaptionByFamilyAndCode(language, "protocoled-exams", ro.Preh_Code),
                CalculatedScore = GetCalculatedScoreOfEPHeader(ro.Preh_ID, appointmentID),
                AnswerCoef = GetResponseCoef(ro.Preh_ID, appointmentID)
            }).ToList();
        }

        /// <summary>The questions of the examination in their order, each with its possible answers in their order.</summary>
        public static List<EPChildVM> GetEPChildren(string language, string headerID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                List<ProtocoledExamChild> children = dc.ProtocoledExamChild.Where(ro => ro.Prec_HeaderID == headerID).OrderBy(ro => ro.Prec_Order).ToList();
                List<string> childIDs = children.Select(ro => ro.Prec_ID).ToList();
                List<ProtocoledExamResponse> responses = dc.ProtocoledExamResponse.Where(ro => childIDs.Contains(ro.Prrs_ChildID)).OrderBy(ro => ro.Prrs_Order).ToList();
                return children.Select(ro => new EPChildVM
                {
                    Prec_ID = ro.Prec_ID,
                    Prec_HeaderID = ro.Prec_HeaderID,
                    Prec_Code = ro.Prec_Code,
                    Display = GetCaptionByFamilyAndCode(language, "protocoled-exam-questions", ro.Prec_Code),
                    Responses = responses.Where(r => r.Prrs_ChildID == ro.Prec_ID).Select(r => new EPResponseVM
                    {
                        ResponseID = r.Prrs_ID,
                        Display = GetCaptionByFamilyAndCode(language, "protocoled-exam-responses", r.Prrs_Code),
                        Value = r.Prrs_Value
                    }).ToList()
                }).ToList();
            }
        }

        /// <summary>The ID of the answer chosen to the question in the appointment; null where none is.</summary>
        public static string GetEPAnswer(string appointmentID, string childID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                return dc.ProtocoledExamAnswer.Where(ro => ro.Prea_AppointmentID == appointmentID && ro.Prea_ChildID == childID).Select(ro => ro.Prea_ResponseID).FirstOrDefault();
            }
        }

        /// <summary>
        /// Makes the response the answer to the question in the appointment (no response: none), then stores the
        /// examination's new score as its result in the appointment (what the reports print).
        /// </summary>
        public static void SaveEPAnswer(string appointmentID, string childID, string responseID, string practitionerID)
        {
            string headerID;
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                headerID = dc.ProtocoledExamChild.Where(ro => ro.Prec_ID == childID).Select(ro => ro.Prec_HeaderID).FirstOrDefault();
                dc.ProtocoledExamAnswer.RemoveRange(dc.ProtocoledExamAnswer.Where(ro => ro.Prea_AppointmentID == appointmentID && ro.Prea_ChildID == childID));
                if (!string.IsNullOrEmpty(responseID))
                {
                    dc.ProtocoledExamAnswer.Add(new ProtocoledExamAnswer { Prea_ID = Guid.NewGuid().ToString(), Prea_AppointmentID = appointmentID, Prea_ChildID = childID, Prea_ResponseID = responseID, Prea_CreatedBy = practitionerID, Prea_CreatedDate = DateTime.Now });
                }
                dc.SaveChanges();
            }
            StoreEPResult(headerID, appointmentID);
        }

        /// <summary>The sum of the points of the answers given to the examination's questions in the appointment; null where none is given.</summary>
        public static decimal? GetCalculatedScoreOfEPHeader(string headerID, string appointmentID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                List<decimal?> points = (from a in dc.ProtocoledExamAnswer
                                         join c in dc.ProtocoledExamChild on a.Prea_ChildID equals c.Prec_ID
                                         join r in dc.ProtocoledExamResponse on a.Prea_ResponseID equals r.Prrs_ID
                                         where a.Prea_AppointmentID == appointmentID && c.Prec_HeaderID == headerID
                                         select r.Prrs_Value).ToList();
                return points.Count == 0 ? (decimal?)null : points.Sum(ro => ro ?? 0);
            }
        }

        /// <summary>The questions of the examination answered in the appointment out of all its questions: "answered/all".</summary>
        public static string GetResponseCoef(string headerID, string appointmentID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                List<string> childIDs = dc.ProtocoledExamChild.Where(ro => ro.Prec_HeaderID == headerID).Select(ro => ro.Prec_ID).ToList();
                int answered = dc.ProtocoledExamAnswer.Where(ro => ro.Prea_AppointmentID == appointmentID && childIDs.Contains(ro.Prea_ChildID)).Select(ro => ro.Prea_ChildID).Distinct().Count();
                return answered + "/" + childIDs.Count;
            }
        }

        /// <summary>Clears the answers and the result of the examination in the appointment; of every examination where none is given.</summary>
        public static void ResetProtocoledExamination(string appointmentID, string headerID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                IQueryable<ProtocoledExamAnswer> answers = dc.ProtocoledExamAnswer.Where(ro => ro.Prea_AppointmentID == appointmentID);
                IQueryable<ProtocoledExamResult> results = dc.ProtocoledExamResult.Where(ro => ro.Prer_AppointmentID == appointmentID);
                if (!string.IsNullOrEmpty(headerID))
                {
                    List<string> childIDs = dc.ProtocoledExamChild.Where(ro => ro.Prec_HeaderID == headerID).Select(ro => ro.Prec_ID).ToList();
                    string code = dc.ProtocoledExamHeader.Where(ro => ro.Preh_ID == headerID).Select(ro => ro.Preh_Code).FirstOrDefault();
                    answers = answers.Where(ro => childIDs.Contains(ro.Prea_ChildID));
                    results = results.Where(ro => ro.Prer_ExamCode == code);
                }
                dc.ProtocoledExamAnswer.RemoveRange(answers);
                dc.ProtocoledExamResult.RemoveRange(results);
                dc.SaveChanges();
            }
        }

        /// <summary>Gives the examination in the appointment the answers that it has in the earlier appointment.</summary>
        public static void CopyProtocoledExamination(string fromAppointmentID, string toAppointmentID, string headerID, string practitionerID)
        {
            List<ProtocoledExamAnswer> answers;
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                List<string> childIDs = dc.ProtocoledExamChild.Where(ro => ro.Prec_HeaderID == headerID).Select(ro => ro.Prec_ID).ToList();
                answers = dc.ProtocoledExamAnswer.Where(ro => ro.Prea_AppointmentID == fromAppointmentID && childIDs.Contains(ro.Prea_ChildID)).ToList();
            }
            ResetProtocoledExamination(toAppointmentID, headerID);
            foreach (ProtocoledExamAnswer answer in answers)
            {
                SaveEPAnswer(toAppointmentID, answer.Prea_ChildID, answer.Prea_ResponseID, practitionerID);
            }
        }

        /// <summary>Stores the examination's score in the appointment as its result (code ExamN); no score: no result.</summary>
        private static void StoreEPResult(string headerID, string appointmentID)
        {
            decimal? score = GetCalculatedScoreOfEPHeader(headerID, appointmentID);
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                string code = dc.ProtocoledExamHeader.Where(ro => ro.Preh_ID == headerID).Select(ro => ro.Preh_Code).FirstOrDefault();
                ProtocoledExamResult result = dc.ProtocoledExamResult.FirstOrDefault(ro => ro.Prer_AppointmentID == appointmentID && ro.Prer_ExamCode == code);
                if (score == null)
                {
                    if (result != null) dc.ProtocoledExamResult.Remove(result);
                }
                else
                {
                    if (result == null)
                    {
                        result = new ProtocoledExamResult { Prer_ID = Guid.NewGuid().ToString(), Prer_AppointmentID = appointmentID, Prer_ExamCode = code };
                        dc.ProtocoledExamResult.Add(result);
                    }
                    result.Prer_Score = score.Value.ToString("0.##", CultureInfo.InvariantCulture);
                    result.Prer_CreatedDate = DateTime.Now;
                }
                dc.SaveChanges();
            }
        }

        /// <summary>The patient's other appointments (not deleted), the latest first.</summary>
        public static List<Appointment> GetAppointmensOfPatient(string patientID, string exceptAppointmentID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                return dc.Appointment.Where(ro => ro.Appo_PatientID == patientID && ro.Appo_ID != exceptAppointmentID && ro.Appo_Deleted == null)
                    .OrderByDescending(ro => ro.Appo_StartDate).ToList();
            }
        }

        #endregion

        #region Validation and lock of a consultation

        /// <summary>
        /// Stamps the appointment's protocoled examinations: a non-empty updatedBy records who changed them (and who
        /// made them, the first time), a non-empty validatedBy who validated them.
        /// </summary>
        public static void UpdateAppointmentValidation(string appointmentID, string updatedBy, string validatedBy)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                Appointment appointment = dc.Appointment.FirstOrDefault(ro => ro.Appo_ID == appointmentID);
                if (appointment == null) return;
                if (!string.IsNullOrEmpty(updatedBy))
                {
                    appointment.Appo_ProtocoledExamICreatedBy = appointment.Appo_ProtocoledExamICreatedBy ?? updatedBy;
                    appointment.Appo_ProtocoledExamUpdatedBy = updatedBy;
                }
                if (!string.IsNullOrEmpty(validatedBy))
                {
                    appointment.Appo_ProtocoloedExamValidatedBy = validatedBy;
                }
                dc.SaveChanges();
            }
        }

        /// <summary>The practitioner takes the consultation's lock (see LockedBy), unless another practitioner holds it.</summary>
        public static void LockConsultation(string practitionerID, string appointmentID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                if (dc.LockRecord.Any(ro => ro.Lock_Type == "consultation" && ro.Lock_ObjectID == appointmentID && ro.Lock_PractitionerID != practitionerID)) return;
                LockRecord record = dc.LockRecord.FirstOrDefault(ro => ro.Lock_Type == "consultation" && ro.Lock_ObjectID == appointmentID);
                if (record == null)
                {
                    dc.LockRecord.Add(new LockRecord { Lock_ID = Guid.NewGuid().ToString(), Lock_Type = "consultation", Lock_ObjectID = appointmentID, Lock_PractitionerID = practitionerID, Lock_Date = DateTime.Now });
                }
                else
                {
                    record.Lock_Date = DateTime.Now;
                }
                dc.SaveChanges();
            }
        }

        #endregion
    }
}
