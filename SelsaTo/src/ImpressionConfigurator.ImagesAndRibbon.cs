/*
 * Fills the editor's side panel with the patient's pictures for the current appointment. It also
 * prepares the ribbon, the context menus and the print command around the TX Text Control editor
 * m_textControl. LoadImages walks a fixed series of folders under Tools.PatientsRoot and
 * Tools.AnatoolRoot, adding captioned headers and one ImpressionImagePresenter per picture to
 * spImages in the order the sections are written. Every presenter reports clicks to two shared
 * handlers: one shows the picture enlarged in the brdBigImage overlay, the other inserts it into
 * the document through InsertImg. The ribbon methods take groups and menu items from the control's
 * resources by position and apply icons and texts sized for m_DPI, so their item indexes must
 * match the resource layout.
 */
using System.Windows;
using System.Windows.Controls;
using P7DataCenter;
using PodosatControls;
using PodosatControls.SecondaryControls.Impressions;
using PodosatLogManager;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Controls.Ribbon;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TXTextControl;

using Color = System.Windows.Media.Color;
using Size = System.Windows.Size;
using Image = System.Windows.Controls.Image;
using FontFamily = System.Windows.Media.FontFamily;
using TextDecorationLocation = System.Windows.TextDecorationLocation;
using SelsaTo.Core;
using System.Windows.Media.TextFormatting;
using TXTextControl.WPF;
using System.Windows.Threading;





namespace SelsaTo
{
    /// <summary>
    /// Interaction logic for ImpressionConfigurator.xaml
    /// </summary>
    public partial class ImpressionConfigurator : UserControl
    {

        #region load Images methods and event handlers

        /// <summary>
        /// Appends rather than rebuilds: spImages is not cleared here, so each call adds another
        /// full set of headers and pictures. The outer try covers every section, so an exception in
        /// any of them, such as a caption lookup or a folder listing, is logged and ends loading of
        /// every section after it. Only the Touch section has a catch of its own.
        /// </summary>
        private void LoadImages()
        {
            try
            {
                // The exam pictures get no header inside spImages. Their caption goes to the
                // separate tbExaminations block, and they are added first, ahead of the Visio
                // header.
                tbExaminations.Text = P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "captions", "Examen").ToUpper();

                // The selected patient's appointment folder, where the exams, Visio and FreeStep write.
                string appointmentPath = Path.Combine(Tools.PatientsRoot, Tools.ImpressionSelectedPatient.Pati_ID, "Appointments", appointmentID);
                // Path.Combine supplies the separators itself, unlike the concatenated paths used
                // below for the Touch, Sixma, Sigma, Others and Anatool sections.
                string ImagesPath = Path.Combine(appointmentPath, "Examinations");
                if (Directory.Exists(ImagesPath))
                {
                    // The exams write their pictures (.jpg) under Examinations\<exam>\<exam ID>,
                    // their snapshots one level deeper: every level is listed.
                    foreach (string img in Directory.GetFiles(ImagesPath, "*.jpg", SearchOption.AllDirectories))
                    {
                        // Both events go to the shared handlers further down, which find the
                        // picture through the sender, so one pair of handlers serves every
                        // presenter of every section.
                        var imgPresenter = new ImpressionImagePresenter(img);
                        imgPresenter.ImageClicked += Iip_ImageClicked;
                        imgPresenter.OpenClicked += Iip_OpenClicked;
                        this.spImages.Children.Add(imgPresenter);
                    }
                }


                TextBlock visioSection = GetSectionTextBlock();
                visioSection.Text = P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "captions", "Visio").ToUpper();
                // The left margin of 47 indents the header; top, right and bottom keep the values
                // GetSectionTextBlock gave this first header.
                visioSection.Margin = new Thickness(47, visioSection.Margin.Top, visioSection.Margin.Right, visioSection.Margin.Bottom);
                // Headers and pictures share spImages, so a picture is shown under the last header
                // added before it.
                spImages.Children.Add(visioSection);
                string VisioPrintImagesPath = Path.Combine(appointmentPath, "VisioScans");
                if (Directory.Exists(VisioPrintImagesPath))
                {
                    // The Visio page writes each scan's pictures (.png) in a folder of its own.
                    foreach (string img in Directory.GetFiles(VisioPrintImagesPath, "*.png", SearchOption.AllDirectories))
                    {
                        var imgPresenter = new ImpressionImagePresenter(img);
                        imgPresenter.ImageClicked += Iip_ImageClicked;
                        imgPresenter.OpenClicked += Iip_OpenClicked;
                        this.spImages.Children.Add(imgPresenter);
                    }
                }


