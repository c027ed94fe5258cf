/*
 * Shows the insole templates available for the project's manufacturing type and hides those whose
 * size range does not include the current shoe size. Picking a template loads its sub-templates
 * into a second row. Choices are written into the parent's CurrentProject, and the template
 * material and thickness are cleared whenever the selection changes. The TemplateReset,
 * TemplateSelected and ShoeSizeChanged events tell listeners about these changes. When the control
 * loads, it restores the shoe size and the active template and sub-template from the project, and
 * any later shoe-size change must be confirmed by the user.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using P7DataCenter;
using PodosatControls;
using PodosatControls.Podosat7WebService;
using PodosatControls.SecondaryControls.Atelier;
using PodosatLogManager;

namespace PodosatAtelier
{
    public partial class ClassicTemplates : UserControl
    {
        /// <summary>
        /// Raised with the new shoe size only after the user confirms the change and the template
        /// selection has been cleared.
        /// </summary>
        public delegate void ShoeSizeChangedEventHandler(int shoeSize);

        public delegate void TemplateResetEventHandler(object sender);

        public delegate void TemplateSelectedEventHandler(object sender);

        /// <summary>
        /// Service client created once in the constructor and reused for both template and
        /// sub-template queries.
        /// </summary>
        private ServiceClient sc;

        /// <summary>
        /// parent.CurrentProject must already be set, because its manufacturing type picks the
        /// template set: "INTERN" passes true to the service and any other value passes false. Each
        /// presenter keeps its MinSize and MaxSize so the Loaded handler and the shoe-size handler
        /// can filter it later.
        /// </summary>
        public ClassicTemplates(ClassicSoleConceptor parent, bool thermo)
        {
            InitializeComponent();
            sc = Tools.GenerateServiceReference();
            MyParent = parent;
            Thermo = thermo;
            var manufacturingType = parent.CurrentProject.Proj_ManifacturingType == "INTERN";
            foreach (var vm in sc.GetAvailableTemplates(manufacturingType))
            {
                var tp = new TemplatePresenter
                {
                    MinSize = vm.MinSize,
                    MaxSize = vm.MaxSize,
                    Width = 80,
                    Height = 92,
                    Margin = new Thickness(10, 0, 0, 0),
                    TemplateID = vm.ID,
                    TemplateName = vm.Name,
                    ImagePath = new BitmapImage(new Uri(vm.ImagePath)),
                    TemplateDisplay = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "TemplateNames", vm.CaptionCode)
                };
                tp.Clicked += Tp_Clicked;
                spTemplates.Children.Add(tp);
            }
        }

        public ClassicSoleConceptor MyParent { get; set; }

        public bool Thermo { get; set; }

        public string TemplateName { get; set; }

        public event ShoeSizeChangedEventHandler ShoeSizeChanged;

        public event TemplateSelectedEventHandler TemplateSelected;

        public event TemplateResetEventHandler TemplateReset;

        /// <summary>
        /// Clicking the template already stored in the project does nothing. For a different one,
        /// the template and sub-template IDs are both cleared, so the project holds no template
        /// until a sub-template is picked. Example: the project holds 3 and the user clicks 5, so
        /// both IDs become null, TemplateSelected then TemplateReset are raised, and the
        /// sub-templates of 5 are listed.
        /// </summary>
        private void Tp_Clicked(object sender)
        {
            TemplateName = (sender as TemplatePresenter).TemplateName;
            if (MyParent.CurrentProject.Proj_MACTemplateID != Convert.ToInt32((sender as TemplatePresenter).TemplateID))
            {
                var templateID = (sender as TemplatePresenter).TemplateID;
                MyParent.CurrentProject.Proj_MACTemplateID = null;
                MyParent.CurrentProject.Proj_SubTemplateID = null;
                ReinitTemplateMat();
                if (TemplateReset != null)
                    TemplateReset.Invoke(this);
                GetSubTemplates(templateID);
            }
        }

        /// <summary>
        /// Replaces any sub-templates already shown. The caption is looked up by the sub-template's
        /// name, not by a caption code. Each presenter carries both its parent TemplateID and its
        /// own ID so Stp_Clicked can write both into the project.
        /// </summary>
        private void GetSubTemplates(int templateID)
        {
            spFormes.Children.Clear();
            foreach (var vm in sc.GetAvailableSubTemplates(templateID, false))
            {
                var tp = new TemplatePresenter
                {
                    Width = 80,
                    Height = 92,
                    Margin = new Thickness(10, 0, 0, 0),
                    TemplateID = vm.TemplateID,
                    SubTemplateID = vm.ID,
                    ImagePath = new BitmapImage(new Uri(vm.ImagePath)),
                    TemplateName = vm.Name,
                    TemplateDisplay = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "SubTemplateNames", vm.Name)
                };
                tp.Clicked += Stp_Clicked;
                spFormes.Children.Add(tp);
            }
        }

        /// <summary>
        /// Only a sub-template click sets Proj_MACTemplateID, so a template counts as chosen only
        /// together with a sub-template. Re-clicking the current sub-template keeps the material
        /// and thickness.
        /// </summary>
        private void Stp_Clicked(object sender)
        {
            if (MyParent.CurrentProject.Proj_SubTemplateID != Convert.ToInt32((sender as TemplatePresenter).SubTemplateID))
            {
                MyParent.CurrentProject.Proj_MACTemplateID = Convert.ToInt32((sender as TemplatePresenter).TemplateID);
                MyParent.CurrentProject.Proj_SubTemplateID = Convert.ToInt32((sender as TemplatePresenter).SubTemplateID);
                ReinitTemplateMat();
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Detached while the initial value is set so that loading does not trigger the
            // confirmation prompt; it is reattached at the end of this method.
            nuShoeSize.ValueChanged -= nuShoeSize_ValueChanged;
            MultiLanguageHelper.InitialiseUserInterface(Layoutroot, "ClassicTemplates");
            // A positive project shoe size wins; otherwise the patient's size is shown and also
            // written back to the project, and Convert.ToByte throws for sizes above 255.
            if (MyParent.CurrentProject.Proj_ShoeNumber != null && MyParent.CurrentProject.Proj_ShoeNumber > 0)
                nuShoeSize.Value = MyParent.CurrentProject.Proj_ShoeNumber;
            else
            {
                nuShoeSize.Value = Tools.CurrentPatient.ShoeSize;
                MyParent.CurrentProject.Proj_ShoeNumber = Convert.ToByte(Tools.CurrentPatient.ShoeSize);
            }

            if (MyParent.CurrentProject.Proj_MACTemplateID != null)
            {
                foreach (TemplatePresenter tp in spTemplates.Children)
                {
                    if (tp.TemplateID == MyParent.CurrentProject.Proj_MACTemplateID)
                    {
                        tp.Active = true;
                        GetSubTemplates(tp.TemplateID);
                        break;
                    }
                }
                // The sub-template row is shown whenever the project has a template ID, even if no
                // presenter matched it.
                grdFormes.Visibility = Visibility.Visible;
                if (MyParent.CurrentProject.Proj_SubTemplateID != null)
                {
                    foreach (TemplatePresenter tp in spFormes.Children)
                    {
                        if (tp.SubTemplateID == MyParent.CurrentProject.Proj_SubTemplateID)
                        {
                            tp.Active = true;
                            break;
                        }
                    }
                }
            }
            // Bounds are inclusive: with a size of 41, a 36–41 template stays visible and a 42–46
            // one is collapsed.
            var shoesize = Convert.ToInt16(nuShoeSize.Value);
            foreach (TemplatePresenter tp in spTemplates.Children)
            {
                if (shoesize >= tp.MinSize && shoesize <= tp.MaxSize)
                    tp.Visibility = Visibility.Visible;
                else
                    tp.Visibility = Visibility.Collapsed;
            }
            nuShoeSize.ValueChanged += nuShoeSize_ValueChanged;
        }

        /// <summary>
        /// Material and thickness depend on the chosen template, so they are reset before listeners
        /// are notified through TemplateSelected.
        /// </summary>
        private void ReinitTemplateMat()
        {
            MyParent.CurrentProject.Proj_TemplateMaterialID = null;
            MyParent.CurrentProject.Proj_TemplateThickness = null;
            if (TemplateSelected != null)
                TemplateSelected.Invoke(this);
        }


        /// <summary>
        /// Returns true if the file already exists or was just written, and false when the download
        /// is empty or any exception occurs (the exception is logged).
        /// </summary>
        private bool DownloadModelIfNotExists(string modelPath, int ID, ServiceClient sc)
        {
            try
            {
                if (!System.IO.File.Exists(modelPath))
                {
                    var bytes = sc.DownloadOrthesisModel(ID);
                    if (bytes.Length > 0)
                    {
                        using (var ms = new System.IO.MemoryStream(bytes))
                        {
                            var image = new System.Drawing.Bitmap(ms);
                            // Scales to 100 pixels wide while keeping the aspect ratio using
                            // integer division, for example 400×600 becomes 100×150.
                            var resized = new System.Drawing.Bitmap(image, 100, 100 * image.Height / image.Width);
                            resized.Save(modelPath);
                        }
                        return true;
                    }
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "DownloadModelIfNotExists", false);
                return false;
            }
        }

        /// <summary>
        /// Hands the clicked model's ID to the parent conceptor.
        /// </summary>
        private void Imp_Clicked(object sender)
        {
            MyParent.SetModelID((sender as InsoleModelPresenter).CurrentModel.Model_ID);
        }

        /// <summary>
        /// On confirmation, stores the new size and clears the template, sub-template, material and
        /// thickness. It then deactivates and re-filters every template, empties the sub-template
        /// row and raises ShoeSizeChanged.
        /// </summary>
        private void nuShoeSize_ValueChanged()
        {
            if (nuShoeSize.Value == null) return;
            if (LogManager.TorravexMessageBox(MultiLanguageHelper.GetCaption(Tools.CaptionList, "messages", "change-shoesize"), "Cadélio", true) == MessageBoxResult.Yes)
            {
                MyParent.CurrentProject.Proj_ShoeNumber = Convert.ToByte(nuShoeSize.Value);

                MyParent.CurrentProject.Proj_MACTemplateID = null;
                MyParent.CurrentProject.Proj_SubTemplateID = null;
                var shoesize = Convert.ToInt16(nuShoeSize.Value);
                foreach (TemplatePresenter tp in spTemplates.Children)
                {
                    tp.Active = false;
                    if (shoesize >= tp.MinSize && shoesize <= tp.MaxSize)
                        tp.Visibility = Visibility.Visible;
                    else
                        tp.Visibility = Visibility.Collapsed;
                }
                spFormes.Children.Clear();
                MyParent.CurrentProject.Proj_TemplateMaterialID = null;
                MyParent.CurrentProject.Proj_TemplateThickness = null;
                if (ShoeSizeChanged != null)
                    ShoeSizeChanged.Invoke(Convert.ToInt16(nuShoeSize.Value));
            }
            else
            {
                // On refusal, the project's size is put back with the handler detached so that
                // restoring the value does not prompt again.
                nuShoeSize.ValueChanged -= nuShoeSize_ValueChanged;
                nuShoeSize.Value = MyParent.CurrentProject.Proj_ShoeNumber;
                nuShoeSize.ValueChanged += nuShoeSize_ValueChanged;
                return;
            }
        }
    }
}
