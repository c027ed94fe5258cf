/*
 * Shows the prescription screen for one appointment. On load it builds a clickable tile for each
 * of the agency's prescription headers, adds a single phraser control, lists the appointment's
 * prescriptions and lists past appointments as history items. Clicking a tile loads that header
 * into the phraser; the left panel's width decides whether tiles and phraser sit side by side or
 * the tiles are hidden, and the phraser's Back event brings the tiles back. Opening a history item
 * adds one presenter per appointment, and its refresh event, a phraser save or the reset button
 * rebuilds the prescription list.
 */
using PodosatControls.SecondaryControls.Prescription;
using P7DataCenter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PodosatControls;
using PodosatLogManager;

namespace PodosatPrescription
{
  /// <summary>
  /// Interaction logic for PrescriptionMain.xaml
  /// </summary>
  public partial class PrescriptionMain : UserControl
  {
    #region Constructor

    /// <summary>
    /// One phraser is reused for every header. Its events are wired in the constructor and it is
    /// placed in grdPhraser on Loaded.
    /// </summary>
    private readonly PrescriptionPhraser currentPhraser = new PrescriptionPhraser();
    private readonly List<PrescriptionHeaderPresenter> headerPresenters = new List<PrescriptionHeaderPresenter>();
    /// <summary>
    /// Filled only on the first header click, so later size changes of the tiles are not picked up.
    /// </summary>
    private readonly List<double> headerWidths = new List<double>();

    public PrescriptionMain(string patientID, string appointmentID)
    {
      InitializeComponent();
      PatientID = patientID;
      AppointmentID = appointmentID;
      currentPhraser.Back += CurrentPhraser_Back;
      currentPhraser.Saved += CurrentPhraser_Saved;
    }

    private void CurrentPhraser_Saved(object sender)
    {
      // Rebuilds the list from the AppointmentID given to the constructor, while FillPrescriptions
      // reads the appointment from Tools.
      FillPrescriptionHeaders();
    }

    private void FillPrescriptionHeaders()
    {
      spPrescriptions.Children.Clear();
      foreach (var presc in PodosatDataProvider.GetPrescriptionsOfAppointment(AppointmentID))
        spPrescriptions.Children.Add(new PrescriptionPresenter(presc));
    }

    private void CurrentPhraser_Back(object sender)
    {
      ReinitHeaders();
    }

    private void ReinitHeaders()
    {
      // Returns to the tile view: the phraser is hidden, the strip regains its 10 bottom margin,
      // and every tile is marked inactive.
      grdPhraser.Visibility = Visibility.Hidden;
      swHeaders.Visibility = Visibility.Visible;
      swHeaders.Margin = new Thickness(0,0,0,10);
      foreach (PrescriptionHeaderPresenter p in spHeaders.Children)
        p.Active = false;
    }

    public string PatientID { get; set; }
    public string AppointmentID { get; set; }

    #endregion Constructor

    #region Events

    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
      // Localises the layout before the tiles, phraser and lists are added.
      MultiLanguageHelper.InitialiseUserInterface(Layoutroot, "PrescriptionMain");
      LoadHeaders();
      grdPhraser.Children.Add(currentPhraser);
      FillPrescriptions();
      ShowHistory();
    }

    private void LoadHeaders()
    {
      var headers = PodosatDataProvider.GetPrescriptionHeaders(Tools.CurrentPrat.Prac_AgencyID);
      headerPresenters.Clear();
      foreach (var head in headers)
      {
        PrescriptionHeaderPresenter phct;
        // Tiles past the end of the palette fall back to the first colour: with 3 colours, tiles 0
        // to 2 get colours 0 to 2 and tile 3 gets colour 0.
        var color = Tools.StaticColors[0];
        if (headers.IndexOf(head) < Tools.StaticColors.Count)
          color = Tools.StaticColors[headers.IndexOf(head)];
        phct = new PrescriptionHeaderPresenter(head.Prhe_ID, color);
        phct.Click += Header_Click;
        spHeaders.Children.Add(phct);
        headerPresenters.Add(phct);
      }
    }

    private void Header_Click(object sender)
    {
      // By the time a tile can be clicked the tiles have been laid out, so ActualWidth holds their
      // rendered widths.
      if (headerWidths.Count == 0)
        foreach (PrescriptionHeaderPresenter phct in spHeaders.Children)
        {
          headerWidths.Add(phct.ActualWidth);
        }

      var clickedHeader = sender as PrescriptionHeaderPresenter;
      // The second argument is true when the left panel is collapsed: CollapseHistory sets its
      // width to 50, and ExpandHistory sets it to 400.
      currentPhraser.LoadHeader(clickedHeader.CurrentHeader.Prhe_ID, brdLeft.Width < 100, clickedHeader.ColorCode);
      grdPhraser.Visibility = Visibility.Visible;
      if (brdLeft.Width < 100)
      {
        swHeaders.HorizontalAlignment = HorizontalAlignment.Left;
        // In the narrow layout the strip is as wide as the widest tile plus 30. For example, a
        // widest tile of 120 gives 150, and a middle border 900 wide leaves the phraser 750.
        swHeaders.Width = headerWidths.Max() + 30;
        swHeaders.Margin = new Thickness(0, 0, 55, 10);
        grdPhraser.HorizontalAlignment = HorizontalAlignment.Right;
        grdPhraser.Width = 600;
        grdPhraser.Width = brdMiddle.ActualWidth - swHeaders.Width;
      }
      else
      {
        // In the wide layout the phraser fills the middle area and the tiles are hidden until
        // Back.
        swHeaders.HorizontalAlignment = HorizontalAlignment.Stretch;
        swHeaders.Width = double.NaN;
        grdPhraser.HorizontalAlignment = HorizontalAlignment.Stretch;
        grdPhraser.Width = double.NaN;
        swHeaders.Visibility = Visibility.Hidden;
      }
    }

