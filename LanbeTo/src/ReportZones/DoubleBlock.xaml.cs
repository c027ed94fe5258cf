/*
 * Holds two side-by-side content slots: left at position 0 and right at position 1. Clicking an
 * empty slot raises EmptyContentClicked with its position so the host can fill it, and
 * ActivePosition and Active then mark the slot being edited. The per-slot remove icons clear a
 * slot and reset that state. CheckDeleteImages keeps the icons consistent: the whole-block remove
 * icon appears only once both slots are empty, and clicking it raises Removed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using PodosatControls;

namespace LanbeTo.ReportZones
{
    /// <summary>
    /// UserControl for a DoubleBlock
    /// </summary>
    public partial class DoubleBlock : UserControl
    {
        public delegate void EmptyContentClickedEventHandler(object sender, int blockPosition);

        public event EmptyContentClickedEventHandler EmptyContentClicked;
        public delegate void RemovedEventHandler(object sender);

        public event RemovedEventHandler Removed;
        /// <summary>
        /// Any position other than 0 maps to the right grid, so after a removal sets ActivePosition
        /// to -1 this returns grdContentRight.
        /// </summary>
        public Grid ActiveGrid
        {
            get
            {
                if (ActivePosition != 0)
                    return grdContentRight;
                return grdContentLeft;
            }
        }
        bool _active;

        public bool Active
        {
            get { return _active; }
            // Setting true hides only the current slot's hint, and only when ActivePosition is 0
            // or 1; with -1 nothing is hidden. Setting false shows both hints again.
            set
            {
                _active = value;

                if (value)
                {
                    if (ActivePosition == 0)
                        tbClickToEdit.Visibility = Visibility.Hidden;
                    else if (ActivePosition == 1)
                        tbClickToEditRight.Visibility = Visibility.Hidden;
                }
                else
                {
                    tbClickToEdit.Visibility = tbClickToEditRight.Visibility = Visibility.Visible;
                }
            }
        }

        public int ActivePosition { get; set; }

        public UserControl UserControl1
        {
            get
            {
                // Returns the first child only, and null when the slot is empty or when that child
                // is not a UserControl, because of the as cast; UserControl2 behaves the same for
                // the right slot.
                if (grdContentLeft.Children.Count > 0)
                    return grdContentLeft.Children[0] as UserControl;
                return null;
            }
        }

        public UserControl UserControl2
        {
            get
            {
                if (grdContentRight.Children.Count > 0)
                    return grdContentRight.Children[0] as UserControl;
                return null;
            }
        }

        public DoubleBlock()
        {
            InitializeComponent();
        }
        private void btnEmptyContentRight_Click(object sender, RoutedEventArgs e)
        {
            if (this.EmptyContentClicked != null)
                this.EmptyContentClicked(this, 1);
        }

        private void btnEmptyContentLeft_Click(object sender, RoutedEventArgs e)
        {
            if (this.EmptyContentClicked != null)
                this.EmptyContentClicked(this, 0);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            MultiLanguageHelper.InitialiseUserInterface(Layoutroot, "DoubleBlock");
        }

        /// <summary>
        /// ActivePosition is reset before Active is set false, so no slot stays marked active.
        /// CheckDeleteImages runs last because it reads the now-empty child count.
        /// </summary>
        private void imgRemoveLeft_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            grdContentLeft.Children.Clear();
            grdContentLeft.Visibility = Visibility.Hidden;
            ActivePosition = -1;
            Active = false;
            CheckDeleteImages();
        }

        private void imgRemoveRight_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            grdContentRight.Children.Clear();
            grdContentRight.Visibility = Visibility.Hidden;
            ActivePosition = -1;
            Active = false;
            CheckDeleteImages();
        }

        private void imgRemoveUI_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.Removed != null)
                this.Removed(this);
        }

        public void CheckDeleteImages()
        {
            if (grdContentLeft.Children.Count == 0)
                imgRemoveLeft.Visibility = Visibility.Hidden;
            else
                imgRemoveLeft.Visibility = Visibility.Visible;

            if (grdContentRight.Children.Count == 0)
                imgRemoveRight.Visibility = Visibility.Hidden;
            else
                imgRemoveRight.Visibility = Visibility.Visible;

            // Example: the left slot holds one control and the right is empty, so imgRemoveLeft is
            // visible and imgRemoveUI hidden; only when both counts are 0 does the whole-block
            // icon show.
            if (imgRemoveLeft.Visibility == Visibility.Visible || imgRemoveRight.Visibility == Visibility.Visible)
                imgRemoveUI.Visibility = Visibility.Hidden;
            else
                imgRemoveUI.Visibility = Visibility.Visible;
        }
    }
}
