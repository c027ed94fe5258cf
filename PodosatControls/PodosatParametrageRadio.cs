using System.Linq;
using System.Windows.Controls;
using P7DataCenter;

namespace PodosatControls
{
    /// <summary>
    /// A choice of a profile parameter: a radio button labelled by the caption of the family and code, checked
    /// where the parameter of the profile at work holds the code. Choosing it unchecks its neighbours and
    /// raises Checked.
    /// </summary>
    public class PodosatParametrageRadio : UserControl
    {
        public delegate void CheckedEventHandler(object sender);

        public event CheckedEventHandler Checked;

        private readonly PodosatRadioButton radio = new PodosatRadioButton();

        public string Code { get; }

        public bool IsChecked { get => radio.Checked; set => radio.Checked = value; }

        public PodosatParametrageRadio(string family, string code, string parameterName)
        {
            Code = code;
            radio.Content = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, family, code);
            radio.Checked = PodosatDataProvider.GetParameterByProfil(Tools.CurrentPrat?.Prac_ProfilID, parameterName)?.Param_Value == code;
            radio.Click += sender =>
            {
                foreach (PodosatParametrageRadio other in ((Parent as Panel)?.Children.OfType<PodosatParametrageRadio>() ?? Enumerable.Empty<PodosatParametrageRadio>()).Where(ro => ro != this))
                {
                    other.IsChecked = false;
                }
                Checked?.Invoke(this);
            };
            Content = radio;
        }
    }
}
