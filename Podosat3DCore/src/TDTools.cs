/*
 * Holds shared tuning coefficients as mutable static fields, plus the scan acquisition type enum.
 */
using devDept.Geometry;

namespace Podosat3DCore.Core
{
    public static class TDTools
    {
        /// <summary>
        /// Not readonly, so any assignment changes the value for every caller.
        /// </summary>
        public static double CorrectionCoeficiant = 0.6;
        public static double FootCoeficiant = 0.05;
        public static double ArchHeightCoeficiant = 1;


       public enum AcquistionType
        {
            TreeD,         
            TwoD,
            None
        }

    }
}
