// Stand-in for Telerik UI for WPF: the XAML namespace of the rich text box ribbon.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls.RichTextBoxUI")]
