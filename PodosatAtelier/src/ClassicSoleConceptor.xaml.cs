/*
 * A WPF user control for designing an insole on two scenes, sceneLeft and sceneRight. The
 * constructor opens or creates the workshop project. It reads the binary scan record
 * ScanObject.cprn, restores the saved .eye scenes or loads the acquisition's scan, then links each
 * correction to the scene entity that carries its code. The correction menu's tab handler swaps a
 * fresh selector into grdTabContent, and the selectors' events load template or form STL meshes,
 * materials and hollowings into the scenes. CurrentProject, CurrentScan and both scenes are shared
 * by every handler, and SaveProject writes them to the database, Left.eye, Right.eye and
 * ScanObject.cprn.
 */
using PodosatControls.Podosat7WebService;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using devDept.Eyeshot;
using P7DataCenter;
using PodosatControls;
using PodosatControls.SecondaryControls.Atelier;
using PodosatControls.Helpers;
using PodosatAtelier.Commun;
using Podosat3DCore.Core;
using Brush = System.Drawing.Brush;
using devDept.Geometry;
using Entity = devDept.Eyeshot.Entities.Entity;
using PrideVik.LIB.Classes;
using Tools = PodosatControls.Tools;
using Mesh = devDept.Eyeshot.Entities.Mesh;
using System.Windows.Media.Animation;
using EvvaVel.Commun;

