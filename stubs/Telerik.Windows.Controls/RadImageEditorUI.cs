// Stand-in for Telerik's RadImageEditorUI: the image editor with its tools sections beside it.
using System.Collections.ObjectModel;
using System.Windows.Controls;
using Telerik.Windows.Media.Imaging;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Shows no toolbar of its own, unlike Telerik's, only the sections beside the editor.
    /// </summary>
    public class RadImageEditorUI : ContentControl
    {
        public RadImageEditorUI()
        {
            DockPanel panel = new DockPanel();
            ItemsControl sections = new ItemsControl { ItemsSource = ImageToolsSections };
            DockPanel.SetDock(sections, Dock.Left);
            panel.Children.Add(sections);
            panel.Children.Add(ImageEditor);
            Content = panel;
        }

        public RadImageEditor ImageEditor { get; } = new RadImageEditor();

        public ObservableCollection<ImageToolsSection> ImageToolsSections { get; } = new ObservableCollection<ImageToolsSection>();

        public RadBitmap Image
        {
            get { return ImageEditor.Image; }
            set { ImageEditor.Image = value; }
        }
    }
}
