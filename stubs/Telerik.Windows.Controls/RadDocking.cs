// Stand-in for Telerik's RadDocking: shows its document host, and saves and loads the layout of
// its panes as XML, each pane known by its SerializationTag. Loading applies each tagged pane's
// saved state (hidden, header); it does not move panes, and no docking by drag is rebuilt.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Xml.Linq;

namespace Telerik.Windows.Controls
{
    public class RadDocking : ContentControl
    {
        public static readonly DependencyProperty SerializationTagProperty = DependencyProperty.RegisterAttached(
            "SerializationTag", typeof(string), typeof(RadDocking), new PropertyMetadata(null));

        public static string GetSerializationTag(DependencyObject element)
        {
            return (string)element.GetValue(SerializationTagProperty);
        }

        public static void SetSerializationTag(DependencyObject element, string value)
        {
            element.SetValue(SerializationTagProperty, value);
        }

        /// <summary>Raised when the user has moved, docked or closed a pane.</summary>
        public event EventHandler LayoutChangeEnded;

        public object DocumentHost
        {
            get { return Content; }
            set { Content = value; }
        }

        /// <summary>Writes the layout to the stream, which stays open at the end of what was written.</summary>
        public void SaveLayout(Stream destination)
        {
            XElement host = new XElement("DocumentHost");
            if (DocumentHost is DependencyObject root) host.Add(Serialize(root));
            XDocument layout = new XDocument(new XDeclaration("1.0", "utf-8", null), new XElement("RadDocking", host));
            using (XmlWriter writer = XmlWriter.Create(destination, new XmlWriterSettings { CloseOutput = false, Encoding = new UTF8Encoding(false) }))
            {
                layout.Save(writer);
            }
        }

        /// <summary>Applies the saved state of each pane of the layout that has the same tag here.</summary>
        public void LoadLayout(Stream source)
        {
            XDocument layout = XDocument.Load(source);
            Dictionary<string, RadPane> panes = new Dictionary<string, RadPane>();
            CollectPanes(this, panes);
            foreach (XElement saved in layout.Descendants("RadPane"))
            {
                string tag = (string)saved.Attribute("SerializationTag");
                if (tag == null || !panes.TryGetValue(tag, out RadPane pane)) continue;
                pane.IsHidden = string.Equals((string)saved.Attribute("IsHidden"), "True", StringComparison.OrdinalIgnoreCase);
                if (saved.Attribute("Header") != null) pane.Header = (string)saved.Attribute("Header");
            }
        }

        private static XElement Serialize(DependencyObject element)
        {
            if (element is RadPane pane)
            {
                XElement saved = new XElement("RadPane", new XAttribute("SerializationTag", GetSerializationTag(pane) ?? ""));
                if (pane.IsHidden) saved.Add(new XAttribute("IsHidden", "True"));
                if (pane.Header is string header) saved.Add(new XAttribute("Header", header));
                return saved;
            }
            XElement container = new XElement(element is RadSplitContainer ? "RadSplitContainer" : "RadPaneGroup");
            if (element is RadSplitContainer split) container.Add(new XAttribute("Orientation", split.Orientation));
            container.Add(new XElement("Items", LogicalTreeHelper.GetChildren(element).OfType<DependencyObject>()
                .Where(child => child is RadPane || child is RadPaneGroup || child is RadSplitContainer).Select(Serialize)));
            return container;
        }

        private static void CollectPanes(DependencyObject element, Dictionary<string, RadPane> panes)
        {
            foreach (DependencyObject child in LogicalTreeHelper.GetChildren(element).OfType<DependencyObject>())
            {
                if (child is RadPane pane && GetSerializationTag(pane) != null) panes[GetSerializationTag(pane)] = pane;
                CollectPanes(child, panes);
            }
        }
    }
}
