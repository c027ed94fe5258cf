/*
 * Shows one appointment as a clickable card. The card has a bold line with the start date,
 * formatted through Tools.DateTimeFormat, and a line with the reason, inside a bordered box. A
 * left-button release anywhere on the card raises Click with the presenter itself as sender.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using P7DataCenter;

namespace PodosatControls.SecondaryControls.Consultation
{
    /// <summary>An appointment of the consultation tray's list: its date and reason; a click raises Click (the tray makes it the appointment at work).</summary>
    public class ConsultationPresenter : UserControl
    {
        public delegate void ClickEventHandler(Object sender);
        public event ClickEventHandler Click;

        public VAppointment CurrentAppointment { get; }

        public ConsultationPresenter(VAppointment appointment)
        {
            CurrentAppointment = appointment;
            Cursor = Cursors.Hand;
            Margin = new Thickness(2);
            StackPanel sp = new StackPanel();
            // A null appointment still gives a card that raises Click, but the card is empty and
            // CurrentAppointment is null, so handlers must check for it.
            if (appointment != null)
            {
                sp.Children.Add(new TextBlock { Text = string.Format(Tools.DateTimeFormat, appointment.Appo_StartDate), FontWeight = FontWeights.Bold });
                sp.Children.Add(new TextBlock { Text = appointment.Appo_Motif });
            }
            Content = new Border { BorderThickness = new Thickness(1), BorderBrush = Tools.BorderInactiveBrush, Padding = new Thickness(6, 2, 6, 2), Child = sp };
            MouseLeftButtonUp += (s, e) => Click?.Invoke(this);
        }
    }
}
