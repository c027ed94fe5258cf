/*
 * Builds one editable row of the patient's medical team in code: a referring-doctor box, a role
 * combo, a prescriber combo, and save and remove buttons, laid out left to right. The constructor
 * fills both combos from the data provider and preselects the values it is given. Both buttons
 * call Locked first, so a non-empty LockedBy shows a message and stops the action. Handlers of
 * AddPrescriberButtonClicked can read CurrentPrescriber and MainDoctor to store the row.
 */
using System.Windows;
using System.Windows.Controls;
using P7DataCenter;
using PodosatLogManager;

namespace PodosatControls.SecondaryControls.Prescriber
{
    /// <summary>
    /// A member of the patient's medical team: the prescriber, his role (family "Prescriber_Type") and
    /// whether he is the referring doctor. Save raises AddPrescriberButtonClicked; Remove takes the row off
    /// its panel and raises RemovePrescriberButtonClicked. Neither is done while LockedBy is set.
    /// </summary>
    public class AddPrescriber : UserControl
    {
        public delegate void AddPrescriberButtonClickedEventHandler(object sender);
        public delegate void RemovePrescriberButtonClickedEventHandler(object sender);

        public event AddPrescriberButtonClickedEventHandler AddPrescriberButtonClicked;
        public event RemovePrescriberButtonClickedEventHandler RemovePrescriberButtonClicked;

        /// <summary>
        /// Items are shown by Pres_FullName and matched on Pres_ID through SelectedValue, which
        /// lets the constructor preselect a prescriber by its ID.
        /// </summary>
        private readonly ComboBox cmbPrescriber = new ComboBox { Name = "cmbPrescriber", MinWidth = 180, DisplayMemberPath = "Pres_FullName", SelectedValuePath = "Pres_ID" };
        private readonly ComboBox cmbType = new ComboBox { Name = "cmbType", MinWidth = 120 };
        private readonly CheckBox chkMainDoctor = new CheckBox { Name = "chkMainDoctor", VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(5, 0, 5, 0) };

        public string LockedBy { get; set; }

        /// <summary>Whether the row is a new member, not yet saved.</summary>
        public bool NewRelation { get; private set; }

        public bool MainDoctor => chkMainDoctor.IsChecked == true;

        /// <summary>The prescriber chosen with his role; null where none is chosen.</summary>
        public VPrescriber CurrentPrescriber
        {
            get
            {
                // The pattern match gives null both when nothing is selected and when the selected
                // item is not a prescriber; TypeCode can still be null when no role is chosen.
                if (!(cmbPrescriber.SelectedItem is P7DataCenter.Prescriber chosen)) return null;
                return new VPrescriber { Pres_ID = chosen.Pres_ID, Pres_FullName = chosen.Pres_FullName, TypeCode = cmbType.SelectedValue as string };
            }
        }

        public AddPrescriber(string prescriberID, string typeCode, bool mainDoctor)
        {
            // A null ID marks a row that has not been saved yet. Save sets this to false, so it
            // stays true only until the first save.
            NewRelation = prescriberID == null;
            cmbPrescriber.ItemsSource = PodosatDataProvider.GetAllPrescribers();
            // An ID that is not in the list leaves the combo with no selection, and
            // CurrentPrescriber is then null.
            cmbPrescriber.SelectedValue = prescriberID;
            MultiLanguageHelper.FillCombobox(cmbType, "Prescriber_Type", typeCode, true);
            chkMainDoctor.IsChecked = mainDoctor;
            Button btnSave = new Button { Name = "btnSave", Content = "✔" };
            Button btnRemove = new Button { Name = "btnRemove", Content = "✕", Margin = new Thickness(5, 0, 0, 0) };
            btnSave.Click += (s, e) =>
            {
                if (Locked()) return;
                // NewRelation is cleared before the event is raised, so handlers already see the
                // row as saved.
                NewRelation = false;
                AddPrescriberButtonClicked?.Invoke(this);
            };
            btnRemove.Click += (s, e) =>
            {
                if (Locked()) return;
                (Parent as Panel)?.Children.Remove(this);
                RemovePrescriberButtonClicked?.Invoke(this);
            };
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(5, 2, 5, 2) };
            panel.Children.Add(chkMainDoctor);
            panel.Children.Add(cmbType);
            panel.Children.Add(cmbPrescriber);
            panel.Children.Add(btnSave);
            panel.Children.Add(btnRemove);
            Content = panel;
        }

        /// <summary>
        /// Returns true when the row is locked, after showing LockedBy as the message text. A null
        /// or empty LockedBy lets the action through.
        /// </summary>
        private bool Locked()
        {
            if (string.IsNullOrEmpty(LockedBy)) return false;
            LogManager.TorravexMessageBox(LockedBy, Tools.ProductName, false);
            return true;
        }
    }
}
