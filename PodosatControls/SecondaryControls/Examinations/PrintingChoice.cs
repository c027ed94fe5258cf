/*
 * Shows two stacked buttons on a white panel. Their captions come from the "labels" captions in
 * the current language, with French defaults when the provider returns null. Each click only
 * raises its event with this control as sender.
 */
using System.Windows;
using System.Windows.Controls;
using P7DataCenter;

namespace PodosatControls.SecondaryControls.Examinations
{
    /// <summary>The choice offered by an examination's print icon: print now (PrintClicked) or add to the printing queue (AddToQueueClicked).</summary>
    public class PrintingChoice : UserControl
    {
        public delegate void PrintClickedEventHandler(object sender);
        public delegate void AddToQueueClickedEventHandler(object sender);

        public event PrintClickedEventHandler PrintClicked;
        public event AddToQueueClickedEventHandler AddToQueueClicked;

        public PrintingChoice()
        {
            Button btnPrint = new Button { Content = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "labels", "print") ?? "Imprimer", Margin = new Thickness(2), Padding = new Thickness(8, 4, 8, 4) };
            Button btnQueue = new Button { Content = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "labels", "add-to-queue") ?? "File d'impression", Margin = new Thickness(2), Padding = new Thickness(8, 4, 8, 4) };
            // Listeners get this control rather than the clicked button as sender.
            btnPrint.Click += (s, e) => PrintClicked?.Invoke(this);
            btnQueue.Click += (s, e) => AddToQueueClicked?.Invoke(this);
            StackPanel panel = new StackPanel { Background = System.Windows.Media.Brushes.White };
            panel.Children.Add(btnPrint);
            panel.Children.Add(btnQueue);
            Content = panel;
        }
    }
}
