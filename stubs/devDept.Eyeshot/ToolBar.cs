// Stand-in for devDept.Eyeshot.ToolBar: a viewport's tool bar, as the screen point it covers (none here).
namespace devDept.Eyeshot
{
    public class ToolBar
    {
        public bool Visible { get; set; }

        /// <summary>Whether the screen point falls on the tool bar; a stand-in viewport shows none.</summary>
        public bool Contains(System.Drawing.Point p) => false;
    }
}
