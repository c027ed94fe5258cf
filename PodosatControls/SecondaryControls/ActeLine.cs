/*
 * Shows one price-list act as a clickable line. A click anywhere on the panel raises Validated.
 * The delete glyph, shown only to the administrator profile, checks the lock, asks for
 * confirmation and deletes from the database before raising Deleted.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using P7DataCenter;
using PodosatLogManager;

namespace PodosatControls.SecondaryControls
{
    /// <summary>
    /// An act of the price list: its description and price. A click raises Validated (the act is to be billed);
    /// an administrator's delete icon takes the act off the list, then raises Deleted. While another
    /// practitioner holds the consultation (LockedBy, that lock's message), the act is not deleted.
    /// </summary>
    public class ActeLine : UserControl
    {
        public delegate void ValidatedEventHandler(object sender);
        public delegate void DeletedEventHandler(object sender);

        public event ValidatedEventHandler Validated;
        public event DeletedEventHandler Deleted;

        public P7DataCenter.Acte CurrentActe { get; }
        public string LockedBy { get; set; }

        public ActeLine(P7DataCenter.Acte acte)
        {
            CurrentActe = acte;
            DockPanel panel = new DockPanel { Height = 30, Background = System.Windows.Media.Brushes.Transparent, Cursor = Cursors.Hand };
            // With no current practitioner, or with any other profile, the line has no delete
            // glyph at all.
            if (Tools.CurrentPrat != null && Tools.CurrentPrat.Prac_ProfilID == Tools.AdminProfilID)
            {
                TextBlock tbDelete = new TextBlock { Name = "tbDelete", Text = "✖", Margin = new Thickness(5, 0, 5, 0), VerticalAlignment = VerticalAlignment.Center };
                tbDelete.MouseLeftButtonUp += tbDelete_MouseLeftButtonUp;
                DockPanel.SetDock(tbDelete, Dock.Right);
                panel.Children.Add(tbDelete);
            }
            TextBlock tbPrice = new TextBlock { Text = string.Format(Tools.MoneyFormat, acte.Acte_TTC ?? 0), Margin = new Thickness(5, 0, 5, 0), VerticalAlignment = VerticalAlignment.Center };
            DockPanel.SetDock(tbPrice, Dock.Right);
            panel.Children.Add(tbPrice);
            panel.Children.Add(new TextBlock { Text = acte.Acte_Description, Margin = new Thickness(5, 0, 5, 0), VerticalAlignment = VerticalAlignment.Center, TextTrimming = TextTrimming.CharacterEllipsis });
            // The Transparent background set above makes the empty parts of the line hit-testable,
            // so a click anywhere on it counts.
            panel.MouseLeftButtonUp += (s, e) => Validated?.Invoke(this);
            Content = panel;
        }

        private void tbDelete_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled stops it from bubbling to the panel, so a click on delete
            // does not also raise Validated.
            e.Handled = true;
            if (!string.IsNullOrEmpty(LockedBy))
            {
                // The lock text itself is shown as the message.
                LogManager.TorravexMessageBox(LockedBy, Tools.ProductName, false);
                return;
            }
            // Any answer but Yes leaves the act in place and raises nothing.
            if (LogManager.TorravexMessageBox(Tools.DeleteItemMessage, Tools.ProductName, true) != MessageBoxResult.Yes) return;
            PodosatDataProvider.DeleteActe(CurrentActe.Acte_ID);
            Deleted?.Invoke(this);
        }
    }
}
