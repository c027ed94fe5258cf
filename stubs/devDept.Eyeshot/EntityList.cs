// Stand-in for devDept.Eyeshot.EntityList: the entities of a scene.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot
{
    public class EntityList : List<Entity>
    {
        public void Add(Entity entity, Color color)
        {
            entity.Color = color;
            entity.ColorMethod = colorMethodType.byEntity;
            Add(entity);
        }

        public void Add(Entity entity, string layerName)
        {
            entity.LayerName = layerName;
            Add(entity);
        }

        public void Add(Entity entity, string layerName, Color color)
        {
            entity.LayerName = layerName;
            Add(entity, color);
        }

        /// <summary>Brings every entity up to date.</summary>
        public void Regen()
        {
            foreach (Entity e in this) e.Regen(0.1);
        }

        /// <summary>
        /// UpdateBoundingBox does nothing in this stub, unlike Eyeshot, which recomputes the list's
        /// bounding box.
        /// </summary>
        public void UpdateBoundingBox() { }
    }
}
