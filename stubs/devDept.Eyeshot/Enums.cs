// Stand-in for devDept.Eyeshot's enumerations that the code names.
namespace devDept.Eyeshot
{
    public enum actionType { None, Rotate, RotateView, Pan, Zoom, ZoomWindow, SelectByPick, SelectVisibleByPick, SelectByBox, SelectVisibleByBox, SelectAll, EdgeSelection }
    public enum viewType { Top, Bottom, Front, Rear, Left, Right, Isometric, Trimetric, Dimetric, Other }
    public enum coordinateSystemPositionType { TopLeft, TopRight, BottomLeft, BottomRight }
    public enum shadowType { None, SimpleOnFloor, Realistic }
    public enum backgroundStyleType { Solid, LinearGradient, CubicGradient, Image }
    public enum displayType { Wireframe, Shaded, Rendered, Flat, HiddenLines }
}
