/*
 * Holds paths and an ID for a 3D model, with Name taken from the STL path's file name without its
 * extension.
 */
using System.IO;

namespace PrideVik.LIB.Classes
{
    public class Custom3DObject
    {
        public string StlPath { get; set; }
        public string ImagePath { get; set; }
        public string ID { get; set; }
        
        public string Name
        {
            get { return Path.GetFileNameWithoutExtension(StlPath); }
        }
    }
}
