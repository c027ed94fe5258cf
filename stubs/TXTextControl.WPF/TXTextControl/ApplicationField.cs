// Stand-in for TX Text Control's TXTextControl.ApplicationField: a field of a document (e.g. MERGEFIELD with its
// parameters) and the text it shows.
using System;

namespace TXTextControl
{
    public class ApplicationField
    {
        private string text;

        public ApplicationField(ApplicationFieldFormat format, string typeName, string text, string[] parameters)
        {
            Format = format;
            TypeName = typeName;
            this.text = text;
            Parameters = parameters ?? new string[0];
        }

        public ApplicationFieldFormat Format { get; private set; }
        public string TypeName { get; private set; }
        public string[] Parameters { get; set; }
        public string Name { get; set; }
        public bool DoubledInputPosition { get; set; }
        public bool Deleteable { get; set; } = true;

        public string Text
        {
            get { return text; }
            set { text = value; TextChanged?.Invoke(this, EventArgs.Empty); }
        }

        /// <summary>Raised when Text changes, so that the control showing the field shows the new text.</summary>
        internal event EventHandler TextChanged;

        /// <summary>The field's code as Word writes it, e.g. " MERGEFIELD PatientLastName ".</summary>
        internal string Instruction => " " + TypeName + (Parameters.Length > 0 ? " " + string.Join(" ", Parameters) : "") + " ";

        /// <summary>A field from Word's field code: its first word is the type, the words that are no switch its parameters.</summary>
        internal static ApplicationField FromInstruction(string instruction, string text)
        {
            string[] words = (instruction ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return null;
            System.Collections.Generic.List<string> parameters = new System.Collections.Generic.List<string>();
            for (int i = 1; i < words.Length; i++)
            {
                if (words[i].StartsWith("\\")) { i++; continue; }
                parameters.Add(words[i].Trim('"'));
            }
            return new ApplicationField(ApplicationFieldFormat.MSWord, words[0], text, parameters.ToArray());
        }
    }
}
