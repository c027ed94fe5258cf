/*
 * Shows a scan image as the background of a canvas and lets the user drag three 12-pixel square
 * handles over it; two foot angles are computed from the handles and written back to the current
 * ScanResult. SetImage stores the scan, loads the picture and calls DrawAngles, which places the
 * handles at saved HeelRectangle points or default spots and then calls DrawLines. DrawLines draws
 * a dashed vertical axis and two connecting lines, then calls CalculateAngles. A mouse-down on a
 * handle selects it, each canvas mouse move with a handle selected removes the three lines, moves
 * the handle and redraws, and mouse-up clears the selection. The foot that is read and written
 * depends on the control's Tag: the string "left" means the left foot and any other Tag the right
 * foot.
 */
using PrideVik.LIB.Classes;
using devDept.Geometry;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace PrideVik.LIB.Controls.Drawings
{
    /// <summary>
    /// Interaction logic for ucDrawingCanvas.xaml
    /// </summary>
    public partial class ucDrawingCanvas : UserControl
    {
        /// <summary>
        /// Handle being dragged: set by Rect_MouseDown and cleared on mouse-up over a handle or the
        /// axis; while it is null, mouse moves change nothing.
        /// </summary>
        Rectangle selectedRectangle;
        public ScanResult CurrentScan { get; set; }

        public ucDrawingCanvas()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// The path is parsed with UriKind.Absolute, so it must be an absolute URI or full file
        /// path, and the scan is stored first because DrawAngles reads its foot data.
        /// </summary>
        public void SetImage(string path, ScanResult result)
        {
            CurrentScan = result;

            Uri imageUri = new Uri(path, UriKind.Absolute);

            BitmapImage backgroundImage = new BitmapImage();
            backgroundImage.BeginInit();
            // OnLoad reads the whole file during EndInit so the file is not held open afterwards,
            // and IgnoreImageCache makes a repeated call with the same path read the file again
            // instead of reusing a cached bitmap.
            backgroundImage.CacheOption = BitmapCacheOption.OnLoad;
            backgroundImage.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
            backgroundImage.UriSource = imageUri;
            backgroundImage.EndInit();

            brdBg.Background = new ImageBrush(backgroundImage);

            DrawAngles();
        }

        /// <summary>
        /// Clearing the canvas removes the handles and lines, while the positions and angles
        /// already written into CurrentScan stay as they are.
        /// </summary>
        public void ReleaseImage()
        {
            brdBg.Background = new SolidColorBrush(Colors.Black);
            cnvDesign.Children.Clear();
        }

        /// <summary>
        /// Rebuilds the canvas from scratch, adding the handles in the order topRect, pivotRect,
        /// bottomRect; DrawLines and CalculateAngles find them again by these names.
        /// </summary>
        private void DrawAngles()
        {
            cnvDesign.Children.Clear();

            Rectangle rect = new Rectangle();
            rect.Name = "topRect";
            rect.Fill = new SolidColorBrush(Colors.White);
            rect.Width = 12;
            rect.Height = 12;
            // A saved point is used when present; otherwise the handle sits at y = 10 and x = half
            // the canvas width minus 10, so a 400-wide canvas gives x = 190, and before layout,
            // when ActualWidth is 0, x is -10.
            if (this.Tag.ToString() == "left")
            {
                if (this.CurrentScan.LeftFoot.HeelRectangle1 == null)
                {
                    Canvas.SetTop(rect, 10);
                    Canvas.SetLeft(rect, (this.cnvDesign.ActualWidth / 2) - 10);
                }
                else
                {
                    Canvas.SetTop(rect, this.CurrentScan.LeftFoot.HeelRectangle1.Y);
                    Canvas.SetLeft(rect, this.CurrentScan.LeftFoot.HeelRectangle1.X);
                }
            }
            else
            {
                if (this.CurrentScan.RightFoot.HeelRectangle1 == null)
                {
                    Canvas.SetTop(rect, 10);
                    Canvas.SetLeft(rect, (this.cnvDesign.ActualWidth / 2) - 10);
                }
                else
                {
                    Canvas.SetTop(rect, this.CurrentScan.RightFoot.HeelRectangle1.Y);
                    Canvas.SetLeft(rect, this.CurrentScan.RightFoot.HeelRectangle1.X);
                }
            }
            rect.Stroke = new SolidColorBrush(Colors.DarkGreen);
            rect.StrokeThickness = 2;
            // Both handlers are attached to every handle so any of them can be picked up and
            // dropped.
            rect.MouseDown += Rect_MouseDown;
            rect.MouseUp += Rect_MouseUp;
            cnvDesign.Children.Add(rect);

            Rectangle rect2 = new Rectangle();
            rect2.Width = 12;
            rect2.Fill = new SolidColorBrush(Colors.White);
            rect2.Name = "pivotRect";
            rect2.Height = 12;
            if (this.Tag.ToString() == "left")
            {
                if (this.CurrentScan.LeftFoot.HeelRectangle2 == null)
                {
                    // The default pivot sits at y = 80, in the same column as the default top
                    // handle.
                    Canvas.SetTop(rect2, 80);
                    Canvas.SetLeft(rect2, (this.cnvDesign.ActualWidth / 2) - 10);
                }
                else
                {
                    Canvas.SetTop(rect2, this.CurrentScan.LeftFoot.HeelRectangle2.Y);
                    Canvas.SetLeft(rect2, this.CurrentScan.LeftFoot.HeelRectangle2.X);
                }
            }
            else
            {
                if (this.CurrentScan.RightFoot.HeelRectangle2 == null)
                {
                    Canvas.SetTop(rect2, 80);
                    Canvas.SetLeft(rect2, (this.cnvDesign.ActualWidth / 2) - 10);
                }
                else
                {
                    Canvas.SetTop(rect2, this.CurrentScan.RightFoot.HeelRectangle2.Y);
                    Canvas.SetLeft(rect2, this.CurrentScan.RightFoot.HeelRectangle2.X);
                }
            }
            rect2.Stroke = new SolidColorBrush(Colors.DarkGreen);
            rect2.StrokeThickness = 2;
            rect2.MouseDown += Rect_MouseDown;
            rect2.MouseUp += Rect_MouseUp;
            cnvDesign.Children.Add(rect2);

            Rectangle rect3 = new Rectangle();
            rect3.Width = 12;
            rect3.Fill = new SolidColorBrush(Colors.White);
            rect3.Name = "bottomRect";
            rect3.Height = 12;
            if (this.Tag.ToString() == "left")
            {
                if (this.CurrentScan.LeftFoot.HeelRectangle3 == null)
                {
                    // The default bottom handle at y = 160 completes a single vertical column, so
                    // all three defaults share one x and both types come out empty.
                    Canvas.SetTop(rect3, 160);
                    Canvas.SetLeft(rect3, (this.cnvDesign.ActualWidth / 2) - 10);
                }
                else
                {
                    Canvas.SetTop(rect3, this.CurrentScan.LeftFoot.HeelRectangle3.Y);
                    Canvas.SetLeft(rect3, this.CurrentScan.LeftFoot.HeelRectangle3.X);
                }
            }
            else
            {
                if (this.CurrentScan.RightFoot.HeelRectangle3 == null)
                {
                    Canvas.SetTop(rect3, 160);
                    Canvas.SetLeft(rect3, (this.cnvDesign.ActualWidth / 2) - 10);
                }
                else
                {
                    Canvas.SetTop(rect3, this.CurrentScan.RightFoot.HeelRectangle3.Y);
                    Canvas.SetLeft(rect3, this.CurrentScan.RightFoot.HeelRectangle3.X);
                }
            }
            rect3.Stroke = new SolidColorBrush(Colors.DarkGreen);
            rect3.StrokeThickness = 2;
            rect3.MouseDown += Rect_MouseDown;
            rect3.MouseUp += Rect_MouseUp;
            cnvDesign.Children.Add(rect3);

            // Afterwards the children are ordered axis, top, pivot, bottom, heel line, leg line,
            // and cnvDesign_MouseMove depends on that order.
            DrawLines();
        }

        /// <summary>
        /// Releasing the button over the dashed axis ends a drag the same way Rect_MouseUp does.
        /// </summary>
        private void Axis_MouseUp(object sender, MouseButtonEventArgs e)
        {
            selectedRectangle = null;
        }

        private void Rect_MouseUp(object sender, MouseButtonEventArgs e)
        {
            selectedRectangle = null;
        }

        private void Rect_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The as-cast gives null for a sender that is not a Rectangle, which leaves no drag
            // active.
            selectedRectangle = sender as Rectangle;
        }

        private void cnvDesign_MouseMove(object sender, MouseEventArgs e)
        {
            if (selectedRectangle != null)
            {
                // Removes the old lines by position: index 0 is the axis that DrawLines inserted
                // and the last two are the heel and leg lines it appended, leaving only the three
                // handles.
                cnvDesign.Children.Remove(cnvDesign.Children[0]);
                cnvDesign.Children.RemoveRange(cnvDesign.Children.Count - 2, 2);

                var pos = e.GetPosition(cnvDesign);
                // Subtracting 6, half the handle size, centres the handle on the cursor; a cursor
                // at (200, 90) puts the handle's top-left at (194, 84).
                Canvas.SetTop(selectedRectangle, pos.Y - 6);
                Canvas.SetLeft(selectedRectangle, pos.X - 6);
                // Redrawing also recomputes the angles, so CurrentScan is updated on every move of
                // a drag.
                DrawLines();
            }
        }

        /// <summary>
        /// Receives the top, pivot and bottom handles as DrawLines passes them. Angles and side
        /// tests use the handles' top-left corners; because every handle is 12 by 12, the offset
        /// from corner to centre is the same for all of them.
        /// </summary>
        private void CalculateAngles(Rectangle leg, Rectangle pivot, Rectangle heel)
        {
            // The handles are looked up again by name only to save their positions; they are the
            // same objects as the parameters.
            UIElement top = null, pivo = null, bottom = null;
            foreach (var item in cnvDesign.Children)
            {
                if (item is Rectangle)
                {
                    if ((item as Rectangle).Name == "topRect") top = item as Rectangle;
                    else if ((item as Rectangle).Name == "pivotRect")
                        pivo = item as Rectangle;
                    else if ((item as Rectangle).Name == "bottomRect")
                        bottom = item as Rectangle;
                }
            }

            if (this.Tag.ToString() == "left")
            {
                // LegAngle is computed from the pivot and the top handle, and HeelAngle from the
                // bottom handle and the pivot, each point taken at z = 0.
                this.CurrentScan.LeftFoot.LegAngle = FootScan.CalculateAngle(new CustomPoint3D(Canvas.GetLeft(pivot), Canvas.GetTop(pivot), 0),
                    new CustomPoint3D(Canvas.GetLeft(leg), Canvas.GetTop(leg), 0));

                this.CurrentScan.LeftFoot.HeelAngle = FootScan.CalculateAngle(new CustomPoint3D(Canvas.GetLeft(heel), Canvas.GetTop(heel), 0),
                    new CustomPoint3D(Canvas.GetLeft(pivot), Canvas.GetTop(pivot), 0));

                // Equal x gives an empty type. For the left foot a top handle left of the pivot
                // gives "Eve." and right of it "Inv."; for example, top x 180 with pivot x 190
                // gives "Eve.", and the bottom handle uses the opposite mapping.
                if (Canvas.GetLeft(leg) == Canvas.GetLeft(pivot))
                    this.CurrentScan.LeftFoot.LegType = "";
                else
                    this.CurrentScan.LeftFoot.LegType = Canvas.GetLeft(leg) < Canvas.GetLeft(pivot) ? "Eve." : "Inv.";

                if (Canvas.GetLeft(heel) == Canvas.GetLeft(pivot))
                    this.CurrentScan.LeftFoot.HeelType = "";
                else
                    this.CurrentScan.LeftFoot.HeelType = Canvas.GetLeft(heel) < Canvas.GetLeft(pivot) ? "Inv." : "Eve.";

                // Saving the three corners lets a later DrawAngles, such as one run when SetImage
                // is called again with this scan, put the handles back where they were.
                this.CurrentScan.LeftFoot.HeelRectangle1 = new Point2D(Canvas.GetLeft(top), Canvas.GetTop(top));
                this.CurrentScan.LeftFoot.HeelRectangle2 = new Point2D(Canvas.GetLeft(pivo), Canvas.GetTop(pivo));
                this.CurrentScan.LeftFoot.HeelRectangle3 = new Point2D(Canvas.GetLeft(bottom), Canvas.GetTop(bottom));
            }
            else
            {
                this.CurrentScan.RightFoot.LegAngle = FootScan.CalculateAngle(new CustomPoint3D(Canvas.GetLeft(pivot), Canvas.GetTop(pivot), 0),
                    new CustomPoint3D(Canvas.GetLeft(leg), Canvas.GetTop(leg), 0));

                this.CurrentScan.RightFoot.HeelAngle = FootScan.CalculateAngle(new CustomPoint3D(Canvas.GetLeft(heel), Canvas.GetTop(heel), 0),
                    new CustomPoint3D(Canvas.GetLeft(pivot), Canvas.GetTop(pivot), 0));

                // The right foot mirrors the left: the greater-than test swaps the sides, so top x
                // 200 with pivot x 190 gives "Eve.".
                if (Canvas.GetLeft(leg) == Canvas.GetLeft(pivot))
                    this.CurrentScan.RightFoot.LegType = "";
                else
                    this.CurrentScan.RightFoot.LegType = Canvas.GetLeft(leg) > Canvas.GetLeft(pivot) ? "Eve." : "Inv.";

                if (Canvas.GetLeft(heel) == Canvas.GetLeft(pivot))
                    this.CurrentScan.RightFoot.HeelType = "";
                else
                    this.CurrentScan.RightFoot.HeelType = Canvas.GetLeft(heel) > Canvas.GetLeft(pivot) ? "Inv." : "Eve.";

                // These corners are stored on RightFoot so the right-foot handles are restored
                // independently of the left ones.
                this.CurrentScan.RightFoot.HeelRectangle1 = new Point2D(Canvas.GetLeft(top), Canvas.GetTop(top));
                this.CurrentScan.RightFoot.HeelRectangle2 = new Point2D(Canvas.GetLeft(pivo), Canvas.GetTop(pivo));
                this.CurrentScan.RightFoot.HeelRectangle3 = new Point2D(Canvas.GetLeft(bottom), Canvas.GetTop(bottom));
            }
        }

        /// <summary>
        /// Lines are placed from handle corners plus 6 for a handle's horizontal centre and plus 12
        /// for its bottom edge, so each line runs from the bottom edge of the upper handle to the
        /// top edge of the lower one.
        /// </summary>
        private void DrawLines()
        {
            Rectangle topRect = null;
            Rectangle botRect = null;
            Rectangle pivoRect = null;
            foreach (var item in cnvDesign.Children)
            {
                if (item is Rectangle)
                {
                    if ((item as Rectangle).Name == "topRect") topRect = item as Rectangle;
                    else if ((item as Rectangle).Name == "pivotRect")
                        pivoRect = item as Rectangle;
                    else if ((item as Rectangle).Name == "bottomRect")
                        botRect = item as Rectangle;
                }
            }

            // The axis is vertical through the pivot's centre, so a pivot left of 190 gives x =
            // 196, and it spans from the top handle's bottom edge to the bottom handle's top edge.
            Line axis = new Line();
            axis.X1 = Canvas.GetLeft(pivoRect) + 6;
            axis.X2 = Canvas.GetLeft(pivoRect) + 6;
            axis.Y1 = Canvas.GetTop(topRect) + 12;
            axis.Y2 = Canvas.GetTop(botRect);
            axis.Stroke = new SolidColorBrush(Colors.Red);
            axis.StrokeThickness = 2;
            axis.MouseUp += Axis_MouseUp;
            axis.StrokeDashArray = new DoubleCollection() { 4 };
            // Inserting at index 0 draws the axis behind the handles and lets cnvDesign_MouseMove
            // remove it as the first child.
            cnvDesign.Children.Insert(0, axis);

            // The line named heel joins the top handle to the pivot and the leg line joins the
            // pivot to the bottom handle; both are appended so they end up as the last two
            // children.
            Line heel = new Line();
            heel.X1 = Canvas.GetLeft(topRect) + 6;
            heel.X2 = Canvas.GetLeft(pivoRect) + 6;
            heel.Y1 = Canvas.GetTop(topRect) + 12;
            heel.Y2 = Canvas.GetTop(pivoRect);
            heel.Stroke = new SolidColorBrush(Colors.DarkGreen);
            heel.StrokeThickness = 2;
            cnvDesign.Children.Add(heel);

            Line leg = new Line();
            leg.X1 = Canvas.GetLeft(pivoRect) + 6;
            leg.X2 = Canvas.GetLeft(botRect) + 6;
            leg.Y1 = Canvas.GetTop(pivoRect) + 12;
            leg.Y2 = Canvas.GetTop(botRect);
            leg.Stroke = new SolidColorBrush(Colors.DarkGreen);
            leg.StrokeThickness = 2;
            cnvDesign.Children.Add(leg);

            // The top handle is passed as the leg parameter and the bottom handle as the heel
            // parameter.
            CalculateAngles(topRect, pivoRect, botRect);
        }
    }
}
