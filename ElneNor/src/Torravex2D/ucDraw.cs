// Stand-in for the maker's 2D drawing library (Torravex2D), which can't be had: a plain drawing
// surface over one foot's scan. WPF's InkCanvas does the drawing (pen, eraser); lines and rectangles
// are strokes of two and five points; the loupe zooms in on the point clicked (left click) and out
// (right click). The drawings are kept in the XML file named with the image, rewritten after each change.
using ChooseFont;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace Torravex2D
{
    /// <summary>A drawing surface over a foot's image, with its tools, colour and font.</summary>
    public class ucDraw : UserControl
    {
        private readonly Border paper = new Border();
        private readonly InkCanvas ink = new InkCanvas();
        private readonly ScaleTransform scaling = new ScaleTransform(1, 1);
        private readonly Brush backgroundColor = new SolidColorBrush(Color.FromRgb(230, 232, 240));
        private string drawingPath;
        private ToolType tool = ToolType.tsPenAdvanced;
        private Point shapeStart;
        private Stroke shape;
        private DialogDatas font = new DialogDatas { Typeface = new Typeface("Segoe UI"), FaceSize = 14 };

        public ucDraw(string language, string patientName)
        {
            ink.Background = Brushes.Transparent;
            // Every stroke drawn or erased by hand rewrites the whole XML file.
            ink.StrokeCollected += (s, e) => SaveDrawings();
            ink.StrokeErased += (s, e) => SaveDrawings();
            ink.PreviewMouseLeftButtonDown += Ink_PreviewMouseLeftButtonDown;
            ink.PreviewMouseMove += Ink_PreviewMouseMove;
            ink.PreviewMouseLeftButtonUp += Ink_PreviewMouseLeftButtonUp;
            ink.PreviewMouseRightButtonUp += Ink_PreviewMouseRightButtonUp;
            paper.Child = ink;
            paper.Background = backgroundColor;
            paper.RenderTransform = scaling;
            // The zoom is a render transform, so it never changes the layout. The Viewbox still
            // fits the unzoomed image, and ClipToBounds hides what the zoom pushes out.
            Content = new Viewbox { Child = paper, Stretch = Stretch.Uniform, ClipToBounds = true };
            Background = backgroundColor;
            SetColor(Colors.Red);
            SetTool(ToolType.tsPenAdvanced);
        }

        /// <summary>Shows the image (none where the file is missing) and the drawings of its XML file.</summary>
        public void LoadDefaultImage(string imagePath, string xmlPath)
        {
            // SaveDrawings does nothing while this is null. If the XML fails to load, the path
            // stays null and the old file is never overwritten with a partial set.
            drawingPath = null;
            ink.Strokes.Clear();
            if (File.Exists(imagePath))
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri(imagePath);
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.EndInit();
                // The canvas takes the image's size in device-independent units. Without an image
                // it keeps the previous size.
                ink.Width = image.Width;
                ink.Height = image.Height;
                ink.Background = new ImageBrush(image);
            }
            else
            {
                ink.Background = Brushes.Transparent;
            }
            if (File.Exists(xmlPath))
            {
                foreach (XElement line in XDocument.Load(xmlPath).Root.Elements("Stroke"))
                {
                    // Points are "x,y" pairs separated by spaces, read in the invariant culture as
                    // SaveDrawings writes them.
                    StylusPointCollection points = new StylusPointCollection(((string)line.Attribute("Points")).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(p => p.Split(',')).Select(p => new StylusPoint(double.Parse(p[0], CultureInfo.InvariantCulture), double.Parse(p[1], CultureInfo.InvariantCulture))));
                    Stroke stroke = new Stroke(points);
                    stroke.DrawingAttributes.Color = (Color)ColorConverter.ConvertFromString((string)line.Attribute("Color"));
                    stroke.DrawingAttributes.Width = stroke.DrawingAttributes.Height = (double)line.Attribute("Width");
                    stroke.DrawingAttributes.FitToCurve = (bool)line.Attribute("Curve");
                    ink.Strokes.Add(stroke);
                }
            }
            drawingPath = xmlPath;
        }

        private void SaveDrawings()
        {
            if (drawingPath == null) return;
            // Written in the format LoadDefaultImage reads. The colour is #AARRGGBB and numbers
            // use the invariant culture.
            new XDocument(new XElement("Drawing", ink.Strokes.Select(s => new XElement("Stroke",
                new XAttribute("Color", s.DrawingAttributes.Color.ToString()),
                new XAttribute("Width", s.DrawingAttributes.Width),
                new XAttribute("Curve", s.DrawingAttributes.FitToCurve),
                new XAttribute("Points", string.Join(" ", s.StylusPoints.Select(p => p.X.ToString(CultureInfo.InvariantCulture) + "," + p.Y.ToString(CultureInfo.InvariantCulture)))))))).Save(drawingPath);
        }

        public void ResetScaling()
        {
            scaling.ScaleX = scaling.ScaleY = 1;
        }

        public void SetTool(ToolType toolType)
        {
            tool = toolType;
            // Zoom, line and rectangle use None, so the canvas draws nothing itself and the mouse
            // handlers act instead.
            ink.EditingMode = toolType == ToolType.tsPenAdvanced ? InkCanvasEditingMode.Ink : toolType == ToolType.tsRubber ? InkCanvasEditingMode.EraseByStroke : InkCanvasEditingMode.None;
            ink.Cursor = toolType == ToolType.tsZoom ? Cursors.Hand : Cursors.Cross;
        }

        public Color GetColor()
        {
            return ink.DefaultDrawingAttributes.Color;
        }

        public void SetColor(Color color)
        {
            ink.DefaultDrawingAttributes.Color = color;
        }

        public DialogDatas GetDialogDatas()
        {
            return font;
        }

        public void SetFont(FontDialog dialog)
        {
            font = new DialogDatas { Typeface = dialog.Typeface, FaceSize = dialog.FaceSize };
        }

        /// <summary>White under the image, for printing.</summary>
        public void SetBackgroundToWhite()
        {
            paper.Background = Background = Brushes.White;
        }

        public void SetBackgroundToColor()
        {
            paper.Background = Background = backgroundColor;
        }

        /// <summary>The image with its drawings, at the image's size.</summary>
        public FrameworkElement ReturnDrawingCanvas()
        {
            return paper;
        }

        private void Ink_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (tool == ToolType.tsZoom)
            {
                Point centre = e.GetPosition(ink);
                scaling.CenterX = centre.X;
                scaling.CenterY = centre.Y;
                // Each left click zooms ×1.25 around the point clicked, with no upper limit: 1,
                // 1.25, 1.5625.
                scaling.ScaleX = scaling.ScaleY = scaling.ScaleX * 1.25;
            }
            else if (tool == ToolType.tsLine || tool == ToolType.tsRect)
            {
                shapeStart = e.GetPosition(ink);
                // The drawing attributes are cloned, so a later colour change does not change this
                // shape. FitToCurve is off to keep the corners sharp.
                shape = new Stroke(new StylusPointCollection(ShapePoints(shapeStart))) { DrawingAttributes = ink.DefaultDrawingAttributes.Clone() };
                shape.DrawingAttributes.FitToCurve = false;
                ink.Strokes.Add(shape);
                // Capture keeps moves and the release arriving when the pointer leaves the canvas.
                ink.CaptureMouse();
            }
        }

        private void Ink_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (shape != null)
            {
                shape.StylusPoints = new StylusPointCollection(ShapePoints(e.GetPosition(ink)));
            }
        }

        private void Ink_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (shape != null)
            {
                shape = null;
                ink.ReleaseMouseCapture();
                // Strokes added in code do not raise StrokeCollected, so the shape is saved here.
                SaveDrawings();
            }
        }

        private void Ink_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (tool == ToolType.tsZoom && scaling.ScaleX > 1)
            {
                // Each right click divides by 1.25 but never goes below 1: 1.5625, then 1.25, then
                // 1.
                scaling.ScaleX = scaling.ScaleY = Math.Max(1, scaling.ScaleX / 1.25);
            }
        }

        /// <summary>The points of the line or rectangle from the start to the point.</summary>
        private Point[] ShapePoints(Point end)
        {
            // A rectangle uses five points, so the stroke closes back on its start. A line uses
            // two.
            return tool == ToolType.tsLine
                ? new[] { shapeStart, end }
                : new[] { shapeStart, new Point(end.X, shapeStart.Y), end, new Point(shapeStart.X, end.Y), shapeStart };
        }
    }
}
