// Stand-in for the Sigma scanner's viewer: the device is not driven here, so the control only says so.
using System.Windows;
using System.Windows.Controls;

namespace PodosatSigmaViewer
{
    public class SigmaViewer : UserControl
    {
        public SigmaViewer()
        {
            Content = new TextBlock { Text = "Sigma", HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
        }
    }
}
