/*
 * Shows a patient's workshop projects in a grid, newest first, and lets the user open, clone,
 * delete or print one. Opening and cloning are deferred through the sbWait storyboard. A click
 * handler, or the Request given to the constructor and read on load, sets CurrentAction and
 * ProjectID and starts the storyboard, and its Completed handler then runs the action. Opening
 * picks an editor by the project's Proj_Type, adds it to this control's parent Panel and removes
 * this control from it. The editor's close or back events later send the parent control back to
 * its list. After loading, grid columns and the new-pair button are hidden according to the screen
 * rights.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using PodosatControls;
using PodosatLogManager;
using P7DataCenter;
using PrideVik.LIB;
using System.IO;
using P7DataCenter.Models;
using LanbeTo.ClientPart;



namespace PodosatAtelier
{
    public partial class OrthesisList : UserControl
    {
        /// <summary>
        /// Wait box placed inside grdMessage by the constructor, so it appears whenever that grid
        /// is made visible while an action is pending.
        /// </summary>
        PodosatWaitBox wb = new PodosatWaitBox("please-wait", "initialisation");



        #region "Public Properties"

        #region Requested Action for orthesis
        /// <summary>
        /// Action that SbWait_Completed performs once the wait storyboard finishes.
        /// </summary>
        public enum Action
        {
            Open,
            Clone

        };

        /// <summary>
        /// Read in UserControl_Loaded: "clone" and "open" set CurrentAction. Any other non-empty
        /// text still shows the message grid and starts the storyboard, with CurrentAction keeping
        /// its current value, which is Open (the enum's first member) unless it was set earlier.
        /// </summary>
        public string Request { get; set; }

        #endregion

        #region NewPaireClickedEventHandler
        public delegate void NewPaireClickedEventHandler(object sender);

        /// <summary>
        /// Raised by btnNewPair_Click with this control as sender; with no subscriber the click
        /// does nothing.
        /// </summary>
        public event NewPaireClickedEventHandler NewPaireClicked;
        #endregion

        public String PatientID { get; set; }

        public String ProjectID { get; set; }

        /// <summary>
        /// Used for menu activation, LastEditedProjectID, refreshing and navigation;
        /// UserControl_Loaded dereferences it, so it must be set by then.
        /// </summary>
        public MainControl ParentControl { get; set; }

        public Action CurrentAction { get; set; }
        #endregion



        #region "Private Properties"

        /// <summary>
        /// The "sbWait" resource; its Completed event is where the pending open or clone actually
        /// runs.
        /// </summary>
        private Storyboard sbWait;

        #endregion

        public OrthesisList(String patientID, MainControl parentControl, String projectID = "", string request = "")
        {
            InitializeComponent();

            grdMessage.Children.Add(wb);

            this.PatientID = patientID;
            this.ParentControl = parentControl;

            // FindResource throws if no resource has this key, and the Completed handler is
            // attached only here, once per instance.
            this.sbWait = (Storyboard)this.FindResource("sbWait");
            this.sbWait.Completed += SbWait_Completed;
            // ProjectID and Request are stored only together, so a request passed without a
            // project ID is dropped and Loaded starts nothing.
            if (!string.IsNullOrEmpty(projectID))
            {
                this.ProjectID = projectID;
                this.Request = request;
            }

        }

        #region "Private Methods"


        /// <summary>
        /// Runs only after the wait storyboard ends. An exception thrown while opening or cloning
        /// is logged under "Open project" instead of propagating out of the event.
        /// </summary>
        void SbWait_Completed(object sender, EventArgs e)
        {
            try
            {
                if (this.CurrentAction == OrthesisList.Action.Open)
                {
                    OpenProject(ProjectID);
                }
                else if (this.CurrentAction == OrthesisList.Action.Clone)
                {
                    CloneProject();
                }

            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "Open project", false);
            }

        }
        /// <summary>
        /// Copies the files directly under origFolder and the files one directory level down. A
        /// subdirectory with no files is not recreated. File.Copy does not overwrite, so a file
        /// already in newFolder throws. Each folder sits under the appointment that its project's record names.
        /// </summary>
        private void CloneProject()
        {
            // CloneWorkshopProject returns the new record's ID. A null record from either lookup
            // makes the folder path throw a NullReferenceException, which SbWait_Completed catches
            // and logs.
            String newProjectID = PodosatDataProvider.CloneWorkshopProject(this.ProjectID, Tools.CurrentPrat.Prac_ID);
            var origProject = PodosatDataProvider.GetWorkshopProjectByID(this.ProjectID);
            var newProject = PodosatDataProvider.GetWorkshopProjectByID(newProjectID);

            var origFolder = System.IO.Path.Combine(Tools.AppointmentRoot, origProject.Proj_AppointmentID, "InsoleProjects", this.ProjectID);

            var newFolder = System.IO.Path.Combine(Tools.AppointmentRoot, newProject.Proj_AppointmentID, "InsoleProjects", newProjectID);

            if (!Directory.Exists(newFolder))
                Directory.CreateDirectory(newFolder);

            // Directory.GetFiles throws if origFolder does not exist, and by then the cloned
            // database record has already been created.
            foreach (String file in Directory.GetFiles(origFolder))
            {
                System.IO.File.Copy(file, System.IO.Path.Combine(newFolder, System.IO.Path.GetFileName(file)));
            }

            foreach (String dir in Directory.GetDirectories(origFolder))
            {
                foreach (string filePath in Directory.GetFiles(dir))
                {
                    // GetDirectoryName of the file is dir itself, so GetFileName yields the
                    // subfolder's name: origFolder\Scans\a.stl is copied to newFolder\Scans\a.stl.
                    var newSecondFolder = System.IO.Path.Combine(newFolder, System.IO.Path.GetFileName(System.IO.Path.GetDirectoryName(filePath)));

                    if (!Directory.Exists(newSecondFolder))
                        Directory.CreateDirectory(newSecondFolder);
                    System.IO.File.Copy(filePath, System.IO.Path.Combine(newSecondFolder, System.IO.Path.GetFileName(filePath)));

                }
            }

            // The editor is opened on the new clone, not on the project that was clicked.
            OpenProject(newProjectID);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            MultiLanguageHelper.InitialiseUserInterface(this.Layoutroot, "OrthesisListOfPatient");

            // The grid is filled before any constructor request is started, so the list is already
            // present behind the wait message.
            LoadProjects();

            ParentControl.ActivateMenuItem(ToolBarOption.List);

            // Lets a caller of the constructor open or clone a project as soon as the control is
            // loaded, using the ProjectID given there.
            if (!String.IsNullOrEmpty(this.Request))
            {
                if (this.Request == "clone")
                {
                    this.CurrentAction = OrthesisList.Action.Clone;
                }
                else if (this.Request == "open")
                {
                    this.CurrentAction = OrthesisList.Action.Open;
                }
                this.grdMessage.Visibility = System.Windows.Visibility.Visible;
                sbWait.Begin();
            }

            ApplyRights();
        }

        private void ApplyRights()
        {
            var screen = Tools.GetScreenRight(Tools.ScreenTypes.OrthesisList);

            // A missing screen right counts as no right, so with a null result the delete and edit
            // columns and the new-pair button are all hidden.
            if (screen == null || screen.Screen_Delete == false)
            {
                this.clmDelete.Visibility = System.Windows.Visibility.Collapsed;
            }

            if (screen == null || screen.Screen_Edit == false)
            {
                this.clmEdit.Visibility = System.Windows.Visibility.Collapsed;
            }

            if (screen == null || screen.Screen_Create == false)
            {
                this.btnNewPair.Visibility = System.Windows.Visibility.Collapsed;
            }
            
        }

        public void LoadProjects()
        {
            // The sorted sequence is not materialised, so the grid, FirstOrDefault and Any each
            // enumerate it separately.
            var projects = PodosatDataProvider.GetWorkShopProjects(this.PatientID, Tools.CurrentLanguage).
                OrderByDescending(ro => ro.Proj_Date);
                

            this.grdOrthesisHistory.ItemsSource = projects;

            // Reselects the row last edited when the list is shown again; if that project is no
            // longer returned, nothing is selected.
            if (!String.IsNullOrEmpty(ParentControl.LastEditedProjectID))
            {
                var proj = projects.FirstOrDefault(ro => ro.Proj_ID == ParentControl.LastEditedProjectID);
                if (proj != null)
                {
                    this.grdOrthesisHistory.SelectedItem = proj;    
                }
            }

            // The creator, updater and validator columns are shown only to an admin-profile
            // practitioner, and only if at least one project was created by a non-admin profile;
            // for example, an admin whose list holds only admin-created projects does not see
            // them.
            if (projects.Any(ro=>ro.CreatedProfilID != Tools.AdminProfilID) && Tools.CurrentPrat.Prac_ProfilID == Tools.AdminProfilID)
            {
                this.clmCreatedBy.Visibility = this.clmUpdatedBy.Visibility = this.clmValidatedBy.Visibility =  Visibility.Visible;
            }
        }

        private void btnNewPair_Click(object sender, RoutedEventArgs e)
        {
            if (this.NewPaireClicked != null)
                this.NewPaireClicked(this);
        }

        private void grdOrthesisHistory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void imgClone_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // LockedBy returns a non-empty message when the consultation of the current
            // appointment is locked; the message is shown and the clone is abandoned. The check
            // concerns Tools.CurrentAppointment, not the clicked project.
            String message = PodosatDataProvider.LockedBy(Tools.CurrentPrat.Prac_ID, "consultation", Tools.CurrentAppointment.Appo_ID, Tools.CurrentLanguage);
            if (!String.IsNullOrEmpty(message))
            {
                LogManager.TorravexMessageBox(message, Tools.ProductName, false);
                return;
            }

            // Only a Yes answer to the confirmation starts the clone.
            if (LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "clone-project"), "Cadélio", true) == MessageBoxResult.Yes)
            {

                ((this.grdMessage.RenderTransform as ScaleTransform).ScaleX) = 1;
                ((this.grdMessage.RenderTransform as ScaleTransform).ScaleY) = 1;

                this.CurrentAction = Action.Clone;


                // The clicked image's Tag holds the project ID. ProjectID must be set before
                // Begin, because the Completed handler reads it.
                this.ProjectID = (sender as Image).Tag.ToString();

                sbWait.Begin();


            }
        }

        private void imgSee_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

            String message = PodosatDataProvider.LockedBy(Tools.CurrentPrat.Prac_ID, "consultation",
                Tools.CurrentAppointment.Appo_ID, Tools.CurrentLanguage);
            if (!String.IsNullOrEmpty(message))
            {
                LogManager.TorravexMessageBox(message, Tools.ProductName, false);
                return;
            }

            // The wait message is collapsed again by UcIntegration_LoadCompleted, which is wired
            // only for the ucIntegration editor.
            this.grdMessage.Visibility = System.Windows.Visibility.Visible;


            this.CurrentAction = Action.Open;


            this.ProjectID = (sender as Image).Tag.ToString();
            sbWait.Begin();


        }

        /// <summary>
        /// A null record shows the "record-deleted" caption. A Proj_Type matching no case does
        /// nothing, and this control stays in place.
        /// </summary>
        private void OpenProject(String projectID)
        {
            var workshopProject = PodosatDataProvider.GetWorkshopProjectByID(projectID);

            if (workshopProject != null)
            {
                switch (workshopProject.Proj_Type)
                {
                    // Glued classic and "THERMO-NATURAL" projects both use ClassicSoleConceptor;
                    // they differ only in the sixth argument, false here and true below.
                    case "CLASSIQUE-GLUED":

                        // The fourth argument is true only when the manufacturing type is exactly
                        // "TORRAVEX".
                        var csc = new ClassicSoleConceptor(Tools.CurrentPatient.Pati_ID, projectID, workshopProject.Proj_AcquisitionID, workshopProject.Proj_ManifacturingType == "TORRAVEX" , this.ParentControl, false, workshopProject.Proj_ThermoFormingType);

                        // The editor is added to this control's parent before this control is
                        // removed, so the parent must be a Panel. Once removed, this.Parent
                        // becomes null.
                        csc.Closed += Csc_Closed;

                        (this.Parent as Panel).Children.Add(csc);
                        (this.Parent as Panel).Children.Remove(this);

                        ParentControl.ActivateMenuItem(1);

                        break;
                    case "CLASSIQUE-MILLED":
                    case "MONO-BLOCK-MILLED":
                    case "THERMO-CUSTOM-SHAPE":
                    case "MONO-BLOCK-PRINTED":
                    case "CLASSIQUE-PRINTED":
                        // These five project types share the ucIntegration editor in ConceptOnly
                        // mode. Its three handlers are detached again in
                        // ReleaseUcIntegrationEvents.
                        ucIntegration integruc = new ucIntegration(projectID, ucIntegration.Mode.ConceptOnly);
                        integruc.OnBack += UcIntegration_OnBack;
                        integruc.LoadCompleted += UcIntegration_LoadCompleted;
                        integruc.Closed += UcIntegration_Closed;

                        (this.Parent as Panel).Children.Add(integruc);
                        (this.Parent as Panel).Children.Remove(this);
                        ParentControl.ActivateMenuItem(1);


                        break;
                    case "THERMO-NATURAL":

                        var csc1 = new ClassicSoleConceptor(Tools.CurrentPatient.Pati_ID, projectID, workshopProject.Proj_AcquisitionID, workshopProject.Proj_ManifacturingType == "TORRAVEX" , this.ParentControl, true, workshopProject.Proj_ThermoFormingType);

                        csc1.Closed += Csc_Closed;

                        (this.Parent as Panel).Children.Add(csc1);
                        (this.Parent as Panel).Children.Remove(this);

                        ParentControl.ActivateMenuItem(1);
                        break;

                }


            }
            else
            {
                LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "record-deleted"), Tools.ProductName, false);
            }
        }

        /// <summary>
        /// The list is refreshed before navigating to it; this handler is not detached from the
        /// editor.
        /// </summary>
        private void Csc_Closed(object sender)
        {

            this.ParentControl.RefreshList();

            this.ParentControl.Navigate(ToolBarOption.List);
        }
        private void UcIntegration_OnBack(object sender)
        {
            ParentControl.Navigate(ToolBarOption.List);
            ReleaseUcIntegrationEvents(sender);
        }
        private void UcIntegration_Closed(object sender)
        {
            // OpenProject has already removed this control from its panel, so Parent is normally
            // null here and the branch runs only if the control was put back. Clear removes every
            // child, this one included.
            if (this.Parent != null)
            {
                (this.Parent as Panel).Children.Clear();
                (this.Parent as Panel).Children.Remove(this);
            }

            ParentControl.ActivateMenuItem(1);
            ParentControl.Navigate(ToolBarOption.List);
            ReleaseUcIntegrationEvents(sender);
        }

        /// <summary>
        /// Detaches all three handlers wired in OpenProject, so sender must be the ucIntegration
        /// that raised the event; a failed cast yields null and throws. A full garbage collection
        /// is then forced.
        /// </summary>
        private void ReleaseUcIntegrationEvents(object sender)
        {
            (sender as ucIntegration).Closed -= UcIntegration_Closed;
            (sender as ucIntegration).LoadCompleted -= UcIntegration_LoadCompleted;
            (sender as ucIntegration).OnBack -= UcIntegration_OnBack;
            GC.Collect();
        }
        private void UcIntegration_LoadCompleted(object sender)
        {
            this.grdMessage.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void imgDelete_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            String message = PodosatDataProvider.LockedBy(Tools.CurrentPrat.Prac_ID, "consultation", Tools.CurrentAppointment.Appo_ID, Tools.CurrentLanguage);
            if (!String.IsNullOrEmpty(message))
            {
                LogManager.TorravexMessageBox(message, Tools.ProductName, false);
                return;
            }
            if (LogManager.TorravexMessageBox(Tools.DeleteItemMessage, "Cadélio", true) == MessageBoxResult.Yes)
            {
                // The deletion records the current practitioner's ID, and LoadProjects then
                // rebuilds the grid without the deleted project.
                PodosatDataProvider.DeleteWorkshopProject((sender as Image).Tag.ToString(), Tools.CurrentPrat.Prac_ID);
                LoadProjects();

            }
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the grid 50 units shorter than its container: a container 600 high gives a
            // MaxHeight of 550.
            this.grdOrthesisHistory.MaxHeight = this.spContainer.ActualHeight - 50;

        }

        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Opens a modal print window for the clicked project, using the "orthesis-plantaire"
            // key and empty strings for the other two arguments.
            string projectId = (sender as Image).Tag.ToString();
            PrintingWindow printingWindow = new PrintingWindow("orthesis-plantaire", string.Empty, projectId, "");
            printingWindow.ShowDialog();
        }
    }

    #endregion

}
