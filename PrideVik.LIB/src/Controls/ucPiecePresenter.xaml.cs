using PrideVik.LIB.Classes;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using PrideVik;
using PodosatLogManager;

namespace PrideVik.LIB.Controls
{
    /// <summary>
    /// Interaction logic for ucPiecePresenter.xaml
    /// </summary>
    public partial class ucPiecePresenter : UserControl
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="_imagePath"></param>
        /// <param name="_left"></param>
        public ucPiecePresenter(string _imagePath, bool? _left, int templateID)
        {
            InitializeComponent();
            this.ImagePath = _imagePath;
            this.Left = _left;
            // The file name is expected as "prefix-form_label": FormName is the text between the
            // first '-' and the first '_'. A name without '-' throws here in the constructor,
            // outside any catch.
            this.FormName = Path.GetFileNameWithoutExtension(this.ImagePath).Split('_')[0].Split('-')[1];
            TemplateID = templateID;
        }

        /// <summary>
        /// Path of the image displayed
        /// </summary>
        public string ImagePath { get; set; }

        /// <summary>
        /// Boolean value : True if it is a left piece, else False.
        /// </summary>
        public bool? Left { get; set; }

        /// <summary>
        /// Name of the image displayed
        /// </summary>
        public string FormName { get; set; }

        /// <summary>
        /// Event ImageValidated.
        /// </summary>
        public event EventHandler ImageValidated;

        /// <summary>
        /// Left stl path
        /// </summary>
        public string LeftStlPath
        {
            get
            {
                // The left STL uses the "G-" prefix and sits in the image's folder.
                return Path.GetDirectoryName(ImagePath) + "\\G-" + FormName + ".stl";
            }
        }

        /// <summary>
        /// Right stl path
        /// </summary>
        public string RightStlPath
        {
            get
            {
                // The right STL uses the "D-" prefix and sits in the same folder.
                return Path.GetDirectoryName(ImagePath) + "\\D-" + FormName + ".stl";
            }
        }

        /// <summary>
        /// Template id from the web service
        /// </summary>
        public int TemplateID { get; set; }

        /// <summary>
        /// Template form taken from the image file name
        /// </summary>
        public string TemplateForm { get; set; }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                imgPiece.Source = new BitmapImage(new Uri(ImagePath, UriKind.Absolute));

                // The label is the part after the first underscore, or the whole file name if
                // there is none.
                if (Path.GetFileNameWithoutExtension(ImagePath).Contains("_"))
                {
                    lblName.Content = Path.GetFileNameWithoutExtension(ImagePath).Split('_')[1];
                }
                else
                {
                    lblName.Content = Path.GetFileNameWithoutExtension(ImagePath);
                }

                string TemplateFile = Path.GetFileNameWithoutExtension(ImagePath);
                // This uses the same parsing as FormName, so TemplateForm is only set once the
                // control has loaded.
                TemplateForm = TemplateFile.Split('_')[0].Split('-')[1];
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so a bad image leaves the control empty but
                // still in the layout.
                UserMethods.ParseError(ex, "ImagePresenterLoaded", true);
            }
        }

        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as Border).Margin = new Thickness(2);
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as Border).Margin = new Thickness(0);
        }

        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            if (ImageValidated != null)
            {
                ImageValidated(this, EventArgs.Empty);
            }
        }
    } //cls
} //ns
