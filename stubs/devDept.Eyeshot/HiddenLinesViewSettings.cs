// Stand-in for devDept.Eyeshot.HiddenLinesViewSettings: what a hidden-lines print view is made from.
namespace devDept.Eyeshot
{
    public class HiddenLinesViewSettings
    {
        public Environment Environment { get; }
    }
}
