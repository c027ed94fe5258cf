/*
 * Hosts a text-editor user control for the letters attached to one appointment. The constructor
 * resolves the appointment and its patient into static state on Tools, builds and creates the
 * patient's letter folders, and wires the file handler, user access control, ruler colours and
 * sidebar pin handler. The heavier loading of fields, ribbon, templates and images waits for the
 * Loaded event and runs only once, guarded by allLoaded. The back button takes the control out of
 * its host Grid. The fields here hold folder roots, preview position and merge state for the rest
 * of the partial class.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using P7DataCenter;
using PodosatControls;
using SelsaTo.Core;
using SelsaTo.Dialogs;
using PodosatLogManager;
using TXTextControl.WPF;

namespace SelsaTo
{
	public partial class ImpressionConfigurator : UserControl
	{
        #region ---------------------------------------------------------- Attributes

        bool isCurrentDocumentModel = false;

        /// <summary>
        /// Set once in the constructor and used to look up the appointment record.
        /// </summary>
        private string appointmentID;

        /// <summary>
        /// Gets the product name.
        /// </summary>
        /// <value>The product name.</value>
        internal static string ProductName
        {
            get { return "Telderex 7"; }
        }

        // List of Images Merged
        List<TXTextControl.Image> ArayImgMerged = new List<TXTextControl.Image>();
        List<TXTextControl.Image> ArayImgNotExist = new List<TXTextControl.Image>();


        /// <summary>
        /// Starts as ReadAndSelect, so text can be selected but not typed into until the mode
        /// changes.
        /// </summary>
        private TXTextControl.EditMode m_editMode = TXTextControl.EditMode.ReadAndSelect;

        /// <summary>
        /// Keeps all previously shown sidebars when showing preview mode.
        /// </summary>
        private List<Sidebar> m_previousShownSidebars = new List<Sidebar>();


        /// <summary>
        /// Defaults to 96 and is set to 96 again in UserControl_Loaded.
        /// </summary>
        private float m_DPI = 96.0F;


        /// <summary>
        /// Only mailRawRoot and mailRoot are assigned in the constructor; templateRoot and
        /// patientRoot stay empty strings here.
        /// </summary>
        private string mailRawRoot = "";
        private string mailRoot = "";
        private string templateRoot = "";
        private string patientRoot = "";

        #region Models

        //Models
        private const string ModelesExamen = "\\modeles\\images\\Examen\\";
        /// <summary>
        /// Each folder constant begins and ends with a backslash, so it fits between a root path
        /// and a file name without adding separators.
        /// </summary>
        private const string ModelesFreeStep = "\\modeles\\images\\FreeStep\\";
        private const string ModelesVisio = "\\modeles\\images\\Visio\\";
        private const string ModelesEclipse = "\\modeles\\images\\Eclipse\\";
        private const string ModelesSigma = "\\modeles\\images\\Sigma\\";
        private const string ModelesE_dynamique = "\\modeles\\images\\E-dynamique\\";
        private const string ModelesLocometrix = "\\modeles\\images\\Locometrix\\";
        private const string ModelesPodocam = "\\modeles\\images\\Podocam\\";
        private const string ModelesCodeBarre = "\\modeles\\images\\Recette\\";

        #endregion

        private const string MODELES_IMAGES = "\\modeles\\images\\";

        private const string MODELES_IpadIMAGES = "\\modeles\\IPadImages\\";

        private TypeSaveFile SaveType;

        /// <summary>
        /// Set to true only after every step in UserControl_Loaded succeeds, which stops a second
        /// Loaded event from reloading.
        /// </summary>
        private bool allLoaded = false;

        #region Mail Attributes

        /// <summary>
        /// Both flags start false; nothing shown here sets them.
        /// </summary>
        private bool m_bInPrintHandler = false;
        private bool m_bInSaveAsHandler = false;

        #region RibbonGroup m_reportingTab_TXITEM_FinishGroup

        private System.Windows.Controls.Ribbon.RibbonGroup m_reportingTab_TXITEM_FinishGroup;

        #endregion
        #region RibbonButton m_reportingTab_FinishGrp_Preview

        private System.Windows.Controls.Ribbon.RibbonButton m_reportingTab_FinishGrp_Preview;

        #endregion
        #region RibbonSplitButton m_reportingTab_FinishGrp_FinishAndMerge

        private System.Windows.Controls.Ribbon.RibbonSplitButton m_reportingTab_FinishGrp_FinishAndMerge;

        #endregion

        #region RibbonMenuItem m_reportingTab_FinishGrp_FinishAndMerge_MergeIntoCurrrent

        private System.Windows.Controls.Ribbon.RibbonMenuItem m_reportingTab_FinishGrp_FinishAndMerge_MergeIntoCurrrent;

        #endregion
        #region RibbonMenuItem m_reportingTab_FinishGrp_FinishAndMerge_MergeIntoSingle

        private System.Windows.Controls.Ribbon.RibbonMenuItem m_reportingTab_FinishGrp_FinishAndMerge_MergeIntoSingle;

        #endregion
        #region RibbonMenuItem m_reportingTab_FinishGrp_FinishAndMerge_MergeIntoIndividual

        private System.Windows.Controls.Ribbon.RibbonMenuItem m_reportingTab_FinishGrp_FinishAndMerge_MergeIntoIndividual;

        #endregion
        #region RibbonMenuItem m_reportingTab_FinishGrp_FinishAndMerge_PrintDocument

        private System.Windows.Controls.Ribbon.RibbonMenuItem m_reportingTab_FinishGrp_FinishAndMerge_PrintDocument;

        #endregion

        #region MergeWaitDialog m_dlgMergeWait

        private MergeWaitDialog m_dlgMergeWait;

        #endregion

        #region byte[] m_textControlContent

        /// <summary>
        /// Stays null until some code stores document bytes in it.
        /// </summary>
        private byte[] m_textControlContent = null;

        #endregion
        #region IList<byte[]> m_lstMergedFiles

        /// <summary>
        /// Has no initializer, so it is null until assigned.
        /// </summary>
        private IList<byte[]> m_lstMergedFiles;

        #endregion

        #region Preview navigation

        /// <summary>
        /// Holds the current preview index (index - 1).
        /// </summary>
        private int m_iPreviewIndex = 0;

        /// <summary>
        /// Holds a count to the current number of preview documents.
        /// </summary>
        private int m_nPreviewCount = 0;

        #endregion

        #region DataSource related attributes

        #region RibbonMenuItem m_reportingTab_DataSource_LoadSample;

        private System.Windows.Controls.Ribbon.RibbonMenuItem m_reportingTab_DataSource_LoadSample;

        #endregion

        #endregion

        #region Settings related attributes
        #region RibbonGroup m_viewTab_AppViewGroup

        private System.Windows.Controls.Ribbon.RibbonGroup m_viewTab_AppViewGroup;

        #endregion

        #region RibbonToggleButton m_viewTab_AppViewGroup_FlowDirectionBtn

        private System.Windows.Controls.Ribbon.RibbonToggleButton m_viewTab_AppViewGroup_FlowDirectionBtn;

        #endregion

        #region bool m_restartApplication;

        /// <summary>
        /// Starts false, the default for a bool field.
        /// </summary>
        private bool m_restartApplication;

        #endregion
        #endregion

        #endregion

        #endregion

        #region ---------------------------------------------------------- Properties

        /// <summary>
        /// A reference to the file handler.
        /// </summary>
        public FileHandler m_fileHandler;

        /// <summary>
        /// A reference to the drag drop handler.
        /// </summary>
        private FileDragDropHandler m_dragDropHandler;

        /// <summary>
        /// A reference to the user access control.
        /// </summary>
        private UserAccessControl m_UAC;

        #endregion

        #region ---------------------------------------------------------- Constructor

        public ImpressionConfigurator(String _appointmentID)
        {
            // Every step below shares one try, so a failure is logged and not rethrown, and the
            // later steps are skipped. The control can then be left partly set up.
            try
            {
                // Must run first, because the file handler and access control below take
                // m_textControl, which exists only after the XAML is loaded.
                this.InitializeComponent();


                // initilize the FileHandler
                m_fileHandler = new FileHandler(m_textControl)
                {
                    MaxRecentFiles = 10
                };

                // The appointment must be fetched before the patient, because the patient lookup
                // uses the appointment's patient ID. Both results go into static Tools properties
                // and are shared beyond this instance.
                this.appointmentID = _appointmentID;
                PodosatControls.Tools.ImpressionSelectedAppointment = PodosatDataProvider.GetVAppointmentByID(this.appointmentID);
                PodosatControls.Tools.ImpressionSelectedPatient = PodosatDataProvider.GetVPatientByID(PodosatControls.Tools.ImpressionSelectedAppointment.Appo_PatientID, Tools.CurrentLanguage);

                // mailRawRoot is the patient's letters folder. mailRoot adds the appointment ID as
                // a subfolder, for example PatientsRoot + patient ID + "\\Courriers\\" +
                // appointment ID + "\\".
                this.mailRawRoot = PodosatControls.Tools.PatientsRoot + PodosatControls.Tools.ImpressionSelectedPatient.Pati_ID + "\\Courriers\\";

                this.mailRoot = PodosatControls.Tools.PatientsRoot + PodosatControls.Tools.ImpressionSelectedPatient.Pati_ID + "\\Courriers\\"
                    + PodosatControls.Tools.ImpressionSelectedAppointment.Appo_ID + "\\";

                // Each folder is created only when it does not already exist, so repeated openings
                // of the same appointment reuse the existing folders.
                if (!Directory.Exists(mailRawRoot))
                    Directory.CreateDirectory(mailRawRoot);

                if (!Directory.Exists(mailRoot))
                    Directory.CreateDirectory(mailRoot);

                // These handlers are attached after the handler is created. Anything the
                // FileHandler constructor raises is therefore not seen here.
                m_fileHandler.ShowMessageBox += FileHandler_ShowMessageBox;
                m_fileHandler.DocumentDirtyChanged += FileHandler_DocumentDirtyChanged;
                m_fileHandler.DocumentFileNameChanged += FileHandler_DocumentFileNameChanged;
                m_fileHandler.RecentFileListChanged += FileHandler_RecentFileListChanged;
                m_fileHandler.UserInputRequested += FileHandler_UserInputRequested;

                // initilize the FileDragDropHandler
                m_dragDropHandler = new FileDragDropHandler();

                // create UAC
                m_UAC = new UserAccessControl(m_textControl);

                // add UAC collection handler
                m_UAC.KnownUsers.CollectionChanged += delegate (object sender,
                    NotifyCollectionChangedEventArgs e)
                {
                    // update the  userlist
                    m_permissionsTab.RegisteredUserNames =
                        (from ui in m_UAC.KnownUsers
                         select ui.Name).ToArray();
                };

                // The same light grey goes to both the gradient and the plain background of both
                // rulers, so the rulers show a flat colour.
                System.Windows.Media.Color statusBarColorIndogo = System.Windows.Media.Color.FromArgb(255, 245, 246, 247);
                this.m_rulerBarHor.DisplayColors.GradientBackColor = statusBarColorIndogo;
                
                this.m_rulerBarHor.DisplayColors.BackColor = statusBarColorIndogo;
                this.m_rulerBarVert.DisplayColors.GradientBackColor = statusBarColorIndogo;
                this.m_rulerBarVert.DisplayColors.BackColor = statusBarColorIndogo;

                SetStatusBarColor(System.Windows.Media.Color.FromArgb(255, 43, 86, 154));

                // attach the value changed event handler for the pin
                System.ComponentModel.DependencyPropertyDescriptor.FromProperty(
                    Sidebar.ContentLayoutProperty, typeof(Sidebar)).
                    AddValueChanged(m_verticalRightSidebar,
                    new EventHandler(PinOnContentLayout_IsFieldNavigatorOrStyles));
                
                // set window title
                SetWindowTitle(m_fileHandler.DocumentTitle, false);

                // localize
                this.LocalizeWindow();

                // load application settings
                LoadAppSettings();

                
            }
            catch (Exception ex)
            {
                // Errors are logged with the flag false. The constructor returns normally, so the
                // caller gets an instance that may be incomplete.
                LogManager.ParseError(ex, "ImpressionConfigurateurLoaded", false);
            }
        }

        #endregion

        #region ---------------------------------------------------------- Ribbon Button Handlers

        /// <summary>
        /// The parent is collapsed before the control removes itself, because once removed,
        /// this.Parent becomes null. The parent must be a Grid; if it is not, the cast yields null
        /// and the call throws.
        /// </summary>
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            (this.Parent as Grid).Visibility = Visibility.Collapsed;
            (this.Parent as Grid).Children.Remove(this);
        }

        #endregion


        #region ---------------------------------------------------------- Events

        /// <summary>
        /// Handles the UserControl Loaded event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // WPF can raise Loaded more than once, for example when the control is put back into
            // the visual tree, so the flag keeps this setup to the first success. If any step
            // throws, the flag stays false and the next Loaded event retries the whole sequence
            // from LoadFields.
            if (!allLoaded)
            {
                try
                {
                    LoadFields();
                    m_DPI = 96;
                    InitializeRibbon();
                    // Applies the "Impressions" translations to the Layoutroot element tree after
                    // the ribbon is built, so the ribbon's elements are there to be translated.
                    MultiLanguageHelper.InitialiseUserInterface(Layoutroot, "Impressions");
                    LoadDynamicFields();
                    LoadTemplates();
                    LoadImages();
                    allLoaded = true;
                    
                }
                catch (Exception err)
                {
                    // The error is logged without being rethrown, and allLoaded stays false so a
                    // later Loaded event can try again.
                    LogManager.ParseError(err, "LoadImpressions", false);
                }
            }
        }

        #endregion


    }
}
