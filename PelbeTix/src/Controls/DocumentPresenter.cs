/*
 * A button that shows a document's FriendlyName in bold above its wrapped Informations. On click
 * it raises DocumentClicked with the DocumentInfo it was built from.
 */
using PelbeTix.Model;
using System.Windows;
using System.Windows.Controls;

namespace PelbeTix.Controls
{
    /// <summary>One document of a group: its name over its details; a click picks it.</summary>
    public class DocumentPresenter : Button
    {
        public delegate void DocumentClickedEventHandler(DocumentInfo info);
        public event DocumentClickedEventHandler DocumentClicked;

        public DocumentInfo Info { get; }

        public DocumentPresenter(DocumentInfo info)
        {
            Info = info;
            HorizontalContentAlignment = HorizontalAlignment.Left;
            // The texts are copied into the TextBlocks once, so later changes to info's properties
            // do not show.
            StackPanel sp = new StackPanel { Margin = new Thickness(4) };
            sp.Children.Add(new TextBlock { Text = info.FriendlyName, FontWeight = FontWeights.Bold });
            sp.Children.Add(new TextBlock { Text = info.Informations, TextWrapping = TextWrapping.Wrap });
            Content = sp;
        }

        protected override void OnClick()
        {
            base.OnClick();
            // Raised after the base handling, so Click handlers run first; with no subscriber it
            // does nothing.
            DocumentClicked?.Invoke(Info);
        }
    }
}
