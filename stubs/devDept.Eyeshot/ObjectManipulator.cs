// Stand-in for devDept.Eyeshot.ObjectManipulator: the viewport's move/rotate/scale handles. It
// keeps its settings; the dragging itself is not rebuilt, so Apply changes nothing.
namespace devDept.Eyeshot
{
    public class ObjectManipulator
    {
        public enum styleType { Solid, Wire }

        public class Handle
        {
            public bool Visible { get; set; } = true;
        }

        public bool Visible { get; set; }
        public bool IsEnabled { get; set; }
        public styleType StyleMode { get; set; }
        public bool ShowOriginalWhileEditing { get; set; }
        public bool ShowDraggedItemOnly { get; set; }
        public Handle TranslateX { get; } = new Handle();
        public Handle TranslateY { get; } = new Handle();
        public Handle TranslateZ { get; } = new Handle();
        public Handle RotateX { get; } = new Handle();
        public Handle RotateY { get; } = new Handle();
        public Handle RotateZ { get; } = new Handle();
        public Handle ScaleX { get; } = new Handle();
        public Handle ScaleY { get; } = new Handle();
        public Handle ScaleZ { get; } = new Handle();

        /// <summary>
        /// Both Enable overloads ignore their arguments and only set IsEnabled, unlike Eyeshot,
        /// which uses them to place the handles.
        /// </summary>
        public void Enable(devDept.Geometry.Transformation initial, bool center) { IsEnabled = true; }
        public void Enable(devDept.Geometry.Transformation initial, bool center, EntityList entities) { IsEnabled = true; }
        public void Apply() { IsEnabled = false; }
        public void Cancel() { IsEnabled = false; }
    }
}
