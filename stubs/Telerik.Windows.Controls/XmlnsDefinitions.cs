// Stand-in for Telerik UI for WPF: the XAML namespace of its controls.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls.Docking")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls.Input")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls.ScheduleView")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls.GridView")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls.Charting")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls.RichTextBoxUI")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Documents.UI")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Data")]

// The code that XAML compiles to names each namespace above: each must hold a type, even before a stub needs it.
namespace Telerik.Windows.Controls.Docking { internal static class NamespaceAnchor { } }
namespace Telerik.Windows.Controls.Input { internal static class NamespaceAnchor { } }
namespace Telerik.Windows.Controls.ScheduleView { internal static class NamespaceAnchor { } }
namespace Telerik.Windows.Controls.GridView { internal static class NamespaceAnchor { } }
namespace Telerik.Windows.Controls.Charting { internal static class NamespaceAnchor { } }
namespace Telerik.Windows.Controls.RichTextBoxUI { internal static class NamespaceAnchor { } }
namespace Telerik.Windows.Documents.UI { internal static class NamespaceAnchor { } }
namespace Telerik.Windows.Data { internal static class NamespaceAnchor { } }
