/*
 * A WPF user control that holds one piece of content in grdContent and switches a click-to-edit
 * hint and two remove images depending on whether content is present. The btnEmptyContent handler
 * raises EmptyContentClicked, imgRemove clears the content, and imgRemoveUI raises Removed so the
 * owner can drop the whole block. Call CheckDeleteImages after adding or removing content to keep
 * the remove images in step.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PodosatControls;

namespace LanbeTo.ReportZones
{
    public partial class SimpleBlock : UserControl
    {
        #region Private Members

        /// <summary>
        /// Backing value for Active; the setter also sets the hint text's visibility.
        /// </summary>
        private bool _active;

        #endregion

        #region Public Members

        public Grid ActiveGrid
        {
            get
            {
                return grdContent;
            }
        }

        /// <summary>
        /// Hämtar ut innehållet i block som en Usercontrol ifall den finns annars null värde (då den innehåller tom text)
        /// </summary>
        public UserControl  UserControl1
        {
            get
            {
                // Only the first child counts; the as cast gives null when that child is not a
                // UserControl.
                if (grdContent.Children.Count > 0)
                    return grdContent.Children[0] as UserControl;
                else
                    return null;
            }
        }
        public bool Active
        {
            get { return _active; }
            set
            {
                _active = value;
                // Active true hides tbClickToEdit, and false shows the hint again.
                if ( value == true)
                    tbClickToEdit.Visibility = Visibility.Hidden;
                else
                    tbClickToEdit.Visibility = Visibility.Visible;
            }
        }
        #endregion


        public SimpleBlock()
        {
            InitializeComponent();
        }
        #region Events

        public event EmptyContentClickedEventHandler EmptyContentClicked;
        public event RemovedEventHandler Removed;
        public event ContentRemovedEventHandler ContentRemoved;
        #endregion

        #region Eventhandlers

        private void btnEmptyContent_Click(object sender, RoutedEventArgs e)
        {
            // Skickar event ifall någon lyssnar
            if (EmptyContentClicked != null)
                EmptyContentClicked(this);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            MultiLanguageHelper.InitialiseUserInterface(Layoutroot, "SimpleBlock");
        }

        private void imgRemove_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Only the content is cleared; the block stays, and imgRemoveUI takes over so a second
            // click removes the block itself.
            grdContent.Children.Clear();
            grdContent.Visibility = Visibility.Hidden;
            imgRemove.Visibility = Visibility.Hidden;
            imgRemoveUI.Visibility = Visibility.Visible;
            Active = false;
        }

        private void imgRemoveUI_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The null check skips raising the event when no handler is attached.
            if (Removed != null)
                Removed(this);
        }

        #endregion

        #region Delegaters

        public delegate void ContentRemovedEventHandler(object sender);
        public delegate void EmptyContentClickedEventHandler(object sender);
        public delegate void RemovedEventHandler(object sender);

        #endregion

        public void CheckDeleteImages()
        {
            // With content, imgRemove clears it; when empty, imgRemoveUI removes the block.
            if (grdContent.Children.Count > 0)
            {
                imgRemoveUI.Visibility = Visibility.Hidden;
                imgRemove.Visibility = Visibility.Visible;
            }
            else
            {
                imgRemoveUI.Visibility = Visibility.Visible;
                imgRemove.Visibility = Visibility.Hidden;
                            }
        }
    }
}
