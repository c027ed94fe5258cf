using System;
using System.IO;
using System.Windows;
using P7DataCenter;
using Podosat3DCore.Core;
using PrideVik.LIB.Classes;

namespace PrideVik.LIB
{
    /// <summary>
    /// The declarations of ucIntegration that its pieces use and that no piece holds: the modes and
    /// choices it works with, its events, the CurrentScan property and the constructor that the
    /// workshop and acquisition screens call.
    /// </summary>
    public partial class ucIntegration
    {
        /// <summary>Where the control is opened from: CAD design, integrated, standalone scanner, measuring, production, project creation or design only.</summary>
        public enum Mode { CAD, Integrated, Standalone, Measure, PROD, Creator, ConceptOnly }

        public enum CurveMode { None }

        public enum FootPoints { HeelCenter, Arch, FirstMet, FifthMet, LateralChopart, LisFrancCenter }

        public enum InsoleType { Invalid, Thermo, ClassicMilled, ClassiquePrinted, MonoblockMilled, MonoblockPrinted }

        public enum DisplayAngle { Top, Bottom, Arch, Heel, ExternalArch }

        public enum SelectedTool { None, Height, MyHeight, Distance, Angle, Label, Surface }

        public delegate void OnDocumentReadyEventHandler(object sender);
        public delegate void OnBackEventHandler(object sender);
        public delegate void ScanSavedEventHandler(object sender);
        public delegate void CancelledEventHandler(object sender);
        public delegate void ClosedEventHandler(object sender);
        public delegate void LoadCompletedEventHandler(object sender);

        public static readonly DependencyProperty CurrentScanProperty = DependencyProperty.Register("CurrentScan", typeof(ScanResult), typeof(ucIntegration));

        /// <summary>
        /// Opens the project of the ID (none for a new acquisition) in the mode: the project, its
        /// acquisition and the appointment's folders are read here, the scans when the control loads.
        /// </summary>
        public ucIntegration(string projectID, Mode mode)
        {
            InitializeComponent();
            sceneLeft.ParentControl = sceneRight.ParentControl = this;
            // The workshop opens the designer as Creator or ConceptOnly, the design (CAD) mode of the code,
            // and the acquisitions (010) as PROD: the scanner's Standalone mode.
            CurrentMode = mode == Mode.Creator || mode == Mode.ConceptOnly ? Mode.CAD : mode == Mode.PROD ? Mode.Standalone : mode;
            if (!string.IsNullOrEmpty(projectID))
            {
                CurrentProject = PodosatDataProvider.GetWorkshopProjectByID(projectID);
                CurrentInsoleType = InsoleTypeOf(CurrentProject.Proj_Type);
                ucTopMenu.ProductionType = CurrentProject.Proj_Type;
                AppointmentsRoot = Path.Combine(PodosatControls.Tools.AppointmentRoot, CurrentProject.Proj_AppointmentID);
                projectPath = Path.Combine(AppointmentsRoot, "InsoleProjects", CurrentProject.Proj_ID);
                CurrentAcquisition = PodosatDataProvider.GetWorkshopAcquisitionByID(CurrentProject.Proj_AcquisitionID);
                // A 2D acquisition stands where 006 and 024 write it (Podograph, VisioScans), as the classic designer reads it; a 3D scan under Scans.
                if (CurrentAcquisition != null)
                    AcquisitionRootPath = CurrentAcquisition.Acq_Source == "Podograph" || CurrentAcquisition.Acq_Source == "Visio"
                        ? TDHelper.GetImagesPathFor2D(CurrentAcquisition)
                        : TDHelper.GetScanPathFor3D(CurrentAcquisition.Acq_ObjectPath, CurrentProject.Proj_AppointmentID);
            }
            tempFolder = Path.Combine(Path.GetTempPath(), "PrideVik", CurrentProject != null ? CurrentProject.Proj_ID : Guid.NewGuid().ToString().Substring(0, 8)) + "\\";
            Loaded += ucIntegrator_Loaded;
        }

        /// <summary>The insole type of a project type as the workshop writes it (NewPair); Invalid for another.</summary>
        public static InsoleType InsoleTypeOf(string projectType)
        {
            switch (projectType)
            {
                case "THERMO-CUSTOM-SHAPE": return InsoleType.Thermo;
                case "CLASSIQUE-MILLED": return InsoleType.ClassicMilled;
                case "CLASSIQUE-PRINTED": return InsoleType.ClassiquePrinted;
                case "MONO-BLOCK-MILLED": return InsoleType.MonoblockMilled;
                case "MONO-BLOCK-PRINTED": return InsoleType.MonoblockPrinted;
                default: return InsoleType.Invalid;
            }
        }

        /// <summary>Loads the scans (unless told not to) and tells the caller that the control is ready.</summary>
        private void ucIntegrator_Loaded(object sender, RoutedEventArgs e)
        {
            if (!dontLoadScans && CurrentProject != null)
            {
                // A project saved before (Left.eye, Right.eye in its folder) reopens its scenes, a 3D scan's with the
                // scan that the workshop copied there (ScanObject.cprn); RestartProject (no event) loads the scans afresh.
                string leftEye = Path.Combine(projectPath, "Left.eye"), rightEye = Path.Combine(projectPath, "Right.eye");
                if (e != null && File.Exists(leftEye) && File.Exists(rightEye) && (CurrentAcquisition?.Acq_ScanType != "3D" || File.Exists(Path.Combine(projectPath, "ScanObject.cprn"))))
                {
                    sceneLeft.OpenFile(leftEye);
                    sceneRight.OpenFile(rightEye);
                    OpenExistingProject(projectPath);
                    LoadPieces();
                }
                else LoadScans();
            }
            else if (CurrentMode == Mode.Standalone)
            {
                // A new scan: its folder under the acquisitions' root, the scanner's buttons and its connection.
                CurrentScan = new ScanResult { Date = DateTime.Now, RootPath = Path.Combine(AcquisitionRootPath ?? tempFolder, Guid.NewGuid().ToString().Substring(0, 8)) };
                btnLeftScan.Visibility = btnRightScan.Visibility = btnSave.Visibility = btnAnnuler.Visibility = Visibility.Visible;
                // Save waits for both feet: the scanner's answers enable it (ucIntegration.ScannerConnection).
                btnSave.IsEnabled = false;
                ConnectToScanner();
            }
            LoadCompleted?.Invoke(this);
        }
    }
}
