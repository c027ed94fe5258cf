/*
 * Shows the non-default report templates as a collapsible list of checkboxes and keeps the IDs of
 * the ticked ones in SelectedItems. A header click first checks that the option is available. It
 * then opens the list only after raising Activated, or closes it if it is already open. The Active
 * property does all the visual switching. Each Loaded rebuilds the boxes from the data provider,
 * and each box click updates the shared list and passes it to SelectionChanged.
 */
using P7DataCenter;
using P7DataCenter.Models;
using PodosatControls;
using PodosatLogManager;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LanbeTo.ClientPart
{
    public partial class CustomReportTemplates : UserControl
    {
        private bool _active;

        /// <summary>
        /// Setting Active stores the flag and restyles the header even when the value has not
        /// changed. When true it tints the border, turns the arrow image 180 degrees about its
        /// centre and shows the item panel. When false it restores white, drops the rotation and
        /// collapses the panel.
        /// </summary>
        public bool Active
        {
            get { return _active; }
            set
            {
                _active = value;
                if (Active)
                {
                    brdConsultationExpander.Background = new SolidColorBrush(Color.FromArgb(255, 203, 205, 255));
                    imgUpConsultation.RenderTransform = new RotateTransform(180, .5, .5);
                    spConsultationItems.Visibility = System.Windows.Visibility.Visible;

                }
                else
                {
                    brdConsultationExpander.Background = new SolidColorBrush(Colors.White);
                    imgUpConsultation.RenderTransform = null;
                    spConsultationItems.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }
        public delegate void ActivatedEventHandler(object sender);
        public event ActivatedEventHandler Activated;

        public delegate void SelectionChangedEventHandler(object sender, List<string> selectedItems);
        public event SelectionChangedEventHandler SelectionChanged;

        /// <summary>
        /// Holds template IDs as strings read from each checkbox's Tag. SelectionChanged handlers
        /// receive this same list object, not a copy.
        /// </summary>
        public List<string> SelectedItems { get; set; }


        public CustomReportTemplates()
        {
            InitializeComponent();
            MultiLanguageHelper.InitialiseUserInterface(spLayout, "Customreports");
            SelectedItems = new List<string>();
        }

        private void btnExpandConsultation_Click(object sender, RoutedEventArgs e)
        {

            // If the option is not available, the user only sees the version message and the panel
            // state stays as it was.
            if (!Tools.OptionAvailable(29))
            {

                LogManager.CapronMessageBox(Tools.VersionMessage, Tools.ProductName, false);
                return;

            }


            if (!Active)
            {
                // Opening needs a subscriber: with no Activated handler attached, the panel never
                // opens. When there is one, it runs before Active becomes true.
                if (Activated != null)
                {
                    Activated(this);
                    Active = true;
                }

            }
            else
            {
                Active = false;
            }



        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // This runs again on every Loaded, with a different section key than the one the
            // constructor uses.
            MultiLanguageHelper.InitialiseUserInterface(spLayout, "CustomModels");
            // Templates whose IsDefaultTemplate equals true are left out, and anything else is
            // kept. The rest are sorted by their display text.
            List<ReportTemplateVM> templates = PodosatDataProvider.GetAvailableReportTemplates(Tools.CurrentLanguage).Where(ro => ro.IsDefaultTemplate != true).OrderBy(ro => ro.Display).ToList();

            // The list is rebuilt on every Loaded, and SelectedItems is cleared with it, since
            // the new boxes start unchecked.
            spConsultationItems.Children.Clear();
            SelectedItems.Clear();
            foreach (ReportTemplateVM rt in templates)
            {
                //*** CheckBoxes der Konsultationen hinzufuegen        
                PodosatCheckBox prb = new PodosatCheckBox();
                // The display text goes into Uid and the template ID into Tag, and Prb_Click reads
                // Tag back as the selection key.
                prb.Uid = rt.Display;
                prb.Tag = rt.ID;
                prb.Click += Prb_Click;                
                prb.Margin = new Thickness(5, 2, 2, 0);                
                spConsultationItems.Children.Add(prb);
            }



        }

        private void Prb_Click(object sender)
        {
            // Ticking appends the ID and unticking removes its first match. The list therefore
            // matches the checked boxes as long as each ID appears only once.
            if ((sender as PodosatCheckBox).Checked)
            {
                SelectedItems.Add((sender as PodosatCheckBox).Tag.ToString());
            }
            else
            {
                SelectedItems.Remove((sender as PodosatCheckBox).Tag.ToString());
            }

            if (SelectionChanged != null)
                SelectionChanged(this, SelectedItems);

        }
    }
}
