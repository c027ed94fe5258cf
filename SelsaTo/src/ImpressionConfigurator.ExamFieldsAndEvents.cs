/*
 * Builds document templates in a TX Text Control editor: it fills the spFields panel with
 * clickable field entries, wires menu items that insert exam images or remark fields, and handles
 * the editor's own events. Field entries come from the data provider (caption families and the
 * current practitioner's agency interrogatory headers). The object behind each entry is kept in
 * its Tag so the click handlers can turn it into an MSWord MERGEFIELD at the editor's input
 * position. The editor events show or hide the frame and table contextual ribbon groups, route
 * dropped files and set the m_fileHandler dirty flag. The preview navigation helpers share
 * m_iPreviewIndex and m_nPreviewCount to decide which record buttons are enabled and what their
 * tooltips say.
 */
using P7DataCenter;
using P7DataCenter.CustomClasses;
using PodosatControls;
using PodosatControls.SecondaryControls.Impressions;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using TXTextControl;
using TXTextControl.WPF;

namespace SelsaTo
{
    /// <summary>
    /// Interaction logic for ImpressionConfigurator.xaml
    /// </summary>
    public partial class ImpressionConfigurator
    {
        #region Exposed Events
        // expose the TextControl.Loaded event
        internal event RoutedEventHandler TextControlLoaded
        {
            // The accessors forward straight to m_textControl.Loaded, so handlers are attached to
            // the editor control itself. m_textControl must therefore already exist whenever a
            // handler is added or removed.
            add { m_textControl.Loaded += value; }
            remove { m_textControl.Loaded -= value; }
        }
        #endregion

        #region Methods
        /**
         * sets the colors of the status bar
         */
        private void SetStatusBarColor(Color col)
        {
            // All background layers, the frame and the light separator take the same color, so the
            // bar reads as one flat block. The text and dark separator are set to white below so
            // they stay visible on it.
            this.m_statusBar.DisplayColors.BackColorBottom = col;
            this.m_statusBar.DisplayColors.BackColorMiddle = col;
            this.m_statusBar.DisplayColors.BackColorTop = col;
            this.m_statusBar.DisplayColors.FrameColor = col;
            this.m_statusBar.DisplayColors.SeparatorColorLight = col;

            this.m_statusBar.DisplayColors.ForeColor = Colors.White;
            this.m_statusBar.DisplayColors.SeparatorColorDark = Colors.White;
        }

        /// <summary>
        /// Order of insertion decides the panel layout. The OtherDynamicFields captions go in at
        /// index 0, then the interrogatory entries and the Patient, Practitioner, Sender and
        /// Prescriptor sections are appended in that order, each section after its own header.
        /// </summary>
        private void LoadDynamicFields()
        {
            // One try covers every section, so a provider failure stops the rest of the list.
            // Entries already added before the failure stay in spFields, and the error is logged
            // under "LoadDynamicFieldsImpressions".
            try
            {
                foreach (CaptionVM item in PodosatDataProvider.GetCaptionsByFamily(Tools.CurrentLanguage, "OtherDynamicFields"))
                {
                    ImpressionFieldPresenter ifp = new ImpressionFieldPresenter();
                    // The display text is fetched again by family and code rather than read from
                    // item. The CaptionVM itself is stored in Tag because IfpCaption_Click
                    // rebuilds the merge field from its Family and Code.
                    ifp.Display = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, item.Family, item.Code);
                    ifp.Tag = item;
                    ifp.Click += IfpCaption_Click;
                    // Inserting each caption at index 0 reverses the query order and places these
                    // entries above anything spFields already holds. For example, captions A, B, C
                    // appear as C, B, A at the top.
                    spFields.Children.Insert(0, ifp);
                }

                // tbInterrogatorySection is an existing element that gets its caption here. Its
                // font settings are also the template that GetSectionTextBlock copies for the
                // sections created below.
                tbInterrogatorySection.Text = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "entity", "Interrogatory");

                // Interrogatory headers are loaded for the current practitioner's agency. The
                // InterrogatoryHeader goes into Tag because IfpInterrogatory_Click reads Inhe_Text
                // and Inhe_ID from it.
                foreach (InterrogatoryHeader item in PodosatDataProvider.GetInterrogatoryFields(Tools.CurrentPrat.Prac_AgencyID))
                {
                    ImpressionFieldPresenter ifp = new ImpressionFieldPresenter();
                    ifp.Display = item.Inhe_Text;
                    ifp.Tag = item;
                    ifp.Click += IfpInterrogatory_Click;
                    spFields.Children.Add(ifp);
                }

