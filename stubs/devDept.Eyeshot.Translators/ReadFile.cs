// Stand-in for devDept.Eyeshot.Translators.ReadFile: reads a scene file that Environment.SaveFile
// wrote (the stand-in's own format) into Entities; GeometryOnly keeps the meshes and solids.
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using devDept.Eyeshot.Entities;
using devDept.Serialization;

namespace devDept.Eyeshot.Translators
{
    public class ReadFile : ReadFileAsync
    {
        private readonly contentType content;

        public ReadFile(string fileName, contentType content = contentType.Full) : base(fileName) { this.content = content; }

        public override void DoWork()
        {
            using (FileStream fs = File.OpenRead(FileName))
                Entities = (Entity[])new BinaryFormatter().Deserialize(fs);
            if (content == contentType.GeometryOnly) Entities = Entities.Where(e => e is Mesh || e is Solid).ToArray();
        }
    }
}
