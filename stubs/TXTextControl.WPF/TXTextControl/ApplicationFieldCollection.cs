// Stand-in for TX Text Control's TXTextControl.ApplicationFieldCollection: the fields of the document.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using TXTextControl.WPF;

namespace TXTextControl
{
    /// <summary>
    /// Fields are found by walking the control's paragraphs for inline containers whose Tag is an
    /// ApplicationField. Count and enumeration repeat that walk on each call, and Remove returns
    /// false for a field that is not found or not deleteable.
    /// </summary>
    public class ApplicationFieldCollection : IEnumerable<ApplicationField>
    {
        private readonly TextControl control;

        internal ApplicationFieldCollection(TextControl control)
        {
            this.control = control;
        }

        public int Count => this.Count();

        /// <summary>Inserts the field at the input position.</summary>
        public bool Add(ApplicationField field)
        {
            control.InsertAtInputPosition(TextControl.CreateFieldInline(field));
            return true;
        }

        /// <summary>The field beside the input position; null where there is none.</summary>
        public ApplicationField GetItem()
        {
            TextPointer caret = control.CaretPosition;
            return ((caret.GetAdjacentElement(LogicalDirection.Backward) as InlineUIContainer)?.Tag as ApplicationField)
                ?? ((caret.GetAdjacentElement(LogicalDirection.Forward) as InlineUIContainer)?.Tag as ApplicationField);
        }

        public bool Remove(ApplicationField field)
        {
            InlineUIContainer container = Containers().FirstOrDefault(ro => ro.Tag == field);
            if (container == null || !field.Deleteable) return false;
            container.SiblingInlines.Remove(container);
            return true;
        }

        private IEnumerable<InlineUIContainer> Containers()
        {
            return control.Paragraphs().SelectMany(p => TextControl.Inlines(p.Inlines)).OfType<InlineUIContainer>().Where(ro => ro.Tag is ApplicationField);
        }

        public IEnumerator<ApplicationField> GetEnumerator()
        {
            return Containers().Select(ro => (ApplicationField)ro.Tag).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
