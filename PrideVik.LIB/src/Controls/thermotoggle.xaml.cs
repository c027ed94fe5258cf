/*
 * A selectable tile for one orthesis model. The constructor picks an image path from the model's
 * ID, and loading fills in the name and image. A button click raises Clicked and then marks the
 * tile selected. Selection is only a field plus border and background brushes, and nothing here
 * clears the selection of other tiles.
 */
using PodosatControls;
using PodosatControls.Podosat7WebService;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using devDept.Eyeshot.Entities;
using PodosatControls.Helpers;
using System.IO;

namespace PrideVik.LIB.Controls
{
	public partial class ThermoToggle : UserControl
	{
        private bool _selected;
        public event ClickedEventHandler Clicked;
        public delegate void ClickedEventHandler(object sender);


        System.Windows.Media.SolidColorBrush inactiveBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(220, 220, 220));
        System.Windows.Media.SolidColorBrush bgBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(203, 205, 255));
        public bool Selected
        {
            get { return _selected; }
            // The brushes are applied before the field is stored. Selected uses
            // Tools.BorderActiveBrush with the light blue bgBrush; unselected uses the grey
            // inactiveBrush border and a new white background brush each time.
            set
            {
                if (value) { Layoutroot.BorderBrush = Tools.BorderActiveBrush; Layoutroot.Background = bgBrush; }
                else { Layoutroot.BorderBrush = inactiveBrush; Layoutroot.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White); }
                _selected = value;
            }
        }
        public string ModelPath { get; set; }
        public OrthesisModelVM CurrentModel { get; set; }
        public ThermoToggle(OrthesisModelVM _currentModel)
		{
            this.InitializeComponent();
            this.CurrentModel = _currentModel;
            // Models with an ID above zero use a JPEG named after Model_Ref, so Model_Ref "A1"
            // gives OrthesisModelsPath + "A1.jpg". An ID of zero or below falls back to one shared
            // PNG under the system files root.
            if(_currentModel.Model_ID>0)
            ModelPath = Tools.OrthesisModelsPath + CurrentModel.Model_Ref + ".jpg";
            else
                ModelPath = Tools.SystemFilesRoot + "WoodenFeet.png";
            
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Names over 18 characters are cut to their first 16 plus "...", so a 20-character
            // name shows as 19 characters and the full name goes into the button's tooltip. Names
            // of 18 characters or fewer are shown whole with no tooltip.
            if (CurrentModel.Model_Name.Length>18)
            {
                tbName.Text = CurrentModel.Model_Name.Substring(0, 16) + "...";
                ToolTipService.SetToolTip(btnClickMe, CurrentModel.Model_Name);
            }
            else
                tbName.Text = CurrentModel.Model_Name;

            // The image is set only when the file exists and is not empty; otherwise imgModel
            // keeps whatever source the XAML gave it.
            if (System.IO.File.Exists(ModelPath))
            {
                System.IO.FileInfo f = new System.IO.FileInfo(ModelPath);
                if (f.Length > 0)
                {
                    PathToImageConverter pc = new PathToImageConverter();
                    imgModel.Source = (System.Windows.Media.Imaging.BitmapImage)pc.Convert(ModelPath, typeof(System.Windows.Media.Imaging.BitmapImage), null, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
        }

        private void btnClickMe_Click(object sender, RoutedEventArgs e)
        {
            // Selected is set only when a handler is attached, and only after it runs, so the
            // handler still sees the old Selected value.
            if (Clicked != null)
            {
                Clicked(this);
                Selected = true;

            }
        }
    }
}
