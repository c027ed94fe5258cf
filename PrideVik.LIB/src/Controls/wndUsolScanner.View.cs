/*
 * Builds the scanner window's whole visual tree in code: InitializeComponent creates each control,
 * keeps it in an internal field, attaches it to its parent panel through AddTo and subscribes the
 * window's event handlers. A Border holds one element, so Border contents are set through Child,
 * while Grid parents go through AddTo. Both Eyeshot scenes share the same mouse handlers, radio
 * buttons are tied together by GroupName, and all five tool buttons share one click handler. Every
 * layout field stays null until InitializeComponent runs, so code that reads these fields depends
 * on that call having been made first.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using PrideVik.LIB.Classes;
using PrideVik.LIB.Controls.Drawings;
using Image = System.Windows.Controls.Image;
using Label = System.Windows.Controls.Label;

namespace PrideVik.LIB.Controls
{
    public partial class wndUsolScanner : Window
    {
        /// <summary>
        /// Registered with empty PropertyMetadata, so CurrentScan has no change callback and reads
        /// null until a ScanResult is set or bound.
        /// </summary>
        public static readonly DependencyProperty CurrentScanProperty =
            DependencyProperty.Register("CurrentScan", typeof(ScanResult),
            typeof(wndUsolScanner), new PropertyMetadata());

        #region SelectedTool enum
        /// <summary>
        /// Values take their declaration order, so Distance is 0 and None, declared last, is 5.
        /// </summary>
        enum SelectedTool
        {
            Distance,
            Angle,
            Height,
            Surface,
            Label,
            None
        }
        #endregion

        /// <summary>
        /// Static, so this one 1024-byte buffer is shared by every instance of the window.
        /// </summary>
        private static byte[] result = new byte[1024];

        #region Layout
        /// <summary>
        /// Assigned to this at the start of InitializeComponent, so it is the window itself and not
        /// a separate instance.
        /// </summary>
        internal wndUsolScanner wndScan;
        internal Grid Layoutroot;
        internal Grid grdScan;
        internal Grid grdLeftOptions;
        internal RadButton btnLeft;
        internal Image imgToolsLeft;
        internal Image imgPrintLeft;
        /// <summary>
        /// sceneLeft and sceneRight get identical MouseMove and preview mouse handlers but separate
        /// WorkCompleted handlers, so per-side work completion is handled separately.
        /// </summary>
        internal devDept.Eyeshot.Model sceneLeft;
        internal Border brdConnectionStatus;
        internal Label lblConnectionStatus;
        internal devDept.Eyeshot.Model sceneRight;
        internal RadButton btnSave;
        internal RadButton btnAnnuler;
        internal RadToggleButton btnFoamBox;
        internal Image imgSpeech;
        internal Border brdLeft;
        internal Label lblConnectionStatus1;
        internal Border brdRight;
        internal Label lblConnectionStatus2;
        internal Grid grdRightOptions;
        internal RadButton btnRight;
        internal Image imgToolsRight;
        internal Image imgPrintRight;
        internal Border brdCameraTab;
        internal Image imgCam;
        internal TextBlock tbCamera;
        internal Button btnCamera;
        internal Border brdValueTab;
        internal Image imgValue;
        internal TextBlock tbValue;
        internal Button btnValues;
        internal Grid grdImages;
        internal ucDrawingCanvas ucImageLeft;
        internal ucDrawingCanvas ucImageRight;
        internal Border brdDoubleScan;
        internal RadButton btnDoubleScan;
        internal Grid grdComments;
        internal TextBox txtTitle;
        internal TextBox txtCommentLeft;
        internal TextBox txtCommentRight;
        /// <summary>
        /// The three scan-type buttons share GroupName ScanType, so checking one unchecks the
        /// others, and each click goes to rrbScanType_Click.
        /// </summary>
        internal RadRadioButton rrbCharged;
        internal RadRadioButton rrbSemiCharge;
        internal RadRadioButton rrbDecarge;
        /// <summary>
        /// These two share GroupName Correction and rrbCorrection_Click, forming a group that is
        /// independent of the scan-type buttons.
        /// </summary>
        internal RadRadioButton rrbCorrection;
        internal RadRadioButton rrbNoCorrection;
        internal Grid grdCamera;
        internal RadWebCam cmCamera;
        internal Border brdValues;
        internal Grid grdValues;
        internal RadRadioButton btnMeasure;
        internal RadRadioButton btnAnalysis;
        internal Grid grdMeasures;
        /// <summary>
        /// In grdMeasures, blocks such as tbFoot, tbArchLength and tbToeAngle are built with
        /// AddHoverText and carry the hover handlers; the _Copy blocks beside them are plain.
        /// </summary>
        internal TextBlock tbLength, tbFoot, tbFoot_Copy, tbFoot_Copy1;
        internal TextBlock tbArchLength, tbFoot_Copy2, tbFoot_Copy3;
        internal TextBlock tbM1Length, tbFoot_Copy4, tbFoot_Copy5;
        internal TextBlock tbM5Length, tbFoot_Copy6, tbFoot_Copy7;
        internal TextBlock tbHeelLenght, tbFoot_Copy8, tbFoot_Copy9;
        internal TextBlock tbLateralArchLength, tbFoot_Copy10, tbFoot_Copy11;
        internal TextBlock tbMedianeArchLength, tbFoot_Copy12, tbFoot_Copy13;
        internal TextBlock tbWidth, tbForeFootWidth, tbFoot_Copy14, tbFoot_Copy15;
        internal TextBlock tbHeelWidth, tbFoot_Copy16, tbFoot_Copy17;
        internal TextBlock tbMedioFootWidth, tbFoot_Copy18, tbFoot_Copy19;
        internal TextBlock tbM1M5Width, tbFoot_Copy20, tbFoot_Copy21;
        internal TextBlock tbHeight, tbArchHeight1, tbFoot_Copy22, tbFoot_Copy23;
        internal TextBlock tbLength_Copy2, tbLength_Copy3, tbLength_Copy4;
        internal TextBlock tbAngleDeg, tbToeAngle, tbFoot_Copy24, tbFoot_Copy25;
        internal TextBlock tbLength_Copy1, tbArchWidth, tbFoot_Copy26, tbFoot_Copy27;
        internal Grid grdAnalysis;
        /// <summary>
        /// Every TextBlock in grdAnalysis is created with plain AddTo, so none of them reacts to
        /// hover.
        /// </summary>
        internal TextBlock tbShoeSize, tbFoot13;
        internal RadNumericUpDown nuLeftShoeSize;
        internal RadNumericUpDown nuRightShoeSize;
        internal TextBlock tbLength_Copy6, tbMedianHeight, tbMedianArchHeight, tbFoot_Copy31;
        internal TextBlock tbAreaHeight, tbFoot_Copy32, tbFoot_Copy33;
        internal TextBlock tbLateralHeight, tbFoot_Copy34, tbFoot_Copy35;
        internal TextBlock tbLength_Copy7, tbLength_Copy8;
        internal TextBlock tbArche, tbArchHeight, tbFoot_Copy28, tbFoot_Copy29;
        internal TextBlock tbArchType, tbFoot_Copy36, tbFoot_Copy37;
        internal TextBlock tbLength_Copy10, tbHalluxAngleDeg, tbHalluxAngle, tbFoot_Copy38, tbFoot_Copy39;
        internal TextBlock tbHalluxType, tbFoot_Copy40, tbFoot_Copy41;
        internal TextBlock tbLength_Copy12, tbHeelAngleDeg, tbHeelAngle, tbFoot_Copy42, tbFoot_Copy43;
        internal TextBlock tbHeelType, tbFoot_Copy44, tbFoot_Copy45;
        internal TextBlock tbLength_Copy14, tbLegAngleDeg, tbLegAngle, tbFoot_Copy46, tbFoot_Copy47;
        internal TextBlock tbLegType, tbFoot_Copy48, tbFoot_Copy49;
        internal Grid grdTools;
        internal Border brdToolbox;
        internal Image imgToolsLeft_Copy1;
        internal Image imgToolsLeft_Copy2;
        internal Label lblConnectionStatus2_Copy;
        internal Image imgToolsLeft_Copy3;
        internal Image imgToolsLeft_Copy4;
        internal Image imgToolsLeft_Copy5;
        /// <summary>
        /// All five tool buttons subscribe to btnTool_Click, so the clicked button arrives only as
        /// the sender.
        /// </summary>
        internal Button btnHeight;
        internal Button btnDistance;
        internal Button btnAngle;
        internal Button btnLabel;
        internal Button btnSurface;
        internal Grid grdCustomLabel;
        internal Border brdRight_Copy;
        internal Label lblRenameLabel;
        internal TextBox txtLabelName;
        internal RadButton btnSaveLabelName;
        internal RadButton btnCancel;
        /// <summary>
        /// Added to Layoutroot last, so with equal ZIndex it draws above every earlier child of
        /// that grid.
        /// </summary>
        internal RadBusyIndicator rbiWait;

        /// <summary>
        /// Builds the window layout and wires its events
        /// </summary>
        public void InitializeComponent()
        {
            wndScan = this;
            wndScan.Closing += Window_Closing;
            wndScan.Loaded += Window_Loaded;

            Layoutroot = new Grid();
            Content = Layoutroot;

            // Scan area
            grdScan = AddTo(Layoutroot, new Grid());

            grdLeftOptions = AddTo(grdScan, new Grid());
            btnLeft = AddTo(grdLeftOptions, new RadButton());
            btnLeft.Click += btnLeft_Click;
            imgToolsLeft = AddTo(grdLeftOptions, new Image());
            imgToolsLeft.MouseLeftButtonUp += imgToolsLeft_MouseLeftButtonUp;
            imgPrintLeft = AddTo(grdLeftOptions, new Image());
            imgPrintLeft.MouseLeftButtonUp += imgPrintLeft_MouseLeftButtonUp;

            sceneLeft = AddTo(grdScan, new devDept.Eyeshot.Model());
            sceneLeft.WorkCompleted += sceneLeft_WorkCompleted;
            sceneLeft.MouseMove += Scene_MouseMove;
            sceneLeft.PreviewMouseDown += Scene_OnPreviewMouseDown;
            sceneLeft.PreviewMouseUp += scene_PreviewMouseUp;

            brdConnectionStatus = AddTo(grdScan, new Border());
            lblConnectionStatus = new Label();
            brdConnectionStatus.Child = lblConnectionStatus;

            sceneRight = AddTo(grdScan, new devDept.Eyeshot.Model());
            sceneRight.WorkCompleted += sceneRight_WorkCompleted;
            sceneRight.MouseMove += Scene_MouseMove;
            sceneRight.PreviewMouseDown += Scene_OnPreviewMouseDown;
            sceneRight.PreviewMouseUp += scene_PreviewMouseUp;

            btnSave = AddTo(grdScan, new RadButton());
            btnSave.Click += btnSave_Click;
            btnAnnuler = AddTo(grdScan, new RadButton());
            btnAnnuler.Click += btnAnnuler_Click;
            btnFoamBox = AddTo(grdScan, new RadToggleButton());
            imgSpeech = AddTo(grdScan, new Image());
            imgSpeech.MouseLeftButtonUp += imgSpeech_MouseLeftButtonUp;

            brdLeft = AddTo(grdScan, new Border());
            lblConnectionStatus1 = new Label();
            brdLeft.Child = lblConnectionStatus1;

            brdRight = AddTo(grdScan, new Border());
            lblConnectionStatus2 = new Label();
            brdRight.Child = lblConnectionStatus2;

            grdRightOptions = AddTo(grdScan, new Grid());
            btnRight = AddTo(grdRightOptions, new RadButton());
            btnRight.Click += btnRight_Click;
            imgToolsRight = AddTo(grdRightOptions, new Image());
            imgToolsRight.MouseLeftButtonUp += imgToolsRight_MouseLeftButtonUp;
            imgPrintRight = AddTo(grdRightOptions, new Image());
            imgPrintRight.MouseLeftButtonUp += imgPrintRight_MouseLeftButtonUp;

            brdCameraTab = AddTo(grdScan, new Border());
            Grid cameraTab = new Grid();
            brdCameraTab.Child = cameraTab;
            imgCam = AddTo(cameraTab, new Image());
            tbCamera = AddTo(cameraTab, new TextBlock());
            btnCamera = AddTo(cameraTab, new Button());
            btnCamera.Click += btnCamera_Click;

            brdValueTab = AddTo(grdScan, new Border());
            Grid valueTab = new Grid();
            brdValueTab.Child = valueTab;
            imgValue = AddTo(valueTab, new Image());
            tbValue = AddTo(valueTab, new TextBlock());
            btnValues = AddTo(valueTab, new Button());
            btnValues.Click += btnValues_Click;

            // Images
            grdImages = AddTo(Layoutroot, new Grid());
            ucImageLeft = AddTo(grdImages, new ucDrawingCanvas());
            ucImageRight = AddTo(grdImages, new ucDrawingCanvas());

            brdDoubleScan = AddTo(Layoutroot, new Border());
            btnDoubleScan = new RadButton();
            brdDoubleScan.Child = btnDoubleScan;
            btnDoubleScan.Click += btnDoubleScan_Click;

            // Comments and scan options
            grdComments = AddTo(Layoutroot, new Grid());
            txtTitle = AddTo(grdComments, new TextBox());
            txtCommentLeft = AddTo(grdComments, new TextBox());
            txtCommentRight = AddTo(grdComments, new TextBox());
            rrbCharged = AddTo(grdComments, new RadRadioButton { GroupName = "ScanType" });
            rrbCharged.Click += rrbScanType_Click;
            rrbSemiCharge = AddTo(grdComments, new RadRadioButton { GroupName = "ScanType" });
            rrbSemiCharge.Click += rrbScanType_Click;
            rrbDecarge = AddTo(grdComments, new RadRadioButton { GroupName = "ScanType" });
            rrbDecarge.Click += rrbScanType_Click;
            rrbCorrection = AddTo(grdComments, new RadRadioButton { GroupName = "Correction" });
            rrbCorrection.Click += rrbCorrection_Click;
            rrbNoCorrection = AddTo(grdComments, new RadRadioButton { GroupName = "Correction" });
            rrbNoCorrection.Click += rrbCorrection_Click;

            // Camera
            grdCamera = AddTo(Layoutroot, new Grid());
            cmCamera = AddTo(grdCamera, new RadWebCam());
            cmCamera.SnapshotTaken += cmCamera_SnapshotTaken;

            // Values
            brdValues = AddTo(Layoutroot, new Border());
            grdValues = new Grid();
            brdValues.Child = grdValues;
            btnMeasure = AddTo(grdValues, new RadRadioButton());
            btnMeasure.Checked += btnMeasure_Checked;
            btnAnalysis = AddTo(grdValues, new RadRadioButton());
            btnAnalysis.Checked += btnAnalysis_Checked;

            grdMeasures = AddTo(grdValues, new Grid());
            tbLength = AddTo(grdMeasures, new TextBlock());
            tbFoot = AddHoverText(grdMeasures);
            tbFoot_Copy = AddTo(grdMeasures, new TextBlock());
            tbFoot_Copy1 = AddTo(grdMeasures, new TextBlock());
            tbArchLength = AddHoverText(grdMeasures);
            tbFoot_Copy2 = AddTo(grdMeasures, new TextBlock());
            tbFoot_Copy3 = AddTo(grdMeasures, new TextBlock());
            tbM1Length = AddHoverText(grdMeasures);
            tbFoot_Copy4 = AddTo(grdMeasures, new TextBlock());
            tbFoot_Copy5 = AddTo(grdMeasures, new TextBlock());
            tbM5Length = AddHoverText(grdMeasures);
            tbFoot_Copy6 = AddTo(grdMeasures, new TextBlock());
            tbFoot_Copy7 = AddTo(grdMeasures, new TextBlock());
            tbHeelLenght = AddHoverText(grdMeasures);
            tbFoot_Copy8 = AddTo(grdMeasures, new TextBlock());
            tbFoot_Copy9 = AddTo(grdMeasures, new TextBlock());
            tbLateralArchLength = AddHoverText(grdMeasures);
            tbFoot_Copy10 = AddTo(grdMeasures, new TextBlock());
            tbFoot_Copy11 = AddTo(grdMeasures, new TextBlock());
            tbMedianeArchLength = AddHoverText(grdMeasures);
            tbFoot_Copy12 = AddTo(grdMeasures, new TextBlock());
            tbFoot_Copy13 = AddTo(grdMeasures, new TextBlock());
            tbWidth = AddTo(grdMeasures, new TextBlock());
            tbForeFootWidth = AddHoverText(grdMeasures);
            tbFoot_Copy14 = AddTo(grdMeasures, new TextBlock());
            tbFoot_Copy15 = AddTo(grdMeasures, new TextBlock());
            tbHeelWidth = AddHoverText(grdMeasures);
            tbFoot_Copy16 = AddTo(grdMeasures, new TextBlock());
            tbFoot_Copy17 = AddTo(grdMeasures, new TextBlock());
            tbMedioFootWidth = AddHoverText(grdMeasures);
            tbFoot_Copy18 = AddTo(grdMeasures, new TextBlock());
            tbFoot_Copy19 = AddTo(grdMeasures, new TextBlock());
            tbM1M5Width = AddHoverText(grdMeasures);
            tbFoot_Copy20 = AddTo(grdMeasures, new TextBlock());
            tbFoot_Copy21 = AddTo(grdMeasures, new TextBlock());
            tbHeight = AddTo(grdMeasures, new TextBlock());
            tbArchHeight1 = AddTo(grdMeasures, new TextBlock());
            tbFoot_Copy22 = AddTo(grdMeasures, new TextBlock());
            tbFoot_Copy23 = AddTo(grdMeasures, new TextBlock());
            tbLength_Copy2 = AddTo(grdMeasures, new TextBlock());
            tbLength_Copy3 = AddTo(grdMeasures, new TextBlock());
            tbLength_Copy4 = AddTo(grdMeasures, new TextBlock());
            tbAngleDeg = AddTo(grdMeasures, new TextBlock());
            tbToeAngle = AddHoverText(grdMeasures);
            tbFoot_Copy24 = AddTo(grdMeasures, new TextBlock());
            tbFoot_Copy25 = AddTo(grdMeasures, new TextBlock());
            tbLength_Copy1 = AddTo(grdMeasures, new TextBlock());
            tbArchWidth = AddHoverText(grdMeasures);
            tbFoot_Copy26 = AddTo(grdMeasures, new TextBlock());
            tbFoot_Copy27 = AddTo(grdMeasures, new TextBlock());

            grdAnalysis = AddTo(grdValues, new Grid());
            tbShoeSize = AddTo(grdAnalysis, new TextBlock());
            tbFoot13 = AddTo(grdAnalysis, new TextBlock());
            nuLeftShoeSize = AddTo(grdAnalysis, new RadNumericUpDown());
            nuRightShoeSize = AddTo(grdAnalysis, new RadNumericUpDown());
            tbLength_Copy6 = AddTo(grdAnalysis, new TextBlock());
            tbMedianHeight = AddTo(grdAnalysis, new TextBlock());
            tbMedianArchHeight = AddTo(grdAnalysis, new TextBlock());
            tbFoot_Copy31 = AddTo(grdAnalysis, new TextBlock());
            tbAreaHeight = AddTo(grdAnalysis, new TextBlock());
            tbFoot_Copy32 = AddTo(grdAnalysis, new TextBlock());
            tbFoot_Copy33 = AddTo(grdAnalysis, new TextBlock());
            tbLateralHeight = AddTo(grdAnalysis, new TextBlock());
            tbFoot_Copy34 = AddTo(grdAnalysis, new TextBlock());
            tbFoot_Copy35 = AddTo(grdAnalysis, new TextBlock());
            tbLength_Copy7 = AddTo(grdAnalysis, new TextBlock());
            tbLength_Copy8 = AddTo(grdAnalysis, new TextBlock());
            tbArche = AddTo(grdAnalysis, new TextBlock());
            tbArchHeight = AddTo(grdAnalysis, new TextBlock());
            tbFoot_Copy28 = AddTo(grdAnalysis, new TextBlock());
            tbFoot_Copy29 = AddTo(grdAnalysis, new TextBlock());
            tbArchType = AddTo(grdAnalysis, new TextBlock());
            tbFoot_Copy36 = AddTo(grdAnalysis, new TextBlock());
            tbFoot_Copy37 = AddTo(grdAnalysis, new TextBlock());
            tbLength_Copy10 = AddTo(grdAnalysis, new TextBlock());
            tbHalluxAngleDeg = AddTo(grdAnalysis, new TextBlock());
            tbHalluxAngle = AddTo(grdAnalysis, new TextBlock());
            tbFoot_Copy38 = AddTo(grdAnalysis, new TextBlock());
            tbFoot_Copy39 = AddTo(grdAnalysis, new TextBlock());
            tbHalluxType = AddTo(grdAnalysis, new TextBlock());
            tbFoot_Copy40 = AddTo(grdAnalysis, new TextBlock());
            tbFoot_Copy41 = AddTo(grdAnalysis, new TextBlock());
            tbLength_Copy12 = AddTo(grdAnalysis, new TextBlock());
            tbHeelAngleDeg = AddTo(grdAnalysis, new TextBlock());
            tbHeelAngle = AddTo(grdAnalysis, new TextBlock());
            tbFoot_Copy42 = AddTo(grdAnalysis, new TextBlock());
            tbFoot_Copy43 = AddTo(grdAnalysis, new TextBlock());
            tbHeelType = AddTo(grdAnalysis, new TextBlock());
            tbFoot_Copy44 = AddTo(grdAnalysis, new TextBlock());
            tbFoot_Copy45 = AddTo(grdAnalysis, new TextBlock());
            tbLength_Copy14 = AddTo(grdAnalysis, new TextBlock());
            tbLegAngleDeg = AddTo(grdAnalysis, new TextBlock());
            tbLegAngle = AddTo(grdAnalysis, new TextBlock());
            tbFoot_Copy46 = AddTo(grdAnalysis, new TextBlock());
            tbFoot_Copy47 = AddTo(grdAnalysis, new TextBlock());
            tbLegType = AddTo(grdAnalysis, new TextBlock());
            tbFoot_Copy48 = AddTo(grdAnalysis, new TextBlock());
            tbFoot_Copy49 = AddTo(grdAnalysis, new TextBlock());

            // Measuring tools
            grdTools = AddTo(Layoutroot, new Grid());
            brdToolbox = AddTo(grdTools, new Border());
            Grid toolbox = new Grid();
            brdToolbox.Child = toolbox;
            imgToolsLeft_Copy1 = AddTo(toolbox, new Image());
            imgToolsLeft_Copy2 = AddTo(toolbox, new Image());
            lblConnectionStatus2_Copy = AddTo(toolbox, new Label());
            imgToolsLeft_Copy3 = AddTo(toolbox, new Image());
            imgToolsLeft_Copy4 = AddTo(toolbox, new Image());
            imgToolsLeft_Copy5 = AddTo(toolbox, new Image());
            btnHeight = AddTo(toolbox, new Button());
            btnHeight.Click += btnTool_Click;
            btnDistance = AddTo(toolbox, new Button());
            btnDistance.Click += btnTool_Click;
            btnAngle = AddTo(toolbox, new Button());
            btnAngle.Click += btnTool_Click;
            btnLabel = AddTo(toolbox, new Button());
            btnLabel.Click += btnTool_Click;
            btnSurface = AddTo(toolbox, new Button());
            btnSurface.Click += btnTool_Click;

            // Label renaming
            grdCustomLabel = AddTo(Layoutroot, new Grid());
            brdRight_Copy = AddTo(grdCustomLabel, new Border());
            Grid customLabel = new Grid();
            brdRight_Copy.Child = customLabel;
            lblRenameLabel = AddTo(customLabel, new Label());
            txtLabelName = AddTo(customLabel, new TextBox());
            txtLabelName.KeyUp += txtLabelName_KeyUp;
            btnSaveLabelName = AddTo(customLabel, new RadButton());
            btnSaveLabelName.Click += btnSaveLabelName_Click;
            btnCancel = AddTo(customLabel, new RadButton());
            btnCancel.Click += btnCancel_Click;

            rbiWait = AddTo(Layoutroot, new RadBusyIndicator());
        }

        /// <summary>
        /// Returns the same element it adds, so creation, parenting and assignment to a typed field
        /// fit in one expression; the generic parameter keeps the concrete type.
        /// </summary>
        private static T AddTo<T>(Panel parent, T element) where T : UIElement
        {
            // WPF throws if the element already has a logical parent, so each element can pass
            // through here only once.
            parent.Children.Add(element);
            return element;
        }

        /// <summary>
        /// Builds on AddTo and then subscribes tb_MouseEnter and tb_MouseLeave, giving every block
        /// created this way the same hover handling.
        /// </summary>
        private TextBlock AddHoverText(Panel parent)
        {
            TextBlock textBlock = AddTo(parent, new TextBlock());
            textBlock.MouseEnter += tb_MouseEnter;
            textBlock.MouseLeave += tb_MouseLeave;
            return textBlock;
        }
        #endregion

    }
}
