using System.Globalization;
using System.Linq;
using System.Text;

namespace PodosatControls
{
    public static partial class Tools
    {
        /// <summary>The text without its accents ("Élodie" gives "Elodie"); empty for no text.</summary>
        public static string RemoveAccents(this string text)
        {
            if (text == null) return string.Empty;
            string decomposed = text.Normalize(NormalizationForm.FormD);
            return new string(decomposed.Where(ro => CharUnicodeInfo.GetUnicodeCategory(ro) != UnicodeCategory.NonSpacingMark).ToArray()).Normalize(NormalizationForm.FormC);
        }
    }
}