namespace PodosatAtelier
{
    /// <summary>
    /// Logique d'interaction pour ClassicSoleConceptor.xaml
    /// </summary>
    public partial class ClassicSoleConceptor : UserControl, INotifyPropertyChanged, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// Runs when a template is chosen. It drops the previous template and every non-scan
        /// correction from both scenes and lists. If the project has a sub-template, it fetches
        /// that template's two STL files, scales them, aligns the feet, and stores each mesh as its
        /// foot's only correction.
        /// </summary>
        private void Templates_TemplateSelected(object sender)
        {
            try
            {
                sldSlider.Value = sldSlider.Maximum;
                sldSlider.Visibility = Visibility.Visible;

                // Removing the old "template" entities first keeps the GetEntityByData lookups
                // below from finding the previous template.
                TDHelper.RemoveEntityFromScene(sceneLeft, "template");//remove template
                TDHelper.RemoveEntityFromScene(sceneRight, "template");



                //remove corrections applied in the correction side
                foreach (var correction in CurrentScan.LeftFoot.Corrections)
                {
                    // Scan corrections keep their entity in the scene. Every other correction's
                    // mesh is taken out before the lists are cleared, so no mesh stays drawn
                    // without a correction.
                    if (correction.Code != "scan")
                        sceneLeft.Entities.Remove(correction.EntityObject);
                }
                foreach (var correction in CurrentScan.RightFoot.Corrections)
                {
                    if (correction.Code != "scan")
                        sceneRight.Entities.Remove(correction.EntityObject);
                }
                // After this both lists are empty, so the template corrections added below are the
                // only ones on each foot.
                CurrentScan.LeftFoot.Corrections.Clear();
                CurrentScan.RightFoot.Corrections.Clear();
                // With no sub-template, only the piece lists are cleared and the project is saved,
                // and the scenes are left without a template.
                if (CurrentProject.Proj_SubTemplateID != null)
                {
                    // Thermo projects open Level2 of the correction menu; other projects stay at
                    // Level1.
                    if (Thermo) cmCorrection.ClickableLevel = ucCorrectionMenu.ActivityLevel.Level2;
                    else cmCorrection.ClickableLevel = ucCorrectionMenu.ActivityLevel.Level1;

                    int? subTemplateID = CurrentProject.Proj_SubTemplateID;
                    // Tools.TreeDRoot is used as a plain prefix, so it has to end with a path
                    // separator.
                    string premierPath = Tools.TreeDRoot + "3DFiles\\Premiers\\";
                    if (!System.IO.Directory.Exists(premierPath))
                    {
                        System.IO.Directory.CreateDirectory(premierPath);
                    }
                    // Downloads only when either file is missing; the two paths built next are
                    // then read from disk.
                    DownloadPremiers(premierPath, subTemplateID.Value);
                    string lfs = premierPath + "G-" + subTemplateID + ".stl";
                    string rfs = premierPath + "D-" + subTemplateID + ".stl";

                    // The "D-" file goes into sceneLeft and the "G-" file into sceneRight. Each
                    // returned mesh is later stored as the correction of the foot whose scene
                    // holds it.
                    var mesh_right = TDHelper.AddSTLToScene(sceneLeft, rfs, "template", true);
                    var mesh_left = TDHelper.AddSTLToScene(sceneRight, lfs, "template", true);


                    // les entités "scan"
                    var entity_leftfoot = TDHelper.GetEntityByData(sceneLeft, "scan");
                    // Despite their names, these lookups fetch the "template" entity that was just
                    // added to each scene.
                    var entity_leftcholesterogram = TDHelper.GetEntityByData(sceneLeft, "template");

                    var entity_rightfoot = TDHelper.GetEntityByData(sceneRight, "scan");
                    var entity_rightcholesterogram = TDHelper.GetEntityByData(sceneRight, "template");



                    // Both templates are resized from the project's shoe number, with 39 as the
                    // last argument. A null Proj_ShoeNumber makes .Value throw, and the catch
                    // below logs it.
                    TDHelper.RedimensionTemplate(Convert.ToByte(CurrentProject.Proj_ShoeNumber.Value), entity_leftcholesterogram as Mesh, 39);
                    TDHelper.RedimensionTemplate(Convert.ToByte(CurrentProject.Proj_ShoeNumber.Value), entity_rightcholesterogram as Mesh, 39);

                    // Without an acquisition, neither the template nor the feet are moved.
                    if (CurrentProject.Proj_AcquisitionID != null)
                    {
                        var acq = PodosatDataProvider.GetAcquisitionByID(CurrentProject.Proj_AcquisitionID);
                        // For a 3D scan the template is moved to match the foot. For a 2D scan the
                        // foot images are moved instead, and the template stays where it was
                        // loaded.
                        if (acq.Acq_ScanType == "3D")
                        {
                            TDHelper.MatchPosition(sceneLeft, entity_leftfoot, entity_leftcholesterogram);
                            TDHelper.MatchPosition(sceneRight, entity_rightfoot, entity_rightcholesterogram);
                        }
                        else if (acq.Acq_ScanType == "2D")
                        {
                            if (acq.Acq_Source == "Podograph")
                            {
                                // The cast only reads Y. For example, BoxMin.Y = 35 gives a shift
                                // of -55, leaving the foot's lowest Y at -20.
                                entity_leftfoot.Translate(0, -((Point2D)entity_leftfoot.BoxMin).Y - 20, 0);
                                // The right foot is shifted by its own BoxMin, so each foot ends
                                // with its BoxMin.Y at -20.
                                entity_rightfoot.Translate(0, -((Point2D)entity_rightfoot.BoxMin).Y - 20, 0);
                            }
                            else if (acq.Acq_Source == "Visio")
                            {
                                // For example, BoxMin.Y = -12 gives a shift of +12.
                                entity_leftfoot.Translate(0, -((Point2D)entity_leftfoot.BoxMin).Y, 0);
                                // Same pattern for Visio without the 20 offset: each foot moves
                                // so its own BoxMin.Y becomes 0.
                                entity_rightfoot.Translate(0, -((Point2D)entity_rightfoot.BoxMin).Y, 0);
                            }
                        }
                    }


                    //Supprimer template de la collection des corrections pour sauvegarder le projet
                    var ltemplate = CurrentScan.LeftFoot.Corrections.FirstOrDefault(ro => ro.Code == "template");
                    var rtemplate = CurrentScan.RightFoot.Corrections.FirstOrDefault(ro => ro.Code == "template");
                    if (ltemplate != null)
                        CurrentScan.LeftFoot.Corrections.Remove(ltemplate);
                    if (rtemplate != null)
                        CurrentScan.RightFoot.Corrections.Remove(rtemplate);

                    // The project's pieces are dropped whenever a template is loaded.
                    CurrentProject.WorkshopProject_Piece.Clear();
                    // mesh_right is the entity in sceneLeft, so each foot's correction points at
                    // the template drawn in its own scene.
                    CurrentScan.LeftFoot.Corrections.Add(new Correction(mesh_right));
                    CurrentScan.RightFoot.Corrections.Add(new Correction(mesh_left));



                    // SetPositionOfTemplates looks for corrections with Code "template" on both
                    // feet. If none is found it throws, and the catch logs the error.
                    SetPositionOfTemplates(true);
                    // The template has just been moved, so its position has to be validated again.
                    CurrentScan.PositionValidated = false;
                }
                CurrentProject.WorkshopProject_Piece.Clear();
                CurrentProject.WorkshopProject_ThermoPieces.Clear();
                SaveProject(true, true,true);


            }
            catch (Exception ex)
            {
                PodosatLogManager.LogManager.ParseError(ex, "LoadTemplates");


            }
            finally
            {

                // The finally block saves again, so the project, scenes and scan record are
                // written even after an exception has been logged.
                SaveProject(true, true, true);
            }
        }
        /// <summary>
        /// Expects each foot to have a "template" correction whose entity is a Mesh with at least
        /// one vertex; otherwise it throws. It reads the first and last vertex of each template.
        /// </summary>
        private void SetPositionOfTemplates(bool initial)
        {

            var templateL = CurrentScan.LeftFoot.Corrections.FirstOrDefault(ro => ro.Code == "template");
            var templateR = CurrentScan.RightFoot.Corrections.FirstOrDefault(ro => ro.Code == "template");

            var templateLeft = templateL.EntityObject as Mesh;
            var templateRight = templateR.EntityObject as Mesh;

            Point3D mbl = templateLeft.Vertices[0];
            Point3D mfl = templateLeft.Vertices[templateLeft.Vertices.Length - 1];

            Point3D mbr = templateRight.Vertices[0];
            Point3D mfr = templateRight.Vertices[templateRight.Vertices.Length - 1];

        }
        /// <summary>
        /// Both files are downloaded when either one is missing, which overwrites the one already
        /// there. premierPaths[0] is saved as "G-" and [1] as "D-"; an array with fewer than two
        /// entries throws. Network errors from DownloadFile go up to the caller's catch.
        /// </summary>
        private void DownloadPremiers(string premierPath, int subTemplateID)
        {
            if (!System.IO.File.Exists(premierPath + "G-" + subTemplateID + ".stl")
                || !System.IO.File.Exists(premierPath + "D-" + subTemplateID + ".stl"))
            {
                //download
                string[] premierPaths = sc.GetSTLURLOfSubTemplate(subTemplateID);
                string lfp = premierPaths[0];
                string rfp = premierPaths[1];
                using (System.Net.WebClient myWebClient = new System.Net.WebClient())
                {
                    myWebClient.DownloadFile(lfp, premierPath + "G-" + subTemplateID + ".stl");
                    myWebClient.DownloadFile(rfp, premierPath + "D-" + subTemplateID + ".stl");
                }
            }
        }

