using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PodosatControls.SecondaryControls.Statistics
{
    /// <summary>
    /// A button of a statistics menu: its label (content) on a band that shows whether it is On.
    /// A click turns it On, turns the other menu buttons of the same panel off and raises Click.
    /// </summary>
    public class StatisticsMenuButton : PodosatStateButton
    {
        public static readonly DependencyProperty OnProperty = DependencyProperty.Register("On", typeof(bool), typeof(StatisticsMenuButton), new PropertyMetadata(false, (d, e) => ((StatisticsMenuButton)d).ShowState()));

        public bool On { get => (bool)GetValue(OnProperty); set => SetValue(OnProperty, value); }

        public StatisticsMenuButton() : base(OnProperty, grouped: true, uidIsLabel: false)
        {
            Padding = new Thickness(8, 4, 8, 4);
            Cursor = Cursors.Hand;
            FrameworkElementFactory band = new FrameworkElementFactory(typeof(Border));
            band.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            band.SetValue(Border.PaddingProperty, new TemplateBindingExtension(PaddingProperty));
            band.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            Template = new ControlTemplate(typeof(StatisticsMenuButton)) { VisualTree = band };
            ShowState();
        }

        private void ShowState()
        {
            Background = On ? Tools.BorderActiveBrush : Brushes.Transparent;
        }
    }
}
