using System.Windows;
using System.Windows.Controls;
using P7DataCenter.CustomClasses;

namespace PodosatControls.SecondaryControls.Home
{
    /// <summary>An appointment to come on the home page: its time, patient and subject.</summary>
    public class FollowingAppointments : UserControl
    {
        public FollowingAppointments(ConsultationVM consultation)
        {
            StackPanel line = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(5, 2, 5, 2) };
            line.Children.Add(new TextBlock { Text = string.Format("{0:HH:mm}", consultation.StartDate), FontWeight = FontWeights.Bold, Margin = new Thickness(0, 0, 10, 0) });
            line.Children.Add(new TextBlock { Text = consultation.PatientFullName, Margin = new Thickness(0, 0, 10, 0) });
            line.Children.Add(new TextBlock { Text = consultation.Subject });
            Content = line;
        }
    }
}
