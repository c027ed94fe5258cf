/*
 * Builds the view in code: each element is created, placed by grid row or parent panel through the
 * AddTo helpers, stored in its field and given its handlers. The root grid has auto-sized patient,
 * tool and action rows around a star-sized scene row. The sizing images share row 1 with the
 * tools, and the overlay panels share row 2 with the scenes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls;

namespace PrideVik.LIB
{
    /// <summary>
    /// The view of MainScene, built in code: MainScene.xaml.cs declares its 83 elements itself, so
    /// a XAML view would declare them a second time. Patient data and foot tools on top, the two
    /// foot scenes with their thumbnail panels in the middle, the actions and display switches
    /// below, then the panels that open over the scenes.
    /// </summary>
    public partial class MainScene
    {
        /// <summary>
        /// Later children of a grid are drawn over earlier ones, so the panels added last to row 2,
        /// ending with rbiWait, lie above the scenes.
        /// </summary>
        public void InitializeComponent()
        {
            Loaded += UserControl_Loaded;
            Grid layoutRoot = new Grid();
            Content = layoutRoot;
            layoutRoot.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            layoutRoot.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            layoutRoot.RowDefinitions.Add(new RowDefinition());
            layoutRoot.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Patient
            WrapPanel patientPanel = AddTo(layoutRoot, new WrapPanel(), 0);
            lblPatient = AddTo(patientPanel, new Label());
            lblBirthDate = AddTo(patientPanel, new Label());
            lblHeight = AddTo(patientPanel, new Label());
            lblWeight = AddTo(patientPanel, new Label());
            lblSize = AddTo(patientPanel, new Label { Content = "Pointure" });
            lblShoeSize = AddTo(patientPanel, new Label());
            nuShoeSize = AddTo(patientPanel, new RadNumericUpDown { Minimum = 15, Maximum = 50, Width = 60 });

            // Foot tools
            spItems = AddTo(layoutRoot, new StackPanel { Orientation = Orientation.Horizontal }, 1);
            BtnModels = AddTool(out lblModels, "Modèles");
            BtnBases = AddTool(out lblBase, "Bases");
            BtnForefoot = AddTool(out lblForeFoot, "Avant-pied");
            BtnWedge = AddTool(out lblWedge, "Coins");
            BtnMiddleFoot = AddTool(out lblMiddleFoot, "Médio-pied");
            BtnBackFoot = AddTool(out lblBackFoot, "Arrière-pied");
            BtnProprio = AddTool(out lblProprio, "Proprioceptif");
            BtnWrap = AddTool(out lblWrap, "Envelopper");
            lblWrap.MouseLeftButtonUp += lblWrap_MouseLeftButtonUp;
            lblWrap.PreviewMouseLeftButtonDown += lblWrap_PreviewMouseLeftButtonDown;

            // Scenes: the names are the ones that ClearScene and the thumbnail code compare with.
            Grid scenes = AddTo(layoutRoot, new Grid(), 2);
            scenes.ColumnDefinitions.Add(new ColumnDefinition());
            scenes.ColumnDefinitions.Add(new ColumnDefinition());
            Scene1 = new devDept.Eyeshot.Model { Name = "Scene1" };
            Scene2 = new devDept.Eyeshot.Model { Name = "Scene2" };
            LeftButton = AddScene(scenes, 0, Scene1, "Pied gauche", out wpLeft);
            RightButton = AddScene(scenes, 1, Scene2, "Pied droit", out wpRight);
            LeftButton.Click += LeftButton_OnClick;
            RightButton.Click += RightButton_OnClick;
            Scene1.MouseLeftButtonUp += Scene1_OnMouseLeftButtonUp;
            Scene2.MouseLeftButtonUp += Scene2_OnMouseLeftButtonUp;
            Scene1.MouseRightButtonUp += Scene1_OnMouseRightButtonUp;
            Scene2.MouseRightButtonUp += Scene2_OnMouseRightButtonUp;
            Scene1.SelectionChanged += Scene1_SelectionChanged;
            Scene2.SelectionChanged += Scene2_SelectionChanged;
            foreach (devDept.Eyeshot.Model scene in new[] { Scene1, Scene2 })
            {
                scene.MouseDown += Scene_OnMouseDown;
                scene.MouseDown += Scene_MouseDown;
            }

            // Actions and display switches
            WrapPanel actions = AddTo(layoutRoot, new WrapPanel(), 3);
            AddTo(actions, new Button { Content = "Ouvrir" }).Click += btnOpenModel_Click;
            btnSetBgToImage = AddTo(actions, new Button { Content = "Image de fond" });
            btnSetBgToImage.Click += btnSetBgToImage_Click;
            btnStartScan = AddTo(actions, new Button { Content = "Scanner" });
            btnStartScan.MouseLeftButtonDown += btnStartScan_MouseLeftButtonDown;
            btnSelectScannedObject = AddTo(actions, new Button { Content = "Scans" });
            btnCutBy = AddTo(actions, new Button { Content = "Couper" });
            btnCutBy.Click += btnCutBy_Click;
            AddTo(actions, new Button { Content = "Positif" }).Click += Button_Click;
            ButtonExport = AddTo(actions, new Button { Content = "Valider" });
            ButtonExport.Click += ButtonExport_OnClick;
            btnPrintReport = AddTo(actions, new Button { Content = "Imprimer" });
            btnPrintReport.Click += btnPrintReport_Click;
            btnSend = AddTo(actions, new Button { Content = "Envoyer" });
            ButtonClearActiveScene = AddTo(actions, new Button { Content = "Vider la scène" });
            ButtonClearActiveScene.Click += ButtonClearActiveScene_OnClick;
            lblBlink = AddTo(actions, new Label { Content = "Clignotement" });
            rtbBlink = AddTo(actions, new RadToggleSwitchButton());
            lblGridVisibility = AddTo(actions, new Label { Content = "Grille" });
            rtbGrids = AddTo(actions, new RadToggleSwitchButton());
            rtbGrids.Click += rtbGrids_Click;
            lblTransparency = AddTo(actions, new Label { Content = "Transparence" });
            rtbTransparency = AddTo(actions, new RadToggleSwitchButton());
            rtbTransparency.Click += rtbTransparency_Click;
            PanelShowHideFoot = AddTo(actions, new StackPanel { Orientation = Orientation.Horizontal, Visibility = Visibility.Collapsed });
            lblShowHideFoot = AddTo(PanelShowHideFoot, new Label { Content = "Masquer le pied" });
            rtbShowHideFoot = AddTo(PanelShowHideFoot, new RadToggleSwitchButton());
            rtbShowHideFoot.Click += rtbShowHideFoot_Click;
            PanelOpacityFoot = AddTo(actions, new StackPanel { Orientation = Orientation.Horizontal, Visibility = Visibility.Collapsed });
            lblOpacityFoot = AddTo(PanelOpacityFoot, new Label { Content = "Opacité du pied" });
            // The slider's value is the scan's alpha, 0 to 255.
            rtbSliderOpacity = AddTo(PanelOpacityFoot, new RadSlider { Minimum = 0, Maximum = 255, Value = 255, Width = 120 });
            rtbSliderOpacity.ValueChanged += rtbSliderOpacity_ValueChanged;

            // Sizing images
            WrapPanel sizing = AddTo(layoutRoot, new WrapPanel { HorizontalAlignment = HorizontalAlignment.Right }, 1);
            imgRotateLeft = AddTo(sizing, new Image());
            imgRotateRight = AddTo(sizing, new Image());
            imgRotateLeftLittle = AddTo(sizing, new Image());
            imgRotateRightLittle = AddTo(sizing, new Image());
            imgSmaller = AddTo(sizing, new Image());
            imgSmallerLittle = AddTo(sizing, new Image());
            imgBigger = AddTo(sizing, new Image());
            imgBiggerLittle = AddTo(sizing, new Image());
            imgSmallerX = AddTo(sizing, new Image());
            imgSmallerLittleX = AddTo(sizing, new Image());
            imgBiggerX = AddTo(sizing, new Image());
            imgBiggerLittleX = AddTo(sizing, new Image());
            imgSmallerX1 = AddTo(sizing, new Image());
            imgSmallerLittleX1 = AddTo(sizing, new Image());
            imgBiggerX1 = AddTo(sizing, new Image());
            imgBiggerLittleX1 = AddTo(sizing, new Image());
            imgSmallerX2 = AddTo(sizing, new Image());
            imgSmallerLittleX2 = AddTo(sizing, new Image());
            imgBiggerX2 = AddTo(sizing, new Image());
            imgBiggerLittleX2 = AddTo(sizing, new Image());

            // Panels over the scenes
            brdMaterial = AddTo(layoutRoot, new Border { Visibility = Visibility.Collapsed, VerticalAlignment = VerticalAlignment.Bottom }, 2);
            StackPanel material = new StackPanel();
            brdMaterial.Child = material;
            lblMaterial = AddTo(material, new Label { Content = "Matériau" });
            svMaterials = AddTo(material, new ScrollViewer());
            wpMaterials = new WrapPanel();
            svMaterials.Content = wpMaterials;

            grdBackgrounOptions = AddTo(layoutRoot, new Grid { Visibility = Visibility.Collapsed }, 2);
            rbBackGroundOptions = AddTo(grdBackgrounOptions, new RadBusyIndicator());

            svScans = AddTo(layoutRoot, new ScrollViewer { Visibility = Visibility.Collapsed }, 2);
            spScans = new StackPanel();
            svScans.Content = spScans;
            btnCloseSp = AddTo(layoutRoot, new Button { Content = "X", Visibility = Visibility.Collapsed, HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Top }, 2);
            btnCloseSp.Click += btnCloseSp_Click;

            // The sliding panel: sbExpand opens it (then FillImages), sbCollapse closes it.
            grdAnimation = AddTo(layoutRoot, new Grid { Width = 0, HorizontalAlignment = HorizontalAlignment.Left }, 2);
            wpImages = AddTo(grdAnimation, new WrapPanel());
            imgClosePopup = AddTo(grdAnimation, new Image { HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Top });
            Resources["sbExpand"] = WidthAnimation(300);
            Resources["sbCollapse"] = WidthAnimation(0);

            rbiWait = AddTo(layoutRoot, new RadBusyIndicator { Visibility = Visibility.Collapsed }, 2);
        }

        /// <summary>Puts the element in the given row of the grid and returns it typed.</summary>
        private static T AddTo<T>(Grid grid, T element, int row) where T : UIElement
        {
            // SetRow only sets the attached row; the element still has to be added to the grid's
            // children.
            Grid.SetRow(element, row);
            grid.Children.Add(element);
            return element;
        }

        private static T AddTo<T>(Panel parent, T element) where T : UIElement
        {
            parent.Children.Add(element);
            return element;
        }

        /// <summary>One tool of the top bar: a border holding its caption.</summary>
        private Border AddTool(out Label label, string caption)
        {
            label = new Label { Content = caption };
            // The border goes into spItems, so spItems must exist before the first AddTool call.
            return AddTo(spItems, new Border { Child = label, BorderThickness = new Thickness(1), Margin = new Thickness(2) });
        }

        /// <summary>One foot: its toggle on top, the scene, and the thumbnails of its objects below.</summary>
        private ToggleButton AddScene(Grid scenes, int column, devDept.Eyeshot.Model scene, string caption, out WrapPanel thumbnails)
        {
            DockPanel dock = new DockPanel();
            Grid.SetColumn(dock, column);
            scenes.Children.Add(dock);
            ToggleButton toggle = new ToggleButton { Content = caption };
            DockPanel.SetDock(toggle, Dock.Top);
            dock.Children.Add(toggle);
            thumbnails = new WrapPanel();
            DockPanel.SetDock(thumbnails, Dock.Bottom);
            dock.Children.Add(thumbnails);
            // The scene is added last so that, as the dock panel's last child, it fills the space
            // left between the toggle and the thumbnails.
            dock.Children.Add(scene);
            return toggle;
        }

        private Storyboard WidthAnimation(double to)
        {
            // With only a To value, each run starts from the current width: opening goes from 0 to
            // 300 and closing from 300 back to 0, over 300 ms.
            DoubleAnimation animation = new DoubleAnimation(to, new Duration(TimeSpan.FromMilliseconds(300)));
            Storyboard.SetTarget(animation, grdAnimation);
            Storyboard.SetTargetProperty(animation, new PropertyPath(FrameworkElement.WidthProperty));
            Storyboard storyboard = new Storyboard();
            storyboard.Children.Add(animation);
            return storyboard;
        }
    }
}
