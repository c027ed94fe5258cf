// Stand-in for devDept.Eyeshot.Labels.LabelList: the labels of a viewport.
using System.Collections.Generic;

namespace devDept.Eyeshot.Labels
{
    public class LabelList : List<Label>
    {
        public void Regen() { }
    }
}
