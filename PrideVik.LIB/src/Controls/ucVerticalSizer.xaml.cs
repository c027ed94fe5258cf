/*
 * Edits one Eyeshot entity's thickness with a slider and picks a hardness with on/off buttons,
 * passing both choices out through events. The constructor reads the current thickness from the
 * entity's bounding box and bounds the slider around initialThickness. It presets the hardness
 * button and shows the hardness and thickness grids according to the insole type and the entity
 * data.
 */
using PrideVik.LIB;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System.Windows;
using System.Windows.Controls;

namespace PrideVik.LIB.Controls
{
    /// <summary>
    /// Interaction logic for ucVerticalSizer.xaml
    /// </summary>
    public partial class ucVerticalSizer : UserControl
    {
        #region Constructors

        /// <summary>
        /// Thickness is the Z height of the bounding box. The slider runs from 25% to 150% of
        /// initialThickness, so an initial value of 8 gives a range of 2 to 12. The change handler
        /// is attached only after this setup, so setting the initial value raises no ValueChanged.
        /// </summary>
        public ucVerticalSizer(Entity entity, double initialThickness, string hardness , string insoleType)
        {
            InitializeComponent();
            CurrentEntity = entity;
            Thickness = entity.BoxMax.Z - entity.BoxMin.Z;
            sldThickness.Value = Thickness;
            sldThickness.Maximum = initialThickness * 1.5;
            sldThickness.Minimum = initialThickness * 0.25;
            sldThickness.ValueChanged += sldThickness_ValueChanged;

            switch (hardness)
            {
                case "extra-soft":
                    btnExtraSoft.On = true;
                    break;
                case "soft":
                    btnSoft.On = true;
                    break;
                case "medium":
                    btnMedium.On = true;
                    break;
                case "hard":
                    btnHard.On = true;
                    break;
                case "extra-hard":
                    btnExtraHard.On = true;
                    break;
                // An unknown or differently cased hardness falls back to medium.
                default:
                    btnMedium.On = true;
                    break;
            }
            // Hardness buttons are visible only for insole types ending in "-printed", ignoring
            // case.
            if (insoleType.ToLower().EndsWith("-printed"))
            {
                grdHardness.Visibility = Visibility.Visible; 
            }
            else
            {
                grdHardness.Visibility = Visibility.Hidden; 
            }
            // The thickness slider is hidden when the entity's data text contains "base".
            if (entity.EntityData.ToString().Contains("base"))
            {
                grdThickness.Visibility = Visibility.Hidden;
            }
        }

        #endregion

        #region Event Public

        public event ValueChangedEventHandler ValueChanged;
        public delegate void ValueChangedEventHandler(object sender, RoutedPropertyChangedEventArgs<double> e);


        public event HardnessChangedEventHandler HardnessChanged;
        public delegate void HardnessChangedEventHandler(string hardness);

        #endregion

        #region Private and Public methodes

        /// <summary>
        /// Thickness is updated before ValueChanged is raised, and the event fires only when the
        /// new value differs from the stored one. It is raised with this control as sender and
        /// fresh arguments carrying the old and new values.
        /// </summary>
        private void sldThickness_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (Thickness != e.NewValue)
            {
                Thickness = e.NewValue;
                ValueChanged(this, new RoutedPropertyChangedEventArgs<double>(e.OldValue, e.NewValue));
            }
        }

        private void btnHardness_Click(object sender)
        {
            if (HardnessChanged != null)
            {
                // Reports the clicked button's Tag as text.
                HardnessChanged((sender as OnOffButton).Tag.ToString());
            }
        }

        #endregion

        #region Public proporties

        /// <summary>
        /// Last thickness reported by the slider; it starts as the entity's measured height.
        /// </summary>
        public double Thickness { get; set; }
        public devDept.Eyeshot.Entities.Entity CurrentEntity { get; set; }
        public string Hardness { get; set; }

        #endregion
    }
}
