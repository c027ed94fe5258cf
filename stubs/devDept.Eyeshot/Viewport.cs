// Stand-in for devDept.Eyeshot.Viewport: the view of a scene, with its camera, labels, grids and
// icons. Nothing is drawn.
using System.Collections.Generic;
using devDept.Eyeshot.Labels;

namespace devDept.Eyeshot
{
    public class Viewport
    {
        public Camera Camera { get; } = new Camera();
        public LabelList Labels { get; } = new LabelList();
        public List<ViewportGrid> Grids { get; } = new List<ViewportGrid> { new ViewportGrid() };
        public ViewportGrid Grid => Grids[0];
        public CoordinateSystemIcon CoordinateSystemIcon { get; } = new CoordinateSystemIcon();
        public OriginSymbol OriginSymbol { get; } = new OriginSymbol();
        public BackgroundSettings Background { get; } = new BackgroundSettings();
        public ToolBar ToolBar { get; } = new ToolBar();
        public viewType View { get; set; } = viewType.Top;

        /// <summary>The size at which the view prints at the given scale; this viewport draws nothing and has no extent, so it is empty.</summary>
        public System.Drawing.Size GetBitmapSizeToPrintInWorldUnits(System.Drawing.GraphicsUnit unit, devDept.Geometry.linearUnitsType units, double scale) => System.Drawing.Size.Empty;
    }
}
