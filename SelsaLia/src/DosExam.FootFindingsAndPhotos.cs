/*
 * Handles the click handlers and photo management of the DosExam control. Each left/right finding
 * is a string on CurrentExam: the left handler adds or removes "G", the right handler adds or
 * removes "D", so the value is one of "", "G", "D" or "GD", and the matching image is shown or
 * hidden before UpdateAndSaveScreen runs. The varus and valgus handlers also remove the same side
 * from the opposite finding, so a side is never set in both. Photos are saved as timestamped
 * subfolders of SnapshotRoot, each holding Snapshot.jpg and Comment.txt, and RefreshSnapShots
 * rebuilds the thumbnail strips from those folders. The comparator overlays, the combo box and the
 * title field write their results back to CurrentExam.
 */
using System;
using System.Data;
using System.Linq;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PodosatLogManager;
using PodosatControls;
using PodosatControls.SecondaryControls.Camera;
using PodosatControls.SecondaryControls.Examinations;
using P7DataCenter;
using SelsaLia.CustomClasses;

namespace SelsaLia
{
    public partial class DosExam : UserControl
    {
        /// <summary>
        /// Toggles the "G" part of Exbo_Aponevrose and the visibility of img_Aponevrose_G1 while
        /// keeping any "D" part. For example, "D" becomes "GD" and the image is shown; "GD" becomes
        /// "D" and the image is hidden.
        /// </summary>
        private void ucLeftRight_LAponevrose(object sender)
        {
            if (CurrentExam.Exbo_Aponevrose == "G")
            {
                img_Aponevrose_G1.Visibility = System.Windows.Visibility.Collapsed;
                CurrentExam.Exbo_Aponevrose = "";
            }
            else if (CurrentExam.Exbo_Aponevrose == "GD")
            {
                img_Aponevrose_G1.Visibility = System.Windows.Visibility.Collapsed;
                CurrentExam.Exbo_Aponevrose = "D";
            }
            else if (CurrentExam.Exbo_Aponevrose == "D")
            {
                img_Aponevrose_G1.Visibility = System.Windows.Visibility.Visible;
                CurrentExam.Exbo_Aponevrose = "GD";
            }
            else //by default or after an empty value
            {
                img_Aponevrose_G1.Visibility = System.Windows.Visibility.Visible;
                CurrentExam.Exbo_Aponevrose = "G";
            }
            // Runs after every branch, so each click is refreshed on screen and saved, even when
            // the value ends empty.
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Mirror of the left handler: toggles the "D" part of Exbo_Aponevrose and
        /// img_Aponevrose_D1 while keeping any "G" part, so "G" becomes "GD" and "GD" becomes "G".
        /// </summary>
        private void ucLeftRight_RAponevrose(object sender)
        {
            if (CurrentExam.Exbo_Aponevrose == "D")
            {
                img_Aponevrose_D1.Visibility = System.Windows.Visibility.Collapsed;
                CurrentExam.Exbo_Aponevrose = "";
            }
            else if (CurrentExam.Exbo_Aponevrose == "GD")
            {
                img_Aponevrose_D1.Visibility = System.Windows.Visibility.Collapsed;
                CurrentExam.Exbo_Aponevrose = "G";
            }
            else if (CurrentExam.Exbo_Aponevrose == "G")
            {
                img_Aponevrose_D1.Visibility = System.Windows.Visibility.Visible;
                CurrentExam.Exbo_Aponevrose = "GD";
            }
            else //by default or after an empty value
            {
                img_Aponevrose_D1.Visibility = System.Windows.Visibility.Visible;
                CurrentExam.Exbo_Aponevrose = "D";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Same four-state toggle as the aponeurosis handlers, applied to the "G" part of
        /// Exbo_Fibulaire and img_Fibulaire_G1.
        /// </summary>
        private void ucLeftRight_LFibulaire(object sender)
        {
            if (CurrentExam.Exbo_Fibulaire == "G")
            {
                img_Fibulaire_G1.Visibility = System.Windows.Visibility.Collapsed;
                CurrentExam.Exbo_Fibulaire = "";
            }
            else if (CurrentExam.Exbo_Fibulaire == "GD")
            {
                img_Fibulaire_G1.Visibility = System.Windows.Visibility.Collapsed;
                CurrentExam.Exbo_Fibulaire = "D";
            }
            else if (CurrentExam.Exbo_Fibulaire == "D")
            {
                img_Fibulaire_G1.Visibility = System.Windows.Visibility.Visible;
                CurrentExam.Exbo_Fibulaire = "GD";
            }
            else //by default or after an empty value
            {
                img_Fibulaire_G1.Visibility = System.Windows.Visibility.Visible;
                CurrentExam.Exbo_Fibulaire = "G";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Toggles the "D" part of Exbo_Fibulaire and img_Fibulaire_D1; an unrecognised or null
        /// value resets to "D" alone.
        /// </summary>
        private void ucLeftRight_RFibulaire(object sender)
        {
            if (CurrentExam.Exbo_Fibulaire == "D")
            {
                img_Fibulaire_D1.Visibility = System.Windows.Visibility.Collapsed;
                CurrentExam.Exbo_Fibulaire = "";
            }
            else if (CurrentExam.Exbo_Fibulaire == "GD")
            {
                img_Fibulaire_D1.Visibility = System.Windows.Visibility.Collapsed;
                CurrentExam.Exbo_Fibulaire = "G";
            }
            else if (CurrentExam.Exbo_Fibulaire == "G")
            {
                img_Fibulaire_D1.Visibility = System.Windows.Visibility.Visible;
                CurrentExam.Exbo_Fibulaire = "GD";
            }
            else //by default or after an empty value
            {
                img_Fibulaire_D1.Visibility = System.Windows.Visibility.Visible;
                CurrentExam.Exbo_Fibulaire = "D";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Toggles the "G" part of Exbo_Abducteurhallux with img_AbducteurHallux_G1, keeping a "D"
        /// part through the "GD" state.
        /// </summary>
        private void ucLeftRight_LAbducteurHallux(object sender)
        {
            if (CurrentExam.Exbo_Abducteurhallux == "G")
            {
                img_AbducteurHallux_G1.Visibility = System.Windows.Visibility.Collapsed;
                CurrentExam.Exbo_Abducteurhallux = "";
            }
            else if (CurrentExam.Exbo_Abducteurhallux == "GD")
            {
                img_AbducteurHallux_G1.Visibility = System.Windows.Visibility.Collapsed;
                CurrentExam.Exbo_Abducteurhallux = "D";
            }
            else if (CurrentExam.Exbo_Abducteurhallux == "D")
            {
                img_AbducteurHallux_G1.Visibility = System.Windows.Visibility.Visible;
                CurrentExam.Exbo_Abducteurhallux = "GD";
            }
            else //by default or after an empty value
            {
                img_AbducteurHallux_G1.Visibility = System.Windows.Visibility.Visible;
                CurrentExam.Exbo_Abducteurhallux = "G";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Toggles the "D" part of Exbo_Abducteurhallux with img_AbducteurHallux_D1, keeping a "G"
        /// part through the "GD" state.
        /// </summary>
        private void ucLeftRight_RAbducteurHallux(object sender)
        {
            if (CurrentExam.Exbo_Abducteurhallux == "D")
            {
                img_AbducteurHallux_D1.Visibility = System.Windows.Visibility.Collapsed;
                CurrentExam.Exbo_Abducteurhallux = "";
            }
            else if (CurrentExam.Exbo_Abducteurhallux == "GD")
            {
                img_AbducteurHallux_D1.Visibility = System.Windows.Visibility.Collapsed;
                CurrentExam.Exbo_Abducteurhallux = "G";
            }
            else if (CurrentExam.Exbo_Abducteurhallux == "G")
            {
                img_AbducteurHallux_D1.Visibility = System.Windows.Visibility.Visible;
                CurrentExam.Exbo_Abducteurhallux = "GD";
            }
            else //by default or after an empty value
            {
                img_AbducteurHallux_D1.Visibility = System.Windows.Visibility.Visible;
                CurrentExam.Exbo_Abducteurhallux = "D";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Toggles the "G" part of Exbo_Abductorv with img_AbductorV_G1; for example, "GD" becomes
        /// "D" and the image is hidden.
        /// </summary>
        private void ucLeftRight_LAbductorV(object sender)
        {
            if (CurrentExam.Exbo_Abductorv == "G")
            {
                img_AbductorV_G1.Visibility = System.Windows.Visibility.Collapsed;
                CurrentExam.Exbo_Abductorv = "";
            }
            else if (CurrentExam.Exbo_Abductorv == "GD")
            {
                img_AbductorV_G1.Visibility = System.Windows.Visibility.Collapsed;
                CurrentExam.Exbo_Abductorv = "D";
            }
            else if (CurrentExam.Exbo_Abductorv == "D")
            {
                img_AbductorV_G1.Visibility = System.Windows.Visibility.Visible;
                CurrentExam.Exbo_Abductorv = "GD";
            }
            else //by default or after an empty value
            {
                img_AbductorV_G1.Visibility = System.Windows.Visibility.Visible;
                CurrentExam.Exbo_Abductorv = "G";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Toggles the "D" part of Exbo_Abductorv with img_AbductorV_D1; an unrecognised or null
        /// value resets to "D" alone.
        /// </summary>
        private void ucLeftRight_RAbductorV(object sender)
        {
            if (CurrentExam.Exbo_Abductorv == "D")
            {
                img_AbductorV_D1.Visibility = System.Windows.Visibility.Collapsed;
                CurrentExam.Exbo_Abductorv = "";
            }
            else if (CurrentExam.Exbo_Abductorv == "GD")
            {
                img_AbductorV_D1.Visibility = System.Windows.Visibility.Collapsed;
                CurrentExam.Exbo_Abductorv = "G";
            }
            else if (CurrentExam.Exbo_Abductorv == "G")
            {
                img_AbductorV_D1.Visibility = System.Windows.Visibility.Visible;
                CurrentExam.Exbo_Abductorv = "GD";
            }
            else //by default or after an empty value
            {
                img_AbductorV_D1.Visibility = System.Windows.Visibility.Visible;
                img_AbductorV_D1.Visibility = System.Windows.Visibility.Visible;
                CurrentExam.Exbo_Abductorv = "D";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Toggles the "G" part of Exbo_Flechisseurorteil with img_FlechisseurOrteil_G1, following
        /// the same state table as the other left handlers.
        /// </summary>
        private void ucLeftRight_LFlechisseurOrteil(object sender)
        {
            if (CurrentExam.Exbo_Flechisseurorteil == "G")
            {
                img_FlechisseurOrteil_G1.Visibility = System.Windows.Visibility.Collapsed;
                CurrentExam.Exbo_Flechisseurorteil = "";
            }
            else if (CurrentExam.Exbo_Flechisseurorteil == "GD")
            {
                img_FlechisseurOrteil_G1.Visibility = System.Windows.Visibility.Collapsed;
                CurrentExam.Exbo_Flechisseurorteil = "D";
            }
            else if (CurrentExam.Exbo_Flechisseurorteil == "D")
            {
                img_FlechisseurOrteil_G1.Visibility = System.Windows.Visibility.Visible;
                CurrentExam.Exbo_Flechisseurorteil = "GD";
            }
            else //by default or after an empty value
            {
                img_FlechisseurOrteil_G1.Visibility = System.Windows.Visibility.Visible;
                CurrentExam.Exbo_Flechisseurorteil = "G";
            }
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Toggles the "D" part of Exbo_Flechisseurorteil with img_FlechisseurOrteil_D1, following
        /// the same state table as the other right handlers.
        /// </summary>
        private void ucLeftRight_RFlechisseurOrteil(object sender)
        {
            if (CurrentExam.Exbo_Flechisseurorteil == "D")
            {
                img_FlechisseurOrteil_D1.Visibility = System.Windows.Visibility.Collapsed;
                CurrentExam.Exbo_Flechisseurorteil = "";
            }
            else if (CurrentExam.Exbo_Flechisseurorteil == "GD")
            {
                img_FlechisseurOrteil_D1.Visibility = System.Windows.Visibility.Collapsed;
                CurrentExam.Exbo_Flechisseurorteil = "G";
            }
            else if (CurrentExam.Exbo_Flechisseurorteil == "G")
            {
                img_FlechisseurOrteil_D1.Visibility = System.Windows.Visibility.Visible;
                CurrentExam.Exbo_Flechisseurorteil = "GD";
            }
            else //by default or after an empty value
            {
                img_FlechisseurOrteil_D1.Visibility = System.Windows.Visibility.Visible;
                img_FlechisseurOrteil_D1.Visibility = System.Windows.Visibility.Visible;
                CurrentExam.Exbo_Flechisseurorteil = "D";
            }
            UpdateAndSaveScreen();
        }

        private void ucLeftRight_LMembreInf(object sender)
        {
        }

        private void ucLeftRight_RMembreInf(object sender)
        {
        }


        /// <summary>
        /// Toggles left varus in Exbo_Varus and swaps the left foot image between varus and normal.
        /// Setting the left side clears "G" from Exbo_Valgus ("G" to "", "GD" to "D"), so the left
        /// foot is never marked both varus and valgus. For example, with Varus "D" and Valgus "GD",
        /// a click gives Varus "GD" and Valgus "D".
        /// </summary>
        private void lbl_Varus_LeftClicked(object sender)
        {
            // Null is treated like empty here, unlike the muscle toggles, where null falls to the
            // default branch. A non-empty value outside the four known states matches no branch
            // and leaves Exbo_Varus unchanged.
            if (string.IsNullOrEmpty(CurrentExam.Exbo_Varus))
            {
                CurrentExam.Exbo_Varus = "G";
                imgFootVarusLeft.Visibility = System.Windows.Visibility.Visible;
                imgFootNormalLeft.Visibility = System.Windows.Visibility.Collapsed;
                if (CurrentExam.Exbo_Valgus == "G")
                {
                    CurrentExam.Exbo_Valgus = "";
                }
                else if (CurrentExam.Exbo_Valgus == "GD")
                {
                    CurrentExam.Exbo_Valgus = "D";
                }
            }
            else if (CurrentExam.Exbo_Varus == "G")
            {
                CurrentExam.Exbo_Varus = "";
                imgFootVarusLeft.Visibility = System.Windows.Visibility.Collapsed;
                imgFootNormalLeft.Visibility = System.Windows.Visibility.Visible;
            }
            else if (CurrentExam.Exbo_Varus == "D")
            {
                CurrentExam.Exbo_Varus = "GD";
                imgFootVarusLeft.Visibility = System.Windows.Visibility.Visible;
                imgFootNormalLeft.Visibility = System.Windows.Visibility.Collapsed;
                if (CurrentExam.Exbo_Valgus == "G")
                {
                    CurrentExam.Exbo_Valgus = "";
                }
                else if (CurrentExam.Exbo_Valgus == "GD")
                {
                    CurrentExam.Exbo_Valgus = "D";
                }
            }
            else if (CurrentExam.Exbo_Varus == "GD")
            {
                CurrentExam.Exbo_Varus = "D";
                imgFootVarusLeft.Visibility = System.Windows.Visibility.Collapsed;
                imgFootNormalLeft.Visibility = System.Windows.Visibility.Visible;
            }
            // Runs for every branch: the left valgus image and the valgus label's left marker are
            // always cleared, whether varus was set or removed.
            imgFootValgusLeft.Visibility = System.Windows.Visibility.Collapsed;
            lbl_Valgus.LeftActive = false;
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right-hand counterpart of the left varus toggle: works on the "D" part of Exbo_Varus and
        /// clears "D" from Exbo_Valgus when right varus is set, so Valgus "GD" becomes "G".
        /// </summary>
        private void lbl_Varus_RightClicked(object sender)
        {
            if (string.IsNullOrEmpty(CurrentExam.Exbo_Varus))
            {
                CurrentExam.Exbo_Varus = "D";
                imgFootVarusRight.Visibility = System.Windows.Visibility.Visible;
                imgFootNormalRight.Visibility = System.Windows.Visibility.Collapsed;
                if (CurrentExam.Exbo_Valgus == "D")
                {
                    CurrentExam.Exbo_Valgus = "";
                }
                else if (CurrentExam.Exbo_Valgus == "GD")
                {
                    CurrentExam.Exbo_Valgus = "G";
                }
            }
            else if (CurrentExam.Exbo_Varus == "D")
            {
                CurrentExam.Exbo_Varus = "";
                imgFootVarusRight.Visibility = System.Windows.Visibility.Collapsed;
                imgFootNormalRight.Visibility = System.Windows.Visibility.Visible;
            }
            else if (CurrentExam.Exbo_Varus == "G")
            {
                CurrentExam.Exbo_Varus = "GD";
                imgFootVarusRight.Visibility = System.Windows.Visibility.Visible;
                imgFootNormalRight.Visibility = System.Windows.Visibility.Collapsed;
                if (CurrentExam.Exbo_Valgus == "D")
                {
                    CurrentExam.Exbo_Valgus = "";
                }
                else if (CurrentExam.Exbo_Valgus == "GD")
                {
                    CurrentExam.Exbo_Valgus = "G";
                }
            }
            else if (CurrentExam.Exbo_Varus == "GD")
            {
                CurrentExam.Exbo_Varus = "G";
                imgFootVarusRight.Visibility = System.Windows.Visibility.Collapsed;
                imgFootNormalRight.Visibility = System.Windows.Visibility.Visible;
            }
            // As on the left, the right valgus image and the valgus label's right marker are reset
            // after any branch.
            imgFootValgusRight.Visibility = System.Windows.Visibility.Collapsed;
            lbl_Valgus.RightActive = false;
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Toggles left valgus in Exbo_Valgus and swaps the left foot image between valgus and
        /// normal. Setting it clears "G" from Exbo_Varus and hides the left varus image inside the
        /// branch itself, because there is no unconditional reset after the branches, unlike in the
        /// varus handlers.
        /// </summary>
        private void lbl_Valgus_LeftClicked(object sender)
        {
            if (string.IsNullOrEmpty(CurrentExam.Exbo_Valgus))
            {
                CurrentExam.Exbo_Valgus = "G";
                imgFootValgusLeft.Visibility = System.Windows.Visibility.Visible;
                imgFootNormalLeft.Visibility = System.Windows.Visibility.Collapsed;
                imgFootVarusLeft.Visibility = System.Windows.Visibility.Collapsed;
                if (CurrentExam.Exbo_Varus == "G")
                {
                    CurrentExam.Exbo_Varus = "";
                    imgFootVarusLeft.Visibility = System.Windows.Visibility.Collapsed;
                }
                else if (CurrentExam.Exbo_Varus == "GD")
                {
                    CurrentExam.Exbo_Varus = "D";
                    imgFootVarusLeft.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            else if (CurrentExam.Exbo_Valgus == "G")
            {
                CurrentExam.Exbo_Valgus = "";
                imgFootValgusLeft.Visibility = System.Windows.Visibility.Collapsed;
                imgFootNormalLeft.Visibility = System.Windows.Visibility.Visible;
            }
            else if (CurrentExam.Exbo_Valgus == "D")
            {
                CurrentExam.Exbo_Valgus = "GD";
                imgFootValgusLeft.Visibility = System.Windows.Visibility.Visible;
                imgFootNormalLeft.Visibility = System.Windows.Visibility.Collapsed;
                imgFootVarusLeft.Visibility = System.Windows.Visibility.Collapsed;
                if (CurrentExam.Exbo_Varus == "G")
                {
                    CurrentExam.Exbo_Varus = "";
                }
                else if (CurrentExam.Exbo_Varus == "GD")
                {
                    CurrentExam.Exbo_Varus = "D";
                }
            }
            else if (CurrentExam.Exbo_Valgus == "GD")
            {
                CurrentExam.Exbo_Valgus = "D";
                imgFootValgusLeft.Visibility = System.Windows.Visibility.Collapsed;
                imgFootNormalLeft.Visibility = System.Windows.Visibility.Visible;
            }
            // Only the varus label's left marker is reset after the branches; the left varus image
            // is hidden only in the branches that set valgus.
            lbl_Varus.LeftActive = false;
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Toggles right valgus in Exbo_Valgus and clears "D" from Exbo_Varus when it is set, so
        /// Varus "GD" becomes "G" and Varus "D" becomes "".
        /// </summary>
        private void lbl_Valgus_RightClicked(object sender)
        {
            if (string.IsNullOrEmpty(CurrentExam.Exbo_Valgus))
            {
                CurrentExam.Exbo_Valgus = "D";
                imgFootValgusRight.Visibility = System.Windows.Visibility.Visible;
                imgFootNormalRight.Visibility = System.Windows.Visibility.Collapsed;
                if (CurrentExam.Exbo_Varus == "D")
                {
                    CurrentExam.Exbo_Varus = "";
                }
                else if (CurrentExam.Exbo_Varus == "GD")
                {
                    CurrentExam.Exbo_Varus = "G";
                }
            }
            else if (CurrentExam.Exbo_Valgus == "D")
            {
                CurrentExam.Exbo_Valgus = "";
                imgFootValgusRight.Visibility = System.Windows.Visibility.Collapsed;
                imgFootNormalRight.Visibility = System.Windows.Visibility.Visible;
            }
            else if (CurrentExam.Exbo_Valgus == "G")
            {
                CurrentExam.Exbo_Valgus = "GD";
                imgFootValgusRight.Visibility = System.Windows.Visibility.Visible;
                imgFootNormalRight.Visibility = System.Windows.Visibility.Collapsed;
                if (CurrentExam.Exbo_Varus == "D")
                {
                    CurrentExam.Exbo_Varus = "";
                }
                else if (CurrentExam.Exbo_Varus == "GD")
                {
                    CurrentExam.Exbo_Varus = "G";
                }
            }
            else if (CurrentExam.Exbo_Valgus == "GD")
            {
                CurrentExam.Exbo_Valgus = "G";
                imgFootValgusRight.Visibility = System.Windows.Visibility.Collapsed;
                imgFootNormalRight.Visibility = System.Windows.Visibility.Visible;
            }
            // Hides the right varus image after every branch, including when right valgus is
            // removed.
            imgFootVarusRight.Visibility = System.Windows.Visibility.Collapsed;
            lbl_Varus.RightActive = false;
            UpdateAndSaveScreen();
        }


        /// <summary>
        /// Asks the parent to open the exam identified by the current Exbo_ID.
        /// </summary>
        private void imgOpenExam_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            MyParent.OpenBackExamFromBackExamScreen(CurrentExam.Exbo_ID);
        }

        private void ExamOptions_BurgerClicked(object sender)
        {
            MyParent.OpenHistoryExtern();
        }

        /// <summary>
        /// Delegates cloning of the current exam to the parent, identified by its Exbo_ID.
        /// </summary>
        private void ExamOptions_CloneClicked(object sender)
        {
            MyParent.CloneBackExamination(CurrentExam.Exbo_ID);
        }

        /// <summary>
        /// Closes the comparison through the parent, passing the fixed key "back".
        /// </summary>
        private void ExamOptions_CloseClicked(object sender)
        {
            MyParent.CloseComparison("back");
        }


        #region Gestion Photos

        /// <summary>
        /// Adding a photo is refused while the consultation for the current appointment is locked:
        /// LockedBy returns a message, which is shown instead of opening the selector.
        /// </summary>
        private void imgPhoto_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            string lockedBy = PodosatDataProvider.LockedBy(Tools.CurrentPrat.Prac_ID, "consultation", Tools.CurrentAppointment.Appo_ID, Tools.CurrentLanguage);
            if (!string.IsNullOrEmpty(lockedBy))
            {
                LogManager.TorravexMessageBox(lockedBy, Tools.ProductName, false);
            }
            else
            {
                AddImageSelector();
            }
        }

        /// <summary>
        /// Places a new photo selector on top of grdMainContainer. Its three events decide what
        /// happens next: close removes it, camera swaps it for a camera view, and save stores the
        /// chosen file as a snapshot.
        /// </summary>
        private void AddImageSelector()
        {
            ucPhotoSelector ps = new ucPhotoSelector();
            ps.CloseClicked += new ucPhotoSelector.CloseClickedEventHandler(Ps_CloseClicked);
            ps.CameraOpened += new ucPhotoSelector.CameraOpenedEventHandler(Ps_CameraOpened);
            ps.Saved += new ucPhotoSelector.SavedEventHandler(Ps_Saved);
            grdMainContainer.Children.Add(ps);
        }

        /// <summary>
        /// Swaps the selector for a camera view. The selector's Description is passed to the camera
        /// so it comes back as the desc argument of Cam_ImageSaved and ends up in Comment.txt.
        /// </summary>
        private void Ps_CameraOpened(object sender)
        {
            grdMainContainer.Children.Remove(sender as ucPhotoSelector);
            ucCamera cam = new ucCamera((sender as ucPhotoSelector).Description);
            cam.ImageSaved += new ucCamera.ImageSavedEventHandler(Cam_ImageSaved);
            grdMainContainer.Children.Add(cam);
        }

        /// <summary>
        /// Stores a camera capture as a new snapshot folder, then closes the camera and reloads the
        /// thumbnails.
        /// </summary>
        private void Cam_ImageSaved(string imagePath, string desc)
        {
            try
            {
                // The folder name is SnapshotRoot with a timestamp appended directly, accurate to
                // the second. RefreshSnapShots lists only subfolders of SnapshotRoot, so the
                // result is listed only when SnapshotRoot ends with a path separator.
                string folder = SnapshotRoot + string.Format("{0:dd_MM_yyyy_HH_mm_ss}", DateTime.Now);
                Directory.CreateDirectory(folder);
                // File.Copy without overwrite throws when Snapshot.jpg already exists, for example
                // for two saves within the same second; the catch below logs it and the camera
                // view stays open.
                File.Copy(imagePath, folder + "\\Snapshot.jpg");
                using (FileStream fs = new FileStream(folder + "\\Comment.txt", FileMode.Create))
                {
                    // The description is written as UTF-8 bytes and FileMode.Create replaces any
                    // existing Comment.txt.
                    byte[] buffer = UTF8Encoding.UTF8.GetBytes(desc);
                    fs.Write(buffer, 0, buffer.Length);
                }
                // Removes the last child of grdMainContainer, which is the camera only while
                // nothing has been added after it in Ps_CameraOpened. This runs only after both
                // files are written, so a failure leaves the camera on screen.
                grdMainContainer.Children.Remove(grdMainContainer.Children[grdMainContainer.Children.Count - 1]);
                RefreshSnapShots();
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "CameraImageSaved", false);
            }
        }

        /// <summary>
        /// Stores the file picked in the selector as a new snapshot folder, in the same layout as
        /// Cam_ImageSaved: a timestamped folder with Snapshot.jpg and Comment.txt.
        /// </summary>
        private void Ps_Saved(object sender)
        {
            try
            {
                string folder = SnapshotRoot + string.Format("{0:dd_MM_yyyy_HH_mm_ss}", DateTime.Now);
                Directory.CreateDirectory(folder);
                // Copies from the selector's FilePath. A failure here is logged and leaves the
                // selector open, because its removal comes after the copy.
                File.Copy((sender as ucPhotoSelector).FilePath, folder + "\\Snapshot.jpg");
                (((sender as ucPhotoSelector)).Parent as Panel).Children.Remove(sender as ucPhotoSelector);
                // The selector is already removed at this point, so if writing the comment fails,
                // the folder stays with only Snapshot.jpg and the thumbnails are not refreshed.
                using (FileStream fs = new FileStream(folder + "\\Comment.txt", FileMode.Create))
                {
                    byte[] buffer = UTF8Encoding.UTF8.GetBytes((sender as ucPhotoSelector).Description);
                    fs.Write(buffer, 0, buffer.Length);
                }
                RefreshSnapShots();
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "SaveSnapshotBack", false);
            }
        }

        /// <summary>
        /// Rebuilds both thumbnail strips from disk: each subfolder of SnapshotRoot that holds a
        /// file named exactly Snapshot.jpg gives one 90 by 90 tile, and other files such as
        /// Comment.txt are skipped. Tiles follow the order returned by Directory.GetDirectories,
        /// which the framework does not guarantee to be sorted.
        /// </summary>
        private void RefreshSnapShots()
        {
            spImages.Children.Clear();
            spSummaryImages.Children.Clear();
            string[] directories = Directory.GetDirectories(SnapshotRoot);
            foreach (string directory in directories)
            {
                string[] files = Directory.GetFiles(directory);
                foreach (string file in files)
                {
                    if (Path.GetFileName(file) == "Snapshot.jpg")
                    {
                        // Tag keeps the full image path, which Brd_MouseLeftButtonUp reads to open
                        // that image in the comparator.
                        Border brdImg = new Border()
                        {
                            Width = 90,
                            Height = 90,
                            CornerRadius = new CornerRadius(5),
                            Margin = new Thickness(10, 0, 0, 0),
                            Background = ExamCore.GetImageSourceFromFile(file),
                            Tag = file,
                            Cursor = Cursors.Hand
                        };
                        // ReadOnly picks the strip: read-only tiles go to spSummaryImages with a
                        // left margin, editable ones to spImages with a top margin, which spaces
                        // tiles for a vertical list.
                        if (ReadOnly)
                        {
                            spSummaryImages.Children.Add(brdImg);
                            brdImg.MouseLeftButtonUp += new MouseButtonEventHandler(Brd_MouseLeftButtonUp);
                            brdImg.Margin = new Thickness(10, 0, 0, 0);
                        }
                        else
                        {
                            spImages.Children.Add(brdImg);
                            brdImg.MouseLeftButtonUp += new MouseButtonEventHandler(Brd_MouseLeftButtonUp);
                            brdImg.Margin = new Thickness(0, 10, 0, 0);
                        }
                    }
                }
            }
            // The compare button is hidden when the editing strip holds fewer than two thumbnails,
            // which is always the case in read-only mode. It is shown again once there are two or more.
            if (spImages.Children.Count <= 1)
            {
                imgCompare.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                imgCompare.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Opens the clicked thumbnail alone in the comparator area, spanning both columns. Any
        /// comparator already there is cleared first, so only one view is on screen at a time.
        /// </summary>
        private void Brd_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ucImageComparator ic = new ucImageComparator((sender as Border).Tag.ToString());
            Grid.SetColumnSpan(ic, 2);
            grdCompare.Children.Clear();
            ic.CloseClicked += new ucImageComparator.CloseClickedEventHandler(Comp_CloseClicked);
            ic.CompareClicked += new ucImageComparator.CompareClickedEventhandler(Comp_CompareClicked);
            ic.PhotoClicked += new ucImageComparator.PhotoClickedEventHandler(Comp_PhotoClicked);
            grdCompare.Children.Add(ic);
            brdImageCompare.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Leaving the comparator to add a photo: the comparator area is emptied and hidden before
        /// a new selector is placed on grdMainContainer.
        /// </summary>
        private void Comp_PhotoClicked(object sender)
        {
            grdCompare.Children.Clear();
            brdImageCompare.Visibility = System.Windows.Visibility.Collapsed;
            AddImageSelector();
        }

        /// <summary>
        /// Hides the single or dual comparator view and opens the popup used to choose two images.
        /// </summary>
        private void Comp_CompareClicked(object sender)
        {
            grdCompare.Children.Clear();
            brdImageCompare.Visibility = System.Windows.Visibility.Collapsed;
            ShowComparatorPopup();
        }

        /// <summary>
        /// Closing the comparator reloads the thumbnails from disk, so any folder change made while
        /// it was open shows up in the strips.
        /// </summary>
        private void Comp_CloseClicked(object sender)
        {
            grdCompare.Children.Clear();
            brdImageCompare.Visibility = System.Windows.Visibility.Collapsed;
            RefreshSnapShots();
        }

        /// <summary>
        /// Removes the selector from whatever panel holds it, without saving anything.
        /// </summary>
        private void Ps_CloseClicked(object sender)
        {
            (((sender as ucPhotoSelector)).Parent as Panel).Children.Remove(sender as ucPhotoSelector);
        }

        private void imgCompare_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ShowComparatorPopup();
        }

        /// <summary>
        /// Creates a new comparator popup over SnapshotRoot and sets it as the only child of
        /// brdPopup, replacing any earlier one. The popup's Saved event leads to the side-by-side
        /// view and its CloseClicked event just hides it.
        /// </summary>
        private void ShowComparatorPopup()
        {
            ucImageComparatorPopup icp = new ucImageComparatorPopup(SnapshotRoot);
            icp.CloseClicked += new ucImageComparatorPopup.CloseClickedEventHandler(Ic_CloseClicked);
            icp.Saved += new ucImageComparatorPopup.SavedEventHandler(Ic_Saved);
            brdPopup.Child = icp;
            brdPopup.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Builds the side-by-side view from the two paths chosen in the popup: first image in
        /// column 0 with a 5-pixel right gap, second in column 1. Both views share the same
        /// handlers, and each handler clears grdCompare, so any action on either view closes both.
        /// </summary>
        private void Ic_Saved(object sender)
        {
            grdCompare.Children.Clear();
            ucImageComparator ic1 = new ucImageComparator((sender as ucImageComparatorPopup).FirstImagePath);
            Grid.SetColumn(ic1, 0);
            ic1.Margin = new Thickness(0, 0, 5, 0);
            ic1.CloseClicked += new ucImageComparator.CloseClickedEventHandler(Comp_CloseClicked);
            ic1.CompareClicked += new ucImageComparator.CompareClickedEventhandler(Comp_CompareClicked);
            ic1.PhotoClicked += new ucImageComparator.PhotoClickedEventHandler(Comp_PhotoClicked);
            grdCompare.Children.Add(ic1);
            ucImageComparator ic2 = new ucImageComparator((sender as ucImageComparatorPopup).SecondImagePath);
            Grid.SetColumn(ic2, 1);
            ic2.CloseClicked += new ucImageComparator.CloseClickedEventHandler(Comp_CloseClicked);
            ic2.CompareClicked += new ucImageComparator.CompareClickedEventhandler(Comp_CompareClicked);
            ic2.PhotoClicked += new ucImageComparator.PhotoClickedEventHandler(Comp_PhotoClicked);
            grdCompare.Children.Add(ic2);
            brdImageCompare.Visibility = System.Windows.Visibility.Visible;
            // The popup is hidden and detached only after both views are built, so their paths are
            // read from a popup that is still attached.
            brdPopup.Visibility = System.Windows.Visibility.Collapsed;
            brdPopup.Child = null;
        }

        /// <summary>
        /// Dismisses the popup and detaches it; the comparator area is left as it was.
        /// </summary>
        private void Ic_CloseClicked(object sender)
        {
            brdPopup.Visibility = System.Windows.Visibility.Collapsed;
            brdPopup.Child = null;
        }

        #endregion

        #region Combo box et texte libre

        /// <summary>
        /// Runs when the drop-down closes; if nothing is selected, nothing is stored. The selected
        /// item is expected to be a ComboBoxItem with a Tag, whose text is saved to
        /// Exbo_txtIneqFront and written at once with UpdateBodyExamen rather than
        /// UpdateAndSaveScreen.
        /// </summary>
        private void CMBX_DropDownClosed(object sender, EventArgs e)
        {
            if (CMBX.SelectedItem != null)
            {
                CurrentExam.Exbo_txtIneqFront = ((CMBX.SelectedItem as ComboBoxItem).Tag).ToString();
                PodosatDataProvider.UpdateBodyExamen(CurrentExam);
            }
        }

        /// <summary>
        /// Writes the title to the database on every text change, including each keystroke and
        /// changes made from code.
        /// </summary>
        private void txtTitle_TextChanged(object sender, TextChangedEventArgs e)
        {
            CurrentExam.Ex_BackTitle = txtTitle.Text;
            PodosatDataProvider.UpdateBodyExamen(CurrentExam);
        }

        #endregion

        #region Display

        /// <summary>
        /// Fills the left/right controls from CurrentExam. It only searches tabs whose content is a
        /// ScrollViewer holding a StackPanel, and within that only the direct children of its
        /// WrapPanels. Each control's Tag names a CurrentExam property that is read by reflection.
        /// </summary>
        private void InitTexts()
        {
            foreach (TabItem tab in tbTabs.Items)
            {
                if (tab.Content is ScrollViewer && (tab.Content as ScrollViewer).Content is StackPanel)
                {
                    foreach (var child in ((tab.Content as ScrollViewer).Content as StackPanel).Children)
                    {
                        if (child is WrapPanel)
                        {
                            foreach (var uc_inwp in (child as WrapPanel).Children)
                            {
                                if (uc_inwp is ucLeftRight && (uc_inwp as ucLeftRight).Tag != null)
                                {
                                    string prop = (uc_inwp as ucLeftRight).Tag.ToString();
                                    // GetProperty matches the name exactly and returns null for an
                                    // unknown name, so a Tag that names no property of CurrentExam
                                    // makes this line throw.
                                    object val = CurrentExam.GetType().GetProperty(prop).GetValue(CurrentExam);
                                    // Null or empty values leave the control's current Text as it
                                    // is instead of clearing it.
                                    if (val != null && val.ToString() != string.Empty)
                                    {
                                        (uc_inwp as ucLeftRight).Text = val.ToString();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Runs after all the texts are filled, so the display mode is applied to controls that
            // already hold their values.
            InitDisplay(EmptyExam);
        }

        /// <summary>
        /// Switches between the Save button for an empty exam and the Edit button otherwise.
        /// ExamCore.HideShowEmptyLabels is called on the tabs only in the non-empty case.
        /// </summary>
        private void InitDisplay(bool empty)
        {
            if (empty)
            {
                btnSave.Visibility = Visibility.Visible;
                btnEdit.Visibility = Visibility.Collapsed;
            }
            else
            {
                btnEdit.Visibility = Visibility.Visible;
                btnSave.Visibility = Visibility.Collapsed;
                ExamCore.HideShowEmptyLabels(true, tbTabs);
            }
        }

        #endregion
    }
}
