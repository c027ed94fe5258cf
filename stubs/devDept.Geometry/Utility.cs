// Stand-in for devDept.Geometry.Utility: angle conversions and number helpers.
using System;

namespace devDept.Geometry
{
    public static class Utility
    {
        public static double DegToRad(double degrees) => degrees * Math.PI / 180.0;

        /// <summary>value held within min..max.</summary>
        public static void LimitRange<T>(T min, ref T value, T max) where T : IComparable<T>
        {
            if (value.CompareTo(min) < 0) value = min;
            if (value.CompareTo(max) > 0) value = max;
        }
    }
}
