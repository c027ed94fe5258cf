using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PodosatControls.SecondaryControls.Examinations;
using P7DataCenter;
using System.ComponentModel;
using PodosatControls;
using PodosatControls.SecondaryControls.Camera;
using PodosatLogManager;
using SelsaLia.CustomClasses;
using Telerik.Windows.Controls;
using LanbeTo.ClientPart;

namespace SelsaLia
{
    public partial class FaceExam : UserControl
    {
        #region Lig Int Pel
        /// <summary>  
        /// Method <c>ucLeftRight_RLigament</c> changes the colour of the yellow triangle , for the “Int Pel” element , on the right side.  
        /// If “GD”=>  “D”,  If “D”=> display  nothing.  
        /// If “G”=>  “GD”, If “” => “D”
        /// </summary>  
        private void ucLeftRight_RLigament(object sender)
        {
            // Left and right share one string: "G" means the left marker is set and "D" the right,
            // so "GD" is both. This handler only adds or removes the "D" part. For example, "G"
            // becomes "GD" and "GD" becomes "G".
            if (CurrentExam.Exbo_Ligament == "D")
            {
                // Only the right-side image is changed. The left image keeps showing whatever the
                // "G" part says.
                img_Ligament_D1.Visibility = Visibility.Hidden;
                CurrentExam.Exbo_Ligament = "";
            }
            else if (CurrentExam.Exbo_Ligament == "GD")
            {
                img_Ligament_D1.Visibility = System.Windows.Visibility.Hidden;
                CurrentExam.Exbo_Ligament = "G";
            }
            else if (CurrentExam.Exbo_Ligament == "G")
            {
                img_Ligament_D1.Visibility = System.Windows.Visibility.Visible;
                CurrentExam.Exbo_Ligament = "GD";
            }
            else
            {
                // Any value other than "D", "GD" or "G", including null, is treated as empty and
                // becomes "D".
                img_Ligament_D1.Visibility = System.Windows.Visibility.Visible;
                CurrentExam.Exbo_Ligament = "D";
            }
            UpdateAndSaveScreen();
        }
        /// <summary>  
        /// Method <c>ucLeftRight_LPatte</c> changes the colour of the dark-blue triangle , for the “Int Pel” element , on the left side.  
        /// If “GD”=>  “D”,  If “D”=> “GD”.  
        /// If “G”=>  nothing, If “” => “G”
        /// </summary>  
        private void ucLeftRight_LPatte(object sender)
        {
            // The left handler mirrors the right one by adding or removing only the "G" part. "D"
            // becomes "GD", "GD" becomes "D", "G" becomes "", and anything else becomes "G".
            if (CurrentExam.Exbo_Patte == "G")
            {
                img_Patte_G1.Visibility = Visibility.Hidden;
                CurrentExam.Exbo_Patte = "";
            }
            else if (CurrentExam.Exbo_Patte == "GD")
            {
                img_Patte_G1.Visibility = System.Windows.Visibility.Hidden;
                CurrentExam.Exbo_Patte = "D";
            }
            else if (CurrentExam.Exbo_Patte == "D")
            {
                img_Patte_G1.Visibility = System.Windows.Visibility.Visible;
                CurrentExam.Exbo_Patte = "GD";
            }
            else
            {
                img_Patte_G1.Visibility = System.Windows.Visibility.Visible;
                CurrentExam.Exbo_Patte = "G";
            }
            UpdateAndSaveScreen();
        }
        /// <summary>  
        /// Method <c>ucLeftRight_RPatte</c> changes the colour of the dark-blue triangle , for the “Int Pel” element , on the right side.  
        /// If “GD”=>  “G”,  If “G”=> “GD”.  
        /// If “D”=>  nothing, If “” => “D”.
        /// </summary>  
        private void ucLeftRight_RPatte(object sender)
        {
            // This handler writes the same Exbo_Patte field as ucLeftRight_LPatte, so the "G" set
            // there must survive here. "G" plus a right click gives "GD".
            if (CurrentExam.Exbo_Patte == "D")
            {
                img_Patte_D1.Visibility = Visibility.Hidden;
                CurrentExam.Exbo_Patte = "";
            }
            else if (CurrentExam.Exbo_Patte == "GD")
            {
                img_Patte_D1.Visibility = System.Windows.Visibility.Hidden;
                CurrentExam.Exbo_Patte = "G";
            }
            else if (CurrentExam.Exbo_Patte == "G")
            {
                img_Patte_D1.Visibility = System.Windows.Visibility.Visible;
                CurrentExam.Exbo_Patte = "GD";
            }
            else
            {
                img_Patte_D1.Visibility = System.Windows.Visibility.Visible;
                CurrentExam.Exbo_Patte = "D";
            }
            UpdateAndSaveScreen();
        }
        /// <summary>  
        /// Method <c>ucLeftRight_LTibial</c> changes the colour of the light-blue triangle , for the “Int Pel” element , on the left side.  
        /// If “GD”=>  “D”,  If “D”=> “GD”.  
        /// If “G”=>  nothing, If “” => “G”.
        /// </summary>  
        private void ucLeftRight_LTibial(object sender)
        {
            // Left and right Tibial share Exbo_Tibial, so this branch must leave any "D" in place.
            if (CurrentExam.Exbo_Tibial == "G")
            {
                img_Tibial_G1.Visibility = Visibility.Hidden;
                CurrentExam.Exbo_Tibial = "";
            }
            else if (CurrentExam.Exbo_Tibial == "GD")
            {
                img_Tibial_G1.Visibility = System.Windows.Visibility.Hidden;
                CurrentExam.Exbo_Tibial = "D";
            }
            else if (CurrentExam.Exbo_Tibial == "D")
            {
                img_Tibial_G1.Visibility = System.Windows.Visibility.Visible;
                CurrentExam.Exbo_Tibial = "GD";
            }
            else
            {
                img_Tibial_G1.Visibility = System.Windows.Visibility.Visible;
                CurrentExam.Exbo_Tibial = "G";
            }
            UpdateAndSaveScreen();
        }
        /// <summary>  
        /// Method <c>ucLeftRight_RTibial</c> changes the colour of the light-blue triangle , for the “Int Pel” element , on the right side.  
        /// If “GD”=>  “G”,  If “G”=> “GD”.  
        /// If “D”=>  “” nothing, If “” => “D”.
        /// </summary>  
        private void ucLeftRight_RTibial(object sender)
        {
            if (CurrentExam.Exbo_Tibial == "D")
            {
                img_Tibial_D1.Visibility = Visibility.Hidden;
                CurrentExam.Exbo_Tibial = "";
            }
            else if (CurrentExam.Exbo_Tibial == "GD")
            {
                img_Tibial_D1.Visibility = System.Windows.Visibility.Hidden;
                CurrentExam.Exbo_Tibial = "G";
            }
            else if (CurrentExam.Exbo_Tibial == "G")
            {
                img_Tibial_D1.Visibility = System.Windows.Visibility.Visible;
                CurrentExam.Exbo_Tibial = "GD";
            }
            else
            {
                img_Tibial_D1.Visibility = System.Windows.Visibility.Visible;
                CurrentExam.Exbo_Tibial = "D";
            }
            UpdateAndSaveScreen();
        }
        #endregion

