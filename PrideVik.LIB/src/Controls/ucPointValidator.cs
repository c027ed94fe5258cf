/*
 * Shows a left and a right 3D point as two colored borders beside a label, with orange for a
 * modified point and green for a validated one. Clicking a border marks that point validated and
 * tells the parent ucIntegration which side changed. Hovering the label passes both border colors
 * to the parent so it can show the related points. RefreshPoints repaints the borders from the
 * points' current status and can be called again after a status changes elsewhere.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using PrideVik.LIB.Classes;

namespace PrideVik.LIB.Controls
{
    /// <summary>
    /// Logique d'interaction pour ucPointValidator.xaml
    /// </summary>
    public partial class ucPointValidator : UserControl
    {
        /// <summary>
        /// Either point may be null. Loaded then hides that side's grid, and RefreshPoints skips
        /// it.
        /// </summary>
        public CustomPoint3D LeftPoint { get; set; }
        public CustomPoint3D RightPoint { get; set; }
        public string PropertyName { get; set; }
        public ucIntegration ParentPage { get; set; }
        /// <summary>
        /// The ref parameters are only read, so the properties hold the same point objects the
        /// caller passed in, and a status set here is visible through the caller's references.
        /// </summary>
        public ucPointValidator(ref CustomPoint3D _leftPoint, ref CustomPoint3D _rightPoint, string label, string _propertyName, ucIntegration ucIntegration)
        {
            InitializeComponent();
            LeftPoint = _leftPoint;
            RightPoint = _rightPoint;
            lblPropertyName.Text = label;
            PropertyName = _propertyName;
            ParentPage = ucIntegration;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Hidden rather than Collapsed keeps the empty side's layout space.
            if (LeftPoint == null) grdLeft.Visibility = Visibility.Hidden;
            if (RightPoint == null) grdRight.Visibility = Visibility.Hidden;
            RefreshPoints();
        }

        /// <summary>
        /// A point whose status is neither Modified nor Validated leaves its border's background as
        /// it was, because nothing resets it to a default color.
        /// </summary>
        public void RefreshPoints()
        {
            if (LeftPoint != null)
            {
                if (LeftPoint.Status == CustomPoint3D.StatusEnum.Modified)
                {
                    brdLeft.Background = new SolidColorBrush(Colors.DarkOrange);
                }
                else if (LeftPoint.Status == CustomPoint3D.StatusEnum.Validated)
                {
                    brdLeft.Background = new SolidColorBrush(Colors.Green);
                }
            }
            if (RightPoint != null)
            {
                if (RightPoint.Status == CustomPoint3D.StatusEnum.Modified)
                {
                    brdRight.Background = new SolidColorBrush(Colors.DarkOrange);
                }
                if (RightPoint.Status == CustomPoint3D.StatusEnum.Validated)
                {
                    brdRight.Background = new SolidColorBrush(Colors.Green);
                }
            }

        }
        /// <summary>
        /// The border turns green at once rather than waiting for RefreshPoints. The first argument
        /// true identifies the left side to the parent, and the right handler passes false.
        /// </summary>
        private void brdLeft_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            LeftPoint.Status = CustomPoint3D.StatusEnum.Validated;
            brdLeft.Background = new SolidColorBrush(Colors.Green);
            ParentPage.ChangePointColor(true, PropertyName);
        }

        private void brdRight_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            RightPoint.Status = CustomPoint3D.StatusEnum.Validated;
            brdRight.Background = new SolidColorBrush(Colors.Green);
            ParentPage.ChangePointColor(false, PropertyName);
        }

        /// <summary>
        /// ShowRelatedPoint takes System.Drawing colors, so each WPF brush color is rebuilt from
        /// its RGB parts. The three-argument FromArgb makes the result fully opaque, so a
        /// DarkOrange border gives (255, 255, 140, 0).
        /// </summary>
        private void lblPropertyName_MouseEnter(object sender, MouseEventArgs e)
        {
            SolidColorBrush scbLeft = brdLeft.Background as SolidColorBrush;
            System.Drawing.Color colorLeft = System.Drawing.Color.FromArgb(scbLeft.Color.R, scbLeft.Color.G, scbLeft.Color.B);
            SolidColorBrush scbRight = brdRight.Background as SolidColorBrush;
            System.Drawing.Color colorRight = System.Drawing.Color.FromArgb(scbRight.Color.R, scbRight.Color.G, scbRight.Color.B);
            ParentPage.ShowRelatedPoint(PropertyName, true, colorLeft, colorRight);
        }

        /// <summary>
        /// This is the same color conversion as on mouse enter, but it passes false to signal that
        /// the pointer has left the label.
        /// </summary>
        private void lblPropertyName_MouseLeave(object sender, MouseEventArgs e)
        {
            SolidColorBrush scbLeft = brdLeft.Background as SolidColorBrush;
            System.Drawing.Color colorLeft = System.Drawing.Color.FromArgb(scbLeft.Color.R, scbLeft.Color.G, scbLeft.Color.B);
            SolidColorBrush scbRight = brdRight.Background as SolidColorBrush;
            System.Drawing.Color colorRight = System.Drawing.Color.FromArgb(scbRight.Color.R, scbRight.Color.G, scbRight.Color.B);
            ParentPage.ShowRelatedPoint(PropertyName, false, colorLeft, colorRight);
        }
    }
}
