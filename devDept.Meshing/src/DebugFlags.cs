// Own code written for the missing switch DebugFlags: whether the kernel's debugging shortcuts are
// on. They are off in this build, so every search runs in full.

namespace devDept.Meshing
{
    internal static class DebugFlags
    {
        public static bool Enabled()
        {
            return false;
        }
    }
}
