using P7DataCenter;

namespace PodosatControls.SecondaryControls
{
    /// <summary>
    /// A caption of a settings list (family and code) that the profile shows or hides: checked unless the
    /// profile's parameter named by the caption's code says False; a click on the box stores the choice.
    /// </summary>
    public class CheckableLine : CheckableItemLine
    {
        private readonly string profilID;

        public string Code => ItemID;

        public CheckableLine(string family, string code, string profilID)
            : base(family, code, PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, family, code), Shown(family, code, profilID), false)
        {
            this.profilID = profilID;
        }

        private static bool Shown(string family, string code, string profilID)
        {
            return PodosatDataProvider.GetParameterByProfil(profilID, code)?.Param_Value?.ToLower() != "false";
        }

        protected override void OnChecked()
        {
            PodosatDataProvider.InsertOrUpdateParameter(new Parameter { Param_AgencyID = Tools.CurrentPrat.Prac_AgencyID, Param_ProfilID = profilID, Param_Name = Code, Param_Value = IsChecked.ToString() }, Tools.CurrentPrat.Prac_ID);
            base.OnChecked();
        }
    }
}
