/*
 * Lists consultations from a chosen start date in a grid, filters them with a search box, and
 * opens a configurator for the selected appointment. The period combo reloads the list. Selecting
 * a row stores its AppointmentID, enables the models button and shows the patient name and visit
 * reason.
 */
using P7DataCenter;
using P7DataCenter.Models;
using PodosatControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SelsaTo
{
  /// <summary>
  /// Logique d'interaction pour ImpressonMain.xaml
  /// </summary>
  public partial class ImpressonMain : UserControl
  {
    ImpressionConfigurator configurator;
    /// <summary>
    /// Filled by LoadAppointments; the search filter works on this cached list and does not query
    /// again.
    /// </summary>
    List<ImpressionConsultationVM> consultations;
    public string AppointmentID { get; set; }
    public ImpressonMain()
    {
      InitializeComponent();
      MultiLanguageHelper.InitialiseUserInterface(this.Layoutroot, "PatientEdit");
    }

    private void btnModels_Click(object sender, RoutedEventArgs e)
    {
      // Each click creates a new configurator bound to the AppointmentID selected at that moment.
      configurator = new ImpressionConfigurator(AppointmentID);
      this.grdConfigContainer.Children.Add(configurator);
      this.grdConfigContainer.Visibility = Visibility.Visible;
    }

    private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
    {
      // Lower-casing both sides makes the match case-insensitive; an empty search text matches
      // every row because Contains of an empty string is true.
      grdAppointments.ItemsSource = consultations.Where(ro => ro.SearchColumn.ToLower().Contains(txtSearchWithDelay.Text.ToLower()));
      if (string.IsNullOrEmpty(txtSearchWithDelay.Text))
        imgSearch.Opacity = 0.5;
      else
        imgSearch.Opacity = 1;
    }

    private void grdAppointments_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (grdAppointments.SelectedItem != null)
      {
        // The ID is kept so that btnModels can pass it to the configurator.
        AppointmentID = (grdAppointments.SelectedItem as ImpressionConsultationVM).AppointmentID;
        btnModels.IsEnabled = true;
        var vAppointment = PodosatDataProvider.GetVAppointmentByID(AppointmentID);

        tbPatientFullName.Text = vAppointment.Pati_FullName;
        // Shows the reason, a dash, then the start time formatted as day/month/year hours:minutes.
        tbMotif.Text = vAppointment.Appo_Motif + " - " + string.Format("{0:dd/MM/yyyy HH:mm}", vAppointment.Appo_StartDate);
      }
      else
        btnModels.IsEnabled = false;

    }

    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
      LoadAppointments(DateTime.Now.Date);
      MultiLanguageHelper.FillCombobox(cmbFrom, "impression-combo", "", false, false);
      cmbFrom.SelectedIndex = 0;
    }

    public void LoadAppointments(DateTime date)
    {
      // Reapplies the current search text so the filter still holds after the period changes.
      consultations = PodosatDataProvider.GetConsultationsFrom(date);
      grdAppointments.ItemsSource = consultations.Where(ro => ro.SearchColumn.ToLower().Contains(txtSearchWithDelay.Text.ToLower()));
    }

    private void cmbFrom_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (cmbFrom.SelectedItem != null)
      {
        // Each index sets a start date counted back from today at midnight: 0 is today, 1 seven
        // days, 2 thirty days, 3 365 days and 4 fifty years; any other index leaves the list
        // unchanged.
        switch (cmbFrom.SelectedIndex)
        {
          case 0:
            LoadAppointments(DateTime.Now.Date);
            break;
          case 1:
            LoadAppointments(DateTime.Now.Date.AddDays(-7));
            break;
          case 2:
            LoadAppointments(DateTime.Now.Date.AddDays(-30));
            break;
          case 3:
            LoadAppointments(DateTime.Now.Date.AddDays(-365));
            break;
          case 4:
            LoadAppointments(DateTime.Now.Date.AddYears(-50));
            break;
        }
      }
    }
  }
}
