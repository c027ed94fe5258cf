/*
 * Records the face-exam findings in a partial WPF user control. Each left/right click handler
 * toggles one finding on the shared CurrentExam record, switches the body-diagram images to match,
 * and then calls UpdateAndSaveScreen. A finding is stored as a string in which "G" marks the left
 * side, "D" marks the right side, and an empty or null value means no finding. The knee findings
 * Exbo_Genuvarrum and Exbo_Genuvalgum hold both sides and an optional "+" grade in one string,
 * such as "G+D". UpdateAndSaveScreen is the shared tail: it stamps and persists the record, forces
 * a layout pass, captures Layoutroot to ExamPath and notifies the parent. Images and stored values
 * are kept in step by hand, so any branch that sets a value must also set every image of its
 * group.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using P7DataCenter;
using PodosatControls.SecondaryControls.Examinations;
using SelsaLia.CustomClasses;
using PodosatControls;
using PodosatLogManager;

namespace SelsaLia
{
    public partial class FaceExam : UserControl
    {
        /// <summary>
        /// Resets the whole face exam in three steps: the diagram images, then the left/right
        /// controls, then the stored record. The images are reset before the save so the screenshot
        /// taken by UpdateAndSaveScreen shows the neutral diagram.
        /// </summary>
        private void btnReinit_Click(object sender, RoutedEventArgs e)
        {
            // The dialog text is looked up for the current language under the "messages" family.
            // Only a Yes result proceeds; any other answer leaves the images, the controls and the
            // record untouched.
            if (LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "init-exam"), "Cadélio", showConfirmation: true) == MessageBoxResult.Yes)
            {
                // Each leg goes back to its normal image with all four knee-deviation images
                // collapsed. This is the same state GenuvarumLeftChanged and its siblings show for
                // an empty value.
                imgLegNormalRight.Visibility = Visibility.Visible;
                imgGenuvalgumRight.Visibility = Visibility.Collapsed;
                imgGenuvalgumPlusRight.Visibility = Visibility.Collapsed;
                imgGenuvarrumRight.Visibility = Visibility.Collapsed;
                imgGenuvarrumPlusRight.Visibility = Visibility.Collapsed;

                imgLegNormalLeft.Visibility = Visibility.Visible;
                imgGenuvalgumLeft.Visibility = Visibility.Collapsed;
                imgGenuvalgumPlusLeft.Visibility = Visibility.Collapsed;
                imgGenuvarrumLeft.Visibility = Visibility.Collapsed;
                imgGenuvarrumPlusLeft.Visibility = Visibility.Collapsed;

                // The pelvis arrows have no neutral image of their own, so collapsing both arrows
                // is the neutral state, as in the translation handlers.
                imgBassinRightArrow.Visibility = Visibility.Collapsed;
                imgBassinLeftArrow.Visibility = Visibility.Collapsed;

                // The iliac and abdomen images return to the normal abdomen, which is the state
                // the EpineIliaq handlers set when they clear a side.
                imgUpRightMiddle.Visibility = Visibility.Collapsed;
                imgStomacRight.Visibility = Visibility.Collapsed;
                imgStomacNormal.Visibility = Visibility.Visible;

                imgUpLeftMiddle.Visibility = Visibility.Collapsed;
                imgStomacLeft.Visibility = Visibility.Collapsed;
                imgUpLeftMiddle.Visibility = Visibility.Collapsed;

                imgStomacLeft.Visibility = Visibility.Collapsed;
                imgStomacNormal.Visibility = Visibility.Visible;
                imgUpRightMiddle.Visibility = Visibility.Collapsed;
                imgStomacRight.Visibility = Visibility.Collapsed;

                // The scoliotic arrows and the chest images together form the neutral state that
                // the ScolAttitude handlers restore on clear.
                imgScolioticRightArrow.Visibility = Visibility.Collapsed;
                imgScolioticLeftArrow.Visibility = Visibility.Collapsed;
                
                imgChestRight.Visibility = Visibility.Collapsed;
                imgChestLeft.Visibility = Visibility.Collapsed;
                imgChestNormal.Visibility = Visibility.Visible;

                // The shoulder arrows belong to shoulder translation, while imgShoulderLeft,
                // imgShoulderRight and imgShoulderNormal follow the head-height finding, so both
                // groups are reset.
                imgShoulderRightArrow.Visibility = Visibility.Collapsed;
                imgShoulderNormal.Visibility = Visibility.Visible;
                imgShoulderLeftArrow.Visibility = Visibility.Collapsed;

                imgShoulderLeft.Visibility = Visibility.Collapsed;
                imgShoulderRight.Visibility = Visibility.Collapsed;

                // The head returns to its upright image, matching a cleared head-inclination
                // finding.
                imgHeadNormal.Visibility = Visibility.Visible;
                imgHeadRight.Visibility = Visibility.Collapsed;
                imgHeadLeft.Visibility = Visibility.Collapsed;
                
                // The _G1 and _D1 muscle and tendon images are all collapsed, with no neutral
                // image shown in their place.
                img_Sterno_G1.Visibility = Visibility.Collapsed;
                img_Sterno_D1.Visibility = Visibility.Collapsed;

                img_Scalene_G1.Visibility = Visibility.Collapsed;
                img_Scalene_D1.Visibility = Visibility.Collapsed;
                img_Iliopsoa_G1.Visibility = Visibility.Collapsed;
                img_Iliopsoa_D1.Visibility = Visibility.Collapsed;

                img_GMCAdductors_G1.Visibility = Visibility.Collapsed;
                img_GMCAdductors_D1.Visibility = Visibility.Collapsed;
                img_Sartorius_G1.Visibility = Visibility.Collapsed;
                img_Sartorius_D1.Visibility = Visibility.Collapsed;

                img_Sartorius_G1.Visibility = Visibility.Collapsed;
                img_Sartorius_D1.Visibility = Visibility.Collapsed;

                img_Tenser_G1.Visibility = Visibility.Collapsed;
                img_Tenser_D1.Visibility = Visibility.Collapsed;

                img_Quadriceps_G1.Visibility = Visibility.Collapsed;
                img_Quadriceps_D1.Visibility = Visibility.Collapsed;

                img_Gracile_G1.Visibility = Visibility.Collapsed;
                img_Gracile_D1.Visibility = Visibility.Collapsed;

                img_Tendon_G1.Visibility = Visibility.Collapsed;
                img_Tendon_D1.Visibility = Visibility.Collapsed;

                img_Ligament_G1.Visibility = Visibility.Collapsed;
                img_Ligament_D1.Visibility = Visibility.Collapsed;

                img_Patte_G1.Visibility = Visibility.Collapsed;
                img_Patte_D1.Visibility = Visibility.Collapsed;

                img_Tibial_G1.Visibility = Visibility.Collapsed;
                img_Tibial_D1.Visibility = Visibility.Collapsed;

                img_Extensor_G1.Visibility = Visibility.Collapsed;
               img_Extensor_D1.Visibility = Visibility.Collapsed;
                // Each call walks one panel tree and resets every ucLeftRight control in it. This
                // keeps the on-screen selections in line with the blank record that is saved next.
                ResetLeftRightControls(wpSuperior);
                ResetLeftRightControls(wpInferior);
                ResetLeftRightControls(wpMuscleSuperior);
                ResetLeftRightControls(wpMuscleInferior);
                ResetLeftRightControls(wpMuclePlantaire);

                // The fresh record keeps the ID, the appointment ID, the creator and creation date. The update
                // that follows overwrites the same exam record with every finding at its default.
                EX_Body newBody = new EX_Body();
                newBody.Exbo_ID = CurrentExam.Exbo_ID;
                newBody.Exbo_AppointmentID = CurrentExam.Exbo_AppointmentID;
                newBody.Exbo_CreatedBy = CurrentExam.Exbo_CreatedBy;
                newBody.Exbo_CreatedDate = CurrentExam.Exbo_CreatedDate;
                // Replacing the reference means every later handler reads and writes the blank
                // record instead of the previous findings.
                CurrentExam = newBody;

                // Saving writes the blank record over the stored exam and retakes the screenshot
                // with the neutral diagram.
                UpdateAndSaveScreen();
            }
        }

        /// <summary>
        /// Walks a panel's children depth first. A ucLeftRight child is reset and a nested Panel is
        /// searched the same way. Any other child, including a non-Panel container such as a
        /// Border, is skipped together with everything inside it.
        /// </summary>
        private void ResetLeftRightControls(Panel pnl)
        {
            foreach (var child in pnl.Children)
            {
                if (child is ucLeftRight)
                    (child as ucLeftRight).Reset();
                else if (child is Panel)
                    ResetLeftRightControls(child as Panel);
            }
        }

        /// <summary>
        /// Toggles left head inclination. A second left click clears the finding, and a left click
        /// after a right one switches straight to left, because setting a side always collapses the
        /// other side's image.
        /// </summary>
        private void ucLeftRight_LIncTete(object sender)
        {
            if (CurrentExam.Exbo_Headincline == "G")
            {
                imgHeadLeft.Visibility = Visibility.Collapsed;
                imgHeadNormal.Visibility = Visibility.Visible;
                imgHeadRight.Visibility = Visibility.Collapsed;

                // An empty string marks no finding. The toggle test only compares with "G", so
                // null and empty behave the same on the next click.
                CurrentExam.Exbo_Headincline = "";
            }

            else
            {
                CurrentExam.Exbo_Headincline = "G";
                imgHeadNormal.Visibility = Visibility.Collapsed;
                imgHeadRight.Visibility = Visibility.Collapsed;
                imgHeadLeft.Visibility = Visibility.Visible;
                // lbl_IncTete.Reset is called only when a side is being set, never when the
                // finding is cleared.
                lbl_IncTete.Reset();
            }

            // Runs after both branches, so every click is persisted and the screenshot is retaken.
            UpdateAndSaveScreen();
        }
        /// <summary>
        /// Mirror of the left handler, using "D" for the right side and the right head image.
        /// </summary>
        private void ucLeftRight_RIncTete(object sender)
        {
            if (CurrentExam.Exbo_Headincline == "D")
            {
                imgHeadRight.Visibility = Visibility.Collapsed;
                imgHeadNormal.Visibility = Visibility.Visible;
                imgHeadLeft.Visibility = Visibility.Collapsed;

                CurrentExam.Exbo_Headincline = "";
            }
            else
            {
                imgHeadNormal.Visibility = Visibility.Collapsed;
                imgHeadRight.Visibility = Visibility.Visible;
                imgHeadLeft.Visibility = Visibility.Collapsed;
                lbl_IncTete.Reset();
                CurrentExam.Exbo_Headincline = "D";
            }

            UpdateAndSaveScreen();
        }

        /// <summary>
        /// The head-height finding is drawn with the shoulder images imgShoulderLeft,
        /// imgShoulderRight and imgShoulderNormal, not with the head images.
        /// </summary>
        private void ucLeftRight_LHeadHeight(object sender)
        {
            if (CurrentExam.Exbo_Headheight == "G")
            {
                // Clearing hides only the left image. The right image is already collapsed,
                // because setting either side collapses the other.
                imgShoulderLeft.Visibility = Visibility.Collapsed;
                imgShoulderNormal.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Headheight = "";
            }

            else
            {
                imgShoulderNormal.Visibility = Visibility.Collapsed;
                imgShoulderRight.Visibility = Visibility.Collapsed;
                imgShoulderLeft.Visibility = Visibility.Visible;
                lbl_HeadHeight.Reset();
                CurrentExam.Exbo_Headheight = "G";
            }

            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Mirror of the left head-height handler with "D". Setting right collapses the left
        /// shoulder image, so only one side is ever visible.
        /// </summary>
        private void ucLeftRight_RHeadHeight(object sender)
        {
            if (CurrentExam.Exbo_Headheight == "D")
            {
                imgShoulderRight.Visibility = Visibility.Collapsed;
                imgShoulderNormal.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Headheight = "";
            }
            else
            {
                imgShoulderNormal.Visibility = Visibility.Collapsed;
                imgShoulderLeft.Visibility = Visibility.Collapsed;
                imgShoulderRight.Visibility = Visibility.Visible;
                lbl_HeadHeight.Reset();
                CurrentExam.Exbo_Headheight = "D";
            }

            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Shoulder translation has no neutral image. Clearing collapses both arrows, and setting a
        /// side shows its arrow and hides the opposite one.
        /// </summary>
        private void ucLeftRight_LShoulderTranslation(object sender)
        {
            if (CurrentExam.Exbo_Shouldertranslation == "G")
            {
                imgShoulderLeftArrow.Visibility = Visibility.Collapsed;
                imgShoulderRightArrow.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Shouldertranslation = "";
            }
            else
            {
                imgShoulderLeftArrow.Visibility = Visibility.Visible;
                imgShoulderRightArrow.Visibility = Visibility.Collapsed;
                lbl_ShoulderTranslation.Reset();
                CurrentExam.Exbo_Shouldertranslation = "G";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Mirror of the left shoulder-translation handler, using "D" and the right arrow.
        /// </summary>
        private void ucLeftRight_RShoulderTranslation(object sender)
        {
            if (CurrentExam.Exbo_Shouldertranslation == "D")
            {
                imgShoulderRightArrow.Visibility = Visibility.Collapsed;
                imgShoulderLeftArrow.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Shouldertranslation = "";
            }
            else
            {
                imgShoulderRightArrow.Visibility = Visibility.Visible;
                imgShoulderLeftArrow.Visibility = Visibility.Collapsed;
                lbl_ShoulderTranslation.Reset();
                CurrentExam.Exbo_Shouldertranslation = "D";
            }
            UpdateAndSaveScreen();
        }


        /// <summary>
        /// Scoliotic attitude drives two image groups at once, the scoliotic arrow and the chest
        /// image. Both branches therefore set all five images so the arrow and the chest never
        /// disagree.
        /// </summary>
        private void ucLeftRight_LScolAttitude(object sender)
        {
            if (CurrentExam.Exbo_Scolattitude == "G")
            {
                imgScolioticLeftArrow.Visibility = Visibility.Collapsed;
                imgScolioticRightArrow.Visibility = Visibility.Collapsed;
                imgChestLeft.Visibility = Visibility.Collapsed;
                imgChestRight.Visibility = Visibility.Collapsed;
                imgChestNormal.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Scolattitude = "";
            }

            else
            {
                imgScolioticLeftArrow.Visibility = Visibility.Visible;
                imgScolioticRightArrow.Visibility = Visibility.Collapsed;
                imgChestLeft.Visibility = Visibility.Visible;
                imgChestRight.Visibility = Visibility.Collapsed;
                imgChestNormal.Visibility = Visibility.Collapsed;
                lbl_ScolAttitude.Reset();
                CurrentExam.Exbo_Scolattitude = "G";
            }
            UpdateAndSaveScreen();

        }
        /// <summary>
        /// Mirror of the left scoliotic handler: "D" shows the right arrow with the right chest
        /// image and hides the normal chest.
        /// </summary>
        private void ucLeftRight_RScolAttitude(object sender)
        {
            if (CurrentExam.Exbo_Scolattitude == "D")
            {
                imgScolioticRightArrow.Visibility = Visibility.Collapsed;
                imgScolioticLeftArrow.Visibility = Visibility.Collapsed;
                imgChestRight.Visibility = Visibility.Collapsed;
                imgChestLeft.Visibility = Visibility.Collapsed;
                imgChestNormal.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Scolattitude = "";
            }
            else
            {
                imgScolioticRightArrow.Visibility = Visibility.Visible;
                imgScolioticLeftArrow.Visibility = Visibility.Collapsed;
                imgChestRight.Visibility = Visibility.Visible;
                imgChestLeft.Visibility = Visibility.Collapsed;
                imgChestNormal.Visibility = Visibility.Collapsed;
                lbl_ScolAttitude.Reset();
                CurrentExam.Exbo_Scolattitude = "D";
            }
            UpdateAndSaveScreen();
        }


        /// <summary>
        /// The left iliac-spine finding shows imgUpLeftMiddle and imgStomacLeft together and hides
        /// the normal abdomen. Clearing sets all five images, so no right-side image is left
        /// visible.
        /// </summary>
        private void ucLeftRight_LEpineIliaq(object sender)
        {
            if (CurrentExam.Exbo_EpineiliaqFace == "G")
            {
                imgUpLeftMiddle.Visibility = Visibility.Collapsed;
                imgStomacLeft.Visibility = Visibility.Collapsed;
                imgUpRightMiddle.Visibility = Visibility.Collapsed;
                imgStomacRight.Visibility = Visibility.Collapsed;
                imgStomacNormal.Visibility = Visibility.Visible;
                CurrentExam.Exbo_EpineiliaqFace = "";
            }

            else
            {
                imgUpLeftMiddle.Visibility = Visibility.Visible;
                imgStomacLeft.Visibility = Visibility.Visible;
                imgStomacNormal.Visibility = Visibility.Collapsed;
                imgUpRightMiddle.Visibility = Visibility.Collapsed;
                imgStomacRight.Visibility = Visibility.Collapsed;
                lbl_EpineIliaqFace.Reset();
                CurrentExam.Exbo_EpineiliaqFace = "G";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Order matters here. The record is stamped and written first. Then focus is cleared and
        /// layout is forced, so the visibility changes made by the caller are rendered before
        /// Layoutroot is captured. A capture taken earlier would still show the previous diagram.
        /// </summary>
        private void UpdateAndSaveScreen()
        {
            // Each save records the current practitioner and the local time as the last update.
            CurrentExam.Exbo_UpdatedBy = Tools.CurrentPrat.Prac_ID;
            CurrentExam.Exbo_UpdatedDate = System.DateTime.Now;
            PodosatDataProvider.UpdateBodyExamen(CurrentExam);

            // Clearing keyboard focus means no control is captured in its focused state.
            Keyboard.ClearFocus();
            InvalidateMeasure();
            // UpdateLayout runs the pending measure and arrange passes at once. Newly shown and
            // collapsed images then have their final size and place when the screen is saved.
            UpdateLayout();
            // An explicit Width or Height is used only when it is a positive number. An unset size
            // is NaN, which fails the > 0 test, so the rendered ActualWidth or ActualHeight is
            // used instead.
            ExamCore.SaveScreen(Layoutroot, ExamPath, Layoutroot.Width > 0 ? Layoutroot.Width : Layoutroot.ActualWidth, Layoutroot.Height > 0 ? Layoutroot.Height : Layoutroot.ActualHeight, "");
            // The parent is told the face exam is done after every save, not only the first one.
            MyParent.ExamDone(PodosatDataProvider.ExamType.Face);
            // The consultation is locked for the current practitioner and appointment only when
            // lockedBy is null or empty. If lockedBy already holds a value, no lock call is made.
            if (string.IsNullOrEmpty(lockedBy))
                PodosatDataProvider.LockConsultation(Tools.CurrentPrat.Prac_ID, Tools.CurrentAppointment.Appo_ID);
        }



        /// <summary>
        /// Mirror of the left iliac handler. Setting "D" shows imgUpRightMiddle with imgStomacRight
        /// and hides the left pair and the normal abdomen.
        /// </summary>
        private void ucLeftRight_REpineIliaq(object sender)
        {
            if (CurrentExam.Exbo_EpineiliaqFace == "D")
            {
                imgUpRightMiddle.Visibility = Visibility.Collapsed;
                imgStomacRight.Visibility = Visibility.Collapsed;
                imgStomacNormal.Visibility = Visibility.Visible;
                imgUpLeftMiddle.Visibility = Visibility.Collapsed;
                imgStomacLeft.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_EpineiliaqFace = "";
            }
            else
            {
                imgUpRightMiddle.Visibility = Visibility.Visible;
                imgStomacRight.Visibility = Visibility.Visible;
                imgStomacNormal.Visibility = Visibility.Collapsed;
                imgUpLeftMiddle.Visibility = Visibility.Collapsed;
                imgStomacLeft.Visibility = Visibility.Collapsed;
                lbl_EpineIliaqFace.Reset();
                CurrentExam.Exbo_EpineiliaqFace = "D";
            }
            UpdateAndSaveScreen();
        }



        /// <summary>
        /// Uses the same two-arrow toggle as shoulder translation, applied to the pelvis arrows.
        /// </summary>
        private void ucLeftRight_LBassinTranslation(object sender)
        {
            if (CurrentExam.Exbo_Bassintranslation == "G")
            {
                imgBassinLeftArrow.Visibility = Visibility.Collapsed;
                imgBassinRightArrow.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Bassintranslation = "";
            }
            else
            {
                imgBassinLeftArrow.Visibility = Visibility.Visible;
                imgBassinRightArrow.Visibility = Visibility.Collapsed;
                lbl_BassinTranslation.Reset();
                CurrentExam.Exbo_Bassintranslation = "G";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Mirror of the left pelvis handler, using "D" and the right arrow.
        /// </summary>
        private void ucLeftRight_RBassinTranslation(object sender)
        {
            if (CurrentExam.Exbo_Bassintranslation == "D")
            {
                imgBassinRightArrow.Visibility = Visibility.Collapsed;
                imgBassinLeftArrow.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Bassintranslation = "";
            }
            else
            {
                imgBassinRightArrow.Visibility = Visibility.Visible;
                imgBassinLeftArrow.Visibility = Visibility.Collapsed;
                lbl_BassinTranslation.Reset();
                CurrentExam.Exbo_Bassintranslation = "D";
            }
            UpdateAndSaveScreen();
        }

        #region Leg translations
        /// <summary>
        /// Maps the combined varum string to the left-leg images by reading only its left part. No
        /// G gives the normal leg, "G" gives the varum image, and "G+" gives the stronger one. For
        /// example, "GD+" has a plain G on the left, so imgGenuvarrumLeft is shown whatever the
        /// right part holds.
        /// </summary>
        private void GenuvarumLeftChanged(string value)
        {
            // Null, empty and right-only values all mean the left knee is drawn normal.
            if (string.IsNullOrEmpty(value) || value == "D" || value == "D+")
            {
                imgLegNormalLeft.Visibility = Visibility.Visible;
                imgGenuvarrumLeft.Visibility = Visibility.Collapsed;
                imgGenuvarrumPlusLeft.Visibility = Visibility.Collapsed;
                imgGenuvalgumLeft.Visibility = Visibility.Collapsed;
                imgGenuvalgumPlusLeft.Visibility = Visibility.Collapsed;
            }
            else if (value == "G" || value == "GD" || value == "GD+")
            {
                imgGenuvarrumLeft.Visibility = Visibility.Visible;
                imgLegNormalLeft.Visibility = Visibility.Collapsed;
                imgGenuvarrumPlusLeft.Visibility = Visibility.Collapsed;
                imgGenuvalgumLeft.Visibility = Visibility.Collapsed;
                imgGenuvalgumPlusLeft.Visibility = Visibility.Collapsed;
            }
            else if (value == "G+" || value == "G+D" || value == "G+D+")
            {
                // A string outside the nine listed combinations matches no branch and leaves the
                // current images unchanged.
                imgGenuvarrumPlusLeft.Visibility = Visibility.Visible;
                imgGenuvarrumLeft.Visibility = Visibility.Collapsed;
                imgLegNormalLeft.Visibility = Visibility.Collapsed;
                imgGenuvalgumLeft.Visibility = Visibility.Collapsed;
                imgGenuvalgumPlusLeft.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Right-side counterpart that reads only the D part. "G+D" shows imgGenuvarrumRight, and
        /// "G+" alone shows the normal right leg.
        /// </summary>
        private void GenuvarumRightChanged(string value)
        {
            if (string.IsNullOrEmpty(value) || value == "G" || value == "G+")
            {
                imgLegNormalRight.Visibility = Visibility.Visible;
                imgGenuvarrumRight.Visibility = Visibility.Collapsed;
                imgGenuvarrumPlusRight.Visibility = Visibility.Collapsed;
                imgGenuvalgumRight.Visibility = Visibility.Collapsed;
                imgGenuvalgumPlusRight.Visibility = Visibility.Collapsed;
            }
            else if (value == "D" || value == "GD" || value == "G+D")
            {
                imgGenuvarrumRight.Visibility = Visibility.Visible;
                imgLegNormalRight.Visibility = Visibility.Collapsed;
                imgGenuvarrumPlusRight.Visibility = Visibility.Collapsed;
                imgGenuvalgumRight.Visibility = Visibility.Collapsed;
                imgGenuvalgumPlusRight.Visibility = Visibility.Collapsed;
            }
            else if (value == "D+" || value == "GD+" || value == "G+D+")
            {
                imgGenuvarrumPlusRight.Visibility = Visibility.Visible;
                imgGenuvarrumRight.Visibility = Visibility.Collapsed;
                imgLegNormalRight.Visibility = Visibility.Collapsed;
                imgGenuvalgumRight.Visibility = Visibility.Collapsed;
                imgGenuvalgumPlusRight.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Reads the left part the same way and sets the same five left-leg images as
        /// GenuvarumLeftChanged. Whichever of the two runs last decides what the left leg shows.
        /// </summary>
        private void GenuvalgumLeftChanged(string value)
        {
            if (string.IsNullOrEmpty(value) || value == "D" || value == "D+")
            {
                imgLegNormalLeft.Visibility = Visibility.Visible;
                imgGenuvarrumLeft.Visibility = Visibility.Collapsed;
                imgGenuvarrumPlusLeft.Visibility = Visibility.Collapsed;
                imgGenuvalgumLeft.Visibility = Visibility.Collapsed;
                imgGenuvalgumPlusLeft.Visibility = Visibility.Collapsed;
            }
            else if (value == "G" || value == "GD" || value == "GD+")
            {
                imgGenuvalgumLeft.Visibility = Visibility.Visible;
                imgLegNormalLeft.Visibility = Visibility.Collapsed;
                imgGenuvarrumPlusLeft.Visibility = Visibility.Collapsed;
                imgGenuvarrumLeft.Visibility = Visibility.Collapsed;
                imgGenuvalgumPlusLeft.Visibility = Visibility.Collapsed;
            }
            else if (value == "G+" || value == "G+D" || value == "G+D+")
            {
                imgGenuvalgumPlusLeft.Visibility = Visibility.Visible;
                imgGenuvarrumLeft.Visibility = Visibility.Collapsed;
                imgLegNormalLeft.Visibility = Visibility.Collapsed;
                imgGenuvarrumPlusLeft.Visibility = Visibility.Collapsed;
                imgGenuvalgumLeft.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Right-side counterpart for valgum. "D" gives imgGenuvalgumRight, "D+" gives the stronger
        /// image, and no D gives the normal right leg.
        /// </summary>
        private void GenuvalgumRightChanged(string value)
        {
            if (string.IsNullOrEmpty(value) || value == "G" || value == "G+")
            {
                imgLegNormalRight.Visibility = Visibility.Visible;
                imgGenuvarrumRight.Visibility = Visibility.Collapsed;
                imgGenuvarrumPlusRight.Visibility = Visibility.Collapsed;
                imgGenuvalgumRight.Visibility = Visibility.Collapsed;
                imgGenuvalgumPlusRight.Visibility = Visibility.Collapsed;
            }
            else if (value == "D" || value == "GD" || value == "G+D")
            {
                imgGenuvalgumRight.Visibility = Visibility.Visible;
                imgLegNormalRight.Visibility = Visibility.Collapsed;
                imgGenuvarrumPlusRight.Visibility = Visibility.Collapsed;
                imgGenuvarrumRight.Visibility = Visibility.Collapsed;
                imgGenuvalgumPlusRight.Visibility = Visibility.Collapsed;
            }
            else if (value == "D+" || value == "GD+" || value == "G+D+")
            {
                imgGenuvalgumPlusRight.Visibility = Visibility.Visible;
                imgGenuvarrumRight.Visibility = Visibility.Collapsed;
                imgLegNormalRight.Visibility = Visibility.Collapsed;
                imgGenuvarrumPlusRight.Visibility = Visibility.Collapsed;
                imgGenuvalgumRight.Visibility = Visibility.Collapsed;
            }
        }


        /// <summary>
        /// Steps the left part of Exbo_Genuvarrum and keeps the right part. None becomes "G", "G"
        /// becomes none, and a stored "G+" is lowered to "G"; this handler never produces "G+"
        /// itself. When the result has a left mark, the left marks are removed from Exbo_Genuvalgum
        /// so one knee is not recorded as both. Example: varum "D" with valgum "G+" becomes varum
        /// "GD" and valgum "", and the left leg then shows imgGenuvarrumLeft.
        /// </summary>
        private void ucLeftRight_LGenuvarrum(object sender)
        {
            // The variable holds the whole two-sided value, not only its left part.
            string left = CurrentExam.Exbo_Genuvarrum;
            if (string.IsNullOrEmpty(left))
            {
                CurrentExam.Exbo_Genuvarrum = "G";
                // The null check only guards the Replace calls. "G+" is removed before "G", so
                // "G+D" becomes "D"; the other order would strip the plain G first and leave "+D".
                if (CurrentExam.Exbo_Genuvalgum != null)
                    CurrentExam.Exbo_Genuvalgum = CurrentExam.Exbo_Genuvalgum.Replace("G+", "").Replace("G", "");
            }
            else if (left == "G")
                CurrentExam.Exbo_Genuvarrum = "";
            else if (left == "D")
            {
                // A right-only "D" gains a left mark and keeps its right part, giving "GD".
                CurrentExam.Exbo_Genuvarrum = "GD";
                if (CurrentExam.Exbo_Genuvalgum != null)
                    CurrentExam.Exbo_Genuvalgum = CurrentExam.Exbo_Genuvalgum.Replace("G+", "").Replace("G", "");
            }
            else if (left == "G+")
            {
                // "G+" is lowered to "G". The left knee is still marked, so valgum is stripped of
                // its left part again.
                CurrentExam.Exbo_Genuvarrum = "G";
                if (CurrentExam.Exbo_Genuvalgum != null)
                    CurrentExam.Exbo_Genuvalgum = CurrentExam.Exbo_Genuvalgum.Replace("G+", "").Replace("G", "");
            }
            else if (left == "D+")
            {
                // "D+" gains a plain left mark and keeps its right grade, giving "GD+".
                CurrentExam.Exbo_Genuvarrum = "GD+";
                if (CurrentExam.Exbo_Genuvalgum != null)
                    CurrentExam.Exbo_Genuvalgum = CurrentExam.Exbo_Genuvalgum.Replace("G+", "").Replace("G", "");
            }
            else if (left == "GD")
                CurrentExam.Exbo_Genuvarrum = "D";
            else if (left == "G+D")
            {
                // "G+D" loses only its left grade and keeps both sides marked, giving "GD". A
                // plain "GD" is cleared on the left to "D" with no strip needed.
                CurrentExam.Exbo_Genuvarrum = "GD";
                if (CurrentExam.Exbo_Genuvalgum != null)
                    CurrentExam.Exbo_Genuvalgum = CurrentExam.Exbo_Genuvalgum.Replace("G+", "").Replace("G", "");
            }
            else if (left == "GD+")
                CurrentExam.Exbo_Genuvarrum = "D+";
            else if (left == "G+D+")
            {
                CurrentExam.Exbo_Genuvarrum = "GD+";
                if (CurrentExam.Exbo_Genuvalgum != null)
                    CurrentExam.Exbo_Genuvalgum = CurrentExam.Exbo_Genuvalgum.Replace("G+", "").Replace("G", "");
            }

            // The left-leg images are redrawn from the new varum value. This handler never changes
            // the right part, so the right leg keeps its images.
            GenuvarumLeftChanged(CurrentExam.Exbo_Genuvarrum);
            // Called after the images are switched and before the save, so whatever it changes
            // appears in the saved screenshot.
            SetPositionOfLegImages();
            // Persists both knee strings and retakes the screenshot with the new leg images.
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right-hand counterpart: none becomes "D", "D" becomes none, and "D+" is lowered to "D",
        /// with the left part kept. The D marks of Exbo_Genuvalgum are stripped in the branches for
        /// none, "G", "G+", "GD+" and "G+D+". Example: varum "G+" with valgum "GD+" becomes varum
        /// "G+D" and valgum "G", because "D+" is removed before "D".
        /// </summary>
        private void ucLeftRight_RGenuvarrum(object sender)
        {
            string left = CurrentExam.Exbo_Genuvarrum;
            if (string.IsNullOrEmpty(left))
            {
                // Setting the right side from none strips "D+" and then "D" from valgum, so "GD"
                // becomes "G".
                CurrentExam.Exbo_Genuvarrum = "D";
                if (CurrentExam.Exbo_Genuvalgum != null)
                    CurrentExam.Exbo_Genuvalgum = CurrentExam.Exbo_Genuvalgum.Replace("D+", "").Replace("D", "");
            }
            else if (left == "D")
                CurrentExam.Exbo_Genuvarrum = "";
            else if (left == "G")
            {
                // A left-only "G" gains a right mark, giving "GD".
                CurrentExam.Exbo_Genuvarrum = "GD";
                if (CurrentExam.Exbo_Genuvalgum != null)
                    CurrentExam.Exbo_Genuvalgum = CurrentExam.Exbo_Genuvalgum.Replace("D+", "").Replace("D", "");
            }
            else if (left == "G+")
            {
                // "G+" keeps its left grade and gains a plain right mark, giving "G+D".
                CurrentExam.Exbo_Genuvarrum = "G+D";
                if (CurrentExam.Exbo_Genuvalgum != null)
                    CurrentExam.Exbo_Genuvalgum = CurrentExam.Exbo_Genuvalgum.Replace("D+", "").Replace("D", "");
            }
            else if (left == "D+")
                CurrentExam.Exbo_Genuvarrum = "D";
            else if (left == "GD")
                CurrentExam.Exbo_Genuvarrum = "G";
            else if (left == "G+D")
                CurrentExam.Exbo_Genuvarrum = "G+";
            else if (left == "GD+")
            {
                // "GD+" has its right grade lowered to "GD", and valgum loses its right part.
                CurrentExam.Exbo_Genuvarrum = "GD";
                if (CurrentExam.Exbo_Genuvalgum != null)
                    CurrentExam.Exbo_Genuvalgum = CurrentExam.Exbo_Genuvalgum.Replace("D+", "").Replace("D", "");
            }
            else if (left == "G+D+")
            {
                // "G+D+" keeps the left grade and lowers the right one, giving "G+D".
                CurrentExam.Exbo_Genuvarrum = "G+D";
                if (CurrentExam.Exbo_Genuvalgum != null)
                    CurrentExam.Exbo_Genuvalgum = CurrentExam.Exbo_Genuvalgum.Replace("D+", "").Replace("D", "");
            }

            // Only the right-leg images are redrawn, read from the D part of the new value.
            // Positioning and saving then follow in the same order as the left handler.
            GenuvarumRightChanged(CurrentExam.Exbo_Genuvarrum);
            SetPositionOfLegImages();
            UpdateAndSaveScreen();
        }
        #endregion
    }
}
