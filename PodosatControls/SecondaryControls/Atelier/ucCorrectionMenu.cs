/*
 * Builds one ConsultationTab per TabName value, in the enum's declared order, tagged with its
 * TabName and captioned from the "correction-menu" captions. Clicking a tab stores its name in
 * ActiveTab and raises Activated, but changes no tab's Activated flag. Mark does the reverse from
 * code: it sets ActiveTab and flags only the named tab, without raising Activated. ClickableLevel
 * enables tabs by comparing enum values.
 */
using System.Linq;
using System.Windows.Controls;
using PodosatControls.SecondaryControls.Consultation;

namespace PodosatControls.SecondaryControls.Atelier
{
    /// <summary>
    /// The tabs of the sole designer. The first tabs (home, tools, template or forms, thermo models) can always be
    /// clicked; the others only from ClickableLevel Level2, once a template is chosen. A click raises Activated.
    /// </summary>
    public class ucCorrectionMenu : UserControl
    {
        public enum ActivityLevel { Level1, Level2 }

        public enum TabName { Accueil, Outils, Template, Formes, ModelesThermo, MatBase, Elements, Recovery, Classeur }

        public delegate void ActivatedHandler(object sender);

        public event ActivatedHandler Activated;

        private readonly StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
        private ActivityLevel clickableLevel;

        public TabName ActiveTab { get; private set; }

        public ActivityLevel ClickableLevel
        {
            get => clickableLevel;
            set
            {
                clickableLevel = value;
                foreach (ConsultationTab tab in panel.Children.OfType<ConsultationTab>())
                    tab.IsEnabled = (TabName)tab.Tag <= TabName.ModelesThermo || value == ActivityLevel.Level2;
            }
        }

        public ucCorrectionMenu()
        {
            foreach (TabName name in System.Enum.GetValues(typeof(TabName)))
            {
                ConsultationTab tab = new ConsultationTab { Tag = name, Content = MultiLanguageHelper.GetCaption(Tools.CaptionList, "correction-menu", name.ToString()) };
                tab.Clicked += sender =>
                {
                    ActiveTab = (TabName)((ConsultationTab)sender).Tag;
                    Activated?.Invoke(this);
                };
                panel.Children.Add(tab);
            }
            Content = panel;
            // Must come after the tabs are added. The setter is what disables the later tabs, and
            // assigning the field alone would leave them all enabled.
            ClickableLevel = ActivityLevel.Level1;
        }

        private void Mark(TabName name)
        {
            // The two public Activate methods end here and raise no Activated event.
            ActiveTab = name;
            foreach (ConsultationTab tab in panel.Children.OfType<ConsultationTab>())
                tab.Activated = (TabName)tab.Tag == name;
        }

        public void ActivateTemplateMenuItem() => Mark(TabName.Template);

        public void ActivateFormeMenuItem() => Mark(TabName.Formes);
    }
}
