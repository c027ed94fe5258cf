/*
 * Lets the user apply a positive torsion increment bounded by the room left between a current and
 * a maximum value. Both values are kept as formatted text and parsed back on read, and each setter
 * recomputes the input's Maximum as MaxValue minus CurrentValue.
 */
using System.Windows;
using System.Windows.Controls;

namespace PrideVik.LIB.Controls
{
    public partial class ucTorsionApplier : UserControl
    {
        public delegate void ApplyTorsionEventHandler(object sender, double delta);
        public event ApplyTorsionEventHandler ApplyTorsion;

        public double MaxValue { 
            get { return double.Parse(tbMaxValue.Text); }
            set {
                // N0 rounds to a whole number, so setting 1234.6 reads back as 1235.
                tbMaxValue.Text = string.Format("{0:N0}", value);
                nu.Maximum = value - CurrentValue;
            }
        }
        public double CurrentValue
        {
            get { return double.Parse(tbCurrentValue.Text); }
            set {
                tbCurrentValue.Text = string.Format("{0:N1}", value);
                // Uses the rounded text: 42.46 shows "42.5", so with a maximum of 100 the input
                // allows up to 57.5.
                nu.Maximum = MaxValue - double.Parse(tbCurrentValue.Text);
            }
        }
        public string Header
        {
            get { return tbHeader.Text; }
            set { tbHeader.Text = value; }
        }

        public ucTorsionApplier()
        {
            InitializeComponent();
        }

        private void btnApplyTorsion_Click(object sender, RoutedEventArgs e)
        {
            // Only a positive entry is raised, and clearing it afterwards keeps a second click
            // from sending the same delta again.
            if (nu.Value != null && nu.Value > 0)
            {
                ApplyTorsion?.Invoke(this, nu.Value.Value);
                nu.Value = null;
            }
        }
    }
}
