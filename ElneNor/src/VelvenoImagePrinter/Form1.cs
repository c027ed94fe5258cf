using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;

namespace VelvenoImagePrinter
{
    /// <summary>Prints an image: shows it under its text (the title and the print job's name) and prints it, fit to the page, on the printer chosen.</summary>
    public class Form1 : Form
    {
        private readonly Image image;
        private readonly string text;

        public Form1(string imagePath, string text)
        {
            this.text = text;
            // Read through a copy, so that the file stays free while the form is open.
            image = Image.FromStream(new MemoryStream(File.ReadAllBytes(imagePath)));
            Text = text;
            Width = 800;
            Height = 900;
            Button print = new Button { Text = "Imprimer", Dock = DockStyle.Bottom, Height = 40 };
            print.Click += (s, e) => Print();
            Controls.Add(new PictureBox { Image = image, SizeMode = PictureBoxSizeMode.Zoom, Dock = DockStyle.Fill });
            Controls.Add(print);
        }

        private void Print()
        {
            using (PrintDocument document = new PrintDocument { DocumentName = text })
            using (PrintDialog dialog = new PrintDialog { Document = document })
            {
                document.PrintPage += Document_PrintPage;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    document.Print();
            }
        }

        private void Document_PrintPage(object sender, PrintPageEventArgs e)
        {
            Rectangle area = e.MarginBounds;
            double scale = System.Math.Min((double)area.Width / image.Width, (double)area.Height / image.Height);
            e.Graphics.DrawImage(image, area.Left, area.Top, (int)(image.Width * scale), (int)(image.Height * scale));
        }
    }
}
