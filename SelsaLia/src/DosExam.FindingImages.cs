/*
 * Copies a loaded exam record onto the DosExam screen: the title, which body images are shown or
 * hidden, which side flags are raised on the matching label controls, the selection of CMBX and
 * the value of nuIlmi. Most fields of CurrentExam hold a side code: "G" for the Left members, "D"
 * for the Right members, "GD" for both, and the empty string for neither. InitImages turns each
 * code into visibility changes for one image set plus LeftActive/RightActive settings on one
 * label. Every block compares its own field against fixed strings, so a code that matches no
 * branch, null included, leaves that area exactly as it was. The method only ever sets label flags
 * to true, so it relies on CurrentExam being assigned and on the controls being in their starting
 * state. While nuIlmi is filled, its ValueChanged handler is detached, so loading a stored value
 * does not run RadNumericUpDown_ValueChanged.
 */
using LanbeTo;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using Telerik.Windows.Controls;

namespace SelsaLia
{
    /// <summary>
    /// Logique d'interaction pour DosExam.xaml
    /// </summary>
    public partial class DosExam : UserControl
    {
        /// <summary>
        /// Reads CurrentExam field by field and pushes each value into the controls through a fixed
        /// sequence of independent if/else chains; it returns nothing and writes no field of
        /// CurrentExam. CurrentExam and every control named below must be non-null, because each
        /// one is dereferenced without a check. Since label flags are only switched on, a second
        /// call for a different exam adds to what the first call showed rather than replacing it.
        /// For example, Exbo_Varus "G" on the first call and then "D" leaves lbl_Varus with both
        /// LeftActive and RightActive true.
        /// </summary>
        private void InitImages()
        {
            // The title is copied with no check or formatting, before any image block runs.
            txtTitle.Text = CurrentExam.Ex_BackTitle;

            //Initialisation Pied
            if (CurrentExam.Exbo_Varus == "G")
            {
                // Varus block: "G" swaps the left normal foot for the left varus foot and raises
                // the left flag on lbl_Varus, without touching the right side. There is no branch
                // for the empty string, so "" or null leaves both feet and both flags as they
                // were.
                imgFootVarusLeft.Visibility = Visibility.Visible;
                imgFootNormalLeft.Visibility = Visibility.Hidden;
                lbl_Varus.LeftActive = true;
            }
            else if (CurrentExam.Exbo_Varus == "D")
            {
                // Mirror of the "G" branch, using the Right images and RightActive; the left foot
                // keeps whatever state it already had.
                imgFootVarusRight.Visibility = Visibility.Visible;
                imgFootNormalRight.Visibility = Visibility.Hidden;
                lbl_Varus.RightActive = true;
            }
            else if (CurrentExam.Exbo_Varus == "GD")
            {
                // "GD" applies both single-side changes at once: both varus feet are shown, both
                // normal feet are hidden and both flags are raised. Values are matched exactly, so
                // "DG" or "gd" falls through every branch and changes nothing.
                imgFootVarusLeft.Visibility = Visibility.Visible;
                imgFootVarusRight.Visibility = Visibility.Visible;
                imgFootNormalLeft.Visibility = Visibility.Hidden;
                imgFootNormalRight.Visibility = Visibility.Hidden;
                lbl_Varus.LeftActive = true;
                lbl_Varus.RightActive = true;
            }

            if (CurrentExam.Exbo_Valgus == "G")
            {
                // Valgus is checked independently of varus, so both can be shown together. For
                // example, Exbo_Varus "G" with Exbo_Valgus "G" makes imgFootVarusLeft and
                // imgFootValgusLeft visible at once. The single-side valgus branches show the
                // valgus image without changing the normal foot image on that side.
                imgFootValgusLeft.Visibility = Visibility.Visible;
                lbl_Valgus.LeftActive = true;
            }
            else if (CurrentExam.Exbo_Valgus == "D")
            {
                imgFootValgusRight.Visibility = Visibility.Visible;
                lbl_Valgus.RightActive = true;
            }
            else if (CurrentExam.Exbo_Valgus == "GD")
            {
                // Only the two-sided valgus case hides the normal feet. Neither the varus nor the
                // valgus block ever sets a normal foot back to Visible, so the order of the two
                // blocks does not change the outcome: a normal foot ends hidden if either block
                // hid it.
                imgFootValgusLeft.Visibility = Visibility.Visible;
                imgFootValgusRight.Visibility = Visibility.Visible;
                imgFootNormalLeft.Visibility = Visibility.Hidden;
                imgFootNormalRight.Visibility = Visibility.Hidden;
                lbl_Valgus.LeftActive = true;
                lbl_Valgus.RightActive = true;
            }

            //Initialisation Inegalité
            if (CurrentExam.Exbo_txtIneqFront == "MG")
            {
                // The front inequality code picks an item by position: "MG" selects index 1 and
                // "MD" selects index 2. Any other value, including empty or null, leaves CMBX on
                // its current selection, so this method never sets index 0.
                CMBX.SelectedIndex = 1;
            }
            else if (CurrentExam.Exbo_txtIneqFront == "MD")
            {
                CMBX.SelectedIndex = 2;
            }

            // Exbo_Inequality is stored as text. The empty check runs first, then double.TryParse
            // reads the text with the current culture's number format; for example, under a
            // culture whose decimal separator is a comma, "2,5" gives 2.5. Text that fails to
            // parse leaves nuIlmi unchanged, and nothing is reported.
            if (!string.IsNullOrEmpty(CurrentExam.Exbo_Inequality) && double.TryParse(CurrentExam.Exbo_Inequality, out double d))
            {
                // The handler is detached before the assignment so that loading a stored value
                // does not run RadNumericUpDown_ValueChanged as if the user had edited the
                // control.
                nuIlmi.ValueChanged -= RadNumericUpDown_ValueChanged;
                nuIlmi.Value = Convert.ToDouble(d);
                // Reattaching right after the assignment lets later user edits reach the handler
                // again. If the handler was not attached beforehand, the removal above did nothing
                // and this line attaches it, so it ends attached either way.
                nuIlmi.ValueChanged += RadNumericUpDown_ValueChanged;
            }

            //Initialisation Inclinaison tête
            if (CurrentExam.Exbo_Headincline == "G")
            {
                // Head tilt uses three mutually exclusive images, and each matched branch sets all
                // three, so exactly one is visible afterwards; "G" leaves imgHeadLeft showing.
                // Unlike the foot blocks, there is no "GD" case here: that value, like null,
                // matches nothing and keeps the previous images.
                imgHeadLeft.Visibility = Visibility.Visible;
                imgHeadNormal.Visibility = Visibility.Hidden;
                imgHeadRight.Visibility = Visibility.Hidden;
                lbl_IncTete.LeftActive = true;
            }
            else if (CurrentExam.Exbo_Headincline == "D")
            {
                // The "D" branch sets the same three images in a different order. Order within a
                // branch does not matter, because each image is assigned only once.
                imgHeadNormal.Visibility = Visibility.Hidden;
                imgHeadRight.Visibility = Visibility.Visible;
                imgHeadLeft.Visibility = Visibility.Hidden;
                lbl_IncTete.RightActive = true;
            }
            else if (CurrentExam.Exbo_Headincline == "")
            {
                // The empty string is the one case that restores the neutral image and hides both
                // tilted ones. It does not clear the LeftActive or RightActive flags on
                // lbl_IncTete.
                imgHeadNormal.Visibility = Visibility.Visible;
                imgHeadRight.Visibility = Visibility.Hidden;
                imgHeadLeft.Visibility = Visibility.Hidden;
            }

            //Initialisation Hauteur épaules
            if (CurrentExam.Exbo_Headheight == "G")
            {
                // Shoulder height follows the same three-image pattern as the head, driven by
                // Exbo_Headheight: "G" shows imgShoulderLeft, hides the other two and raises the
                // left flag on lbl_HeadHeight.
                imgShoulderLeft.Visibility = Visibility.Visible;
                imgShoulderNormal.Visibility = Visibility.Hidden;
                imgShoulderRight.Visibility = Visibility.Hidden;
                lbl_HeadHeight.LeftActive = true;
            }
            else if (CurrentExam.Exbo_Headheight == "D")
            {
                // For "D", imgShoulderRight is the only one of the three left visible, and the
                // right flag is raised.
                imgShoulderRight.Visibility = Visibility.Visible;
                imgShoulderNormal.Visibility = Visibility.Hidden;
                imgShoulderLeft.Visibility = Visibility.Hidden;
                lbl_HeadHeight.RightActive = true;
            }
            else if (CurrentExam.Exbo_Headheight == "")
            {
                // An empty code resets the view to imgShoulderNormal only. A null code is not
                // equal to "", so it skips this branch and keeps the images as they were.
                imgShoulderLeft.Visibility = Visibility.Hidden;
                imgShoulderNormal.Visibility = Visibility.Visible;
                imgShoulderRight.Visibility = Visibility.Hidden;
            }

            //Initialisation Translation Epaule
            if (CurrentExam.Exbo_Shouldertranslation == "G")
            {
                // Shoulder translation uses just a pair of arrows with no neutral image: "G" shows
                // the left arrow and hides the right one.
                imgShoulderLeftArrow.Visibility = Visibility.Visible;
                imgShoulderRightArrow.Visibility = Visibility.Hidden;
                lbl_ShoulderTranslation.LeftActive = true;
            }
            else if (CurrentExam.Exbo_Shouldertranslation == "D")
            {
                // "D" reverses the pair, so at most one arrow is visible after either single-side
                // branch.
                imgShoulderLeftArrow.Visibility = Visibility.Hidden;
                imgShoulderRightArrow.Visibility = Visibility.Visible;
                lbl_ShoulderTranslation.RightActive = true;
            }
            else if (CurrentExam.Exbo_Shouldertranslation == "")
            {
                // With an empty code both arrows are hidden, which is the neutral state of this
                // pair; no branch shows both arrows.
                imgShoulderLeftArrow.Visibility = Visibility.Hidden;
                imgShoulderRightArrow.Visibility = Visibility.Hidden;
            }

            //Initialisation Attitude Scol
            if (CurrentExam.Exbo_Scolattitude == "G")
            {
                // The scoliotic attitude drives two image groups together, an arrow pair and three
                // chest images. For "G", the left arrow and imgChestLeft are the only visible
                // images of the five.
                imgScolioticRightArrow.Visibility = Visibility.Hidden;
                imgScolioticLeftArrow.Visibility = Visibility.Visible;
                imgChestRight.Visibility = Visibility.Hidden;
                imgChestLeft.Visibility = Visibility.Visible;
                imgChestNormal.Visibility = Visibility.Hidden;
                lbl_ScolAttitude.LeftActive = true;
            }
            else if (CurrentExam.Exbo_Scolattitude == "D")
            {
                // The "D" case mirrors it, showing imgScolioticRightArrow and imgChestRight and
                // hiding the other three.
                imgScolioticRightArrow.Visibility = Visibility.Visible;
                imgScolioticLeftArrow.Visibility = Visibility.Hidden;
                imgChestRight.Visibility = Visibility.Visible;
                imgChestLeft.Visibility = Visibility.Hidden;
                imgChestNormal.Visibility = Visibility.Hidden;
                lbl_ScolAttitude.RightActive = true;
            }
            else if (CurrentExam.Exbo_Scolattitude == "")
            {
                // An empty code hides both arrows and both side chest images, leaving
                // imgChestNormal as the only visible one.
                imgScolioticRightArrow.Visibility = Visibility.Hidden;
                imgScolioticLeftArrow.Visibility = Visibility.Hidden;
                imgChestRight.Visibility = Visibility.Hidden;
                imgChestLeft.Visibility = Visibility.Hidden;
                imgChestNormal.Visibility = Visibility.Visible;
            }

            //Initialisation Epine Iliaque
            if (CurrentExam.Exbo_Epineiliaq == "G")
            {
                // The Exbo_Epineiliaq block uses the three imgStomac images in the same
                // one-of-three way: "G" leaves only imgStomacLeft visible and raises the left flag
                // on lbl_EpineIliaq.
                imgStomacLeft.Visibility = Visibility.Visible;
                imgStomacRight.Visibility = Visibility.Hidden;
                imgStomacNormal.Visibility = Visibility.Hidden;
                lbl_EpineIliaq.LeftActive = true;
            }
            else if (CurrentExam.Exbo_Epineiliaq == "D")
            {
                // "D" leaves only imgStomacRight visible and raises the right flag, leaving the
                // left flag as it was.
                imgStomacLeft.Visibility = Visibility.Hidden;
                imgStomacRight.Visibility = Visibility.Visible;
                imgStomacNormal.Visibility = Visibility.Hidden;
                lbl_EpineIliaq.RightActive = true;
            }
            else if (CurrentExam.Exbo_Epineiliaq == "")
            {
                // As in the other three-image blocks, the empty code brings back imgStomacNormal;
                // "GD" is not handled here and changes nothing.
                imgStomacLeft.Visibility = Visibility.Hidden;
                imgStomacRight.Visibility = Visibility.Hidden;
                imgStomacNormal.Visibility = Visibility.Visible;
            }

            //Initialisation translation bassin
            if (CurrentExam.Exbo_Bassintranslation == "G")
            {
                // Exbo_Bassintranslation drives an arrow pair in the same way as the shoulder
                // translation: "G" shows only imgBassinLeftArrow and "D" shows only
                // imgBassinRightArrow.
                imgBassinLeftArrow.Visibility = Visibility.Visible;
                imgBassinRightArrow.Visibility = Visibility.Hidden;
                lbl_BassinTranslation.LeftActive = true;
            }
            else if (CurrentExam.Exbo_Bassintranslation == "D")
            {
                imgBassinLeftArrow.Visibility = Visibility.Hidden;
                imgBassinRightArrow.Visibility = Visibility.Visible;
                lbl_BassinTranslation.RightActive = true;
            }
            else if (CurrentExam.Exbo_Bassintranslation == "")
            {
                // The empty code hides both arrows, while lbl_BassinTranslation keeps any flag
                // already set.
                imgBassinLeftArrow.Visibility = Visibility.Hidden;
                imgBassinRightArrow.Visibility = Visibility.Hidden;
            }

            //Initialisation Genuvarrum
            if (CurrentExam.Exbo_Genuvarrum == "G")
            {
                // Exbo_Genuvarrum replaces a normal leg image with the matching imgGenuvarrum
                // image on each named side, like the varus foot block; "G" changes only the left
                // leg.
                imgLegNormalLeft.Visibility = Visibility.Hidden;
                imgGenuvarrumLeft.Visibility = Visibility.Visible;
                lbl_Genuvarrum.LeftActive = true;
            }
            else if (CurrentExam.Exbo_Genuvarrum == "D")
            {
                // The "D" branch touches only the right-side leg images and RightActive.
                imgLegNormalRight.Visibility = Visibility.Hidden;
                imgGenuvarrumRight.Visibility = Visibility.Visible;
                lbl_Genuvarrum.RightActive = true;
            }
            else if (CurrentExam.Exbo_Genuvarrum == "GD")
            {
                // For "GD", both normal legs are hidden and both imgGenuvarrum images are shown.
                // There is no empty-string branch, so "" and null leave the legs as they are.
                imgLegNormalRight.Visibility = Visibility.Hidden;
                imgLegNormalLeft.Visibility = Visibility.Hidden;
                imgGenuvarrumRight.Visibility = Visibility.Visible;
                imgGenuvarrumLeft.Visibility = Visibility.Visible;
                lbl_Genuvarrum.LeftActive = true;
                lbl_Genuvarrum.RightActive = true;
            }

            //Initialisation Genuvalgum
            if (CurrentExam.Exbo_Genuvalgum == "G")
            {
                // Exbo_Genuvalgum shares imgLegNormalLeft/Right with the block above, and both
                // blocks only hide the normal legs. For example, Genuvarrum "G" with Genuvalgum
                // "D" leaves both normal legs hidden, shows imgGenuvarrumLeft and
                // imgGenuvalgumRight, and gives each label one flag.
                imgLegNormalLeft.Visibility = Visibility.Hidden;
                imgGenuvalgumLeft.Visibility = Visibility.Visible;
                lbl_Genuvalgum.LeftActive = true;
            }
            else if (CurrentExam.Exbo_Genuvalgum == "D")
            {
                imgLegNormalRight.Visibility = Visibility.Hidden;
                imgGenuvalgumRight.Visibility = Visibility.Visible;
                lbl_Genuvalgum.RightActive = true;
            }
            else if (CurrentExam.Exbo_Genuvalgum == "GD")
            {
                // "GD" here hides both normal legs whatever the Genuvarrum block did, so the
                // combined result does not depend on which block ran first.
                imgLegNormalRight.Visibility = Visibility.Hidden;
                imgLegNormalLeft.Visibility = Visibility.Hidden;
                imgGenuvalgumLeft.Visibility = Visibility.Visible;
                imgGenuvalgumRight.Visibility = Visibility.Visible;
                lbl_Genuvalgum.LeftActive = true;
                lbl_Genuvalgum.RightActive = true;
            }

            //Splenius
            if (CurrentExam.Exbo_Splenius == "G")
            {
                // From here on, each block handles one G1/D1 image pair with the same four cases:
                // "G" shows only G1, "D" shows only D1, "" hides both and "GD" shows both. The
                // matching lbl_ flags are raised for "G", "D" and "GD". In this first block, "G"
                // shows img_Splenius_G1 and hides img_Splenius_D1.
                img_Splenius_G1.Visibility = Visibility.Visible;
                img_Splenius_D1.Visibility = Visibility.Hidden;
                lbl_Splenius.LeftActive = true;
            }
            else if (CurrentExam.Exbo_Splenius == "D")
            {
                img_Splenius_G1.Visibility = Visibility.Hidden;
                img_Splenius_D1.Visibility = Visibility.Visible;
                lbl_Splenius.RightActive = true;
            }
            else if (CurrentExam.Exbo_Splenius == "")
            {
                // Unlike the posture blocks, these pairs have no neutral image, so an empty code
                // simply hides both sides. Null matches none of the four strings and leaves the
                // pair untouched.
                img_Splenius_G1.Visibility = Visibility.Hidden;
                img_Splenius_D1.Visibility = Visibility.Hidden;
            }
            else if (CurrentExam.Exbo_Splenius == "GD")
            {
                // "GD" is tested last, after "", but the codes are distinct strings, so the order
                // of the else-if tests does not change which branch runs.
                img_Splenius_G1.Visibility = Visibility.Visible;
                img_Splenius_D1.Visibility = Visibility.Visible;
                lbl_Splenius.LeftActive = true;
                lbl_Splenius.RightActive = true;
            }

            //Trapèze
            if (CurrentExam.Exbo_Trapez == "G")
            {
                // Exbo_Trapez drives img_Trapez_G1/D1 and lbl_Trapez with the same four cases; for
                // example, "D" leaves only img_Trapez_D1 visible and sets lbl_Trapez.RightActive.
                img_Trapez_G1.Visibility = Visibility.Visible;
                img_Trapez_D1.Visibility = Visibility.Hidden;
                lbl_Trapez.LeftActive = true;
            }
            else if (CurrentExam.Exbo_Trapez == "D")
            {
                img_Trapez_G1.Visibility = Visibility.Hidden;
                img_Trapez_D1.Visibility = Visibility.Visible;
                lbl_Trapez.RightActive = true;
            }
            else if (CurrentExam.Exbo_Trapez == "")
            {
                // Hiding both images on "" does not reset lbl_Trapez, so a flag raised by an
                // earlier call stays raised.
                img_Trapez_G1.Visibility = Visibility.Hidden;
                img_Trapez_D1.Visibility = Visibility.Hidden;
            }
            else if (CurrentExam.Exbo_Trapez == "GD")
            {
                img_Trapez_G1.Visibility = Visibility.Visible;
                img_Trapez_D1.Visibility = Visibility.Visible;
                lbl_Trapez.LeftActive = true;
                lbl_Trapez.RightActive = true;
            }

            //Angulaire
            if (CurrentExam.Exbo_Angulaire == "G")
            {
                // Exbo_Angulaire follows the four-case pattern for img_Angulaire_G1/D1 and
                // lbl_Angulaire.
                img_Angulaire_G1.Visibility = Visibility.Visible;
                img_Angulaire_D1.Visibility = Visibility.Hidden;
                lbl_Angulaire.LeftActive = true;
            }
            else if (CurrentExam.Exbo_Angulaire == "D")
            {
                img_Angulaire_G1.Visibility = Visibility.Hidden;
                img_Angulaire_D1.Visibility = Visibility.Visible;
                lbl_Angulaire.RightActive = true;
            }
            else if (CurrentExam.Exbo_Angulaire == "")
            {
                img_Angulaire_G1.Visibility = Visibility.Hidden;
                img_Angulaire_D1.Visibility = Visibility.Hidden;
            }
            else if (CurrentExam.Exbo_Angulaire == "GD")
            {
                // The comparison is exact, so surrounding spaces defeat the match: " GD" is not
                // "GD", and the pair keeps its earlier visibility.
                img_Angulaire_G1.Visibility = Visibility.Visible;
                img_Angulaire_D1.Visibility = Visibility.Visible;
                lbl_Angulaire.LeftActive = true;
                lbl_Angulaire.RightActive = true;
            }

            //Rhomboide
            if (CurrentExam.Exbo_Rhomboide == "G")
            {
                // Worked case: Exbo_Rhomboide "G" sets img_Rhomboide_G1 to Visible,
                // img_Rhomboide_D1 to Hidden and lbl_Rhomboide.LeftActive to true, leaving
                // RightActive unchanged.
                img_Rhomboide_G1.Visibility = Visibility.Visible;
                img_Rhomboide_D1.Visibility = Visibility.Hidden;
                lbl_Rhomboide.LeftActive = true;
            }
            else if (CurrentExam.Exbo_Rhomboide == "D")
            {
                img_Rhomboide_G1.Visibility = Visibility.Hidden;
                img_Rhomboide_D1.Visibility = Visibility.Visible;
                lbl_Rhomboide.RightActive = true;
            }
            else if (CurrentExam.Exbo_Rhomboide == "")
            {
                img_Rhomboide_G1.Visibility = Visibility.Hidden;
                img_Rhomboide_D1.Visibility = Visibility.Hidden;
            }
            else if (CurrentExam.Exbo_Rhomboide == "GD")
            {
                img_Rhomboide_G1.Visibility = Visibility.Visible;
                img_Rhomboide_D1.Visibility = Visibility.Visible;
                lbl_Rhomboide.LeftActive = true;
                lbl_Rhomboide.RightActive = true;
            }

            //Dentele
            if (CurrentExam.Exbo_Dentele == "G")
            {
                // Exbo_Dentele is handled the same way for the img_Dentele pair. Each block reads
                // only its own field, so one muscle's code never affects another muscle's images.
                img_Dentele_G1.Visibility = Visibility.Visible;
                img_Dentele_D1.Visibility = Visibility.Hidden;
                lbl_Dentele.LeftActive = true;
            }
            else if (CurrentExam.Exbo_Dentele == "D")
            {
                img_Dentele_G1.Visibility = Visibility.Hidden;
                img_Dentele_D1.Visibility = Visibility.Visible;
                lbl_Dentele.RightActive = true;
            }
            else if (CurrentExam.Exbo_Dentele == "")
            {
                img_Dentele_G1.Visibility = Visibility.Hidden;
                img_Dentele_D1.Visibility = Visibility.Hidden;
            }
            else if (CurrentExam.Exbo_Dentele == "GD")
            {
                img_Dentele_G1.Visibility = Visibility.Visible;
                img_Dentele_D1.Visibility = Visibility.Visible;
                lbl_Dentele.LeftActive = true;
                lbl_Dentele.RightActive = true;
            }

            //Dorsal
            if (CurrentExam.Exbo_Dorsal == "G")
            {
                // Each block reads its property from CurrentExam again for every comparison, up to
                // four times here; the value is only compared, never stored.
                img_Dorsal_G1.Visibility = Visibility.Visible;
                img_Dorsal_D1.Visibility = Visibility.Hidden;
                lbl_Dorsal.LeftActive = true;
            }
            else if (CurrentExam.Exbo_Dorsal == "D")
            {
                img_Dorsal_G1.Visibility = Visibility.Hidden;
                img_Dorsal_D1.Visibility = Visibility.Visible;
                lbl_Dorsal.RightActive = true;
            }
            else if (CurrentExam.Exbo_Dorsal == "")
            {
                img_Dorsal_G1.Visibility = Visibility.Hidden;
                img_Dorsal_D1.Visibility = Visibility.Hidden;
            }
            else if (CurrentExam.Exbo_Dorsal == "GD")
            {
                img_Dorsal_G1.Visibility = Visibility.Visible;
                img_Dorsal_D1.Visibility = Visibility.Visible;
                lbl_Dorsal.LeftActive = true;
                lbl_Dorsal.RightActive = true;
            }

            //Gouttriere
            if (CurrentExam.Exbo_Gouttier == "G")
            {
                // img_Gouttier_G1/D1 and lbl_Gouttier follow the same four cases, keyed on
                // Exbo_Gouttier.
                img_Gouttier_G1.Visibility = Visibility.Visible;
                img_Gouttier_D1.Visibility = Visibility.Hidden;
                lbl_Gouttier.LeftActive = true;
            }
            else if (CurrentExam.Exbo_Gouttier == "D")
            {
                img_Gouttier_G1.Visibility = Visibility.Hidden;
                img_Gouttier_D1.Visibility = Visibility.Visible;
                lbl_Gouttier.RightActive = true;
            }
            else if (CurrentExam.Exbo_Gouttier == "")
            {
                img_Gouttier_G1.Visibility = Visibility.Hidden;
                img_Gouttier_D1.Visibility = Visibility.Hidden;
            }
            else if (CurrentExam.Exbo_Gouttier == "GD")
            {
                img_Gouttier_G1.Visibility = Visibility.Visible;
                img_Gouttier_D1.Visibility = Visibility.Visible;
                lbl_Gouttier.LeftActive = true;
                lbl_Gouttier.RightActive = true;
            }

            //Lombe
            if (CurrentExam.Exbo_Lombe == "G")
            {
                // For Exbo_Lombe "GD", a single branch makes both img_Lombe images visible and
                // raises both flags on lbl_Lombe.
                img_Lombe_G1.Visibility = Visibility.Visible;
                img_Lombe_D1.Visibility = Visibility.Hidden;
                lbl_Lombe.LeftActive = true;
            }
            else if (CurrentExam.Exbo_Lombe == "D")
            {
                img_Lombe_G1.Visibility = Visibility.Hidden;
                img_Lombe_D1.Visibility = Visibility.Visible;
                lbl_Lombe.RightActive = true;
            }
            else if (CurrentExam.Exbo_Lombe == "")
            {
                img_Lombe_G1.Visibility = Visibility.Hidden;
                img_Lombe_D1.Visibility = Visibility.Hidden;
            }
            else if (CurrentExam.Exbo_Lombe == "GD")
            {
                img_Lombe_G1.Visibility = Visibility.Visible;
                img_Lombe_D1.Visibility = Visibility.Visible;
                lbl_Lombe.LeftActive = true;
                lbl_Lombe.RightActive = true;
            }

            //Piriforme
            if (CurrentExam.Exbo_Piriforme == "G")
            {
                // Exbo_Piriforme uses the same pattern. Because each single-side branch also sets
                // the other image, "D" hides img_Piriforme_G1 even if an earlier call had shown
                // it.
                img_Piriforme_G1.Visibility = Visibility.Visible;
                img_Piriforme_D1.Visibility = Visibility.Hidden;
                lbl_Piriforme.LeftActive = true;
            }
            else if (CurrentExam.Exbo_Piriforme == "D")
            {
                img_Piriforme_G1.Visibility = Visibility.Hidden;
                img_Piriforme_D1.Visibility = Visibility.Visible;
                lbl_Piriforme.RightActive = true;
            }
            else if (CurrentExam.Exbo_Piriforme == "")
            {
                img_Piriforme_G1.Visibility = Visibility.Hidden;
                img_Piriforme_D1.Visibility = Visibility.Hidden;
            }
            else if (CurrentExam.Exbo_Piriforme == "GD")
            {
                img_Piriforme_G1.Visibility = Visibility.Visible;
                img_Piriforme_D1.Visibility = Visibility.Visible;
                lbl_Piriforme.LeftActive = true;
                lbl_Piriforme.RightActive = true;
            }

            //Gluteal
            if (CurrentExam.Exbo_Gluteal == "G")
            {
                // Exbo_Gluteal "D" leaves only img_Gluteal_D1 visible and sets
                // lbl_Gluteal.RightActive; lbl_Gluteal.LeftActive is left as it was.
                img_Gluteal_G1.Visibility = Visibility.Visible;
                img_Gluteal_D1.Visibility = Visibility.Hidden;
                lbl_Gluteal.LeftActive = true;
            }
            else if (CurrentExam.Exbo_Gluteal == "D")
            {
                img_Gluteal_G1.Visibility = Visibility.Hidden;
                img_Gluteal_D1.Visibility = Visibility.Visible;
                lbl_Gluteal.RightActive = true;
            }
            else if (CurrentExam.Exbo_Gluteal == "")
            {
                img_Gluteal_G1.Visibility = Visibility.Hidden;
                img_Gluteal_D1.Visibility = Visibility.Hidden;
            }
            else if (CurrentExam.Exbo_Gluteal == "GD")
            {
                img_Gluteal_G1.Visibility = Visibility.Visible;
                img_Gluteal_D1.Visibility = Visibility.Visible;
                lbl_Gluteal.LeftActive = true;
                lbl_Gluteal.RightActive = true;
            }

            //SemiTendieux
            if (CurrentExam.Exbo_Semitendieux == "G")
            {
                // The images and label use SemiTendieux while the field is Exbo_Semitendieux. The
                // casing differs, but the block still pairs that one field with its own image pair
                // and label.
                img_SemiTendieux_G1.Visibility = Visibility.Visible;
                img_SemiTendieux_D1.Visibility = Visibility.Hidden;
                lbl_SemiTendieux.LeftActive = true;
            }
            else if (CurrentExam.Exbo_Semitendieux == "D")
            {
                img_SemiTendieux_G1.Visibility = Visibility.Hidden;
                img_SemiTendieux_D1.Visibility = Visibility.Visible;
                lbl_SemiTendieux.RightActive = true;
            }
            else if (CurrentExam.Exbo_Semitendieux == "")
            {
                img_SemiTendieux_G1.Visibility = Visibility.Hidden;
                img_SemiTendieux_D1.Visibility = Visibility.Hidden;
            }
            else if (CurrentExam.Exbo_Semitendieux == "GD")
            {
                img_SemiTendieux_G1.Visibility = Visibility.Visible;
                img_SemiTendieux_D1.Visibility = Visibility.Visible;
                lbl_SemiTendieux.LeftActive = true;
                lbl_SemiTendieux.RightActive = true;
            }

            //BicepsFemoral
            if (CurrentExam.Exbo_Bicepsfemoral == "G")
            {
                // Exbo_Bicepsfemoral drives img_BicepsFemoral_G1/D1 and lbl_BicepsFemoral through
                // the same four cases.
                img_BicepsFemoral_G1.Visibility = Visibility.Visible;
                img_BicepsFemoral_D1.Visibility = Visibility.Hidden;
                lbl_BicepsFemoral.LeftActive = true;
            }
            else if (CurrentExam.Exbo_Bicepsfemoral == "D")
            {
                img_BicepsFemoral_G1.Visibility = Visibility.Hidden;
                img_BicepsFemoral_D1.Visibility = Visibility.Visible;
                lbl_BicepsFemoral.RightActive = true;
            }
            else if (CurrentExam.Exbo_Bicepsfemoral == "")
            {
                img_BicepsFemoral_G1.Visibility = Visibility.Hidden;
                img_BicepsFemoral_D1.Visibility = Visibility.Hidden;
            }
            else if (CurrentExam.Exbo_Bicepsfemoral == "GD")
            {
                img_BicepsFemoral_G1.Visibility = Visibility.Visible;
                img_BicepsFemoral_D1.Visibility = Visibility.Visible;
                lbl_BicepsFemoral.LeftActive = true;
                lbl_BicepsFemoral.RightActive = true;
            }

            //Tenseurfl
            if (CurrentExam.Exbo_Tenseurfl == "G")
            {
                // Exbo_Tenseurfl "" hides both img_TenseurFL images; any other unmatched text
                // keeps them as they were.
                img_TenseurFL_G1.Visibility = Visibility.Visible;
                img_TenseurFL_D1.Visibility = Visibility.Hidden;
                lbl_TenseurFL.LeftActive = true;
            }
            else if (CurrentExam.Exbo_Tenseurfl == "D")
            {
                img_TenseurFL_G1.Visibility = Visibility.Hidden;
                img_TenseurFL_D1.Visibility = Visibility.Visible;
                lbl_TenseurFL.RightActive = true;
            }
            else if (CurrentExam.Exbo_Tenseurfl == "")
            {
                img_TenseurFL_G1.Visibility = Visibility.Hidden;
                img_TenseurFL_D1.Visibility = Visibility.Hidden;
            }
            else if (CurrentExam.Exbo_Tenseurfl == "GD")
            {
                img_TenseurFL_G1.Visibility = Visibility.Visible;
                img_TenseurFL_D1.Visibility = Visibility.Visible;
                lbl_TenseurFL.LeftActive = true;
                lbl_TenseurFL.RightActive = true;
            }

            //Poplite
            if (CurrentExam.Exbo_Poplite == "G")
            {
                // Exbo_Poplite "GD" shows both img_Poplite images and raises both lbl_Poplite
                // flags, and "G" shows only img_Poplite_G1.
                img_Poplite_G1.Visibility = Visibility.Visible;
                img_Poplite_D1.Visibility = Visibility.Hidden;
                lbl_Poplite.LeftActive = true;
            }
            else if (CurrentExam.Exbo_Poplite == "D")
            {
                img_Poplite_G1.Visibility = Visibility.Hidden;
                img_Poplite_D1.Visibility = Visibility.Visible;
                lbl_Poplite.RightActive = true;
            }
            else if (CurrentExam.Exbo_Poplite == "")
            {
                img_Poplite_G1.Visibility = Visibility.Hidden;
                img_Poplite_D1.Visibility = Visibility.Hidden;
            }
            else if (CurrentExam.Exbo_Poplite == "GD")
            {
                img_Poplite_G1.Visibility = Visibility.Visible;
                img_Poplite_D1.Visibility = Visibility.Visible;
                lbl_Poplite.LeftActive = true;
                lbl_Poplite.RightActive = true;
            }

            //Gastroclateral
            if (CurrentExam.Exbo_Gastroclateral == "G")
            {
                // img_GastrocLateral_G1/D1 and lbl_GastrocLateral follow Exbo_Gastroclateral with
                // the four-case pattern.
                img_GastrocLateral_G1.Visibility = Visibility.Visible;
                img_GastrocLateral_D1.Visibility = Visibility.Hidden;
                lbl_GastrocLateral.LeftActive = true;
            }
            else if (CurrentExam.Exbo_Gastroclateral == "D")
            {
                img_GastrocLateral_G1.Visibility = Visibility.Hidden;
                img_GastrocLateral_D1.Visibility = Visibility.Visible;
                lbl_GastrocLateral.RightActive = true;
            }
            else if (CurrentExam.Exbo_Gastroclateral == "")
            {
                img_GastrocLateral_G1.Visibility = Visibility.Hidden;
                img_GastrocLateral_D1.Visibility = Visibility.Hidden;
            }
            else if (CurrentExam.Exbo_Gastroclateral == "GD")
            {
                img_GastrocLateral_G1.Visibility = Visibility.Visible;
                img_GastrocLateral_D1.Visibility = Visibility.Visible;
                lbl_GastrocLateral.LeftActive = true;
                lbl_GastrocLateral.RightActive = true;
            }

            //GastrocMedial
            if (CurrentExam.Exbo_Gastrocmedial == "G")
            {
                // The medial block is independent of the lateral one above, so Exbo_Gastroclateral
                // "G" and Exbo_Gastrocmedial "D" can show one image from each pair at the same
                // time.
                img_GastrocMedial_G1.Visibility = Visibility.Visible;
                img_GastrocMedial_D1.Visibility = Visibility.Hidden;
                lbl_GastrocMedial.LeftActive = true;
            }
            else if (CurrentExam.Exbo_Gastrocmedial == "D")
            {
                img_GastrocMedial_G1.Visibility = Visibility.Hidden;
                img_GastrocMedial_D1.Visibility = Visibility.Visible;
                lbl_GastrocMedial.RightActive = true;
            }
            else if (CurrentExam.Exbo_Gastrocmedial == "")
            {
                img_GastrocMedial_G1.Visibility = Visibility.Hidden;
                img_GastrocMedial_D1.Visibility = Visibility.Hidden;
            }
            else if (CurrentExam.Exbo_Gastrocmedial == "GD")
            {
                img_GastrocMedial_G1.Visibility = Visibility.Visible;
                img_GastrocMedial_D1.Visibility = Visibility.Visible;
                lbl_GastrocMedial.LeftActive = true;
                lbl_GastrocMedial.RightActive = true;
            }

            //TendonCalceneen
            if (CurrentExam.Exbo_Tendoncalceneen == "G")
            {
                // Exbo_Tendoncalceneen "G" leaves only img_TendonCalceneen_G1 visible and raises
                // lbl_TendonCalceneen.LeftActive.
                img_TendonCalceneen_G1.Visibility = Visibility.Visible;
                img_TendonCalceneen_D1.Visibility = Visibility.Hidden;
                lbl_TendonCalceneen.LeftActive = true;
            }
            else if (CurrentExam.Exbo_Tendoncalceneen == "D")
            {
                img_TendonCalceneen_G1.Visibility = Visibility.Hidden;
                img_TendonCalceneen_D1.Visibility = Visibility.Visible;
                lbl_TendonCalceneen.RightActive = true;
            }
            else if (CurrentExam.Exbo_Tendoncalceneen == "")
            {
                img_TendonCalceneen_G1.Visibility = Visibility.Hidden;
                img_TendonCalceneen_D1.Visibility = Visibility.Hidden;
            }
            else if (CurrentExam.Exbo_Tendoncalceneen == "GD")
            {
                img_TendonCalceneen_G1.Visibility = Visibility.Visible;
                img_TendonCalceneen_D1.Visibility = Visibility.Visible;
                lbl_TendonCalceneen.LeftActive = true;
                lbl_TendonCalceneen.RightActive = true;
            }

            //TibialPosterieur
            if (CurrentExam.Exbo_Tibialposterieur == "G")
            {
                // img_TibialPosterieur_G1/D1 and lbl_TibialPosterieur follow Exbo_Tibialposterieur
                // with the same four cases.
                img_TibialPosterieur_G1.Visibility = Visibility.Visible;
                img_TibialPosterieur_D1.Visibility = Visibility.Hidden;
                lbl_TibialPosterieur.LeftActive = true;
            }
            else if (CurrentExam.Exbo_Tibialposterieur == "D")
            {
                img_TibialPosterieur_G1.Visibility = Visibility.Hidden;
                img_TibialPosterieur_D1.Visibility = Visibility.Visible;
                lbl_TibialPosterieur.RightActive = true;
            }
            else if (CurrentExam.Exbo_Tibialposterieur == "")
            {
                img_TibialPosterieur_G1.Visibility = Visibility.Hidden;
                img_TibialPosterieur_D1.Visibility = Visibility.Hidden;
            }
            else if (CurrentExam.Exbo_Tibialposterieur == "GD")
            {
                img_TibialPosterieur_G1.Visibility = Visibility.Visible;
                img_TibialPosterieur_D1.Visibility = Visibility.Visible;
                lbl_TibialPosterieur.LeftActive = true;
                lbl_TibialPosterieur.RightActive = true;
            }

            //LongFlechisseur
            if (CurrentExam.Exbo_Longflechisseur == "G")
            {
                // Exbo_Longflechisseur "D" hides img_LongFlechisseur_G1 and shows
                // img_LongFlechisseur_D1, raising only the right flag.
                img_LongFlechisseur_G1.Visibility = Visibility.Visible;
                img_LongFlechisseur_D1.Visibility = Visibility.Hidden;
                lbl_LongFlechisseur.LeftActive = true;
            }
            else if (CurrentExam.Exbo_Longflechisseur == "D")
            {
                img_LongFlechisseur_G1.Visibility = Visibility.Hidden;
                img_LongFlechisseur_D1.Visibility = Visibility.Visible;
                lbl_LongFlechisseur.RightActive = true;
            }
            else if (CurrentExam.Exbo_Longflechisseur == "")
            {
                img_LongFlechisseur_G1.Visibility = Visibility.Hidden;
                img_LongFlechisseur_D1.Visibility = Visibility.Hidden;
            }
            else if (CurrentExam.Exbo_Longflechisseur == "GD")
            {
                img_LongFlechisseur_G1.Visibility = Visibility.Visible;
                img_LongFlechisseur_D1.Visibility = Visibility.Visible;
                lbl_LongFlechisseur.LeftActive = true;
                lbl_LongFlechisseur.RightActive = true;
            }

            //Aponevrose
            if (CurrentExam.Exbo_Aponevrose == "G")
            {
                // Exbo_Aponevrose drives the img_Aponevrose pair and lbl_Aponevrose; a null field
                // skips all four tests.
                img_Aponevrose_G1.Visibility = Visibility.Visible;
                img_Aponevrose_D1.Visibility = Visibility.Hidden;
                lbl_Aponevrose.LeftActive = true;
            }
            else if (CurrentExam.Exbo_Aponevrose == "D")
            {
                img_Aponevrose_G1.Visibility = Visibility.Hidden;
                img_Aponevrose_D1.Visibility = Visibility.Visible;
                lbl_Aponevrose.RightActive = true;
            }
            else if (CurrentExam.Exbo_Aponevrose == "")
            {
                img_Aponevrose_G1.Visibility = Visibility.Hidden;
                img_Aponevrose_D1.Visibility = Visibility.Hidden;
            }
            else if (CurrentExam.Exbo_Aponevrose == "GD")
            {
                img_Aponevrose_G1.Visibility = Visibility.Visible;
                img_Aponevrose_D1.Visibility = Visibility.Visible;
                lbl_Aponevrose.LeftActive = true;
                lbl_Aponevrose.RightActive = true;
            }

            //Fibulaire
            if (CurrentExam.Exbo_Fibulaire == "G")
            {
                // Exbo_Fibulaire "" hides both img_Fibulaire images without touching
                // lbl_Fibulaire.
                img_Fibulaire_G1.Visibility = Visibility.Visible;
                img_Fibulaire_D1.Visibility = Visibility.Hidden;
                lbl_Fibulaire.LeftActive = true;
            }
            else if (CurrentExam.Exbo_Fibulaire == "D")
            {
                img_Fibulaire_G1.Visibility = Visibility.Hidden;
                img_Fibulaire_D1.Visibility = Visibility.Visible;
                lbl_Fibulaire.RightActive = true;
            }
            else if (CurrentExam.Exbo_Fibulaire == "")
            {
                img_Fibulaire_G1.Visibility = Visibility.Hidden;
                img_Fibulaire_D1.Visibility = Visibility.Hidden;
            }
            else if (CurrentExam.Exbo_Fibulaire == "GD")
            {
                img_Fibulaire_G1.Visibility = Visibility.Visible;
                img_Fibulaire_D1.Visibility = Visibility.Visible;
                lbl_Fibulaire.LeftActive = true;
                lbl_Fibulaire.RightActive = true;
            }

            //AbducteurHallux
            if (CurrentExam.Exbo_Abducteurhallux == "G")
            {
                // Exbo_Abducteurhallux "GD" shows both img_AbducteurHallux images and raises both
                // flags on lbl_AbducteurHallux.
                img_AbducteurHallux_G1.Visibility = Visibility.Visible;
                img_AbducteurHallux_D1.Visibility = Visibility.Hidden;
                lbl_AbducteurHallux.LeftActive = true;
            }
            else if (CurrentExam.Exbo_Abducteurhallux == "D")
            {
                img_AbducteurHallux_G1.Visibility = Visibility.Hidden;
                img_AbducteurHallux_D1.Visibility = Visibility.Visible;
                lbl_AbducteurHallux.RightActive = true;
            }
            else if (CurrentExam.Exbo_Abducteurhallux == "")
            {
                img_AbducteurHallux_G1.Visibility = Visibility.Hidden;
                img_AbducteurHallux_D1.Visibility = Visibility.Hidden;
            }
            else if (CurrentExam.Exbo_Abducteurhallux == "GD")
            {
                img_AbducteurHallux_G1.Visibility = Visibility.Visible;
                img_AbducteurHallux_D1.Visibility = Visibility.Visible;
                lbl_AbducteurHallux.LeftActive = true;
                lbl_AbducteurHallux.RightActive = true;
            }

            //AbductorV
            if (CurrentExam.Exbo_Abductorv == "G")
            {
                // img_AbductorV_G1/D1 and lbl_AbductorV follow Exbo_Abductorv; a code such as "gd"
                // in lower case matches nothing.
                img_AbductorV_G1.Visibility = Visibility.Visible;
                img_AbductorV_D1.Visibility = Visibility.Hidden;
                lbl_AbductorV.LeftActive = true;
            }
            else if (CurrentExam.Exbo_Abductorv == "D")
            {
                img_AbductorV_G1.Visibility = Visibility.Hidden;
                img_AbductorV_D1.Visibility = Visibility.Visible;
                lbl_AbductorV.RightActive = true;
            }
            else if (CurrentExam.Exbo_Abductorv == "")
            {
                img_AbductorV_G1.Visibility = Visibility.Hidden;
                img_AbductorV_D1.Visibility = Visibility.Hidden;
            }
            else if (CurrentExam.Exbo_Abductorv == "GD")
            {
                img_AbductorV_G1.Visibility = Visibility.Visible;
                img_AbductorV_D1.Visibility = Visibility.Visible;
                lbl_AbductorV.LeftActive = true;
                lbl_AbductorV.RightActive = true;
            }

            //FlechisseurOrteil
            if (CurrentExam.Exbo_Flechisseurorteil == "G")
            {
                // This is the last block. When the method returns, every area whose code matched
                // has been set, and every area whose code was unmatched or null still shows the
                // state it had before the call.
                img_FlechisseurOrteil_G1.Visibility = Visibility.Visible;
                img_FlechisseurOrteil_D1.Visibility = Visibility.Hidden;
                lbl_FlechisseurOrteil.LeftActive = true;
            }
            else if (CurrentExam.Exbo_Flechisseurorteil == "D")
            {
                img_FlechisseurOrteil_G1.Visibility = Visibility.Hidden;
                img_FlechisseurOrteil_D1.Visibility = Visibility.Visible;
                lbl_FlechisseurOrteil.RightActive = true;
            }
            else if (CurrentExam.Exbo_Flechisseurorteil == "")
            {
                img_FlechisseurOrteil_G1.Visibility = Visibility.Hidden;
                img_FlechisseurOrteil_D1.Visibility = Visibility.Hidden;
            }
            else if (CurrentExam.Exbo_Flechisseurorteil == "GD")
            {
                img_FlechisseurOrteil_G1.Visibility = Visibility.Visible;
                img_FlechisseurOrteil_D1.Visibility = Visibility.Visible;
                lbl_FlechisseurOrteil.LeftActive = true;
                lbl_FlechisseurOrteil.RightActive = true;
            }
        }

    }

}
