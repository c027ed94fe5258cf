using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using P7DataCenter;
using P7DataCenter.CustomClasses;

namespace PodosatControls
{
    /// <summary>Labels screens and fills lists from the captions, in the language at work.</summary>
    public static class MultiLanguageHelper
    {
        /// <summary>
        /// Gives each named element under the root the caption of family screenName whose code is the
        /// element's name: a TextBlock's text, a header, or a content control's text.
        /// </summary>
        public static void InitialiseUserInterface(DependencyObject root, string screenName)
        {
            Dictionary<string, string> texts = new Dictionary<string, string>();
            foreach (CustomCaption caption in PodosatDataProvider.GetCaptionsByFamily(screenName))
            {
                string text = PodosatDataProvider.CaptionText(caption, Tools.CurrentLanguage);
                if (caption.Capt_Code != null && text != null) texts[caption.Capt_Code] = text;
            }
            Label(root, texts);
        }

        /// <summary>Where the family has no caption of the element's name, an element that has no text gets its name, as a caption lookup gives the code.</summary>
        private static void Label(DependencyObject element, Dictionary<string, string> texts)
        {
            if (element is FrameworkElement fe && !string.IsNullOrEmpty(fe.Name))
            {
                bool captioned = texts.TryGetValue(fe.Name, out string text);
                if (!captioned) text = fe.Name;
                if (fe is TextBlock tb) { if (captioned || string.IsNullOrEmpty(tb.Text)) tb.Text = text; }
                else if (fe is HeaderedContentControl hcc) { if (captioned || IsEmpty(hcc.Header)) hcc.Header = text; }
                else if (fe is HeaderedItemsControl hic) { if (captioned || IsEmpty(hic.Header)) hic.Header = text; }
                else if (fe is ContentControl cc && (captioned ? cc.Content == null || cc.Content is string : IsEmpty(cc.Content))) cc.Content = text;
            }
            foreach (object child in LogicalTreeHelper.GetChildren(element))
            {
                if (child is DependencyObject d) Label(d, texts);
            }
        }

        private static bool IsEmpty(object content)
        {
            return content == null || content as string == "";
        }

        /// <summary>The caption of the family and code in a list of captions, in the language at work.</summary>
        public static string GetCaption(List<CustomCaption> captions, string family, string code)
        {
            CustomCaption caption = captions?.FirstOrDefault(ro => ro.Capt_Family == family && ro.Capt_Code == code);
            return caption == null ? PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, family, code) : GetCaptionCurrentDisplay(caption, Tools.CurrentLanguage);
        }

        public static string GetCaptionCurrentDisplay(CustomCaption caption, string language)
        {
            return PodosatDataProvider.CaptionText(caption, language) ?? caption.Capt_Code;
        }

        /// <summary>Fills a combo box with the captions of a family (CaptionVM items, value: the code) and selects selectedValue.</summary>
        public static void FillCombobox(ComboBox combobox, string family, string selectedValue, bool addBlank = false, bool alphabetical = false)
        {
            List<CaptionVM> items = PodosatDataProvider.GetCaptionsByFamily(family).Select(ro => new CaptionVM { Family = family, Display = GetCaptionCurrentDisplay(ro, Tools.CurrentLanguage), Code = ro.Capt_Code }).ToList();
            if (alphabetical) items = items.OrderBy(ro => ro.Display).ToList();
            if (addBlank) items.Insert(0, new CaptionVM { Family = family, Display = "", Code = "" });
            combobox.DisplayMemberPath = "Display";
            combobox.SelectedValuePath = "Code";
            combobox.ItemsSource = items;
            combobox.SelectedValue = selectedValue;
        }
    }
}
