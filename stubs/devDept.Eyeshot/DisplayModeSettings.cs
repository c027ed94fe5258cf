// Stand-in for devDept.Eyeshot.DisplayModeSettings: the options of a display mode.
namespace devDept.Eyeshot
{
    public class DisplayModeSettings
    {
        public bool ShowEdges { get; set; } = true;
    }
}
