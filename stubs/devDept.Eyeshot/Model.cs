// Stand-in for devDept.Eyeshot.Model: the scene control of the code's views (see Environment).
namespace devDept.Eyeshot
{
    public class Model : Environment
    {
    }
}
