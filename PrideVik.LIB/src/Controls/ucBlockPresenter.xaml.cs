/*
 * Shows one milling block as a selectable card with its name, description and image, plus either a
 * three-way status choice or an editable comment. The constructor decides which parts are visible
 * and which status starts switched on. The Loaded handler then fills the card from CurrentBlock,
 * so CurrentBlock must be set before the control is loaded. Clicks on the card or the description
 * raise Selected unless Readonly is set. Toggling a status button raises BlockTypeSelected with
 * that button's Tag and records it in CurrentStatus, and comment edits raise BlockCommentChanged
 * with the full text.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PrideVik.LIB.Controls
{
    /// <summary>
    /// UserControl pour afficher un bloc avec son template d'informations et ses actions associées.
    /// </summary>
    public partial class ucBlockPresenter : UserControl
    {
        #region Propriétés

        /// <summary>
        /// Backing value for ShapedOnly. The setter also drives the three status buttons, so always
        /// assign through the property.
        /// </summary>
        private bool _shapedOnly = false;

        /// <summary>
        /// Propriété booléenne : True active seulement le mode Bloc Conformé, False affiche les 3 modes.
        /// </summary>
        public bool ShapedOnly
        {
            get
            {
                return _shapedOnly;
            }
            set
            {
                _shapedOnly = value;
                // Shaped-only mode forces the shaped button on and the two others off, then
                // disables all three so the user cannot change the choice; CurrentStatus is not
                // updated by this setter.
                if (value)
                {
                    btnBrut.On = false;
                    btnWithBlock.On = false;
                    btnShaped.On = true;
                    btnBrut.IsEnabled = false;
                    btnWithBlock.IsEnabled = false;
                    btnShaped.IsEnabled = false;
                }
                else
                {
                    // Leaving shaped-only mode re-enables the buttons but keeps their current On
                    // states, so shaped stays selected until the user changes it.
                    btnBrut.IsEnabled = true;
                    btnWithBlock.IsEnabled = true;
                    btnShaped.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Objet ViewModel du Bloc.
        /// </summary>
        public Classes.BlockVM CurrentBlock { get; set; }

        /// <summary>
        /// Propriété booléenne pour rendre l'UC en mode "Lecture uniquement" ou non
        /// </summary>
        public bool Readonly { get; set; }

        /// <summary>
        /// Status du bloc : With-Block / Brut-Boundary / Shaped
        /// </summary>
        public string CurrentStatus { get; set; }

        /// <summary>
        /// Epaisseur du bloc nécessaire pour contenir toutes les pièces présentes dans le projet.
        /// </summary>
        public double? NecessaryThickness { get; set; }

        /// <summary>
        /// Backing value for Active; its only visible effect is the check mark image.
        /// </summary>
        private bool _active;

        /// <summary>
        /// Propriété booléenne pour dire s'il est présentement actif ou non.
        /// </summary>
        public bool Active
        {
            get
            {
                return _active;
            }
            set
            {
                _active = value;

                if (_active)
                {
                    imgCheck.Visibility = Visibility.Visible;
                }
                else
                {
                    // Hidden rather than Collapsed keeps the check mark's space in the layout, so
                    // the card does not change size when it is toggled.
                    imgCheck.Visibility = Visibility.Hidden;
                }
            }
        }
        #endregion


        #region Init

        /// <summary>
        /// Constructeur de l'UC ucBlockPresenter.
        /// </summary>
        /// <param name="block"></param>
        /// <param name="showOptions"></param>
        /// <param name="status"></param>
        /// <param name="intern"></param>
        public ucBlockPresenter(Classes.BlockVM block, bool showOptions, string status, bool intern, string comment)
        {
            InitializeComponent();
            CurrentBlock = block;

            // The status row appears only with showOptions. A status other than the three known
            // strings turns no button on and leaves CurrentStatus null.
            if (showOptions)
            {
                grdBlockStatus.Visibility = Visibility.Visible;
                if (status == "with-block")
                {
                    btnWithBlock.On = true;
                    CurrentStatus = status;
                }
                else if (status == "brut-boundary")
                {
                    btnBrut.On = true;
                    CurrentStatus = status;
                }
                else if (status == "shaped")
                {
                    btnShaped.On = true;
                    CurrentStatus = status;
                }
            }

            // An internal block overrides the options: the status row is hidden even when
            // showOptions was true, with-block is forced, and the comment box is shown.
            if (intern)
            {
                grdBlockStatus.Visibility = Visibility.Collapsed;
                btnWithBlock.On = true;
                CurrentStatus = "with-block";
                brdComment.Visibility = Visibility.Visible;
                txtComment.Text = comment;
                // The handler is attached after the initial text is set, so filling the box from
                // the comment argument does not raise BlockCommentChanged.
                txtComment.TextChanged += TxtComment_TextChanged;
            }
        }

        /// <summary>
        /// Forwards every edit of the comment box, passing the whole current text rather than only
        /// the change.
        /// </summary>
        private void TxtComment_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (BlockCommentChanged != null)
            {
                BlockCommentChanged(txtComment.Text);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            tbDescription.Text = CurrentBlock.Description;
            tbName.Text = CurrentBlock.Name;

            string imgPath = CurrentBlock.ImagePath;

            // The image is shown only when the file exists on disk; otherwise the border keeps its
            // default background.
            if (System.IO.File.Exists(imgPath))
                brdBg.Background = new ImageBrush(new BitmapImage(new Uri(imgPath, UriKind.Absolute)));

            // This is a lifted nullable comparison: when NecessaryThickness is null the result is
            // false and no warning appears. For example, 12.5 needed against a block of thickness
            // 10 shows the exclamation icon, with the localized message as its tooltip.
            if (NecessaryThickness > CurrentBlock.Thickness)
            {
                imgExclamation.Visibility = Visibility.Visible;
                string thicknessMessage = P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(PodosatControls.Tools.CurrentLanguage, "messages", "max-block-thickness-block-message");
                ToolTipService.SetToolTip(imgExclamation, thicknessMessage);
            }
        }

        #endregion

        #region Evenements

        /// <summary>
        /// Codage de l'événement Selected du contrôle UC.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClickMe_Click(object sender, RoutedEventArgs e)
        {
            // With Readonly set, clicks are ignored; otherwise the presenter itself is passed as
            // sender.
            if (!Readonly && Selected != null) Selected(this);
        }

        /// <summary>
        /// Makes the status buttons behave as a radio group. Nothing happens unless
        /// BlockTypeSelected has a subscriber, so without one neither the sibling buttons nor
        /// CurrentStatus are updated.
        /// </summary>
        private void OnOffButton_Click(object sender)
        {
            if (BlockTypeSelected != null)
            {
                if ((sender as OnOffButton).On)
                {
                    // Slider activé -> Mettre les autres sliders à faux
                    foreach (OnOffButton item in (((sender as OnOffButton).Parent) as Panel).Children)
                    {
                        // Every child of the clicked button's parent panel is treated as an
                        // OnOffButton, and all except the clicked one are switched off.
                        if (item != (sender as OnOffButton))
                        {
                            item.On = false;
                        }
                    }
                    // The clicked button's Tag text is reported to listeners first and then stored
                    // as the current status.
                    BlockTypeSelected((sender as OnOffButton).Tag.ToString());
                    CurrentStatus = (sender as OnOffButton).Tag.ToString();
                }
                else
                {
                    // Switching the active button off reports null, meaning no status is chosen,
                    // while CurrentStatus keeps its last value.
                    BlockTypeSelected(null);
                }
            }
        }

        #endregion

        /// <summary>
        /// The description text is a second click target and follows the same Readonly rule as the
        /// card button.
        /// </summary>
        private void tbDescription_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!Readonly && Selected != null) Selected(this);
        }

        /// <summary>
        /// Selected passes the presenter itself, BlockTypeSelected passes a status string or null,
        /// and BlockCommentChanged passes the comment text.
        /// </summary>
        public delegate void SelectedEventHandler(object sender);
        public delegate void BlockTypeSelectedEventHandler(string sender);
        public delegate void BlockCommentChangedEventHandler(string comment);

        /// <summary>
        /// Événement Selected
        /// </summary>
        public event SelectedEventHandler Selected;

        /// <summary>
        /// Événement BlockTypeSelected
        /// </summary>
        public event BlockTypeSelectedEventHandler BlockTypeSelected;

        /// <summary>
        /// Événement BlockCommentChanged
        /// </summary>
        public event BlockCommentChangedEventHandler BlockCommentChanged;
    }
}