                TextBlock touchSection = GetSectionTextBlock();
                touchSection.Text = P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "captions", "TelderexTouch").ToUpper();
                // Every later header copies top/right/bottom from visioSection, the first created
                // header, not from itself. All headers therefore share one spacing.
                touchSection.Margin = new Thickness(47, visioSection.Margin.Top, visioSection.Margin.Right, visioSection.Margin.Bottom);
                spImages.Children.Add(touchSection);
                try
                {
                    // Joined by plain concatenation, so Tools.PatientsRoot must already end with a
                    // separator for this to point into the same patient folder the Path.Combine
                    // paths use. The same holds for the Sixma, Sigma, Others and Anatool paths.
                    string telderexTouchFolder = Tools.PatientsRoot + Tools.ImpressionSelectedPatient.Pati_ID + @"\PodosatTouch\" + appointmentID;
                    if (Directory.Exists(telderexTouchFolder))
                    {
                        // Only files inside each direct subfolder are listed. Files lying in
                        // telderexTouchFolder itself, and folders nested deeper, are not read.
                        foreach (string directory in Directory.GetDirectories(telderexTouchFolder))
                        {
                            // No extension filter applies here, so every file found becomes a
                            // presenter, unlike the .jpg-only sections.
                            foreach (string img in Directory.GetFiles(directory))
                            {
                                var imgPresenter = new ImpressionImagePresenter(img);
                                imgPresenter.ImageClicked += Iip_ImageClicked;
                                imgPresenter.OpenClicked += Iip_OpenClicked;
                                this.spImages.Children.Add(imgPresenter);
                            }
                        }


                    }
                }
                catch (Exception e)
                {
                    // A failure in the Touch section is logged under this tag, and loading goes on
                    // with the Sixma section instead of ending in the outer catch.
                    LogManager.ParseError(e, "FillRightPTouchContent");
                }


