/*
 * Draws one billed act in a DockPanel and turns clicks on its three glyphs into a database change
 * plus an event for the host. The line never redraws itself: the quantity and price shown stay
 * those read at construction, and only the events tell the host that something changed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using P7DataCenter;

namespace PodosatControls.SecondaryControls.Acte
{
    /// <summary>
    /// An act billed in the appointment: description, quantity with − and +, price and a delete icon. Each
    /// change is stored, then raises Decreased, Increased or Deleted; while another practitioner holds the
    /// consultation (LockedBy), nothing is stored and the event alone is raised.
    /// </summary>
    public class ActeDetailLine : UserControl
    {
        public delegate void DeletedEventHandler(object sender);
        public delegate void IncreasedEventHandler(object sender);

        public event DeletedEventHandler Deleted;
        public event IncreasedEventHandler Increased;
        public event IncreasedEventHandler Decreased;

        public string LockedBy { get; set; }

        public ActeDetailLine(ActeDetail acteDetail)
        {
            DockPanel panel = new DockPanel { Height = 30 };
            TextBlock tbDelete = Icon("tbDelete", "✖");
            TextBlock tbIncrease = Icon("tbIncrease", "+");
            TextBlock tbDecrease = Icon("tbDecrease", "−");
            tbDelete.MouseLeftButtonUp += (s, e) =>
            {
                // A null or empty LockedBy means the consultation is free; otherwise nothing is
                // stored but the event still fires.
                if (string.IsNullOrEmpty(LockedBy)) PodosatDataProvider.DeleteActeDetail(acteDetail.Acde_ID);
                Deleted?.Invoke(this);
            };
            tbIncrease.MouseLeftButtonUp += (s, e) =>
            {
                // The change is passed as a delta of +1 or −1, not as a new total.
                if (string.IsNullOrEmpty(LockedBy)) PodosatDataProvider.ChangeActeDetailQuantity(acteDetail.Acde_ID, 1);
                Increased?.Invoke(this);
            };
            tbDecrease.MouseLeftButtonUp += (s, e) =>
            {
                if (string.IsNullOrEmpty(LockedBy)) PodosatDataProvider.ChangeActeDetailQuantity(acteDetail.Acde_ID, -1);
                Decreased?.Invoke(this);
            };
            // The amount shown is unit price times quantity, each null taken as 0: a unit price of
            // 25 with quantity 3 shows 75 in Tools.MoneyFormat.
            TextBlock tbPrice = new TextBlock { Text = string.Format(Tools.MoneyFormat, (acteDetail.Acde_TTC ?? 0) * (acteDetail.Acde_Quantity ?? 0)), Width = 80, TextAlignment = TextAlignment.Right, VerticalAlignment = VerticalAlignment.Center };
            // Each element docked right takes the rightmost free space in turn, so from left to
            // right they read −, quantity, +, price, ✖, and the description, added last, fills
            // what remains.
            foreach (UIElement right in new UIElement[] { tbDelete, tbPrice, tbIncrease, new TextBlock { Text = (acteDetail.Acde_Quantity ?? 0).ToString(), VerticalAlignment = VerticalAlignment.Center }, tbDecrease })
            {
                DockPanel.SetDock(right, Dock.Right);
                panel.Children.Add(right);
            }
            panel.Children.Add(new TextBlock { Text = acteDetail.Acde_LineDescription, Margin = new Thickness(5, 0, 5, 0), VerticalAlignment = VerticalAlignment.Center, TextTrimming = TextTrimming.CharacterEllipsis });
            Content = panel;
        }

        private static TextBlock Icon(string name, string text)
        {
            return new TextBlock { Name = name, Text = text, FontSize = 16, Margin = new Thickness(5, 0, 5, 0), VerticalAlignment = VerticalAlignment.Center, Cursor = Cursors.Hand };
        }
    }
}
