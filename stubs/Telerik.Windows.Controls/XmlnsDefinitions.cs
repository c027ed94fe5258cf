// Stand-in for Telerik UI for WPF: the XAML namespace of its controls.
// Only namespaces that hold a type of this assembly are named: the XAML compiler writes a using for
// each, and a namespace without types breaks every page that uses the Telerik XAML namespace. Add
// the line of a namespace (Docking, Input, ScheduleView, GridView, Data …) with its first type.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Documents.UI")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls.ScheduleView")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls.ScheduleView.ICalendar")]
