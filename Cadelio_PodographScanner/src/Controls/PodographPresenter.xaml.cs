/*
 * Shows one saved podograph acquisition as a list item with a header built from its folder name.
 * It raises Click or Deleted to the hosting view when the user picks or removes it. Turning
 * Selected on clears Selected on every sibling in the same panel that has a different acquisition
 * ID.
 */
using P7DataCenter.Models;
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;

namespace Cadelio_PodographScanner.Controls
{
    /// <summary>
    /// Description d'interaction pour PodographPresenter.xaml
    /// </summary>
    public partial class PodographPresenter : System.Windows.Controls.UserControl
    {
        private bool _selected;

        public bool Selected
        {
            get
            {
                return this._selected;
            }
            set
            {
                this._selected = value;
                // Only turning selection on touches the siblings; setting false changes nothing
                // else, so the siblings' own setters do not loop back. Every child of the parent
                // panel is cast to PodographPresenter.
                if (this._selected)
                {
                    foreach (UIElement child in (this.Parent as System.Windows.Controls.Panel).Children)
                    {
                        if ((child as PodographPresenter).CurrentAcquisition.ID != this.CurrentAcquisition.ID)
                            (child as PodographPresenter).Selected = false;
                    }
                }
            }
        }

        public AcquisitionVM CurrentAcquisition { get; set; }

        public PodographPresenter(AcquisitionVM _acquisition)
        {
            this.InitializeComponent();
            this.CurrentAcquisition = _acquisition;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The last path segment is split on underscores and its first five parts are shown. A
            // folder named in the dd_MM_yyyy_HH_mm_ss form used when scans are saved becomes
            // dd-MM-yyyy HH:mm, and the seconds are dropped.
            string[] parts = Path.GetFileName(CurrentAcquisition.ObjectPath).Split('_');
            this.tbHeader.Text = parts[0] + "-" + parts[1] + "-" + parts[2] + " " + parts[3] + ":" + parts[4];
        }

        private void imgRemove_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The handler is copied to a local before the null check; with no subscriber the click
            // does nothing.
            PodographPresenter.DeletedEventHandler deleted = this.Deleted;
            if (deleted == null)
                return;
            deleted(this);
        }

        private void btnClick_Click(object sender, RoutedEventArgs e)
        {
            PodographPresenter.ClickEventHandler click = this.Click;
            if (click == null)
                return;
            click(this);
        }

        public event PodographPresenter.ClickEventHandler Click;

        public event PodographPresenter.DeletedEventHandler Deleted;

        public delegate void ClickEventHandler(object sender);

        public delegate void DeletedEventHandler(object sender);
    }
}
