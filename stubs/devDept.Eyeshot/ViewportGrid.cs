// Stand-in for the grid of an Eyeshot viewport (shown or not); named apart from WPF's Grid.
namespace devDept.Eyeshot
{
    public class ViewportGrid
    {
        public bool Visible { get; set; } = true;
        public bool AutoSize { get; set; }
    }
}