        #region Ext Orteils
        /// <summary>  
        /// Method <c>ucLeftRight_LCEOrteils</c> changes the colour of the piece of pill-box , for the “Ext Orteils” element , on the left side.  
        /// If “GD”=>  “D”,  If “D”=> “GD”.  
        /// If “G”=>  nothing, If “” => “G”.
        /// </summary>  
        private void ucLeftRight_LCEOrteils(object sender)
        {
            // Left and right Extensor share Exbo_Extensor. With "GD", a left click gives "D" and a
            // right click gives "G".
            if (CurrentExam.Exbo_Extensor == "G")
            {
                img_Extensor_G1.Visibility = Visibility.Hidden;
                CurrentExam.Exbo_Extensor = "";
            }
            else if (CurrentExam.Exbo_Extensor == "GD")
            {
                img_Extensor_G1.Visibility = System.Windows.Visibility.Hidden;
                CurrentExam.Exbo_Extensor = "D";
            }
            else if (CurrentExam.Exbo_Extensor == "D")
            {
                img_Extensor_G1.Visibility = System.Windows.Visibility.Visible;
                CurrentExam.Exbo_Extensor = "GD";
            }
            else
            {
                img_Extensor_G1.Visibility = System.Windows.Visibility.Visible;
                CurrentExam.Exbo_Extensor = "G";
            }
            UpdateAndSaveScreen();
        }
        /// <summary>  
        /// Method <c>ucLeftRight_RCEOrteils</c> changes the colour of the piece of pill-box , for the “Ext Orteils” element , on the right side.  
        /// If “GD”=>  “G”,  If “G”=> “GD”.  
        /// If “D”=>  “” nothing, If “” => “D”.
        /// </summary>  
        private void ucLeftRight_RCEOrteils(object sender)
        {
            if (CurrentExam.Exbo_Extensor == "D")
            {
                img_Extensor_D1.Visibility = Visibility.Hidden;
                CurrentExam.Exbo_Extensor = "";
            }
            else if (CurrentExam.Exbo_Extensor == "GD")
            {
                img_Extensor_D1.Visibility = System.Windows.Visibility.Hidden;
                CurrentExam.Exbo_Extensor = "G";
            }
            else if (CurrentExam.Exbo_Extensor == "G")
            {
                img_Extensor_D1.Visibility = System.Windows.Visibility.Visible;
                CurrentExam.Exbo_Extensor = "GD";
            }
            else
            {
                img_Extensor_D1.Visibility = System.Windows.Visibility.Visible;
                CurrentExam.Exbo_Extensor = "D";
            }
            UpdateAndSaveScreen();
        }
        #endregion

