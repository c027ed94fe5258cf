/*
 * Handles the body-examination screen's reset button and its left/right finding buttons. Each
 * finding button records a side code in a field of CurrentExam, switches the matching body images
 * between visible and collapsed, and then calls UpdateAndSaveScreen. Findings are stored as
 * strings: the posture findings hold "G", "D" or empty, while the knee and muscle findings can
 * also hold "GD" for both sides. Every click therefore writes the record, runs layout, passes
 * Layoutroot to ExamCore.SaveScreen, reports the exam to MyParent and may lock the consultation,
 * so CurrentExam must be set before any handler runs. The reset path replaces CurrentExam with a
 * fresh record and clears every ucLeftRight control through a recursive panel walk.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using P7DataCenter;
using PodosatControls;
using PodosatLogManager;
using PodosatControls.SecondaryControls.Examinations;
using SelsaLia.CustomClasses;

namespace SelsaLia
{
    public partial class DosExam : UserControl
    {
        #region "Boutons"

        /// <summary>
        /// Reset handler: nothing changes unless the confirmation box returns Yes. On Yes, the
        /// drawings go back to their neutral images, every ucLeftRight control in the six panels is
        /// reset, and the exam record is replaced and saved in one pass.
        /// </summary>
        private void btnReinit_Click(object sender, RoutedEventArgs e)
        {
            
            // The prompt text is looked up for Tools.CurrentLanguage under the "messages" family
            // and the "init-exam" code. Any answer other than MessageBoxResult.Yes leaves both the
            // screen and the record untouched.
            if (LogManager.TorravexMessageBox(P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "init-exam"), "Cadélio", true) == MessageBoxResult.Yes)
            {
                #region "Setting initial Visibility Settings"
                // Legs: each side keeps only its normal drawing, so no varum or valgum image,
                // plain or Plus, stays on screen from an earlier state.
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

                // Pelvis translation arrows are hidden and the imgStomac set, used by the iliac
                // spine finding, returns to its normal image.
                imgBassinRightArrow.Visibility = Visibility.Collapsed;
                imgBassinLeftArrow.Visibility = Visibility.Collapsed;

                imgStomacRight.Visibility = Visibility.Collapsed;
                imgStomacNormal.Visibility = Visibility.Visible;
                imgStomacLeft.Visibility = Visibility.Collapsed;

                imgStomacLeft.Visibility = Visibility.Collapsed;
                imgStomacNormal.Visibility = Visibility.Visible;
                imgStomacRight.Visibility = Visibility.Collapsed;

                // Scoliotic arrows and chest, shoulder arrows and tilt images, and head images all
                // return to the same look the toggle handlers below give an empty value.
                imgScolioticRightArrow.Visibility = Visibility.Collapsed;
                imgScolioticLeftArrow.Visibility = Visibility.Collapsed;
                imgChestRight.Visibility = Visibility.Collapsed;
                imgChestLeft.Visibility = Visibility.Collapsed;
                imgChestNormal.Visibility = Visibility.Visible;

                imgShoulderRightArrow.Visibility = Visibility.Collapsed;
                imgShoulderNormal.Visibility = Visibility.Visible;
                imgShoulderLeftArrow.Visibility = Visibility.Collapsed;

                imgShoulderLeft.Visibility = Visibility.Collapsed;
                imgShoulderRight.Visibility = Visibility.Collapsed;

                imgHeadNormal.Visibility = Visibility.Visible;
                imgHeadRight.Visibility = Visibility.Collapsed;
                imgHeadLeft.Visibility = Visibility.Collapsed;

                // Every muscle overlay, both the G1 and the D1 image of each muscle, is hidden
                // across the upper back, hip and leg, and foot groups.
                img_Splenius_G1.Visibility = Visibility.Collapsed;
                img_Splenius_D1.Visibility = Visibility.Collapsed;
                img_Trapez_G1.Visibility = Visibility.Collapsed;
                img_Trapez_D1.Visibility = Visibility.Collapsed;
                img_Angulaire_G1.Visibility = Visibility.Collapsed;
                img_Angulaire_D1.Visibility = Visibility.Collapsed;
                img_Rhomboide_G1.Visibility = Visibility.Collapsed;
                img_Rhomboide_D1.Visibility = Visibility.Collapsed;
                img_Dentele_G1.Visibility = Visibility.Collapsed;
                img_Dentele_D1.Visibility = Visibility.Collapsed;
                img_Dorsal_G1.Visibility = Visibility.Collapsed;
                img_Dorsal_D1.Visibility = Visibility.Collapsed;
                img_Gouttier_G1.Visibility = Visibility.Collapsed;
                img_Gouttier_D1.Visibility = Visibility.Collapsed;
                img_Lombe_G1.Visibility = Visibility.Collapsed;
                img_Lombe_D1.Visibility = Visibility.Collapsed;

                img_Piriforme_G1.Visibility = Visibility.Collapsed;
                img_Piriforme_D1.Visibility = Visibility.Collapsed;
                img_Gluteal_G1.Visibility = Visibility.Collapsed;
                img_Gluteal_D1.Visibility = Visibility.Collapsed;
                img_SemiTendieux_G1.Visibility = Visibility.Collapsed;
                img_SemiTendieux_D1.Visibility = Visibility.Collapsed;
                img_BicepsFemoral_G1.Visibility = Visibility.Collapsed;
                img_BicepsFemoral_D1.Visibility = Visibility.Collapsed;
                img_TenseurFL_G1.Visibility = Visibility.Collapsed;
                img_TenseurFL_D1.Visibility = Visibility.Collapsed;
                img_Poplite_G1.Visibility = Visibility.Collapsed;
                img_Poplite_D1.Visibility = Visibility.Collapsed;
                img_GastrocLateral_G1.Visibility = Visibility.Collapsed;
                img_GastrocLateral_D1.Visibility = Visibility.Collapsed;
                img_GastrocMedial_G1.Visibility = Visibility.Collapsed;
                img_GastrocMedial_D1.Visibility = Visibility.Collapsed;
                img_TendonCalceneen_G1.Visibility = Visibility.Collapsed;
                img_TendonCalceneen_D1.Visibility = Visibility.Collapsed;
                img_TibialPosterieur_G1.Visibility = Visibility.Collapsed;
                img_TibialPosterieur_D1.Visibility = Visibility.Collapsed;

                img_LongFlechisseur_G1.Visibility = Visibility.Collapsed;
                img_LongFlechisseur_D1.Visibility = Visibility.Collapsed;
                img_Aponevrose_G1.Visibility = Visibility.Collapsed;
                img_Aponevrose_D1.Visibility = Visibility.Collapsed;
                img_Fibulaire_G1.Visibility = Visibility.Collapsed;
                img_Fibulaire_D1.Visibility = Visibility.Collapsed;
                img_AbducteurHallux_G1.Visibility = Visibility.Collapsed;
                img_AbducteurHallux_D1.Visibility = Visibility.Collapsed;
                img_AbductorV_G1.Visibility = Visibility.Collapsed;
                img_AbductorV_D1.Visibility = Visibility.Collapsed;
                img_FlechisseurOrteil_G1.Visibility = Visibility.Collapsed;
                img_FlechisseurOrteil_D1.Visibility = Visibility.Collapsed;
                // Buttons are reset after the images. ResetLeftRightControls also reaches
                // ucLeftRight controls nested in inner panels of each wrap panel, so a regrouped
                // layout is still covered.
                ResetLeftRightControls(wpSuperior);
                ResetLeftRightControls(wpInferior);
                ResetLeftRightControls(wpPlantaire);
                ResetLeftRightControls(wpMuscleSuperior);
                ResetLeftRightControls(wpMuscleInferior);
                ResetLeftRightControls(wpMusclePlantaire);


                #endregion

                // The ID, appointment ID, creator and creation date are carried over, so the save below
                // overwrites the same stored exam instead of adding one. Every finding takes whatever value a
                // new EX_Body starts with.
                EX_Body examen = new EX_Body();
                examen.Exbo_ID = CurrentExam.Exbo_ID;
                examen.Exbo_AppointmentID = CurrentExam.Exbo_AppointmentID;
                examen.Exbo_CreatedBy = CurrentExam.Exbo_CreatedBy;
                examen.Exbo_CreatedDate = CurrentExam.Exbo_CreatedDate;
                
                // Swapping the reference makes every later handler read and write the new record.
                // UpdateAndSaveScreen then stores it and saves the screen, so the stored exam and
                // the saved screen both match the reset view.
                CurrentExam = examen;
                UpdateAndSaveScreen();
            }
        }
        #endregion
        #region "Gestion boutons LeftRight"

        /// <summary>
        /// Walks a panel's children depth first. Each ucLeftRight is reset, and each child Panel is
        /// searched recursively, so the depth of nesting does not matter. Children of any other
        /// type are skipped together with whatever they hold; this includes containers that are not
        /// Panel subclasses, such as a Border. An empty panel does nothing.
        /// </summary>
        private void ResetLeftRightControls(Panel pnl)
        {
            foreach (var ctrl in pnl.Children)
            {
                if (ctrl is ucLeftRight)
                {
                    (ctrl as ucLeftRight).Reset();
                }
                else if (ctrl is Panel)
                {
                    ResetLeftRightControls(ctrl as Panel);
                }
            }
        }

        /// <summary>
        /// Head tilt is a single-side finding, so "G" and "D" exclude each other. Pressing left
        /// while the value is "G" clears it to empty and shows the normal head. Pressing it in any
        /// other state (empty, "D" or an unexpected value) makes left the only value and shows only
        /// the left-tilt head.
        /// </summary>
        private void ucLeftRight_LIncTete(object sender)
        {
            if (CurrentExam.Exbo_Headincline == "G")
            {
                imgHeadLeft.Visibility = Visibility.Collapsed;
                imgHeadNormal.Visibility = Visibility.Visible;
                imgHeadRight.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Headincline = "";
            }
            else
            {
                CurrentExam.Exbo_Headincline = "G";
                imgHeadNormal.Visibility = Visibility.Collapsed;
                imgHeadRight.Visibility = Visibility.Collapsed;
                imgHeadLeft.Visibility = Visibility.Visible;
                // lbl_IncTete.Reset() is called only when a side is chosen, not when the finding
                // is cleared.
                lbl_IncTete.Reset();

            }
            // Saving runs on both branches, so a click that clears the finding is stored and saved
            // as well.
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Mirror of the left handler: "D" toggles off to empty with the normal head, and any other
        /// value becomes "D" with only the right-tilt head shown.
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
        /// Head height is drawn with the imgShoulderLeft, imgShoulderRight and imgShoulderNormal
        /// images, not the head images. Clearing hides only the left image and relies on the right
        /// one already being hidden, as the set branch below keeps it.
        /// </summary>
        private void ucLeftRight_LHeadHeight(object sender)
        {
            if (CurrentExam.Exbo_Headheight == "G")
            {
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
        /// Mirror for the right side: "D" clears to empty, and anything else becomes "D" with only
        /// imgShoulderRight visible.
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
        /// Shoulder translation has no neutral image. The empty state hides both arrows, and a
        /// chosen side shows just its own arrow, so switching sides never leaves two arrows
        /// visible.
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
        /// Mirror for the right arrow, with "D" as the toggled value.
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
        /// Scoliotic attitude changes two image sets together: the arrow and the chest drawing. A
        /// chosen side shows its arrow with the matching chest image, and the empty state returns
        /// to imgChestNormal with no arrow.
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
        /// Mirror for the right side: "D" clears, and any other value becomes "D" with the right
        /// arrow and the right chest image.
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
        /// The iliac spine finding uses the imgStomac images: the left image for "G", and the
        /// normal image once the value is cleared back to empty.
        /// </summary>
        private void ucLeftRight_LEpineIliaq(object sender)
        {
            if (CurrentExam.Exbo_Epineiliaq == "G")
            {
                imgStomacLeft.Visibility = Visibility.Collapsed;
                imgStomacRight.Visibility = Visibility.Collapsed;
                imgStomacNormal.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Epineiliaq = "";

            }
            else
            {
                imgStomacLeft.Visibility = Visibility.Visible;
                imgStomacNormal.Visibility = Visibility.Collapsed;
                imgStomacRight.Visibility = Visibility.Collapsed;
                lbl_EpineIliaq.Reset();
                CurrentExam.Exbo_Epineiliaq = "G";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Mirror with "D" and imgStomacRight. The other two imgStomac images are always set, so
        /// exactly one of the three is left visible.
        /// </summary>
        private void ucLeftRight_REpineIliaq(object sender)
        {
            if (CurrentExam.Exbo_Epineiliaq == "D")
            {
                imgStomacRight.Visibility = Visibility.Collapsed;
                imgStomacNormal.Visibility = Visibility.Visible;
                imgStomacLeft.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Epineiliaq = "";
            }
            else
            {
                imgStomacRight.Visibility = Visibility.Visible;
                imgStomacNormal.Visibility = Visibility.Collapsed;
                imgStomacLeft.Visibility = Visibility.Collapsed;
                lbl_EpineIliaq.Reset();
                CurrentExam.Exbo_Epineiliaq = "D";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Pelvis translation works like shoulder translation: one arrow or none, with no neutral
        /// image.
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
        /// Mirror for the right arrow, with "D" as the toggled value.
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

        /// <summary>
        /// Genu varum and genu valgum share each leg drawing, so one side can carry only one of
        /// them. Exbo_Genuvarrum holds "", "G", "D" or "GD", and this handler toggles only its "G"
        /// part. The transitions are: empty or null becomes "G", "G" becomes empty, "D" becomes
        /// "GD", and "GD" or any other value becomes "D".
        /// </summary>
        private void ucLeftRight_LGenuvarrum(object sender)
        {
            if (string.IsNullOrEmpty(CurrentExam.Exbo_Genuvarrum))
            {
                imgLegNormalLeft.Visibility = Visibility.Collapsed;
                imgGenuvarrumLeft.Visibility = Visibility.Visible;
                imgGenuvalgumLeft.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Genuvarrum = "G";
                // Adding left varum removes left valgum: "G" becomes empty and "GD" becomes "D",
                // while a right valgum is kept. Example: varum empty and valgum "GD" give varum
                // "G" and valgum "D" after this click.
                if (CurrentExam.Exbo_Genuvalgum == "G")
                {
                    CurrentExam.Exbo_Genuvalgum = "";
                }
                else if (CurrentExam.Exbo_Genuvalgum == "GD")
                {
                    CurrentExam.Exbo_Genuvalgum = "D";
                }
            }
            else if (CurrentExam.Exbo_Genuvarrum == "G")
            {
                imgLegNormalLeft.Visibility = Visibility.Visible;
                imgGenuvarrumLeft.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Genuvarrum = "";
            }
            else if (CurrentExam.Exbo_Genuvarrum == "D")
            {
                // Right varum was already set, so both sides now carry varum, and the same removal
                // of left valgum follows.
                imgLegNormalLeft.Visibility = Visibility.Collapsed;
                imgGenuvarrumLeft.Visibility = Visibility.Visible;
                imgGenuvalgumLeft.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Genuvarrum = "GD";
                if (CurrentExam.Exbo_Genuvalgum == "G")
                {
                    CurrentExam.Exbo_Genuvalgum = "";
                }
                else if (CurrentExam.Exbo_Genuvalgum == "GD")
                {
                    CurrentExam.Exbo_Genuvalgum = "D";
                }
            }
            else
            {
                // Reached from "GD" (or an unexpected value): left is dropped, right stays, and
                // the left leg shows its normal drawing again.
                imgLegNormalLeft.Visibility = Visibility.Visible;
                imgGenuvalgumLeft.Visibility = Visibility.Collapsed;
                imgGenuvarrumLeft.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Genuvarrum = "D";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Mirror for the right side. It toggles the "D" part of Exbo_Genuvarrum with the same
        /// four-state table, and when it adds right varum it strips the right part of
        /// Exbo_Genuvalgum ("D" becomes empty, "GD" becomes "G").
        /// </summary>
        private void ucLeftRight_RGenuvarrum(object sender)
        {
            if (string.IsNullOrEmpty(CurrentExam.Exbo_Genuvarrum))
            {
                CurrentExam.Exbo_Genuvarrum = "D";
                imgLegNormalRight.Visibility = Visibility.Collapsed;
                imgGenuvarrumRight.Visibility = Visibility.Visible;
                imgGenuvalgumRight.Visibility = Visibility.Collapsed;
                if (CurrentExam.Exbo_Genuvalgum == "D")
                {
                    CurrentExam.Exbo_Genuvalgum = "";
                }
                else if (CurrentExam.Exbo_Genuvalgum == "GD")
                {
                    CurrentExam.Exbo_Genuvalgum = "G";
                }
            }
            else if (CurrentExam.Exbo_Genuvarrum == "D")
            {
                imgLegNormalRight.Visibility = Visibility.Visible;
                imgGenuvarrumRight.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Genuvarrum = "";
            }
            else if (CurrentExam.Exbo_Genuvarrum == "G")
            {
                // Left varum already set, so the value becomes "GD". Example: valgum "GD" here
                // becomes "G", because the right knee cannot keep both findings.
                imgLegNormalRight.Visibility = Visibility.Collapsed;
                imgGenuvarrumRight.Visibility = Visibility.Visible;
                imgGenuvalgumRight.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Genuvarrum = "GD";
                if (CurrentExam.Exbo_Genuvalgum == "D")
                {
                    CurrentExam.Exbo_Genuvalgum = "";
                }
                else if (CurrentExam.Exbo_Genuvalgum == "GD")
                {
                    CurrentExam.Exbo_Genuvalgum = "G";
                }
            }
            else
            {
                // From "GD", only left varum remains, and the right leg returns to its normal
                // drawing.
                imgLegNormalRight.Visibility = Visibility.Visible;
                imgGenuvalgumRight.Visibility = Visibility.Collapsed;
                imgGenuvarrumRight.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Genuvarrum = "G";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// The same four-state table applied to Exbo_Genuvalgum. Adding left valgum removes left
        /// varum, so after any click in these four handlers no side is marked with both knee
        /// findings.
        /// </summary>
        private void ucLeftRight_LGenuvalgum(object sender)
        {
            if (string.IsNullOrEmpty(CurrentExam.Exbo_Genuvalgum))
            {
                CurrentExam.Exbo_Genuvalgum = "G";
                imgLegNormalLeft.Visibility = Visibility.Collapsed;
                imgGenuvalgumLeft.Visibility = Visibility.Visible;
                imgGenuvarrumLeft.Visibility = Visibility.Collapsed;
                // Example: valgum empty and varum "GD" give valgum "G" and varum "D". Only the
                // left leg switches to the valgum drawing; the right leg keeps its varum image.
                if (CurrentExam.Exbo_Genuvarrum == "G")
                {
                    CurrentExam.Exbo_Genuvarrum = "";
                }
                else if (CurrentExam.Exbo_Genuvarrum == "GD")
                {
                    CurrentExam.Exbo_Genuvarrum = "D";
                }
            }
            else if (CurrentExam.Exbo_Genuvalgum == "G")
            {
                imgLegNormalLeft.Visibility = Visibility.Visible;
                imgGenuvalgumLeft.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Genuvalgum = "";
            }
            else if (CurrentExam.Exbo_Genuvalgum == "D")
            {
                // Right valgum already set, so the value becomes "GD" and left varum is stripped
                // in the same way as in the empty case.
                imgLegNormalLeft.Visibility = Visibility.Collapsed;
                imgGenuvalgumLeft.Visibility = Visibility.Visible;
                imgGenuvarrumLeft.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Genuvalgum = "GD";
                if (CurrentExam.Exbo_Genuvarrum == "G")
                {
                    CurrentExam.Exbo_Genuvarrum = "";
                }
                else if (CurrentExam.Exbo_Genuvarrum == "GD")
                {
                    CurrentExam.Exbo_Genuvarrum = "D";
                }
            }
            else
            {
                // From "GD", only right valgum remains, and the left leg shows its normal drawing.
                imgLegNormalLeft.Visibility = Visibility.Visible;
                imgGenuvalgumLeft.Visibility = Visibility.Collapsed;
                imgGenuvarrumLeft.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Genuvalgum = "D";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Mirror for the right side. It toggles the "D" part of Exbo_Genuvalgum and, when adding
        /// it, removes right varum ("D" becomes empty, "GD" becomes "G").
        /// </summary>
        private void ucLeftRight_RGenuvalgum(object sender)
        {
            if (string.IsNullOrEmpty(CurrentExam.Exbo_Genuvalgum))
            {
                CurrentExam.Exbo_Genuvalgum = "D";
                imgLegNormalRight.Visibility = Visibility.Collapsed;
                imgGenuvalgumRight.Visibility = Visibility.Visible;
                imgGenuvarrumRight.Visibility = Visibility.Collapsed;
                if (CurrentExam.Exbo_Genuvarrum == "D")
                {
                    CurrentExam.Exbo_Genuvarrum = "";
                }
                else if (CurrentExam.Exbo_Genuvarrum == "GD")
                {
                    CurrentExam.Exbo_Genuvarrum = "G";
                }
            }
            else if (CurrentExam.Exbo_Genuvalgum == "D")
            {
                imgLegNormalRight.Visibility = Visibility.Visible;
                imgGenuvalgumRight.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Genuvalgum = "";
            }
            else if (CurrentExam.Exbo_Genuvalgum == "G")
            {
                // Left valgum already set, so the value becomes "GD", and the right part of varum
                // is removed as above.
                imgLegNormalRight.Visibility = Visibility.Collapsed;
                imgGenuvalgumRight.Visibility = Visibility.Visible;
                imgGenuvarrumRight.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Genuvalgum = "GD";
                if (CurrentExam.Exbo_Genuvarrum == "D")
                {
                    CurrentExam.Exbo_Genuvarrum = "";
                }
                else if (CurrentExam.Exbo_Genuvarrum == "GD")
                {
                    CurrentExam.Exbo_Genuvarrum = "G";
                }
            }
            else
            {
                imgLegNormalRight.Visibility = Visibility.Visible;
                imgGenuvalgumRight.Visibility = Visibility.Collapsed;
                imgGenuvarrumRight.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Genuvalgum = "G";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Muscle findings let both sides stand together and have no link to other fields. This
        /// handler adds or removes only the "G" part: empty becomes "G", "G" becomes empty, "D"
        /// becomes "GD", and "GD" becomes "D". Only img_Splenius_G1 changes; the D1 image keeps
        /// whatever the right side shows.
        /// </summary>
        private void ucLeftRight_LSplenius(object sender)
        {
            if (CurrentExam.Exbo_Splenius== "G")
            {
                img_Splenius_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Splenius = "";
            }
            else if (CurrentExam.Exbo_Splenius == "GD")
            {
                img_Splenius_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Splenius = "D";
            }
            else if (CurrentExam.Exbo_Splenius == "D")
            {
                img_Splenius_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Splenius = "GD";
            }
            else
            {
                // Empty, null or any unexpected value starts over as left only.
                img_Splenius_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Splenius = "G";
            }
            UpdateAndSaveScreen();
        }
        /// <summary>
        /// Shared last step of every handler here. It stamps the current practitioner's ID on both
        /// the validator control and the record, sets the update time, and writes the record
        /// through UpdateBodyExamen before the screen is saved. Because it runs on every click,
        /// each change to a finding is stored straight away, with no separate save step.
        /// </summary>
        private void UpdateAndSaveScreen()
        {
            cvValidator.UpdatedUserID = Tools.CurrentPrat.Prac_ID;
            CurrentExam.Exbo_UpdatedBy = Tools.CurrentPrat.Prac_ID;
            CurrentExam.Exbo_UpdatedDate = DateTime.Now;
            PodosatDataProvider.UpdateBodyExamen(CurrentExam);
            // Focus is cleared, then layout is invalidated and run synchronously by UpdateLayout.
            // This way the visibility changes made just before this call are measured and arranged
            // by the time Layoutroot is handed to ExamCore.SaveScreen.
            Keyboard.ClearFocus();        
            this.InvalidateMeasure();
            this.InvalidateArrange();
            this.InvalidateVisual();
            this.UpdateLayout();
            // An unset WPF Width or Height is NaN, and NaN > 0 is false, so the rendered size is
            // used instead. Example: Width NaN and ActualWidth 800 pass 800; an explicit Width of
            // 600 passes 600.
            ExamCore.SaveScreen(Layoutroot, ExamPath, (Layoutroot.Width > 0) ? Layoutroot.Width : Layoutroot.ActualWidth, (Layoutroot.Height > 0) ? Layoutroot.Height : Layoutroot.ActualHeight, "");
            // After each save, the parent is told the exam is done, with the Mecha exam type.
            MyParent.ExamDone(PodosatDataProvider.ExamType.Mecha);
            // The consultation is locked for the current practitioner and appointment only when
            // lockedBy is null or empty. When lockedBy already has a value, no lock call is made.
            if (string.IsNullOrEmpty(lockedBy))
            {
                PodosatDataProvider.LockConsultation(Tools.CurrentPrat.Prac_ID, Tools.CurrentAppointment.Appo_ID);
            }
        }

        /// <summary>
        /// Right-side splenius toggle: it adds or removes only the "D" part ("D" becomes empty,
        /// "GD" becomes "G", "G" becomes "GD", anything else becomes "D") and changes only
        /// img_Splenius_D1.
        /// </summary>
        private void ucLeftRight_RSplenius(object sender)
        {
            if (CurrentExam.Exbo_Splenius == "D")
            {
                img_Splenius_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Splenius = "";
            }
            else if (CurrentExam.Exbo_Splenius == "GD")
            {
                CurrentExam.Exbo_Splenius = "G";
                img_Splenius_D1.Visibility = Visibility.Collapsed;
            }
            else if (CurrentExam.Exbo_Splenius == "G")
            {
                img_Splenius_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Splenius = "GD";
            }
            else
            {
                img_Splenius_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Splenius = "D";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// The same independent two-side toggle as splenius, applied to Exbo_Trapez and
        /// img_Trapez_G1. Example: "D" plus a left click gives "GD", and both trapezius images are
        /// then visible.
        /// </summary>
        private void ucLeftRight_LTrapez(object sender)
        {
            if (CurrentExam.Exbo_Trapez == "G")
            {
                img_Trapez_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Trapez = "";
            }
            else if (CurrentExam.Exbo_Trapez == "GD")
            {
                img_Trapez_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Trapez = "D";
            }
            else if (CurrentExam.Exbo_Trapez == "D")
            {
                img_Trapez_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Trapez = "GD";
            }
            else
            {
                img_Trapez_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Trapez = "G";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right-side trapezius toggle on the "D" part. Only img_Trapez_D1 changes, so a left
        /// finding is never affected.
        /// </summary>
        private void ucLeftRight_RTrapez(object sender)
        {
            if (CurrentExam.Exbo_Trapez == "D")
            {
                img_Trapez_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Trapez = "";
            }
            else if (CurrentExam.Exbo_Trapez == "GD")
            {
                img_Trapez_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Trapez = "G";
            }
            else if (CurrentExam.Exbo_Trapez == "G")
            {
                img_Trapez_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Trapez = "GD";
            }
            else
            {
                img_Trapez_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Trapez = "D";
            }
            // Saved on every branch, including when the value goes back to empty.
            UpdateAndSaveScreen();
        }



        #endregion
    }
}
