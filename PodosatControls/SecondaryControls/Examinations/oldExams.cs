using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using P7DataCenter;
using PodosatLogManager;

namespace PodosatControls.SecondaryControls.Examinations
{
    /// <summary>
    /// A row of an examination's history: the appointment's and the exam's dates, its title and comment. A click
    /// raises Clicked; where deleting is offered, the cross deletes the exam (after confirmation) and raises Deleted.
    /// The offsets join the rows of one appointment.
    /// </summary>
    public class oldExams : UserControl
    {
        public delegate void ClickedEventHandler(oldExams sender);
        public delegate void DeletedEventHandler(oldExams sender);

        public event ClickedEventHandler Clicked;
        public event DeletedEventHandler Deleted;

        public string ExamID { get; }
        public DateTime ExamDate { get; }
        public PodosatDataProvider.ExamType ExamType { get; }

        public oldExams(string examID, DateTime appointmentDate, DateTime examDate, string comment, PodosatDataProvider.ExamType examType, bool withLeftOffset, bool withRightOffset, string title, bool canDelete = false)
        {
            ExamID = examID;
            ExamDate = examDate;
            ExamType = examType;
            Cursor = Cursors.Hand;
            Grid grid = new Grid { Margin = new Thickness(withRightOffset ? 10 : 0, 0, withLeftOffset ? 10 : 0, 0) };
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            StackPanel texts = new StackPanel();
            texts.Children.Add(new TextBlock { Text = string.Format(Tools.DateFormat, appointmentDate) + " - " + string.Format(Tools.DateTimeFormat, examDate), FontWeight = FontWeights.Bold });
            if (!string.IsNullOrEmpty(title)) texts.Children.Add(new TextBlock { Text = title });
            if (!string.IsNullOrEmpty(comment)) texts.Children.Add(new TextBlock { Text = comment, TextWrapping = TextWrapping.Wrap });
            grid.Children.Add(texts);
            if (canDelete)
            {
                Button btnDelete = new Button { Content = "✖", MinWidth = 24, VerticalAlignment = VerticalAlignment.Top };
                Grid.SetColumn(btnDelete, 1);
                btnDelete.Click += BtnDelete_Click;
                grid.Children.Add(btnDelete);
            }
            Content = new Border { BorderThickness = new Thickness(1), BorderBrush = Tools.BorderInactiveBrush, Padding = new Thickness(5), Child = grid };
            texts.MouseLeftButtonUp += (s, e) => Clicked?.Invoke(this);
        }

        private void BtnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (LogManager.TorravexMessageBox(Tools.DeleteItemMessage, Tools.ProductName, true) != MessageBoxResult.Yes) return;
            PodosatDataProvider.DeleteExamination(ExamType, ExamID);
            Deleted?.Invoke(this);
        }
    }
}
