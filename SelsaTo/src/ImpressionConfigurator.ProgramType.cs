/*
 * Hosts a ribbon-driven text editor and prepares it for whichever program type is chosen. Setting
 * ProgramType runs LoadModels, which shows only the menu items for that type. For Touch, Sigma and
 * SigmaXL, it also copies assessment data from the Analog model into the shared singleton models,
 * and then calls LoadTemplates. When the text control loads, it applies a template if the document
 * is empty, sets up bookmark frames for three-table documents, updates the status bar and loads
 * the program's interrogatory file. A shared downloading flag, set when a hyperlink opens a style,
 * makes the input, change, link and load handlers skip their work.
 */
using Microsoft.Win32;
using P7DCGlobal;
using PodosatControls;
using PodosatLogManager;
using PrintTX;
using RefundTickets;
using RefundTickets.classes;
using System;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Media;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Input;
using System.Windows.Threading;
using TXTextControl;
using TXTextControl.DataVisualization;
using TXTextControl.DocumentServer;
using TXTextControl.WPF;
namespace SelsaTo
{
    #region Classe ImpressionConfigurator

    public partial class ImpressionConfigurator : UserControl
    {
        #region Globals

        /// <summary>
        /// Backing field for ProgramType; assigning it directly skips the LoadModels call that the
        /// property setter makes.
        /// </summary>
        EnumProgramType programType;

        #endregion

        #region Properties

