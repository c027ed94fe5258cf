/*
 * Serializable named container that collects an ordered list of Eyeshot Point3D coordinates,
 * starting empty when constructed.
 */
using devDept.Geometry;
using System;
using System.Collections.Generic;

namespace PrideVik.LIB.Classes
{
    [Serializable]
    public class CurveObject
    {
        public string Name { get; set; }
        public List<Point3D> Points { get; set; }
        public CurveObject(string _name)
        {
            Name = _name;
            Points = new List<Point3D>();
        }
    }
}
