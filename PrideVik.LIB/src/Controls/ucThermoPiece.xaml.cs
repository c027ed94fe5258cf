/*
 * Shows one thermo piece as a selectable tile built from an image file path, and derives sibling
 * STL file paths from that path. The constructor stores the path and takes the file name without
 * extension as FormName, and the text before its first hyphen as FileRootName. LeftStlPath and
 * RightStlPath append "-L.stl" or "-R.stl" to that root in the image's folder. On load the image
 * and label are filled and PieceForm is parsed from the name. Clicking the select button raises
 * ImageValidated with the control as sender.
 */
using PrideVik.LIB.Classes;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Input;

namespace PrideVik.LIB.Controls
{
    /// <summary>
    /// Logique d'interaction pour ucThermoPiece.xaml
    /// </summary>
    public partial class ucThermoPiece : UserControl
    {
        public string ImagePath { get; set; }

        public bool? Left { get; set; } = null;

        public event EventHandler ImageValidated;
        public string FormName { get; set; }

        public ucThermoPiece(string _imagePath)
        {
            this.InitializeComponent();

            ImagePath = _imagePath;

            FormName = Path.GetFileNameWithoutExtension(ImagePath);
            // Split returns the whole name when there is no hyphen, so "ABC-L_01" gives root "ABC"
            // and "ABC" stays "ABC".
            FileRootName = FormName.Split('-')[0];
        }

        public string LeftStlPath
        {
            get
            {
                return Path.GetDirectoryName(ImagePath) + "\\" + FileRootName + "-L.stl";
            }
        }

        public string RightStlPath
        {
            get
            {
                return Path.GetDirectoryName(ImagePath) + "\\" + FileRootName + "-R.stl";
            }
        }

        public string FileRootName { get; set; }

        public string PieceForm { get; set; }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                imgPiece.Source = new BitmapImage(new Uri(ImagePath, UriKind.Absolute));
                lblName.Content = Path.GetFileNameWithoutExtension(ImagePath).Split('-')[0];

                var s = Path.GetFileNameWithoutExtension(ImagePath);

                // For "ABC-L_01" this takes "ABC-L", then "L"; a name without a hyphen throws
                // IndexOutOfRangeException, which the catch below reports.
                PieceForm = s.Split('_')[0].Split('-')[1];
            }
            catch (Exception ex)
            {
                UserMethods.ParseError(ex, nameof(ucThermoPiece)+"Loaded", true);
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
            ImageValidated?.Invoke(this, EventArgs.Empty);
        }
    }
}