        private void Bs_BaseMaterialSelected(MaterialPresenter sender)
        {
            // Applying the base material unlocks Level2 of the menu.
            ApplyBaseMatarial(sender.CurrentMaterial.ID);
            cmCorrection.ClickableLevel = PodosatControls.SecondaryControls.Atelier.ucCorrectionMenu.ActivityLevel.Level2;



        }

        /// <summary>
        /// Does nothing unless DownloadMaterialIfNotExists returns a non-empty string. The material
        /// is registered in both scenes under its ID as text. It is put on the template only
        /// outside traced mode, so the traced outlines are left as they are.
        /// </summary>
        private void ApplyBaseMatarial(int materialID)
        {

            if (!string.IsNullOrEmpty(FileHelper.DownloadMaterialIfNotExists(materialID)))
            {
                TDHelper.AddMaterialToScene(sceneLeft, materialID.ToString(), true);
                TDHelper.AddMaterialToScene(sceneRight, materialID.ToString(), true);

                if (!btnTracedMode1.On)
                {
                    TDHelper.ApplyMaterial(sceneLeft, "template", materialID.ToString());
                    TDHelper.ApplyMaterial(sceneRight, "template", materialID.ToString());
                }


            }

        }

        /// <summary>
        /// First shows the tab panel, hides the 3D visualisation and the thermo button, then lets
        /// each tab change that. Every selector is built new and subscribed afresh; Children.Clear
        /// drops the previous one from the panel.
        /// </summary>
        private void ucCorrectionMenu_Activated(object sender)
        {
            brdTabContent.Visibility = Visibility.Visible;
            brdVisualisation.Visibility = Visibility.Collapsed;
            grdTabContent.Children.Clear();
            btnThermoModel1.Visibility = Visibility.Collapsed;
            switch ((sender as ucCorrectionMenu).ActiveTab)
            {
                // Accueil and Outils both go back to the 3D view. The feet are reoriented and the
                // project is saved.
                case ucCorrectionMenu.TabName.Accueil:
                case ucCorrectionMenu.TabName.Outils:

                    grdTabContent.Children.Clear();
                    brdTabContent.Visibility = Visibility.Collapsed;
                    brdVisualisation.Visibility = Visibility.Visible;
                    // The thermo model button comes back only on these two tabs.
                    if (Thermo) btnThermoModel1.Visibility = Visibility.Visible;

                    InitVisualisation(true);
                    OriantateFeet();
                    SaveProject(true, true, true);

                    break;

                case ucCorrectionMenu.TabName.Template:
                    ActivateTemplateTab();
                    break;
                case ucCorrectionMenu.TabName.MatBase:


                    grdTabContent.Children.Clear();

                    var Bs = new BaseSelector(this);
                    Bs.VerticalAlignment = VerticalAlignment.Stretch;
                    Bs.BaseMaterialSelected += Bs_BaseMaterialSelected;
                    grdTabContent.Children.Add(Bs);
                    OriantateFeet();
                    if (Thermo) HideThermoModel();
                    break;
                case ucCorrectionMenu.TabName.Elements:
                    grdTabContent.Children.Clear();

                    var es = new ElementSelector(this);
                    es.AddPieceClicked += Es_AddPieceClicked;
                    es.AddHollowingClicked += Es_AddHollowingClicked;
                    grdTabContent.Children.Add(es);
                    OriantateFeet();
                    SaveProject(true, true, true);
                    if (Thermo) HideThermoModel();
                    break;

                case ucCorrectionMenu.TabName.Recovery:

                    grdTabContent.Children.Clear();

                    var rs = new RecoverSelector(this);
                    rs.VerticalAlignment = VerticalAlignment.Stretch;
                    rs.RecoverMaterialSelected += Rs_RecoverMaterialSelected;
                    grdTabContent.Children.Add(rs);
                    OriantateFeet();
                    if (Thermo) HideThermoModel();
                    break;

                // Classeur keeps the tab panel set above; LoadWorkshopProjectTemplates fills it
                // with the practitioner's models.
                case ucCorrectionMenu.TabName.Classeur:
                    if (Thermo) HideThermoModel();
                    LoadWorkshopProjectTemplates();
                    break;
                // Formes reuses ActivateTemplateTab, which shows forms or classic templates
                // depending on ThermoFormage, and then hides the model panel.
                case ucCorrectionMenu.TabName.Formes:
                    {
                        ActivateTemplateTab();
                        brdThermoModel.Visibility = Visibility.Collapsed;
                        break;
                    }

                case ucCorrectionMenu.TabName.ModelesThermo:
                    {
                        grdTabContent.Children.Clear();

                        // ModelesThermo shows the selector and also the project's current model
                        // through LoadThermoModel.
                        var Ms = new ThermoModelSelector(this);
                        Ms.ThermoModelSelected += Ms_ThermoModelSelected;
                        grdTabContent.Children.Add(Ms);
                        LoadThermoModel();
                    }
                    break;

            }
        }



