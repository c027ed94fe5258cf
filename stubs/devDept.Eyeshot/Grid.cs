// Stand-in for devDept.Eyeshot.Grid: a viewport's grid (shown or not).
namespace devDept.Eyeshot
{
    public class Grid
    {
        public bool Visible { get; set; } = true;
        public bool AutoSize { get; set; }
    }
}
