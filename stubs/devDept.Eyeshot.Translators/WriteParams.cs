// Stand-in for devDept.Eyeshot.Translators.WriteParams: what a writer writes: the entities of a
// scene (or only its selected ones).
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot.Translators
{
    public class WriteParams
    {
        private readonly IEnumerable<Entity> entities;

        public WriteParams(Environment Entities, bool permanentFile = false) { entities = Entities.Entities; }
        public WriteParams(IEnumerable<Entity> entities) { this.entities = entities; }

        public bool SelectedOnly { get; set; }

        /// <summary>Entities written beside those of the scene.</summary>
        public List<Entity> Entities { get; } = new List<Entity>();

        internal IEnumerable<Entity> Items => entities.Where(e => !SelectedOnly || e.Selected).Concat(Entities);
    }
}
