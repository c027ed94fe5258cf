/*
 * Connects the impression configurator's menus and side panels to the document being edited. Each
 * picture menu item builds a fixed path under Tools.WordTemplatesRoot and passes it to InsertImg
 * with ImageSaveMode.JPEG and a pair of numbers. LoadPatientMails fills spMails with mail
 * presenters, and LoadTemplates fills spModels with model presenters. Both loaders clear their
 * panel first and attach click handlers, so they must run before anything in those panels can be
 * clicked. Opening a mail and editing a model each set isCurrentDocumentModel and the delete
 * buttons, and each clears the active state of the other list's presenters. Opening a model merges
 * it into the document instead of loading it.
 */
using PodosatControls;
using PodosatControls.SecondaryControls.Impressions;
using SelsaTo.Core;
using PodosatLogManager;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using TXTextControl;
using Path = System.IO.Path;

namespace SelsaTo
{
    /// <summary>
    /// Logique d'interaction pour ImpressionConfigurator.xaml
    /// </summary>
    public partial class ImpressionConfigurator : UserControl
    {
        #region Models.

        #region Images.

        #region Eclipse.

        /// <summary>
        /// Inserts a stock Eclipse picture into the current document. The path is built by plain
        /// string concatenation, so Tools.WordTemplatesRoot must end with a directory separator for
        /// the path to land inside its images folder. Every picture handler below follows the same
        /// shape: a fixed relative path, ImageSaveMode.JPEG, and two numbers passed straight to
        /// InsertImg.
        /// </summary>
        private void miReelStatic_Click(object sender, RoutedEventArgs e)
        {
            // The Eclipse, Locometrix and Sigma handlers pass 70 and 70 as the last two arguments,
            // while the iPad and FreeStep handlers pass 50 and 50. Keep a new item in line with
            // its group.
            this.InsertImg(Tools.WordTemplatesRoot + @"images\Eclipse\img_reel_11_.jpg", TXTextControl.ImageSaveMode.JPEG, 70, 70);
        }

        /// <summary>
        /// Same pattern as miReelStatic_Click with the other Eclipse file. Nothing checks here that
        /// the file exists, so a missing file is left to InsertImg.
        /// </summary>
        private void miReelPosturo_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\Eclipse\img_reel_31_.jpg", TXTextControl.ImageSaveMode.JPEG, 70, 70);
        }

        #endregion

        #region Locometrix.

