using System;
using System.Windows;
using System.Windows.Controls;
using P7DataCenter;

namespace PodosatControls.SecondaryControls.Home
{
    /// <summary>A note of the practitioner on the home page, edited in place; a null note is a new one, stored on its first save.</summary>
    public class NoteViewEdit : UserControl
    {
        private readonly TextBox txtNote;

        public Notes CurrentNote { get; private set; }

        public NoteViewEdit(Notes note)
        {
            CurrentNote = note;
            txtNote = new TextBox { Text = note?.Note_Text ?? "", TextWrapping = TextWrapping.Wrap, AcceptsReturn = true, MinHeight = 40 };
            Button btnSave = new Button { Content = "Enregistrer", HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 2, 0, 0) };
            btnSave.Click += btnSave_Click;
            StackPanel panel = new StackPanel { Margin = new Thickness(5) };
            panel.Children.Add(txtNote);
            panel.Children.Add(btnSave);
            Content = panel;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (CurrentNote == null)
                {
                    CurrentNote = new Notes { Note_ID = Guid.NewGuid().ToString(), Note_PractitionerID = Tools.CurrentPrat.Prac_ID, Note_CreatedDate = DateTime.Now };
                }
                CurrentNote.Note_Text = txtNote.Text;
                PodosatDataProvider.InsertOrUpdateNote(CurrentNote);
            }
            catch (Exception ex)
            {
                PodosatLogManager.LogManager.ParseError(ex, "NoteViewEdit.Save");
            }
        }
    }
}
