// Stand-in for Telerik's RadRichTextBox commands: the formatting commands that the buttons bind to.
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;

namespace Telerik.Windows.Controls
{
    public class RichTextBoxCommands
    {
        public RichTextBoxCommands(RadRichTextBox box)
        {
            ToggleBoldCommand = new EditingCommand(box, p => EditingCommands.ToggleBold);
            ToggleItalicCommand = new EditingCommand(box, p => EditingCommands.ToggleItalic);
            ToggleUnderlineCommand = new EditingCommand(box, p => EditingCommands.ToggleUnderline);
            ChangeTextAlignmentCommand = new EditingCommand(box, p =>
                string.Equals(p?.ToString(), "Justify", StringComparison.OrdinalIgnoreCase) ? EditingCommands.AlignJustify :
                string.Equals(p?.ToString(), "Center", StringComparison.OrdinalIgnoreCase) ? EditingCommands.AlignCenter :
                string.Equals(p?.ToString(), "Right", StringComparison.OrdinalIgnoreCase) ? EditingCommands.AlignRight : EditingCommands.AlignLeft);
        }

        public ICommand ToggleBoldCommand { get; }
        public ICommand ToggleItalicCommand { get; }
        public ICommand ToggleUnderlineCommand { get; }
        public ICommand ChangeTextAlignmentCommand { get; }

        /// <summary>Runs a WPF editing command on the box, whatever has the focus.</summary>
        private class EditingCommand : ICommand
        {
            private readonly RadRichTextBox box;
            private readonly Func<object, RoutedUICommand> command;

            public EditingCommand(RadRichTextBox box, Func<object, RoutedUICommand> command)
            {
                this.box = box;
                this.command = command;
            }

            /// <summary>
            /// This stub never raises this event, so a bound button keeps the enabled state it read
            /// when bound, even after IsReadOnly changes; Telerik's commands report such changes so
            /// that buttons are queried again.
            /// </summary>
            public event EventHandler CanExecuteChanged { add { } remove { } }

            public bool CanExecute(object parameter) => !box.IsReadOnly;

            public void Execute(object parameter)
            {
                command(parameter).Execute(null, box);
                box.Focus();
            }
        }
    }
}
