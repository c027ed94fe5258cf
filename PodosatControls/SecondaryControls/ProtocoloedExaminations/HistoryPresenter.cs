/*
 * Lists, under its date, the protocoled examinations of an earlier appointment that have a score,
 * each with its ratio and a Copy button. Copy asks the data provider to copy that examination from
 * the earlier appointment to Tools.CurrentAppointment under the current practitioner, then raises
 * NeedsRefresh. The panel's texts are passed through the "ProtocoledExamensMain" translation once
 * all lines are built.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using P7DataCenter;
using P7DataCenter.Models;

namespace PodosatControls.SecondaryControls.ProtocoloedExaminations
{
    /// <summary>
    /// The protocoled examinations answered in an earlier appointment, with their scores; each can be copied to
    /// the appointment at work, after which NeedsRefresh asks for the examinations to be read again.
    /// </summary>
    public class HistoryPresenter : UserControl
    {
        public event Action<object> NeedsRefresh;

        public Appointment CurrentAppointment { get; }

        public HistoryPresenter(string appointmentID)
        {
            CurrentAppointment = PodosatDataProvider.GetAppointmentByID(appointmentID);
            StackPanel panel = new StackPanel();
            panel.Children.Add(new TextBlock { Text = string.Format(Tools.DateFormat, CurrentAppointment?.Appo_StartDate), FontSize = 16 });
            // Headers are read in Tools.CurrentLanguage, and those with no score are skipped.
            foreach (EPHeaderVM header in PodosatDataProvider.GetEPHeaders(Tools.CurrentLanguage, appointmentID).Where(ro => ro.CalculatedScore.HasValue))
            {
                DockPanel line = new DockPanel { Margin = new Thickness(0, 2, 0, 2) };
                Button btnCopy = new Button { Name = "btnCopy", Content = "Copy", VerticalAlignment = VerticalAlignment.Center, Padding = new Thickness(8, 2, 8, 2) };
                btnCopy.Click += (s, e) =>
                {
                    // The target appointment is read at click time, not when the list is built.
                    PodosatDataProvider.CopyProtocoledExamination(appointmentID, Tools.CurrentAppointment.Appo_ID, header.HeaderID, Tools.CurrentPrat?.Prac_ID);
                    NeedsRefresh?.Invoke(this);
                };
                DockPanel.SetDock(btnCopy, Dock.Right);
                line.Children.Add(btnCopy);
                // This gives, for example, "Name : 12.5 (3/10)". The score uses "0.##" in the
                // current culture, and a null ratio leaves the parentheses empty.
                line.Children.Add(new TextBlock { Text = header.Display + " : " + string.Format("{0:0.##}", header.CalculatedScore) + " (" + header.AnswerCoef + ")", VerticalAlignment = VerticalAlignment.Center, TextWrapping = TextWrapping.Wrap });
                panel.Children.Add(line);
            }
            Content = panel;
            MultiLanguageHelper.InitialiseUserInterface(panel, "ProtocoledExamensMain");
        }
    }
}
