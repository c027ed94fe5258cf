/*
 * Keeps an angle graphic's bounds, line width and colour as plain settable properties. The
 * constructor copies them from a GraphicsAngle, and CreateGraphics turns them back into a new
 * GraphicsAngle.
 */
namespace PrideVik.LIB.Controls.Drawings
{
    public class PropertiesGraphicsAngle : PropertiesGraphicsBase
    {
        double left;
        double top;
        double right;
        double bottom;
        double lineWidth;
        System.Windows.Media.Color objectColor;

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create instances; every value
        /// is left at its default.
        /// </summary>
        public PropertiesGraphicsAngle() { }

        /// <summary>
        /// Copies the public values along with the base class's internal id, selection flag and
        /// scale; a null angle throws ArgumentNullException.
        /// </summary>
        public PropertiesGraphicsAngle(GraphicsAngle angle)
        {
            if (angle == null)
            {
                throw new System.ArgumentNullException("angle");
            }

            this.left = angle.Left;
            this.top = angle.Top;
            this.right = angle.Right;
            this.bottom = angle.Bottom;
            this.lineWidth = angle.LineWidth;
            this.objectColor = angle.ObjectColor;
            this.actualScale = angle.ActualScale;
            this.ID = angle.Id;
            this.selected = angle.IsSelected;
        }

        public override GraphicsBase CreateGraphics()
        {
            var graphics = new GraphicsAngle(this.left, this.top, this.right, this.bottom, this.lineWidth, this.objectColor, this.actualScale);
            // An ID of 0 means no id was copied, for example after XML deserialization, which
            // skips the XmlIgnore fields; in that case the new graphic keeps its own id and
            // selection state.
            if (this.ID != 0)
            {
                graphics.Id = this.ID;
                graphics.IsSelected = this.selected;
            }
            return graphics;
        }

        public double Left
        {
            get { return this.left; }
            set { this.left = value; }
        }

        public double Top
        {
            get { return this.top; }
            set { this.top = value; }
        }

        public double Right
        {
            get { return this.right; }
            set { this.right = value; }
        }

        public double Bottom
        {
            get { return this.bottom; }
            set { this.bottom = value; }
        }

        public double LineWidth
        {
            get { return this.lineWidth; }
            set { this.lineWidth = value; }
        }

        public System.Windows.Media.Color ObjectColor
        {
            get { return this.objectColor; }
            set { this.objectColor = value; }
        }
    }
}
