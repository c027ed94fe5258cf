// Stand-in for devDept.Eyeshot.RenderedSettings: the rendered display's options.
namespace devDept.Eyeshot
{
    public class RenderedSettings : DisplayModeSettings
    {
        public shadowType ShadowMode { get; set; } = shadowType.None;
    }
}
