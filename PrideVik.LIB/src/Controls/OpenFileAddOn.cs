using System.Windows.Forms;

namespace PrideVik.LIB.Controls
{
    /// <summary>
    /// The options of MainScene's open-model dialog, given to the dialog as its owner: what part of the
    /// scene file to read (ContentOption). EventFileNameChanged tells of the file that the dialog points at.
    /// </summary>
    public class OpenFileAddOn : UserControl
    {
        public delegate void FileNameChangedEventHandler(IWin32Window sender, string filePath);

        public event FileNameChangedEventHandler EventFileNameChanged;

        private readonly CheckBox chkGeometryOnly = new CheckBox { Text = "Géométrie seule", Dock = DockStyle.Top };

        public OpenFileAddOn()
        {
            Controls.Add(chkGeometryOnly);
        }

        /// <summary>The part of the file to read, as devDept.Serialization.contentType.</summary>
        public int ContentOption => (int)(chkGeometryOnly.Checked ? devDept.Serialization.contentType.GeometryOnly : devDept.Serialization.contentType.Full);
    }
}
