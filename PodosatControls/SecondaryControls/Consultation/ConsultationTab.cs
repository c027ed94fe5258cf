using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PodosatControls.SecondaryControls.Consultation
{
    /// <summary>
    /// A tab of a tab strip: its label (content) on a band that shows whether it is Activated.
    /// A click activates it, deactivates the other tabs of the same panel and raises Clicked.
    /// </summary>
    public class ConsultationTab : PodosatStateButton
    {
        /// <summary>Click, under the name that the tab strips use.</summary>
        public event ClickHandler Clicked { add => Click += value; remove => Click -= value; }

        public static readonly DependencyProperty ActivatedProperty = DependencyProperty.Register("Activated", typeof(bool), typeof(ConsultationTab), new PropertyMetadata(false, (d, e) => ((ConsultationTab)d).ShowState()));

        public bool Activated { get => (bool)GetValue(ActivatedProperty); set => SetValue(ActivatedProperty, value); }

        public ConsultationTab() : base(ActivatedProperty, grouped: true, uidIsLabel: false)
        {
            Padding = new Thickness(10, 4, 10, 4);
            Cursor = Cursors.Hand;
            FrameworkElementFactory band = new FrameworkElementFactory(typeof(Border));
            band.SetValue(Border.BorderThicknessProperty, new Thickness(0, 0, 0, 3));
            band.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
            band.SetValue(Border.PaddingProperty, new TemplateBindingExtension(PaddingProperty));
            band.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            Template = new ControlTemplate(typeof(ConsultationTab)) { VisualTree = band };
            ShowState();
        }

        private void ShowState()
        {
            BorderBrush = Activated ? Tools.BorderActiveBrush : Brushes.Transparent;
        }
    }
}
