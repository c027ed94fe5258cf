using System.Globalization;
using System.Windows.Markup;
using PodosatControls;
using Telerik.Windows.Controls;

namespace LanbeTo.Classes
{
    /// <summary>Set-up shared by the report editors.</summary>
    static class PrintingTools
    {
        /// <summary>Gives the editor's spell checking the dictionary of the language at work.</summary>
        public static void LoadDictionary(RadRichTextBox radRichTextBox)
        {
            CultureInfo culture = Tools.GetCulture();
            radRichTextBox.Language = XmlLanguage.GetLanguage(culture.IetfLanguageTag);
        }
    }
}