    private void imgExpand_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      ExpandHistory();
    }

    private void imgCollapse_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      CollapseHistory();
    }

    private void CollapseHistory()
    {
      brdLeft.Width = 50;
      // The middle border keeps a 25 gap beside the left panel: 50 + 25 = 75 here, and 400 + 25 =
      // 425 when expanded.
      brdMiddle.Margin = new Thickness(75, 10, 525, 10);
      imgCollapse.Visibility = Visibility.Hidden;
      imgExpand.Visibility = Visibility.Visible;
      tbPreviousPrescriptions.Visibility = Visibility.Hidden;
      imgBurger.Margin = new Thickness(0, 50, 4, 0);
      svHistoryItems.Visibility = Visibility.Hidden;
      // The phraser's side-by-side layout depends on the panel width, so any width change returns
      // to the tile view.
      ReinitHeaders();
      brdHistory.Visibility = Visibility.Hidden;
      imgCloseHistory.Visibility = Visibility.Hidden;
      imgBurger.Visibility = Visibility.Visible;
    }

    private void ExpandHistory()
    {
      brdLeft.Width = 400;
      brdMiddle.Margin = new Thickness(425, 10, 525, 10);
      imgCollapse.Visibility = Visibility.Visible;
      imgExpand.Visibility = Visibility.Hidden;
      tbPreviousPrescriptions.Visibility = Visibility.Visible;
      imgBurger.Margin = new Thickness(0, 0, 0, 0);
      svHistoryItems.Visibility = Visibility.Visible;
      swHeaders.HorizontalAlignment = HorizontalAlignment.Stretch;
      swHeaders.Width = double.NaN;
      ReinitHeaders();
    }

    private void imgBurger_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      // The burger widens the panel but shows the history list border instead of the opened
      // history presenters.
      ExpandHistory();
      brdHistory.Visibility = Visibility.Visible;
      svHistoryItems.Visibility = Visibility.Hidden;
      imgBurger.Visibility = Visibility.Hidden;
      imgCloseHistory.Visibility = Visibility.Visible;
    }

    private void ShowHistory()
    {
      // History uses the patient and appointment held in Tools, not the IDs given to the
      // constructor.
      var appointments = PodosatDataProvider.GetPrescriptionHistory(Tools.CurrentPatient.Pati_ID, Tools.CurrentAppointment.Appo_ID);
      foreach (var appointment in appointments)
      {
        var hist = new PrescriptionHistoryItem(appointment.Appo_ID) { Margin = new Thickness(10, 5, 10, 5) };
        hist.Opened += History_Opened;
        spHistory.Children.Add(hist);
      }
    }

    private void History_Opened(object sender)
    {
      bool add = true;
      var appo = (sender as PrescriptionHistoryItem).CurrentAppointment;
      // An appointment whose presenter is already open is not added a second time.
      foreach (PrescriptionHistoryPresenter php in spHistoryItems.Children)
      {
        if (php.CurrentAppointment.Appo_ID == appo.Appo_ID)
        {
          add = false;
          break;
        }
      }
      if (add)
      {
        // Closes the history list so the newly opened presenter is visible.
        imgCloseHistory_MouseLeftButtonUp(imgCloseHistory, null);
        var pres = new PrescriptionHistoryPresenter(appo.Appo_ID);
        pres.NeedsRefresh += Hp_NeedsRefresh;
        spHistoryItems.Children.Add(pres);
      }
    }

    private void Hp_NeedsRefresh(object sender)
    {
      FillPrescriptions();
    }

    private void brdMiddle_SizeChanged(object sender, SizeChangedEventArgs e)
    {
    }

    private void FillPrescriptions()
    {
      spPrescriptions.Children.Clear();
      foreach (var presc in PodosatDataProvider.GetPrescriptionsOfAppointment(Tools.CurrentAppointment.Appo_ID))
        spPrescriptions.Children.Add(new PrescriptionPresenter(presc));
    }

    private void imgCloseHistory_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      brdHistory.Visibility = Visibility.Hidden;
      svHistoryItems.Visibility = Visibility.Visible;
      imgCloseHistory.Visibility = Visibility.Hidden;
      imgBurger.Visibility = Visibility.Visible;
    }

    private void btnReinit_Click(object sender, RoutedEventArgs e)
    {
      // Reset runs only after the user answers Yes; the list is then reloaded from the data
      // provider.
      if (LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "resetPrescriptions"), "Pedivia", true) == MessageBoxResult.Yes)
      {
        PodosatDataProvider.ResetPrescription(Tools.CurrentAppointment.Appo_ID);
        FillPrescriptions();
      }
    }

    #endregion Events
  }
}
