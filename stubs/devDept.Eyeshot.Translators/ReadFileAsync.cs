// Stand-in for devDept.Eyeshot.Translators.ReadFileAsync: a file reader whose DoWork fills
// Entities, which AddToScene then adds to a scene.
using System.Collections.Generic;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot.Translators
{
    public abstract class ReadFileAsync : WorkUnit
    {
        protected ReadFileAsync(string fileName) { FileName = fileName; }

        public string FileName { get; }
        public Entity[] Entities { get; protected set; } = new Entity[0];

        public void AddToScene(Environment environment)
        {
            foreach (Entity e in Entities) environment.Entities.Add(e);
        }

        public void AddToScene(Environment environment, string layerName)
        {
            foreach (Entity e in Entities) environment.Entities.Add(e, layerName);
        }
    }
}
