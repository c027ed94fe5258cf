/*
 * Shows a title and a message, both looked up by code in the "messages" family for the current
 * language, above a progress bar. MaxValue and Value pass straight through to the bar's Maximum
 * and Value, and nothing in the control moves Value itself.
 */
using System.Windows;
using System.Windows.Controls;
using P7DataCenter;

namespace PodosatControls
{
    /// <summary>A wait message (captions of family "messages": a title and a text) over a progress bar of MaxValue steps.</summary>
    public class PodosatWaitBox : UserControl
    {
        private readonly ProgressBar progress = new ProgressBar { Height = 16, Margin = new Thickness(0, 10, 0, 0) };

        public PodosatWaitBox(string titleCode, string messageCode)
        {
            StackPanel panel = new StackPanel { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, MinWidth = 300 };
            panel.Children.Add(new TextBlock { Text = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", titleCode), FontSize = 18 });
            panel.Children.Add(new TextBlock { Text = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", messageCode) });
            panel.Children.Add(progress);
            Content = panel;
        }

        /// <summary>
        /// The ProgressBar keeps Value between its Minimum and Maximum, and Maximum is 100 until
        /// set.
        /// </summary>
        public double MaxValue { get => progress.Maximum; set => progress.Maximum = value; }

        public double Value { get => progress.Value; set => progress.Value = value; }
    }
}
