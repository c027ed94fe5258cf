using System;

namespace PrideVik.LIB.Classes
{
    /// <summary>
    /// The warped base of a foot scan, kept with the scan when it is saved (its mesh itself is
    /// saved beside the project, see DoubleDisplayHelper).
    /// </summary>
    [Serializable]
    public class WarpedBase
    {
    }
}
