// Stand-in for Telerik's RadRichTextBoxRibbonUI: the ribbon of a RadRichTextBox, a plain bar here.
namespace Telerik.Windows.Controls.RichTextBoxUI
{
    public class RadRichTextBoxRibbonUI : RadRibbonView
    {
    }
}