        private void Ms_ThermoModelSelected(object sender)
        {
            // Choosing a model unlocks Level2 and refreshes the shown model image.
            cmCorrection.ClickableLevel = PodosatControls.SecondaryControls.Atelier.ucCorrectionMenu.ActivityLevel.Level2;
            LoadThermoModel();
        }

        /// <summary>
        /// Only the exact, case-sensitive value "natural" shows natural forms. Any other value,
        /// null included, shows ClassicTemplates and its template handlers.
        /// </summary>
        private void ActivateTemplateTab()
        {
            brdTabContent.Visibility = Visibility.Visible;
            brdVisualisation.Visibility = Visibility.Collapsed;
            grdTabContent.Children.Clear();
            btnThermoModel1.Visibility = Visibility.Collapsed;
            if (ThermoFormage == "natural")
            {
                var fs = new FormSelector(this);
                fs.FormSelected += Forms_FormSelected;
                fs.ShoeSizeChanged += Forms_ShoeSizeChanged;
                grdTabContent.Children.Add(fs);
                cmCorrection.ActivateFormeMenuItem();
            }
            else
            {
                var t1 = new ClassicTemplates(this,Thermo);
                t1.TemplateSelected += Templates_TemplateSelected;
                t1.ShoeSizeChanged += Templates_ShoeSizeChanged;
                grdTabContent.Children.Add(t1);
                if (Thermo) HideThermoModel();
                cmCorrection.ActivateTemplateMenuItem();

            }
        }

        private void Forms_ShoeSizeChanged(int shoeSize)
        {
            // Only the displayed size changes here; Proj_ShoeNumber is not touched.
            tbShoeSize.Text = shoeSize.ToString();
        }

        private void Templates_ShoeSizeChanged(int shoeSize)
        {
            tbShoeSize.Text = shoeSize.ToString();
        }

        // The selector has stored and saved the cover material; the scenes draw no cover, so there is nothing to redraw.
        private void Rs_RecoverMaterialSelected(MaterialPresenter sender)
        {
        }

        /// <summary>
        /// The sender has to be a SubFormVM; otherwise sfVM is null, the access throws, and the
        /// catch logs it.
        /// </summary>
        private void Forms_FormSelected(object sender)
        {
            var sfVM = sender as SubFormVM;
            try
            {
                string nForm = Tools.TreeDRoot + "3DFiles\\NaturalForms\\";
                if (!System.IO.Directory.Exists(nForm))
                {
                    System.IO.Directory.CreateDirectory(nForm);
                }
                var leftFilename = System.IO.Path.GetFileName(sfVM.LeftFileName);
                var rightFilename = System.IO.Path.GetFileName(sfVM.RightFileName);
                // Both form files are downloaded only when the left one is missing.
                if (!System.IO.File.Exists(nForm + leftFilename))
                {
                    using (System.Net.WebClient myWebClient = new System.Net.WebClient())
                    {
                        myWebClient.DownloadFile(sfVM.LeftFileName, nForm + leftFilename);
                        myWebClient.DownloadFile(sfVM.RightFileName, nForm + rightFilename);
                    }
                }

                // The chosen form replaces everything in both scenes, scan and template included.
                // The left-named file goes into sceneRight. The "foot-scan" tag is not the "scan"
                // tag that ShowHideFeet toggles.
                sceneLeft.Entities.Clear();
                sceneRight.Entities.Clear();
                TDHelper.AddSTLToScene(sceneRight, nForm + leftFilename, "foot-scan", false);
                TDHelper.AddSTLToScene(sceneLeft, nForm + rightFilename, "foot-scan", false);

                TDHelper.ApplyMaterial(sceneLeft, "foot-scan", "WoodPattern");
                TDHelper.ApplyMaterial(sceneRight, "foot-scan", "WoodPattern");

                sceneLeft.ActionMode = actionType.SelectVisibleByPick;
                sceneRight.ActionMode = actionType.SelectVisibleByPick;

                // This handler does not set Proj_FormID. The level depends on whether the project
                // already had a form when this ran.
                if (!CurrentProject.Proj_FormID.HasValue)
                {
                    cmCorrection.ClickableLevel = PodosatControls.SecondaryControls.Atelier.ucCorrectionMenu.ActivityLevel.Level1;
                }
                else
                    cmCorrection.ClickableLevel = PodosatControls.SecondaryControls.Atelier.ucCorrectionMenu.ActivityLevel.Level2;


            }


            catch (Exception ex)
            {
                PodosatLogManager.LogManager.ParseError(ex, "Forms_FormSelected");

            }

        }