                // Section headers after the interrogatory one are created at runtime and use the
                // upper-cased entity caption. They are added before their entries so each heading
                // sits directly above its group.
                TextBlock tbPatientSection = GetSectionTextBlock();
                tbPatientSection.Text = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "entity", "Patient").ToUpper();
                spFields.Children.Add(tbPatientSection);
                foreach (CaptionVM item in PodosatDataProvider.GetCaptionsByFamily(Tools.CurrentLanguage, "DC_Patient"))
                {
                    ImpressionFieldPresenter ifp = new ImpressionFieldPresenter();
                    ifp.Display = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, item.Family, item.Code);
                    ifp.Tag = item;
                    ifp.Click += IfpCaption_Click;
                    spFields.Children.Add(ifp);
                }

                TextBlock tbPractitionertSection = GetSectionTextBlock();
                tbPractitionertSection.Text = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "entity", "Practitioner").ToUpper();
                spFields.Children.Add(tbPractitionertSection);
                // The Practitioner heading is followed by the DC_Practitioner1 family, and the
                // Sender heading below uses DC_Practitioner2.
                foreach (CaptionVM item in PodosatDataProvider.GetCaptionsByFamily(Tools.CurrentLanguage, "DC_Practitioner1"))
                {
                    ImpressionFieldPresenter ifp = new ImpressionFieldPresenter();
                    ifp.Display = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, item.Family, item.Code);
                    ifp.Tag = item;
                    ifp.Click += IfpCaption_Click;
                    spFields.Children.Add(ifp);
                }

                TextBlock tbSenderSection = GetSectionTextBlock();
                tbSenderSection.Text = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "entity", "Sender").ToUpper();
                spFields.Children.Add(tbSenderSection);
                foreach (CaptionVM item in PodosatDataProvider.GetCaptionsByFamily(Tools.CurrentLanguage, "DC_Practitioner2"))
                {
                    ImpressionFieldPresenter ifp = new ImpressionFieldPresenter();
                    ifp.Display = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, item.Family, item.Code);
                    ifp.Tag = item;
                    ifp.Click += IfpCaption_Click;
                    spFields.Children.Add(ifp);
                }

                TextBlock tbPrescriptorSection = GetSectionTextBlock();
                tbPrescriptorSection.Text = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "entity", "Prescriptor").ToUpper();
                spFields.Children.Add(tbPrescriptorSection);
                foreach (CaptionVM item in PodosatDataProvider.GetCaptionsByFamily(Tools.CurrentLanguage, "DC_Prescriptor1"))
                {
                    ImpressionFieldPresenter ifp = new ImpressionFieldPresenter();
                    ifp.Display = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, item.Family, item.Code);
                    ifp.Tag = item;
                    ifp.Click += IfpCaption_Click;
                    spFields.Children.Add(ifp);
                }
            }
            catch (Exception ex)
            {
                PodosatLogManager.LogManager.ParseError(ex, "LoadDynamicFieldsImpressions", false);
            }
        }

        /// <summary>
        /// Focusing the editor first makes the new field land at its current input position. The
        /// field shows the caption in brackets, for example "[Name]", and carries the caption code
        /// as its only parameter.
        /// </summary>
        private void IfpCaption_Click(object sender)
        {
            try
            {
                m_textControl.Focus();

                // If the sender is not an ImpressionFieldPresenter or its Tag is not a CaptionVM,
                // the as-casts give null. The member access that follows then throws, and the
                // exception is caught and logged as "AddCaptionBookmark".
                CaptionVM caption = ((sender as ImpressionFieldPresenter).Tag as CaptionVM);

                ApplicationField af = new ApplicationField(ApplicationFieldFormat.MSWord, @"MERGEFIELD", "[" + PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, caption.Family, caption.Code) + "]", new string[] { caption.Code });
                // IfpInterrogatory_Click and AddBookMark apply the same three settings and the
                // name "NM", so every field inserted from this class is configured alike.
                af.DoubledInputPosition = true;
                af.Deleteable = true;
                af.Name = "NM";
                m_textControl.ApplicationFields.Add(af);
            }
            catch (Exception ex)
            {
                PodosatLogManager.LogManager.ParseError(ex, "AddCaptionBookmark", false);
            }
        }

        /// <summary>
        /// Copies font family, weight, size, foreground and margin from tbInterrogatorySection so
        /// runtime headers match the one in the markup. The values are read once at creation, so
        /// later changes to tbInterrogatorySection are not followed.
        /// </summary>
        private TextBlock GetSectionTextBlock()
        {
            return new TextBlock
            {
                FontFamily = tbInterrogatorySection.FontFamily,
                FontWeight = tbInterrogatorySection.FontWeight,
                FontSize = tbInterrogatorySection.FontSize,
                Foreground = tbInterrogatorySection.Foreground,
                Margin = tbInterrogatorySection.Margin
            };
        }

        /// <summary>
        /// Unlike caption fields, the displayed text comes straight from the header with no caption
        /// lookup. The parameter is "INTER_" plus the header ID, for example ID 12 gives
        /// "INTER_12".
        /// </summary>
        private void IfpInterrogatory_Click(object sender)
        {
            try
            {
                m_textControl.Focus();

                // A sender or Tag of another type yields null here, and the resulting exception is
                // logged as "AddInterrogatoryBookmark".
                InterrogatoryHeader header = ((sender as ImpressionFieldPresenter).Tag as InterrogatoryHeader);

                ApplicationField af = new ApplicationField(ApplicationFieldFormat.MSWord, @"MERGEFIELD", "[" + header.Inhe_Text + "]", new string[] { "INTER_" + header.Inhe_ID });
                af.DoubledInputPosition = true;
                af.Deleteable = true;
                af.Name = "NM";
                m_textControl.ApplicationFields.Add(af);
            }
            catch (Exception ex)
            {
                PodosatLogManager.LogManager.ParseError(ex, "AddInterrogatoryBookmark", false);
            }
        }

        /// <summary>
        /// The dialog opens in the templates root and offers only .docx files. The filter is built
        /// as "caption|*.docx", the description-then-pattern form the dialog expects.
        /// </summary>
        private void miSaveTemplate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
                sfd.InitialDirectory = Tools.WordTemplatesRoot;
                sfd.Filter = PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, "MsWord", "captions") + "|*.docx";
                // ShowDialog returns a nullable bool, so comparing with true treats both cancel
                // (false) and null as no save. The document is written in Office Open XML format.
                if (sfd.ShowDialog() == true)
                {
                    m_textControl.Save(sfd.FileName, StreamType.OpenXMLFormat);
                }
            }
            catch (Exception ex)
            {
                PodosatLogManager.LogManager.ParseError(ex, "SaveTemplate", false);
            }
        }

        private void miOpenTemplate_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// The caption for the code is looked up in the "BookMark" family, while the code itself
        /// becomes the field parameter. For example "EX_DOS_Remarques" gives a field whose
        /// parameter is EX_DOS_Remarques, shown as the bracketed caption.
        /// </summary>
        private void AddBookMark(string bookMarkCode)
        {
            try
            {
                m_textControl.Focus();

                ApplicationField af = new ApplicationField(ApplicationFieldFormat.MSWord, @"MERGEFIELD", "[" + PodosatDataProvider.GetCaptionByCodeAndFamily(Tools.CurrentLanguage, bookMarkCode, "BookMark") + "]", new string[] { bookMarkCode });
                af.DoubledInputPosition = true;
                af.Deleteable = true;
                af.Name = "NM";
                m_textControl.ApplicationFields.Add(af);
            }
            catch (Exception ex)
            {
                // Errors here are logged under the same "AddCaptionBookmark" tag as
                // IfpCaption_Click, so the log does not tell the two apart.
                PodosatLogManager.LogManager.ParseError(ex, "AddCaptionBookmark", false);
            }
        }

        private void miEquipmentsImage_Click(object sender, RoutedEventArgs e)
        {
            // Each exam image item inserts a fixed file below Tools.WordTemplatesRoot through
            // InsertImg, with ImageSaveMode.SaveAsData. The relative path is appended by plain
            // concatenation, so the root has to end with a path separator.
            InsertImg(Tools.WordTemplatesRoot + @"images\ExamImages\EX_APPAREILLAGE\Appareillage.jpg", ImageSaveMode.SaveAsData, 50, 50, 0, 0);
        }
        private void miEquipmentPhoto_Click(object sender, RoutedEventArgs e)
        {
            InsertImg(Tools.WordTemplatesRoot + @"images\ExamImages\EX_APPAREILLAGE\Design.jpg", ImageSaveMode.SaveAsData, 0, 0, 0, 0);
        }
        /// <summary>
        /// Remark items insert a merge field instead of an image. The code always follows the
        /// pattern "&lt;exam folder&gt;_Remarques", for example EX_APPAREILLAGE_Remarques.
        /// </summary>
        private void miEquipmentRemark_Click(object sender, RoutedEventArgs e)
        {
            AddBookMark("EX_APPAREILLAGE_Remarques");
        }

        private void miShoe_Click(object sender, RoutedEventArgs e)
        {
            InsertImg(Tools.WordTemplatesRoot + @"images\ExamImages\EX_CHAUSSURE\Chaussure.jpg", ImageSaveMode.SaveAsData, 50, 50, 0, 0);
        }
        private void miShoePart1_Click(object sender, RoutedEventArgs e)
        {
            InsertImg(Tools.WordTemplatesRoot + @"images\ExamImages\EX_CHAUSSURE\Chaussure_Partie1.jpg", ImageSaveMode.SaveAsData, 80, 80, 0, 0);
        }
        private void miShoePart2_Click(object sender, RoutedEventArgs e)
        {
            InsertImg(Tools.WordTemplatesRoot + @"images\ExamImages\EX_CHAUSSURE\Chaussure_Partie2.jpg", ImageSaveMode.SaveAsData, 80, 80, 0, 0);
        }
        private void miShoePart3_Click(object sender, RoutedEventArgs e)
        {
            InsertImg(Tools.WordTemplatesRoot + @"images\ExamImages\EX_CHAUSSURE\Chaussure_Partie3.jpg", ImageSaveMode.SaveAsData, 80, 80, 0, 0);
        }
        private void miShoePhoto_Click(object sender, RoutedEventArgs e)
        {
            InsertImg(Tools.WordTemplatesRoot + @"images\ExamImages\EX_CHAUSSURE\Design.jpg", ImageSaveMode.SaveAsData, 80, 80, 0, 0);
        }
        private void miShoeRemark_Click(object sender, RoutedEventArgs e)
        {
            AddBookMark("EX_CHAUSSURE_Remarques");
        }

        private void miFront_Click(object sender, RoutedEventArgs e)
        {
            InsertImg(Tools.WordTemplatesRoot + @"images\ExamImages\EX_FACE\Face.jpg", ImageSaveMode.SaveAsData, 50, 50, 0, 0);
        }
        private void miFrontPhoto_Click(object sender, RoutedEventArgs e)
        {
            InsertImg(Tools.WordTemplatesRoot + @"images\ExamImages\EX_FACE\Design.jpg", ImageSaveMode.SaveAsData, 80, 80, 0, 0);
        }
        private void miFrontRemark_Click(object sender, RoutedEventArgs e)
        {
            AddBookMark("EX_FACE_Remarques");
        }

        private void miBack_Click(object sender, RoutedEventArgs e)
        {
            InsertImg(Tools.WordTemplatesRoot + @"images\ExamImages\EX_DOS\Dos.jpg", ImageSaveMode.SaveAsData, 50, 50, 0, 0);
        }

        private void miBackPhoto_Click(object sender, RoutedEventArgs e)
        {
            InsertImg(Tools.WordTemplatesRoot + @"images\ExamImages\EX_DOS\Design.jpg", ImageSaveMode.SaveAsData, 80, 80, 0, 0);
        }
        private void miBackRemark_Click(object sender, RoutedEventArgs e)
        {
            AddBookMark("EX_DOS_Remarques");
        }


        private void miPlumbLine_Click(object sender, RoutedEventArgs e)
        {
            InsertImg(Tools.WordTemplatesRoot + @"images\ExamImages\EX_FILAPLOMB\FilaPlomb.jpg", ImageSaveMode.SaveAsData, 50, 50, 0, 0);
        }
        private void miPlumbLinePart1_Click(object sender, RoutedEventArgs e)
        {
            InsertImg(Tools.WordTemplatesRoot + @"images\ExamImages\EX_FILAPLOMB\FilaPlombPartie1.jpg", ImageSaveMode.SaveAsData, 80, 80, 0, 0);
        }
        private void miPlumbLinePart2_Click(object sender, RoutedEventArgs e)
        {
            InsertImg(Tools.WordTemplatesRoot + @"images\ExamImages\EX_FILAPLOMB\FilaPlombPartie2.jpg", ImageSaveMode.SaveAsData, 80, 80, 0, 0);
        }
        private void miPlumbLinePhoto_Click(object sender, RoutedEventArgs e)
        {
            InsertImg(Tools.WordTemplatesRoot + @"images\ExamImages\EX_FILAPLOMB\Design.jpg", ImageSaveMode.SaveAsData, 80, 80, 0, 0);
        }
        private void miPlumbLineRemark_Click(object sender, RoutedEventArgs e)
        {
            AddBookMark("EX_FILAPLOMB_Remarques");
        }

        private void miWalking_Click(object sender, RoutedEventArgs e)
        {
            InsertImg(Tools.WordTemplatesRoot + @"images\ExamImages\EX_MARCHE\Marche.jpg", ImageSaveMode.SaveAsData, 50, 50, 0, 0);
        }
        private void miWalkingPhoto_Click(object sender, RoutedEventArgs e)
        {
            InsertImg(Tools.WordTemplatesRoot + @"images\ExamImages\EX_MARCHE\Design.jpg", ImageSaveMode.SaveAsData, 80, 80, 0, 0);
        }
        private void miWalkingRemark_Click(object sender, RoutedEventArgs e)
        {
            AddBookMark("EX_MARCHE_Remarques");
        }

        private void miPedi_Click(object sender, RoutedEventArgs e)
        {
            InsertImg(Tools.WordTemplatesRoot + @"images\ExamImages\EX_PEDICURIE\Pedicurie.jpg", ImageSaveMode.SaveAsData, 50, 50, 0, 0);
        }
        private void mePediPhoto_Click(object sender, RoutedEventArgs e)
        {
            InsertImg(Tools.WordTemplatesRoot + @"images\ExamImages\EX_PEDICURIE\Design.jpg", ImageSaveMode.SaveAsData, 80, 80, 0, 0);
        }
        private void miPediRemark_Click(object sender, RoutedEventArgs e)
        {
            AddBookMark("EX_PEDICURIE_Remarques");
        }

        private void miPodo_Click(object sender, RoutedEventArgs e)
        {
            InsertImg(Tools.WordTemplatesRoot + @"images\ExamImages\EX_PODOSCOPIQUE\Pedicurie.jpg", ImageSaveMode.SaveAsData, 50, 50, 0, 0);
        }
        private void miPodoPhoto_Click(object sender, RoutedEventArgs e)
        {
            InsertImg(Tools.WordTemplatesRoot + @"images\ExamImages\EX_PODOSCOPIQUE\Design.jpg", ImageSaveMode.SaveAsData, 80, 80, 0, 0);
        }
        private void miPodoRemark_Click(object sender, RoutedEventArgs e)
        {
            AddBookMark("EX_PODOSCOPIQUE_Remarques");
        }

        private void miVisio_Click(object sender, RoutedEventArgs e)
        {
            // The Visio and Podocam items use files from their own folders under images rather
            // than ExamImages. They pass zero for all four numeric arguments, like the equipment
            // photo.
            InsertImg(Tools.WordTemplatesRoot + @"images\Visio\P4ImgX_99_99_9999.jpg", ImageSaveMode.SaveAsData, 0, 0, 0, 0);
        }
        private void miPodocam_Click(object sender, RoutedEventArgs e)
        {
            InsertImg(Tools.WordTemplatesRoot + @"images\Podocam\ExamenPodocam.jpg", ImageSaveMode.SaveAsData, 0, 0, 0, 0);
        }


        /// <summary>
        /// Every Eclipse item reads from the images\Eclipse folder and passes the same 70, 70, 0, 0
        /// arguments. Only the file name differs between these handlers.
        /// </summary>
        private void miEclipsDetail_Click(object sender, RoutedEventArgs e)
        {
            InsertImg(Tools.WordTemplatesRoot + @"images\Eclipse\img_11_.jpg", ImageSaveMode.SaveAsData, 70, 70, 0, 0);
        }
        private void miEclips3D_Click(object sender, RoutedEventArgs e)
        {
            InsertImg(Tools.WordTemplatesRoot + @"images\Eclipse\Img_12_.jpg", ImageSaveMode.SaveAsData, 70, 70, 0, 0);
        }
        private void miLeftFootDetail_Click(object sender, RoutedEventArgs e)
        {
            InsertImg(Tools.WordTemplatesRoot + @"images\Eclipse\img_211.jpg", ImageSaveMode.SaveAsData, 70, 70, 0, 0);
        }
        private void miRightFootDetail_Click(object sender, RoutedEventArgs e)
        {
            InsertImg(Tools.WordTemplatesRoot + @"images\Eclipse\img_212.jpg", ImageSaveMode.SaveAsData, 70, 70, 0, 0);
        }
        private void miFeetPrint3DLeft_Click(object sender, RoutedEventArgs e)
        {
            InsertImg(Tools.WordTemplatesRoot + @"images\Eclipse\Img_221_.jpg", ImageSaveMode.SaveAsData, 70, 70, 0, 0);
        }
        private void miFeetPrint3DRight_Click(object sender, RoutedEventArgs e)
        {
            InsertImg(Tools.WordTemplatesRoot + @"images\Eclipse\Img_222_.jpg", ImageSaveMode.SaveAsData, 70, 70, 0, 0);
        }
        private void miLeftFootGraph_Click(object sender, RoutedEventArgs e)
        {
            InsertImg(Tools.WordTemplatesRoot + @"images\Eclipse\Img_231_.jpg", ImageSaveMode.SaveAsData, 70, 70, 0, 0);
        }
        private void miRightFootGraph_Click(object sender, RoutedEventArgs e)
        {
            InsertImg(Tools.WordTemplatesRoot + @"images\Eclipse\Img_232_.jpg", ImageSaveMode.SaveAsData, 70, 70, 0, 0);
        }
        private void miCineLeft_Click(object sender, RoutedEventArgs e)
        {
            InsertImg(Tools.WordTemplatesRoot + @"images\Eclipse\img_241_.jpg", ImageSaveMode.SaveAsData, 70, 70, 0, 0);
        }
        private void miCineRight_Click(object sender, RoutedEventArgs e)
        {
            InsertImg(Tools.WordTemplatesRoot + @"images\Eclipse\img_242_.jpg", ImageSaveMode.SaveAsData, 70, 70, 0, 0);
        }
        private void miPosturoDetail_Click(object sender, RoutedEventArgs e)
        {
            InsertImg(Tools.WordTemplatesRoot + @"images\Eclipse\img_31_.jpg", ImageSaveMode.SaveAsData, 70, 70, 0, 0);
        }
        private void miPosturo3D_Click(object sender, RoutedEventArgs e)
        {
            InsertImg(Tools.WordTemplatesRoot + @"images\Eclipse\img_32_.jpg", ImageSaveMode.SaveAsData, 70, 70, 0, 0);
        }
        #endregion

        /**
         * shows the merge wait dialog
         */
        private void ShowMergeWaitDialog()
        {
            // make sure an old copy of the dialog is closed
            if (m_dlgMergeWait != null)
            {
                // Closing an older dialog is wrapped in an empty catch, so a failure there cannot
                // stop a new dialog from being shown. The field is cleared in either case.
                try { m_dlgMergeWait.CloseDialog(); }
                catch { }
                m_dlgMergeWait = null;
            }

            // show the merge wait dialog
            m_dlgMergeWait = new SelsaTo.Dialogs.MergeWaitDialog();
            // The new dialog is owned by Tools.ParentWindow. The reference is kept in
            // m_dlgMergeWait so a later call can close it first.
            m_dlgMergeWait.Owner = Tools.ParentWindow;
            m_dlgMergeWait.ShowDialog();
        }

        /// <summary>
        /// Works out the zero-based record the button leads to and shows it one-based. With
        /// m_iPreviewIndex 3 and m_nPreviewCount 10: First gives 0 and shows "1", Previous gives 2
        /// and shows "3", Next gives 4 and shows "5", Last gives 9 and shows "10". Any other button
        /// keeps 0 and shows "1". Nothing is clamped here; UpdateNavigateButtons disables the
        /// buttons that would go out of range.
        /// </summary>
        private void SetToolTipDescription(System.Windows.Controls.Ribbon.RibbonButton navigateButton)
        {
            // initialize variable
            int iPage = 0;

            // determine selected button
            if (navigateButton == m_previewTab_NavigateGrp_TXITEM_FirstRecord)
                iPage = 0;
            else if (navigateButton == m_previewTab_NavigateGrp_TXITEM_PreviousRecord)
                iPage = m_iPreviewIndex - 1;
            else if (navigateButton == m_previewTab_NavigateGrp_TXITEM_NextRecord)
                iPage = m_iPreviewIndex + 1;
            else if (navigateButton == m_previewTab_NavigateGrp_TXITEM_LastRecord)
                iPage = m_nPreviewCount - 1;

            // sets the tooltip description
            navigateButton.ToolTipDescription = String.Format(
                Core.Resources.GO_TO_RECORD_TOOLTIP, (iPage + 1)
            );
        }

        /**
         * updates the window title
         */
        private void SetWindowTitle(string documentTitle, bool isDocumentDirty = false)
        {
        }

        #region Control Event Handlers

        /**
         * called when the TextControl changed
         */
        private void TextControl_Changed(object sender, EventArgs e)
        {
            // Any edit marks the document as modified. TextControl_Loaded resets the flag to false
            // once its setup is done.
            m_fileHandler.IsDocumentDirty = true;
        }

        /**
         * called when a document link is clicked
         */
        private void TextControl_DocumentLinkClicked(object sender, TXTextControl.DocumentLinkEventArgs e)
        {
            // check for a document target
            if (e.DocumentLink.DocumentTarget == null)
                return;

            // navigate to the document target
            e.DocumentLink.DocumentTarget.ScrollTo();
        }

        /**
         * called when a drag operation enters the TextControl
         */
        private void TextControl_DragEnter(object sender, DragEventArgs e)
        {
            // The handler state is reset before each new drag so a previous drag's result does not
            // carry over. GetData returns null when the data is not a file drop, and that null is
            // passed on as is.
            m_dragDropHandler.Reset();
            m_dragDropHandler.CheckDraggedFiles((string[])e.Data.GetData(DataFormats.FileDrop));
        }

        /**
         * called when the document is being dragged over the TextControl
         */
        private void TextControl_DragOver(object sender, DragEventArgs e)
        {
            // check for valid file drop 
            if (m_dragDropHandler.CanDrop == true)
                e.Effects = m_dragDropHandler.GetDragDropEffect(e.AllowedEffects);
        }

        /**
         * called when a drawing is activated
         */
        private void TextControl_DrawingActivated(object sender, TXTextControl.DataVisualization.DrawingEventArgs e)
        {
            // One contextual group serves both frames and drawings, so activating either shows it.
            m_ctgFrameTools.Visibility = System.Windows.Visibility.Visible;
        }

        /**
         * called when a drawing is deactivated
         */
        private void TextControl_DrawingDeactivated(object sender, TXTextControl.DataVisualization.DrawingEventArgs e)
        {
            // The group is hidden only when no frame is selected and no drawing is active.
            // Otherwise deactivating a drawing would hide tools still needed for a selected frame.
            // TextControl_FrameDeselected makes the same check.
            if (m_textControl.Frames.GetItem() == null &&
                m_textControl.Drawings.GetActivatedItem() == null)
                m_ctgFrameTools.Visibility = System.Windows.Visibility.Collapsed;
        }

        /**
         * called when a file has been dropped in the text control
         */
        private void TextControl_Drop(object sender, DragEventArgs e)
        {
            // check for valid drop type
            if (m_dragDropHandler.CanDrop == false)
                return;

            // check for file drop type
            switch (m_dragDropHandler.FileType)
            {
                // Only document and image drops are handled. Any other file type passes through
                // the switch with no action, even when CanDrop is true.
                case SelsaTo.Core.FileDragDropHandler.DraggedFileType.Document:
                    OpenDroppedDocument();
                    break;
                case SelsaTo.Core.FileDragDropHandler.DraggedFileType.Image:
                    InsertDroppedImage(e);
                    break;
            }
        }

        /**
         * called when a frame is deselected
         */
        private void TextControl_FrameDeselected(object sender, FrameEventArgs e)
        {
            // Mirrors TextControl_DrawingDeactivated: the group stays visible while a drawing is
            // still active.
            if (m_textControl.Frames.GetItem() == null &&
               m_textControl.Drawings.GetActivatedItem() == null)
                m_ctgFrameTools.Visibility = System.Windows.Visibility.Collapsed;
        }

        /**
         * called when a frame is selected
         */
        private void TextControl_FrameSelected(object sender, FrameEventArgs e)
        {
            m_ctgFrameTools.Visibility = System.Windows.Visibility.Visible;
        }

        /**
         * called when a hypertext link is clicked
         */
        private void TextControl_HypertextLinkClicked(object sender, TXTextControl.HypertextLinkEventArgs e)
        {
            // The link target is handed to OpenHyperlink unchanged.
            OpenHyperlink(e.HypertextLink.Target);
        }

        /**
         * called when the input position is changed or text is changed inside a table
         */
        private void TextControl_InputPositionChanged(object sender, EventArgs e)
        {
            // enables/disables the table tools contextual tab group
            m_ctgTableTools.Visibility = (m_textControl.Tables.GetItem() != null &&
                m_previewTab.Visibility == Visibility.Collapsed) ?
                System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        /**
         * called when a key is pressed; toggles the insertion mode on the insert key
         */
        private void TextControl_KeyDown(object sender, KeyEventArgs e)
        {
            // Only a plain Insert key toggles the mode. With any modifier held, such as
            // Shift+Insert, the key is left to the editor's normal handling.
            if (e.Key != Key.Insert)
                return;
            if (Keyboard.Modifiers != ModifierKeys.None)
                return;

            ToggleInsertionMode();
        }

        /**
         * called when the TextControl is loaded
         */
        private void TextControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Any exception during startup setup, including opening a file from the command line,
            // is swallowed. The editor then stays loaded with whatever was set before the failure.
            try
            {
                // focus the TextControl
                m_textControl.Focus();

                // set display colors
                this.m_textControl.DisplayColors.DarkShadowColor = this.m_textControl.DisplayColors.DesktopColor;
                // Both shadow colors are set to the desktop color, so page shadows are drawn in
                // the same color as the background around the page.
                this.m_textControl.DisplayColors.LightShadowColor = this.m_textControl.DisplayColors.DesktopColor;

                // reset the modified flag
                m_fileHandler.IsDocumentDirty = false;

                // get startup arguments
                string[] args = Environment.GetCommandLineArgs();
                // GetCommandLineArgs puts the program path at index 0, so a file given on the
                // command line is at index 1. It is opened after the dirty flag is reset, and any
                // further arguments are ignored.
                if (args.Length > 1)
                    m_fileHandler.Open(args[1], false, true);
            }
            catch (Exception)
            {
            }
        }

        /**
        * called when a context menu is about to be opened
        */
        private void TextControl_TextContextMenuOpening(object sender, TextContextMenuEventArgs e)
        {
            // check for a touched frame
            if ((e.ContextMenuLocation & TextContextMenuLocation.TouchedFrame) != 0)
                AddFrameContextMenuItems(e.TextContextMenu);

            // Location is a flag set, so a touched frame that is also a form field gets both sets
            // of menu items.
            if ((e.ContextMenuLocation & TextContextMenuLocation.FormField) != 0)
                AddFieldContextMenuItems(e.TextContextMenu);
        }

        /// <summary>
        /// Used as a CanExecute handler: the bound command is enabled whenever m_textControl
        /// exists.
        /// </summary>
        public void TextControlExists(object sender, CanExecuteRoutedEventArgs e)
        {
            // Passer canExecute de CommandBinding à true si textControl n'est pas null.
            e.CanExecute = (m_textControl != null);
        }


        #endregion

        #region Shortcut Command Event Handlers
        /**
         * toggles the insertion mode
         */
        private void ToggleInsertionMode()
        {
            // Overtype switches to Insert; any other mode switches to Overtype.
            m_textControl.InsertionMode =
                (m_textControl.InsertionMode == InsertionMode.Overtype) ?
                InsertionMode.Insert : InsertionMode.Overtype;
        }

        /**
         * handles the Undo shortcut command
         */
        private void UndoHandler(object sender, ExecutedRoutedEventArgs e)
        {
            m_textControl.Undo();
        }

        #endregion

        #region Private Methods

        /**
        * updates the enable state of the preview navigate buttons
        */
        private void UpdateNavigateButtons()
        {
            // disable the tables tools
            m_ctgTableTools.Visibility = System.Windows.Visibility.Collapsed;

            // updates the enable state of the navigate buttons
            m_previewTab_NavigateGrp_TXITEM_FirstRecord.IsEnabled = (m_iPreviewIndex > 0);
            // For index 0 the First and Previous buttons are disabled; for index m_nPreviewCount -
            // 1 Next and Last are. With 5 records and index 4, only First and Previous stay
            // enabled. With a count of 0 or 1, all four are disabled at index 0.
            m_previewTab_NavigateGrp_TXITEM_PreviousRecord.IsEnabled = (m_iPreviewIndex > 0);
            m_previewTab_NavigateGrp_TXITEM_NextRecord.IsEnabled = (m_iPreviewIndex < (m_nPreviewCount - 1));
            m_previewTab_NavigateGrp_TXITEM_LastRecord.IsEnabled = (m_iPreviewIndex < (m_nPreviewCount - 1));
        }
        #endregion

        // Handles the user access command.
        private void UserAccessCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // Delegates entirely to m_UAC.
            m_UAC.ShowUserAccessDialog();
        }
        // Handles the user admin command.
        private void UserAdminCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            m_UAC.ShowUserAdminDialog();
        }

        /// <summary>
        /// Shows previously shown sidebar
        /// </summary>
        private void ShowPreviousShownSidebars()
        {
            // Null or empty lists are skipped. Each stored sidebar is shown again, then the list
            // is cleared so a second call does nothing.
            if (m_previousShownSidebars != null && m_previousShownSidebars.Count > 0)
            {
                foreach (TXTextControl.WPF.Sidebar sidebar in m_previousShownSidebars)
                {
                    sidebar.IsShown = true;
                }

                m_previousShownSidebars.Clear();
            }
        }
    }
}
