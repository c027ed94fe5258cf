/*
 * Loads orthesis models from the web service into wpModels as clickable presenters, filters them
 * with toggle buttons, and passes a newly chosen model to the parent conceptor. On load, the
 * parent's wait border is shown, the full model list is requested, a thumbnail is ensured on disk
 * for each model, and the project's current model is preselected. Filtering keeps visible only
 * presenters whose template name matches, ignoring case, the Tag of a toggle that is On. Clicking
 * a different model calls the parent's SetModelID and then raises ThermoModelSelected, while
 * clicking the already chosen model does nothing.
 */
using PodosatAtelier;
using PodosatControls;
using PodosatControls.Podosat7WebService;
using PodosatControls.SecondaryControls.Atelier;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace EvvaVel.Commun
{
    public partial class ThermoModelSelector : UserControl
    {
        public ClassicSoleConceptor MyParent { get; set; }
        #region Variables
        /// <summary>
        /// Created once in the constructor and reused for both the list request and every thumbnail
        /// download.
        /// </summary>
        ServiceClient sc;
        #endregion

        #region Constructeur / Destructeur
        public ThermoModelSelector(ClassicSoleConceptor parent)
        {
            InitializeComponent();
            sc = PodosatControls.Tools.GenerateServiceReference();
            MyParent = parent;
        }
        #endregion


        #region Evenements
        //Filtrer sur les gabarits sélectionnés
        private void FilterModels(object sender)
        {
            FilterThermoModels();
        }

        private void FilterThermoModels()
        {
            // Holds the Tags of toggles that are On; when none are On, every presenter is
            // collapsed.
            List<string> Models = new List<string>();
            // Every child of spTemplateNames must be a PodosatOnOffButton with a Tag, or this cast
            // throws.
            foreach (PodosatOnOffButton oo in spTemplateNames.Children)
            {
                if (oo.On)
                    Models.Add(oo.Tag.ToString());
            }
            foreach (InsoleModelPresenter im in wpModels.Children)
            {
                // Both sides are lowered, so a Tag "Sport" matches a template name "SPORT".
                if (Models.Any(ro => ro.ToLower() == im.CurrentModel.Model_TemplateName.ToLower()))
                {
                    im.Visibility = Visibility.Visible;
                }
                else
                {
                    im.Visibility = Visibility.Collapsed;
                }
            }
        }

        //Quand le contrôle est chargé, on charge les modèles
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            LoadThermoModels();
        }
        #endregion

        #region Privés
        /// <summary>
        /// Being async void, it has no caller to report errors to, so failures are logged here and
        /// the wait border is hidden on both the success and failure paths.
        /// </summary>
        private async void LoadThermoModels()
        {
            try
            {
                MyParent.brdWait.Visibility = Visibility.Visible;
                // Cleared first so that loading again does not add duplicate presenters.
                wpModels.Children.Clear();
                OrthesisModelVM[] Models = await sc.GetModelListForPositif3DAsync("all");
                foreach (OrthesisModelVM model in Models)
                {
                    string modelsPath = PodosatControls.Tools.OrthesisModelsPath + model.Model_Ref + ".jpg";
                    // The returned bool is ignored, so a model whose thumbnail failed to download
                    // still gets a presenter.
                    DownloadModelIfNotExists(modelsPath, model.Model_ID, sc);
                    // The presenter receives a new view model copied field by field from the
                    // service model, not the service object itself.
                    InsoleModelPresenter imp = new InsoleModelPresenter(new OrthesisModelVM() { ExtensionData = model.ExtensionData, ImagePath = model.ImagePath, Model_ID = model.Model_ID, Model_ImageName = model.Model_ImageName, Model_Name = model.Model_Name, Model_Ref = model.Model_Ref, Model_TemplateName = model.Model_TemplateName });
                    imp.Margin = new Thickness(10, 5, 5, 5);
                    imp.Clicked += Imp_Clicked;
                    if (MyParent.CurrentProject.Proj_ModelID == model.Model_ID)//on active le modèle du projet
                        imp.Selected = true;
                    wpModels.Children.Add(imp);
                }
                MyParent.brdWait.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                PodosatLogManager.LogManager.ParseError(ex, "LoadThermoModels", false);
                MyParent.brdWait.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Returns true when the file already exists or has just been written. Returns false when
        /// the service returns an empty buffer, or when any step throws, in which case the error is
        /// logged.
        /// </summary>
        private bool DownloadModelIfNotExists(string modelPath, int ID, ServiceClient sc)
        {
            try
            {
                if (!File.Exists(modelPath))
                {
                    byte[] buffer = sc.DownloadOrthesisModel(ID);
                    if (buffer.Length > 0)
                    {
                        using (MemoryStream ms = new MemoryStream(buffer))
                        {
                            System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(ms);
                            // Width is fixed at 100 and height keeps the ratio, so a 400x300 image
                            // gives 100 x (int)(100*300/400) = 100x75.
                            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(bmp, 100, (int)(100d * bmp.Height / bmp.Width));//resize to 100px width
                            bitmap.Save(modelPath);
                        }
                        return true;
                    }
                    else
                        return false;
                }
                else
                    return true;
            }
            catch (Exception ex)
            {
                PodosatLogManager.LogManager.ParseError(ex, "DownloadModelIfNotExists", false);
                return false;
            }
        }

        private void Imp_Clicked(object sender)
        {
            // The sender is cast to InsoleModelPresenter, which is the only type whose Clicked is
            // wired to this handler in LoadThermoModels.
            if (MyParent.CurrentProject.Proj_ModelID != (sender as InsoleModelPresenter).CurrentModel.Model_ID)//si ce n'est pas le même modèle
            {
                MyParent.SetModelID((sender as InsoleModelPresenter).CurrentModel.Model_ID);
                // Raised only after SetModelID, with this selector as the sender.
                ThermoModelSelected?.Invoke(this);
            }
        }
        #endregion

        #region Events handler
        /// <summary>
        /// La déclaration du delegate de l'evenement selected
        /// </summary>
        /// <param name="sender"></param>
        public delegate void ThermoModelSelectedEventHandler(object sender);

        /// <summary>
        /// L'evenement selected
        /// </summary>
        public event ThermoModelSelectedEventHandler ThermoModelSelected;
        #endregion
    }
}
