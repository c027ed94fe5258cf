/*
 * A WPF user control where the user picks a form, then one of its sub-forms, and a shoe size,
 * writing the choices into the parent's current project. The constructor fills spTemplates with
 * forms from the service. Clicking a form fills spFormes with its sub-forms, and clicking a
 * sub-form stores its ID and raises FormSelected. On load, the shoe size and any saved sub-form
 * are restored. A shoe size change asks for confirmation, then either clears template fields and
 * raises ShoeSizeChanged or puts the stored size back.
 */
using PodosatControls;
using PodosatControls.Podosat7WebService;
using PodosatControls.SecondaryControls.Atelier;
using PodosatLogManager;
using System;
using System.Windows;
using System.Windows.Controls;

namespace PodosatAtelier.Commun
{
    /// <summary>
    /// Interaction logic for FormSelector.
    /// </summary>
    public partial class FormSelector : UserControl
    {
        public delegate void FormResetEventHandler(object sender);

        public delegate void FormSelectedEventHandler(object sender);

        public delegate void ShoeSizeChangedEventHandler(int shoeSize);

        /// <summary>
        /// Created once in the constructor and reused by the click and load handlers for every
        /// later service lookup.
        /// </summary>
        private ServiceClient sc;

        public SubFormVM SelectedSubForm { get; set; }
        public ClassicSoleConceptor MyParent { get; set; }

        public event ShoeSizeChangedEventHandler ShoeSizeChanged;

        public event FormSelectedEventHandler FormSelected;

        public event FormResetEventHandler FormReset;

        public FormSelector(ClassicSoleConceptor parent)
        {
            InitializeComponent();

            MyParent = parent;

            sc = Tools.GenerateServiceReference();

            // Service call runs synchronously in the constructor, so the forms are listed before
            // the control is shown.
            foreach (FormVM f in sc.GetForms())
            {
                ucFormPresenter fp = new ucFormPresenter(f.ID, "Form_Name")
                {
                    Width = 80.0,
                    Height = 92.0,
                    Margin = new Thickness(10.0, 0.0, 0.0, 0.0)
                };
                fp.Clicked += Fp_Clicked;
                spTemplates.Children.Add(fp);
            }
        }

        private void Fp_Clicked(object sender)
        {
            // The clicked presenter's ID is a form ID; clearing spFormes first means only that
            // form's sub-forms stay listed.
            int valueOrDefault = (sender as ucFormPresenter).ID;
            spFormes.Children.Clear();
            foreach (SubFormVM sf in sc.GetSubFormsOfForm(valueOrDefault))
            {
                ucFormPresenter sfp = new ucFormPresenter(sf.ID, "SubForm_Name")
                {
                    Width = 80.0,
                    Height = 92.0,
                    CurrentSubForm = sf,
                    Margin = new Thickness(10.0, 0.0, 0.0, 0.0)
                };
                sfp.Clicked += Sfp_Clicked;
                spFormes.Children.Add(sfp);
            }
        }

        private void Sfp_Clicked(object sender)
        {
            // Proj_FormID holds a sub-form ID, not a form ID; UserControl_Loaded passes it to
            // GetSubFormsFromSubFormID and compares it with sf.ID.
            MyParent.CurrentProject.Proj_FormID = (sender as ucFormPresenter).ID;
            // The cast assumes every child of spTemplates is a ucFormPresenter; a form is marked
            // active when its ID equals the sub-form presenter's ParentID.
            foreach (ucFormPresenter item in spTemplates.Children)
            {
                if (item.ID == (sender as ucFormPresenter).ParentID)
                {
                    item.Active = true;
                }
            }

            if (FormSelected != null)
            {
                // Subscribers receive the SubFormVM itself as sender, not the clicked presenter.
                FormSelected((sender as ucFormPresenter).CurrentSubForm);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Detached so setting the value from the project or patient does not open the
            // confirmation dialog; it is reattached once the value is set.
            nuShoeSize.ValueChanged -= nuShoeSize_ValueChanged;
            MultiLanguageHelper.InitialiseUserInterface(Layoutroot, "ClassicTemplates");

            // A null or zero stored size falls back to the patient's size, which is also saved;
            // Convert.ToByte throws for sizes outside 0 to 255.
            if (MyParent.CurrentProject.Proj_ShoeNumber.GetValueOrDefault() > 0)
            {
                nuShoeSize.Value = MyParent.CurrentProject.Proj_ShoeNumber;
            }
            else
            {
                nuShoeSize.Value = Tools.CurrentPatient.ShoeSize;
                MyParent.CurrentProject.Proj_ShoeNumber = Convert.ToByte(Tools.CurrentPatient.ShoeSize);
            }

            nuShoeSize.ValueChanged += nuShoeSize_ValueChanged;

            if (MyParent.CurrentProject.Proj_FormID.HasValue)
            {
                spFormes.Children.Clear();
                foreach (SubFormVM sf in sc.GetSubFormsFromSubFormID(MyParent.CurrentProject.Proj_FormID.Value))
                {
                    ucFormPresenter sfp = new ucFormPresenter(sf.ID, "SubForm_Name")
                    {
                        Width = 80.0,
                        Height = 92.0,
                        CurrentSubForm = sf,
                        ParentID = sf.FormID,
                        Margin = new Thickness(10.0, 0.0, 0.0, 0.0)
                    };
                    sfp.Clicked += Sfp_Clicked;
                    spFormes.Children.Add(sfp);
                    // For the saved sub-form, Sfp_Clicked is replayed, which rewrites the same ID
                    // and raises FormSelected again, then the presenter is highlighted.
                    if (MyParent.CurrentProject.Proj_FormID == sf.ID)
                    {
                        Sfp_Clicked(sfp);
                        sfp.Active = true;
                    }
                }
            }
        }

        private void nuShoeSize_ValueChanged()
        {
            // A cleared value is ignored and leaves the project unchanged.
            if (!nuShoeSize.Value.HasValue)
            {
                return;
            }

            if (LogManager.TorravexMessageBox(MultiLanguageHelper.GetCaption(Tools.CaptionList, "messages", "change-shoesize"), "Cadélio", true) == MessageBoxResult.Yes)
            {
                MyParent.CurrentProject.Proj_ShoeNumber = Convert.ToByte(nuShoeSize.Value);
                // Confirming a new size clears the chosen template, its material and thickness,
                // and removes every form highlight.
                MyParent.CurrentProject.Proj_MACTemplateID = null;
                foreach (ucFormPresenter item in spTemplates.Children)
                {
                    item.Active = false;
                }

                MyParent.CurrentProject.Proj_TemplateMaterialID = null;
                MyParent.CurrentProject.Proj_TemplateThickness = null;
                if (ShoeSizeChanged != null)
                {
                    ShoeSizeChanged(Convert.ToInt16(nuShoeSize.Value));
                }
            }
            else
            {
                // On refusal the stored size is restored with the handler detached, so the revert
                // does not prompt again.
                nuShoeSize.ValueChanged -= nuShoeSize_ValueChanged;
                nuShoeSize.Value = MyParent.CurrentProject.Proj_ShoeNumber;
                nuShoeSize.ValueChanged += nuShoeSize_ValueChanged;
            }
        }
    }
}
