/*
 * Hosts a patient's workshop area, where a menu swaps the content grid between the orthesis
 * project list and the new-pair page. A panel asks for the foot size and weight when the patient's
 * are missing or too small, and saving them updates the patient record and the session's shoe
 * size. If no workshop client is found on load, a blocking panel with an activator form is shown.
 * Child pages call back into the public methods here to navigate, refresh the list or highlight a
 * menu item.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PodosatControls.Podosat7WebService;
using PodosatControls;
using PodosatControls.SecondaryControls.Atelier;
using P7DataCenter;
using PodosatControls.SecondaryControls.Examinations;
using PodosatLogManager;

namespace PodosatAtelier
{
    public partial class MainControl : UserControl
    {
        /// <summary>
        /// Service client used by the activator to look up a workshop client account.
        /// </summary>
        private ServiceClient sc;
        private bool startupScreenApplied;

        /// <summary>
        /// The patient is read through Tools.CurrentPatient.Pati_ID, not the patientID argument,
        /// and zero or missing values show as empty fields. The info panel is hidden only when the
        /// foot size is at least 24 and the weight is at least 2; for example, a foot size of 38
        /// with weight 0 keeps it visible.
        /// </summary>
        public MainControl(string patientID)
        {
            InitializeComponent();
            sc = Tools.GenerateServiceReference();
            PatientID = patientID;
            var patient = PodosatDataProvider.GetPatientByID(Tools.CurrentPatient.Pati_ID);
            if (patient.Pati_FootSize != null && patient.Pati_FootSize.Value>0)
                nuShoeSizeReq.Value = Convert.ToDouble(patient.Pati_FootSize);
            else
                nuShoeSizeReq.Value = null;
            if (patient.Pati_Weight != null && patient.Pati_Weight.Value > 0)
                nuWeightReq.Value = Convert.ToDouble(patient.Pati_Weight);
            else
                nuWeightReq.Value = null;
            if (patient.Pati_Height != null && patient.Pati_Height.Value > 0)
                nuHeight.Value = Convert.ToDouble(patient.Pati_Height);
            else
                nuHeight.Value = null;
            if((patient.Pati_FootSize!=null && patient.Pati_FootSize>=24) && (patient.Pati_Weight != null && patient.Pati_Weight >= 2))
                grdPatientInformations.Visibility = Visibility.Collapsed;
            else
                grdPatientInformations.Visibility = Visibility.Visible;
        }

        public string PatientID { get; set; }

        public string LastEditedProjectID { get; set; }

        /// <summary>
        /// Leaving a NewPair that is in conception mode requires confirmation, while any other
        /// content is replaced without asking. Item names other than the two handled here do
        /// nothing.
        /// </summary>
        private void mmMenu_MenuClick(object sender)
        {
            if(grdContent.Children.Count>0 && grdContent.Children[0].GetType() == typeof(NewPair) && (grdContent.Children[0] as NewPair).InConceptionMode)
            {
                if (LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "quit-message"), Tools.ProductName, true) != MessageBoxResult.Yes)
                    return;
            }
            var itemName = (sender as PodosatControls.SecondaryControls.Examinations.MenuItem).Name;
            switch (itemName)
            {
                case "btnEquipement":
                    RefreshNewPage();
                    break;
                case "btnOrthesisHistory":
                    RefreshList();
                    break;
            }
        }

        /// <summary>
        /// Always builds a fresh list with an empty project ID and request, and wires its new-pair
        /// button to the equipment menu button.
        /// </summary>
        public void RefreshList()
        {
            grdContent.Children.Clear();
            var orthesisList = new OrthesisList(PatientID, this,"","");
            orthesisList.NewPaireClicked += List_NewPaireClicked;
            grdContent.Children.Add(orthesisList);
            orthesisList.LoadProjects();
        }

        /// <summary>
        /// Same as RefreshList but passes the given project ID and request through to the list.
        /// </summary>
        public void AddOrthesisListFromExternalPage(string projectID,string request)
        {
            grdContent.Children.Clear();
            var orthesisList = new OrthesisList(PatientID, this, projectID,request);
            orthesisList.NewPaireClicked += List_NewPaireClicked;
            grdContent.Children.Add(orthesisList);
            orthesisList.LoadProjects();
        }

        public void RefreshNewPage()
        {
            grdContent.Children.Clear();
            var newPair = new NewPair(PatientID, this);
            grdContent.Children.Add(newPair);
        }

        private void List_NewPaireClicked(object sender)
        {
            mmMenu.ClickButton("btnEquipement");
        }

        /// <summary>
        /// With no workshop client, the activator panel is shown; otherwise the client is stored in
        /// Tools.CurrentWorkshopClient for other screens. The orthesis list is added in both cases.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var wsClient = PodosatDataProvider.GetWorkShopClient();
            if (wsClient == null)
            {
                grdBlock.Visibility = Visibility.Visible;
                var act = new WorkshopActivator();
                act.Click += Activator_Click;
                grdBlock.Children.Add(act);
            }
            else
            {
                grdBlock.Visibility = Visibility.Collapsed;
                Tools.CurrentWorkshopClient = wsClient;
            }
            var orthesisList = new OrthesisList(PatientID, this,"","");
            orthesisList.NewPaireClicked += List_NewPaireClicked;
            grdContent.Children.Add(orthesisList);
            // Redirecting to the new-project page requires a classic-screen rights profile that
            // allows creation and a workshop startup setting of "NewProject".
            var profile = Tools.GetScreenRight(Tools.ScreenTypes.Ecran_Classique_6_0);
            if (profile != null)
            {
                // The startup screen is applied once per control: startupScreenApplied is set after the
                // first pass, so reloading the control does not redirect again.
                if (profile.Screen_Create == true && startupScreenApplied == false )
                {
                    if(Tools.WorkshopStartupScreen== "NewProject")
                    {
                        mmMenu.ClickButton("btnEquipement");
                        ActivateMenuItem(1);
                    }
                    startupScreenApplied = true;
                }
            }
        }

        /// <summary>
        /// Requires an account number of at least 4 characters plus a non-empty email and password.
        /// The lookup uses only the account number and password, and a failed match shows an error
        /// inside the activator. Exceptions are logged under "ActivateAtelier".
        /// </summary>
        private void Activator_Click(object sender)
        {
            try
            {
                var accountNumber = (sender as WorkshopActivator).AccountNumber;
                var email = (sender as WorkshopActivator).Email;
                var password = (sender as WorkshopActivator).Password;
                if (accountNumber.Length < 4 || email.Length == 0 || password.Length == 0)
                    LogManager.TorravexMessageBox(Tools.FillRequiredFieldsMessage, "Cadélio", true);
                else
                {
                    var client = sc.Getclient(accountNumber, password);
                    if (client == null)
                    {
                        (sender as WorkshopActivator).ErrorMessage = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "user-not-found");
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "ActivateAtelier", false);
            }
        }

        private void mmMenu_Loaded(object sender, RoutedEventArgs e)
        {

        }

        public void ActivateMenuItem(int index)
        {
            mmMenu.GetMenuItemByIndex(index).On = true;
        }

        /// <summary>
        /// Acts only when the first content child is an OrthesisList. The handler is removed before
        /// being re-added so it stays attached exactly once.
        /// </summary>
        public void RefreshProjectList()
        {
            if(grdContent.Children[0].GetType() == typeof(OrthesisList))
            {
                (grdContent.Children[0] as OrthesisList).LoadProjects();
                (grdContent.Children[0] as OrthesisList).NewPaireClicked -= List_NewPaireClicked;
                (grdContent.Children[0] as OrthesisList).NewPaireClicked += List_NewPaireClicked;
            }
        }

        /// <summary>
        /// Goes through mmMenu_MenuClick, so leaving a NewPair in conception mode still asks for
        /// confirmation.
        /// </summary>
        public void Navigate(int index)
        {
            mmMenu_MenuClick(mmMenu.GetMenuItemByIndex(index));
        }

        /// <summary>
        /// Weight and shoe size must both be positive, while height is optional and saved only when
        /// entered.
        /// </summary>
        private void btnSaveScreen_Click(object sender, RoutedEventArgs e)
        {
            if (nuWeightReq.Value != null && nuWeightReq.Value > 0 && nuShoeSizeReq.Value != null && nuShoeSizeReq.Value > 0)
            {
                var patient = PodosatDataProvider.GetPatientByID(Tools.CurrentPatient.Pati_ID);
                patient.Pati_UpdatedBy = Tools.CurrentPrat.Prac_ID;
                patient.Pati_UpdatedDate = DateTime.Now;
                patient.Pati_Weight = Convert.ToDecimal(nuWeightReq.Value);
                patient.Pati_FootSize = Convert.ToDecimal(nuShoeSizeReq.Value);
                if(nuHeight.Value!=null)
                    patient.Pati_Height = Convert.ToDecimal(nuHeight.Value);
                PodosatDataProvider.SavePatient(patient, Tools.CurrentLanguage, false);
                // Copies the foot size into the session patient, which ClassicTemplates uses when
                // a project has no shoe size. Convert.ToInt16 rounds half to even, so 38.5 becomes
                // 38 and 39.5 becomes 40.
                Tools.CurrentPatient.ShoeSize = Convert.ToInt16(patient.Pati_FootSize);
                grdPatientInformations.Visibility = Visibility.Collapsed;
            }
            else
                LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "weight-and-shoesize"), Tools.ProductName, false);
        }
    }
}
