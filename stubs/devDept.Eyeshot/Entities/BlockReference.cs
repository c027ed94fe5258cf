// Stand-in for devDept.Eyeshot.Entities.BlockReference: a placed copy of a named block of the
// scene (the block's entities) under a transformation.
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    [Serializable]
    public class BlockReference : Entity
    {
        public string BlockName { get; set; }
        public Transformation Transformation { get; set; } = new Identity();

        public BlockReference(string blockName, Transformation transformation)
        {
            BlockName = blockName;
            Transformation = transformation ?? new Identity();
        }

        /// <summary>Copies of the block's entities (a block being the entities listed under its name),
        /// placed by the transformation; nested references are exploded in turn when asked.</summary>
        public Entity[] Explode(IDictionary<string, object> blocks, bool convertText = false, bool explodeNestedInstances = false, object layers = null)
        {
            List<Entity> result = new List<Entity>();
            if (!blocks.TryGetValue(BlockName, out object block) || !(block is IEnumerable<Entity> entities)) return result.ToArray();
            foreach (Entity e in entities)
            {
                IEnumerable<Entity> parts = explodeNestedInstances && e is BlockReference r ? r.Explode(blocks, convertText, true, layers) : new[] { (Entity)e.Clone() };
                foreach (Entity p in parts)
                {
                    p.TransformBy(Transformation);
                    result.Add(p);
                }
            }
            return result.ToArray();
        }

        public override object Clone()
        {
            BlockReference b = new BlockReference(BlockName, new Transformation(Transformation.Matrix));
            CopyTo(b);
            return b;
        }
    }
}
