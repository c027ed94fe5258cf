// Stand-in for devDept.Eyeshot.WorkCompletedEventArgs: the work that a scene has finished.
using System;

namespace devDept.Eyeshot
{
    public class WorkCompletedEventArgs : EventArgs
    {
        public WorkCompletedEventArgs(WorkUnit workUnit) { WorkUnit = workUnit; }
        public WorkUnit WorkUnit { get; }
    }
}