        /// <summary>
        /// The setter reruns LoadModels and therefore LoadTemplates on every assignment, even when
        /// the value is unchanged.
        /// </summary>
        public EnumProgramType ProgramType
        {
            get
            {
                return programType;
            }
            set
            {
                programType = value;
                // The field is stored first because LoadModels reads the new value back through
                // the getter.
                LoadModels();
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Applies the editing permissions from application settings, wires the contextual ribbon
        /// tabs and starts the editor with text selection protected.
        /// </summary>
        public ImpressionConfigurator()
        {
            InitializeComponent();

            // These four permission flags are read once here, so a later change to the settings
            // does not affect an editor that is already built.
            m_textControl.AllowListInsertion = ApplicationSettings.Settings.AllowListInsertion;
            m_textControl.AllowTableInsertion = ApplicationSettings.Settings.AllowTableInsertion;
            m_textControl.AllowHeaderFooterEditing = ApplicationSettings.Settings.AllowHeaderFooterEditing;
            m_textControl.AllowImageInsertion = ApplicationSettings.Settings.AllowImageInsertion;

            // initialize contextual tabs group
            m_ribbon.ContextualTabGroups.Add(m_ctgTableTools);
            // The groups are added to the ribbon before the tabs are bound to them below, so each
            // tab's ContextualTabGroup refers to a registered group.
            m_ribbon.ContextualTabGroups.Add(m_ctgFrameTools);
            m_ribbon.ContextualTabGroups.Add(m_ctgReportingPreview);

            // bind ribbon tabs to contextual tab group
            m_tableLayoutTab.ContextualTabGroup = m_ctgTableTools;
            m_frameLayoutTab.ContextualTabGroup = m_ctgFrameTools;
            m_viewTab.ContextualTabGroup = m_ctgReportingPreview;

            this.CheckFonts();
            // Selection stays protected until TextControl_Loaded lifts it for non-scenographic
            // documents that have exactly three tables.
            m_textControl.TextSelectionProtected = true;

        }
        #endregion

        #region Loading of Base Models

        /// <summary>
        /// Decides which menu items are visible for the current program type and seeds that
        /// program's singleton model from the Analog data held by Top_Window. It then loads the
        /// templates.
        /// </summary>
        private void LoadModels()
        {
            Analog analog = Top_Window.Instance().Analog;
            Sigma sigma = Sigma.Instance();
            Touch touch = Touch.Instance();
            Paragon paragon = Paragon.Instance();
            // All five items are made visible first, so items collapsed by an earlier call for a
            // different type reappear before this call collapses its own.
            miPTouch.Visibility = System.Windows.Visibility.Visible;
            miSigma.Visibility = System.Windows.Visibility.Visible;
            miSigmaXL.Visibility = System.Windows.Visibility.Visible;
            miEclipse.Visibility = System.Windows.Visibility.Visible;
            miFreStep.Visibility = System.Windows.Visibility.Visible;
            // For Touch, only miPTouch and miFreStep stay visible.
            if (ProgramType == EnumProgramType.Touch)
            {
                miSigma.Visibility = System.Windows.Visibility.Collapsed;
                miSigmaXL.Visibility = System.Windows.Visibility.Collapsed;
                miEclipse.Visibility = System.Windows.Visibility.Collapsed;

                // Both feet are copied when the left foot alone is invalid; a valid left foot
                // leaves both Touch feet unchanged.
                if (!touch.LeftFootIsValid)
                {
                    touch.LeftFoot = analog.LeftFoot;
                    touch.RightFoot = analog.RightFoot;
                }
                if (!touch.Assessment.IsSet)
                    touch.Assessment = analog.Assessment;
                // Each cycle in the Motion category is passed to the CycleList setter in list
                // order. Cycles of other categories are ignored.
                foreach (Cycle item in analog.CycleList.Value)
                    if (item.Category == Category.Motion)
                        touch.CycleList = item;
            }
            else if (ProgramType == EnumProgramType.Sigma)
            {
                // For Sigma, only miSigma stays visible.
                miPTouch.Visibility = System.Windows.Visibility.Collapsed;
                miSigmaXL.Visibility = System.Windows.Visibility.Collapsed;
                miEclipse.Visibility = System.Windows.Visibility.Collapsed;
                miFreStep.Visibility = System.Windows.Visibility.Collapsed;

                // An empty EcheckList is the only sign that Sigma has not been seeded yet. The
                // copy therefore runs once, and later calls keep whatever Sigma holds by then.
                if (sigma.EcheckList.Count == 0)
                {
                    sigma.EcheckList = analog.EcheckList.Value;
                    sigma.EquipmentList = analog.EquipmentList.Value;
                    sigma.EquipmentImage = analog.EquipmentImage;
                    sigma.EquipmentSizes = analog.EquipmentSizes;
                    sigma.EquipmentRemark = analog.EquipmentRemark;
                    sigma.EquipmentPhoto = analog.EquipmentPhoto;

                    sigma.WalkingList = analog.WalkingList.Value;
                    sigma.WalkingImage = analog.WalkingImage;
                    sigma.WalkingRemark = analog.WalkingRemark;
                    sigma.WalkingPhoto = analog.WalkingPhoto;

                    sigma.PlumbLineList = analog.PlumbLineList.Value;
                    sigma.PlumbLineImage = analog.PlumbLineImage;
                    sigma.PlumbLineRemark = analog.PlumbLineRemark;
                    sigma.PlumbLinePhoto = analog.PlumbLinePhoto;

                    sigma.PedicuryList = analog.PedicuryList.Value;
                    sigma.PedicuryRemark = analog.PedicuryRemark;
                    sigma.PedicuryPhoto = analog.PedicuryPhoto;

                    sigma.ShoeList = analog.ShoeList.Value;
                    sigma.ShoePart1 = analog.ShoePart1;
                    sigma.ShoePart2 = analog.ShoePart2;
                    sigma.ShoePart3 = analog.ShoePart3;
                    sigma.ShoeRemark = analog.ShoeRemark;
                    sigma.ShoePhoto = analog.ShoePhoto;

                    sigma.FrontList = analog.FrontList.Value;
                    sigma.FrontRemark = analog.FrontRemark;
                    sigma.FrontPhoto = analog.FrontPhoto;

                    sigma.BackList = analog.BackList.Value;
                    sigma.BackRemark = analog.BackRemark;
                    sigma.BackPhoto = analog.BackPhoto;

                    sigma.PodoscopyList = analog.PodoscopyList.Value;
                    sigma.Remark = analog.Remark;
                    sigma.Picture = analog.Picture;
                    sigma.Print3DList = analog.Print3DList.Value;

                    sigma.LeftFoot = analog.LeftFoot;
                    sigma.RightFoot = analog.RightFoot;
                    sigma.LeftFootData = analog.LeftFootData;
                    sigma.RightFootData = analog.RightFootData;

                    sigma.SigmaLeftFootData = analog.SigmaLeftFootData;
                    sigma.SigmaRightFootData = analog.SigmaRightFootData;

                    sigma.CyclePosturoList = analog.CycleList.Value;
                }
            }
            else if (ProgramType == EnumProgramType.SigmaXL)
            {
                // For SigmaXL, only miSigmaXL stays visible. The same seeding follows, into the
                // same Sigma instance and behind the same empty-EcheckList check, so data seeded
                // by either branch is not copied again by the other.
                miPTouch.Visibility = System.Windows.Visibility.Collapsed;
                miSigma.Visibility = System.Windows.Visibility.Collapsed;
                miEclipse.Visibility = System.Windows.Visibility.Collapsed;
                miFreStep.Visibility = System.Windows.Visibility.Collapsed;
                if (sigma.EcheckList.Count == 0)
                {
                    sigma.EcheckList = analog.EcheckList.Value;
                    sigma.EquipmentList = analog.EquipmentList.Value;
                    sigma.EquipmentImage = analog.EquipmentImage;
                    sigma.EquipmentSizes = analog.EquipmentSizes;
                    sigma.EquipmentRemark = analog.EquipmentRemark;
                    sigma.EquipmentPhoto = analog.EquipmentPhoto;

                    sigma.WalkingList = analog.WalkingList.Value;
                    sigma.WalkingImage = analog.WalkingImage;
                    sigma.WalkingRemark = analog.WalkingRemark;
                    sigma.WalkingPhoto = analog.WalkingPhoto;

                    sigma.PlumbLineList = analog.PlumbLineList.Value;
                    sigma.PlumbLineImage = analog.PlumbLineImage;
                    sigma.PlumbLineRemark = analog.PlumbLineRemark;
                    sigma.PlumbLinePhoto = analog.PlumbLinePhoto;

                    sigma.PedicuryList = analog.PedicuryList.Value;
                    sigma.PedicuryRemark = analog.PedicuryRemark;
                    sigma.PedicuryPhoto = analog.PedicuryPhoto;

                    sigma.ShoeList = analog.ShoeList.Value;
                    sigma.ShoePart1 = analog.ShoePart1;
                    sigma.ShoePart2 = analog.ShoePart2;
                    sigma.ShoePart3 = analog.ShoePart3;
                    sigma.ShoeRemark = analog.ShoeRemark;
                    sigma.ShoePhoto = analog.ShoePhoto;

                    sigma.FrontList = analog.FrontList.Value;
                    sigma.FrontRemark = analog.FrontRemark;
                    sigma.FrontPhoto = analog.FrontPhoto;

                    sigma.BackList = analog.BackList.Value;
                    sigma.BackRemark = analog.BackRemark;
                    sigma.BackPhoto = analog.BackPhoto;

                    sigma.PodoscopyList = analog.PodoscopyList.Value;
                    sigma.Remark = analog.Remark;
                    sigma.Picture = analog.Picture;
                    sigma.Print3DList = analog.Print3DList.Value;

                    sigma.LeftFoot = analog.LeftFoot;
                    sigma.RightFoot = analog.RightFoot;
                    sigma.LeftFootData = analog.LeftFootData;
                    sigma.RightFootData = analog.RightFootData;

                    sigma.SigmaLeftFootData = analog.SigmaLeftFootData;
                    sigma.SigmaRightFootData = analog.SigmaRightFootData;

                    sigma.CyclePosturoList = analog.CycleList.Value;
                }
            }
            else
            {
                // Every other type, including Analog, leaves only miEclipse visible and copies no
                // model data.
                miPTouch.Visibility = System.Windows.Visibility.Collapsed;
                miSigma.Visibility = System.Windows.Visibility.Collapsed;
                miSigmaXL.Visibility = System.Windows.Visibility.Collapsed;
                miFreStep.Visibility = System.Windows.Visibility.Collapsed;
            }

            // Templates load only after visibility and model data are settled, for every program
            // type.
            LoadTemplates();
        }

        #endregion

        #region TextControl Events

        private void TextControl_InputPositionChanged(object sender, EventArgs e)
        {
            if (downloading) return;
            // Skipped while a downloading is in progress, so indicators are not refreshed
            // mid-load.
            UpdateIndicators();
        }

        /// <summary>
        /// Prepares the freshly loaded control, then loads the interrogatory file of the current
        /// program into it.
        /// </summary>
        private void TextControl_Loaded(object sender, RoutedEventArgs e)
        {

            // A new BookmarkBox is created on every load that matches this condition, replacing
            // any previous one.
            if (!ProgramType.IsScenographic() && m_textControl.Tables.Count == 3)
            {
                m_bookmarkBox = new BookmarkBox();
                m_bookmarkBox.CreateScenographic();
                m_bookmarkBox.RefreshFrameData();
                m_bookmarkBox.ProgramType = ProgramType;
                // Lifts the protection set in the constructor, but only on this three-table path.
                m_textControl.TextSelectionProtected = false;
                // Touch documents get the bookmark box but no LoadSpFrames call.
                if (ProgramType == EnumProgramType.Analog || ProgramType == EnumProgramType.Sigma || ProgramType == EnumProgramType.SigmaXL) LoadSpFrames();
            }

            try
            {
                // A template is applied only when the document has no sections yet. Any exception
                // from applying it is swallowed, so loading carries on with whatever content
                // exists.
                if (m_textControl.Sections.Count == 0)
                {
                    if (ProgramType.IsScenographic())
                    {
                        SetScenographicTemplate();
                    }
                    else
                    {
                        SetTextImpression();
                    }
                }
            }
            catch (Exception)
            {
            }



            // While downloading, the caret reset, status bar update and interrogatory load below
            // are all skipped.
            if (downloading) return;

            // jump to the start of the document
            m_textControl.Select(0, 0);

            // initialize bidi character checkbox properties
            UpdateBidiCharacterUI();

            m_statusBar.SetIndicatorState(StatusBarIndicators.DOCUMENTLOADED_INDICATOR, true);
            m_statusBar.SetBarText("Document loaded");
            this.UpdateMergePrint();

            // The path is FilesPath plus only the file name of the program's InterrogatorySection.
            // For example, FilesPath "files/" and section "a/b/form.tx" give "files/form.tx", so
            // FilesPath must end with a separator. Types not listed here load nothing. This load
            // runs after the status bar already reads "Document loaded".
            if (ProgramType == EnumProgramType.Analog)
                m_textControl.Load(ApplicationSettings.Settings.AccountSetting.FilesPath + System.IO.Path.GetFileName(Top_Window.Instance().InterrogatorySection), StreamType.InternalUnicodeFormat);
            else if (ProgramType == EnumProgramType.Touch)
                m_textControl.Load(ApplicationSettings.Settings.AccountSetting.FilesPath + System.IO.Path.GetFileName(Touch.Instance().InterrogatorySection), StreamType.InternalUnicodeFormat);
            else if (ProgramType == EnumProgramType.Sigma)
                m_textControl.Load(ApplicationSettings.Settings.AccountSetting.FilesPath + System.IO.Path.GetFileName(Sigma.Instance().InterrogatorySection), StreamType.InternalUnicodeFormat);
            else if (ProgramType == EnumProgramType.SigmaXL)
                m_textControl.Load(ApplicationSettings.Settings.AccountSetting.FilesPath + System.IO.Path.GetFileName(SigmaXL.Instance().InterrogatorySection), StreamType.InternalUnicodeFormat);
        }

        /// <summary>
        /// Adds a "Table" ribbon button to the text context menu that reuses the control's own
        /// InsertTable command and parameter.
        /// </summary>
        private void TextControl_TextContextMenuOpening(object sender, TextContextMenuEventArgs e)
        {

            // get orignal insert table button
            Button button = m_textControl.FindResource("InsertTable") as Button;
            // If the resource or its command is missing, the menu opens unchanged.
            if (button == null)
                return;

            // get command from button
            ICommand command = button.Command;
            if (command == null)
                return;

            // create spreadsheet icon
            RibbonButton rbButton = new RibbonButton();
            rbButton.Content = "Table";
            rbButton.SmallImageSource = m_textControl.FindResource("SpreadsheetIcon") as System.Windows.Media.ImageSource;

            // add command and command parameter to new button
            rbButton.Command = command;
            // The button is inserted at index 10 of the menu, so the menu must already hold at
            // least ten items.
            rbButton.CommandParameter = m_textControl.FindResource("InsertTableButton");

            //Add the template to the context menu
            e.ContextMenu.Items.Insert(10, rbButton);
        }

        /// <summary>
        /// Replaces default hyperlink navigation with opening a style through Top_Window.
        /// </summary>
        private void TextControl_HypertextLinkClicked(object sender, HypertextLinkEventArgs e)
        {

            if (downloading) return;

            e.Cancel = true;
            string val = "";
            // A link found in DocumentLinks yields its Value. Any other link falls back to its
            // string form.
            if (m_textControl.DocumentLinks.GetItemIndex(e.Link) != -1)
            {
                val = m_textControl.DocumentLinks[m_textControl.DocumentLinks.GetItemIndex(e.Link)].Value;
            }
            else
            {
                val = e.Link.ToString();
            }
            // The flag is set before OpenRtfStyle and is not cleared in this handler, so the
            // guarded handlers stay silent from here on.
            downloading = true;
            Top_Window.Instance().OpenRtfStyle(val);
        }

        private void TextControl_KeyDown(object sender, KeyEventArgs e)
        {
        }

        #endregion

        #region Drag and Drop

        private void TextControl_DragEnter(object sender, DragEventArgs e)
        {
            // Both ruler indicators are reset to their default reference while dragging over the
            // editor.
            m_rulerBarHor.FirstLineIndicatorRelativeTo = RulerIndicatorRelativeTo.Default;
            m_rulerBarHor.LeftIndentRelativeTo = RulerIndicatorRelativeTo.Default;
        }

        private void TextControl_DragOver(object sender, DragEventArgs e)
        {
            // Only when there is no current selection (Start is -1) is a selection made at the
            // pointer. It has zero length for RTF data and five characters for anything else.
            if (m_textControl.Selection.Start == -1)
            {
                if (e.Data.GetDataPresent("RichTextFormat"))
                {
                    m_textControl.Select(m_textControl.GetCharFromPos(e.GetPosition(m_textControl)), 0);
                }
                else
                {
                    m_textControl.Select(m_textControl.GetCharFromPos(e.GetPosition(m_textControl)), 5);
                }
            }
        }

        private void TextControl_Drop(object sender, DragEventArgs e)
        {
            // Only RTF data is handled. Other formats leave e.Handled unset, so default drop
            // handling still applies.
            if (e.Data.GetDataPresent("RichTextFormat"))
            {
                m_textControl.Load(e.Data.GetData("RichTextFormat") as string, TXTextControl.StreamType.RichTextFormat);
                e.Handled = true;
            }
        }

        #endregion

        #region Document Interaction

        private void TextControl_Changed(object sender, EventArgs e)
        {
            if (downloading) return;

            // The changed indicator follows the control's Modified flag rather than being forced
            // on.
            m_statusBar.SetIndicatorState(StatusBarIndicators.CHANGED_INDICATOR, m_textControl.Modified);
            m_statusBar.SetBarText("Document changed");
        }

        private void TextControl_DrawingActivated(object sender, TXTextControl.DataVisualization.DrawingEventArgs e)
        {
        }

        private void TextControl_DrawingDeactivated(object sender, TXTextControl.DataVisualization.DrawingEventArgs e)
        {
        }

        private void TextControl_DocumentLinkClicked(object sender, DocumentLinkEventArgs e)
        {
            e.Cancel = true;
            // Assigning ProgramType from handleEvent's result goes through the setter, which
            // reruns LoadModels and LoadTemplates for the returned type.
            ProgramType = Top_Window.Instance().handleEvent(e.Link);
        }

        private void TextControl_FrameDeselected(object sender, FrameEventArgs e)
        {
            // Deselecting a frame activates the same frame tools group that selecting one does.
            m_ribbon.ActivateContextualTabGroup(m_ctgFrameTools);
        }

        private void TextControl_FrameSelected(object sender, FrameEventArgs e)
        {
            // Selecting a frame activates the frame tools group, then the table tools group.
            m_ribbon.ActivateContextualTabGroup(m_ctgFrameTools);
            m_ribbon.ActivateContextualTabGroup(m_ctgTableTools);
        }

        #endregion
    }

    #endregion
}
