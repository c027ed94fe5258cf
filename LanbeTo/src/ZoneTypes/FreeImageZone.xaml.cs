/*
 * A user control whose zone shows a chooser, a legend panel or a rich text box holding an image
 * picked from disk. Its mode is kept only in the visibility of grdLegendToConfigure,
 * grdRichTextBox and imgBack: the button handlers reveal panels, the back image hides them all,
 * and IsFreeZone reads the legend's visibility. DocumentContent moves the rich text box content in
 * and out as HTML through one shared provider.
 */
using LanbeTo.Classes;
using Microsoft.Win32;
using P7DataCenter.Models;
using PodosatControls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Telerik.Windows.Documents;
using Telerik.Windows.Documents.FormatProviders.Html;
using Telerik.Windows.Documents.Model;

namespace LanbeTo.ZoneTypes
{
    /// <summary>
    /// Interaction logic for FreeImageZone.xaml
    /// </summary>
    public partial class FreeImageZone : UserControl
    {
        /// <summary>
        /// Only true has an effect: it shows the legend and hides the rich text box, while false
        /// changes nothing, so the getter may still return true.
        /// </summary>
        public bool IsFreeZone
        {
            get
            {
                return grdLegendToConfigure.Visibility == Visibility.Visible;
            }
            set
            {
                if (value)
                {
                    grdLegendToConfigure.Visibility = Visibility.Visible;
                    grdRichTextBox.Visibility = Visibility.Hidden;
                }
            }
        }

        public string ActiveContentType { get; set; }
        HtmlFormatProvider provider = new HtmlFormatProvider();
        public string DocumentContent
        {
            get
            {
                return provider.Export(radRichTextBox.Document);
            }
            // Any value, empty included, replaces the document, but only a non-empty one reveals
            // the rich text panel and the back image.
            set
            {
                radRichTextBox.Document = provider.Import(value);
                if (!String.IsNullOrEmpty(value))
                {
                    grdRichTextBox.Visibility = Visibility.Visible;
                    imgBack.Visibility = Visibility.Visible;
                }
            }
        }

        public FreeImageZone()
        {
            InitializeComponent();
            PrintingTools.LoadDictionary(radRichTextBox);
        }

        private void imgBack_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Returns the chooser state by clearing the content type and hiding every panel and
            // the back image; the document itself is kept.
            ActiveContentType = string.Empty;
            grdLegendToConfigure.Visibility = Visibility.Hidden;
            grdPatientFolder.Visibility = Visibility.Hidden;
            grdRichTextBox.Visibility = Visibility.Hidden;
            imgBack.Visibility = Visibility.Hidden;
        }

        private void btnFreeZone_Click(object sender, RoutedEventArgs e)
        {
            grdLegendToConfigure.Visibility = Visibility.Visible;
            ActiveContentType = "free-image-zone";
            imgBack.Visibility = Visibility.Visible;
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog();
            dialog.Filter = "Images|*.jpg;*.png;*.jpeg;*.bmp";
            dialog.Multiselect = false;
            if (dialog.ShowDialog() == true)
            {
                var imageStream = dialog.OpenFile();
                var extension = System.IO.Path.GetExtension(dialog.FileName);
                radRichTextBox.InsertImage(imageStream, extension);
                // The last ImageInline in document order is taken as the one just inserted.
                var imageInlines = radRichTextBox.Document.EnumerateChildrenOfType<ImageInline>().ToList();
                if (imageInlines.Count > 0)
                {
                    ImageInline insertedImage = imageInlines[imageInlines.Count - 1];
                    // A wider image is scaled to the control's width at its own aspect ratio: a
                    // 1200 by 800 image in a 600-wide control gives ratio 1.5 and a size of 600 by
                    // 400. A narrower image keeps its size.
                    if (insertedImage != null && insertedImage.Width > ActualWidth)
                    {
                        var ratio = insertedImage.Width / insertedImage.Height;
                        radRichTextBox.ChangeImageSize(insertedImage, new Size(ActualWidth, ActualWidth / ratio));
                    }
                }
                grdRichTextBox.Visibility = Visibility.Visible;
                imgBack.Visibility = Visibility.Visible;
                grdLegendToConfigure.Visibility = Visibility.Hidden;
            }
        }
    }
}
