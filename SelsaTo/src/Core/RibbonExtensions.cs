using System;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using P7DataCenter;
using PodosatControls;

namespace SelsaTo.Core
{
    /// <summary>
    /// Gives ribbon items and menu items the texts and icons of an item name: the caption of the code &lt;name&gt; (label,
    /// tooltip title) and TOOLTIP_&lt;name&gt; (tooltip text) of family "captions", and the editor's icons of the name.
    /// </summary>
    public static class RibbonExtensions
    {
        [Flags]
        public enum RibbonButtonResource
        {
            Label = 1,
            LargeImageSource = 2,
            SmallImageSource = 4,
            ToolTipTitle = 8,
            ToolTipDescription = 16,
            KeyTip = 32,
            All = Label | LargeImageSource | SmallImageSource | ToolTipTitle | ToolTipDescription | KeyTip
        }

        [Flags]
        public enum RibbonMenuItemResource
        {
            Header = 1,
            ImageSource = 2,
            ToolTipTitle = 4,
            ToolTipDescription = 8,
            KeyTip = 16,
            All = Header | ImageSource | ToolTipTitle | ToolTipDescription | KeyTip
        }

        private static string Caption(string code)
        {
            return PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, code, "captions");
        }

        public static void Apply(this RibbonButton button, string resourceID, float dpi, RibbonButtonResource resources)
        {
            if (resources.HasFlag(RibbonButtonResource.Label)) button.Label = Caption(resourceID);
            if (resources.HasFlag(RibbonButtonResource.ToolTipTitle)) button.ToolTipTitle = Caption(resourceID);
            if (resources.HasFlag(RibbonButtonResource.ToolTipDescription)) button.ToolTipDescription = Caption("TOOLTIP_" + resourceID);
            if (resources.HasFlag(RibbonButtonResource.KeyTip)) button.KeyTip = Caption("KEYTIP_" + resourceID);
            if (resources.HasFlag(RibbonButtonResource.SmallImageSource)) button.SmallImageSource = TXTextControl.WPF.ResourceProvider.GetSmallIcon(resourceID, dpi);
            if (resources.HasFlag(RibbonButtonResource.LargeImageSource)) button.LargeImageSource = TXTextControl.WPF.ResourceProvider.GetLargeIcon(resourceID, dpi);
        }

        public static void Apply(this RibbonMenuItem item, string resourceID, float dpi, RibbonMenuItemResource resources, RibbonImageSize imageSize)
        {
            if (resources.HasFlag(RibbonMenuItemResource.Header)) item.Header = Caption(resourceID);
            if (resources.HasFlag(RibbonMenuItemResource.ToolTipTitle)) item.ToolTipTitle = Caption(resourceID);
            if (resources.HasFlag(RibbonMenuItemResource.ToolTipDescription)) item.ToolTipDescription = Caption("TOOLTIP_" + resourceID);
            if (resources.HasFlag(RibbonMenuItemResource.KeyTip)) item.KeyTip = Caption("KEYTIP_" + resourceID);
            if (resources.HasFlag(RibbonMenuItemResource.ImageSource))
                item.ImageSource = imageSize == RibbonImageSize.Large ? TXTextControl.WPF.ResourceProvider.GetLargeIcon(resourceID, dpi) : TXTextControl.WPF.ResourceProvider.GetSmallIcon(resourceID, dpi);
        }

        /// <summary>A context menu item: its header and small icon.</summary>
        public static void Apply(this MenuItem item, string resourceID, float dpi)
        {
            item.Header = Caption(resourceID);
            item.Icon = new Image { Source = TXTextControl.WPF.ResourceProvider.GetSmallIcon(resourceID, dpi) };
        }
    }
}
