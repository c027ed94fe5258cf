/*
 * A report row with three content slots: left (0), middle (1) and right (2), each held in its own
 * Grid. Clicking an empty slot raises EmptyContentClicked with the slot index and records that
 * slot as ActivePosition, so the host can place content through ActiveGrid. Setting Active hides
 * that slot's edit prompt. Each slot's remove icon clears and collapses its grid, resets the
 * selection, and calls CheckDeleteImages to re-sync the icons. The icon for removing the whole row
 * appears only once all three slots are empty.
 */
using PodosatControls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace LanbeTo.ReportZones
{
    public partial class TripleBlock : UserControl
    {
        public delegate void RemovedEventHandler(object sender);
        public event RemovedEventHandler Removed;

        public delegate void EmptyContentClickedEventHandler(object sender, int blockPosition);
        public event EmptyContentClickedEventHandler EmptyContentClicked;

        /// <summary>
        /// -1 means no slot is selected; it is also the value restored whenever any slot is
        /// removed.
        /// </summary>
        public int ActivePosition { get; set; } = -1;

        public Grid ActiveGrid
        {
            get
            {
                // Any value other than 0, 1 or 2, including the default -1, makes this getter
                // return null.
                if (ActivePosition == 0)
                {
                    return this.grdContentLeft;
                }
                else if (ActivePosition == 1)
                {
                    return this.grdContentMiddle;
                }
                else if (ActivePosition == 2)
                {
                    return this.grdContentRight;
                }
                return null;
            }
        }

        bool _active = false;
        /// <summary>
        /// Setting true hides only the prompt of the slot given by ActivePosition, so
        /// ActivePosition must be set first; with -1, no prompt changes. Setting false shows all
        /// three prompts again, whether or not their slots hold content.
        /// </summary>
        public bool Active
        {
            get
            {
                return _active;
            }
            set
            {
                _active = value;
                if (value)
                {
                    if (ActivePosition == 0)
                    {
                        this.tbClickToEdit.Visibility = Visibility.Collapsed;
                    }
                    else if (ActivePosition == 1) 
                    {
                        this.tbClickToEditMiddle.Visibility = Visibility.Collapsed;
                    }
                    else if (ActivePosition == 2)
                    {
                        this.tbClickToEditRight.Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    this.tbClickToEdit.Visibility = Visibility.Visible;
                    this.tbClickToEditMiddle.Visibility = Visibility.Visible;
                    this.tbClickToEditRight.Visibility = Visibility.Visible;
                }
            }
        }

        public TripleBlock()
        {
            InitializeComponent();
           
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on every Loaded event, passing the root layout and the "TripleBlock" key to the
            // language helper.
            MultiLanguageHelper.InitialiseUserInterface(this.Layoutroot, "TripleBlock");
        }
        private void btnEmptyContentLeft_Click(object sender, RoutedEventArgs e)
        {
            // With no subscriber, nothing happens and ActivePosition is not updated.
            if (EmptyContentClicked != null)
            {
                EmptyContentClicked(this, 0);
                // ActivePosition is assigned after the event is raised, so handlers see the
                // previously selected slot while the event is running.
                ActivePosition = 0;
            }
        }
        private void btnEmptyContentRight_Click(object sender, RoutedEventArgs e)
        {
            if (EmptyContentClicked != null)
            {
                EmptyContentClicked(this, 2);
                ActivePosition = 2;
            }
        }

        private void btnEmptyContentMiddle_Click(object sender, RoutedEventArgs e)
        {
            if (EmptyContentClicked != null)
            {
                EmptyContentClicked(this, 1);
                ActivePosition = 1;
            }
        }
        /// <summary>
        /// Returns the left grid's first child as a UserControl. It is null when the grid is empty
        /// or when that child is not a UserControl.
        /// </summary>
        public UserControl UserControl1
        {
            get
            {
                if (this.grdContentLeft.Children.Count > 0)
                {
                    return this.grdContentLeft.Children[0] as UserControl;
                }
                else
                {
                    return null;
                }
            }
        }
        public UserControl UserControl2
        {
            get
            {
                if (this.grdContentMiddle.Children.Count > 0)
                {
                    return this.grdContentMiddle.Children[0] as UserControl;
                }
                else
                {
                    return null;
                }
            }
        }
        public UserControl UserControl3
        {
            get
            {
                if (this.grdContentRight.Children.Count > 0)
                {
                    return this.grdContentRight.Children[0] as UserControl;
                }
                else
                {
                    return null;
                }
            }
        }

        private void imgRemoveLeft_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Removing a slot empties and collapses its grid, then clears the selection. Active =
            // false makes every slot's prompt visible again, before CheckDeleteImages updates the
            // icons.
            this.grdContentLeft.Children.Clear();
            this.grdContentLeft.Visibility = Visibility.Collapsed;
            ActivePosition = -1;
            Active = false;

            CheckDeleteImages();
        }
        private void imgRemoveMiddle_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.grdContentMiddle.Children.Clear();
            this.grdContentMiddle.Visibility = Visibility.Collapsed;
            ActivePosition = -1;
            Active = false;

            CheckDeleteImages();
        }
        private void imgRemoveRight_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.grdContentRight.Children.Clear();
            this.grdContentRight.Visibility = Visibility.Collapsed;
            ActivePosition = -1;
            Active = false;

            CheckDeleteImages();
        }
        private void imgRemoveUI_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Raised only when a handler is attached; the host is responsible for detaching the
            // row.
            if (Removed != null)
            {
                Removed(this);
            }
        }

        /// <summary>
        /// Each slot's remove icon is visible only while its grid has at least one child. Callers
        /// must run this after changing a grid's children, because nothing else updates the icons.
        /// </summary>
        public void CheckDeleteImages()
        {
            if (this.grdContentLeft.Children.Count == 0)
            {
                this.imgRemoveLeft.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.imgRemoveLeft.Visibility = Visibility.Visible;
            }

            if (this.grdContentMiddle.Children.Count == 0)
            {
                this.imgRemoveMiddle.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.imgRemoveMiddle.Visibility = Visibility.Visible;
            }

            if (this.grdContentRight.Children.Count == 0)
            {
                this.imgRemoveRight.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.imgRemoveRight.Visibility = Visibility.Visible;
            }

            // The row-removal icon mirrors the slot icons. For example, if the left slot has a
            // child, imgRemoveLeft is visible and imgRemoveUI is collapsed. Only when all three
            // slots are empty does imgRemoveUI become visible.
            if ((this.imgRemoveLeft.Visibility == Visibility.Visible) || (this.imgRemoveMiddle.Visibility == Visibility.Visible) || (this.imgRemoveRight.Visibility == Visibility.Visible))
            {
                this.imgRemoveUI.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.imgRemoveUI.Visibility = Visibility.Visible;
            }

        }
    }
}
