/*
 * Shows one question of a protocoled examination with its possible answers as radio buttons,
 * starting from the answer already stored for the current appointment. Picking an answer saves it
 * at once through the data provider and redraws the list. Picking the chosen answer again saves
 * null, which clears it. Mode decides whether all answers are drawn or only the chosen one, and
 * every click raises ScoreChanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using P7DataCenter;
using P7DataCenter.Models;

namespace PodosatControls.SecondaryControls.ProtocoloedExaminations
{
    /// <summary>
    /// A question of a protocoled examination with its answers; choosing one stores it as the answer of the
    /// appointment at work (choosing it again clears it) and raises ScoreChanged.
    /// </summary>
    public class EPChildPresenter : UserControl
    {
        public delegate void ScoreChangedHandler(object sender);

        public event ScoreChangedHandler ScoreChanged;

        private readonly WrapPanel wpResponses = new WrapPanel { Margin = new Thickness(0, 4, 0, 0) };
        private PEChildPresenterDisplayMode mode;
        private string selectedResponseID;

        public EPChildVM CurrentChild { get; }

        public EPChildPresenter(EPChildVM child, PEChildPresenterDisplayMode mode)
        {
            CurrentChild = child;
            // Tools.CurrentAppointment must be set before construction. The ID of the stored
            // answer decides which radio button starts checked.
            selectedResponseID = PodosatDataProvider.GetEPAnswer(Tools.CurrentAppointment.Appo_ID, child.Prec_ID);
            StackPanel panel = new StackPanel { Margin = new Thickness(10, 5, 10, 5) };
            panel.Children.Add(new TextBlock { Text = child.Display, TextWrapping = TextWrapping.Wrap, FontWeight = FontWeights.SemiBold });
            panel.Children.Add(wpResponses);
            Content = panel;
            // Assigning through the property rather than the field draws the answers for the first
            // time.
            Mode = mode;
        }

        public PEChildPresenterDisplayMode Mode
        {
            get => mode;
            set
            {
                mode = value;
                FillResponses();
            }
        }

        private void FillResponses()
        {
            wpResponses.Children.Clear();
            foreach (EPResponseVM response in CurrentChild.Responses)
            {
                bool chosen = response.ResponseID == selectedResponseID;
                // In Compact mode with no answer chosen, nothing is drawn at all.
                if (mode == PEChildPresenterDisplayMode.Compact && !chosen) continue;
                AddResponse(response, chosen);
            }
        }

        private void AddResponse(EPResponseVM response, bool chosen)
        {
            PodosatRadioButton rb = new PodosatRadioButton { Content = response.Display, Checked = chosen, Margin = new Thickness(0, 2, 15, 2), Tag = response.ResponseID };
            rb.Click += sender =>
            {
                // chosen is captured when the button is drawn. Because the list is redrawn after
                // every click, it still matches the current state, so a second click on the
                // checked answer stores null.
                selectedResponseID = chosen ? null : response.ResponseID;
                PodosatDataProvider.SaveEPAnswer(Tools.CurrentAppointment.Appo_ID, CurrentChild.Prec_ID, selectedResponseID, Tools.CurrentPrat?.Prac_ID);
                FillResponses();
                ScoreChanged?.Invoke(this);
            };
            wpResponses.Children.Add(rb);
        }
    }
}
