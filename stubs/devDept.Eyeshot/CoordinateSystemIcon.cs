// Stand-in for devDept.Eyeshot.CoordinateSystemIcon: a viewport's axes icon, with the entities it shows.
namespace devDept.Eyeshot
{
    public class CoordinateSystemIcon
    {
        public bool Visible { get; set; } = true;
        public coordinateSystemPositionType Position { get; set; } = coordinateSystemPositionType.BottomLeft;
        public EntityList Entities { get; } = new EntityList();
    }
}
