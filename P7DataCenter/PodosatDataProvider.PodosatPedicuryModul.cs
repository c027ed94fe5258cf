using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;

namespace P7DataCenter
{
    /// <summary>The calls of the pedicure examination (PodosatPedicuryModul): the exam and its pathology marks.</summary>
    public static partial class PodosatDataProvider
    {
        #region Pedicure examination

        public static EX_Pedicurie InsertPedicurieExamen(EX_Pedicurie exam) => Insert(exam);

        /// <summary>Writes the whole exam, marked updated by the practitioner.</summary>
        public static void UpdatePedicurieExamen(EX_Pedicurie exam, string practitionerID)
        {
            exam.UpdatedBy = practitionerID;
            Update(exam);
        }

        /// <summary>
        /// Copies the exam fromID into the exam toID: its comments, title and notes (see Clone), and its marks, which
        /// replace those of toID. False where either exam is missing or the save fails.
        /// </summary>
        public static bool ClonePedicuryExamination(string fromID, string toID, string practitionerID)
        {
            if (!Clone<EX_Pedicurie>(fromID, toID, practitionerID)) return false;
            try
            {
                using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
                {
                    dc.EX_SubPedicurie.RemoveRange(dc.EX_SubPedicurie.Where(ro => ro.Exsp_ExamID == toID));
                    foreach (EX_SubPedicurie mark in dc.EX_SubPedicurie.AsNoTracking().Where(ro => ro.Exsp_ExamID == fromID).ToList())
                    {
                        mark.Exsp_ID = Guid.NewGuid().ToString();
                        mark.Exsp_ExamID = toID;
                        dc.EX_SubPedicurie.Add(mark);
                    }
                    dc.SaveChanges();
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion

        #region Marks

        /// <summary>The marks of the exam.</summary>
        public static List<EX_SubPedicurie> GetSubPedicurieExamByID(string examID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                return dc.EX_SubPedicurie.Where(ro => ro.Exsp_ExamID == examID).ToList();
            }
        }

        /// <summary>The mark of the ID, or null.</summary>
        public static EX_SubPedicurie GetSubPedicurieLineByID(string markID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                return dc.EX_SubPedicurie.FirstOrDefault(ro => ro.Exsp_ID == markID);
            }
        }

        /// <summary>
        /// Stores a new mark, numbered (Exsp_Index) after the exam's marks of the same pathology, size 1 unless set;
        /// the exam is marked updated by the practitioner. Returns the stored mark.
        /// </summary>
        public static EX_SubPedicurie InsertSubPedicurieExamen(EX_SubPedicurie mark, string practitionerID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                int last = dc.EX_SubPedicurie.Where(ro => ro.Exsp_ExamID == mark.Exsp_ExamID && ro.Exsp_ImageName == mark.Exsp_ImageName).Max(ro => ro.Exsp_Index) ?? 0;
                mark.Exsp_Index = last + 1;
                mark.Exsp_Size = mark.Exsp_Size ?? 1;
                dc.EX_SubPedicurie.Add(mark);
                EX_Pedicurie exam = dc.EX_Pedicurie.FirstOrDefault(ro => ro.Exsp_ID == mark.Exsp_ExamID);
                if (exam != null) exam.UpdatedBy = practitionerID;
                dc.SaveChanges();
                return mark;
            }
        }

        /// <summary>Moves the mark (its left and top on the diagram); a size given is stored too.</summary>
        public static void UpdateSubPedicurieExamen(string markID, int x, int y, int? size = null)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                EX_SubPedicurie mark = dc.EX_SubPedicurie.FirstOrDefault(ro => ro.Exsp_ID == markID);
                if (mark == null) return;
                mark.Exsp_XValue = x;
                mark.Exsp_YValue = y;
                if (size.HasValue) mark.Exsp_Size = size;
                dc.SaveChanges();
            }
        }

        public static void DeleteSubPedicurieExamen(string markID)
        {
            using (Podosat7Entities dc = new Podosat7Entities(MyConnectionString))
            {
                EX_SubPedicurie mark = dc.EX_SubPedicurie.FirstOrDefault(ro => ro.Exsp_ID == markID);
                if (mark == null) return;
                dc.EX_SubPedicurie.Remove(mark);
                dc.SaveChanges();
            }
        }

        #endregion
    }
}