        /// <summary>
        /// The only Locometrix picture, inserted with the same arguments as the Eclipse group.
        /// </summary>
        private void miLocometrix_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\Locometrix\Locometrix.jpg", TXTextControl.ImageSaveMode.JPEG, 70, 70);
        }

        #endregion

        #region Sigma.

        /// <summary>
        /// Sigma handlers read from the images\SigmaXL folder. Files are matched by exact relative
        /// path, so renaming a file on disk means changing the literal here too.
        /// </summary>
        private void miSigmaXLStaticDetail_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\SigmaXL\sta-detail.jpg", TXTextControl.ImageSaveMode.JPEG, 70, 70);
        }

        private void miSigmaXLBareGraph_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\SigmaXL\dyn-bargraph.jpg", TXTextControl.ImageSaveMode.JPEG, 70, 70);
        }

        private void miSigmaXLDetail_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\SigmaXL\dyn-detail.jpg", TXTextControl.ImageSaveMode.JPEG, 70, 70);
        }

        private void miSigmaXLGraph_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\SigmaXL\dyn-graph.jpg", TXTextControl.ImageSaveMode.JPEG, 70, 70);
        }

        private void miSigmaXLGraphForce1_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\SigmaXL\dyn-graph-Force1.jpg", TXTextControl.ImageSaveMode.JPEG, 70, 70);
        }

        private void miSigmaXLGraphForce2_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\SigmaXL\dyn-graph-Force2.jpg", TXTextControl.ImageSaveMode.JPEG, 70, 70);
        }

        private void miSigmaXLGraphSurface_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\SigmaXL\dyn-graph-Surface2.jpg", TXTextControl.ImageSaveMode.JPEG, 70, 70);
        }

        private void miSigmaXLPmax_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\SigmaXL\dyn-Synth-Pmax.jpg", TXTextControl.ImageSaveMode.JPEG, 70, 70);
        }

        private void miSigmaXLPmoy_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\SigmaXL\dyn-Synth-Pmoy.jpg", TXTextControl.ImageSaveMode.JPEG, 70, 70);
        }

        private void miSigmaXLPmax1_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\SigmaXL\dyn-graph-Pmax1.jpg", TXTextControl.ImageSaveMode.JPEG, 70, 70);
        }

        private void miSigmaXLPmax2_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\SigmaXL\dyn-graph-Pmax2.jpg", TXTextControl.ImageSaveMode.JPEG, 70, 70);
        }

        private void miSigmaXLSup_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\SigmaXL\dyn-graph-Superpos2.jpg", TXTextControl.ImageSaveMode.JPEG, 70, 70);
        }

        private void miSigmaXLPosturoDetail_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\SigmaXL\pos-detail.jpg", TXTextControl.ImageSaveMode.JPEG, 70, 70);
        }

        private void miSigmaXLPosturoStabiloX_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\SigmaXL\Post-graph-StabiloX.jpg", TXTextControl.ImageSaveMode.JPEG, 70, 70);
        }

        private void miSigmaXLPosturoStabiloY_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\SigmaXL\Post-graph-StabiloY.jpg", TXTextControl.ImageSaveMode.JPEG, 70, 70);
        }




        /// <summary>
        /// From here the Sigma handlers use the numbered img_ files in the same SigmaXL folder
        /// rather than descriptive names. Each menu item is bound to one fixed file.
        /// </summary>
        private void miSigmaStatDetails_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\SigmaXL\img_11_.jpg", TXTextControl.ImageSaveMode.JPEG, 70, 70);
        }

        private void miSigmaFeetPrint3D_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\SigmaXL\img_12_.jpg", TXTextControl.ImageSaveMode.JPEG, 70, 70);
        }

        private void miSigmaLeftFootDetails_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\SigmaXL\img_211_.jpg", TXTextControl.ImageSaveMode.JPEG, 70, 70);
        }

        private void miSigmaRightFootDetails_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\SigmaXL\img_212_.jpg", TXTextControl.ImageSaveMode.JPEG, 70, 70);
        }

        private void miSigma3DLeft_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\SigmaXL\img_221_.jpg", TXTextControl.ImageSaveMode.JPEG, 70, 70);
        }

        private void miSigma3DRight_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\SigmaXL\img_222_.jpg", TXTextControl.ImageSaveMode.JPEG, 70, 70);
        }

        private void miSigma3LeftFoot_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\SigmaXL\img_231_.jpg", TXTextControl.ImageSaveMode.JPEG, 70, 70);
        }

        private void miSigmaLeftFeetprint_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\SigmaXL\img_232_.jpg", TXTextControl.ImageSaveMode.JPEG, 70, 70);
        }

        private void miSigmaRightFeetPrint_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\SigmaXL\img_242_.jpg", TXTextControl.ImageSaveMode.JPEG, 70, 70);
        }

        private void miSigmaLeftCine_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\SigmaXL\img_241_.jpg", TXTextControl.ImageSaveMode.JPEG, 70, 70);
        }

        private void miSigmarightCine_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\SigmaXL\img_242_.jpg", TXTextControl.ImageSaveMode.JPEG, 70, 70);
        }



        private void miSigmaPosturoDetails_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\SigmaXL\img_31_.jpg", TXTextControl.ImageSaveMode.JPEG, 70, 70);
        }

        private void miSigmaPosturo3D_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\SigmaXL\img_32_.jpg", TXTextControl.ImageSaveMode.JPEG, 70, 70);
        }

        /// <summary>
        /// Counterpart of miReelStatic_Click: the same file name exists under both the Eclipse and
        /// SigmaXL folders, and only the folder segment decides which one is inserted.
        /// </summary>
        private void miSigmaReelStatic_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\SigmaXL\img_reel_11_.jpg", TXTextControl.ImageSaveMode.JPEG, 70, 70);
        }

        private void miSigmaReelPosturo_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\SigmaXL\img_reel_31_.jpg", TXTextControl.ImageSaveMode.JPEG, 70, 70);
        }

        #endregion

        #region IpadRetouches.

        /// <summary>
        /// iPad handlers read from images\IPadImages, which has one subfolder per exam. Most
        /// subfolders hold a named photo and a Design.jpg. These handlers pass 50 and 50 instead of
        /// the 70 used by the device groups.
        /// </summary>
        private void miEquipmentsImageTouch_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\IPadImages\EX_APPAREILLAGE\Appareillage.jpg", TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        private void miEquipmentsDesignTouch_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\IPadImages\EX_APPAREILLAGE\Design.jpg", TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        private void miShoesTouch_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\IPadImages\EX_CHAUSSURE\Chaussure.jpg", TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        private void miShoesDesignTouch_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\IPadImages\EX_CHAUSSURE\Design.jpg", TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        private void miFrontTouch_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\IPadImages\EX_FACE\Face.jpg", TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        private void miFrontDesignTouch_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\IPadImages\EX_FACE\Design.jpg", TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        private void miBackTouch_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\IPadImages\EX_DOS\Dos.jpg", TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        private void miBackDesignTouch_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\IPadImages\EX_DOS\Design.jpg", TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        private void miPlTouch_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\IPadImages\EX_FILAPLOMB\FilaPlomb.jpg", TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        private void miPlDesignTouch_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\IPadImages\EX_FILAPLOMB\Design.jpg", TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        private void miWalkingImageTouch_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\IPadImages\EX_MARCHE\Marche.jpg", TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        private void miWalkingDesignTouch_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\IPadImages\EX_Marche\Design.jpg", TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        private void miPedicuryDesignTouch_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\IPadImages\EX_PEDICURIE\Design.jpg", TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        private void miPedicuryImageTouch_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\IPadImages\EX_PEDICURIE\Pedicurie.jpg", TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        private void miPodoscopyImageTouch_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\IPadImages\EX_PODOSCOPIQUE\Podoscopique.jpg", TXTextControl.ImageSaveMode.JPEG, 50, 50);
            
        }

        private void miPodoscopyDesignTouch_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\IPadImages\EX_PODOSCOPIQUE\Podoscopique.jpg", TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        #endregion

        #region FreeStep

        #region Autres.

        /// <summary>
        /// FreeStep handlers load .bmp files but still pass ImageSaveMode.JPEG, so the mode given
        /// to InsertImg does not follow the source file's format. Like the iPad group, they pass 50
        /// and 50.
        /// </summary>
        private void miGaitLine_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\FreeStep\Autres\GaitLine.bmp",
                TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        private void miGeom0_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\FreeStep\Autres\GeomO.bmp",
                TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        private void miGeom1_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\FreeStep\Autres\Geom1.bmp",
                TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        /// <summary>
        /// The menu numbering here runs one above the file suffix: miPOSChar1 loads POSChar_0 and
        /// miPOSChar2 loads POSChar_1. The POSRec items use matching numbers.
        /// </summary>
        private void miPOSChar1_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\FreeStep\Autres\POSChar_0.bmp",
                TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        private void miPOSChar2_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\FreeStep\Autres\POSChar_1.bmp",
                TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        private void miPOSRec0_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\FreeStep\Autres\POSRect_0.bmp",
                TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        private void miPOSRec1_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\FreeStep\Autres\POSRect_1.bmp",
                TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        /// <summary>
        /// Loads TM_Butterfly from the Autres folder. A file of the same name under Tapis de course
        /// is bound to miTMButterfly_Click, and only the folder segment tells them apart.
        /// </summary>
        private void miButterfly_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\FreeStep\Autres\TM_Butterfly.bmp",
                TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        /// <summary>
        /// miCurve0 to miCurve5 map one to one onto TM_Curves_0 to TM_Curves_5.
        /// </summary>
        private void miCurve0_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\FreeStep\Autres\TM_Curves_0.bmp",
                TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        private void miCurve1_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\FreeStep\Autres\TM_Curves_1.bmp",
                TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        private void miCurve2_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\FreeStep\Autres\TM_Curves_2.bmp",
                TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        private void miCurve3_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\FreeStep\Autres\TM_Curves_3.bmp",
                TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        private void miCurve4_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\FreeStep\Autres\TM_Curves_4.bmp",
                TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        private void miCurve5_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\FreeStep\Autres\TM_Curves_5.bmp",
                TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        private void miGait_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\FreeStep\Autres\TM_Gait.bmp",
                TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        private void miLF_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\FreeStep\Autres\TM_LF.bmp",
                TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        private void miLoad_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\FreeStep\Autres\TM_load.bmp",
                TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        private void miPMax_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\FreeStep\Autres\TM_pMax.bmp",
                TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        private void miPMed_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\FreeStep\Autres\TM_pMed.bmp",
                TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        private void miRF_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\FreeStep\Autres\TM_RF.bmp",
                TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        private void miRotation_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\FreeStep\Autres\TM_Rotation.bmp",
                TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        private void miSpeed_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\FreeStep\Autres\TM_Speed.bmp",
                TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        private void miSurface_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\FreeStep\Autres\TM_surface.bmp",
                TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        #endregion

        #region Dynamique.

        /// <summary>
        /// Dynamique subfolder, with one file for each of the LF and RF suffixes.
        /// </summary>
        private void miDynLF_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\FreeStep\Dynamique\DYN_LF.bmp",
                TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        private void miDynRF_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\FreeStep\Dynamique\DYN_RF.bmp",
                TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        #endregion

        #region Posturo.

        /// <summary>
        /// miPosture0 to miPosture3 map directly onto Posture_0 to Posture_3 in the Posturo
        /// subfolder.
        /// </summary>
        private void miPosture0_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\FreeStep\Posturo\Posture_0.bmp",
                TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        private void miPosture1_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\FreeStep\Posturo\Posture_1.bmp",
                TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        private void miPosture2_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\FreeStep\Posturo\Posture_2.bmp",
                TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        private void miPosture3_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\FreeStep\Posturo\Posture_3.bmp",
                TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        #endregion

        #region Scanner.

        /// <summary>
        /// The scanner file names carry a 2DScanner_ prefix that the handler names leave out.
        /// </summary>
        private void miScannerLF_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\FreeStep\Scanner\2DScanner_LF.bmp",
                TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        private void miScannerRF_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\FreeStep\Scanner\2DScanner_RF.bmp",
                TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        #endregion

        #region Statique.

        /// <summary>
        /// Only one static FreeStep picture is offered.
        /// </summary>
        private void miFSStatic_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\FreeStep\Statique\sta.bmp",
                TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        #endregion

        #region Tapis de course

        /// <summary>
        /// The Tapis de course folder name contains spaces, which are kept as they are inside the
        /// verbatim literal.
        /// </summary>
        private void miTMButterfly_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\FreeStep\Tapis de course\TM_Butterfly.bmp",
                TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        private void miTMCam1_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\FreeStep\Tapis de course\TM_CAM1.bmp",
                TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        private void miTMRF_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\FreeStep\Tapis de course\TM_RF.bmp",
                TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        private void miTMLF_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\FreeStep\Tapis de course\TM_LF.bmp",
                TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        #endregion

        #region Videographie.

        /// <summary>
        /// Video1 to Video3 come from the Videographie subfolder with the same 50 and 50 arguments.
        /// </summary>
        private void miVideo1_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\FreeStep\Videographie\Video1.bmp",
                TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        private void miVideo2_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\FreeStep\Videographie\Video2.bmp",
                TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        private void miVideo3_Click(object sender, RoutedEventArgs e)
        {
            this.InsertImg(Tools.WordTemplatesRoot + @"images\FreeStep\Videographie\Video3.bmp",
                TXTextControl.ImageSaveMode.JPEG, 50, 50);
        }

        #endregion

        #endregion

        #endregion

        #endregion

        #region Patient mails.

        /// <summary>
        /// The body is empty, so expanding the templates panel does not reload spModels.
        /// </summary>
        private void rpiTemplates_Expanded(object sender, RadRoutedEventArgs e)
        {
        }

        /// <summary>
        /// Also empty: expanding the mails panel does not call LoadPatientMails, so the list stays
        /// as it was when last loaded.
        /// </summary>
        private void rpiPatientMails_Expanded(object sender, RadRoutedEventArgs e)
        {
        }

        /// <summary>
        /// Rebuilds the mail list from disk. Only files exactly one level below mailRawRoot are
        /// listed; files directly in mailRawRoot and anything in deeper subfolders are ignored.
        /// Each file becomes one ImpressionMailPresenter whose Tag holds its full path for
        /// Imp_Click.
        /// </summary>
        private void LoadPatientMails()
        {
            try
            {
                // Clearing first means repeated calls rebuild the list instead of appending
                // duplicates. If the enumeration fails partway, the presenters added before the
                // failure stay in the panel.
                this.spMails.Children.Clear();
                // A missing root is not treated as an error; the panel is simply left empty.
                if (Directory.Exists(this.mailRawRoot))
                {
                    // Directory.GetDirectories returns only immediate subfolders and guarantees no
                    // order, so the order of mails in the panel follows the file system.
                    foreach (string pathPatientMails in Directory.GetDirectories(this.mailRawRoot))
                    {
                        // Every file is taken whatever its extension, so any file placed in a
                        // patient folder shows up as a mail.
                        foreach (string mailPath in Directory.GetFiles(pathPatientMails))
                        {
                            ImpressionMailPresenter imp = new ImpressionMailPresenter(mailPath);
                            // Imp_Click reads the path back from Tag, so the Tag must be set
                            // before the presenter can be clicked.
                            imp.Tag = mailPath;
                            // Handlers are attached to each new presenter. Because Clear discards
                            // the old presenters, reloading does not stack handlers on the ones
                            // shown.
                            imp.Click += this.Imp_Click;
                            this.spMails.Children.Add(imp);
                        }
                    }
                }
            }

            catch (Exception ex)
            {
                // Errors are logged under the LoadRightContent tag, the same tag LoadTemplates
                // uses, and are not rethrown.
                LogManager.ParseError(ex, "LoadRightContent");
            }
            finally
            {
                // No mail is selected after a reload, so the delete-mail button is hidden whether
                // the load succeeded, found nothing or failed.
                this.btnDeleteMail.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Opens the clicked mail and switches the form into mail mode. The steps after Open run
        /// only if it returns without throwing, so a failed open leaves isCurrentDocumentModel and
        /// the buttons as they were.
        /// </summary>
        private void Imp_Click(object sender)
        {
            try
            {
                // The path comes from the Tag set in LoadPatientMails. The last flag is true here,
                // while Wmp_Edit passes false.
                this.m_fileHandler.Open((sender as ImpressionMailPresenter).Tag.ToString(), false, true);
                // Marks the loaded document as a mail, the opposite of the value Wmp_Edit sets.
                isCurrentDocumentModel = false;
                this.btnDeleteMail.Visibility = Visibility.Visible;
                // The loop relies on spModels holding only WordModelPresenter children, which is
                // what LoadTemplates adds. Any other child would make the as-cast yield null, and
                // the resulting exception would be logged below.
                foreach (var item in this.spModels.Children)
                {
                    (item as WordModelPresenter).Inactivate();
                }
            }
            catch (Exception ex)
            {
                // Failures are logged under the OpenModel tag and swallowed; the clicked
                // presenter's state is not touched here.
                LogManager.ParseError(ex, "OpenModel");
            }

        }


        #endregion

        #region Models.

        /// <summary>
        /// Lists every file directly inside Tools.WordTemplatesRoot as a model. Subfolders such as
        /// images are not searched, because GetFiles is called without a recursive option.
        /// </summary>
        private void LoadTemplates()
        {
            try
            {
                this.spModels.Children.Clear();
                // Unlike LoadPatientMails, there is no Directory.Exists check. A missing templates
                // root throws, and the catch is reached with the panel already cleared.
                foreach (string pathModel in Directory.GetFiles(Tools.WordTemplatesRoot))
                {
                    var wmp = new WordModelPresenter(pathModel);
                    // Each presenter gets both handlers: Edit opens the model for editing and Open
                    // merges it into the document.
                    wmp.Edit += Wmp_Edit;
                    wmp.Open += Wmp_Open;
                    this.spModels.Children.Add(wmp);
                }
            }

            catch (Exception ex)
            {
                // Logged with the same LoadRightContent tag as the mail loader, so the two
                // failures look alike in the log.
                LogManager.ParseError(ex, "LoadRightContent");
            }
        }

        /// <summary>
        /// Opens a model for editing and switches the form into model mode. The finally block
        /// clears the mail selection even when the open fails, so after this handler no mail
        /// presenter stays active.
        /// </summary>
        private void Wmp_Edit(object sender)
        {
            try
            {
                // The last flag is false here, while Imp_Click passes true. What the flags do is
                // decided by m_fileHandler.Open.
                this.m_fileHandler.Open((sender as WordModelPresenter).DocumentPath, false, false);
                isCurrentDocumentModel = true;
                this.btnDeleteModel.Visibility = Visibility.Visible;
                // templateRoot is reset to an empty string once a model is being edited. These
                // three assignments run only if Open returned without throwing.
                templateRoot = string.Empty;
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "EditModel");
            }
            finally
            {
                // Every child of spMails is assumed to be an ImpressionMailPresenter, which
                // matches what LoadPatientMails adds.
                foreach (var item in this.spMails.Children)
                {
                    (item as ImpressionMailPresenter).Inactivate();
                }
                // Hidden because no mail is selected any more; the model delete button shown above
                // stays visible.
                this.btnDeleteMail.Visibility = Visibility.Collapsed;
            }

        }

        /// <summary>
        /// Merges the chosen model into the current document instead of opening it. Unlike
        /// Wmp_Edit, this handler catches nothing itself and does not change isCurrentDocumentModel
        /// or either delete button.
        /// </summary>
        private void Wmp_Open(object sender)
        {
            this.Merge((sender as WordModelPresenter).DocumentPath);
        }


        #endregion
    }
}
