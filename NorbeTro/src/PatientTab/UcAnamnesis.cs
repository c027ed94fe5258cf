/*
 * Builds the anamnesis page on first load: interrogatory header rows, an editable PatientEvents
 * control and the documents section. Profile parameters can hide each of these three sections, and
 * the grid positions of the remaining ones are then widened to fill the gap. Missing options 9 and
 * 10 show license notices for the interrogatory and events areas.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using P7DataCenter;
using PodosatControls;

namespace NorbeTro.PatientTab
{
    /// <summary>
    /// Logique d'interaction pour UcAnamnesis.xaml
    /// </summary>
    public partial class ucAnamnesis : UserControl
    {
        bool initialised;

        public ucAnamnesis()
        {
            InitializeComponent();
            
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if(!this.initialised)
            {

                this.LoadHeaders();

                // The events control is created even when the events section is hidden afterwards
                // or option 10 is missing.
                this.brdEvents.Child = new NorbeTro.PatientTab.PatientEvents(false);

                foreach (CustomCaption cc in PodosatDataProvider.GetCaptionsByFamily("disponible-Anamnesis-items"))
                {
                    Parameter par = PodosatDataProvider.GetParameterByProfil(Tools.CurrentPrat.Prac_ProfilID, cc.Capt_Code);
                    // Only a parameter whose value is "false", in any letter case, hides a
                    // section; a missing parameter or any other code leaves it shown.
                    if (par != null && par.Param_Value.ToLower() == "false")
                    {
                        if (cc.Capt_Code == "events")
                        {
                            this.brdEvents.Visibility = System.Windows.Visibility.Collapsed;
                        }
                        else if (cc.Capt_Code == "interrogatory")
                        {
                            this.brdInterrogatory.Visibility = System.Windows.Visibility.Collapsed;
                        }
                        else if (cc.Capt_Code == "documents")
                        {
                            this.brdDocuments.Visibility = System.Windows.Visibility.Collapsed;
                        }
                    }
                }


                // When interrogatory is hidden, events and documents each take both columns of
                // their rows.
                if (this.brdInterrogatory.Visibility == System.Windows.Visibility.Collapsed)
                {
                    Grid.SetColumn(this.brdEvents, 0);
                    Grid.SetColumnSpan(this.brdEvents, 2);

                    Grid.SetColumn(this.brdDocuments, 0);
                    Grid.SetColumnSpan(this.brdDocuments, 2);

                }

                // A hidden events section gives its rows to documents, or a hidden documents
                // section gives them to events; the else means only one move happens.
                if (this.brdEvents.Visibility == System.Windows.Visibility.Collapsed)
                {
                    Grid.SetRow(this.brdDocuments, 1);
                    Grid.SetRowSpan(this.brdDocuments, 2);
                }
                else if (this.brdDocuments.Visibility == System.Windows.Visibility.Collapsed)
                {
                    Grid.SetRow(this.brdEvents, 1);
                    Grid.SetRowSpan(this.brdEvents, 2);
                }

                // With both other sections hidden, interrogatory takes both columns; a profile
                // hiding events and documents skips the first block, moves the hidden documents,
                // then widens interrogatory.
                if (this.brdEvents.Visibility == System.Windows.Visibility.Collapsed && this.brdDocuments.Visibility == System.Windows.Visibility.Collapsed)
                {
                    Grid.SetColumn(this.brdInterrogatory, 0);
                    Grid.SetColumnSpan(this.brdInterrogatory, 2);
                }

                // Set before the option 10 check, so the early return below still leaves setup
                // marked as done.
                initialised = true;

                if (!Tools.OptionAvailable(10))
                {
                    this.brdEventsLicenseInfo.Visibility = System.Windows.Visibility.Visible;
                    this.tbLicenseInfo1.Text = Tools.VersionMessage;
                    return;
                }
            }
        }

        private void LoadHeaders()
        {
            // Without option 9 the notice stays visible and no header rows are built or cleared.
            if (!Tools.OptionAvailable(9))
            {
                this.brdInterrogatoryLicense.Visibility = System.Windows.Visibility.Visible;
                this.tbLicenseInfo.Text = Tools.VersionMessage;
                return;
            }
            this.brdInterrogatoryLicense.Visibility = System.Windows.Visibility.Collapsed;

            this.spHeaders.Children.Clear();
            List<InterrogatoryHeader> intHeaders = PodosatDataProvider.GetInterrogatoryHeaders(Tools.CurrentPrat.Prac_ProfilID);
            // One lock value is shared by every header row; without a current appointment none is read.
            string lockedBy = Tools.CurrentAppointment == null ? null : PodosatDataProvider.LockedBy(Tools.CurrentPrat.Prac_ID, "consultation", Tools.CurrentAppointment.Appo_ID, Tools.CurrentLanguage);

            foreach (InterrogatoryHeader ih in intHeaders)
            {
                // The flags mark the first and last header: three headers give (true, false),
                // (false, false), (false, true); a single header gets both true.
                PodosatControls.SecondaryControls.Interrogatory.InterrogatoryAcordionRow iar = new PodosatControls.SecondaryControls.Interrogatory.InterrogatoryAcordionRow(ih, intHeaders.IndexOf(ih) == 0, intHeaders.IndexOf(ih) == intHeaders.Count - 1, lockedBy);
                this.spHeaders.Children.Add(iar);
            }
        }
    }
}
