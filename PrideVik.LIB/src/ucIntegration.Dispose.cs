/*
 * Restores the two hardness borders to a shared default look, closes the scanner socket once on
 * disposal, and handles the print click by saving a project screenshot before opening a modal
 * printing window for the current project.
 */
using System;
using System.Windows;
using LanbeTo.ClientPart;
using System.Windows.Input;
using System.Windows.Controls;
using System.Drawing;
using Size = System.Windows.Size;
using P7DataCenter;

namespace PrideVik.LIB
{
    /// <summary>
    /// Interaktionslogik für ucIntegration.xaml
    /// </summary>
    public partial class ucIntegration
    {
        #region Methods

        private void ResetHardnessBorders()
        {
            // Chained assignments keep the left and right borders identical, so both return to the
            // same look together.
            brdLeftBaseHardness.BorderThickness = brdRightBaseHardness.BorderThickness =
            new Thickness(1);
            brdLeftBaseHardness.Height = brdRightBaseHardness.Height = 36;

            brdRightHardnessOptions.Visibility = brdLeftHardnessOptions.Visibility = Visibility.Collapsed;
            brdRightBaseHardness.CornerRadius = brdLeftBaseHardness.CornerRadius = new CornerRadius(6);
        }
        
        public void Dispose()
        {
            // The flag makes repeated calls do nothing, so the socket is closed at most once; a
            // null socket is skipped.
            if (!disposed)
            {
                disposed = true;
                // Closing the scanner connection also ends the thread that reads it.
                clientSocket?.Close();
            }
        }


        #endregion
        #region EventHandler

        private void imgPrintReporting_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The screenshot is taken before the dialog opens, so the printing window is created
            // after it.
            SaveProjectScreenShot(false);
            InvalidateArrange();
            var f = new PrintingWindow("orthesis-plantaire", string.Empty, CurrentProject.Proj_ID);
            // ShowDialog blocks this handler until the printing window closes.
            f.ShowDialog();
        }

        #endregion
    }
}
