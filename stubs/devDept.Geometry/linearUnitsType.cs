// Stand-in for devDept.Geometry.linearUnitsType: the length units of a drawing.
namespace devDept.Geometry
{
    public enum linearUnitsType { Millimeters, Centimeters, Meters, Inches, Feet }
}
