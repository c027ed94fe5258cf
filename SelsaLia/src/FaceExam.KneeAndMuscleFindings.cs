/*
 * Handles the left and right click handlers for knee and muscle findings on the FaceExam control,
 * each rewriting a short side-marker string on CurrentExam and then refreshing and saving the
 * screen. The Genuvalgum and Genuvarrum handlers step through nine marker strings built from G, D
 * and an optional plus after either letter. Whenever one of them puts a side into one field, it
 * removes that same side from the other field. They then pass the new value to the matching
 * Changed method, reposition the leg images and call UpdateAndSaveScreen, in that order. The
 * muscle, tendon and ligament handlers toggle G and D among "", "G", "D" and "GD", and show or
 * hide one overlay image per side themselves before saving.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using P7DataCenter;

namespace SelsaLia
{
    /// <summary>
    /// Interaction logic for FaceExam.xaml
    /// </summary>
    public partial class FaceExam : UserControl
    {
        /// <summary>
        /// Toggles the plain left mark in Exbo_Genuvalgum and keeps any right mark as it is. A
        /// missing left mark becomes G, a plain G is removed, and a G+ is reduced to a plain G
        /// rather than cleared. For example "D+" becomes "GD+" and "G+D+" becomes "GD+". A
        /// non-empty value outside the nine listed strings matches no branch and stays unchanged,
        /// but the Changed call, the image repositioning and the save still run.
        /// </summary>
        private void ucLeftRight_LGenuvalgum(object sender)
        {
            // Null is grouped with empty here, so a null field starts at G instead of failing
            // every equality test below and staying null.
            if (String.IsNullOrEmpty(CurrentExam.Exbo_Genuvalgum))
            {   // 1. Left click on empty button
                CurrentExam.Exbo_Genuvalgum = "G";
                // Setting a left mark takes the left side away from Exbo_Genuvarrum. The null
                // check is needed because Replace is an instance call and would throw on a null
                // field; an empty field passes through unchanged.
                if (CurrentExam.Exbo_Genuvarrum != null)
                {
                    // G+ must be removed before G. In the reverse order "G+D" would become "+D",
                    // leaving a stray plus attached to neither side. In this order "G+D" becomes
                    // "D" and "G+D+" becomes "D+".
                    CurrentExam.Exbo_Genuvarrum = CurrentExam.Exbo_Genuvarrum.Replace("G+", "").Replace("G", "");
                }
            }
            else if (CurrentExam.Exbo_Genuvalgum == "G")
            {   // 2. Left click on Left side exam
                // Removing the only mark leaves an empty string, not null, and Exbo_Genuvarrum is
                // not touched because no side was added.
                CurrentExam.Exbo_Genuvalgum = "";
            }
            else if (CurrentExam.Exbo_Genuvalgum == "D")
            {   // 3. Left click on Right side exam
                // The added left mark is written before D, which is the letter order used by every
                // string this method compares against.
                CurrentExam.Exbo_Genuvalgum = "GD";
                if (CurrentExam.Exbo_Genuvarrum != null)
                {
                    CurrentExam.Exbo_Genuvarrum = CurrentExam.Exbo_Genuvarrum.Replace("G+", "").Replace("G", "");
                }
            }
            else if (CurrentExam.Exbo_Genuvalgum == "G+")
            {   // 4. Left click on Left side exam PLUS
                // A click on a left plus drops the plus but keeps the side selected. The left side
                // is still stripped from Exbo_Genuvarrum, as on every branch here that leaves a G
                // in the result.
                CurrentExam.Exbo_Genuvalgum = "G";
                if (CurrentExam.Exbo_Genuvarrum != null)
                {
                    CurrentExam.Exbo_Genuvarrum = CurrentExam.Exbo_Genuvarrum.Replace("G+", "").Replace("G", "");
                }
            }
            else if (CurrentExam.Exbo_Genuvalgum == "D+")
            {   // 5. Left click on Right side exam PLUS
                CurrentExam.Exbo_Genuvalgum = "GD+";
                if (CurrentExam.Exbo_Genuvarrum != null)
                {
                    CurrentExam.Exbo_Genuvarrum = CurrentExam.Exbo_Genuvarrum.Replace("G+", "").Replace("G", "");
                }
            }
            else if (CurrentExam.Exbo_Genuvalgum == "GD")
            {   // 6. Left click on Both sides exam
                // Only the left mark is removed; the right mark D stays and the other field needs
                // no change.
                CurrentExam.Exbo_Genuvalgum = "D";
            }
            else if (CurrentExam.Exbo_Genuvalgum == "G+D")
            {   // 7. Left click on Left side exam PLUS, Right side exam
                // The left plus is reduced to a plain G while the plain right mark is carried
                // over.
                CurrentExam.Exbo_Genuvalgum = "GD";
                if (CurrentExam.Exbo_Genuvarrum != null)
                {
                    CurrentExam.Exbo_Genuvarrum = CurrentExam.Exbo_Genuvarrum.Replace("G+", "").Replace("G", "");
                }
            }
            else if (CurrentExam.Exbo_Genuvalgum == "GD+")
            {   // 8. Left click on Left side exam, Right side exam PLUS
                // The right plus survives; only the leading G is dropped, so nothing is stripped
                // from Exbo_Genuvarrum.
                CurrentExam.Exbo_Genuvalgum = "D+";
            }
            else if (CurrentExam.Exbo_Genuvalgum == "G+D+")
            {   // 9. Left click on Left side exam PLUS, Right side exam PLUS
                // Both sides had a plus; only the left one is lowered, giving G followed by the
                // unchanged D+.
                CurrentExam.Exbo_Genuvalgum = "GD+";
                if (CurrentExam.Exbo_Genuvarrum != null)
                {
                    CurrentExam.Exbo_Genuvarrum = CurrentExam.Exbo_Genuvarrum.Replace("G+", "").Replace("G", "");
                }
            }
            // Only the Genuvalgum change method is called, even when Exbo_Genuvarrum was also
            // rewritten above. Both fields already hold their new values before
            // SetPositionOfLegImages and UpdateAndSaveScreen run.
            GenuvalgumLeftChanged(CurrentExam.Exbo_Genuvalgum);
            SetPositionOfLegImages();
            UpdateAndSaveScreen();
        }
        /// <summary>
        /// Mirror of the left handler for the right mark D. A missing D is added, a plain D is
        /// removed, a D+ becomes a plain D, and any left mark, plain or plus, is kept. For example
        /// "G+" becomes "G+D" and "G+D+" becomes "G+D". Every branch that leaves a D in the result
        /// strips the right side from Exbo_Genuvarrum.
        /// </summary>
        private void ucLeftRight_RGenuvalgum(object sender)
        {
            if (String.IsNullOrEmpty(CurrentExam.Exbo_Genuvalgum))
            {   // 1. Left click on empty button
                // A null or empty field starts the right side at a plain D.
                CurrentExam.Exbo_Genuvalgum = "D";
                if (CurrentExam.Exbo_Genuvarrum != null)
                {
                    // D+ is removed before D for the same reason as on the left. With "GD+" the
                    // reverse order would give "G+", turning the left side into a plus mark. In
                    // this order "GD+" becomes "G" and "G+D+" becomes "G+".
                    CurrentExam.Exbo_Genuvarrum = CurrentExam.Exbo_Genuvarrum.Replace("D+", "").Replace("D", "");
                }
            }
            else if (CurrentExam.Exbo_Genuvalgum == "D")
            {   // 2. Left click on Right side exam
                // Clears the field when D was its only mark; no side is added, so the other field
                // is left as it is.
                CurrentExam.Exbo_Genuvalgum = "";
            }
            else if (CurrentExam.Exbo_Genuvalgum == "G")
            {   // 3. Left click on Left side exam
                // The right mark is appended after G to give "GD", the form the later branches
                // test for.
                CurrentExam.Exbo_Genuvalgum = "GD";
                if (CurrentExam.Exbo_Genuvarrum != null)
                {
                    CurrentExam.Exbo_Genuvarrum = CurrentExam.Exbo_Genuvarrum.Replace("D+", "").Replace("D", "");
                }
            }
            else if (CurrentExam.Exbo_Genuvalgum == "G+")
            {   // 4. Left click on Left side exam PLUS
                // The new D goes after the left mark and its plus, giving "G+D" rather than "GD+",
                // so the plus stays with the left side.
                CurrentExam.Exbo_Genuvalgum = "G+D";
                if (CurrentExam.Exbo_Genuvarrum != null)
                {
                    CurrentExam.Exbo_Genuvarrum = CurrentExam.Exbo_Genuvarrum.Replace("D+", "").Replace("D", "");
                }
            }
            else if (CurrentExam.Exbo_Genuvalgum == "D+")
            {   // 5. Left click on Right side exam PLUS
                // A right plus is lowered to a plain D. The right side is still stripped from
                // Exbo_Genuvarrum because the result keeps a D.
                CurrentExam.Exbo_Genuvalgum = "D";
                if (CurrentExam.Exbo_Genuvarrum != null)
                {
                    CurrentExam.Exbo_Genuvarrum = CurrentExam.Exbo_Genuvarrum.Replace("D+", "").Replace("D", "");
                }
            }
            else if (CurrentExam.Exbo_Genuvalgum == "GD")
            {   // 6. Left click on Both sides exam
                // Drops the right mark and keeps the plain left mark.
                CurrentExam.Exbo_Genuvalgum = "G";
            }
            else if (CurrentExam.Exbo_Genuvalgum == "G+D")
            {   // 7. Left click on Left side exam PLUS, Right side exam
                // Removes the plain right mark while the left plus stays unchanged.
                CurrentExam.Exbo_Genuvalgum = "G+";
            }
            else if (CurrentExam.Exbo_Genuvalgum == "GD+")
            {   // 8. Left click on Left side exam, Right side exam PLUS
                // The right plus is lowered, and the left mark G is kept.
                CurrentExam.Exbo_Genuvalgum = "GD";
                if (CurrentExam.Exbo_Genuvarrum != null)
                {
                    CurrentExam.Exbo_Genuvarrum = CurrentExam.Exbo_Genuvarrum.Replace("D+", "").Replace("D", "");
                }
            }
            else if (CurrentExam.Exbo_Genuvalgum == "G+D+")
            {   // 9. Left click on Left side exam PLUS, Right side exam PLUS
                // Only the right plus is lowered, so "G+D+" becomes "G+D".
                CurrentExam.Exbo_Genuvalgum = "G+D";
                if (CurrentExam.Exbo_Genuvarrum != null)
                {
                    CurrentExam.Exbo_Genuvarrum = CurrentExam.Exbo_Genuvarrum.Replace("D+", "").Replace("D", "");
                }
            }
            // The whole field value, left part included, goes to the right-side Changed method.
            GenuvalgumRightChanged(CurrentExam.Exbo_Genuvalgum);
            SetPositionOfLegImages();
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Cycles the left side of Exbo_Genuvarrum between absent and G+. No left mark or a plain G
        /// becomes G+, and an existing G+ is removed entirely, so this handler never lowers a plus
        /// to a plain mark. The right part is carried over: "GD+" becomes "G+D+" and "G+D" becomes
        /// "D". Each branch that leaves G+ in the result strips the left side from Exbo_Genuvalgum
        /// with the G+ then G order.
        /// </summary>
        private void ucLeftRight_LGenuvarrumPlus(object sender)
        {
            if (String.IsNullOrEmpty(CurrentExam.Exbo_Genuvarrum))
            {   // 1. Left click on empty button
                // A null or empty field starts directly at the left plus.
                CurrentExam.Exbo_Genuvarrum = "G+";
                if (CurrentExam.Exbo_Genuvalgum != null)
                {
                    CurrentExam.Exbo_Genuvalgum = CurrentExam.Exbo_Genuvalgum.Replace("G+", "").Replace("G", "");
                }
            }
            else if (CurrentExam.Exbo_Genuvarrum == "G")
            {   // 2. Left click on Left side exam
                // A plain left mark is upgraded to plus rather than cleared.
                CurrentExam.Exbo_Genuvarrum = "G+";
                if (CurrentExam.Exbo_Genuvalgum != null)
                {
                    CurrentExam.Exbo_Genuvalgum = CurrentExam.Exbo_Genuvalgum.Replace("G+", "").Replace("G", "");
                }
            }
            else if (CurrentExam.Exbo_Genuvarrum == "D")
            {   // 3. Left click on Right side exam
                // The left plus is placed before the existing plain D.
                CurrentExam.Exbo_Genuvarrum = "G+D";
                if (CurrentExam.Exbo_Genuvalgum != null)
                {
                    CurrentExam.Exbo_Genuvalgum = CurrentExam.Exbo_Genuvalgum.Replace("G+", "").Replace("G", "");
                }
            }
            else if (CurrentExam.Exbo_Genuvarrum == "G+")
            {   // 4. Left click on Left side exam PLUS
                // The left plus was the only mark, so the field becomes empty and Exbo_Genuvalgum
                // is not changed.
                CurrentExam.Exbo_Genuvarrum = "";
            }
            else if (CurrentExam.Exbo_Genuvarrum == "D+")
            {   // 5. Left click on Right side exam PLUS
                // Adds the left plus in front of the right plus, giving both sides with plus.
                CurrentExam.Exbo_Genuvarrum = "G+D+";
                if (CurrentExam.Exbo_Genuvalgum != null)
                {
                    CurrentExam.Exbo_Genuvalgum = CurrentExam.Exbo_Genuvalgum.Replace("G+", "").Replace("G", "");
                }
            }
            else if (CurrentExam.Exbo_Genuvarrum == "GD")
            {   // 6. Left click on Both sides exam
                // Upgrades the plain left mark and keeps the plain right one.
                CurrentExam.Exbo_Genuvarrum = "G+D";
                if (CurrentExam.Exbo_Genuvalgum != null)
                {
                    CurrentExam.Exbo_Genuvalgum = CurrentExam.Exbo_Genuvalgum.Replace("G+", "").Replace("G", "");
                }
            }
            else if (CurrentExam.Exbo_Genuvarrum == "G+D")
            {   // 7. Left click on Left side exam PLUS, Right side exam
                // Only the left plus is removed; the plain right mark stays and Exbo_Genuvalgum is
                // left alone.
                CurrentExam.Exbo_Genuvarrum = "D";
            }
            else if (CurrentExam.Exbo_Genuvarrum == "GD+")
            {   // 8. Left click on Left side exam, Right side exam PLUS
                // The plain left mark becomes a plus, and the right plus is kept.
                CurrentExam.Exbo_Genuvarrum = "G+D+";
                if (CurrentExam.Exbo_Genuvalgum != null)
                {
                    CurrentExam.Exbo_Genuvalgum = CurrentExam.Exbo_Genuvalgum.Replace("G+", "").Replace("G", "");
                }
            }
            else if (CurrentExam.Exbo_Genuvarrum == "G+D+")
            {   // 9. Left click on Left side exam PLUS, Right side exam PLUS
                // Removing the left plus leaves only "D+".
                CurrentExam.Exbo_Genuvarrum = "D+";
            }
            // The value passed may be empty when the left plus was just removed.
            GenuvarumLeftChanged(CurrentExam.Exbo_Genuvarrum);
            SetPositionOfLegImages();
            UpdateAndSaveScreen();
        }
        /// <summary>
        /// Right-hand counterpart of the previous handler. The right side of Exbo_Genuvarrum moves
        /// between absent and D+: a plain D is upgraded and an existing D+ is removed. For example
        /// "G+D" becomes "G+D+" and "GD+" becomes "G". Where D+ is set, the right side is stripped
        /// from Exbo_Genuvalgum with the D+ then D order, so "G+D" there becomes "G+".
        /// </summary>
        private void ucLeftRight_RGenuvarrumPlus(object sender)
        {
            if (String.IsNullOrEmpty(CurrentExam.Exbo_Genuvarrum))
            {   // 1. Left click on empty button
                CurrentExam.Exbo_Genuvarrum = "D+";
                if (CurrentExam.Exbo_Genuvalgum != null)
                {
                    CurrentExam.Exbo_Genuvalgum = CurrentExam.Exbo_Genuvalgum.Replace("D+", "").Replace("D", "");
                }
            }
            else if (CurrentExam.Exbo_Genuvarrum == "D")
            {   // 2. Left click on Right side exam
                // A plain right mark is upgraded instead of cleared.
                CurrentExam.Exbo_Genuvarrum = "D+";
                if (CurrentExam.Exbo_Genuvalgum != null)
                {
                    CurrentExam.Exbo_Genuvalgum = CurrentExam.Exbo_Genuvalgum.Replace("D+", "").Replace("D", "");
                }
            }
            else if (CurrentExam.Exbo_Genuvarrum == "G")
            {   // 3. Left click on Left side exam
                // D+ is appended after the plain left mark.
                CurrentExam.Exbo_Genuvarrum = "GD+";
                if (CurrentExam.Exbo_Genuvalgum != null)
                {
                    CurrentExam.Exbo_Genuvalgum = CurrentExam.Exbo_Genuvalgum.Replace("D+", "").Replace("D", "");
                }
            }
            else if (CurrentExam.Exbo_Genuvarrum == "G+")
            {   // 4. Left click on Left side exam PLUS
                // The right plus is appended after the left plus, giving the both-plus form.
                CurrentExam.Exbo_Genuvarrum = "G+D+";
                if (CurrentExam.Exbo_Genuvalgum != null)
                {
                    CurrentExam.Exbo_Genuvalgum = CurrentExam.Exbo_Genuvalgum.Replace("D+", "").Replace("D", "");
                }
            }
            else if (CurrentExam.Exbo_Genuvarrum == "D+")
            {   // 5. Left click on Right side exam PLUS
                // Clears the field when D+ was its only mark.
                CurrentExam.Exbo_Genuvarrum = "";
            }
            else if (CurrentExam.Exbo_Genuvarrum == "GD")
            {   // 6. Left click on Both sides exam
                // Upgrades only the right side and keeps the plain G.
                CurrentExam.Exbo_Genuvarrum = "GD+";
                if (CurrentExam.Exbo_Genuvalgum != null)
                {
                    CurrentExam.Exbo_Genuvalgum = CurrentExam.Exbo_Genuvalgum.Replace("D+", "").Replace("D", "");
                }
            }
            else if (CurrentExam.Exbo_Genuvarrum == "G+D")
            {   // 7. Left click on Left side exam PLUS, Right side exam
                // The right side gains its plus, and the left plus is kept.
                CurrentExam.Exbo_Genuvarrum = "G+D+";
                if (CurrentExam.Exbo_Genuvalgum != null)
                {
                    CurrentExam.Exbo_Genuvalgum = CurrentExam.Exbo_Genuvalgum.Replace("D+", "").Replace("D", "");
                }
            }
            else if (CurrentExam.Exbo_Genuvarrum == "GD+")
            {   // 8. Left click on Left side exam, Right side exam PLUS
                // Removing D+ from "GD+" leaves the plain left mark.
                CurrentExam.Exbo_Genuvarrum = "G";
            }
            else if (CurrentExam.Exbo_Genuvarrum == "G+D+")
            {   // 9. Left click on Left side exam PLUS, Right side exam PLUS
                // Removing D+ from "G+D+" leaves the left plus.
                CurrentExam.Exbo_Genuvarrum = "G+";
            }
            // Passes the rewritten Exbo_Genuvarrum on before the leg images are repositioned and
            // the screen is saved.
            GenuvarumRightChanged(CurrentExam.Exbo_Genuvarrum);
            SetPositionOfLegImages();
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Same cycle as the left plus handler for Exbo_Genuvarrum, applied to Exbo_Genuvalgum. The
        /// left side moves between absent and G+, with a plain G upgraded. Setting it strips the
        /// left side from Exbo_Genuvarrum, so for example "G+D" there becomes "D".
        /// </summary>
        private void ucLeftRight_LGenuvalgumPlus(object sender)
        {
            if (String.IsNullOrEmpty(CurrentExam.Exbo_Genuvalgum))
            {   // 1. Left click on empty button
                // A null or empty field starts at the left plus.
                CurrentExam.Exbo_Genuvalgum = "G+";
                if (CurrentExam.Exbo_Genuvarrum != null)
                {
                    CurrentExam.Exbo_Genuvarrum = CurrentExam.Exbo_Genuvarrum.Replace("G+", "").Replace("G", "");
                }
            }
            else if (CurrentExam.Exbo_Genuvalgum == "G")
            {   // 2. Left click on Left side exam
                // A plain left mark is upgraded to plus.
                CurrentExam.Exbo_Genuvalgum = "G+";
                if (CurrentExam.Exbo_Genuvarrum != null)
                {
                    CurrentExam.Exbo_Genuvarrum = CurrentExam.Exbo_Genuvarrum.Replace("G+", "").Replace("G", "");
                }
            }
            else if (CurrentExam.Exbo_Genuvalgum == "D")
            {   // 3. Left click on Right side exam
                // The left plus is written before the existing plain right mark.
                CurrentExam.Exbo_Genuvalgum = "G+D";
                if (CurrentExam.Exbo_Genuvarrum != null)
                {
                    CurrentExam.Exbo_Genuvarrum = CurrentExam.Exbo_Genuvarrum.Replace("G+", "").Replace("G", "");
                }
            }
            else if (CurrentExam.Exbo_Genuvalgum == "G+")
            {   // 4. Left click on Left side exam PLUS
                // A second click on a lone left plus clears the field.
                CurrentExam.Exbo_Genuvalgum = "";
            }
            else if (CurrentExam.Exbo_Genuvalgum == "D+")
            {   // 5. Left click on Right side exam PLUS
                // The left plus is added in front of the right plus.
                CurrentExam.Exbo_Genuvalgum = "G+D+";
                if (CurrentExam.Exbo_Genuvarrum != null)
                {
                    CurrentExam.Exbo_Genuvarrum = CurrentExam.Exbo_Genuvarrum.Replace("G+", "").Replace("G", "");
                }
            }
            else if (CurrentExam.Exbo_Genuvalgum == "GD")
            {   // 6. Left click on Both sides exam
                // Upgrades the plain left mark and keeps the plain right mark.
                CurrentExam.Exbo_Genuvalgum = "G+D";
                if (CurrentExam.Exbo_Genuvarrum != null)
                {
                    CurrentExam.Exbo_Genuvarrum = CurrentExam.Exbo_Genuvarrum.Replace("G+", "").Replace("G", "");
                }
            }
            else if (CurrentExam.Exbo_Genuvalgum == "G+D")
            {   // 7. Left click on Left side exam PLUS, Right side exam
                // Only the left plus is removed, leaving the plain right mark.
                CurrentExam.Exbo_Genuvalgum = "D";
            }
            else if (CurrentExam.Exbo_Genuvalgum == "GD+")
            {   // 8. Left click on Left side exam, Right side exam PLUS
                // The left side is upgraded while the right plus is kept.
                CurrentExam.Exbo_Genuvalgum = "G+D+";
                if (CurrentExam.Exbo_Genuvarrum != null)
                {
                    CurrentExam.Exbo_Genuvarrum = CurrentExam.Exbo_Genuvarrum.Replace("G+", "").Replace("G", "");
                }
            }
            else if (CurrentExam.Exbo_Genuvalgum == "G+D+")
            {   // 9. Left click on Left side exam PLUS, Right side exam PLUS
                // Removing the left plus leaves only the right plus.
                CurrentExam.Exbo_Genuvalgum = "D+";
            }
            // Uses the same left-side Changed method as the plain left Genuvalgum handler.
            GenuvalgumLeftChanged(CurrentExam.Exbo_Genuvalgum);
            SetPositionOfLegImages();
            UpdateAndSaveScreen();
        }
        /// <summary>
        /// Right-side plus cycle for Exbo_Genuvalgum. D+ is added, or a plain D is upgraded to D+,
        /// and an existing D+ is removed. For example "G" becomes "GD+" and "G+D+" becomes "G+".
        /// Where D+ is set, the right side is stripped from Exbo_Genuvarrum.
        /// </summary>
        private void ucLeftRight_RGenuvalgumPlus(object sender)
        {
            if (String.IsNullOrEmpty(CurrentExam.Exbo_Genuvalgum))
            {   // 1. Left click on empty button
                // A null or empty field starts at the right plus.
                CurrentExam.Exbo_Genuvalgum = "D+";
                if (CurrentExam.Exbo_Genuvarrum != null)
                {
                    CurrentExam.Exbo_Genuvarrum = CurrentExam.Exbo_Genuvarrum.Replace("D+", "").Replace("D", "");
                }
            }
            else if (CurrentExam.Exbo_Genuvalgum == "D")
            {   // 2. Left click on Right side exam
                // A plain right mark is upgraded rather than removed.
                CurrentExam.Exbo_Genuvalgum = "D+";
                if (CurrentExam.Exbo_Genuvarrum != null)
                {
                    CurrentExam.Exbo_Genuvarrum = CurrentExam.Exbo_Genuvarrum.Replace("D+", "").Replace("D", "");
                }
            }
            else if (CurrentExam.Exbo_Genuvalgum == "G")
            {   // 3. Left click on Left side exam
                // D+ is appended after the plain left mark.
                CurrentExam.Exbo_Genuvalgum = "GD+";
                if (CurrentExam.Exbo_Genuvarrum != null)
                {
                    CurrentExam.Exbo_Genuvarrum = CurrentExam.Exbo_Genuvarrum.Replace("D+", "").Replace("D", "");
                }
            }
            else if (CurrentExam.Exbo_Genuvalgum == "G+")
            {   // 4. Left click on Left side exam PLUS
                // Both sides end with a plus.
                CurrentExam.Exbo_Genuvalgum = "G+D+";
                if (CurrentExam.Exbo_Genuvarrum != null)
                {
                    CurrentExam.Exbo_Genuvarrum = CurrentExam.Exbo_Genuvarrum.Replace("D+", "").Replace("D", "");
                }
            }
            else if (CurrentExam.Exbo_Genuvalgum == "D+")
            {   // 5. Left click on Right side exam PLUS
                // A second click on a lone right plus clears the field.
                CurrentExam.Exbo_Genuvalgum = "";
            }
            else if (CurrentExam.Exbo_Genuvalgum == "GD")
            {   // 6. Left click on Both sides exam
                // Only the right side is upgraded.
                CurrentExam.Exbo_Genuvalgum = "GD+";
                if (CurrentExam.Exbo_Genuvarrum != null)
                {
                    CurrentExam.Exbo_Genuvarrum = CurrentExam.Exbo_Genuvarrum.Replace("D+", "").Replace("D", "");
                }
            }
            else if (CurrentExam.Exbo_Genuvalgum == "G+D")
            {   // 7. Left click on Left side exam PLUS, Right side exam
                // The plain right mark gains its plus beside the existing left plus.
                CurrentExam.Exbo_Genuvalgum = "G+D+";
                if (CurrentExam.Exbo_Genuvarrum != null)
                {
                    CurrentExam.Exbo_Genuvarrum = CurrentExam.Exbo_Genuvarrum.Replace("D+", "").Replace("D", "");
                }
            }
            else if (CurrentExam.Exbo_Genuvalgum == "GD+")
            {   // 8. Left click on Left side exam, Right side exam PLUS
                // Removing D+ from "GD+" leaves a plain G, and Exbo_Genuvarrum is not touched.
                CurrentExam.Exbo_Genuvalgum = "G";
            }
            else if (CurrentExam.Exbo_Genuvalgum == "G+D+")
            {   // 9. Left click on Left side exam PLUS, Right side exam PLUS
                // Removing D+ from "G+D+" leaves the left plus.
                CurrentExam.Exbo_Genuvalgum = "G+";
            }
            // The right-side Changed method receives the full field value, left part included.
            GenuvalgumRightChanged(CurrentExam.Exbo_Genuvalgum);
            SetPositionOfLegImages();
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Takes no action: a click here changes neither the exam fields nor the screen, and
        /// nothing is saved.
        /// </summary>
        private void ucLeftRight_LMembreInf(object sender)
        {
        }
        private void ucLeftRight_RMembreInf(object sender)
        {
        }

        /// <summary>
        /// Toggles the left mark G in Exbo_Sterno and shows or hides the left overlay image to
        /// match. The four branches cover "", "G", "D" and "GD". The final else also catches null
        /// and any other string and replaces it with "G". From "" a left click gives "G", a right
        /// click then gives "GD", and another left click gives "D".
        /// </summary>
        private void ucLeftRight_LSterno(object sender)
        {
            if (CurrentExam.Exbo_Sterno == "G")
            {
                // Hidden keeps the image's layout space, unlike Collapsed, so nearby elements do
                // not shift when it disappears.
                img_Sterno_G1.Visibility = Visibility.Hidden;
                CurrentExam.Exbo_Sterno = "";
            }
            else if (CurrentExam.Exbo_Sterno == "GD")
            {
                img_Sterno_G1.Visibility = Visibility.Hidden;
                CurrentExam.Exbo_Sterno = "D";
            }
            else if (CurrentExam.Exbo_Sterno == "D")
            {
                img_Sterno_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Sterno = "GD";
            }
            else
            {
                // Reached by null, empty or any unlisted value. Each of them becomes a lone left
                // mark, and any right mark it held is lost.
                img_Sterno_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Sterno = "G";
            }
            // The save runs after the field and the image are both set, so it sees the new state.
            UpdateAndSaveScreen();
        }
        /// <summary>
        /// Mirror for the right mark D and the image img_Sterno_D1. Adding D to a lone G always
        /// gives "GD", never "DG", so both handlers compare against the same four strings.
        /// </summary>
        private void ucLeftRight_RSterno(object sender)
        {
            if (CurrentExam.Exbo_Sterno == "D")
            {
                img_Sterno_D1.Visibility = Visibility.Hidden;
                CurrentExam.Exbo_Sterno = "";
            }
            else if (CurrentExam.Exbo_Sterno == "GD")
            {
                img_Sterno_D1.Visibility = Visibility.Hidden;
                CurrentExam.Exbo_Sterno = "G";
            }
            else if (CurrentExam.Exbo_Sterno == "G")
            {
                img_Sterno_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Sterno = "GD";
            }
            else
            {
                img_Sterno_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Sterno = "D";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Same left toggle as Exbo_Sterno, applied to Exbo_Scalene and img_Scalene_G1. No other
        /// field is stripped, unlike the Genuvalgum and Genuvarrum handlers.
        /// </summary>
        private void ucLeftRight_LScalene(object sender)
        {
            if (CurrentExam.Exbo_Scalene == "G")
            {
                img_Scalene_G1.Visibility = Visibility.Hidden;
                CurrentExam.Exbo_Scalene = "";
            }
            else if (CurrentExam.Exbo_Scalene == "GD")
            {
                img_Scalene_G1.Visibility = Visibility.Hidden;
                CurrentExam.Exbo_Scalene = "D";
            }
            else if (CurrentExam.Exbo_Scalene == "D")
            {
                img_Scalene_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Scalene = "GD";
            }
            else
            {
                img_Scalene_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Scalene = "G";
            }
            UpdateAndSaveScreen();
        }
        /// <summary>
        /// The right toggle touches only img_Scalene_D1, so from "GD" each side's image can be
        /// hidden on its own.
        /// </summary>
        private void ucLeftRight_RScalene(object sender)
        {
            if (CurrentExam.Exbo_Scalene == "D")
            {
                img_Scalene_D1.Visibility = Visibility.Hidden;
                CurrentExam.Exbo_Scalene = "";
            }
            else if (CurrentExam.Exbo_Scalene == "GD")
            {
                img_Scalene_D1.Visibility = Visibility.Hidden;
                CurrentExam.Exbo_Scalene = "G";
            }
            else if (CurrentExam.Exbo_Scalene == "G")
            {
                img_Scalene_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Scalene = "GD";
            }
            else
            {
                img_Scalene_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Scalene = "D";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left toggle for Exbo_Iliopsoa. For example "D" becomes "GD" and shows img_Iliopsoa_G1
        /// next to the right image.
        /// </summary>
        private void ucLeftRight_LIliopsoa(object sender)
        {
            if (CurrentExam.Exbo_Iliopsoa == "G")
            {
                img_Iliopsoa_G1.Visibility = Visibility.Hidden;
                CurrentExam.Exbo_Iliopsoa = "";
            }
            else if (CurrentExam.Exbo_Iliopsoa == "GD")
            {
                img_Iliopsoa_G1.Visibility = Visibility.Hidden;
                CurrentExam.Exbo_Iliopsoa = "D";
            }
            else if (CurrentExam.Exbo_Iliopsoa == "D")
            {
                img_Iliopsoa_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Iliopsoa = "GD";
            }
            else
            {
                img_Iliopsoa_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Iliopsoa = "G";
            }
            UpdateAndSaveScreen();
        }
        /// <summary>
        /// Right toggle for Exbo_Iliopsoa. An unlisted value falls to the else branch and is
        /// replaced by "D".
        /// </summary>
        private void ucLeftRight_RIliopsoa(object sender)
        {
            if (CurrentExam.Exbo_Iliopsoa == "D")
            {
                img_Iliopsoa_D1.Visibility = Visibility.Hidden;
                CurrentExam.Exbo_Iliopsoa = "";
            }
            else if (CurrentExam.Exbo_Iliopsoa == "GD")
            {
                img_Iliopsoa_D1.Visibility = Visibility.Hidden;
                CurrentExam.Exbo_Iliopsoa = "G";
            }
            else if (CurrentExam.Exbo_Iliopsoa == "G")
            {
                img_Iliopsoa_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Iliopsoa = "GD";
            }
            else
            {
                img_Iliopsoa_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Iliopsoa = "D";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left toggle for Exbo_Gmcadductors. The field and its image are changed in the same
        /// branch, so a click leaves them consistent with each other.
        /// </summary>
        private void ucLeftRight_LGMCAdductors(object sender)
        {
            if (CurrentExam.Exbo_Gmcadductors == "G")
            {
                img_GMCAdductors_G1.Visibility = Visibility.Hidden;
                CurrentExam.Exbo_Gmcadductors = "";
            }
            else if (CurrentExam.Exbo_Gmcadductors == "GD")
            {
                img_GMCAdductors_G1.Visibility = Visibility.Hidden;
                CurrentExam.Exbo_Gmcadductors = "D";
            }
            else if (CurrentExam.Exbo_Gmcadductors == "D")
            {
                img_GMCAdductors_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Gmcadductors = "GD";
            }
            else
            {
                img_GMCAdductors_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Gmcadductors = "G";
            }
            UpdateAndSaveScreen();
        }
        /// <summary>
        /// Right toggle for Exbo_Gmcadductors. "GD" becomes "G", and only img_GMCAdductors_D1 is
        /// hidden.
        /// </summary>
        private void ucLeftRight_RGMCAdductors(object sender)
        {
            if (CurrentExam.Exbo_Gmcadductors == "D")
            {
                img_GMCAdductors_D1.Visibility = Visibility.Hidden;
                CurrentExam.Exbo_Gmcadductors = "";
            }
            else if (CurrentExam.Exbo_Gmcadductors == "GD")
            {
                img_GMCAdductors_D1.Visibility = Visibility.Hidden;
                CurrentExam.Exbo_Gmcadductors = "G";
            }
            else if (CurrentExam.Exbo_Gmcadductors == "G")
            {
                img_GMCAdductors_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Gmcadductors = "GD";
            }
            else
            {
                img_GMCAdductors_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Gmcadductors = "D";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left toggle for Exbo_Sartorius with the same four-state cycle and fallback to "G".
        /// </summary>
        private void ucLeftRight_LSartorius(object sender)
        {
            if (CurrentExam.Exbo_Sartorius == "G")
            {
                img_Sartorius_G1.Visibility = Visibility.Hidden;
                CurrentExam.Exbo_Sartorius = "";
            }
            else if (CurrentExam.Exbo_Sartorius == "GD")
            {
                img_Sartorius_G1.Visibility = Visibility.Hidden;
                CurrentExam.Exbo_Sartorius = "D";
            }
            else if (CurrentExam.Exbo_Sartorius == "D")
            {
                img_Sartorius_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Sartorius = "GD";
            }
            else
            {
                img_Sartorius_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Sartorius = "G";
            }
            UpdateAndSaveScreen();
        }
        /// <summary>
        /// Right toggle for Exbo_Sartorius. From "G" a click gives "GD" and shows the right image.
        /// </summary>
        private void ucLeftRight_RSartorius(object sender)
        {
            if (CurrentExam.Exbo_Sartorius == "D")
            {
                img_Sartorius_D1.Visibility = Visibility.Hidden;
                CurrentExam.Exbo_Sartorius = "";
            }
            else if (CurrentExam.Exbo_Sartorius == "GD")
            {
                img_Sartorius_D1.Visibility = Visibility.Hidden;
                CurrentExam.Exbo_Sartorius = "G";
            }
            else if (CurrentExam.Exbo_Sartorius == "G")
            {
                img_Sartorius_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Sartorius = "GD";
            }
            else
            {
                img_Sartorius_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Sartorius = "D";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left toggle for Exbo_Tenser; removing the left mark from "GD" leaves "D" and hides only
        /// the left image.
        /// </summary>
        private void ucLeftRight_LTenser(object sender)
        {
            if (CurrentExam.Exbo_Tenser == "G")
            {
                img_Tenser_G1.Visibility = Visibility.Hidden;
                CurrentExam.Exbo_Tenser = "";
            }
            else if (CurrentExam.Exbo_Tenser == "GD")
            {
                img_Tenser_G1.Visibility = Visibility.Hidden;
                CurrentExam.Exbo_Tenser = "D";
            }
            else if (CurrentExam.Exbo_Tenser == "D")
            {
                img_Tenser_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Tenser = "GD";
            }
            else
            {
                img_Tenser_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Tenser = "G";
            }
            UpdateAndSaveScreen();
        }
        /// <summary>
        /// Right toggle for Exbo_Tenser; null and empty both go to the else branch and become "D".
        /// </summary>
        private void ucLeftRight_RTenser(object sender)
        {
            if (CurrentExam.Exbo_Tenser == "D")
            {
                img_Tenser_D1.Visibility = Visibility.Hidden;
                CurrentExam.Exbo_Tenser = "";
            }
            else if (CurrentExam.Exbo_Tenser == "GD")
            {
                img_Tenser_D1.Visibility = Visibility.Hidden;
                CurrentExam.Exbo_Tenser = "G";
            }
            else if (CurrentExam.Exbo_Tenser == "G")
            {
                img_Tenser_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Tenser = "GD";
            }
            else
            {
                img_Tenser_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Tenser = "D";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left toggle for Exbo_Quadriceps with its image img_Quadriceps_G1.
        /// </summary>
        private void ucLeftRight_LQuadriceps(object sender)
        {
            if (CurrentExam.Exbo_Quadriceps == "G")
            {
                img_Quadriceps_G1.Visibility = Visibility.Hidden;
                CurrentExam.Exbo_Quadriceps = "";
            }
            else if (CurrentExam.Exbo_Quadriceps == "GD")
            {
                img_Quadriceps_G1.Visibility = Visibility.Hidden;
                CurrentExam.Exbo_Quadriceps = "D";
            }
            else if (CurrentExam.Exbo_Quadriceps == "D")
            {
                img_Quadriceps_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Quadriceps = "GD";
            }
            else
            {
                img_Quadriceps_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Quadriceps = "G";
            }
            UpdateAndSaveScreen();
        }
        /// <summary>
        /// Right toggle for Exbo_Quadriceps. A lone "D" is cleared to an empty string, not null.
        /// </summary>
        private void ucLeftRight_RQuadriceps(object sender)
        {
            if (CurrentExam.Exbo_Quadriceps == "D")
            {
                img_Quadriceps_D1.Visibility = Visibility.Hidden;
                CurrentExam.Exbo_Quadriceps = "";
            }
            else if (CurrentExam.Exbo_Quadriceps == "GD")
            {
                img_Quadriceps_D1.Visibility = Visibility.Hidden;
                CurrentExam.Exbo_Quadriceps = "G";
            }
            else if (CurrentExam.Exbo_Quadriceps == "G")
            {
                img_Quadriceps_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Quadriceps = "GD";
            }
            else
            {
                img_Quadriceps_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Quadriceps = "D";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left toggle for Exbo_Gracile. Two left clicks starting from "" return the field to ""
        /// with the image hidden.
        /// </summary>
        private void ucLeftRight_LGracile(object sender)
        {
            if (CurrentExam.Exbo_Gracile == "G")
            {
                img_Gracile_G1.Visibility = Visibility.Hidden;
                CurrentExam.Exbo_Gracile = "";
            }
            else if (CurrentExam.Exbo_Gracile == "GD")
            {
                img_Gracile_G1.Visibility = Visibility.Hidden;
                CurrentExam.Exbo_Gracile = "D";
            }
            else if (CurrentExam.Exbo_Gracile == "D")
            {
                img_Gracile_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Gracile = "GD";
            }
            else
            {
                img_Gracile_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Gracile = "G";
            }
            UpdateAndSaveScreen();
        }
        /// <summary>
        /// Right toggle for Exbo_Gracile with img_Gracile_D1.
        /// </summary>
        private void ucLeftRight_RGracile(object sender)
        {
            if (CurrentExam.Exbo_Gracile == "D")
            {
                img_Gracile_D1.Visibility = Visibility.Hidden;
                CurrentExam.Exbo_Gracile = "";
            }
            else if (CurrentExam.Exbo_Gracile == "GD")
            {
                img_Gracile_D1.Visibility = Visibility.Hidden;
                CurrentExam.Exbo_Gracile = "G";
            }
            else if (CurrentExam.Exbo_Gracile == "G")
            {
                img_Gracile_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Gracile = "GD";
            }
            else
            {
                img_Gracile_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Gracile = "D";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left toggle for Exbo_Tendon; "D" becomes "GD" with the left mark written first.
        /// </summary>
        private void ucLeftRight_LTendon(object sender)
        {
            if (CurrentExam.Exbo_Tendon == "G")
            {
                img_Tendon_G1.Visibility = Visibility.Hidden;
                CurrentExam.Exbo_Tendon = "";
            }
            else if (CurrentExam.Exbo_Tendon == "GD")
            {
                img_Tendon_G1.Visibility = Visibility.Hidden;
                CurrentExam.Exbo_Tendon = "D";
            }
            else if (CurrentExam.Exbo_Tendon == "D")
            {
                img_Tendon_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Tendon = "GD";
            }
            else
            {
                img_Tendon_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Tendon = "G";
            }
            UpdateAndSaveScreen();
        }
        /// <summary>
        /// Right toggle for Exbo_Tendon. "GD" becomes "G", and the left image stays visible.
        /// </summary>
        private void ucLeftRight_RTendon(object sender)
        {
            if (CurrentExam.Exbo_Tendon == "D")
            {
                img_Tendon_D1.Visibility = Visibility.Hidden;
                CurrentExam.Exbo_Tendon = "";
            }
            else if (CurrentExam.Exbo_Tendon == "GD")
            {
                img_Tendon_D1.Visibility = Visibility.Hidden;
                CurrentExam.Exbo_Tendon = "G";
            }
            else if (CurrentExam.Exbo_Tendon == "G")
            {
                img_Tendon_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Tendon = "GD";
            }
            else
            {
                img_Tendon_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Tendon = "D";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left toggle for Exbo_Ligament, following the same four-state cycle as the other muscle
        /// findings before saving.
        /// </summary>
        private void ucLeftRight_LLigament(object sender)
        {
            if (CurrentExam.Exbo_Ligament == "G")
            {
                img_Ligament_G1.Visibility = Visibility.Hidden;
                CurrentExam.Exbo_Ligament = "";
            }
            else if (CurrentExam.Exbo_Ligament == "GD")
            {
                img_Ligament_G1.Visibility = Visibility.Hidden;
                CurrentExam.Exbo_Ligament = "D";
            }
            else if (CurrentExam.Exbo_Ligament == "D")
            {
                img_Ligament_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Ligament = "GD";
            }
            else
            {
                img_Ligament_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Ligament = "G";
            }
            UpdateAndSaveScreen();
        }
    }
}