        private void Es_AddHollowingClicked(int hollowingID, string hollowingType)
        {
            // Opens the hollowing or filling editor in the piece popup; He_HollowingSaved closes
            // it again.
            grdPieceConceptor.Children.Clear();

            var sc = new ucHollowingFillingEditor(hollowingID, hollowingType);
            sc.HollowingSaved += He_HollowingSaved;
            grdPieceConceptor.Children.Add(sc);
            brdPiecePopup.Visibility = Visibility.Visible;
        }
        private void He_HollowingSaved(ucHollowingFillingEditor sender)
        {
            SaveHollowing(sender);
            grdPieceConceptor.Children.Clear();
            brdPiecePopup.Visibility = Visibility.Collapsed;

        }
        private void SaveHollowing(ucHollowingFillingEditor sender)
        {
            // Builds the project record from the editor's values. Its ID is "Hollowing-" followed
            // by the first 26 characters of a 36-character GUID string, which include its first
            // four hyphens.
            var hollowing = new WorkhshopProject_HollowingFilling();
            hollowing.PrHf_MACHollowingID = sender.HollowingID;
            hollowing.PrHf_ID = "Hollowing-" + System.Guid.NewGuid().ToString().Substring(0, 26);
            hollowing.PrHf_ProjectID = CurrentProject.Proj_ID;
            hollowing.PrHf_Price = sender.Price;
            hollowing.PrHf_Foot = sender.Foot;
            hollowing.PrHf_Type = sender.HollowingType;
            hollowing.PrHf_Comment = sender.Comment;
            hollowing.PrHf_MaterialDescription = sender.MaterialDecription;

            // Material, thickness and the material download apply only when a material ID above
            // zero was chosen.
            if (sender.SelectedMaterialID > 0)
            {
                hollowing.PrHf_MaterialID = sender.SelectedMaterialID;
                hollowing.PrHf_Thickness = sender.SelectedThickness;
                FileHelper.DownloadMaterialIfNotExists(sender.SelectedMaterialID);
            }



            // The entity is created, tagged with the same ID as the record, before the save. That
            // way the saved scenes contain the new hollowing.
            GenerateHollowing(hollowing.PrHf_ID, sender.SelectedMaterialID, sender.Foot, sender.HollowingType);

            CurrentProject.WorkhshopProject_HollowingFilling.Add(hollowing);
            SaveProject(true, true, true);



        }

        /// <summary>
        /// Only the exact value "left" places the hollowing in sceneLeft; any other value goes to
        /// sceneRight. The material is registered in both scenes, although the entity goes into
        /// one.
        /// </summary>
        private void GenerateHollowing(string hollowingID, int materialID, string foot, string type)
        {
            var newHollowing = TDHelper.CreateHollowingEntity(hollowingID);

            if (materialID > 0)
            {
                TDHelper.AddMaterialToScene(sceneLeft, materialID.ToString());
                TDHelper.AddMaterialToScene(sceneRight, materialID.ToString());
            }

            if (foot == "left")
            {
                sceneLeft.Entities.Add(newHollowing);
                TDHelper.SetHollowingPositionByType(sceneLeft, newHollowing, type, true);
                // The new mesh is added as a correction of its foot, so it is written to the scan
                // record and relinked by code on the next opening.
                CurrentScan.LeftFoot.Corrections.Add(new Correction(newHollowing as Mesh));
            }
            else
            {
                sceneRight.Entities.Add(newHollowing);
                TDHelper.SetHollowingPositionByType(sceneRight, newHollowing, type, false);
                CurrentScan.RightFoot.Corrections.Add(new Correction(newHollowing as Mesh));

            }

            if (materialID > 0)
            {
                // Runs after the entity is in its scene and gets the hollowing ID as its tag
                // argument.
                TDHelper.ApplyMaterial(foot == "left" ? sceneLeft : sceneRight, hollowingID, materialID.ToString());
            }

        }

        private void LoadWorkshopProjectTemplates()
        {
            // Each opening builds a new PractitionerModels and subscribes its removal, applying
            // and image events.
            grdTabContent.Children.Clear();
            PractitionerModels pm = new PractitionerModels(this);
            pm.ModelRemoved += Pm_ModelRemoved;
            pm.ModelApplied += Pm_ModelApplied;
            pm.OnReadyForImage += pm_OnReadyForImage;

            grdTabContent.Children.Add(pm);



        }

        #region Project, scan and scenes

        public event ClosedEventHandler Closed;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Web service client, used here for the template STL addresses and thermo model lookups.
        /// </summary>
        private readonly ServiceClient sc = Tools.GenerateServiceReference();
        private readonly PathToImageConverter converter = new PathToImageConverter();
        private readonly ModelManipulation modelManipulator;
        private readonly Storyboard sbThermoSaved = new Storyboard();
        private readonly UIElement _dummyDragSource = new UIElement();
        private UIElement _realDragSource;
        private bool _isDown;
        private bool _isDragging;
        private Point _startPoint;
        private bool mustSaveProject;
        private Point3D moveFrom;
        /// <summary>
        /// The two visibilities start as opposites: when prices are hidden, the barring is shown.
        /// </summary>
        private Visibility priceVisibility = Tools.HidePrices ? Visibility.Collapsed : Visibility.Visible;
        private Visibility barringVisibility = Tools.HidePrices ? Visibility.Visible : Visibility.Collapsed;

