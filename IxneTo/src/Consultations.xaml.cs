/*
 * Shows consultation statistics as a horizontal bar chart that can be filtered by practitioner,
 * appointment type and an optional date range. On load, if the statistics option is enabled, it
 * draws the chart once and then builds one checkbox per practitioner and per appointment type.
 * Every individual checkbox click, "all" toggle, date-mode switch and date change ends in
 * fillBars, which rebuilds the chart mapping and reloads the data from the provider. Each "all"
 * box is kept in step with its own boxes: checking an individual box clears "all", and clearing
 * the last checked one sets "all" again.
 */
using PodosatControls;
using PodosatControls.SecondaryControls.Statistics;
using P7DataCenter;
using P7DataCenter.CustomClasses;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Charting;
using P7DataCenter.Models;

namespace IxneTo
{
    public partial class Consultations : UserControl
    {
        /// <summary>
        /// Copy of the chart palette brushes, taken once on load.
        /// </summary>
        private List<Brush> SolidBrushes;

        public Consultations()
        {
            InitializeComponent();
            MultiLanguageHelper.InitialiseUserInterface(LayoutRoot, "Consultations");
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Without the statistics option the control stays empty: no chart data and no filter
            // checkboxes are built.
            if (Tools.OptionAvailable(P7DataCenter.Enums.ConfigurationOptions.OP_ACTIVATE_STATISTICS) == false)
            {
                return;
            }

            rcPyramid.DefaultView.ChartLegend.Visibility = Visibility.Collapsed;

            SolidBrushes = rcPyramid.DefaultView.ChartArea.PaletteBrushes.ToList();

            //Remplissage du barchart
            fillBars();

            //Remplissage des checkbox des praticiens
            List<CustomItem> practitioners = PodosatDataProvider.GetPractitioners(Tools.CurrentPrat.Prac_AgencyID, Tools.CurrentLanguage);
            // The provider list is expected to start with a placeholder entry, so it must hold at
            // least one item or the index throws.
            practitioners.Remove(practitioners[0]); //Remove te empty item

            foreach (CustomItem practitioner in practitioners)
            {
                // Uid carries the display text and Tag the id, and fillBars sends Tag.ToString()
                // to the provider as the filter value.
                PodosatCheckBox checkBox = new PodosatCheckBox()
                {
                    Uid = practitioner.Display,
                    Tag = practitioner.Value
                };
                checkBox.Click += ChkPrac_Click;
                spPractitioner.Children.Add(checkBox);
            }

            //Remplissage des checkbox des motifs
            List<CustomItem> motifs = PodosatDataProvider.GetAppoinmentTypes(Tools.CurrentLanguage);
            motifs.Remove(motifs[0]); //Remove te empty item

            foreach (CustomItem motif in motifs)
            {
                PodosatCheckBox checkBox = new PodosatCheckBox()
                {
                    Uid = motif.Display,
                    Tag = motif.Value
                };
                checkBox.Click += ChkMotif_Click;
                spMotifs.Children.Add(checkBox);
            }
        }

        /// <summary>
        /// Keeps the "all types" box consistent with the individual boxes, then redraws with the
        /// new selection.
        /// </summary>
        private void ChkMotif_Click(object sender)
        {
            if ((sender as PodosatCheckBox).Checked)
            {
                chkAllMotifs.Checked = false;
            }
            else
            {
                // The flag is true when at least one type is still checked; the "all" box is set
                // only when none remain checked.
                bool anyChecked = false;
                foreach (PodosatCheckBox check in spMotifs.Children)
                {
                    if (check.Checked)
                    {
                        anyChecked = true;
                        break;
                    }
                }

                if (anyChecked == false)
                {
                    chkAllMotifs.Checked = true;
                }
            }

            fillBars();
        }

        /// <summary>
        /// Same rule as ChkMotif_Click, applied to the practitioner boxes and the "all
        /// practitioners" box.
        /// </summary>
        private void ChkPrac_Click(object sender)
        {
            if ((sender as PodosatCheckBox).Checked)
            {
                chkAllPractitioners.Checked = false;
            }
            else
            {
                bool anyChecked = false;
                foreach (PodosatCheckBox check in spPractitioner.Children)
                {
                    if (check.Checked)
                    {
                        anyChecked = true;
                        break;
                    }
                }

                if (anyChecked == false)
                {
                    chkAllPractitioners.Checked = true;
                }
            }

            fillBars();
        }

        /// <summary>
        /// Unchecking "all" checks every type box, and checking it clears them all. Either way the
        /// chart covers every type: in the first case each id is sent, and in the second an empty
        /// list is sent.
        /// </summary>
        private void chkAllMotifs_Click(object sender)
        {
            if (chkAllMotifs.Checked == false)
            {
                foreach (PodosatCheckBox chk in spMotifs.Children)
                {
                    chk.Checked = true;
                }
            }
            else
            {
                foreach (PodosatCheckBox chk in spMotifs.Children)
                {
                    chk.Checked = false;
                }
            }
            fillBars();
        }

