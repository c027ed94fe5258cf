/*
 * Holds the bindable state of a control that shows a left and a right foot scene (sceneLeft and
 * sceneRight) and edits insole corrections on them. Most properties keep a backing field and raise
 * PropertyChanged through NotifyPropertyChanged so bindings refresh, and some of them do so only
 * when the value really changes. The SelectedScene setter does most of the work: switching feet
 * clears the other scene's manipulation entities, moves the overlay panels to the active column,
 * loads that foot's FootScan correction into the width controls, and sets button visibility. It
 * reads CurrentScan, CurrentMode, BaseValidated and CurrentInsoleType at the moment of the switch,
 * so these should hold their current values before SelectedScene is assigned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PrideVik.LIB.Classes;
using P7DataCenter;

namespace PrideVik.LIB
{
    /// <summary>   Interaction logic for ucIntegration.xaml. </summary>
    public partial class ucIntegration : UserControl, INotifyPropertyChanged, IDisposable
    {
        #region Declarations

        private bool dontLoadScans { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public string AcquisitionRootPath { get; set; }

        public string AppointmentsRoot { get; set; }

        #endregion
        #region Operation Triggers

        public event OnDocumentReadyEventHandler OnDocumentReady;

        public event OnBackEventHandler OnBack;

        public event ScanSavedEventHandler ScanSaved;

        public event CancelledEventHandler Cancelled;

        public event ClosedEventHandler Closed;

        public event LoadCompletedEventHandler LoadCompleted;

        #endregion
        
        public WorkshopProject CurrentProject { get; set; }
        public WorkshopAcquisitions CurrentAcquisition { get; set; }
        public bool Acquisition2D { get; set; }
        
        public bool HasWrappedBase
        {
            get
            {
                // Looks only at the left scene, for any entity whose EntityData text is
                // "warped-base"; a null scene or entity list gives false instead of throwing.
                return sceneLeft != null && sceneLeft.Entities != null && sceneLeft.Entities.Any(ro => ro.EntityData != null && ro.EntityData.ToString() == "warped-base");
            }
        }

        public bool HasThermoBase
        {
            get
            {
                // Same check as HasWrappedBase but for the "thermo-base" tag, also on the left
                // scene only.
                return sceneLeft != null && sceneLeft.Entities != null && sceneLeft.Entities.Any(ro => ro.EntityData != null && ro.EntityData.ToString() == "thermo-base");
            }
        }

        public InsoleType CurrentInsoleType { get; set; }
        
        /// <summary>   Gets or sets the advanced object manipulation. </summary>
        /// <value> The advanced object manipulation. </value>
        public bool AdvancedObjectManipulation
        {
            get
            {
                return _advancedObjectManipulation;
            }

            set
            {
                // Notifies only on a real change, so setting the same value again does not refresh
                // bindings.
                if (value != _advancedObjectManipulation)
                {
                    _advancedObjectManipulation = value;
                    NotifyPropertyChanged("AdvancedObjectManipulation");
                }
            }
        }

        public Correction SelectedCorrection
        {
            get { return _selectedCorrection; }
            set
            {
                // Clearing SelectedCorrection to null goes through here too, which is how
                // SelectedScene drops the previous foot's selection.
                if (value != _selectedCorrection)
                {
                    _selectedCorrection = value;
                    NotifyPropertyChanged("SelectedCorrection");
                }
            }
        }

        public Correction SelectedFootScan
        {
            get { return _selectedFootScan; }
            // Unlike SelectedCorrection, this setter raises no PropertyChanged, so bindings on it
            // are not refreshed when SelectedScene swaps feet.
            set
            {
                _selectedFootScan = value;
            }
        }

        public Mode CurrentMode { get; set; }

        public Window ParentWindow
        {
            get
            {
                // With a Grid parent, the Grid's own parent is taken as the window; any other
                // parent is read as a Border inside a Grid inside the Window. The as casts give
                // null when the ancestor at that level is not a Window.
                return this.Parent is Grid ? ((FrameworkElement)((FrameworkElement)this.Parent).Parent) as Window : (((this.Parent as Border).Parent as Grid).Parent as Window);
            }
        }

        public ScanResult CurrentScan
        {
            get { return (ScanResult)GetValue(CurrentScanProperty); }
            // Stored in the dependency property CurrentScanProperty, and PropertyChanged is raised
            // on every set, even when the same scan is assigned again.
            set
            {
                SetValue(CurrentScanProperty, value);
                NotifyPropertyChanged("CurrentScan");
            }
        }

        public CustomModel ActiveScene
        {
            get
            {
                // Any value other than "left", including null, gives the right scene.
                if (SelectedScene == "left")
                    return sceneLeft;
                return sceneRight;
            }
        }

        public string SelectedScene
        {
            get { return _selectedScene; }
            set
            {
                // The whole switch runs only when the side actually changes; assigning the current
                // side again does nothing.
                if (value != _selectedScene)
                {
                    _selectedScene = value;
                    // Drops the previous foot's correction so that no edit targets the wrong
                    // scene.
                    SelectedCorrection = null;
                    // The torsion appliers show this foot's sums and the room left under their limits.
                    ShowTorsionValues();

                    // Manipulation entities are removed from the scene being left, so only the
                    // newly active foot keeps them, and the delete images are hidden by passing
                    // the new side.
                    if (value == "left")
                    {
                        ModelCleaner.ClearManipulationEntities(sceneRight);
                        HideDeleteImages("left");

                    }
                    else
                    {
                        ModelCleaner.ClearManipulationEntities(sceneLeft);
                        HideDeleteImages("right");
                    }


                    // Clears Selected on every entity of both scenes, not only thermo pieces.
                    UnSelectAllThermoPieces();

                    grdPieceManipulation.Visibility = Visibility.Collapsed;
                    brdHollowingOptions.Visibility = Visibility.Collapsed;
                    ResetSliders();

                    // Wrapped-form sliders are set up only when both feet exist, since they read
                    // from both.
                    if (CurrentScan != null && CurrentScan.LeftFoot != null && CurrentScan.RightFoot != null)
                        InitialiseWrappedFormSliders();

                    // Column 0 holds the left foot and column 1 the right, so the overlay borders
                    // follow the active foot. The hollowing options take a wider left margin (65)
                    // on the left than on the right (5).
                    if (_selectedScene == "left")
                    {
                        Grid.SetColumn(brdApplyTorsion, 0);
                        Grid.SetColumn(brdLeftRightIndicator, 0);
                        Grid.SetColumn(brdCustomSlider, 0);
                        Grid.SetColumn(brdHollowingOptions, 0);
                        brdHollowingOptions.Margin = new Thickness(65, 0, 0, 0);

                        // The torsion panel is shown only if the active scene already has torsion
                        // items selected.
                        if (TorsionHelper.HasSelectedTorsionItems(sceneLeft))
                        {

                            brdApplyTorsion.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            brdApplyTorsion.Visibility = Visibility.Collapsed;
                        }
                    }
                    else
                    {
                        Grid.SetColumn(brdApplyTorsion, 1);
                        Grid.SetColumn(brdLeftRightIndicator, 1);
                        Grid.SetColumn(brdCustomSlider, 1);
                        Grid.SetColumn(brdHollowingOptions, 1);
                        brdHollowingOptions.Margin = new Thickness(5, 0, 0, 0);

                        if (TorsionHelper.HasSelectedTorsionItems(sceneRight))
                        {
                            brdApplyTorsion.Visibility = Visibility.Visible;
                        }
                            
                        else
                        {
                            brdApplyTorsion.Visibility = Visibility.Collapsed;
                        }

                    }
                    Correction p, z;
                    // Outside CAD mode the foot-width controls and base buttons are left as they
                    // were.
                    if (CurrentMode == Mode.CAD)
                    {
                        if (_selectedScene == "left")
                        {
                            // Takes the first entity tagged "FootScan" and pairs it with the
                            // correction of the same Code ("FootScan") in this foot's list.
                            var ent = sceneLeft.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "FootScan").FirstOrDefault();
                            if (ent != null)
                            {
                                // The corrections list is created on demand so that the lookup and
                                // Add below have a list to work on.
                                if (CurrentScan.LeftFoot.Corrections == null) CurrentScan.LeftFoot.Corrections = new List<Correction>();
                                p = CurrentScan.LeftFoot.Corrections.FirstOrDefault(ro => ro.Code == ent.EntityData.ToString());
                                if (p != null) SelectedFootScan = p;
                                else
                                {
                                    // A new correction is built from the scan mesh only for 3D
                                    // acquisitions and is added to the foot so that later switches
                                    // find it.
                                    if (!CurrentScan.Acquisition2D)
                                    {
                                        SelectedFootScan = new Correction(ent as devDept.Eyeshot.Entities.Mesh);
                                        CurrentScan.LeftFoot.Corrections.Add(SelectedFootScan);
                                    }
                                }
                                if (SelectedFootScan != null)
                                {
                                    // Handlers are detached while Minimum, Maximum and Value are
                                    // set from code, so loading the stored width does not run the
                                    // width-change logic as if the user had moved the slider, and
                                    // they are attached again afterwards.
                                    sldWidthFoot.ValueChanged -= sldWidthFoot_ValueChanged;
                                    sldWidthFoot.Minimum = SelectedFootScan.MinWidth;
                                    sldWidthFoot.Maximum = SelectedFootScan.MaxWidth;
                                    sldWidthFoot.Value = SelectedFootScan.Width;
                                    sldWidthFoot.ValueChanged += sldWidthFoot_ValueChanged;
                                    // The size control is refreshed the same way, with its
                                    // FootWidthChanged handler detached during the update.
                                    ucFootAndTemplateSize.FootWidthChanged -= UcFootAndTemplateSize_FootWidthChanged;
                                    ucFootAndTemplateSize.FootWidthValue = SelectedFootScan.Width;
                                    ucFootAndTemplateSize.FootWidthChanged += UcFootAndTemplateSize_FootWidthChanged;
                                }
                            }
                        }
                        else
                        {
                            var ent = sceneRight.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "FootScan").FirstOrDefault();
                            if (ent != null)
                            {
                                if (CurrentScan.RightFoot.Corrections == null) CurrentScan.RightFoot.Corrections = new List<Correction>();
                                // Unlike the left branch, the lookup skips null entries in the
                                // right foot's corrections.
                                z = CurrentScan.RightFoot.Corrections.FirstOrDefault(ro => ro != null && ro.Code == ent.EntityData.ToString());
                                if (z != null) SelectedFootScan = z;
                                else
                                {
                                    if (!CurrentScan.Acquisition2D)
                                    {
                                        SelectedFootScan = new Correction(ent as devDept.Eyeshot.Entities.Mesh);
                                        CurrentScan.RightFoot.Corrections.Add(SelectedFootScan);
                                    }
                                }
                                if (SelectedFootScan != null)
                                {
                                    sldWidthFoot.ValueChanged -= sldWidthFoot_ValueChanged;
                                    sldWidthFoot.Minimum = SelectedFootScan.MinWidth;
                                    sldWidthFoot.Maximum = SelectedFootScan.MaxWidth;
                                    sldWidthFoot.Value = SelectedFootScan.Width;
                                    sldWidthFoot.ValueChanged += sldWidthFoot_ValueChanged;
                                    ucFootAndTemplateSize.FootWidthChanged -= UcFootAndTemplateSize_FootWidthChanged;
                                    ucFootAndTemplateSize.FootWidthValue = SelectedFootScan.Width;
                                    ucFootAndTemplateSize.FootWidthChanged += UcFootAndTemplateSize_FootWidthChanged;
                                }
                            }
                        }

                        // Base-dependent buttons change only once the base has been validated.
                        if (BaseValidated)
                        {
                            if (_selectedScene == "left")
                            {
                                // Apply-form shows only when the active foot has a base piece and
                                // the other foot has none. For example, base on the left only
                                // makes it visible, and a base on both feet collapses it.
                                if (HasScanPiece("base", sceneLeft))
                                {
                                    if (!HasScanPiece("base", sceneRight))
                                        btnApplyForm.Visibility = Visibility.Visible;
                                    else
                                        btnApplyForm.Visibility = Visibility.Collapsed;
                                }
                                else
                                {
                                    btnApplyForm.Visibility = Visibility.Collapsed;
                                }

                                // A foot in status "positif" can no longer be smoothed or
                                // reshaped, so those tools are hidden.
                                if (CurrentScan.LeftFoot.ProcessStatus == "positif")
                                {
                                    btnSmooth.Visibility = btnSmoothContour.Visibility = Visibility.Collapsed;
                                    brdArchManipulation.Visibility = Visibility.Collapsed;
                                    grdPieceManipulation.Visibility = Visibility.Collapsed;

                                    // imgRotate.Uid serves as the rotate toggle's state; when it
                                    // is not "on", the click handler is called directly (with null
                                    // event args) to switch rotation on.
                                    if (imgRotate.Uid != "on") imgRotate_MouseLeftButtonUp(imgRotate, null);
                                }
                                else
                                {
                                    btnSmooth.Visibility = btnSmoothContour.Visibility = Visibility.Visible;

                                    brdArchManipulation.Visibility = Visibility.Visible;
                                }
                            }
                            else
                            {
                                // On the right side a base piece also shows the right-hand
                                // apply-form button and hides arch manipulation.
                                if (HasScanPiece("base", sceneRight))
                                {
                                    if (!HasScanPiece("base", sceneLeft))
                                        btnApplyForm.Visibility = Visibility.Visible;
                                    else
                                        btnApplyForm.Visibility = Visibility.Collapsed;
                                    btnApplyFormRight.Visibility = Visibility.Visible;
                                    brdArchManipulation.Visibility = Visibility.Collapsed;
                                }
                                else
                                {
                                    btnApplyForm.Visibility = Visibility.Collapsed;
                                    btnApplyFormRight.Visibility = Visibility.Collapsed;
                                }

                                if (CurrentScan.RightFoot.ProcessStatus == "positif")
                                {
                                    brdArchManipulation.Visibility = Visibility.Collapsed;
                                    grdPieceManipulation.Visibility = Visibility.Collapsed;
                                    btnSmooth.Visibility = btnSmoothContour.Visibility = Visibility.Collapsed;

                                    if (imgRotate.Uid != "on") imgRotate_MouseLeftButtonUp(imgRotate, null);
                                }
                                else
                                {
                                    brdArchManipulation.Visibility = Visibility.Visible;
                                    grdPieceManipulation.Visibility = Visibility.Collapsed;
                                    btnSmooth.Visibility = btnSmoothContour.Visibility = Visibility.Visible;
                                }
                            }

                            // Runs after the per-foot visibility above so it starts from the
                            // updated state.
                            CheckPositifButtons();
                        }
                    }

                    // Project-level buttons depend on both feet, so this runs in every mode, not
                    // only CAD.
                    if (CurrentScan != null && CurrentScan.LeftFoot != null && CurrentScan.RightFoot != null)
                    {
                        // When both feet are "positif" the insoles are done: sending is offered,
                        // and project validation shows only if the scan is not already a positif
                        // form.
                        if (CurrentScan.RightFoot.ProcessStatus == "positif" && CurrentScan.LeftFoot.ProcessStatus == "positif")
                        {
                            btnValidateInsoles.Visibility = Visibility.Collapsed;
                            brdArchManipulation.Visibility = Visibility.Collapsed;
                            btnSendProject.Visibility = Visibility.Visible;
                            if (CurrentScan.IsPositifForm)
                            {
                                btnValidateProject.Visibility = Visibility.Collapsed;
                            }
                            else
                            {
                                btnValidateProject.Visibility = Visibility.Visible;
                            }
                        }
                        else
                        {
                            // Otherwise only the classic milled and printed insole types hide the
                            // send and validate controls; other types keep their current
                            // visibility.
                            if (CurrentInsoleType == InsoleType.ClassicMilled || CurrentInsoleType == InsoleType.ClassiquePrinted)
                            {
                                btnSendProject.Visibility = btnValidateProject.Visibility = grdSendProject.Visibility = Visibility.Collapsed;
                            }
                        }
                    }

                    // Raised last, after all panels and buttons are updated, so listeners see the
                    // final state of the switch.
                    NotifyPropertyChanged("SelectedScene");
                }
            }
        }

        /// <summary>
        /// Holds no field of its own; the cancel button's visibility is the state, and Hidden reads
        /// as false just like Collapsed.
        /// </summary>
        public bool CanCancel
        {
            get
            {
                return btnAnnuler.Visibility == System.Windows.Visibility.Visible;
            }
            set
            {
                if (value)
                    btnAnnuler.Visibility = System.Windows.Visibility.Visible;
                else
                    btnAnnuler.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void UnSelectAllThermoPieces()
        {
            sceneLeft.Entities.ForEach(ro => ro.Selected = false);
            sceneRight.Entities.ForEach(ro => ro.Selected = false);
        }

        /// <summary>
        /// Read by the SelectedScene setter in CAD mode to decide whether apply-form, smoothing and
        /// arch tools are managed.
        /// </summary>
        public bool BaseValidated { get; set; }

        public System.Windows.Visibility PriceVisibility
        {
            get { return _priceVisibility; }
            set
            {
                // Notifies only when the visibility actually changes.
                if (_priceVisibility != value)
                {
                    _priceVisibility = value;
                    NotifyPropertyChanged("PriceVisibility");
                }
            }
        }

        public System.Windows.Visibility BarringVisibility
        {
            get { return _barringVisibility; }
            // Unlike PriceVisibility, this raises PropertyChanged on every set, even for an
            // unchanged value.
            set { _barringVisibility = value; NotifyPropertyChanged("BarringVisibility"); }
        }

    }
}
