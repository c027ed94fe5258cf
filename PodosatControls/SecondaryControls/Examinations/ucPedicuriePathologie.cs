using System.Windows;
using System.Windows.Controls;
using P7DataCenter;

namespace PodosatControls.SecondaryControls.Examinations
{
    /// <summary>
    /// A pathology of the pedicure examination that the practitioner drags onto the diagram: its caption (labels,
    /// "lbl_" + Tag) beside a band of its colour (BorderBrush).
    /// </summary>
    public class ucPedicuriePathologie : UserControl
    {
        public ucPedicuriePathologie()
        {
            BorderThickness = new Thickness(6, 0, 0, 0);
            Padding = new Thickness(8, 4, 8, 4);
            Margin = new Thickness(0, 2, 0, 2);
        }

        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
            if (Tag != null) Content = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "labels", "lbl_" + Tag) ?? Tag.ToString();
        }
    }
}
