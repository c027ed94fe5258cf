/*
 * Gives sliders for width, length, thickness, foot width and rotation of a selected correction
 * shape, and raises one event per slider when the user moves it. The events carry only the sender,
 * so listeners read the current value back through the matching Value property. Setting a value
 * from code detaches the slider's handler first, so programmatic updates raise no event. Assigning
 * SelectedShape raises PropertyChanged and shows or hides the thickness and foot-width rows
 * according to the shape's Code.
 */
using System.Windows;
using System.Windows.Controls;
using static PrideVik.LIB.Controls.ucSizeManipulation;
using System.ComponentModel;
using PrideVik.LIB.Classes;

namespace PrideVik.LIB.Controls
{
    /// <summary>
    /// Logique d'interaction pour ucSizeManipulation.xaml
    /// </summary>
    public partial class ucSizeManipulation : UserControl ,INotifyPropertyChanged
    {
        /// <summary>
        /// The setter notifies only when the new value differs under !=, so assigning the same
        /// shape again does not rerun the visibility rules in NotifyPropertyChanged.
        /// </summary>
        private Classes.Correction _selectedShape;
        public Classes.Correction SelectedShape
        {
            get { return _selectedShape; }
            set
            {
                if (value != _selectedShape)
                {
                    _selectedShape = value;
                    NotifyPropertyChanged("SelectedShape");
                }
            }
        }
        /// <summary>
        /// Each of these is raised only by a user-driven slider change, never by the Value setters.
        /// </summary>
        public event WidthChangedEventHandler WidthChanged;
        public event LengthChangedEventHandler LengthChanged;
        public event ThicknessChangedEventHandler ThicknessChanged;
        public event FootWidthChangedEventHandler FootWidthChanged;
        public event OrientationChangedEventHandler OrientationChanged;
        public event PropertyChangedEventHandler PropertyChanged;
        public delegate void WidthChangedEventHandler(object sender);
        public delegate void LengthChangedEventHandler(object sender);
        public delegate void ThicknessChangedEventHandler(object sender);
        public delegate void FootWidthChangedEventHandler(object sender);
        public delegate void OrientationChangedEventHandler(object sender);
        /// <summary>
        /// The handler is detached around the assignment so WidthChanged does not fire for a value
        /// pushed in from code. LengthValue, ThicknessValue and FootWidthValue follow the same
        /// pattern.
        /// </summary>
        public double WidthValue 
        { 
            get 
            { 
                return sldWidth.Value;
            }
            set
            {
                sldWidth.ValueChanged -= sldWidth_ValueChanged;
                sldWidth.Value = value;
                sldWidth.ValueChanged += sldWidth_ValueChanged;
            }
        }

        public double LengthValue
        {
            get
            {
                return sldLength.Value;
            }
            set
            {
                sldLength.ValueChanged -= sldLength_ValueChanged;
                sldLength.Value = value;
                sldLength.ValueChanged += sldLength_ValueChanged;
            }
        }
        public double ThicknessValue
        {
            get
            {
                return sldThickness.Value;
            }
            set
            {
                sldThickness.ValueChanged -= sldThickness_ValueChanged;
                sldThickness.Value = value;
                sldThickness.ValueChanged += sldThickness_ValueChanged;
            }
        }
        public double FootWidthValue
        {
            get
            {
                return sldWidthFoot.Value;
            }
            set
            {
                sldWidthFoot.ValueChanged -= sldWidthFoot_ValueChanged;
                sldWidthFoot.Value = value;
                sldWidthFoot.ValueChanged += sldWidthFoot_ValueChanged;
            }
        }
        /// <summary>
        /// This property is read-only. The slider is put back to 0 after each drag, so a reading is
        /// meaningful only while a drag is in progress.
        /// </summary>
        public double rotationValue
        {
            get
            {
                return sldRotation.Value;
            }
           
        }

        public ucSizeManipulation()
        {
            InitializeComponent();
        }
        
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Listeners are notified first, and then the shape rules run. "ARC" or "BRC" hides foot
        /// width and shows thickness. "Foot" does the reverse. "base" hides thickness and leaves
        /// foot width as it was. Any other code, or a null shape, changes nothing. String
        /// comparisons here are case-sensitive.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            if (propertyName == "SelectedShape" && SelectedShape != null)
            {
                if (SelectedShape.Code == "base")
                {
                    grdThickness.Visibility = Visibility.Hidden;
                }
                else if (SelectedShape.Code == "ARC" || SelectedShape.Code == "BRC")
                {
                    grdWidthFoot.Visibility = Visibility.Hidden;
                    grdThickness.Visibility = Visibility.Visible;
                }
                else if (SelectedShape.Code == "Foot")
                {
                    grdWidthFoot.Visibility = Visibility.Visible;
                    grdThickness.Visibility = Visibility.Hidden;
                }
            }
        }
        /// <summary>
        /// This fires on every value change, including each intermediate step while the thumb is
        /// dragged.
        /// </summary>
        private void sldWidth_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (WidthChanged != null)
                WidthChanged(this);
        }

        private void sldLength_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (LengthChanged != null)
                LengthChanged(this);
        }

        private void sldThickness_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (ThicknessChanged != null)
                ThicknessChanged(this);
        }

        /// <summary>
        /// This is raised for each change during a rotation drag, but not for the reset to zero
        /// after it.
        /// </summary>
        private void sldRotation_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (OrientationChanged != null)
                OrientationChanged(this);
        }

        private void sldWidthFoot_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (FootWidthChanged != null)
                FootWidthChanged(this);
        }

        /// <summary>
        /// The reset to zero happens with the handler detached, so OrientationChanged is not raised
        /// for it, and the next drag starts again from zero.
        /// </summary>
        private void sldRotation_DragCompleted(object sender, Telerik.Windows.Controls.RadDragCompletedEventArgs e)
        {
            sldRotation.ValueChanged -= sldRotation_ValueChanged;
            sldRotation.Value = 0;
            sldRotation.ValueChanged += sldRotation_ValueChanged;
        }
    }
}
