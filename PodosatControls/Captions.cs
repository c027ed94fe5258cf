using P7DataCenter;

namespace PodosatControls
{
    /// <summary>
    /// The captions that views bind by name through the program's resource "captions"
    /// ({Binding Source={StaticResource captions}, Path=ok}): family "captions", in the language at work.
    /// </summary>
    public class Captions
    {
        public string delete => Caption("delete");
        public string clone => Caption("clone");
        public string print => Caption("print");
        public string ok => Caption("ok");
        public string cancel => Caption("cancel");

        private static string Caption(string code) => PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "captions", code);
    }
}
