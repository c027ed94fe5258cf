using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using P7DataCenter;

namespace PodosatControls.SecondaryControls.ZalsatiaReportControls
{
    /// <summary>
    /// The fields that a report's text may hold, from the captions of family "report-fields" (code
    /// "Entity.Property", e.g. "Patient.Pati_LastName"): first the entities (sub-modules), then the fields of the
    /// one chosen. Choosing a field raises FieldSelected with its code.
    /// </summary>
    public class ReportFieldList : ContentControl
    {
        public const string FieldFamily = "report-fields";

        public delegate void FieldSelectedHandler(string fieldCode);

        public event FieldSelectedHandler FieldSelected;

        private readonly StackPanel items = new StackPanel();

        public ReportFieldList()
        {
            Content = new ScrollViewer { Content = items, VerticalScrollBarVisibility = ScrollBarVisibility.Auto, MaxHeight = 400 };
            LoadSubModuls();
        }

        /// <summary>Shows the entities that have fields.</summary>
        public void LoadSubModuls()
        {
            items.Children.Clear();
            List<CustomCaption> fields = PodosatDataProvider.GetCaptionsByFamily(FieldFamily).Where(ro => ro.Capt_Code != null && ro.Capt_Code.Contains(".")).ToList();
            foreach (IGrouping<string, CustomCaption> subModul in fields.GroupBy(ro => ro.Capt_Code.Substring(0, ro.Capt_Code.IndexOf('.'))))
            {
                Button button = new Button { Content = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, FieldFamily, subModul.Key) + "  >", HorizontalContentAlignment = HorizontalAlignment.Left };
                List<CustomCaption> subFields = subModul.ToList();
                button.Click += (s, e) => LoadFields(subFields);
                items.Children.Add(button);
            }
        }

        private void LoadFields(List<CustomCaption> fields)
        {
            items.Children.Clear();
            Button back = new Button { Content = "<", HorizontalAlignment = HorizontalAlignment.Left };
            back.Click += (s, e) => LoadSubModuls();
            items.Children.Add(back);
            foreach (CustomCaption field in fields)
            {
                Button button = new Button { Content = MultiLanguageHelper.GetCaptionCurrentDisplay(field, Tools.CurrentLanguage), HorizontalContentAlignment = HorizontalAlignment.Left };
                button.Click += (s, e) => FieldSelected?.Invoke(field.Capt_Code);
                items.Children.Add(button);
            }
        }
    }
}
