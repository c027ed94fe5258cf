/*
 * Lists each hollowing returned by the web service's GetHollowings as a row: its type's caption
 * from "hollowing-types" in the current language, followed by a + button. The service is called
 * once, in the constructor, so the list is fixed for the life of the control. A + click raises
 * PlusClicked with that row's ID and type, and the handler decides what to add.
 */
using System.Windows;
using System.Windows.Controls;

namespace PodosatControls.SecondaryControls.Atelier
{
    /// <summary>The hollowings that the workshop makes (from its web service), each with a + that raises PlusClicked.</summary>
    public class ucPossibleHollowings : UserControl
    {
        public delegate void PlusClickedEventHandler(int hollowingID, string hollowingType);

        public event PlusClickedEventHandler PlusClicked;

        public ucPossibleHollowings()
        {
            StackPanel panel = new StackPanel();
            foreach (Podosat7WebService.HollowingVM hollowing in Tools.GenerateServiceReference().GetHollowings())
            {
                Button btnPlus = new Button { Content = "+", Width = 24, Margin = new Thickness(5, 0, 0, 0) };
                // Captures the foreach variable. In C# each iteration has its own copy, so each
                // button reports its own hollowing.
                btnPlus.Click += (s, e) => PlusClicked?.Invoke(hollowing.ID, hollowing.Type);
                StackPanel line = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 2, 0, 2) };
                line.Children.Add(new TextBlock { Text = P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "hollowing-types", hollowing.Type), Width = 200 });
                line.Children.Add(btnPlus);
                panel.Children.Add(line);
            }
            Content = panel;
        }
    }
}
