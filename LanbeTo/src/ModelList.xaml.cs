/*
 * Shows the available report templates as buttons and lets the user delete, clone, edit, create or
 * relink them. Templates marked as default go into the system panel and all others into the custom
 * panel. Clicking a button records it in activeButton and switches which action controls are
 * visible. Delete, clone and save act on that recorded button. Clone, edit and new model each
 * replace this list with a TemplateEdit in the same parent Panel. LoadTemplates rebuilds both
 * panels and resets the action controls, and it runs on load, after a delete and after a save.
 */
using P7DataCenter;
using PodosatControls;
using PodosatControls.SecondaryControls;
using PodosatControls.SecondaryControls.CadelioReportControls;
using PodosatLogManager;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace LanbeTo
{
    /// <summary>
    /// Interaction logic for ModelList.xaml
    /// </summary>
    public partial class ModelList : UserControl
    {
        public ModelList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set by Rb_Click when a button becomes active and cleared when it becomes inactive;
        /// delete, clone and save read its ReportID, so they depend on a selection having been made
        /// first.
        /// </summary>
        ReportButton activeButton;

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Only a Yes answer deletes; the list is then rebuilt so the removed template's button
            // is gone and the action controls return to their no-selection layout.
            MessageBoxResult result = LogManager.TorravexMessageBox(Tools.DeleteItemMessage, "Cadélio", true);

            if (result == MessageBoxResult.Yes)
            {
                PodosatDataProvider.DeleteReportTemplate(activeButton.ReportID);

                LoadTemplates();
            }
        }

        private void btnClone_Click(object sender, RoutedEventArgs e)
        {
            // Do you want to clone the currently selected model?

            string message = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "do-you-want-to-clone");


            MessageBoxResult result = LogManager.TorravexMessageBox(message, "Cadélio", true);

            if (result == MessageBoxResult.Yes)
            {
                // A null or empty ID from the clone call counts as failure and falls through to
                // the unexpected-error message below.
                string newModelID = PodosatDataProvider.CloneReportTemplate(activeButton.ReportID);

                if (!string.IsNullOrEmpty(newModelID))
                {
                    // The editor is added to the same parent Panel and this list is removed from
                    // it, swapping views in place; this requires Parent to be a Panel.
                    ZalsatiaReportTemplates newModel = PodosatDataProvider.GetReportTemplateByID(newModelID);

                    (this.Parent as Panel).Children.Add(new TemplateEdit(newModel));
                    (this.Parent as Panel).Children.Remove(this);

                    // Leaving here keeps the error message below from showing after a successful
                    // clone.
                    return;
                }

                LogManager.TorravexMessageBox(Tools.UnExpectedErrorMessage, Tools.ProductName, false);
            }
        }

        /// <summary>
        /// Each panel is scanned on its own for an active button, system panel first; break ends
        /// only the scan of the current panel.
        /// </summary>
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            //edit from the child container

            foreach (ReportButton button in wpSystemReports.Children)
            {
                if (button.Active)
                {
                    ZalsatiaReportTemplates model = PodosatDataProvider.GetReportTemplateByID(button.ReportID);
                    (this.Parent as Panel).Children.Add(new TemplateEdit(model));
                    (this.Parent as Panel).Children.Remove(this);

                    break;
                }
            }

            foreach (ReportButton button in wpCustomReports.Children)
            {
                if (button.Active)
                {
                    ZalsatiaReportTemplates model = PodosatDataProvider.GetReportTemplateByID(button.ReportID);

                    (this.Parent as Panel).Children.Add(new TemplateEdit(model));
                    (this.Parent as Panel).Children.Remove(this);

                    break;
                }
            }
        }

        private void btnNewModel_Click(object sender, RoutedEventArgs e)
        {
            // When option 29 is not available, a version message is shown and no editor opens;
            // otherwise TemplateEdit gets null, meaning no existing model.
            if (!Tools.OptionAvailable(29))
            {
                LogManager.TorravexMessageBox(Tools.VersionMessage, Tools.ProductName, false);

                return;
            }

            (this.Parent as Panel).Children.Add(new TemplateEdit(null));
            (this.Parent as Panel).Children.Remove(this);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The combo gets captions from the Template_Name family, the same family LoadTemplates
            // uses for each button's module caption. The interface captions are applied before the
            // buttons are built.
            MultiLanguageHelper.FillCombobox(cmbLinkToModul, "Template_Name", "", true, false);

            MultiLanguageHelper.InitialiseUserInterface(Layoutroot, "ModelList");

            LoadTemplates();
        }

        private void LoadTemplates()
        {
            List<P7DataCenter.Models.ReportTemplateVM> templates = P7DataCenter.PodosatDataProvider.GetAvailableReportTemplates(Tools.CurrentLanguage);


            // Both panels are cleared first so a reload does not duplicate buttons, and the action
            // controls are set to their no-selection layout with only New model showing.
            wpSystemReports.Children.Clear();
            wpCustomReports.Children.Clear();

            spButtons.Visibility = Visibility.Collapsed;
            btnDelete.Visibility = Visibility.Collapsed;
            btnNewModel.Visibility = Visibility.Visible;


            foreach (P7DataCenter.Models.ReportTemplateVM crv in templates)
            {
                string modul = string.Empty;

                // A module caption is looked up only when the template has a module code;
                // otherwise the button gets an empty string.
                if (crv.ModulCode != null)
                {
                    modul = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "Template_Name", crv.ModulCode);
                }

                ReportButton rb = new ReportButton(crv.ID, crv.Display, (crv.IsDefaultTemplate ?? false), modul);

                rb.ModulCode = crv.ModulCode;

                rb.Margin = new Thickness(5);
                rb.Height = 100;
                // Five buttons per row: a fifth of the system panel's current width minus 13,
                // which covers the 5-pixel margin on each side; for example, 1000 px gives 187 px
                // per button.
                rb.Width = (wpSystemReports.ActualWidth / 5) - 13;

                rb.Click += Rb_Click;

                // A null IsDefaultTemplate is treated as false, so such templates land in the
                // custom panel.
                if (crv.IsDefaultTemplate ?? false)
                    wpSystemReports.Children.Add(rb);
                else
                    wpCustomReports.Children.Add(rb);
            }
        }

        private void Rb_Click(object sender)
        {
            if((sender as ReportButton).Active)
            {
                spButtons.Visibility = Visibility.Visible;
                btnDelete.Visibility = Visibility.Visible;
                btnNewModel.Visibility = Visibility.Collapsed;

                activeButton = (sender as ReportButton);

                // Users whose Prac_Type is not "sys-admin" cannot delete or edit system reports
                // and can only relink them to a module through the combo and Save. For custom
                // reports they get Edit but no combo. For "sys-admin" users the layout set above
                // is left unchanged.
                if (Tools.CurrentPrat.Prac_Type != "sys-admin")
                {
                    if ((sender as ReportButton).SystemReport)
                    {
                        btnDelete.Visibility = Visibility.Collapsed;
                        btnEdit.Visibility = Visibility.Collapsed;
                        cmbLinkToModul.Visibility = btnSave.Visibility = Visibility.Visible;

                        if (string.IsNullOrEmpty((sender as ReportButton).ModulCode))
                        {
                            // Without a module code, the first combo entry is selected.
                            cmbLinkToModul.SelectedIndex = 0;
                        }
                        else
                        {
                            cmbLinkToModul.SelectedValue = (sender as ReportButton).ModulCode;
                        }
                    }
                    else
                    {
                        btnEdit.Visibility = Visibility.Visible;
                        cmbLinkToModul.Visibility = btnSave.Visibility = Visibility.Collapsed;
                    }
                }
            }
            else
            {
                // Deselecting hides the action controls and the combo, shows New model again and
                // forgets the selection.
                spButtons.Visibility = Visibility.Collapsed;
                btnDelete.Visibility = Visibility.Collapsed;
                cmbLinkToModul.Visibility = Visibility.Collapsed;
                btnNewModel.Visibility = Visibility.Visible;

                activeButton = null;
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Stores the module chosen in the combo for the selected report, then rebuilds the
            // list so the button shows its new module.
            string reportid = (activeButton).ReportID;
            string modulCode = cmbLinkToModul.SelectedValue.ToString();

            PodosatDataProvider.UpdateReportAssociatedModule(reportid, modulCode);

            LoadTemplates();
        }
    }
}
