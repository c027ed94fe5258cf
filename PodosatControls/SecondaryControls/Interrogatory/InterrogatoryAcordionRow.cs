using System.Windows;
using System.Windows.Controls;
using P7DataCenter;

namespace PodosatControls.SecondaryControls.Interrogatory
{
    /// <summary>
    /// A heading of the interview at the appointment at work: an expander with the answer, which is stored
    /// as the text leaves the box. The first row opens at once; nothing is stored while LockedBy is set.
    /// </summary>
    public class InterrogatoryAcordionRow : UserControl
    {
        private readonly InterrogatoryHeader header;
        private readonly TextBox txtAnswer = new TextBox { Name = "txtAnswer", AcceptsReturn = true, TextWrapping = TextWrapping.Wrap, MinHeight = 40 };

        public InterrogatoryAcordionRow(InterrogatoryHeader header, bool first, bool last, string lockedBy)
        {
            this.header = header;
            txtAnswer.IsReadOnly = !string.IsNullOrEmpty(lockedBy);
            P7DataCenter.Interrogatory answer = PodosatDataProvider.GetInterrogatoryAnswer(Tools.CurrentAppointment.Appo_ID, header.Inhe_ID);
            txtAnswer.Text = answer?.Inter_Comment;
            txtAnswer.LostFocus += (s, e) =>
            {
                if (!txtAnswer.IsReadOnly)
                    PodosatDataProvider.SaveInterrogatoryAnswer(Tools.CurrentAppointment.Appo_ID, header.Inhe_ID, txtAnswer.Text, Tools.CurrentPrat.Prac_ID);
            };
            Content = new Expander { Header = header.Inhe_Text, Content = txtAnswer, IsExpanded = first, Margin = new Thickness(0, 0, 0, last ? 0 : 2) };
        }
    }
}
