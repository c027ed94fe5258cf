// Stand-in for devDept.Graphics.Material: a named material with its texture image and colours.
using System;
using System.Drawing;

namespace devDept.Graphics
{
    [Serializable]
    public class Material
    {
        public string Name { get; set; }
        public string Description { get; set; }
        [NonSerialized] private Image textureImage;
        public Image TextureImage { get => textureImage; set => textureImage = value; }
        public Color Diffuse { get; set; } = Color.White;
        public Color Ambient { get; set; } = Color.Gray;
        public Color Specular { get; set; } = Color.White;
        public float Shininess { get; set; }
        public float Transparency { get; set; }
        public Material() { }
        public Material(string name) { Name = name; }
        public Material(string name, Image texture) { Name = name; TextureImage = texture; }
        public Material(string name, Color diffuse) { Name = name; Diffuse = diffuse; }
        public Material(string name, Color ambient, Color diffuse, Color specular, float shininess = 0, float transparency = 0)
        {
            Name = name; Ambient = ambient; Diffuse = diffuse; Specular = specular; Shininess = shininess; Transparency = transparency;
        }
    }
}
