/*
 * Shows a clickable header that expands to list documents, one DocumentPresenter each, and passes
 * each click out through DocumentSelected. Expanders in the same parent Panel act together:
 * opening one through its button closes the other ucDocumentExpander siblings. Border thickness
 * and corner radius depend on the control's index in that Panel, so the parent must be a Panel.
 */
using PelbeTix.Model;
using P7DataCenter;
using PodosatControls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace PelbeTix.Controls
{
    public partial class ucDocumentExpander : UserControl
    {
        /// <summary>
        /// Backing list, replaced as a whole by the DocumentList setter.
        /// </summary>
        private List<DocumentInfo> documentList;
        private Boolean _Active = false;

        public delegate void DocumentSelectedEventHandler(DocumentInfo info);
        public event DocumentSelectedEventHandler DocumentSelected;


        /// <summary>
        /// Setting the list rebuilds spItems from scratch and refreshes the count caption; a null
        /// list throws in the loop.
        /// </summary>
        public List<DocumentInfo> DocumentList {
            get { return documentList; }
            set 
            { 
                documentList = value;
                spItems.Children.Clear();
                foreach (var info in value)
                {
                    DocumentPresenter dp = new DocumentPresenter(info);
                    dp.DocumentClicked += Dp_DocumentClicked;
                    spItems.Children.Add(dp);
                }
                // For three documents the text is "(3 " followed by the localized "documents"
                // caption and ")".
                tbDocumentCount.Text = "(" + value.Count.ToString() + " " + PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "display", "documents") + ")";
            }
        }

        /// <summary>
        /// Relays a presenter's click to DocumentSelected subscribers; with no subscribers the
        /// click is dropped.
        /// </summary>
        private void Dp_DocumentClicked(DocumentInfo info)
        {
            if (DocumentSelected != null) DocumentSelected(info);
        }

        public String Display
        {
            get { return tbDisplay.Text; }
            set { tbDisplay.Text = value; }
        }

        public Boolean Active
        {
            get { return _Active; }
            // The field is stored first, so the Active check below already reads the new value.
            set 
            { 
                _Active=value;
                if (Active)
                {
                    brdExpander.Background = new SolidColorBrush(Color.FromArgb(255, 203, 205, 255));
                    imgUpConsultation.RenderTransform = new RotateTransform(180, 0.5, 0.5);
                    spItems.Visibility = Visibility.Visible;
                    // Only the last child in the Panel changes its corners: square while expanded,
                    // 6-unit bottom rounding when collapsed. Other positions keep the look set in
                    // UserControl_Loaded.
                    if ((this.Parent as Panel).Children.IndexOf(this) == (this.Parent as Panel).Children.Count - 1)
                    {
                        brdExpander.BorderThickness = new Thickness(1,1,1,1);
                        brdExpander.CornerRadius = new CornerRadius(0, 0, 0, 0);
                    }
                }
                else
                {
                    brdExpander.Background = new SolidColorBrush(Colors.White);
                    imgUpConsultation.RenderTransform = null;
                    spItems.Visibility = Visibility.Collapsed;
                    if ((this.Parent as Panel).Children.IndexOf(this) == (this.Parent as Panel).Children.Count - 1)
                    {
                        brdExpander.BorderThickness = new Thickness(1, 1, 1, 1);
                        brdExpander.CornerRadius = new CornerRadius(0, 0, 6, 6);
                    }
                }
            }
        }
        public ucDocumentExpander()
        {
            InitializeComponent();                                  
        }


        /// <summary>
        /// Toggles this expander, and when it opens, collapses every other expander in the same
        /// Panel.
        /// </summary>
        private void btnExpand_Click(object sender, RoutedEventArgs e)
        {
            Active = !Active;
            if (Active)
            {
                foreach (var item in (this.Parent as Panel).Children)
                {                    
                    if (item is ucDocumentExpander && item!=this)
                        (item as ucDocumentExpander).Active=false;
                }
            }
        }

        /// <summary>
        /// Styles the border by position: the first child is rounded on top with no bottom edge,
        /// the last is rounded at the bottom, and middle ones are square with no bottom edge. A
        /// lone child takes the first-child style.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Panel parent = this.Parent as Panel;
            if (parent.Children.IndexOf(this) == 0)
            {
                brdExpander.BorderThickness = new Thickness(1,1,1,0);
                brdExpander.CornerRadius = new CornerRadius(6, 6, 0, 0);                
            }
            else
                if (parent.Children.IndexOf(this) == parent.Children.Count - 1)
                {
                    brdExpander.BorderThickness = new Thickness(1, 1, 1, 1);
                    brdExpander.CornerRadius = new CornerRadius(0, 0, 6, 6);                                       
                }
                else
                {
                    brdExpander.BorderThickness = new Thickness(1, 1, 1, 0);
                    brdExpander.CornerRadius = new CornerRadius(0);                    
                }                
        }
    }
}
