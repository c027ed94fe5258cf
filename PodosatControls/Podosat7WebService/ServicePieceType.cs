// Stand-in for an enumeration of the program's web service: the kinds of correction piece.
namespace PodosatControls.Podosat7WebService
{
    public enum ServicePieceType
    {
        None,
        ANTERIEUR,
        MEDIANS,
        POST_TAL,
        MONO,
        HOLLOWING,
        CORRECTION_SHAPED,
        CORRECTION_MOLDED,
        Other
    }
}