        private void btnLArrowCeintureScapulaire_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnRArrowCeinturescapulaire_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnLArrowCeinturePelvienne_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnRArrowCeinturePelvienne_Click(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>  
        /// Method <c>imgOpenExam_MouseLeftButtonUp</c> opens the exam when click on the image of exam .  
        /// </summary>  
        private void imgOpenExam_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The exam is opened by its ID, not by passing this instance.
            MyParent.OpenFrontExamFromFrontExamScreen(CurrentExam.Exbo_ID);
        }
        /// <summary>  
        /// Method <c>ExamOptions_BurgerClicked</c> opens the exams history when click on burger .  
        /// </summary>  
        private void ExamOptions_BurgerClicked(object sender)
        {
            MyParent.OpenHistoryExtern();
        }
        /// <summary>  
        /// Method <c>ExamOptions_CloneClicked</c> clone the current exam when click on Clone Button .  
        /// </summary>  
        private void ExamOptions_CloneClicked(object sender)
        {
            MyParent.CloneFrontExamination(CurrentExam.Exbo_ID);
        }
        /// <summary>  
        /// Method <c>ExamOptions_CloseClicked</c> close or removes the current exam when click on Close Button .  
        /// </summary>  
        private void ExamOptions_CloseClicked(object sender)
        {
            MyParent.CloseComparison("front");
        }
        /// <summary>  
        /// Method <c>imgPhoto_MouseLeftButtonUp</c> opens the photo selector when click on the camera .  
        /// </summary>  
        private void imgPhoto_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A non-empty string from LockedBy means another user holds the consultation. The
            // selector opens only when it returns null or empty.
            string lockInfo = PodosatDataProvider.LockedBy(Tools.CurrentPrat.Prac_ID, "consultation", Tools.CurrentAppointment.Appo_ID, Tools.CurrentLanguage);
            if (!string.IsNullOrEmpty(lockInfo))
            {
                LogManager.TorravexMessageBox(lockInfo, Tools.ProductName, false);
            }
            else
            {
                AddImageSelector();
            }
        }
        /// <summary>  
        /// Method <c>AddImageSelector</c> initializez photo selector on  image selector .  
        /// </summary>  
        private void AddImageSelector()
        {
            ucPhotoSelector ps = new ucPhotoSelector();
            ps.CloseClicked += Ps_CloseClicked;
            ps.CameraOpened += Ps_CameraOpened;
            ps.Saved += Ps_Saved;
            grdMainContainer.Children.Add(ps);
        }
        /// <summary>  
        /// Method <c>Ps_CameraOpened</c> manages camera opening .  
        /// </summary>  
        private void Ps_CameraOpened(object sender)
        {
            // The selector is swapped for the camera, so only one of them is in the container. The
            // description typed in the selector is passed on so it is saved with the camera image.
            grdMainContainer.Children.Remove(sender as ucPhotoSelector);
            ucCamera cc = new ucCamera((sender as ucPhotoSelector).Description);
            cc.ImageSaved += Cam_ImageSaved;
            grdMainContainer.Children.Add(cc);
        }
        /// <summary>  
        /// Method <c>Cam_ImageSaved</c> manages image saving  .  
        /// </summary>  
        private void Cam_ImageSaved(string imagePath, string desc)
        {
            try
            {
                // The folder name is the current time to the second. A second save within the same
                // second targets the same folder, and File.Copy without overwrite then throws.
                // That is logged below.
                string filePath = SnapshotRoot + string.Format("{0:dd_MM_yyyy_HH_mm_ss}", DateTime.Now);
                Directory.CreateDirectory(filePath);

                File.Copy(imagePath, filePath + "\\Snapshot.jpg");
                using (FileStream fs = new FileStream(filePath + "\\Comment.txt", FileMode.Create))
                {
                    byte[] descByte = Encoding.UTF8.GetBytes(desc);
                    fs.Write(descByte, 0, descByte.Length);
                }
                // This assumes the camera is the last child added to grdMainContainer. If the copy
                // throws, this line is skipped and the camera stays open.
                grdMainContainer.Children.Remove(grdMainContainer.Children[grdMainContainer.Children.Count - 1]);
                RefreshSnapShots();
            }
            catch (Exception exc)
            {
                LogManager.ParseError(exc, "CameraImageSaved", false);
            }
        }
        /// <summary>  
        /// Method <c>Ps_Saved</c> saves the image to the PC  .  
        /// </summary>  
        private void Ps_Saved(object sender)
        {
            try
            {
                string filePath = SnapshotRoot + string.Format("{0:dd_MM_yyyy_HH_mm_ss}", DateTime.Now);
                Directory.CreateDirectory(filePath);

                // The selector is removed only after the copy succeeds. A failed copy leaves it
                // open and logs the error.
                File.Copy((sender as ucPhotoSelector).FilePath, filePath + "\\Snapshot.jpg");
                ((sender as ucPhotoSelector).Parent as Panel).Children.Remove(sender as ucPhotoSelector);

                // FileMode.Create overwrites an existing Comment.txt. Encoding.UTF8.GetBytes
                // writes no byte-order mark.
                using (FileStream fs = new FileStream(filePath + "\\Comment.txt", FileMode.Create))
                {
                    byte[] descByte = Encoding.UTF8.GetBytes((sender as ucPhotoSelector).Description);
                    fs.Write(descByte, 0, descByte.Length);
                }
                RefreshSnapShots();
            }
            catch (Exception exc)
            {
                LogManager.ParseError(exc, "SaveSnapshotFront", false);
            }
        }
        /// <summary>  
        /// Method <c>RefreshSnapShots</c> refreshes image list
        /// </summary>  
        private void RefreshSnapShots()
        {
            spImages.Children.Clear();
            spSummaryImages.Children.Clear();

            // SnapshotRoot must exist. Directory.GetDirectories throws otherwise.
            foreach (string dir in Directory.GetDirectories(SnapshotRoot))
            {
                foreach (string file in Directory.GetFiles(dir))
                {
                    // Only a file named exactly "Snapshot.jpg" is shown, and the comparison is
                    // case-sensitive. Comment.txt and other files are skipped.
                    if (Path.GetFileName(file) == "Snapshot.jpg")
                    {
                        Border brd = new Border();
                        brd.Width = 90; brd.Height = 90; brd.CornerRadius = new CornerRadius(5);
                        brd.Margin = new System.Windows.Thickness(10, 0, 0, 0);
                        brd.Background = ExamCore.GetImageSourceFromFile(file);
                        brd.Tag = file;
                        brd.Cursor = Cursors.Hand;
                        // Read-only mode fills only the summary strip, so spImages stays empty and
                        // the compare button is hidden below.
                        if (ReadOnly)
                        {
                            spSummaryImages.Children.Add(brd);
                            // Setting the margin after the earlier assignment overrides it, so the
                            // last value wins.
                            brd.Margin = new System.Windows.Thickness(10, 0, 0, 0);
                            brd.MouseLeftButtonUp += Brd_MouseLeftButtonUp;
                        }
                        else
                        {
                            spImages.Children.Add(brd);
                            brd.MouseLeftButtonUp += Brd_MouseLeftButtonUp;
                            brd.Margin = new System.Windows.Thickness(0, 10, 0, 0);
                        }
                    }
                }
            }
            // Comparing needs at least two photos. With zero or one the button is hidden, and
            // with two or more it is shown again.
            if (spImages.Children.Count <= 1)
            {
                imgCompare.Visibility = Visibility.Hidden;
            }
            else
            {
                imgCompare.Visibility = Visibility.Visible;
            }
        }
        /// <summary>  
        /// Method <c>Brd_MouseLeftButtonUp</c> manages the click on image  .  
        /// </summary>  
        private void Brd_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Tag holds the full path of the Snapshot.jpg set in RefreshSnapShots.
            ucImageComparator uc = new ucImageComparator((sender as Border).Tag.ToString());
            // A single photo spans both columns. Ic_Saved puts two photos in columns 0 and 1.
            Grid.SetColumnSpan(uc, 2);
            // Clearing first keeps at most one comparator in the grid.
            grdCompare.Children.Clear();
            uc.CloseClicked += Comp_CloseClicked;
            uc.CompareClicked += Comp_CompareClicked;
            uc.PhotoClicked += Comp_PhotoClicked;
            grdCompare.Children.Add(uc);