                TextBlock sixmaSection = GetSectionTextBlock();
                sixmaSection.Text = P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "captions", "SixmaXL").ToUpper();
                sixmaSection.Margin = new Thickness(47, visioSection.Margin.Top, visioSection.Margin.Right, visioSection.Margin.Bottom);
                spImages.Children.Add(sixmaSection);

                // The Sixma pictures are read from the Piste folder, in a subfolder named RDV_
                // followed by the appointment ID. For example, ID 42 gives
                // <PatientsRoot><Pati_ID>\Piste\RDV_42.
                string pisteImagesPath = Tools.PatientsRoot + Tools.ImpressionSelectedPatient.Pati_ID + @"\Piste\RDV_" + appointmentID;
                if (Directory.Exists(pisteImagesPath))
                {
                    foreach (string img in Directory.GetFiles(pisteImagesPath))
                    {
                        // Only the top level is read, and the test ignores case: photo.JPG passes,
                        // while photo.jpeg and photo.png do not.
                        if (Path.GetExtension(img).ToLower() == ".jpg")
                        {
                            var imgPresenter = new ImpressionImagePresenter(img);
                            imgPresenter.ImageClicked += Iip_ImageClicked;
                            imgPresenter.OpenClicked += Iip_OpenClicked;
                            this.spImages.Children.Add(imgPresenter);
                        }
                    }
                }

                TextBlock sigmaSection = GetSectionTextBlock();
                sigmaSection.Text = P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "captions", "Sigma").ToUpper();
                sigmaSection.Margin = new Thickness(47, visioSection.Margin.Top, visioSection.Margin.Right, visioSection.Margin.Bottom);
                spImages.Children.Add(sigmaSection);

                // Same RDV_ naming as the Sixma folder, but under Sigma.
                string sigmaImagesPath = Tools.PatientsRoot + Tools.ImpressionSelectedPatient.Pati_ID + @"\Sigma\RDV_" + appointmentID;
                if (Directory.Exists(sigmaImagesPath))
                {
                    foreach (string img in Directory.GetFiles(sigmaImagesPath))
                    {
                        if (Path.GetExtension(img).ToLower() == ".jpg")
                        {
                            var imgPresenter = new ImpressionImagePresenter(img);
                            imgPresenter.ImageClicked += Iip_ImageClicked;
                            imgPresenter.OpenClicked += Iip_OpenClicked;
                            this.spImages.Children.Add(imgPresenter);
                        }
                    }
                }

                TextBlock othersSection = GetSectionTextBlock();
                othersSection.Text = P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "captions", "Others").ToUpper();
                othersSection.Margin = new Thickness(47, visioSection.Margin.Top, visioSection.Margin.Right, visioSection.Margin.Bottom);
                spImages.Children.Add(othersSection);

                // LoadPatientFiles adds its pictures straight after the Others header. This call
                // must therefore stay between that header and the FreeStep header for the files to
                // appear under Others.
                LoadPatientFiles();




                TextBlock freeStepSection = GetSectionTextBlock();
                freeStepSection.Text = P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "captions", "FreeStep").ToUpper();
                freeStepSection.Margin = new Thickness(47, visioSection.Margin.Top, visioSection.Margin.Right, visioSection.Margin.Bottom);
                spImages.Children.Add(freeStepSection);

                // FreeStep pictures are kept per appointment inside appointmentPath; only the top
                // level is read and only .jpg files are kept.
                string freeStepPath = Path.Combine(appointmentPath, "FreeStep");
                if (Directory.Exists(freeStepPath))
                {
                    foreach (var p in Directory.GetFiles(freeStepPath))
                    {
                        if (Path.GetExtension(p).ToLower() == ".jpg")
                        {
                            var imgPresenter = new ImpressionImagePresenter(p);
                            imgPresenter.ImageClicked += Iip_ImageClicked;
                            imgPresenter.OpenClicked += Iip_OpenClicked;
                            this.spImages.Children.Add(imgPresenter);
                        }
                    }
                }


                // ANATOOL 3D
                TextBlock anatoolSection = GetSectionTextBlock();
                // This is the only header with a fixed text. Every other header comes from the
                // caption table in Tools.CurrentLanguage.
                anatoolSection.Text = "Anatool 3D";
                anatoolSection.Margin = new Thickness(47, visioSection.Margin.Top, visioSection.Margin.Right, visioSection.Margin.Bottom);
                spImages.Children.Add(anatoolSection);

                // Keyed by patient only, with no appointment part, so the same Anatool pictures
                // appear for every appointment of the patient.
                string anatoolPath = Tools.AnatoolRoot + Tools.ImpressionSelectedPatient.Pati_ID;
                if (Directory.Exists(anatoolPath))
                {
                    foreach (var p in Directory.GetFiles(anatoolPath))
                    {
                        if (Path.GetExtension(p).ToLower() == ".jpg")
                        {
                            var imgPresenter = new ImpressionImagePresenter(p);
                            imgPresenter.ImageClicked += Iip_ImageClicked;
                            imgPresenter.OpenClicked += Iip_OpenClicked;
                            this.spImages.Children.Add(imgPresenter);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Logged under this tag; any section not yet reached is left out of the panel.
                LogManager.ParseError(e, "LoadImpressionImages");
            }
        }

        /// <summary>
        /// The editor is given focus before InsertImg runs with the presenter's ImagePath. A sender
        /// of another type makes the as-cast null, and reading ImagePath then throws.
        /// </summary>
        private void Iip_OpenClicked(object sender)
        {
            string path = (sender as ImpressionImagePresenter).ImagePath;
            m_textControl.Focus();
            InsertImg(path);
        }

        /// <summary>
        /// Shows the picture enlarged. The file path becomes a file URI for a new BitmapImage in
        /// imgBigImage, and the brdBigImage overlay is made visible.
        /// </summary>
        private void Iip_ImageClicked(object sender)
        {
            string path = (sender as ImpressionImagePresenter).ImagePath;
            this.imgBigImage.Source = new BitmapImage(new Uri(path));
            this.brdBigImage.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Adds the patient's .jpg files from OtherFiles. That folder is kept per patient, not per
        /// appointment, so the same files show for every appointment. Its own catch logs failures,
        /// so they never stop the sections LoadImages adds after it.
        /// </summary>
        void LoadPatientFiles()
        {
            try
            {
                string patientFilesPath = Tools.PatientsRoot + Tools.ImpressionSelectedPatient.Pati_ID + @"\OtherFiles\";
                if (Directory.Exists(patientFilesPath))
                {
                    foreach (string img in Directory.GetFiles(patientFilesPath))
                    {
                        if (Path.GetExtension(img).ToLower() == ".jpg")
                        {
                            var imgPresenter = new ImpressionImagePresenter(img);
                            imgPresenter.ImageClicked += Iip_ImageClicked;
                            imgPresenter.OpenClicked += Iip_OpenClicked;
                            this.spImages.Children.Add(imgPresenter);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogManager.ParseError(e, "FillRightOtherFilesContent");
            }
        }

        #endregion

        #region fields' functions

        void LoadFields()
        {
        }






        #endregion

        #region AppViewGroup methods and event handlers


        /// <summary>
        /// Add the AppViewGroup, containing toggle buttons that set the RibbonTabView property of Application.Current.
        /// </summary>
        /// <param name="tab">The Ribbon tab to add this group to.</param>
        private void AddAppViewGroup(RibbonTab tab)
        {
            // get the group from the resources
            m_viewTab_AppViewGroup = (RibbonGroup)this.Resources["RibbonGroupAppView"];

            // apply resources and setup events
            m_viewTab_AppViewGroup.SmallImageSource = Images.GetSmallIcon("AppViewGroup", m_DPI);

            // Items[0] is taken by position and cast with as. The group's first item in the
            // resource must therefore be the toggle button; any other type leaves null, and the
            // next line throws.
            m_viewTab_AppViewGroup_FlowDirectionBtn = m_viewTab_AppViewGroup.Items[0] as RibbonToggleButton;
            // Layout rounding snaps the button to whole device pixels, which keeps the icon from
            // blurring at the DPI in m_DPI.
            m_viewTab_AppViewGroup_FlowDirectionBtn.UseLayoutRounding = true;
            m_viewTab_AppViewGroup_FlowDirectionBtn.SmallImageSource = Images.GetSmallIcon("FormLayoutRTL", m_DPI);
            m_viewTab_AppViewGroup_FlowDirectionBtn.LargeImageSource = Images.GetLargeIcon("FormLayoutRTL", m_DPI);
            // The button starts in step with the control's current FlowDirection.
            m_viewTab_AppViewGroup_FlowDirectionBtn.IsChecked = this.FlowDirection == System.Windows.FlowDirection.RightToLeft;
            // From here on, FlowDirectionChanged runs whenever this control's FlowDirection
            // changes, so the button can follow changes made elsewhere.
            DependencyPropertyDescriptor.FromProperty(FrameworkElement.FlowDirectionProperty, typeof(ImpressionConfigurator)).AddValueChanged(this, FlowDirectionChanged);

            // add to the RibbonTab
            tab.Items.Add(m_viewTab_AppViewGroup);
        }
        #endregion

        #region FieldContextMenu


        /// <summary>
        /// Adds field related context menu items to the context menu.
        /// </summary>
        /// <param name="contextMenu">The context menu</param>
        private void AddFieldContextMenuItems(ContextMenu contextMenu)
        {

            // if this is a field => add the field related menu items
            TXTextControl.ApplicationField field = m_textControl.ApplicationFields.GetItem();

            // When GetItem gives null, the menu is left unchanged; otherwise a separator and two
            // items are appended.
            if (field != null)
            {

                // add a seperator
                contextMenu.Items.Add(new Separator());

                // Both items are disabled, not hidden, while the editor cannot be edited.
                MenuItem mnuItmFrameProps = new MenuItem() { IsEnabled = m_textControl.CanEdit };
                mnuItmFrameProps.Click += MnuItmFieldProps_Click;
                // Apply receives the reporting tab's ribbon item name as text, together with
                // m_DPI, to look up that item's resources.
                mnuItmFrameProps.Apply(TXTextControl.WPF.RibbonReportingTab.RibbonItem.Field.ToString(), m_DPI);
                contextMenu.Items.Add(mnuItmFrameProps);

                MenuItem mnuItemDeleteFrame = new MenuItem() { IsEnabled = m_textControl.CanEdit };
                mnuItemDeleteFrame.Click += MnuItemDeleteField_Click;
                mnuItemDeleteFrame.Apply(TXTextControl.WPF.RibbonReportingTab.RibbonItem.DeleteField.ToString(), m_DPI);
                contextMenu.Items.Add(mnuItemDeleteFrame);
            }
        }
        #endregion

        #region FinishGroup methods and event handlers

        /// <summary>
        /// Add the FinishGroup, containing text frame related buttons.
        /// </summary>
        /// <param name="reportingTab">The RibbonReportingTab to add this group to.</param>
        private void AddFinishGroup(RibbonReportingTab reportingTab)
        {
            // get the group from the resources
            m_reportingTab_TXITEM_FinishGroup = (RibbonGroup)this.Resources["RibbonGroupFinish"];

            // apply resources and setup events
            m_reportingTab_TXITEM_FinishGroup.SmallImageSource = Images.GetSmallIcon("FinishGroup", m_DPI);
            m_reportingTab_TXITEM_FinishGroup.LargeImageSource = Images.GetSmallIcon("FinishAndMerge", m_DPI);

            // Items are fetched by position with direct casts. Index 0 must be a RibbonButton and
            // index 1 a RibbonSplitButton in the RibbonGroupFinish resource, or an
            // InvalidCastException is thrown.
            m_reportingTab_FinishGrp_Preview = (RibbonButton)m_reportingTab_TXITEM_FinishGroup.Items[0];
            m_reportingTab_FinishGrp_Preview.UseLayoutRounding = true;
            m_reportingTab_FinishGrp_Preview.SmallImageSource = Images.GetSmallIcon("Preview", m_DPI);
            m_reportingTab_FinishGrp_Preview.LargeImageSource = Images.GetLargeIcon("Preview", m_DPI);

            m_reportingTab_FinishGrp_FinishAndMerge = (RibbonSplitButton)m_reportingTab_TXITEM_FinishGroup.Items[1];
            m_reportingTab_FinishGrp_Preview.UseLayoutRounding = true;
            m_reportingTab_FinishGrp_FinishAndMerge.SmallImageSource = Images.GetSmallIcon("FinishAndMerge", m_DPI);
            m_reportingTab_FinishGrp_FinishAndMerge.LargeImageSource = Images.GetLargeIcon("FinishAndMerge", m_DPI);

            // The split button's drop-down is read the same way. Its first four items must be, in
            // this order, the merge-into-current, merge-into-single, merge-into-individual and
            // print entries.
            m_reportingTab_FinishGrp_FinishAndMerge_MergeIntoCurrrent = (RibbonMenuItem)m_reportingTab_FinishGrp_FinishAndMerge.Items[0];
            m_reportingTab_FinishGrp_FinishAndMerge_MergeIntoCurrrent.ImageSource = Images.GetSmallIcon("FinishAndMerge_MergeIntoCurrent", m_DPI);
            m_reportingTab_FinishGrp_FinishAndMerge_MergeIntoSingle = (RibbonMenuItem)m_reportingTab_FinishGrp_FinishAndMerge.Items[1];
            m_reportingTab_FinishGrp_FinishAndMerge_MergeIntoSingle.ImageSource = Images.GetSmallIcon("FinishAndMerge_MergeIntoSingle", m_DPI);
            m_reportingTab_FinishGrp_FinishAndMerge_MergeIntoIndividual = (RibbonMenuItem)m_reportingTab_FinishGrp_FinishAndMerge.Items[2];
            m_reportingTab_FinishGrp_FinishAndMerge_MergeIntoIndividual.ImageSource = Images.GetSmallIcon("FinishAndMerge_MergeIntoIndividual", m_DPI);
            m_reportingTab_FinishGrp_FinishAndMerge_PrintDocument = (RibbonMenuItem)m_reportingTab_FinishGrp_FinishAndMerge.Items[3];
            m_reportingTab_FinishGrp_FinishAndMerge_PrintDocument.ImageSource = Images.GetSmallIcon("FinishAndMerge_PrintDocument", m_DPI);

            // add to the RibbonTab
            reportingTab.Items.Add(m_reportingTab_TXITEM_FinishGroup);
        }
        #endregion

        #region FrameContextMenu

        /// <summary>
        /// Adds Frame related context menu items to the context menu.
        /// </summary>
        /// <param name="contextMenu">The context menu</param>
        private void AddFrameContextMenuItems(ContextMenu contextMenu)
        {

            // if this is a frame => add the frame related menu items
            TXTextControl.FrameBase frame = m_textControl.Frames.GetItem();

            // With no frame found, the menu is left unchanged. Otherwise a separator is added,
            // then the data source item only for frames that are neither drawing frames nor text
            // frames, then the name item for every frame.
            if (frame != null)
            {

                // add a seperator
                contextMenu.Items.Add(new Separator());

                // adds the select data source menu item
                if (frame as TXTextControl.DataVisualization.DrawingFrame == null &&
                    frame as TXTextControl.TextFrame == null)
                    AddSelectFrameDataSourceMenuItem(contextMenu);

                // adds the frame name menu item
                AddFrameNameContextMenuItem(contextMenu);

            }
        }

        /// <summary>
        /// Adds a menu item that allows the end user to set the name of a frame.
        /// </summary>
        /// <param name="contextMenu">The context menu</param>
        private void AddFrameNameContextMenuItem(ContextMenu contextMenu)
        {
            // create a new menu item that allows the user to set the frame's name
            // add it to the context menu of the text control
            MenuItem mnuItmSetFrameName = new MenuItem()
            {
                Header = Core.Resources.CONTEXTMENU_FRAME_NAME,
                Icon = new Image() { Source = Resources["ImgObjectName_Small"] as BitmapImage },
                IsEnabled = m_textControl.CanEdit
            };

            // The item is disabled while the editor cannot be edited; clicks go to
            // SetFrameName_Click.
            mnuItmSetFrameName.Click += SetFrameName_Click;
            contextMenu.Items.Add(mnuItmSetFrameName);
        }
        #endregion

        #region ResourceAndButtonCreate methods and event handlers

        #region DataSource_Group methods and event handlers

        /// <summary>
        /// Adds the load sample database button to the database tab.
        /// </summary>
        /// <param name="tab">RibbonReportingTab</param>
        private void AddLoadSampleDbMenuButton(TXTextControl.WPF.RibbonReportingTab tab)
        {
            // create the load sample button and add it to the split button's drop down menu
            m_reportingTab_DataSource_LoadSample = (RibbonMenuItem)this.Resources["MnuItmLoadSampleDb"];
            // The icon is sized for m_DPI, like the other ribbon images.
            m_reportingTab_DataSource_LoadSample.ImageSource = Images.GetSmallIcon("DataSource_LoadSample", m_DPI);

            // The split button is found by the name of the RemoveDataSource ribbon item. If no
            // element of the tab carries that name, FindName gives null and the next line throws.
            RibbonSplitButton SplitBtn = (RibbonSplitButton)tab.FindName(TXTextControl.WPF.RibbonReportingTab.RibbonItem.RemoveDataSource.ToString());
            // Insert at index 3 places the item fourth: items A, B, C, D become A, B, C,
            // LoadSample, D. With fewer than three items already present, the index is out of
            // range.
            SplitBtn.Items.Insert(3, m_reportingTab_DataSource_LoadSample);
        }

       
        
        private void AddSelectFrameDataSourceMenuItem(ContextMenu contextMenu)
        {


        }



        #endregion

        /// <summary>
        /// Applies the component resources for specific icon size.
        /// </summary>
        private void ApplyResources()
        {

            // help => about
            m_helpPane_TXITEM_About.Apply(TXTextControl.WPF.ResourceProvider.FileMenuItem.TXITEM_About.ToString(), m_DPI, Core.RibbonExtensions.RibbonButtonResource.ToolTipTitle | Core.RibbonExtensions.RibbonButtonResource.ToolTipDescription | Core.RibbonExtensions.RibbonButtonResource.SmallImageSource);

            // main menu
            m_appMenu_TXITEM_New.Apply(TXTextControl.WPF.ResourceProvider.FileMenuItem.TXITEM_New.ToString(), m_DPI, Core.RibbonExtensions.RibbonMenuItemResource.All, RibbonImageSize.Large);
            // Main menu entries take every menu item resource and the large image size.
            m_appMenu_TXITEM_Open.Apply(TXTextControl.WPF.ResourceProvider.FileMenuItem.TXITEM_Open.ToString(), m_DPI, Core.RibbonExtensions.RibbonMenuItemResource.All, RibbonImageSize.Large);
            m_appMenu_TXITEM_Save.Apply(TXTextControl.WPF.ResourceProvider.FileMenuItem.TXITEM_Save.ToString(), m_DPI, Core.RibbonExtensions.RibbonMenuItemResource.All, RibbonImageSize.Large);
            m_appMenu_TXITEM_SaveAs.Apply(TXTextControl.WPF.ResourceProvider.FileMenuItem.TXITEM_SaveAs.ToString(), m_DPI, Core.RibbonExtensions.RibbonMenuItemResource.All, RibbonImageSize.Large);
            m_appMenu_TXITEM_Print.Apply(TXTextControl.WPF.ResourceProvider.FileMenuItem.TXITEM_Print.ToString(), m_DPI, Core.RibbonExtensions.RibbonMenuItemResource.All, RibbonImageSize.Large);

            // The print submenu's Print entry looks up the same TXITEM_Print key as the main Print
            // entry.
            m_appMenu_Print_TXITEM_Print.Apply(TXTextControl.WPF.ResourceProvider.FileMenuItem.TXITEM_Print.ToString(), m_DPI, Core.RibbonExtensions.RibbonMenuItemResource.All, RibbonImageSize.Large);
            m_appMenu_Print_TXITEM_Print_Quick.Apply(TXTextControl.WPF.ResourceProvider.FileMenuItem.TXITEM_Print_Quick.ToString(), m_DPI, Core.RibbonExtensions.RibbonMenuItemResource.All, RibbonImageSize.Large);




            m_appMenu_TXITEM_GrantUserAccess.Apply(TXTextControl.WPF.ResourceProvider.FileMenuItem.TXITEM_GrantUserAccess.ToString(), m_DPI, Core.RibbonExtensions.RibbonMenuItemResource.All, RibbonImageSize.Large);
            // The footer pane and quick access toolbar items are buttons, so they take
            // RibbonButtonResource flags rather than RibbonMenuItemResource flags.
            m_appMenu_FooterPane_TXITEM_Close.Apply(TXTextControl.WPF.ResourceProvider.FileMenuItem.TXITEM_Close.ToString(), m_DPI, Core.RibbonExtensions.RibbonButtonResource.All);
            m_appMenu_FooterPane_TXITEM_UserAdministration.Apply(TXTextControl.WPF.ResourceProvider.FileMenuItem.TXITEM_UserAdministration.ToString(), m_DPI, Core.RibbonExtensions.RibbonButtonResource.All);
            m_appMenu_FooterPane_TXITEM_Options.Apply(TXTextControl.WPF.ResourceProvider.FileMenuItem.TXITEM_Options.ToString(), m_DPI, Core.RibbonExtensions.RibbonButtonResource.All);
            m_quAccToolbar_TXITEM_Save.Apply(TXTextControl.WPF.ResourceProvider.FileMenuItem.TXITEM_Save.ToString(), m_DPI, Core.RibbonExtensions.RibbonButtonResource.All);
            m_quAccToolbar_TXITEM_Open.Apply(TXTextControl.WPF.ResourceProvider.FileMenuItem.TXITEM_Open.ToString(), m_DPI, Core.RibbonExtensions.RibbonButtonResource.All);
            m_quAccToolbar_TXITEM_New.Apply(TXTextControl.WPF.ResourceProvider.FileMenuItem.TXITEM_New.ToString(), m_DPI, Core.RibbonExtensions.RibbonButtonResource.All);
            // Undo and Redo get a narrower mask than All: tooltip title and description, key tip
            // and small image.
            m_quAccToolbar_TXITEM_Undo.Apply(TXTextControl.WPF.ResourceProvider.GeneralItem.TXITEM_Undo.ToString(), m_DPI, Core.RibbonExtensions.RibbonButtonResource.ToolTipTitle | Core.RibbonExtensions.RibbonButtonResource.ToolTipDescription | Core.RibbonExtensions.RibbonButtonResource.KeyTip | Core.RibbonExtensions.RibbonButtonResource.SmallImageSource);
            m_quAccToolbar_TXITEM_Redo.Apply(TXTextControl.WPF.ResourceProvider.GeneralItem.TXITEM_Redo.ToString(), m_DPI, Core.RibbonExtensions.RibbonButtonResource.ToolTipTitle | Core.RibbonExtensions.RibbonButtonResource.ToolTipDescription | Core.RibbonExtensions.RibbonButtonResource.KeyTip | Core.RibbonExtensions.RibbonButtonResource.SmallImageSource);
            m_quAccToolbar_TXITEM_Print.Apply(TXTextControl.WPF.ResourceProvider.FileMenuItem.TXITEM_Print.ToString(), m_DPI, Core.RibbonExtensions.RibbonButtonResource.All);

            // The preview tab resources are applied last, with the same m_DPI.
            ApplyResourcesToPreviewTab();

        }

        /// <summary>
        /// Applies the resources to the preview tab buttons
        /// </summary>
        private void ApplyResourcesToPreviewTab()
        {
            // Both the small and the large image of the preview group are the small Close icon.
            m_grpPreview.SmallImageSource = TXTextControl.WPF.ResourceProvider.GetSmallIcon(TXTextControl.WPF.ResourceProvider.FileMenuItem.TXITEM_Close.ToString(), m_DPI);
            m_grpPreview.LargeImageSource = TXTextControl.WPF.ResourceProvider.GetSmallIcon(TXTextControl.WPF.ResourceProvider.FileMenuItem.TXITEM_Close.ToString(), m_DPI);
            // The Close Preview button takes only its large image and its label.
            m_previewTab_PreviewGrp_TXITEM_ClosePreview.Apply(TXTextControl.WPF.ResourceProvider.FileMenuItem.TXITEM_Close.ToString(), m_DPI, Core.RibbonExtensions.RibbonButtonResource.LargeImageSource | Core.RibbonExtensions.RibbonButtonResource.Label);

            // The navigation group shows the small Last Record icon at both sizes.
            m_grpNavigate.SmallImageSource = TXTextControl.WPF.ResourceProvider.GetSmallIcon(TXTextControl.WPF.ResourceProvider.GeneralItem.TXITEM_LastRecord.ToString(), m_DPI);
            m_grpNavigate.LargeImageSource = TXTextControl.WPF.ResourceProvider.GetSmallIcon(TXTextControl.WPF.ResourceProvider.GeneralItem.TXITEM_LastRecord.ToString(), m_DPI);
            // One mask, shared by all four record navigation buttons, so each gets the same set of
            // resources.
            Core.RibbonExtensions.RibbonButtonResource x = Core.RibbonExtensions.RibbonButtonResource.LargeImageSource | Core.RibbonExtensions.RibbonButtonResource.ToolTipTitle | Core.RibbonExtensions.RibbonButtonResource.ToolTipDescription | Core.RibbonExtensions.RibbonButtonResource.KeyTip | Core.RibbonExtensions.RibbonButtonResource.SmallImageSource;
            m_previewTab_NavigateGrp_TXITEM_FirstRecord.Apply(TXTextControl.WPF.ResourceProvider.GeneralItem.TXITEM_FirstRecord.ToString(), m_DPI, x);
            m_previewTab_NavigateGrp_TXITEM_PreviousRecord.Apply(TXTextControl.WPF.ResourceProvider.GeneralItem.TXITEM_PreviousRecord.ToString(), m_DPI, x);
            m_previewTab_NavigateGrp_TXITEM_NextRecord.Apply(TXTextControl.WPF.ResourceProvider.GeneralItem.TXITEM_NextRecord.ToString(), m_DPI, x);
            m_previewTab_NavigateGrp_TXITEM_LastRecord.Apply(TXTextControl.WPF.ResourceProvider.GeneralItem.TXITEM_LastRecord.ToString(), m_DPI, x);

        }

        #endregion

        #region SaveOperation methods

        public void CanPrint(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Reports false while the editor does not exist yet, so the print command stays
            // disabled instead of failing on a null m_textControl.
            e.CanExecute = m_textControl != null && m_textControl.CanPrint;
        }

        /// <summary>Prints the document in the editor: through the print dialog, or at once for the quick print.</summary>
        private void PrintHandler(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // The second argument is true unless the command parameter is exactly the string
            // quick. String.Equals compares case-sensitively, so Quick or a null parameter still
            // give true, and only quick gives false. DocumentTitle is passed as the document name.
            m_textControl.Print(m_fileHandler.DocumentTitle, !"quick".Equals(e.Parameter));
        }
        #endregion
    }
}
