/*
 * A hidden-lines paper view whose empty WorkCompleted override means the base completion step
 * never runs.
 */
using devDept.Eyeshot;

namespace PrideVik.LIB.Classes
{
    internal class MyHiddenLinesViewPrint : HiddenLinesViewOnPaper
    {
        public MyHiddenLinesViewPrint(HiddenLinesViewSettings data) : base(data)
        {
        }

        protected override void WorkCompleted(devDept.Eyeshot.Environment model)
        {
        }
    }
}
