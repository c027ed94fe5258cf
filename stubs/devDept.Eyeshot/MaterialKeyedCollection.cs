// Stand-in for devDept.Eyeshot.MaterialKeyedCollection: a scene's materials, by name.
using System.Collections.ObjectModel;
using devDept.Graphics;

namespace devDept.Eyeshot
{
    public class MaterialKeyedCollection : KeyedCollection<string, Material>
    {
        protected override string GetKeyForItem(Material item) => item.Name;

        /// <summary>Adds a material of the name with the picture as its texture.</summary>
        public void Add(string name, System.Drawing.Image texture) => Add(new Material(name, texture));
    }
}
