using System.Windows;
using System.Windows.Controls;
using P7DataCenter;

namespace PodosatControls
{
    /// <summary>The patient's household: the other patients living at the same address and post code.</summary>
    public class ucFoyar : UserControl
    {
        private readonly StackPanel spMembers = new StackPanel { Name = "spMembers" };

        /// <param name="readOnly">The file's view (true) or its edition; the household is shown alike.</param>
        public ucFoyar(bool readOnly)
        {
            Content = spMembers;
            Loaded += (s, e) => LoadMembers();
        }

        private void LoadMembers()
        {
            spMembers.Children.Clear();
            if (Tools.CurrentPatient == null) return;
            foreach (Patient member in PodosatDataProvider.GetHouseholdOfPatient(Tools.CurrentPatient.Pati_ID))
            {
                spMembers.Children.Add(new TextBlock { Text = member.Pati_FullName, Margin = new Thickness(0, 1, 0, 1) });
            }
        }
    }
}
