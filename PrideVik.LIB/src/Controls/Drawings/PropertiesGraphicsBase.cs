/*
 * Base for serializable property snapshots of drawn graphics, from which each subclass rebuilds a
 * graphic with CreateGraphics.
 */
using System.Xml.Serialization;

namespace PrideVik.LIB.Controls.Drawings
{
    public abstract class PropertiesGraphicsBase
    {
        [XmlIgnore]
        internal int ID = 0;

        [XmlIgnore]
        internal bool selected = false;

        [XmlIgnore]
        internal double actualScale;

        public abstract GraphicsBase CreateGraphics();
    }
}