        public WorkshopProject CurrentProject { get; set; }

        /// <summary>The project's scan record (ScanObject.cprn of its folder): the corrections of each foot.</summary>
        public ScanResult CurrentScan { get; set; }

        /// <summary>Whether the project is a thermoformed orthosis.</summary>
        public bool Thermo { get; set; }

        /// <summary>The thermoforming of the project: "natural" (natural forms) or else a model.</summary>
        public string ThermoFormage { get; set; }

        public TDTools.AcquistionType ScanType { get; set; }

        public MainControl ParentControl { get; set; }

        /// <summary>The project's folder, ending with the separator.</summary>
        public string ProjectRoot { get; set; }

        /// <summary>
        /// The setter raises PropertyChanged because the control is its own DataContext, so
        /// bindings follow the change.
        /// </summary>
        public Visibility PriceVisibility
        {
            get => priceVisibility;
            set { priceVisibility = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PriceVisibility))); }
        }

        public Visibility BarringVisibility
        {
            get => barringVisibility;
            set { barringVisibility = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(BarringVisibility))); }
        }

        /// <summary>
        /// Opens the project (a new one when projectID is empty: a draft of the glued classic or natural thermoformed
        /// type, on the acquisition if one is given), its scan record and its scenes.
        /// </summary>
        public ClassicSoleConceptor(string patientID, string projectID, string acquisitionID, bool torravexProduction, MainControl parentControl, bool thermo, string thermoFormage)
        {
            InitializeComponent();
            ParentControl = parentControl;
            Thermo = thermo;
            ThermoFormage = thermoFormage;
            DataContext = this;
            // The storyboard fades grdProgress from opacity 1 to 0.3 over half a second and back;
            // it is only built here.
            DoubleAnimation blink = new DoubleAnimation(1, 0.3, new Duration(TimeSpan.FromSeconds(0.5))) { AutoReverse = true };
            Storyboard.SetTarget(blink, grdProgress);
            Storyboard.SetTargetProperty(blink, new PropertyPath(OpacityProperty));
            sbThermoSaved.Children.Add(blink);
            // A new project is inserted at once, so every later SaveProject updates an existing
            // row. Its shoe number comes from the patient, and Convert.ToByte throws outside 0 to
            // 255.
            if (string.IsNullOrEmpty(projectID))
            {
                CurrentProject = new WorkshopProject
                {
                    Proj_ID = Guid.NewGuid().ToString(),
                    Proj_AcquisitionID = acquisitionID,
                    Proj_AppointmentID = Tools.CurrentAppointment.Appo_ID,
                    Proj_PatientID = patientID,
                    Proj_Date = DateTime.Now,
                    Proj_CreatedDate = DateTime.Now,
                    Proj_CreatedBy = Tools.CurrentPrat.Prac_ID,
                    Proj_PractitionerID = Tools.CurrentPrat.Prac_ID,
                    Proj_ClientAccountNumber = Tools.CurrentWorkshopClient?.Vers_AccountNumber,
                    Proj_Status = "draft",
                    Proj_ShoeNumber = Convert.ToByte(Tools.CurrentPatient.ShoeSize),
                    Proj_Type = thermo ? "THERMO-NATURAL" : "CLASSIQUE-GLUED",
                    Proj_ManifacturingType = torravexProduction ? "TORRAVEX" : "INTERN",
                    Proj_ThermoFormingType = thermoFormage,
                    Proj_LeftTemplateOrder = 0,
                    Proj_RightTemplateOrder = 0
                };
                PodosatDataProvider.InsertWorkshopProject(CurrentProject);
            }
            else
                CurrentProject = PodosatDataProvider.GetWorkshopProjectByID(projectID);
            ParentControl.LastEditedProjectID = CurrentProject.Proj_ID;
            // The root ends with a separator because file names are later appended to it by plain
            // concatenation.
            ProjectRoot = System.IO.Path.Combine(Tools.PatientsRoot, CurrentProject.Proj_PatientID, "Appointments", CurrentProject.Proj_AppointmentID, "InsoleProjects", CurrentProject.Proj_ID) + System.IO.Path.DirectorySeparatorChar;
            System.IO.Directory.CreateDirectory(ProjectRoot);
            WorkshopAcquisitions acquisition = CurrentProject.Proj_AcquisitionID == null ? null : PodosatDataProvider.GetAcquisitionByID(CurrentProject.Proj_AcquisitionID);
            // "3D" maps to TreeD, "2D" to TwoD, and any other value or no acquisition to None.
            ScanType = acquisition?.Acq_ScanType == "3D" ? TDTools.AcquistionType.TreeD : acquisition?.Acq_ScanType == "2D" ? TDTools.AcquistionType.TwoD : TDTools.AcquistionType.None;
            modelManipulator = new PodosatAtelier.Core.ModelManipulator(ScanType);
            // Needs ProjectRoot, which is set above, to find the project's own record.
            CurrentScan = OpenScanRecord(acquisition);
            // Saved scenes take precedence over reloading the scan. Only Left.eye is checked, and
            // Right.eye is opened alongside it.
            if (System.IO.File.Exists(ProjectRoot + "Left.eye"))
            {
                sceneLeft.OpenFile(ProjectRoot + "Left.eye");
                sceneRight.OpenFile(ProjectRoot + "Right.eye");
            }
            else if (acquisition != null)
                LoadScan();
            // Runs after the scenes are filled, so the entities that the corrections' codes name
            // can be found.
            LinkCorrections(CurrentScan.LeftFoot, sceneLeft);
            LinkCorrections(CurrentScan.RightFoot, sceneRight);
            tbShoeSize.Text = CurrentProject.Proj_ShoeNumber?.ToString();
            // The design opens at Level2 once a template or form has been chosen, otherwise at
            // Level1.
            cmCorrection.ClickableLevel = CurrentProject.Proj_SubTemplateID != null || CurrentProject.Proj_FormID != null ? ucCorrectionMenu.ActivityLevel.Level2 : ucCorrectionMenu.ActivityLevel.Level1;
            // On loading, the interface texts are set. A project at Level1 then opens on the
            // template tab, and one at Level2 on the 3D view.
            Loaded += (s, e) =>
            {
                MultiLanguageHelper.InitialiseUserInterface(Layoutroot, "ClassicSoleConceptor");
                if (cmCorrection.ClickableLevel == ucCorrectionMenu.ActivityLevel.Level1)
                    ActivateTemplateTab();
                else
                    InitVisualisation(false);
            };
        }

        /// <summary>The project's ScanObject.cprn, else that of its 3D scan, else an empty record.</summary>
        private ScanResult OpenScanRecord(WorkshopAcquisitions acquisition)
        {
            string record = ProjectRoot + "ScanObject.cprn";
            // Falls back to the record in the 3D scan's folder. Trailing slashes are trimmed from
            // Acq_ObjectPath before the scan path is built.
            if (!System.IO.File.Exists(record) && acquisition?.Acq_ScanType == "3D")
                record = System.IO.Path.Combine(TDHelper.GetScanPathFor3D(acquisition.Acq_ObjectPath.TrimEnd('\\', '/'), acquisition.Acq_AppointmentID), "ScanObject.cprn");
            ScanResult scan = null;
            if (System.IO.File.Exists(record))
                using (System.IO.FileStream stream = System.IO.File.OpenRead(record))
                    scan = (ScanResult)new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter { Binder = new ScanResultBinder() }.Deserialize(stream);
            // Whatever was read, both feet and their correction lists exist afterwards, so callers
            // can iterate them without null checks.
            scan = scan ?? new ScanResult { ProjectNo = CurrentProject.Proj_ID, RootPath = ProjectRoot };
            scan.LeftFoot = scan.LeftFoot ?? new FootScan();
            scan.RightFoot = scan.RightFoot ?? new FootScan();
            scan.LeftFoot.Corrections = scan.LeftFoot.Corrections ?? new List<Correction>();
            scan.RightFoot.Corrections = scan.RightFoot.Corrections ?? new List<Correction>();
            return scan;
        }

        /// <summary>Gives the corrections (whose meshes are not serialised) the entities of the scene that bear their code.</summary>
        private static void LinkCorrections(FootScan foot, CustomModel scene)
        {
            // When no entity bears the code, the correction keeps its current EntityObject.
            foreach (Correction correction in foot.Corrections)
                correction.EntityObject = TDHelper.GetEntityByData(scene, correction.Code) as Mesh ?? correction.EntityObject;
        }

        /// <summary>Puts the acquisition in the scenes as their "scan": the feet's meshes of a 3D scan, the feet's images else.</summary>
        private void LoadScan()
        {
            // Looks up the acquisition again from the project. The "scan" entities are replaced,
            // not added to.
            WorkshopAcquisitions acquisition = PodosatDataProvider.GetAcquisitionByID(CurrentProject.Proj_AcquisitionID);
            if (acquisition == null) return;
            TDHelper.RemoveEntityFromScene(sceneLeft, "scan");
            TDHelper.RemoveEntityFromScene(sceneRight, "scan");
            if (acquisition.Acq_ScanType == "3D")
            {
                // The STL paths come from the scan record; a missing file is skipped and leaves
                // that scene without a scan.
                if (System.IO.File.Exists(CurrentScan.LeftFoot.StlPath)) TDHelper.AddSTLToScene(sceneLeft, CurrentScan.LeftFoot.StlPath, "scan");
                if (System.IO.File.Exists(CurrentScan.RightFoot.StlPath)) TDHelper.AddSTLToScene(sceneRight, CurrentScan.RightFoot.StlPath, "scan");
                return;
            }
            string images = TDHelper.GetImagesPathFor2D(acquisition);
            // Visio images are read as .png and any other source as .jpg, one file per foot in the
            // 2D images folder.
            string extension = acquisition.Acq_Source == "Visio" ? ".png" : ".jpg";
            if (System.IO.File.Exists(System.IO.Path.Combine(images, "left" + extension))) TDHelper.AddImageToScene(sceneLeft, System.IO.Path.Combine(images, "left" + extension), "scan");
            if (System.IO.File.Exists(System.IO.Path.Combine(images, "right" + extension))) TDHelper.AddImageToScene(sceneRight, System.IO.Path.Combine(images, "right" + extension), "scan");
        }

        /// <summary>
        /// Saves the project with its pieces; withLocation also saves the scenes (the place of the pieces), saveScan
        /// the scan record. Thicknesses and materials are the project's own values and are saved with it.
        /// </summary>
        public void SaveProject(bool saveScan, bool withLocation, bool withThicknessAndMat)
        {
            // Proj_UpdatedBy becomes null when no practitioner is current.
            CurrentProject.Proj_UpdatedBy = Tools.CurrentPrat?.Prac_ID;
            PodosatDataProvider.SaveWorkshopProject(CurrentProject);
            if (withLocation)
            {
                // These are the files the constructor reopens in preference to the scan.
                sceneLeft.SaveFile(ProjectRoot + "Left.eye");
                sceneRight.SaveFile(ProjectRoot + "Right.eye");
            }
            // FileMode.Create overwrites the previous record. The file is read back by
            // OpenScanRecord.
            if (saveScan)
                using (System.IO.FileStream stream = new System.IO.FileStream(ProjectRoot + "ScanObject.cprn", System.IO.FileMode.Create))
                    new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(stream, CurrentScan);
        }

        /// <summary>Sets the project's thermoformed model (and its name) and saves.</summary>
        public void SetModelID(int modelID)
        {
            CurrentProject.Proj_ModelID = modelID;
            // The name is null when the service finds no model for the ID.
            CurrentProject.Proj_ModelName = sc.GetModelForPositif3DByID(modelID)?.Model_Name;
            SaveProject(false, true, true);
        }

        /// <summary>Shows the project's thermoformed model.</summary>
        private void LoadThermoModel()
        {
            // With no model ID or no model found, the image is cleared, but the panel is still
            // shown.
            OrthesisModelVM model = CurrentProject.Proj_ModelID.HasValue ? sc.GetModelForPositif3DByID(CurrentProject.Proj_ModelID.Value) : null;
            // The image file is the model's Model_Ref with ".jpg" in the orthesis models folder,
            // loaded through the path converter.
            imgThermoModel.Source = model == null ? null : (System.Windows.Media.ImageSource)converter.Convert(Tools.OrthesisModelsPath + model.Model_Ref + ".jpg", typeof(System.Windows.Media.Imaging.BitmapImage), null, System.Globalization.CultureInfo.InvariantCulture);
            brdThermoModel.Visibility = Visibility.Visible;
        }

        private void HideThermoModel()
        {
            brdThermoModel.Visibility = Visibility.Collapsed;
        }

        private void ShowHideFeet()
        {
            // Shows or hides only entities tagged "scan" in both scenes, following the button
            // state.
            TDHelper.ShowHideEntity3D("scan", sceneLeft, btnFeetPrint1.On);
            TDHelper.ShowHideEntity3D("scan", sceneRight, btnFeetPrint1.On);
        }

        /// <summary>The traced mode draws the pieces as outlines; off, the template takes its material again.</summary>
        private void ShowHideTracedMode()
        {
            // Turning traced mode off restores the template's material only when the project has
            // Proj_TemplateMaterialID.
            if (btnTracedMode1.On)
            {
                TDHelper.TracedMode(sceneLeft);
                TDHelper.TracedMode(sceneRight);
            }
            else if (CurrentProject.Proj_TemplateMaterialID.HasValue)
            {
                TDHelper.MaterialMode(sceneLeft, "template", CurrentProject.Proj_TemplateMaterialID.ToString());
                TDHelper.MaterialMode(sceneRight, "template", CurrentProject.Proj_TemplateMaterialID.ToString());
            }
        }

        private void ShowHideGrid()
        {
            // The chained assignment sets both grids to the button state, and Invalidate redraws
            // both scenes.
            sceneLeft.ActiveViewport.Grid.Visible = sceneRight.ActiveViewport.Grid.Visible = btnGrids1.On;
            sceneLeft.Invalidate();
            sceneRight.Invalidate();
        }

        private void btnFeetPrint1_Click(object sender) => ShowHideFeet();

        private void btnTracedMode1_Click(object sender) => ShowHideTracedMode();

        private void btnGrids1_Click(object sender) => ShowHideGrid();

        private void btnThermoModel1_Click(object sender, RoutedEventArgs e) => LoadThermoModel();

        /// <summary>
        /// Saves the project and closes the designer. A draft whose template or form is chosen (the design of
        /// the pieces is open) is finished: it goes to the cart ("tosend"), as the 3D designer's sending does.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // A draft only becomes "tosend" when it has a sub-template or form; any other status
            // is kept as it is.
            if (CurrentProject.Proj_Status == "draft" && (CurrentProject.Proj_SubTemplateID != null || CurrentProject.Proj_FormID != null))
                CurrentProject.Proj_Status = "tosend";
            SaveProject(true, true, true);
            // Closed is raised only after the save returns.
            Closed?.Invoke(this);
        }

        #endregion
    }
}
