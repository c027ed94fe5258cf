/*
 * Builds a two-column form of labels and editors for the patient's other data, one row per Add
 * call, in call order. Each editor gets a getter and setter bound to the single record fetched at
 * construction, so it reads that record to fill itself and writes back into it when changed. Every
 * accepted change goes through UpdatePatient, which recomputes the body mass index when it can,
 * stamps the practitioner and time, and saves the whole record.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using P7DataCenter;
using PodosatControls;

namespace NorbeTro.PatientTab
{
    /// <summary>
    /// The other information of the patient at work (measures, living environment, profession, sports,
    /// status, the four miscellaneous fields, remark), stored as each field is left, like GeneralInformations.
    /// The body mass index follows the weight (kg) and height (cm). The living environment and the other
    /// information are shown only where the licence grants them (options 6 and 7, as PatientView), and the
    /// fields are read-only while another practitioner holds the consultation (as GeneralInformations).
    /// </summary>
    public class ucDivers : UserControl
    {
        /// <summary>
        /// The full record fetched once; every editor reads and writes this same instance, and it
        /// is saved whole.
        /// </summary>
        private readonly Patient patient;
        private readonly Grid grdFields = new Grid { Name = "Layoutroot", Margin = new Thickness(10) };
        private readonly bool isReadOnly;

        public ucDivers()
        {
            // Reloaded by ID because Tools.CurrentPatient is a view model holding only a few
            // display fields.
            patient = PodosatDataProvider.GetPatientByID(Tools.CurrentPatient.Pati_ID);
            // Read-only only when an appointment is open and LockedBy returns a non-empty name;
            // with no appointment the fields stay editable. It must be set before the Add calls,
            // which copy it into each editor when they create it.
            isReadOnly = Tools.CurrentAppointment != null && !string.IsNullOrEmpty(PodosatDataProvider.LockedBy(Tools.CurrentPrat.Prac_ID, "consultation", Tools.CurrentAppointment.Appo_ID, Tools.CurrentLanguage));
            // Labels take their natural width; the editors fill the remaining width.
            grdFields.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grdFields.ColumnDefinitions.Add(new ColumnDefinition());
            AddNumber("Pati_Weight", () => patient.Pati_Weight, v => patient.Pati_Weight = v);
            AddNumber("Pati_Height", () => patient.Pati_Height, v => patient.Pati_Height = v);
            AddNumber("Pati_FootSize", () => patient.Pati_FootSize, v => patient.Pati_FootSize = v);
            if (Tools.OptionAvailable(6))
            {
                AddText("Pati_FamilialCadre", () => patient.Pati_FamilialCadre, v => patient.Pati_FamilialCadre = v);
                AddText("Pati_LifeLine", () => patient.Pati_LifeLine, v => patient.Pati_LifeLine = v);
            }
            if (Tools.OptionAvailable(7))
            {
                AddOtherInformations();
            }
            Content = new ScrollViewer { Content = grdFields, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        }

        private void AddOtherInformations()
        {
            AddCaption("Pati_Profession", "Pati_Profession", () => patient.Pati_Profession, v => patient.Pati_Profession = v);
            AddCaption("Pati_Sport1", "Pati_Sport", () => patient.Pati_Sport1, v => patient.Pati_Sport1 = v);
            AddCaption("Pati_Sport2", "Pati_Sport", () => patient.Pati_Sport2, v => patient.Pati_Sport2 = v);
            AddCaption("Pati_Status", "Pati_Status", () => patient.Pati_Status, v => patient.Pati_Status = v);
            AddCaption("Pati_Reason", "Pati_Reason", () => patient.Pati_Reason, v => patient.Pati_Reason = v);
            for (int i = 1; i <= 4; i++)
            {
                var property = typeof(Patient).GetProperty("Pati_Various" + i);
                // The profile's parameter value, or the property name when the parameter is
                // missing, is passed on as the caption code that AddRow looks up.
                string label = PodosatDataProvider.GetParameterByProfil(Tools.AdminProfilID, "Divers_Text_" + i)?.Param_Value ?? property.Name;
                // property is declared inside the loop body, so each pair of lambdas keeps its own
                // property rather than the last one.
                AddText(label, () => (string)property.GetValue(patient), v => property.SetValue(patient, v));
            }
            AddText("Pati_Remark", () => patient.Pati_Remark, v => patient.Pati_Remark = v);
        }

        private void AddRow(string label, FrameworkElement field)
        {
            grdFields.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            TextBlock tbLabel = new TextBlock { Text = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "display", label), Margin = new Thickness(0, 2, 10, 2) };
            field.Margin = new Thickness(0, 2, 0, 2);
            // The row just added has index Count - 1, so the label and the field share it.
            Grid.SetRow(tbLabel, grdFields.RowDefinitions.Count - 1);
            Grid.SetRow(field, grdFields.RowDefinitions.Count - 1);
            Grid.SetColumn(field, 1);
            grdFields.Children.Add(tbLabel);
            grdFields.Children.Add(field);
        }

        private void AddText(string label, Func<string> get, Action<string> set)
        {
            TextBox txt = new TextBox { Text = get(), TextWrapping = TextWrapping.Wrap, IsReadOnly = isReadOnly };
            // Comparing with get() ?? "" keeps an empty box over a null value from saving; typing
            // and then clearing stores "", not null.
            txt.LostFocus += (s, e) => { if (txt.Text != (get() ?? "")) { set(txt.Text); UpdatePatient(); } };
            AddRow(label, txt);
        }

        private void AddNumber(string label, Func<decimal?> get, Action<decimal?> set)
        {
            TextBox txt = new TextBox { Text = get()?.ToString(CultureInfo.CurrentCulture), IsReadOnly = isReadOnly };
            txt.LostFocus += (s, e) =>
            {
                // Empty or unparsable text becomes null and so clears the value; parsing follows
                // the current culture, e.g. "72,5" reads as 72.5 under French settings.
                decimal? value = decimal.TryParse(txt.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out decimal typed) ? typed : (decimal?)null;
                if (value != get()) { set(value); UpdatePatient(); }
            };
            AddRow(label, txt);
        }

        private void AddCaption(string label, string family, Func<string> get, Action<string> set)
        {
            ComboBox cmb = new ComboBox { IsEnabled = !isReadOnly };
            // The handler is attached after filling, so the initial selection does not trigger a
            // save.
            MultiLanguageHelper.FillCombobox(cmb, family, get(), true);
            // Saves on every selection change without comparing with the old value; a
            // SelectedValue that is not a string is stored as null.
            cmb.SelectionChanged += (s, e) => { set(cmb.SelectedValue as string); UpdatePatient(); };
            AddRow(label, cmb);
        }

        private void UpdatePatient()
        {
            // Lifted comparisons are false for null, so the index is computed only when both
            // values are set and positive; otherwise Pati_IMC keeps its previous value.
            if (patient.Pati_Weight > 0 && patient.Pati_Height > 0)
            {
                decimal meters = patient.Pati_Height.Value / 100;
                // E.g. 70 kg and 175 cm: 1.75 × 1.75 = 3.0625, 70 / 3.0625 ≈ 22.857, stored as
                // "22.9" (or "22,9" under French settings); Math.Round on decimal rounds midpoints
                // to even.
                patient.Pati_IMC = Math.Round(patient.Pati_Weight.Value / (meters * meters), 1).ToString(CultureInfo.CurrentCulture);
            }
            patient.Pati_UpdatedBy = Tools.CurrentPrat.Prac_ID;
            patient.Pati_UpdatedDate = DateTime.Now;
            // Each single field change writes the whole record.
            PodosatDataProvider.SavePatient(patient, Tools.CurrentLanguage);
        }
    }
}
