namespace Torravex2D
{
    /// <summary>The tools of the drawing surface ucDraw.</summary>
    public enum ToolType
    {
        tsPenAdvanced,
        tsRubber,
        tsZoom,
        tsLine,
        tsRect
    }
}