        /// <summary>
        /// Same toggle as chkAllMotifs_Click, applied to the practitioner boxes.
        /// </summary>
        private void chkAllPractitioners_Click(object sender)
        {
            if (chkAllPractitioners.Checked == false)
            {
                foreach (PodosatCheckBox chk in spPractitioner.Children)
                {
                    chk.Checked = true;
                }
            }
            else
            {
                foreach (PodosatCheckBox chk in spPractitioner.Children)
                {
                    chk.Checked = false;
                }
            }
            fillBars();
        }

        /// <summary>
        /// The date handlers are detached so that clearing both pickers does not redraw twice. The
        /// chart is then drawn once with both dates null, and the handlers are reattached so later
        /// picks refresh it again.
        /// </summary>
        private void rbDeactivateDates_Click(object sender)
        {
            dtStart.SelectedDateChanged -= dtStart_SelectedDateChanged;
            dtEnd.SelectedDateChanged -= dtEnd_SelectedDateChanged;

            dtEnd.SelectedDate = null;
            dtStart.SelectedDate = null;
            dtEnd.IsEnabled = false;
            dtStart.IsEnabled = false;

            fillBars();

            dtStart.SelectedDateChanged += dtStart_SelectedDateChanged;
            dtEnd.SelectedDateChanged += dtEnd_SelectedDateChanged;
        }

        /// <summary>
        /// Only enables the pickers, and the chart is not refreshed until a date is actually
        /// selected.
        /// </summary>
        private void rbActivateDates_Click(object sender)
        {
            dtEnd.IsEnabled = true;
            dtStart.IsEnabled = true;
        }

        private void dtStart_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            //Ajuste les batons du début et de la fin
            fillBars();
        }

        private void dtEnd_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            //Ajuste les batons du début et de la fin
            fillBars();
        }

        /// <summary>
        /// Rebuilds the chart from scratch on every call, reading the current filter state straight
        /// from the checkboxes and date pickers.
        /// </summary>
        private void fillBars()
        {
            if (Tools.OptionAvailable(P7DataCenter.Enums.ConfigurationOptions.OP_ACTIVATE_STATISTICS) == false)
            {
                return;
            }

            rcPyramid.DefaultView.ChartLegend.Visibility = Visibility.Collapsed;
            // Clearing the old mappings keeps repeated calls from stacking duplicate series on the
            // chart.
            rcPyramid.SeriesMappings.Clear();

            HorizontalBarSeriesDefinition defaultSeriesDefinition = new HorizontalBarSeriesDefinition();
            SeriesMapping seriesMapping = new SeriesMapping();

            // The mappings bind ChartObject properties by name: Text gives the legend label and
            // bar category, Value the bar length and tooltip, and LabelText the label drawn on the
            // bar.
            seriesMapping.ItemMappings.Add(new ItemMapping("Text", DataPointMember.LegendLabel));
            seriesMapping.ItemMappings.Add(new ItemMapping("Value", DataPointMember.YValue));
            seriesMapping.ItemMappings.Add(new ItemMapping("Value", DataPointMember.Tooltip));
            seriesMapping.ItemMappings.Add(new ItemMapping("Text", DataPointMember.XCategory));
            seriesMapping.ItemMappings.Add(new ItemMapping("LabelText", DataPointMember.Label));

            rcPyramid.SeriesMappings.Add(seriesMapping);

            defaultSeriesDefinition.ShowItemLabels = true;
            defaultSeriesDefinition.ShowItemToolTips = true;

            rcPyramid.DefaultSeriesDefinition.LegendDisplayMode = global::Telerik.Windows.Controls.Charting.LegendDisplayMode.DataPointLabel;
            rcPyramid.DefaultSeriesDefinition = defaultSeriesDefinition;
            rcPyramid.DefaultView.ChartArea.EnableAnimations = true;

            rcPyramid.DefaultView.ChartArea.AxisY.MajorGridLinesVisibility = Visibility.Collapsed;
            rcPyramid.DefaultView.ChartArea.SmartLabelsEnabled = true;

            // This list stays empty when "all practitioners" is checked, so no individual ids are
            // passed in that case.
            List<string> pracsChoose = new List<string>();
            if (chkAllPractitioners.Checked == false)
            {
                foreach (PodosatCheckBox chk in spPractitioner.Children)
                {
                    if (chk.Checked)
                    {
                        pracsChoose.Add(chk.Tag.ToString());
                    }
                }
            }

            // The appointment type filter is built the same way, with an empty list when "all
            // types" is checked.
            List<string> motifsChoose = new List<string>();
            if (chkAllMotifs.Checked == false)
            {
                foreach (PodosatCheckBox chk in spMotifs.Children)
                {
                    if (chk.Checked)
                    {
                        motifsChoose.Add(chk.Tag.ToString());
                    }
                }
            }

            // Either date can be null when the date range is switched off or not yet picked. The
            // provider receives them as they are, together with both id lists.
            List<ChartObject> items = PodosatDataProvider.ReturnConsultations(Tools.CurrentLanguage, dtStart.SelectedDate, dtEnd.SelectedDate, pracsChoose, motifsChoose);
            
            rcPyramid.ItemsSource = items;
        }
    }
}
