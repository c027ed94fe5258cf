/*
 * Runs the workshop cart screen. On load it localises the UI, fills the period combo from captions
 * and, if a workshop client record exists, calls the web service for the VAT rate, waiting at most
 * 20 seconds. If that call succeeds, it pushes the service's status for projects waiting at
 * Torravex into the local database. Every path, including failures, ends by showing the Draft list
 * in brdContent and hiding brdWait. Afterwards the tabs swap brdContent's child, while search,
 * period and price toggle reload the shown list with the search text and a start date from
 * GetFromDate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using P7DataCenter;
using PodosatControls;
using System.Threading.Tasks;
using PodosatControls.Podosat7WebService;
using PodosatLogManager;

namespace PodosatAtelier.Cart
{
    public partial class Cart : UserControl
    {
        #region Requested Tab Enum
        /// <summary>
        /// Chooses which project list a WorkshopList shows; each tab click passes one of these
        /// values.
        /// </summary>
        public enum RequestedTab { Draft, Torravex, Ready, History };
        #endregion

        #region Members
        /// <summary>
        /// Created once in the constructor and shared by the VAT-rate call and the status
        /// synchronisation.
        /// </summary>
        ServiceClient sc;
        #endregion

        #region Constructors
        public Cart()
        {
            InitializeComponent();
            sc = Tools.GenerateServiceReference();
        }
        #endregion
        #region Events
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            MultiLanguageHelper.InitialiseUserInterface(Layoutroot, "Atelier");

            // Only turns the toggle on here; Tools.HidePrices itself changes only through
            // PodosatShowHide_Click.
            if (Tools.HidePrices)
            {
                pshPrices.On = true;
            }

            // Each caption becomes an item whose Value (Capt_Code) GetFromDate compares with
            // "week", "month" and "year".
            List<CustomCaption> captions = PodosatDataProvider.GetCaptionsByFamily("atelier-period");
            cmbViewType.ItemsSource = captions.Select(ro => new P7DataCenter.CustomClasses.CustomItem { Display = MultiLanguageHelper.GetCaptionCurrentDisplay(ro, Tools.CurrentLanguage), Value = ro.Capt_Code }).ToList();

            PodosatVersions pv = PodosatDataProvider.GetWorkShopClient();
            // Without a workshop client there is no account number to query with, so the wait
            // overlay is hidden and brdContent is left empty.
            if (pv == null)
            {
                brdWait.Visibility = Visibility.Collapsed;
                return;
            }
            else
            {
                Tools.CurrentWorkshopClient = pv;
                CheckConnection();
            }
        }

        /// <summary>
        /// Treats a timeout and a faulted or cancelled call alike. Either way the user gets the
        /// no-connection message and the local Draft list, with no synchronisation.
        /// </summary>
        private async void CheckConnection()
        {
            var dl = sc.ReturnVatRateAsync();
            // WhenAny returns the Delay task if 20000 ms pass first; the status check also rejects
            // a VAT task that finished by faulting.
            if (await Task.WhenAny(dl, Task.Delay(20000)) == dl && dl.Status == TaskStatus.RanToCompletion)
            {
                Tools.WorkshopVatRate = dl.Result;
                SynchronizeProjectStatus();
            }
            else
            {
                LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "no-connection"), Tools.ProductName, false);
                cmbViewType.SelectedIndex = 0;
                brdContent.Child = new WorkshopList(RequestedTab.Draft);
                brdWait.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Runs the lookup and service call on a worker thread, then hands all control updates back
        /// to the UI thread through the Dispatcher.
        /// </summary>
        private async void SynchronizeProjectStatus()
        {
            try
            {
            await Task.Run(() =>
            {
                // on recupere les ID des projets à synchroniser
                List<string> projetIDListInProgress = PodosatDataProvider.GetWorkShopProjectsWatingAtTorravex(Tools.CurrentPrat.Prac_ID);

                //on realise l'appel au service
                if (projetIDListInProgress.Count > 0)
                {
                    // Blocking service call, acceptable here because it runs inside Task.Run, not
                    // on the UI thread.
                    WorkShopProjectInfo[] projectList = sc.GetWorkShopProjectsStatus(Tools.CurrentWorkshopClient.Vers_AccountNumber, projetIDListInProgress.ToArray());

                    // on initialise la progress bar
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // The bar counts one step per returned project. The guard on the increment
                        // stops Value from going past Maximum.
                        pbProgress.Maximum = projectList.Count();
                        pbProgress.Value = 0;
                        foreach (var project in projectList)
                        {
                            // boucle sur les retours et mise à jour du projet en BDD
                            PodosatDataProvider.UpdateWorkshopProjectStatus(project.Proj_ID, project.Status, project.ExpeditionDate, Tools.CurrentPrat.Prac_ID);
                            // incrementation de la progress bar
                            if (pbProgress.Value < pbProgress.Maximum)
                            {
                                pbProgress.Value++;
                            }
                        }
                        // Selecting index 0 raises cmbViewType_SelectionChanged, which refreshes
                        // the list only if brdContent already has a child.
                        cmbViewType.SelectedIndex = 0;
                        brdContent.Child = new WorkshopList(RequestedTab.Draft);
                        brdWait.Visibility = Visibility.Collapsed;
                    }));
                }
                else
                {
                    // With no projects waiting, the service is not called and the Draft list is
                    // shown at once.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        cmbViewType.SelectedIndex = 0;
                        brdContent.Child = new WorkshopList(RequestedTab.Draft);
                        brdWait.Visibility = Visibility.Collapsed;
                    }));
                }
            });
            }
            catch (Exception)
            {
                // Reached when the lookup or service call inside Task.Run throws, because awaiting
                // the task rethrows its exception here.
                LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "no-connection"), Tools.ProductName, false);
                cmbViewType.SelectedIndex = 0;
                brdContent.Child = new WorkshopList(RequestedTab.Draft);
                brdWait.Visibility = Visibility.Collapsed;
            }
            
        }

        #region Search Event
        private void PodosatSearchBox_SearchStarted(string searchText)
        {
            RefreshList();
        }
        #endregion
        #endregion

        private void RefreshList()
        {
            // Before loading finishes brdContent is empty, so searches and filter changes do
            // nothing.
            if (brdContent.Child != null)
            {
                string searchText = psbSearch.SearchText;
                DateTime startDate = GetFromDate();
                // The four WorkshopList tabs share one loader; the internal-projects tab matches
                // no branch, so its content is not reloaded here.
                if (tab_atelier.Activated == true || tab_AtTorravex.Activated == true || tab_history.Activated == true || tab_ReadyToDeliverTopatient.Activated == true)
                {
                    (brdContent.Child as WorkshopList).LoadProjects(searchText, startDate);
                }
                else if (tab_cart.Activated == true)
                {
                    (brdContent.Child as Panier).LoadProjects(searchText, startDate);
                }
            }
        }

        private void cmbViewType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            GetFromDate();
            RefreshList();
        }

        /// <summary>
        /// Falls back to 1 January 2000 when nothing is selected or the code is unrecognised, which
        /// in effect shows everything.
        /// </summary>
        private DateTime GetFromDate()
        {
            DateTime startDate = new DateTime(2000, 1, 1);

            if (cmbViewType.SelectedItem != null)
            {
                string ViewSelectedType = (cmbViewType.SelectedItem as P7DataCenter.CustomClasses.CustomItem).Value;
                // Weeks start on Monday. On a Wednesday, for example, two days are subtracted to
                // reach that Monday at midnight, and on a Sunday six days are subtracted.
                if (ViewSelectedType == "week")
                {
                    switch (DateTime.Now.DayOfWeek)
                    {
                        case DayOfWeek.Sunday:
                            startDate = DateTime.Now.Date.AddDays(-6);
                            break;
                        case DayOfWeek.Monday:
                            startDate = DateTime.Now.Date;
                            break;
                        case DayOfWeek.Tuesday:
                            startDate = DateTime.Now.Date.AddDays(-1);
                            break;
                        case DayOfWeek.Wednesday:
                            startDate = DateTime.Now.Date.AddDays(-2);
                            break;
                        case DayOfWeek.Thursday:
                            startDate = DateTime.Now.Date.AddDays(-3);
                            break;
                        case DayOfWeek.Friday:
                            startDate = DateTime.Now.Date.AddDays(-4);
                            break;
                        case DayOfWeek.Saturday:
                            startDate = DateTime.Now.Date.AddDays(-5);
                            break;
                    }
                }
                else if (ViewSelectedType == "month")
                {
                    // First day of the current month at midnight.
                    startDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                }
                else if (ViewSelectedType == "year")
                {
                    // startDate still holds the default 1 January, so its Month is 1 and the
                    // result is 1 January of the current year.
                    startDate = new DateTime(DateTime.Now.Year, startDate.Month, 1);
                }
            }
            return startDate;
        }

        private void PodosatShowHide_Click(object sender)
        {
            // Saves the toggle state in Tools, then reloads so the list is redrawn with that
            // setting.
            Tools.HidePrices = pshPrices.On;
            RefreshList();
        }

        /// <summary>
        /// Tab handlers build a fresh control each time; the new list does its own loading, and the
        /// search text and period are not reapplied until the next refresh.
        /// </summary>
        private void tab_atelier_Clicked(object sender)
        {
            brdContent.Child = new WorkshopList(RequestedTab.Draft);
        }

        private void tab_cart_Clicked(object sender)
        {
            brdContent.Child = new Panier();
        }

        private void tab_AtTorravex_Clicked(object sender)
        {
            brdContent.Child = new WorkshopList(RequestedTab.Torravex);
        }

        private void tab_ReadyToDeliverTopatient_Clicked(object sender)
        {
            brdContent.Child = new WorkshopList(RequestedTab.Ready);
        }

        private void tab_history_Clicked(object sender)
        {
            brdContent.Child = new WorkshopList(RequestedTab.History);
        }

        /// <summary>
        /// InternalCart is neither a WorkshopList nor a Panier, so RefreshList leaves this tab
        /// untouched.
        /// </summary>
        private void tab_InternProjects_Clicked(object sender)
        {
            brdContent.Child = new InternalCart();
        }
    }
}
