/*
 * Hosts the document list and the viewer, and hands each document picked in the list to the viewer
 * to display.
 */
using PelbeTix.Controls;
using PelbeTix.Model;
using P7DataCenter;
using PodosatControls;
using System.Windows;
using System.Windows.Controls;

namespace PelbeTix
{
    public partial class DocumentManagerMainPage : UserControl
    {
        public DocumentManagerMainPage()
        {
            InitializeComponent();
        }
        
        
        private void ucDocumentList_DocumentSelected(DocumentInfo info)
        {
            dvViewer.ShowDocument(info);
        }
    }
}
