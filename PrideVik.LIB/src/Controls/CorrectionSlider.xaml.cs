/*
 * Wraps the slider rsValue with a title line. Its range and current value pass straight through as
 * plain properties, and the slider's value-change and drag events are raised again with this
 * control as the sender. Setting CorrectionType chooses the text shown in tbTitle.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace PrideVik.LIB.Controls
{
    /// <summary>
    /// Logique d'interaction pour CorrectionSlider.xaml
    /// </summary>
    public partial class CorrectionSlider : UserControl
    {
        /// <summary>
        /// Selects which title the CorrectionType setter writes. A value outside these four leaves
        /// the title as it was.
        /// </summary>
        public enum CorrectionTypes
        {
            ArchHeight,
            HeelHeight,
            ExternalArchHeight,
            HeelTorsion
        }
        /// <summary>
        /// The old and new values come unchanged from the inner slider's change event.
        /// </summary>
        public delegate void ValueChangedEventHandler(object sender, double oldValue, double newValue);
        public delegate void DragStartedEventHandler(object sender);
        public delegate void DragCompletedEventHandler(object sender);

        private CorrectionTypes _correctionType;

        /// <summary>
        /// The setter writes tbTitle at once, so it needs InitializeComponent to have run. It
        /// rewrites the title even when the value is the same.
        /// </summary>
        public CorrectionTypes CorrectionType
        {
            get
            {
                return _correctionType;
            }
            set
            {
                _correctionType = value;
                switch (value)
                {
                    case CorrectionTypes.ArchHeight:
                        tbTitle.Text = "Voûte";
                        break;
                    case CorrectionTypes.HeelHeight:
                        tbTitle.Text = "Anneau talonnier";
                        break;
                    case CorrectionTypes.ExternalArchHeight:
                        tbTitle.Text = "Voûte externe";
                        break;
                    case CorrectionTypes.HeelTorsion:
                        tbTitle.Text = "Effet talonnette";
                        break;
                }
            }
        }

        /// <summary>
        /// Minimum, Maximum and Value keep no state of their own. Reads and writes go to rsValue,
        /// so its rules for out-of-range values apply.
        /// </summary>
        public double Maximum
        {
            get { return rsValue.Maximum; }
            set { rsValue.Maximum = value; }
        }

        public double Minimum
        {
            get { return rsValue.Minimum; }
            set { rsValue.Minimum = value; }
        }

        public double Value
        {
            get { return rsValue.Value; }
            set { rsValue.Value = value; }
        }

        public event ValueChangedEventHandler ValueChanged;

        public event DragStartedEventHandler DragStarted;

        public event DragCompletedEventHandler DragCompleted;

        public CorrectionSlider()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Raised with this control as sender rather than the inner slider, so subscribers can tell
        /// instances apart. With no subscriber nothing happens.
        /// </summary>
        private void sldExternal_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (ValueChanged != null) ValueChanged(this, e.OldValue, e.NewValue);
        }

        /// <summary>
        /// Like the other forwarders, this drops the slider's event arguments and passes only the
        /// sender.
        /// </summary>
        private void sldExternal_DragStarted(object sender, RadDragStartedEventArgs e)
        {
            if (DragStarted != null) DragStarted(this);
        }

        private void sldExternal_DragCompleted(object sender, RadDragCompletedEventArgs e)
        {
            if (DragCompleted != null) DragCompleted(this);
        }
    }
}
