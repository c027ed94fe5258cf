// Stand-in for devDept.Graphics.Material: a named material and its colour (the texture is not kept: the viewport is a plain stand-in).
using System;
using System.Drawing;

namespace devDept.Graphics
{
    [Serializable]
    public class Material
    {
        public string Name { get; set; }
        public Color Diffuse { get; set; } = Color.White;
        public Material(string name, Image texture) { Name = name; }
    }
}
