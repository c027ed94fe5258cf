/*
 * Shows revenue as a list with a total, a pie chart or a horizontal bar chart, filtered by
 * practitioner and by an optional date range. Every filter or view change leads to FillDatas.
 * FillDatas hides all three views, then fills and shows the one chosen by the btnListe and
 * btnBarChart toggles, and falls back to the pie. UserControl_Loaded builds the practitioner
 * checkboxes. Each Fill method reads their Tag values back as ids, but only while the "all
 * practitioners" box is unchecked. The date pickers' SelectedDate values go straight to the data
 * provider, so a cleared picker sends null.
 */
using P7DataCenter;
using P7DataCenter.CustomClasses;
using P7DataCenter.Models;
using PodosatControls;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace IxneTo
{
    public partial class Recettes : UserControl
    {
        public Recettes()
        {
            InitializeComponent();

            MultiLanguageHelper.InitialiseUserInterface(LayoutRoot, "Recettes");
        }

        #region Button

        #region Click

        private void btnListe_Click(object sender)
        {
            // The visibility set here only stays if FillDatas returns early; otherwise FillDatas
            // sets every view's visibility again from the toggle states.
            this.grdRecettes.Visibility = Visibility.Visible;

            this.FillDatas();
        }

        private void btnPieChart_Click(object sender)
        {
            // As in btnListe_Click, FillDatas overrides this unless its option check makes it
            // return early.
            this.grdRecettes.Visibility = Visibility.Collapsed;

            this.FillDatas();
        }

        private void btnBarChart_Click(object sender)
        {
            this.grdRecettes.Visibility = Visibility.Collapsed;

            this.FillDatas();
        }

        /// <summary>
        /// Keeps the "all" box and the individual boxes consistent. Checking any practitioner
        /// clears "all", and unchecking the last checked one sets "all" again, so the filter is
        /// never left with no practitioner. Example: with A and B checked, unchecking A leaves B,
        /// so "all" stays off; unchecking B then turns "all" back on.
        /// </summary>
        private void ChkPrac_Click(object sender)
        {
            if ((sender as PodosatCheckBox).Checked)
            {
                this.chkAllPractitioners.Checked = false;
            }
            else
            {
                bool Continue = false;
                // Stops at the first checked box; Continue stays false only when no box is
                // checked.
                foreach (PodosatCheckBox chkPrac in this.spPractitioner.Children)
                {
                    if (chkPrac.Checked)
                    {
                        Continue = true;
                        break;
                    }

                }
                if (!Continue)
                {
                    this.chkAllPractitioners.Checked = true;
                }
            }

            this.FillDatas();
        }

        private void chkAllPractitioners_Click(object sender)
        {
            // Unchecking "all" checks every practitioner box, so the selection still covers
            // everyone. Checking it clears them all, since the Fill methods ignore the individual
            // boxes while "all" is checked.
            if (!this.chkAllPractitioners.Checked)
            {
                foreach (PodosatCheckBox chkPrac in this.spPractitioner.Children)
                {
                    chkPrac.Checked = true;
                }
            }
            else
            {
                foreach (PodosatCheckBox chkPrac in this.spPractitioner.Children)
                {
                    chkPrac.Checked = false;
                }
            }

            this.FillDatas();
        }

        private void rbDeactivateDates_Click(object sender)
        {
            // Detaches both date handlers before clearing the pickers, because each SelectedDate
            // change would otherwise call FillDatas on its own. Instead, one explicit refresh runs
            // with both dates null. The handlers are reattached only afterwards, so later picks
            // still refresh.
            this.dtStart.SelectedDateChanged -= this.dtStart_SelectedDateChanged;
            this.dtEnd.SelectedDateChanged -= this.dtEnd_SelectedDateChanged;

            this.dtEnd.SelectedDate = null;
            this.dtStart.SelectedDate = null;

            this.dtEnd.IsEnabled = false;
            this.dtStart.IsEnabled = false;

            this.FillDatas();

            this.dtStart.SelectedDateChanged += this.dtStart_SelectedDateChanged;
            this.dtEnd.SelectedDateChanged += this.dtEnd_SelectedDateChanged;
        }

        private void rbActivateDates_Click(object sender)
        {
            // Only enables the pickers. No refresh happens until a date is actually picked and its
            // SelectedDateChanged handler runs.
            this.dtEnd.IsEnabled = true;
            this.dtStart.IsEnabled = true;
        }
        #endregion

        #region Date Change
        private void dtStart_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            this.FillDatas();
        }

        private void dtEnd_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            this.FillDatas();
        }
        #endregion

        #endregion

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loads the practitioners of the current practitioner's agency in the current
            // language.
            List<CustomItem> listPractitioners = PodosatDataProvider.GetPractitioners(Tools.CurrentPrat.Prac_AgencyID, Tools.CurrentLanguage);

            // Drops the first entry returned by the provider, so that entry gets no checkbox. The
            // list must hold at least one item, or the indexer throws.
            listPractitioners.Remove(listPractitioners[0]);

            foreach (CustomItem ci in listPractitioners)
            {
                PodosatCheckBox chkPract = new PodosatCheckBox();

                // The display text is stored in Uid, while the value in Tag is what the Fill
                // methods send to the provider through Tag.ToString().
                chkPract.Uid = ci.Display;

                chkPract.Tag = ci.Value;

                // Every box shares ChkPrac_Click, which gets the clicked box as sender.
                chkPract.Click += this.ChkPrac_Click;

                this.spPractitioner.Children.Add(chkPract);
            }

            this.FillDatas();
        }

        private void FillDatas()
        {
            // Does nothing, leaving every view as it was, unless both option 4 and option 15 are
            // available.
            if (!Tools.OptionAvailable(4) || !Tools.OptionAvailable(15)) return;

            //Controls Reset
            this.rcBar.Visibility = this.rcPyramid.Visibility = this.grdRecettes.Visibility = Visibility.Collapsed;

            this.spTotalPrice.Visibility = Visibility.Collapsed;

            // Picks the view from the toggle states: the list first, then the bar chart, and the
            // pie chart whenever neither of those two is on. Only the list shows the total panel.
            if (this.btnListe.On)
            {
                this.FillListe();

                this.spTotalPrice.Visibility = Visibility.Visible;
                this.grdRecettes.Visibility = Visibility.Visible;
            }
            else if (this.btnBarChart.On)
            {
                this.FillBars();

                this.rcBar.Visibility = Visibility.Visible;
            }
            else
            {
                this.FillPie();

                this.rcPyramid.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Remplissage de la pyramide avec les données des actes
        /// </summary>
        private void FillPie()
        {
            //Remise a zéro
            this.rcBar.Visibility = Visibility.Collapsed;
            // Clears the mappings so that each fill leaves exactly one mapping instead of adding
            // another on every call.
            this.rcPyramid.SeriesMappings.Clear();

            //Definition des settings de la pyramide et des libéllés
            Telerik.Windows.Controls.Charting.RadialLabelSettings lSetting = new Telerik.Windows.Controls.Charting.RadialLabelSettings();
            lSetting.Distance = 15;
            lSetting.LabelOffset = 0.5;

            Telerik.Windows.Controls.Charting.PieSeriesDefinition psDefinitions = new Telerik.Windows.Controls.Charting.PieSeriesDefinition();
            Telerik.Windows.Controls.Charting.SeriesMapping sMapping = new Telerik.Windows.Controls.Charting.SeriesMapping();

            psDefinitions.LabelSettings = lSetting;

            // Maps the Text, Value and LabelText properties of each source item onto data point
            // members: Text names each slice and Value sizes it, while LabelText feeds the bubble
            // size, X value and label.
            sMapping.ItemMappings.Add(new Telerik.Windows.Controls.Charting.ItemMapping("Text", Telerik.Windows.Controls.Charting.DataPointMember.XCategory));
            sMapping.ItemMappings.Add(new Telerik.Windows.Controls.Charting.ItemMapping("Value", Telerik.Windows.Controls.Charting.DataPointMember.YValue));
            sMapping.ItemMappings.Add(new Telerik.Windows.Controls.Charting.ItemMapping("LabelText", Telerik.Windows.Controls.Charting.DataPointMember.BubbleSize));
            sMapping.ItemMappings.Add(new Telerik.Windows.Controls.Charting.ItemMapping("LabelText", Telerik.Windows.Controls.Charting.DataPointMember.XValue));
            sMapping.ItemMappings.Add(new Telerik.Windows.Controls.Charting.ItemMapping("LabelText", Telerik.Windows.Controls.Charting.DataPointMember.Label));

            sMapping.LegendLabel = "Motifs";

            this.rcPyramid.SeriesMappings.Add(sMapping);

            psDefinitions.ShowItemLabels = true;
            psDefinitions.ShowItemToolTips = true;

            this.rcPyramid.DefaultView.ChartArea.SmartLabelsEnabled = true;
            this.rcPyramid.DefaultSeriesDefinition.LegendDisplayMode = Telerik.Windows.Controls.Charting.LegendDisplayMode.SeriesLabel;

            this.rcPyramid.DefaultSeriesDefinition = psDefinitions;

            //Gestion des axes et anim
            this.rcPyramid.DefaultView.ChartArea.EnableAnimations = true;
            this.rcPyramid.DefaultView.ChartArea.AxisX.DefaultLabelFormat = "#LABEL";
            this.rcPyramid.DefaultView.ChartArea.AxisY.MajorGridLinesVisibility = Visibility.Visible;

            this.rcPyramid.DefaultView.ChartArea.SmartLabelsEnabled = true;

            // Stays empty while "all" is checked, so the provider gets an empty practitioner list.
            // Otherwise it holds the Tag of each checked box; with B and C checked, it holds their
            // two Tag strings.
            List<string> chosenPractitioners = new List<string>();

            //si l'utilisateur a choisit de ne pas afficher les stats sur tous les praticiens
            if (!this.chkAllPractitioners.Checked)
            {
                foreach (PodosatCheckBox chkPrac in this.spPractitioner.Children)
                {
                    //On parcourt chaque item et on garde ceux coché
                    if (chkPrac.Checked) chosenPractitioners.Add(chkPrac.Tag.ToString());
                }
            }

            // Passed empty; nothing here ever adds to it.
            List<string> idTarifConventionnel = new List<string>();

            // Both dates are nullable; a disabled or cleared picker sends null.
            List<ChartObject> source = P7DataCenter.PodosatDataProvider.ReturnRecetteStat(Tools.CurrentLanguage, this.dtStart.SelectedDate, this.dtEnd.SelectedDate, chosenPractitioners, idTarifConventionnel);

            this.rcPyramid.ItemsSource = source;
        }

        /// <summary>
        /// Affiche le graphique des recettes pour les dates et praticiens données
        /// </summary>
        private void FillBars()
        {
            this.rcBar.DefaultView.ChartLegend.Visibility = Visibility.Collapsed;

            //Remise a zéro
            this.rcBar.SeriesMappings.Clear();

            //Definition des settings de la courbe et des libéllés
            Telerik.Windows.Controls.Charting.HorizontalBarSeriesDefinition psDefinitions = new Telerik.Windows.Controls.Charting.HorizontalBarSeriesDefinition();

            Telerik.Windows.Controls.Charting.SeriesMapping sMapping = new Telerik.Windows.Controls.Charting.SeriesMapping();

            // Uses the same source properties as the pie, mapped differently: Value also feeds the
            // bubble size and Text the X value, with LabelText as the label.
            sMapping.ItemMappings.Add(new Telerik.Windows.Controls.Charting.ItemMapping("Text", Telerik.Windows.Controls.Charting.DataPointMember.XCategory));
            sMapping.ItemMappings.Add(new Telerik.Windows.Controls.Charting.ItemMapping("Value", Telerik.Windows.Controls.Charting.DataPointMember.YValue));
            sMapping.ItemMappings.Add(new Telerik.Windows.Controls.Charting.ItemMapping("Value", Telerik.Windows.Controls.Charting.DataPointMember.BubbleSize));
            sMapping.ItemMappings.Add(new Telerik.Windows.Controls.Charting.ItemMapping("Text", Telerik.Windows.Controls.Charting.DataPointMember.XValue));
            sMapping.ItemMappings.Add(new Telerik.Windows.Controls.Charting.ItemMapping("LabelText", Telerik.Windows.Controls.Charting.DataPointMember.Label));

            this.rcBar.SeriesMappings.Add(sMapping);

            psDefinitions.ShowItemLabels = true;
            psDefinitions.ShowItemToolTips = true;

            this.rcBar.DefaultSeriesDefinition.LegendDisplayMode = Telerik.Windows.Controls.Charting.LegendDisplayMode.SeriesLabel;

            this.rcBar.DefaultSeriesDefinition = psDefinitions;

            //Gestion des axes et anim
            this.rcBar.DefaultView.ChartArea.EnableAnimations = true;
            this.rcBar.DefaultView.ChartArea.AxisY.MajorGridLinesVisibility = Visibility.Collapsed;

            this.rcBar.DefaultView.ChartArea.SmartLabelsEnabled = true;

            // Same practitioner filter as in FillPie: empty while "all" is checked, otherwise the
            // checked boxes' Tag strings.
            List<string> chosenPractitioners = new List<string>();

            //si l'utilisateur a choisit de ne pas afficher les stats sur tous les praticiens
            if (!this.chkAllPractitioners.Checked)
            {
                foreach (PodosatCheckBox chkPrac in this.spPractitioner.Children)
                {
                    //On parcourt chaque item et on garde ceux coché
                    if (chkPrac.Checked) chosenPractitioners.Add(chkPrac.Tag.ToString());
                }
            }

            List<string> idTarifConventionnel = new List<string>();

            // Drops the old binding before the query runs, so the chart holds no previous data
            // while it is rebound to the new list.
            this.rcBar.ItemsSource = null;

            List<ChartObject> source = P7DataCenter.PodosatDataProvider.ReturnRecetteStat(Tools.CurrentLanguage, this.dtStart.SelectedDate, this.dtEnd.SelectedDate, chosenPractitioners, idTarifConventionnel);

            this.rcBar.ItemsSource = source;

            // FillDatas shows the chart too, right after this call returns.
            this.rcBar.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Affiche la liste des recettes pour les dates et praticiens données
        /// </summary>
        private void FillListe()
        {
            //Le filtre des praticiens
            List<string> chosenPractitioners = new List<string>();

            //si l'utilisateur a choisit de ne pas afficher les stats sur tous les praticiens
            if (!this.chkAllPractitioners.Checked)
            {
                foreach (PodosatCheckBox chkPrac in this.spPractitioner.Children)
                {
                    //On parcourt chaque item et on garde ceux coché
                    if (chkPrac.Checked) chosenPractitioners.Add(chkPrac.Tag.ToString());
                }
            }

            List<string> idTarifConventionnel = new List<string>();

            // Uses the list query rather than the chart statistics query, with the same language,
            // dates and filters.
            List<ActeListVM> source = P7DataCenter.PodosatDataProvider.ReturnRecetteList(Tools.CurrentLanguage, this.dtStart.SelectedDate, this.dtEnd.SelectedDate, chosenPractitioners, idTarifConventionnel);

            this.grdRecettes.ItemsSource = source;

            //Somme de la liste
            decimal somme = source.Sum(ro => ro.Amount);

            // Tools.MoneyFormat is used as a composite format string with the sum as its only
            // argument.
            this.tbRecetteTotal.Text = string.Format(Tools.MoneyFormat, somme);
        }

        private void grdRecettes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
    }
}
