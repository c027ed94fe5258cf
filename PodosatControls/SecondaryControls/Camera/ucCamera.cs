using System.Windows;
using System.Windows.Controls;
using P7DataCenter;

namespace PodosatControls.SecondaryControls.Camera
{
    /// <summary>
    /// Stand-in for the camera screen: the camera device is not driven here, so the screen only says so and never
    /// takes a picture; ImageSaved (the picture's path and the description) is raised by the device's capture.
    /// </summary>
    public class ucCamera : UserControl
    {
        public delegate void ImageSavedEventHandler(string imagePath, string description);

        public event ImageSavedEventHandler ImageSaved;

        public string Description { get; private set; }

        public string DescriptionText { get => Description; set => Description = value; }

        public ucCamera(string description)
        {
            Description = description;
            Content = new TextBlock
            {
                Text = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "no-camera") ?? "Aucune caméra",
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
        }
    }
}
