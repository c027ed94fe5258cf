/*
 * Opens a window that loads two mesh files into the Eyeshot model, marks them as left and right,
 * and sets them apart along X. One second after construction a timer renders the viewport to a
 * bitmap and stamps the current patient's name and appointment date and time on it. The image goes
 * through a temporary JPEG file, is drawn centred on a visual and printed through the caller's
 * PrintDialog. The window closes itself after printing, or after a failure once the error is
 * logged.
 */
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using PodosatControls;
using PodosatControls.Helpers;
using PodosatLogManager;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using sw = System.Windows;

namespace PodosatAtelier.Commun
{
    /// <summary>
    /// Interaction logic for printpreview.xaml
    /// </summary>
    public partial class PrintPreview : sw.Window
    {
        #region INITIALISATIONS

        /// <summary>
        /// Supplied by the caller; its PrintableAreaWidth sets the horizontal centring and
        /// PrintVisual sends the page.
        /// </summary>
        System.Windows.Controls.PrintDialog pdialog = null;

        #endregion

        #region PROPERTIES

        public string LeftPath { get; set; }
        public string RightPath { get; set; }

        #endregion

        /// <summary>
        /// Starts in the constructor; the capture and print run from its Elapsed handler rather
        /// than in the constructor itself.
        /// </summary>
        private System.Timers.Timer timer = new System.Timers.Timer(1000);

        #region INITIALISATION

        public PrintPreview(string leftPath, string rightPath, System.Windows.Controls.PrintDialog pdialog)
        {
            InitializeComponent();
            LeftPath = leftPath;
            RightPath = rightPath;

            // The control is unlocked and created before any viewport or entity is used.
            model.Unlock(Tools.EyeshotKey);
            model.CreateControl();

            model.ActiveViewport.Grid.Visible = true;

            ReadStlFile(LeftPath, true);
            ReadStlFile(RightPath, false);
            // Meshes tagged "left" move 60 units toward negative X and all others move 70 units
            // toward positive X, so the two feet sit side by side instead of overlapping.
            foreach(var entity in model.Entities)
            {
                if(entity.EntityData.ToString() == "left")
                {
                    entity.Translate(-60, 0, 0);
                }
                else
                {
                    entity.Translate(70, 0, 0);
                }
            }
            model.ZoomFit();
            model.Entities.Regen();
            model.Invalidate();
            model.ZoomFit();
            // The camera is switched to orthographic after the zoom fits.
            model.ActiveViewport.Camera.ProjectionMode = devDept.Graphics.projectionType.Orthographic;
            this.pdialog = pdialog;

            timer.Elapsed += Timer_Elapsed;

            timer.Start();
        }

        #endregion

        #region EVENT HANDLERS

        /// <summary>
        /// System.Timers.Timer fires on a pool thread and repeats by default, so it is stopped
        /// first to print only once.
        /// </summary>
        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            timer.Stop();

            // The model and window belong to the UI thread, so all rendering, printing and closing
            // is queued through the Dispatcher.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                model.ZoomFit();

                try
                {
                    // Only the width is used, the printable width minus 20; with 816 it is 796,
                    // and a 500-wide image gets X = (796 - 500) / 2 = 148.
                    System.Drawing.RectangleF pageArea = new System.Drawing.RectangleF(0, 0, (float)pdialog.PrintableAreaWidth - 20, 200);

                    System.Drawing.Size imgSize = model.Viewports[0].GetBitmapSizeToPrintInWorldUnits(System.Drawing.GraphicsUnit.Display, devDept.Geometry.linearUnitsType.Millimeters, 0.955);

                    // The viewport is rendered to a bitmap here, and imgSize sizes the printed
                    // image in world units.
                    System.Drawing.Bitmap bmp = model.RenderToBitmap(1, false, true);

                    string clientInfos = PodosatControls.Tools.CurrentPatient.Pati_FirstName + " " + PodosatControls.Tools.CurrentPatient.Pati_LastName + " " + string.Format(PodosatControls.Tools.DateFormat, PodosatControls.Tools.CurrentAppointment.Appo_StartDate) + " " + string.Format(PodosatControls.Tools.TimeFormat, PodosatControls.Tools.CurrentAppointment.Appo_StartDate);

                    GDIHelper.WriteTextToBitmap(ref bmp, clientInfos);

                    BitmapImage bi = new BitmapImage();
                    // The bitmap is saved to a uniquely named temporary JPEG so that it can be
                    // loaded as a WPF BitmapImage.
                    string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString()+".jpg");
                    bmp.Save(Path, System.Drawing.Imaging.ImageFormat.Jpeg);
                    bi.BeginInit();
                    // OnLoad reads the whole file during EndInit, so the image no longer depends
                    // on the file once it is created.
                    bi.CacheOption = BitmapCacheOption.OnLoad;
                    bi.UriSource = new Uri(Path);
                    bi.EndInit();


                    DrawingVisual dv = new DrawingVisual();

                    using (DrawingContext dc = dv.RenderOpen())
                    {
                        Rect r = new Rect()
                        {
                            Width = imgSize.Width,
                            Height = imgSize.Height,
                            X = (pageArea.Width - imgSize.Width) / 2,
                            Y = (10)
                        };
                        dc.DrawImage(bi, r);
                    }

                    // The image is printed at the top of the page, 10 units down, and the window
                    // then closes.
                    pdialog.PrintVisual(dv, "Cadelio");

                    this.Close();
                }
                catch (Exception ex)
                {
                    LogManager.ParseError(ex, "PrintClassiqueCollé", true);
                    this.Close();
                }
            }));
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }
        #endregion

        /// <summary>
        /// Reads the file with ReadOBJ, tags every read entity "left" or "right" for the
        /// constructor's offset loop, adds them to the scene and sets a top view. It returns the
        /// last scene entity as a Mesh, or null if it is not one.
        /// </summary>
        private Entity ReadStlFile(string path, bool left)
        {
            try
            {
                ReadFileAsync read;

                read = new ReadOBJ(path);

                if (read != null)
                {
                    // DoWork runs the reader synchronously, so the entities are ready before
                    // tagging.
                    read.DoWork();
                    foreach (Entity entity in read.Entities)
                    {
                        if (left)
                        {
                            entity.EntityData = "left";
                        }
                        else
                        {
                            entity.EntityData = "right";
                        }
                    }
                    read.AddToScene(model);
                    model.SetView(devDept.Eyeshot.viewType.Top);
                    model.ZoomFit();
                    return model.Entities[model.Entities.Count - 1] as devDept.Eyeshot.Entities.Mesh;
                }

                return null;
            }
            catch (Exception ex)
            {
                // On failure the error is logged and null is returned; none of that file's
                // entities are added.
                LogManager.ParseError(ex, "ReadStlFileForPrint", false);
                return null;
            }
        }
    }
}
