namespace Podosat3DCore.Enums
{
    /// <summary>The foot that a scan or a wrap is for.</summary>
    public enum FootSide { Left, Right }
}
