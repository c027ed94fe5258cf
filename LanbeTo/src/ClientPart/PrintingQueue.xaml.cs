/*
 * Shows a collapsible list of checkboxes, one per printing-queue entry for the current
 * appointment, and reports which entries are checked. On load, entries come from
 * PodosatDataProvider in the current language, sorted by exam name, and each checkbox keeps its
 * entry in Tag. The expand button only works when Tools.OptionAvailable(30) is true. Checking or
 * unchecking updates the shared SelectedItems list, and SelectionChanged passes that same list to
 * listeners.
 */
using P7DataCenter;
using P7DataCenter.Models;
using PodosatControls;
using PodosatLogManager;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace LanbeTo.ClientPart
{
    public partial class PrintingQueue : UserControl
    {
        private bool _active;
        /// <summary>
        /// The same list instance is handed to every SelectionChanged handler, so a reference kept
        /// by a handler reflects later clicks.
        /// </summary>
        private List<PrintingQueueVM> SelectedItems = new List<PrintingQueueVM>();
        

        public bool Active
        {
            get { return _active; }
            set
            {
                _active = value;
                // Visuals are reapplied on every assignment, even when the value does not change.
                if (Active)
                {
                    this.brdConsultationExpander.Background = new SolidColorBrush(Color.FromArgb(255, 203, 205, 255));
                    // Flips the arrow image 180 degrees while expanded; setting the transform to
                    // null restores it.
                    this.imgUpConsultation.RenderTransform = new RotateTransform(180, 0.5, 0.5);
                    this.spConsultationItems.Visibility = Visibility.Visible;
                }
                else
                {
                    this.brdConsultationExpander.Background = new SolidColorBrush(Colors.White);
                    this.imgUpConsultation.RenderTransform = null;
                    // Hidden keeps the item panel's layout space, unlike Collapsed.
                    this.spConsultationItems.Visibility = Visibility.Hidden;
                }
            }
        }
        public delegate void ActivatedEventHandler(object sender);
        public event ActivatedEventHandler Activated;
        public delegate void SelectionChangedEventHandler(object sender,List<PrintingQueueVM> selectedItems);
        public event SelectionChangedEventHandler SelectionChanged;

        public PrintingQueue()
        {
            InitializeComponent();
            MultiLanguageHelper.InitialiseUserInterface(this.spLayout, "PrintingQueue");
        }

        private void btnExpandConsultation_Click(object sender, RoutedEventArgs e)
        {
            if (!Tools.OptionAvailable(30))
            {
                LogManager.TorravexMessageBox(Tools.VersionMessage, Tools.ProductName, false);
                return;
            }
            // When closed, the control only opens if something subscribes to Activated; with no
            // subscriber the click does nothing.
            if (!Active)
            {
                if (Activated != null)
                {
                    // Activated is raised before Active becomes true, so handlers still see this
                    // control as inactive.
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
            var items = PodosatDataProvider.GetPrintingQueue(Tools.CurrentAppointment.Appo_ID, Tools.CurrentLanguage);
            foreach (var item in items.OrderBy(ro => ro.ExamName))
            {
                PodosatCheckBox checkBox = new PodosatCheckBox();
                checkBox.Tag = item;
                checkBox.Uid = item.Title;
                checkBox.Margin = new Thickness(30, 1, 0, 0);
                checkBox.HorizontalAlignment = HorizontalAlignment.Left;
                checkBox.Click += Chk_Click;
                this.spConsultationItems.Children.Add(checkBox);
            }
            // With no entries, the rbAll control is hidden because there is nothing to select.
            if (items.Count == 0)
            {
                rbAll.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Add does not check for duplicates, and Remove drops the first matching reference; both
        /// rely on each checkbox's Checked state alternating per click.
        /// </summary>
        private void Chk_Click(object sender)
        {
            if ((sender as PodosatCheckBox).Checked)
            {
                SelectedItems.Add((sender as PodosatCheckBox).Tag as PrintingQueueVM);
            }
            else
            {
                SelectedItems.Remove((sender as PodosatCheckBox).Tag as PrintingQueueVM);
            }
            if (SelectionChanged != null)
            {
                SelectionChanged(this, SelectedItems);
            }
        }
    }
}
