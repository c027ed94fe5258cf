/*
 * Edits two global parameters: the flag that switches the Clikodoc integration on or off, and the
 * finess number stored with it. On load it ticks the box and fills the number when the stored flag
 * is "true", and seeds a "false" flag when none exists. Saving checks the number's length, writes
 * both parameters through InsertOrUpdateParameter, then mirrors them into Tools.FinesNumber and
 * Tools.ClikodocIntegration.
 */
using PodosatControls;
using PodosatLogManager;
using System;
using System.Windows;
using System.Windows.Controls;

namespace ObvoMex
{
    /// <summary>
    /// Interaction logic for ClikodocConfiguration.xaml
    /// </summary>
    public partial class ClikodocConfiguration : UserControl
    {
        public ClikodocConfiguration()
        {
            InitializeComponent();
           
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Resets the highlight first, so an earlier validation error does not stay shown after
            // a valid save.
            ActivateClikodoc.BorderBrush = Tools.ControlBorderBrush;
            if (ActivateClikodoc.Checked)
            {
                // Only the length is checked: with the box ticked, "12345678" highlights the
                // checkbox and aborts, while "123456789" or longer text passes.
                if (tbFinessNumber.Text.Length < 9)
                {
                    ActivateClikodoc.BorderBrush = Tools.BorderActiveBrush;
                    LogManager.TorravexMessageBox(Tools.FillRequiredFieldsMessage, Tools.ProductName);
                    return;
                }
            }
            string clikodoc = "false";
            string finesNumber = "";

            if (ActivateClikodoc.Checked)
            {
                clikodoc = "true";
                finesNumber = tbFinessNumber.Text;
            }
            // Each save sends a fresh Param_ID; whether a row is inserted or updated is left to
            // InsertOrUpdateParameter, keyed by the name and profile shown.
            P7DataCenter.PodosatDataProvider.InsertOrUpdateParameter(new P7DataCenter.Parameter
            {
                Param_AgencyID = Tools.CurrentPrat.Prac_AgencyID,
                Param_CreatedBy = Tools.CurrentPrat.Prac_ID,
                Param_CreatedDate = DateTime.Now,
                Param_ID = Guid.NewGuid().ToString(),
                Param_Name = "clikodoc-integration",
                Param_ProfilID = "global-parameter",
                Param_Value = clikodoc
            }, Tools.CurrentPrat.Prac_ID);
            // When the integration is off, the number is saved empty, replacing any earlier value.
            P7DataCenter.PodosatDataProvider.InsertOrUpdateParameter(new P7DataCenter.Parameter
            {
                Param_AgencyID = Tools.CurrentPrat.Prac_AgencyID,
                Param_CreatedBy = Tools.CurrentPrat.Prac_ID,
                Param_CreatedDate = DateTime.Now,
                Param_ID = Guid.NewGuid().ToString(),
                Param_Name = "finess-number",
                Param_ProfilID = "global-parameter",
                Param_Value = finesNumber
            }, Tools.CurrentPrat.Prac_ID);
            if(!ActivateClikodoc.Checked)
            {
                // Clears the box as well, so the screen matches the stored empty number.
                tbFinessNumber.Text = "";
                Tools.FinesNumber = "";
                Tools.ClikodocIntegration = false;
            }
            else
            {
                Tools.FinesNumber = tbFinessNumber.Text;
                Tools.ClikodocIntegration = true;
            }
            LogManager.TorravexMessageBox(P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "success"), Tools.ProductName);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var integration = P7DataCenter.PodosatDataProvider.GetParameterByProfil("global-parameter", "clikodoc-integration");
            if (integration != null)
            {
                // Any stored value other than "true" leaves the box unchecked and the number field
                // empty.
                if (integration.Param_Value == "true")
                {
                    var finessNumber = P7DataCenter.PodosatDataProvider.GetParameterByProfil("global-parameter", "finess-number");
                    tbFinessNumber.Text = finessNumber.Param_Value;
                    ActivateClikodoc.Checked = true;
                }
            }
            else
            {
                // No stored flag yet: seeds "false" so later loads find a parameter.
                P7DataCenter.PodosatDataProvider.InsertOrUpdateParameter(new P7DataCenter.Parameter
                {
                    Param_AgencyID = Tools.CurrentPrat.Prac_AgencyID,
                    Param_CreatedBy = Tools.CurrentPrat.Prac_ID,
                    Param_CreatedDate = DateTime.Now,
                    Param_ID = Guid.NewGuid().ToString(),
                    Param_Name = "clikodoc-integration",
                    Param_ProfilID = "global-parameter",
                    Param_Value = "false"
                }, Tools.CurrentPrat.Prac_ID);
            }
        }
    }
}
