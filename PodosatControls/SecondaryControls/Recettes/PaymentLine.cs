/*
 * Draws one payment as a fixed-height row: the date and the payment method on the left, and the
 * amount, an edit icon and a delete icon docked on the right. The icons only raise EditClick and
 * DeleteClick with the row as sender. Handlers can read the payment from CurrentPayment.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using P7DataCenter;

namespace PodosatControls.SecondaryControls.Recettes
{
    /// <summary>A payment of the appointment: date, method (with the cheque's number) and amount; its icons raise EditClick and DeleteClick.</summary>
    public class PaymentLine : UserControl
    {
        public delegate void DeleteClickEventHandler(object sender);
        public delegate void EditClickEventHandler(object sender);

        public event DeleteClickEventHandler DeleteClick;
        public event EditClickEventHandler EditClick;

        public Payments CurrentPayment { get; }

        public PaymentLine(Payments payment)
        {
            CurrentPayment = payment;
            TextBlock tbDelete = new TextBlock { Name = "tbDelete", Text = "✖", Margin = new Thickness(5, 0, 5, 0), VerticalAlignment = VerticalAlignment.Center, Cursor = Cursors.Hand };
            TextBlock tbEdit = new TextBlock { Name = "tbEdit", Text = "✎", Margin = new Thickness(5, 0, 5, 0), VerticalAlignment = VerticalAlignment.Center, Cursor = Cursors.Hand };
            tbDelete.MouseLeftButtonUp += (s, e) => DeleteClick?.Invoke(this);
            tbEdit.MouseLeftButtonUp += (s, e) => EditClick?.Invoke(this);
            // A missing amount is shown as zero in Tools.MoneyFormat.
            TextBlock tbAmount = new TextBlock { Text = string.Format(Tools.MoneyFormat, payment.Paym_Amount ?? 0), Width = 80, TextAlignment = TextAlignment.Right, VerticalAlignment = VerticalAlignment.Center };
            DockPanel panel = new DockPanel { Height = 30 };
            // Docked right in this order, delete ends up at the far right, edit next to it, and
            // the amount to their left. The amount sits in a fixed, right-aligned column 80 wide
            // so that amounts line up across rows.
            foreach (UIElement right in new UIElement[] { tbDelete, tbEdit, tbAmount })
            {
                DockPanel.SetDock(right, Dock.Right);
                panel.Children.Add(right);
            }
            // The method code is looked up as a caption of the "payment-methods" family in the
            // current language; a null code is passed as an empty string.
            string method = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "payment-methods", payment.Paym_Method ?? "");
            // When present, the cheque number follows the method after a space.
            if (!string.IsNullOrEmpty(payment.Paym_CheckNumber)) method += " " + payment.Paym_CheckNumber;
            panel.Children.Add(new TextBlock { Text = string.Format(Tools.DateFormat, payment.Paym_Date) + "  " + method, Margin = new Thickness(5, 0, 5, 0), VerticalAlignment = VerticalAlignment.Center, TextTrimming = TextTrimming.CharacterEllipsis });
            Content = panel;
        }
    }
}
