/*
 * Exercises the Visio screen's helpers on files in a temporary folder and on the shared test
 * database. Each test instance gets its own folder, made in the constructor and removed with all
 * its files in Dispose, which xUnit calls after each test. MakePng draws transparent ARGB images
 * with one opaque rectangle, the part the crop and print helpers take as the foot, and the tests
 * read back the PNG and JPEG files those helpers write beside their inputs.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using P7DataCenter;
using PodosatControls.Helpers;
using Torravex2DVisiolib;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The Visio screen (VisioMainPage, WPF) through the code it calls: the acquisition records, the
    /// scan's Info.txt, the cropping of a new scan's feet and the page to print.
    /// </summary>
    public class ElneNorTests : IDisposable
    {
        /// <summary>
        /// A new Guid per instance keeps parallel or repeated runs from sharing files.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "elnenor-" + Guid.NewGuid().ToString("N"));

        public ElneNorTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ScanRecordTakesTheTitleGiven()
        {
            Database.Open().Dispose();
            string id = Guid.NewGuid().ToString();
            // The title starts empty so the update below is what sets it.
            PodosatDataProvider.InsertWorkshopAcquisition(new WorkshopAcquisitions { Acq_ID = id, Acq_Date = DateTime.Now, Acq_ObjectPath = Path.Combine(folder, "05_06_2024_14_20_33"), Acq_PatientID = Guid.NewGuid().ToString(), Acq_AppointmentID = "appo", Acq_ScanType = "2D", Acq_Source = "Visio", Acq_Title = "" });

            PodosatDataProvider.UpdateWorkshopAcquisition(id, "Semelles hiver");
            using (Podosat7Entities dc = Database.Open())
            {
                Assert.Equal("Semelles hiver", dc.WorkshopAcquisitions.Single(ro => ro.Acq_ID == id).Acq_Title);
            }
        }

        [Fact]
        public void InfoFileKeepsTitleCommentsAndDate()
        {
            // The comment with a newline and the empty global comment check that the file format
            // keeps both as they were.
            VisioVM visio = new VisioVM("v1") { Name = "Titre", LeftComment = "gauche\nligne 2", RightComment = "droite", GlobalComment = "", Date = new DateTime(2024, 6, 5, 14, 20, 0), RootPath = folder, PatientID = "p1" };

            // Serialize writes Info.txt into RootPath, which is where it is read from next.
            VisioHelper.Serialize(visio);
            VisioVM read = VisioHelper.Deserialise(Path.Combine(folder, "Info.txt"));

            Assert.Equal(("v1", "Titre", "gauche\nligne 2", "droite", "", "p1"), (read.ID, read.Name, read.LeftComment, read.RightComment, read.GlobalComment, read.PatientID));
            Assert.Equal(visio.Date, read.Date);
            // The read RootPath must equal the folder the file sits in.
            Assert.Equal(folder, read.RootPath);
        }

        /// <summary>
        /// Everything outside the rectangle stays fully transparent; an empty rectangle gives an
        /// image with no opaque pixel at all.
        /// </summary>
        private string MakePng(string name, int width, int height, Rectangle opaque)
        {
            string path = Path.Combine(folder, name);
            using (Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.Transparent);
                    if (!opaque.IsEmpty) g.FillRectangle(Brushes.SaddleBrown, opaque);
                }
                bitmap.Save(path, ImageFormat.Png);
            }
            return path;
        }

        [Fact]
        public void CropKeepsTheFootOfEachSide()
        {
            // CropImage writes Left.png (or Right.png) next to the raw file, cut to the opaque
            // pixels' bounds: the 30 × 50 block at (10, 20) gives a 30 × 50 image.
            VisioHelper.CropImage(MakePng("Left_Brut.png", 100, 200, new Rectangle(10, 20, 30, 50)), true);
            VisioHelper.CropImage(MakePng("Right_Brut.png", 100, 200, Rectangle.Empty), false);

            using (Bitmap left = new Bitmap(Path.Combine(folder, "Left.png")))
            using (Bitmap right = new Bitmap(Path.Combine(folder, "Right.png")))
            {
                Assert.Equal(new Size(30, 50), left.Size);
                // Both corners of the crop are opaque, so no transparent margin is left around the
                // foot.
                Assert.Equal(255, left.GetPixel(0, 0).A);
                Assert.Equal(255, left.GetPixel(29, 49).A);
                // Nothing opaque: the image is kept whole.
                Assert.Equal(new Size(100, 200), right.Size);
            }
        }

        [Fact]
        public void PageToPrintHoldsTheChosenFeetSideBySide()
        {
            // Fully opaque feet of 60 × 100 and 80 × 120 px fill their whole images.
            string left = MakePng("LeftToPrint.png", 60, 100, new Rectangle(0, 0, 60, 100));
            string right = MakePng("RightToPrint.png", 80, 120, new Rectangle(0, 0, 80, 120));

            // The page is written as ReadyToPrint.jpg in the folder of the images, and its path
            // returned.
            string both = GDIHelper.GenerateImageFileToPrint(left, right, "05/06/2024 14:20", "Anne Dupont");
            using (Bitmap page = new Bitmap(both))
            {
                Assert.Equal(Path.Combine(folder, "ReadyToPrint.jpg"), both);
                // Under a 40 px band for the date and the name.
                Assert.Equal(new Size(140, 160), page.Size);
                Assert.True(page.GetPixel(30, 90).R < 200);
                Assert.True(page.GetPixel(100, 150).R < 200);
                Assert.True(page.GetPixel(30, 150).R > 240);
            }

            // An empty left path leaves only the right foot: 80 wide and 120 + 40 tall.
            using (Bitmap page = new Bitmap(GDIHelper.GenerateImageFileToPrint("", right, "05/06/2024 14:20", "Anne Dupont")))
            {
                Assert.Equal(new Size(80, 160), page.Size);
            }
            // No foot chosen: nothing to print.
            Assert.Null(GDIHelper.GenerateImageFileToPrint("", "", "05/06/2024 14:20", "Anne Dupont"));
        }
    }
}
