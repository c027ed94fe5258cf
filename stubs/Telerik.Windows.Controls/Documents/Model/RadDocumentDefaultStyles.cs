// Stand-in for Telerik's document model: names of the built-in styles.
namespace Telerik.Windows.Documents.Model
{
    public static class RadDocumentDefaultStyles
    {
        public const string TableGridLightStyleName = "TableGridLight";
    }
}
