using System.Collections.ObjectModel;

namespace PelbeTix.Model
{
    /// <summary>A tool of the image editor, shown in its tools section while selected.</summary>
    public class ImageToolViewModel
    {
        public ImageToolViewModel(string item)
        {
            Item = item;
        }

        /// <summary>What the tools section shows for the tool.</summary>
        public object Item { get; set; }

        public bool IsSelected { get; set; } = true;

        /// <summary>The editor's tools, all selected.</summary>
        public static ObservableCollection<ImageToolViewModel> GetAllTools()
        {
            return new ObservableCollection<ImageToolViewModel>
            {
                new ImageToolViewModel("Rotate"),
                new ImageToolViewModel("Flip"),
                new ImageToolViewModel("Crop"),
                new ImageToolViewModel("Resize"),
            };
        }
    }
}
