// Stand-in for devDept.Eyeshot.MaterialKeyedCollection: a scene's materials, by name.
using System.Collections.ObjectModel;
using devDept.Graphics;

namespace devDept.Eyeshot
{
    public class MaterialKeyedCollection : KeyedCollection<string, Material>
    {
        protected override string GetKeyForItem(Material item) => item.Name;
    }
}
