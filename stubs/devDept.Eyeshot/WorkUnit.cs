// Stand-in for devDept.Eyeshot.WorkUnit: a piece of work that a scene runs (StartWork).
namespace devDept.Eyeshot
{
    public abstract class WorkUnit
    {
        public abstract void DoWork();
    }
}
