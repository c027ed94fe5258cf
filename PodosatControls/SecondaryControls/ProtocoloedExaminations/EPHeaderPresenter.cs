/*
 * Draws a protocoled examination as a clickable framed row outlined in its colour. Its name fills
 * the left side, and the answer ratio, the score and a print icon are docked on the right.
 * CalculatedScore and AnswerCoef keep their values in fields and push them to their text blocks on
 * every set, so the row can be updated after answers change. Setting Active to true fills the
 * frame and switches off every other EPHeaderPresenter in the same parent panel. A click on the
 * row raises Click but does not set Active itself.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using P7DataCenter.Models;

namespace PodosatControls.SecondaryControls.ProtocoloedExaminations
{
    /// <summary>
    /// A protocoled examination in its colour, with its score and its share of questions answered. A click
    /// opens it (Active: shown filled, the other examinations of the panel are switched off); the print
    /// icon raises Print with the code of its report.
    /// </summary>
    public class EPHeaderPresenter : UserControl
    {
        public delegate void ClickHandler(object sender);
        public delegate void PrintHandler(string code);

        public event ClickHandler Click;
        public event PrintHandler Print;

        private readonly Border border;
        private readonly TextBlock tbScore = new TextBlock { Margin = new Thickness(10, 0, 10, 0), VerticalAlignment = VerticalAlignment.Center, FontWeight = FontWeights.SemiBold };
        private readonly TextBlock tbCoef = new TextBlock { Margin = new Thickness(10, 0, 10, 0), VerticalAlignment = VerticalAlignment.Center };
        private bool active;
        private decimal? calculatedScore;
        private string answerCoef;

        public EPHeaderVM CurrentHeader { get; }
        public string HeaderID => CurrentHeader.HeaderID;
        public string Display => CurrentHeader.Display;

        public EPHeaderPresenter(EPHeaderVM header, string colorCode)
        {
            CurrentHeader = header;
            TextBlock tbPrint = new TextBlock { Name = "tbPrint", Text = "🖶", FontSize = 16, Margin = new Thickness(10, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center, Cursor = Cursors.Hand };
            tbPrint.MouseLeftButtonUp += (s, e) =>
            {
                // Marking the event handled stops it from bubbling to the row's MouseLeftButtonUp,
                // so printing does not also raise Click.
                e.Handled = true;
                Print?.Invoke(CurrentHeader.ReportCode);
            };
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(tbPrint, Dock.Right);
            DockPanel.SetDock(tbScore, Dock.Right);
            // Right-docked children line up from the right edge in the order they are added: the
            // print icon outermost, then the score, then the ratio. The name, added last, takes
            // the remaining width and is cut with an ellipsis.
            DockPanel.SetDock(tbCoef, Dock.Right);
            panel.Children.Add(tbPrint);
            panel.Children.Add(tbScore);
            panel.Children.Add(tbCoef);
            panel.Children.Add(new TextBlock { Text = header.Display, FontSize = 16, VerticalAlignment = VerticalAlignment.Center, TextTrimming = TextTrimming.CharacterEllipsis });
            border = new Border
            {
                BorderBrush = (Brush)new BrushConverter().ConvertFromString(colorCode),
                BorderThickness = new Thickness(2),
                CornerRadius = new CornerRadius(4),
                Margin = new Thickness(10, 5, 10, 5),
                Padding = new Thickness(10, 6, 10, 6),
                Background = Brushes.Transparent,
                Cursor = Cursors.Hand,
                Child = panel
            };
            Content = border;
            // Going through the setters fills the score and ratio texts, which are empty until
            // then.
            CalculatedScore = header.CalculatedScore;
            AnswerCoef = header.AnswerCoef;
            MouseLeftButtonUp += (s, e) => Click?.Invoke(this);
        }

        /// <summary>The examination's score in the appointment; empty where nothing is answered.</summary>
        public decimal? CalculatedScore
        {
            get => calculatedScore;
            set
            {
                calculatedScore = value;
                // "0.##" keeps up to two decimals and drops trailing zeros, using the current
                // culture's separator: 12.50 shows as 12.5, 7.00 as 7, and 3.456 as 3.46.
                tbScore.Text = value.HasValue ? value.Value.ToString("0.##", CultureInfo.CurrentCulture) : "";
            }
        }

        /// <summary>The questions answered out of all ("answered/all").</summary>
        public string AnswerCoef
        {
            get => answerCoef;
            set
            {
                answerCoef = value;
                tbCoef.Text = value ?? "";
            }
        }

        public bool Active
        {
            get => active;
            set
            {
                active = value;
                border.Background = value ? border.BorderBrush : Brushes.Transparent;
                // Only setting true reaches the siblings, and they are set to false, so this stops
                // after one level. Without a Panel parent, no other row changes.
                if (value && Parent is Panel panel)
                {
                    foreach (UIElement other in panel.Children)
                    {
                        if (other is EPHeaderPresenter header && header != this) header.Active = false;
                    }
                }
            }
        }
    }
}
