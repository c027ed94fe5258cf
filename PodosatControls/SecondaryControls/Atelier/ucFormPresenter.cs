using PodosatControls.Podosat7WebService;

namespace PodosatControls.SecondaryControls.Atelier
{
    /// <summary>A natural form (or one of its variants) to pick, named by the caption of its ID in the family.</summary>
    public class ucFormPresenter : TemplatePresenter
    {
        public int ID { get; }
        public int ParentID { get; set; }
        public SubFormVM CurrentSubForm { get; set; }

        public ucFormPresenter(int id, string captionFamily)
        {
            ID = id;
            TemplateDisplay = P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, captionFamily, id.ToString());
        }
    }
}
