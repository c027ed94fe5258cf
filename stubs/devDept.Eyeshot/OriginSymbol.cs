// Stand-in for devDept.Eyeshot.OriginSymbol: a viewport's origin mark (shown or not).
namespace devDept.Eyeshot
{
    public class OriginSymbol
    {
        public bool Visible { get; set; } = true;
    }
}
