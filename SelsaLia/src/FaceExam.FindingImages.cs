/*
 * Loads the saved exam held in CurrentExam into this control's body diagrams. It copies the title,
 * the side choice and the numeric inequality value. Then, for each postural finding and each
 * muscle or tendon group, it picks which images are visible and which side flags are switched on
 * in the matching label control. InitImages does all of this in one top-to-bottom pass and never
 * writes back to the record. The side codes are strings: "G" selects left-side images and
 * LeftActive, "D" the right side and RightActive, "GD" both sides, and "" the neutral picture. The
 * knee findings also accept "+" codes, and SetPositionOfLegImages runs after them, before the
 * muscle groups.
 */
using P7DataCenter;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Telerik.Windows.Controls;

namespace SelsaLia
	{
    public partial class FaceExam : UserControl
		{
      /// <summary>
      /// Each section assigns only what its matching branch names. A code that matches no branch
      /// leaves those images and labels exactly as they were before the call. That includes null,
      /// because null == "" is false in C#, and it includes any unlisted string. LeftActive and
      /// RightActive are only ever set to true here and never to false, so the method relies on the
      /// label controls starting with both flags off.
      /// </summary>
      private void InitImages()
        {
					// Every line dereferences CurrentExam, so it must be assigned before this
					// method runs; the title is copied as is, null included.
					this.txtTitle.Text = CurrentExam.Ex_Title;
					// Only "MG" and "MD" change the selection, to indices 1 and 2. Any other value
					// leaves CMBX at whatever index it already holds, so index 0 is never forced
					// here.
					if (CurrentExam.Exbo_txtIneqFront == "MG")
					{
						CMBX.SelectedIndex = 1;
					}
					else if (CurrentExam.Exbo_txtIneqFront == "MD")
					{
						CMBX.SelectedIndex = 2;
					}
					double inequality;
					// double.TryParse uses the current culture. If the text is null, empty or not
					// a number, nuIlmi keeps its previous value. For example, "4" parses to 4.0
					// and becomes the control's value.
					if (!string.IsNullOrEmpty(CurrentExam.Exbo_Inequality) && double.TryParse(CurrentExam.Exbo_Inequality, out inequality))
					{
						// The handler is detached so that assigning Value during loading does not
						// run RadNumericUpDown_ValueChanged as if the user had edited the number.
						// It is attached again right after, so later edits still reach it. If the
						// assignment threw, the handler would stay detached.
						this.nuIlmi.ValueChanged -= new System.EventHandler<RadRangeBaseValueChangedEventArgs>(this.RadNumericUpDown_ValueChanged);
						this.nuIlmi.Value = inequality;
						this.nuIlmi.ValueChanged += new System.EventHandler<RadRangeBaseValueChangedEventArgs>(this.RadNumericUpDown_ValueChanged);
					}
					// Exactly one of the three head images is left visible for "G", "D" or "".
					// lbl_IncTete gets a flag only for "G" or "D"; the neutral case touches no
					// flag.
					if (CurrentExam.Exbo_Headincline == "G")
					{
						this.imgHeadLeft.Visibility = Visibility.Visible;
						this.imgHeadNormal.Visibility = Visibility.Collapsed;
						this.imgHeadRight.Visibility = Visibility.Collapsed;
						this.lbl_IncTete.LeftActive = true;
					}
					else if (CurrentExam.Exbo_Headincline == "D")
					{
						this.imgHeadNormal.Visibility = Visibility.Collapsed;
						this.imgHeadRight.Visibility = Visibility.Visible;
						this.imgHeadLeft.Visibility = Visibility.Collapsed;
						this.lbl_IncTete.RightActive = true;
					}
					else if (CurrentExam.Exbo_Headincline == "")
					{
						this.imgHeadNormal.Visibility = Visibility.Visible;
						this.imgHeadRight.Visibility = Visibility.Collapsed;
						this.imgHeadLeft.Visibility = Visibility.Collapsed;
					}
					// Exbo_Headheight drives the three shoulder images, not head images, and
					// lbl_HeadHeight follows the same left, right or neutral rule.
					if (CurrentExam.Exbo_Headheight == "G")
					{
						this.imgShoulderLeft.Visibility = Visibility.Visible;
						this.imgShoulderNormal.Visibility = Visibility.Collapsed;
						this.imgShoulderRight.Visibility = Visibility.Collapsed;
						this.lbl_HeadHeight.LeftActive = true;
					}
					else if (CurrentExam.Exbo_Headheight == "D")
					{
						this.imgShoulderRight.Visibility = Visibility.Visible;
						this.imgShoulderNormal.Visibility = Visibility.Collapsed;
						this.imgShoulderLeft.Visibility = Visibility.Collapsed;
						this.lbl_HeadHeight.RightActive = true;
					}
					else if (CurrentExam.Exbo_Headheight == "")
					{
						this.imgShoulderLeft.Visibility = Visibility.Collapsed;
						this.imgShoulderNormal.Visibility = Visibility.Visible;
						this.imgShoulderRight.Visibility = Visibility.Collapsed;
					}
					// This finding has only two arrow images and no neutral picture, so "" simply
					// hides both arrows.
					if (CurrentExam.Exbo_Shouldertranslation == "G")
					{
						this.imgShoulderLeftArrow.Visibility = Visibility.Visible;
						this.imgShoulderRightArrow.Visibility = Visibility.Collapsed;
						this.lbl_ShoulderTranslation.LeftActive = true;
					}
					else if (CurrentExam.Exbo_Shouldertranslation == "D")
					{
						this.imgShoulderLeftArrow.Visibility = Visibility.Collapsed;
						this.imgShoulderRightArrow.Visibility = Visibility.Visible;
						this.lbl_ShoulderTranslation.RightActive = true;
					}
					else if (CurrentExam.Exbo_Shouldertranslation == "")
					{
						this.imgShoulderLeftArrow.Visibility = Visibility.Collapsed;
						this.imgShoulderRightArrow.Visibility = Visibility.Collapsed;
					}
					// Each side code switches the arrow and the chest image together, so the arrow
					// and the chest always point the same way for the three handled codes. ""
					// shows only imgChestNormal.
					if (CurrentExam.Exbo_Scolattitude == "G")
					{
						this.imgScolioticRightArrow.Visibility = Visibility.Collapsed;
						this.imgScolioticLeftArrow.Visibility = Visibility.Visible;
						this.imgChestRight.Visibility = Visibility.Collapsed;
						this.imgChestLeft.Visibility = Visibility.Visible;
						this.imgChestNormal.Visibility = Visibility.Collapsed;
						this.lbl_ScolAttitude.LeftActive = true;
					}
					else if (CurrentExam.Exbo_Scolattitude == "D")
					{
						this.imgScolioticRightArrow.Visibility = Visibility.Visible;
						this.imgScolioticLeftArrow.Visibility = Visibility.Collapsed;
						this.imgChestRight.Visibility = Visibility.Visible;
						this.imgChestLeft.Visibility = Visibility.Collapsed;
						this.imgChestNormal.Visibility = Visibility.Collapsed;
						this.lbl_ScolAttitude.RightActive = true;
					}
					else if (CurrentExam.Exbo_Scolattitude == "")
					{
						this.imgScolioticRightArrow.Visibility = Visibility.Collapsed;
						this.imgScolioticLeftArrow.Visibility = Visibility.Collapsed;
						this.imgChestRight.Visibility = Visibility.Collapsed;
						this.imgChestLeft.Visibility = Visibility.Collapsed;
						this.imgChestNormal.Visibility = Visibility.Visible;
					}
					// Each side shows its stomach image plus a matching upper middle image. ""
					// hides both middle images and shows imgStomacNormal.
					if (CurrentExam.Exbo_EpineiliaqFace == "G")
					{
						this.imgStomacLeft.Visibility = Visibility.Visible;
						this.imgStomacRight.Visibility = Visibility.Collapsed;
						this.imgStomacNormal.Visibility = Visibility.Collapsed;
						this.imgUpLeftMiddle.Visibility = Visibility.Visible;
						this.imgUpRightMiddle.Visibility = Visibility.Collapsed;
						this.lbl_EpineIliaqFace.LeftActive = true;
					}
					else if (CurrentExam.Exbo_EpineiliaqFace == "D")
					{
						this.imgStomacLeft.Visibility = Visibility.Collapsed;
						this.imgStomacRight.Visibility = Visibility.Visible;
						this.imgStomacNormal.Visibility = Visibility.Collapsed;
						this.imgUpRightMiddle.Visibility = Visibility.Visible;
						this.imgUpLeftMiddle.Visibility = Visibility.Collapsed;
						this.lbl_EpineIliaqFace.RightActive = true;
					}
					else if (CurrentExam.Exbo_EpineiliaqFace == "")
					{
						this.imgStomacLeft.Visibility = Visibility.Collapsed;
						this.imgStomacRight.Visibility = Visibility.Collapsed;
						this.imgStomacNormal.Visibility = Visibility.Visible;
						this.imgUpLeftMiddle.Visibility = Visibility.Collapsed;
						this.imgUpRightMiddle.Visibility = Visibility.Collapsed;
					}
					// This works like the shoulder translation above: two arrows, no neutral
					// image, and a flag on lbl_BassinTranslation only for "G" or "D".
					if (CurrentExam.Exbo_Bassintranslation == "G")
					{
						this.imgBassinLeftArrow.Visibility = Visibility.Visible;
						this.imgBassinRightArrow.Visibility = Visibility.Collapsed;
						this.lbl_BassinTranslation.LeftActive = true;
					}
					else if (CurrentExam.Exbo_Bassintranslation == "D")
					{
						this.imgBassinLeftArrow.Visibility = Visibility.Collapsed;
						this.imgBassinRightArrow.Visibility = Visibility.Visible;
						this.lbl_BassinTranslation.RightActive = true;
					}
					else if (CurrentExam.Exbo_Bassintranslation == "")
					{
						this.imgBassinLeftArrow.Visibility = Visibility.Collapsed;
						this.imgBassinRightArrow.Visibility = Visibility.Collapsed;
					}
					// Genuvarrum is tested by two separate chains, the first for plain codes and
					// the second for "+" codes. Each code is a distinct string, so at most one
					// branch across both chains runs. Neither chain has a "" branch. The normal
					// leg images are only ever collapsed here, never made visible again.
					if (CurrentExam.Exbo_Genuvarrum == "G")
					{
						this.imgLegNormalLeft.Visibility = Visibility.Collapsed;
						this.imgGenuvarrumLeft.Visibility = Visibility.Visible;
						this.lbl_Genuvarrum.LeftActive = true;
					}
					else if (CurrentExam.Exbo_Genuvarrum == "D")
					{
						this.imgLegNormalRight.Visibility = Visibility.Collapsed;
						this.imgGenuvarrumRight.Visibility = Visibility.Visible;
						this.lbl_Genuvarrum.RightActive = true;
					}
					else if (CurrentExam.Exbo_Genuvarrum == "GD")
					{
						this.imgLegNormalRight.Visibility = Visibility.Collapsed;
						this.imgLegNormalLeft.Visibility = Visibility.Collapsed;
						this.imgGenuvarrumRight.Visibility = Visibility.Visible;
						this.imgGenuvarrumLeft.Visibility = Visibility.Visible;
						this.lbl_Genuvarrum.LeftActive = true;
						this.lbl_Genuvarrum.RightActive = true;
					}
					// A "+" after a side letter uses the Plus image and the lbl_Genuvarrum_Plus
					// flag for that side, so mixed codes split the flags across both labels. Trace
					// for "G+D": both normal legs are collapsed, imgGenuvarrumPlusLeft and
					// imgGenuvarrumRight are shown, and lbl_Genuvarrum_Plus.LeftActive and
					// lbl_Genuvarrum.RightActive become true.
					if (CurrentExam.Exbo_Genuvarrum == "G+")
					{
						this.imgLegNormalLeft.Visibility = Visibility.Collapsed;
						this.imgGenuvarrumPlusLeft.Visibility = Visibility.Visible;
						this.lbl_Genuvarrum_Plus.LeftActive = true;
					}
					else if (CurrentExam.Exbo_Genuvarrum == "D+")
					{
						this.imgLegNormalRight.Visibility = Visibility.Collapsed;
						this.imgGenuvarrumPlusRight.Visibility = Visibility.Visible;
						this.lbl_Genuvarrum_Plus.RightActive = true;
					}
					else if (CurrentExam.Exbo_Genuvarrum == "G+D")
					{
						this.imgLegNormalRight.Visibility = Visibility.Collapsed;
						this.imgLegNormalLeft.Visibility = Visibility.Collapsed;
						this.imgGenuvarrumRight.Visibility = Visibility.Visible;
						this.imgGenuvarrumPlusLeft.Visibility = Visibility.Visible;
						this.lbl_Genuvarrum_Plus.LeftActive = true;
						this.lbl_Genuvarrum.RightActive = true;
					}
					else if (CurrentExam.Exbo_Genuvarrum == "GD+")
					{
						// "GD+" mirrors "G+D": the plain image and flag go on the left, the Plus
						// image and flag on the right.
						this.imgLegNormalRight.Visibility = Visibility.Collapsed;
						this.imgLegNormalLeft.Visibility = Visibility.Collapsed;
						this.imgGenuvarrumPlusRight.Visibility = Visibility.Visible;
						this.imgGenuvarrumLeft.Visibility = Visibility.Visible;
						this.lbl_Genuvarrum.LeftActive = true;
						this.lbl_Genuvarrum_Plus.RightActive = true;
					}
					else if (CurrentExam.Exbo_Genuvarrum == "G+D+")
					{
						this.imgLegNormalRight.Visibility = Visibility.Collapsed;
						this.imgLegNormalLeft.Visibility = Visibility.Collapsed;
						this.imgGenuvarrumPlusRight.Visibility = Visibility.Visible;
						this.imgGenuvarrumPlusLeft.Visibility = Visibility.Visible;
						this.lbl_Genuvarrum_Plus.LeftActive = true;
						this.lbl_Genuvarrum_Plus.RightActive = true;
					}
					// Genuvalgum uses its own images and labels but shares imgLegNormalLeft and
					// imgLegNormalRight with the Genuvarrum section. A normal leg hidden by either
					// finding therefore stays hidden. For example, Genuvarrum "G" with Genuvalgum
					// "D" collapses both normal legs.
					if (CurrentExam.Exbo_Genuvalgum == "G")
					{
						this.imgLegNormalLeft.Visibility = Visibility.Collapsed;
						this.imgGenuvalgumLeft.Visibility = Visibility.Visible;
						this.lbl_Genuvalgum.LeftActive = true;
					}
					else if (CurrentExam.Exbo_Genuvalgum == "D")
					{
						this.imgLegNormalRight.Visibility = Visibility.Collapsed;
						this.imgGenuvalgumRight.Visibility = Visibility.Visible;
						this.lbl_Genuvalgum.RightActive = true;
					}
					else if (CurrentExam.Exbo_Genuvalgum == "GD")
					{
						this.imgLegNormalRight.Visibility = Visibility.Collapsed;
						this.imgLegNormalLeft.Visibility = Visibility.Collapsed;
						this.imgGenuvalgumLeft.Visibility = Visibility.Visible;
						this.imgGenuvalgumRight.Visibility = Visibility.Visible;
						this.lbl_Genuvalgum.LeftActive = true;
						this.lbl_Genuvalgum.RightActive = true;
					}
					// These are the "+" codes for Genuvalgum, with the same side split as
					// Genuvarrum. For example, "G+D+" shows both Plus images and sets both flags
					// on lbl_Genuvalgum_Plus.
					if (CurrentExam.Exbo_Genuvalgum == "G+")
					{
						this.imgLegNormalLeft.Visibility = Visibility.Collapsed;
						this.imgGenuvalgumPlusLeft.Visibility = Visibility.Visible;
						this.lbl_Genuvalgum_Plus.LeftActive = true;
					}
					else if (CurrentExam.Exbo_Genuvalgum == "D+")
					{
						this.imgLegNormalRight.Visibility = Visibility.Collapsed;
						this.imgGenuvalgumPlusRight.Visibility = Visibility.Visible;
						this.lbl_Genuvalgum_Plus.RightActive = true;
					}
					else if (CurrentExam.Exbo_Genuvalgum == "G+D")
					{
						this.imgLegNormalRight.Visibility = Visibility.Collapsed;
						this.imgLegNormalLeft.Visibility = Visibility.Collapsed;
						this.imgGenuvalgumPlusLeft.Visibility = Visibility.Visible;
						this.imgGenuvalgumRight.Visibility = Visibility.Visible;
						this.lbl_Genuvalgum_Plus.LeftActive = true;
						this.lbl_Genuvalgum.RightActive = true;
					}
					else if (CurrentExam.Exbo_Genuvalgum == "GD+")
					{
						this.imgLegNormalRight.Visibility = Visibility.Collapsed;
						this.imgLegNormalLeft.Visibility = Visibility.Collapsed;
						this.imgGenuvalgumLeft.Visibility = Visibility.Visible;
						this.imgGenuvalgumPlusRight.Visibility = Visibility.Visible;
						this.lbl_Genuvalgum.LeftActive = true;
						this.lbl_Genuvalgum_Plus.RightActive = true;
					}
					else if (CurrentExam.Exbo_Genuvalgum == "G+D+")
					{
						this.imgLegNormalRight.Visibility = Visibility.Collapsed;
						this.imgLegNormalLeft.Visibility = Visibility.Collapsed;
						this.imgGenuvalgumPlusLeft.Visibility = Visibility.Visible;
						this.imgGenuvalgumPlusRight.Visibility = Visibility.Visible;
						this.lbl_Genuvalgum_Plus.LeftActive = true;
						this.lbl_Genuvalgum_Plus.RightActive = true;
					}
					// This runs once, after both knee sections, so it sees every leg image with
					// its final visibility for this record. It runs before any of the muscle
					// groups below.
					this.SetPositionOfLegImages();
					// From here on, each group uses a G1/D1 image pair and one label. "G" and "D"
					// show one side, "GD" shows both images and sets both flags, and "" hides both
					// without clearing any flag. The groups run from Sterno down to Tibial.
					if (CurrentExam.Exbo_Sterno == "G")
					{
						this.img_Sterno_G1.Visibility = Visibility.Visible;
						this.img_Sterno_D1.Visibility = Visibility.Collapsed;
						this.lbl_Sterno.LeftActive = true;
					}
					else if (CurrentExam.Exbo_Sterno == "D")
					{
						this.img_Sterno_G1.Visibility = Visibility.Collapsed;
						this.img_Sterno_D1.Visibility = Visibility.Visible;
						this.lbl_Sterno.RightActive = true;
					}
					else if (CurrentExam.Exbo_Sterno == "GD")
					{
						this.img_Sterno_G1.Visibility = Visibility.Visible;
						this.img_Sterno_D1.Visibility = Visibility.Visible;
						this.lbl_Sterno.RightActive = true;
						this.lbl_Sterno.LeftActive = true;
					}
					else if (CurrentExam.Exbo_Sterno == "")
					{
						this.img_Sterno_G1.Visibility = Visibility.Collapsed;
						this.img_Sterno_D1.Visibility = Visibility.Collapsed;
					}
					// Scalene keeps the same four-way rule. A value such as "DG" is not handled,
					// because only the exact string "GD" selects both sides.
					if (CurrentExam.Exbo_Scalene == "G")
					{
						this.img_Scalene_G1.Visibility = Visibility.Visible;
						this.img_Scalene_D1.Visibility = Visibility.Collapsed;
						this.lbl_Scalene.LeftActive = true;
					}
					else if (CurrentExam.Exbo_Scalene == "D")
					{
						this.img_Scalene_G1.Visibility = Visibility.Collapsed;
						this.img_Scalene_D1.Visibility = Visibility.Visible;
						this.lbl_Scalene.RightActive = true;
					}
					else if (CurrentExam.Exbo_Scalene == "GD")
					{
						this.img_Scalene_G1.Visibility = Visibility.Visible;
						this.img_Scalene_D1.Visibility = Visibility.Visible;
						this.lbl_Scalene.RightActive = true;
						this.lbl_Scalene.LeftActive = true;
					}
					else if (CurrentExam.Exbo_Scalene == "")
					{
						this.img_Scalene_G1.Visibility = Visibility.Collapsed;
						this.img_Scalene_D1.Visibility = Visibility.Collapsed;
					}
					// For Iliopsoa with "GD", both img_Iliopsoa images become visible and
					// lbl_Iliopsoa gets RightActive and LeftActive.
					if (CurrentExam.Exbo_Iliopsoa == "G")
					{
						this.img_Iliopsoa_G1.Visibility = Visibility.Visible;
						this.img_Iliopsoa_D1.Visibility = Visibility.Collapsed;
						this.lbl_Iliopsoa.LeftActive = true;
					}
					else if (CurrentExam.Exbo_Iliopsoa == "D")
					{
						this.img_Iliopsoa_G1.Visibility = Visibility.Collapsed;
						this.img_Iliopsoa_D1.Visibility = Visibility.Visible;
						this.lbl_Iliopsoa.RightActive = true;
					}
					else if (CurrentExam.Exbo_Iliopsoa == "GD")
					{
						this.img_Iliopsoa_G1.Visibility = Visibility.Visible;
						this.img_Iliopsoa_D1.Visibility = Visibility.Visible;
						this.lbl_Iliopsoa.RightActive = true;
						this.lbl_Iliopsoa.LeftActive = true;
					}
					else if (CurrentExam.Exbo_Iliopsoa == "")
					{
						this.img_Iliopsoa_G1.Visibility = Visibility.Collapsed;
						this.img_Iliopsoa_D1.Visibility = Visibility.Collapsed;
					}
					// The record field is spelled Exbo_Gmcadductors while the images and label use
					// GMCAdductors, so a search for one spelling will not find the other.
					if (CurrentExam.Exbo_Gmcadductors == "G")
					{
						this.img_GMCAdductors_G1.Visibility = Visibility.Visible;
						this.img_GMCAdductors_D1.Visibility = Visibility.Collapsed;
						this.lbl_GMCAdductors.LeftActive = true;
					}
					else if (CurrentExam.Exbo_Gmcadductors == "D")
					{
						this.img_GMCAdductors_G1.Visibility = Visibility.Collapsed;
						this.img_GMCAdductors_D1.Visibility = Visibility.Visible;
						this.lbl_GMCAdductors.RightActive = true;
					}
					else if (CurrentExam.Exbo_Gmcadductors == "GD")
					{
						this.img_GMCAdductors_G1.Visibility = Visibility.Visible;
						this.img_GMCAdductors_D1.Visibility = Visibility.Visible;
						this.lbl_GMCAdductors.RightActive = true;
						this.lbl_GMCAdductors.LeftActive = true;
					}
					else if (CurrentExam.Exbo_Gmcadductors == "")
					{
						this.img_GMCAdductors_G1.Visibility = Visibility.Collapsed;
						this.img_GMCAdductors_D1.Visibility = Visibility.Collapsed;
					}
					// Sartorius follows the same pattern; an unlisted code leaves both
					// img_Sartorius images at their earlier visibility.
					if (CurrentExam.Exbo_Sartorius == "G")
					{
						this.img_Sartorius_G1.Visibility = Visibility.Visible;
						this.img_Sartorius_D1.Visibility = Visibility.Collapsed;
						this.lbl_Sartorius.LeftActive = true;
					}
					else if (CurrentExam.Exbo_Sartorius == "D")
					{
						this.img_Sartorius_G1.Visibility = Visibility.Collapsed;
						this.img_Sartorius_D1.Visibility = Visibility.Visible;
						this.lbl_Sartorius.RightActive = true;
					}
					else if (CurrentExam.Exbo_Sartorius == "GD")
					{
						this.img_Sartorius_G1.Visibility = Visibility.Visible;
						this.img_Sartorius_D1.Visibility = Visibility.Visible;
						this.lbl_Sartorius.RightActive = true;
						this.lbl_Sartorius.LeftActive = true;
					}
					else if (CurrentExam.Exbo_Sartorius == "")
					{
						this.img_Sartorius_G1.Visibility = Visibility.Collapsed;
						this.img_Sartorius_D1.Visibility = Visibility.Collapsed;
					}
					// Tenser follows the same pattern, driving the img_Tenser pair and lbl_Tenser.
					if (CurrentExam.Exbo_Tenser == "G")
					{
						this.img_Tenser_G1.Visibility = Visibility.Visible;
						this.img_Tenser_D1.Visibility = Visibility.Collapsed;
						this.lbl_Tenser.LeftActive = true;
					}
					else if (CurrentExam.Exbo_Tenser == "D")
					{
						this.img_Tenser_G1.Visibility = Visibility.Collapsed;
						this.img_Tenser_D1.Visibility = Visibility.Visible;
						this.lbl_Tenser.RightActive = true;
					}
					else if (CurrentExam.Exbo_Tenser == "GD")
					{
						this.img_Tenser_G1.Visibility = Visibility.Visible;
						this.img_Tenser_D1.Visibility = Visibility.Visible;
						this.lbl_Tenser.RightActive = true;
						this.lbl_Tenser.LeftActive = true;
					}
					else if (CurrentExam.Exbo_Tenser == "")
					{
						this.img_Tenser_G1.Visibility = Visibility.Collapsed;
						this.img_Tenser_D1.Visibility = Visibility.Collapsed;
					}
					// Trace for "D": img_Quadriceps_G1 is collapsed, img_Quadriceps_D1 is shown,
					// and only lbl_Quadriceps.RightActive becomes true.
					if (CurrentExam.Exbo_Quadriceps == "G")
					{
						this.img_Quadriceps_G1.Visibility = Visibility.Visible;
						this.img_Quadriceps_D1.Visibility = Visibility.Collapsed;
						this.lbl_Quadriceps.LeftActive = true;
					}
					else if (CurrentExam.Exbo_Quadriceps == "D")
					{
						this.img_Quadriceps_G1.Visibility = Visibility.Collapsed;
						this.img_Quadriceps_D1.Visibility = Visibility.Visible;
						this.lbl_Quadriceps.RightActive = true;
					}
					else if (CurrentExam.Exbo_Quadriceps == "GD")
					{
						this.img_Quadriceps_G1.Visibility = Visibility.Visible;
						this.img_Quadriceps_D1.Visibility = Visibility.Visible;
						this.lbl_Quadriceps.RightActive = true;
						this.lbl_Quadriceps.LeftActive = true;
					}
					else if (CurrentExam.Exbo_Quadriceps == "")
					{
						this.img_Quadriceps_G1.Visibility = Visibility.Collapsed;
						this.img_Quadriceps_D1.Visibility = Visibility.Collapsed;
					}
					// Gracile follows the same pattern; only "GD" sets both of lbl_Gracile's
					// flags.
					if (CurrentExam.Exbo_Gracile == "G")
					{
						this.img_Gracile_G1.Visibility = Visibility.Visible;
						this.img_Gracile_D1.Visibility = Visibility.Collapsed;
						this.lbl_Gracile.LeftActive = true;
					}
					else if (CurrentExam.Exbo_Gracile == "D")
					{
						this.img_Gracile_G1.Visibility = Visibility.Collapsed;
						this.img_Gracile_D1.Visibility = Visibility.Visible;
						this.lbl_Gracile.RightActive = true;
					}
					else if (CurrentExam.Exbo_Gracile == "GD")
					{
						this.img_Gracile_G1.Visibility = Visibility.Visible;
						this.img_Gracile_D1.Visibility = Visibility.Visible;
						this.lbl_Gracile.RightActive = true;
						this.lbl_Gracile.LeftActive = true;
					}
					else if (CurrentExam.Exbo_Gracile == "")
					{
						this.img_Gracile_G1.Visibility = Visibility.Collapsed;
						this.img_Gracile_D1.Visibility = Visibility.Collapsed;
					}
					// Tendon follows the same pattern, with the img_Tendon pair and lbl_Tendon.
					if (CurrentExam.Exbo_Tendon == "G")
					{
						this.img_Tendon_G1.Visibility = Visibility.Visible;
						this.img_Tendon_D1.Visibility = Visibility.Collapsed;
						this.lbl_Tendon.LeftActive = true;
					}
					else if (CurrentExam.Exbo_Tendon == "D")
					{
						this.img_Tendon_G1.Visibility = Visibility.Collapsed;
						this.img_Tendon_D1.Visibility = Visibility.Visible;
						this.lbl_Tendon.RightActive = true;
					}
					else if (CurrentExam.Exbo_Tendon == "GD")
					{
						this.img_Tendon_G1.Visibility = Visibility.Visible;
						this.img_Tendon_D1.Visibility = Visibility.Visible;
						this.lbl_Tendon.RightActive = true;
						this.lbl_Tendon.LeftActive = true;
					}
					else if (CurrentExam.Exbo_Tendon == "")
					{
						this.img_Tendon_G1.Visibility = Visibility.Collapsed;
						this.img_Tendon_D1.Visibility = Visibility.Collapsed;
					}
					// Ligament follows the same pattern; "" collapses both img_Ligament images.
					if (CurrentExam.Exbo_Ligament == "G")
					{
						this.img_Ligament_G1.Visibility = Visibility.Visible;
						this.img_Ligament_D1.Visibility = Visibility.Collapsed;
						this.lbl_Ligament.LeftActive = true;
					}
					else if (CurrentExam.Exbo_Ligament == "D")
					{
						this.img_Ligament_G1.Visibility = Visibility.Collapsed;
						this.img_Ligament_D1.Visibility = Visibility.Visible;
						this.lbl_Ligament.RightActive = true;
					}
					else if (CurrentExam.Exbo_Ligament == "GD")
					{
						this.img_Ligament_G1.Visibility = Visibility.Visible;
						this.img_Ligament_D1.Visibility = Visibility.Visible;
						this.lbl_Ligament.RightActive = true;
						this.lbl_Ligament.LeftActive = true;
					}
					else if (CurrentExam.Exbo_Ligament == "")
					{
						this.img_Ligament_G1.Visibility = Visibility.Collapsed;
						this.img_Ligament_D1.Visibility = Visibility.Collapsed;
					}
					// Patte follows the same pattern, with the img_Patte pair and lbl_Patte.
					if (CurrentExam.Exbo_Patte == "G")
					{
						this.img_Patte_G1.Visibility = Visibility.Visible;
						this.img_Patte_D1.Visibility = Visibility.Collapsed;
						this.lbl_Patte.LeftActive = true;
					}
					else if (CurrentExam.Exbo_Patte == "D")
					{
						this.img_Patte_G1.Visibility = Visibility.Collapsed;
						this.img_Patte_D1.Visibility = Visibility.Visible;
						this.lbl_Patte.RightActive = true;
					}
					else if (CurrentExam.Exbo_Patte == "GD")
					{
						this.img_Patte_G1.Visibility = Visibility.Visible;
						this.img_Patte_D1.Visibility = Visibility.Visible;
						this.lbl_Patte.RightActive = true;
						this.lbl_Patte.LeftActive = true;
					}
					else if (CurrentExam.Exbo_Patte == "")
					{
						this.img_Patte_G1.Visibility = Visibility.Collapsed;
						this.img_Patte_D1.Visibility = Visibility.Collapsed;
					}
					// Extensor follows the same pattern, with the img_Extensor pair and
					// lbl_Extensor.
					if (CurrentExam.Exbo_Extensor == "G")
					{
						this.img_Extensor_G1.Visibility = Visibility.Visible;
						this.img_Extensor_D1.Visibility = Visibility.Collapsed;
						this.lbl_Extensor.LeftActive = true;
					}
					else if (CurrentExam.Exbo_Extensor == "D")
					{
						this.img_Extensor_G1.Visibility = Visibility.Collapsed;
						this.img_Extensor_D1.Visibility = Visibility.Visible;
						this.lbl_Extensor.RightActive = true;
					}
					else if (CurrentExam.Exbo_Extensor == "GD")
					{
						this.img_Extensor_G1.Visibility = Visibility.Visible;
						this.img_Extensor_D1.Visibility = Visibility.Visible;
						this.lbl_Extensor.RightActive = true;
						this.lbl_Extensor.LeftActive = true;
					}
					else if (CurrentExam.Exbo_Extensor == "")
					{
						this.img_Extensor_G1.Visibility = Visibility.Collapsed;
						this.img_Extensor_D1.Visibility = Visibility.Collapsed;
					}
					// Tibial uses early returns instead of else-if. Because this is the last
					// section, the effect is the same. Any code added after this block, however,
					// would be skipped for "G", "D" and "GD" records.
					if (CurrentExam.Exbo_Tibial == "G")
					{
						this.img_Tibial_G1.Visibility = Visibility.Visible;
						this.img_Tibial_D1.Visibility = Visibility.Collapsed;
						this.lbl_Tibial.LeftActive = true;
						return;
					}
					if (CurrentExam.Exbo_Tibial == "D")
					{
						this.img_Tibial_G1.Visibility = Visibility.Collapsed;
						this.img_Tibial_D1.Visibility = Visibility.Visible;
						this.lbl_Tibial.RightActive = true;
						return;
					}
					if (CurrentExam.Exbo_Tibial == "GD")
					{
						this.img_Tibial_G1.Visibility = Visibility.Visible;
						this.img_Tibial_D1.Visibility = Visibility.Visible;
						this.lbl_Tibial.RightActive = true;
						this.lbl_Tibial.LeftActive = true;
						return;
					}
					// The neutral case reaches the end of the method normally. Null or unlisted
					// codes also fall through to the end and leave the img_Tibial pair unchanged.
					if (CurrentExam.Exbo_Tibial == "")
					{
						this.img_Tibial_G1.Visibility = Visibility.Collapsed;
						this.img_Tibial_D1.Visibility = Visibility.Collapsed;
					}
				}
			}
		}