            brdImageCompare.Visibility = Visibility.Visible;
        }
        /// <summary>  
        /// Method <c>Comp_PhotoClicked</c> closes the comparator and opens the photo selector  .  
        /// </summary>  
        private void Comp_PhotoClicked(object sender)
        {
            grdCompare.Children.Clear();
            brdImageCompare.Visibility = Visibility.Hidden;
            AddImageSelector();
        }
        /// <summary>  
        /// Method <c>Comp_CompareClicked</c> manages if we click on Compare button  .  
        /// </summary>  
        private void Comp_CompareClicked(object sender)
        {
            grdCompare.Children.Clear();
            brdImageCompare.Visibility = Visibility.Hidden;
            ShowComparatorPopup();
        }
        /// <summary>  
        /// Method <c>Comp_CloseClicked</c> manages what happens if we click on close button  .  
        /// </summary>  
        private void Comp_CloseClicked(object sender)
        {
            grdCompare.Children.Clear();
            brdImageCompare.Visibility = Visibility.Hidden;
            RefreshSnapShots();
        }
        /// <summary>  
        /// Method <c>Ps_CloseClicked</c> closes the component of the image selector.  
        /// </summary>  
        private void Ps_CloseClicked(object sender)
        {
            ((sender as ucPhotoSelector).Parent as Panel).Children.Remove(sender as ucPhotoSelector);
        }
        /// <summary>  
        /// Method <c>imgCompare_MouseLeftButtonUp</c> manages if we click on compare button.  
        /// </summary>  
        private void imgCompare_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ShowComparatorPopup();
        }
        /// <summary>  
        /// Method <c>ShowComparatorPopup</c> shows the comparator  .  
        /// </summary>  
        private void ShowComparatorPopup()
        {
            ucImageComparatorPopup ip = new ucImageComparatorPopup(SnapshotRoot);
            ip.CloseClicked += Ic_CloseClicked;
            ip.Saved += Ic_Saved;
            brdPopup.Child = ip;
            brdPopup.Visibility = Visibility.Visible;
        }
        /// <summary>  
        /// Method <c>Ic_Saved</c> manages the save event of the comparator.  
        /// </summary>  
        private void Ic_Saved(object sender)
        {
            grdCompare.Children.Clear();
            ucImageComparator uc = new ucImageComparator((sender as ucImageComparatorPopup).FirstImagePath);
            Grid.SetColumn(uc, 0);
            uc.Margin = new System.Windows.Thickness(0, 0, 5, 0);
            uc.CloseClicked += Comp_CloseClicked;
            uc.CompareClicked += Comp_CompareClicked;
            uc.PhotoClicked += Comp_PhotoClicked;
            grdCompare.Children.Add(uc);
            ucImageComparator uc2 = new ucImageComparator((sender as ucImageComparatorPopup).SecondImagePath);
            Grid.SetColumn(uc2, 1);
            uc2.CloseClicked += Comp_CloseClicked;
            uc2.CompareClicked += Comp_CompareClicked;
            uc2.PhotoClicked += Comp_PhotoClicked;
            grdCompare.Children.Add(uc2);

            brdImageCompare.Visibility = Visibility.Visible;
            brdPopup.Visibility = Visibility.Hidden;
            // Clearing Child after hiding drops the popup and its handlers, so the next
            // ShowComparatorPopup starts fresh.
            brdPopup.Child = null;
        }
        /// <summary>  
        /// Method <c>Ic_CloseClicked</c> manages the close button of the comparator.  
        /// </summary>  
        private void Ic_CloseClicked(object sender)
        {
            brdPopup.Visibility = Visibility.Hidden;
            brdPopup.Child = null;
        }
        /// <summary>  
        /// Method <c>CMBX_DropDownClosed</c> manages what happens when we close  combobox that contains our Comment Texts.  
        /// </summary>  
        private void CMBX_DropDownClosed(object sender, EventArgs e)
        {
            if (CMBX.SelectedItem != null)
            {
                // The stored value is the item's Tag, not its displayed text. Every item must be a
                // ComboBoxItem with a non-null Tag, or this line throws.
                CurrentExam.Exbo_txtIneqFront = (CMBX.SelectedItem as ComboBoxItem).Tag.ToString();
                PodosatDataProvider.UpdateBodyExamen(CurrentExam);
            }
        }
        /// <summary>  
        /// Method <c>txtTitle_TextChanged</c> manages what happens when we type on title field.  
        /// </summary> 
        private void txtTitle_TextChanged(object sender, TextChangedEventArgs e)
        {
            // TextChanged fires on every keystroke and on programmatic changes, so the exam is
            // written once per character typed.
            CurrentExam.Ex_Title = txtTitle.Text;
            PodosatDataProvider.UpdateBodyExamen(CurrentExam);
        }
        /// <summary>  
        /// Method <c>InitTexts</c> shows our texts.  
        /// </summary>  
        private void InitTexts()
        {
            foreach (TabItem ti in tbTabs.Items)
            {
                // Only controls nested as tab, ScrollViewer, StackPanel, WrapPanel, ucLeftRight
                // are filled. A ucLeftRight placed anywhere else is not loaded.
                if (ti.Content is ScrollViewer && (ti.Content as ScrollViewer).Content is StackPanel)
                {

                    foreach (var item in ((ti.Content as ScrollViewer).Content as StackPanel).Children)
                    {
                        if (item is WrapPanel)
                        {
                            foreach (var child in (item as WrapPanel).Children)
                            {
                                if (child is ucLeftRight && (child as ucLeftRight).Tag != null)
                                {
                                    string tag = (child as ucLeftRight).Tag.ToString();
                                    // The Tag must name a public property of the exam's type.
                                    // Otherwise GetProperty returns null and this line throws.
                                    var valueOfProp = CurrentExam.GetType().GetProperty(tag).GetValue(CurrentExam);
                                    // Null or empty values leave the control's current text
                                    // unchanged.
                                    if (valueOfProp != null && valueOfProp.ToString() != string.Empty)
                                    {
                                        (child as ucLeftRight).Text = valueOfProp.ToString();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // A new, empty exam opens ready for input with Save shown. An existing one opens in
            // display mode with empty labels hidden.
            InitDisplay(EmptyExam);
        }
        /// <summary>  
        /// Method <c>InitDisplay</c> shows Edit button or Save button  .  
        /// </summary>  
        private void InitDisplay(bool empty)
        {
            if (empty)
            {
                btnSave.Visibility = Visibility.Visible;
                btnEdit.Visibility = Visibility.Hidden;
            }
            else
            {
                btnEdit.Visibility = Visibility.Visible;
                btnSave.Visibility = Visibility.Hidden;
                ExamCore.HideShowEmptyLabels(true, tbTabs);
            }
        }
        /// <summary>  
        /// Method <c>CommentChanged</c> manages what happens if we change (something) .  
        /// </summary>  
        private void CommentChanged(object sender)
        {
            // The same Tag-to-property mapping as InitTexts applies. The property must accept a
            // string.
            string tag = (sender as ucLeftRight).Tag.ToString();
            string valueOfProp = (sender as ucLeftRight).Text;
            CurrentExam.GetType().GetProperty(tag).SetValue(CurrentExam, valueOfProp);
            // Focus is given back to the text box after saving so typing can continue.
            UpdateAndSaveScreen();
            (sender as ucLeftRight).FocusTextBox();
        }
        /// <summary>  
        /// Method <c>btnEdit_Click</c> activates edit mode on "Edit" button click  .  
        /// </summary>  
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            EditMode();
        }
        /// <summary>  
        /// Method <c>EditMode</c> activates edit mode  .  
        /// </summary>  
        private void EditMode()
        {

            // The buttons switch even without update rights, but the controls are enabled only
            // when CanUpdate is true.
            btnSave.Visibility = Visibility.Visible;
            btnEdit.Visibility = Visibility.Hidden;
            ExamCore.HideShowEmptyLabels(false, tbTabs);

            if (CanUpdate)
            {
                EnableControls();
            }
        }
        /// <summary>  
        /// Method <c>btnSave_Click</c> activates save mode on "Save" button click  .  
        /// </summary>  
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is written here. Fields are pushed as they change, so this only returns to
            // display mode.
            btnSave.Visibility = Visibility.Hidden;
            btnEdit.Visibility = Visibility.Visible;
            ExamCore.HideShowEmptyLabels(true, tbTabs);
            DisableControls();

            imgPhoto.Visibility = Visibility.Visible;
        }
        /// <summary>  
        /// Method <c>tbTabs_SelectionChanged</c> manages what happens when we change  tabs  .  
        /// </summary>  
        private void tbTabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The last tab hides Edit and Save. SelectionChanged also bubbles up from selectors
            // inside the tabs, such as the combobox, so this check runs again in that case too.
            if ((sender as TabControl).SelectedIndex == (sender as TabControl).Items.Count - 1)
            {
                spEditSave.Visibility = Visibility.Hidden;
            }
            else
            {
                spEditSave.Visibility = Visibility.Visible;
            }

        }

        /// <summary>  
        /// Method <c>RadNumericUpDown_ValueChanged</c> manages what happens when the value on Ilmi is changed  .  
        /// </summary>  
        private void RadNumericUpDown_ValueChanged(object sender, RadRangeBaseValueChangedEventArgs e)
        {
            // nuIlmi can be null if the event is raised while the XAML is loading, before the
            // named field is assigned.
            if (nuIlmi != null)
            {
                if (nuIlmi.Value.HasValue)
                {
                    // ToString uses the current culture, so 1.5 may be stored as "1,5" on a
                    // comma-decimal system.
                    CurrentExam.Exbo_Inequality = nuIlmi.Value.Value.ToString();
                }
                else
                {
                    // Clearing the box stores an empty string, not null.
                    CurrentExam.Exbo_Inequality = string.Empty;
                }
            }

            UpdateAndSaveScreen();
            nuIlmi.Focus();
        }
        /// <summary>  
        /// Method <c>imgPrint_MouseLeftButtonUp</c> manages what happens when print button is clicked  .  
        /// </summary>  
        private void imgPrint_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // An empty comparing ID prints this exam alone. ucChoice_PrintClicked passes
            // ComparingExamID instead.
            PrintingWindow pw = new PrintingWindow("frontal-exam", CurrentExam.Exbo_ID, "", "");
            pw.ShowDialog();
        }
        /// <summary>  
        /// Method <c>ImgComparedPrint_MouseLeftButtonUp</c> manages what happens when we click on Compare & Print button  .  
        /// </summary>  
        private void ImgComparedPrint_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The same image toggles the choice panel open and closed.
            if (ucChoice.Visibility == Visibility.Visible)
            {
                ucChoice.Visibility = Visibility.Hidden;
            }
            else
            {
                ucChoice.Visibility = Visibility.Visible;
            }
        }
        /// <summary>  
        /// Method <c>ucChoice_PrintClicked</c> manages the print of the exam  .  
        /// </summary>  
        private void ucChoice_PrintClicked(object sender)
        {
            // Printing a comparison and queueing one are both gated on the same option. When it is
            // unavailable, the choice panel stays open.
            if (!Tools.OptionAvailable(30) )
            {
                LogManager.TorravexMessageBox(Tools.VersionMessage, Tools.ProductName, false);
                return;
            }
            else
            {
                PrintingWindow pw = new PrintingWindow("frontal-exam", CurrentExam.Exbo_ID, string.Empty, ComparingExamID);
                pw.ShowDialog();
                ucChoice.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>  
        /// Method <c>ucChoice_AddToQueueClicked</c> adds the exam to the queue  .  
        /// </summary>  
        private void ucChoice_AddToQueueClicked(object sender)
        {
            if (!Tools.OptionAvailable(30))
            {
                LogManager.TorravexMessageBox(Tools.VersionMessage, Tools.ProductName, false);
                return;
            }
            else
            {
                // Both exam IDs and both creation dates are queued together so the comparison can
                // be produced later.
                PodosatDataProvider.AddToQueue(Tools.CurrentAppointment.Appo_ID, "frontal-exam", CurrentExam.Exbo_ID, ComparingExamID, CurrentExam.Exbo_CreatedDate, ComparingExamDate);
                LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "compare-added"), Tools.ProductName, false);
                ucChoice.Visibility = Visibility.Hidden;
            }
        }
    }
}
