// Stand-in for devDept.Eyeshot.HiddenLinesViewOnPaper: the work that makes a hidden-lines view for
// printing. The hidden-lines renderer is not rebuilt: the work makes nothing, then completes.
namespace devDept.Eyeshot
{
    public class HiddenLinesViewOnPaper : WorkUnit
    {
        private readonly HiddenLinesViewSettings settings;

        public HiddenLinesViewOnPaper(HiddenLinesViewSettings settings) { this.settings = settings; }

        public override void DoWork() => WorkCompleted(settings.Environment);

        protected virtual void WorkCompleted(Environment environment) { }
    }
}
