/*
 * A WPF control pairs two Eyeshot models, Scene1 on the left and Scene2 on the right, with
 * thumbnail panels wpLeft and wpRight, and the two toggle buttons decide which model is active. On
 * load it fills the patient labels, creates the patient and appointment folders and loads texture
 * materials into both models. The handlers then recolour, clear, restyle, open and export the
 * models, and sync 3D selection with the thumbnail borders. The handlers share several fields:
 * ActiveScene from LeftButton, the Editing flag used by the click and double-click pair, and the
 * drag-start fields set on mouse down.
 */
#pragma warning disable 1591

namespace PrideVik.LIB
{
	using devDept.Eyeshot;
	using devDept.Eyeshot.Entities;
	using devDept.Eyeshot.Translators;
	using devDept.Geometry;
	using devDept.Graphics;
	using Newtonsoft.Json;
	using System;
	using System.Collections.Generic;
	using System.Data.SQLite;
	using System.Drawing;
	using System.IO;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Media;
	using System.Windows.Media.Imaging;
	using PrideVik.LIB.Classes;
	using Telerik.Windows.Controls;
	using PrideVik.LIB.Controls;
	using PrideVik.LIB.Classes.CADCore;
	using System.Windows.Media.Animation;

	public partial class MainScene
	{

		#region REGION ::: CONTROLS

		/// <summary>
		/// Named elements of the control's layout; every handler below uses them directly.
		/// </summary>
		internal Telerik.Windows.Controls.RadNumericUpDown nuShoeSize;
		internal System.Windows.Controls.Label lblSize;
		internal System.Windows.Controls.Label lblPatient;
		internal System.Windows.Controls.Label lblBirthDate;
		internal System.Windows.Controls.Label lblHeight;
		internal System.Windows.Controls.Label lblWeight;
		internal System.Windows.Controls.Label lblShoeSize;
		internal System.Windows.Controls.Button btnSetBgToImage;
		internal System.Windows.Controls.Button btnStartScan;
		internal System.Windows.Controls.Button btnSelectScannedObject;
		internal System.Windows.Controls.Border brdMaterial;
		internal System.Windows.Controls.Label lblMaterial;
		internal System.Windows.Controls.Grid grdBackgrounOptions;
		internal Telerik.Windows.Controls.RadBusyIndicator rbBackGroundOptions;
		internal System.Windows.Controls.Button btnCloseSp;
		internal System.Windows.Controls.ScrollViewer svScans;
		internal System.Windows.Controls.StackPanel spScans;
		internal System.Windows.Controls.ScrollViewer svMaterials;
		internal System.Windows.Controls.WrapPanel wpMaterials;
		internal System.Windows.Controls.Button btnCutBy;
		/// <summary>
		/// Scene1 is treated as the left model throughout: it pairs with wpLeft, blinkLeft and the
		/// "_Left.stl" export.
		/// </summary>
		internal devDept.Eyeshot.Model Scene1;
		internal System.Windows.Controls.Primitives.ToggleButton LeftButton;
		internal System.Windows.Controls.WrapPanel wpLeft;
		internal devDept.Eyeshot.Model Scene2;
		internal System.Windows.Controls.Primitives.ToggleButton RightButton;
		internal System.Windows.Controls.WrapPanel wpRight;
		internal System.Windows.Controls.Button ButtonExport;
		internal System.Windows.Controls.Button btnPrintReport;
		internal System.Windows.Controls.Button btnSend;
		internal System.Windows.Controls.Button ButtonClearActiveScene;
		internal System.Windows.Controls.Label lblBlink;
		internal Telerik.Windows.Controls.RadToggleSwitchButton rtbBlink;
		internal System.Windows.Controls.Label lblGridVisibility;
		internal Telerik.Windows.Controls.RadToggleSwitchButton rtbGrids;
		internal System.Windows.Controls.Label lblTransparency;
		internal Telerik.Windows.Controls.RadToggleSwitchButton rtbTransparency;
		internal System.Windows.Controls.StackPanel PanelShowHideFoot;
		internal System.Windows.Controls.Label lblShowHideFoot;
		internal Telerik.Windows.Controls.RadToggleSwitchButton rtbShowHideFoot;
		internal System.Windows.Controls.StackPanel PanelOpacityFoot;
		internal System.Windows.Controls.Label lblOpacityFoot;
		internal Telerik.Windows.Controls.RadSlider rtbSliderOpacity;
		internal System.Windows.Controls.Image imgRotateLeft;
		internal System.Windows.Controls.Image imgRotateRight;
		internal System.Windows.Controls.Image imgRotateLeftLittle;
		internal System.Windows.Controls.Image imgRotateRightLittle;
		internal System.Windows.Controls.Image imgSmaller;
		internal System.Windows.Controls.Image imgSmallerLittle;
		internal System.Windows.Controls.Image imgBigger;
		internal System.Windows.Controls.Image imgBiggerLittle;
		internal System.Windows.Controls.Image imgSmallerX;
		internal System.Windows.Controls.Image imgSmallerLittleX;
		internal System.Windows.Controls.Image imgBiggerX;
		internal System.Windows.Controls.Image imgBiggerLittleX;
		internal System.Windows.Controls.Image imgSmallerX1;
		internal System.Windows.Controls.Image imgSmallerLittleX1;
		internal System.Windows.Controls.Image imgBiggerX1;
		internal System.Windows.Controls.Image imgBiggerLittleX1;
		internal System.Windows.Controls.Image imgSmallerX2;
		internal System.Windows.Controls.Image imgSmallerLittleX2;
		internal System.Windows.Controls.Image imgBiggerX2;
		internal System.Windows.Controls.Image imgBiggerLittleX2;
		internal System.Windows.Controls.Grid grdAnimation;
		internal System.Windows.Controls.WrapPanel wpImages;
		internal System.Windows.Controls.Image imgClosePopup;
		internal Telerik.Windows.Controls.RadBusyIndicator rbiWait;
		internal System.Windows.Controls.StackPanel spItems;
		internal System.Windows.Controls.Border BtnModels;
		internal System.Windows.Controls.Label lblModels;
		internal System.Windows.Controls.Border BtnBases;
		internal System.Windows.Controls.Label lblBase;
		internal System.Windows.Controls.Border BtnForefoot;
		internal System.Windows.Controls.Label lblForeFoot;
		internal System.Windows.Controls.Border BtnWedge;
		internal System.Windows.Controls.Label lblWedge;
		internal System.Windows.Controls.Border BtnMiddleFoot;
		internal System.Windows.Controls.Label lblMiddleFoot;
		internal System.Windows.Controls.Border BtnBackFoot;
		internal System.Windows.Controls.Label lblBackFoot;
		internal System.Windows.Controls.Border BtnProprio;
		internal System.Windows.Controls.Label lblProprio;
		internal System.Windows.Controls.Border BtnWrap;
		internal System.Windows.Controls.Label lblWrap;

		#endregion


		#region REGION ::: VARIABLES

		/// <summary>
		/// Anything other than an explicit true on LeftButton, including a null IsChecked, selects
		/// Scene2.
		/// </summary>
		private Model ActiveScene => LeftButton.IsChecked == true ? Scene1 : Scene2;

		/// <summary>
		/// Reset to false each time a file is opened into the active model.
		/// </summary>
		private bool _yAxisUp;
		private string patientPath;
		private string rdvPath;
		private Classes.Patient patient;
		private OpenFileAddOn _openFileAddOn;
		/// <summary>
		/// Not written by any method in this partial.
		/// </summary>
		private Entity activeEntity;
		private BlinkManager blinkLeft;
		private BlinkManager blinkRight;
		private ClickMode currentMode;
		private string lastPositivePath;
		private bool smooth;
		private bool Editing;
		/// <summary>
		/// Point on xyzPlane where the last accepted left press hit an entity; set by
		/// Scene_OnMouseDown.
		/// </summary>
		private Point3D moveFrom;
		private bool reorientScenes = true;
		private Plane xyzPlane = Plane.XY; // XY plane
		private Mesh[] tempArrows;
		private Point3D centerOfArrows = Point3D.Origin;
		/// <summary>
		/// When false, Scene_OnMouseDown ignores presses, so no drag start is recorded.
		/// </summary>
		private bool move = true;
		/// <summary>
		/// Index of the entity under the cursor at the last accepted press; -1 when none was found.
		/// </summary>
		private int entityIndex = -1;
		/// <summary>
		/// Taken from resources in the constructor; their Completed handlers fill and empty
		/// wpImages.
		/// </summary>
		private Storyboard sbExpand, sbCollapse;
		private List<Point3D> footPoints;
		private string requestedType = "";

		#endregion


		#region REGION  ::: INITILISATION

		/// <summary>
		/// InitializeComponent must run first so Scene1, Scene2 and the resources exist before they
		/// are unlocked and looked up. If either storyboard resource is missing, TryFindResource
		/// returns null and subscribing to Completed throws.
		/// </summary>
		public MainScene(Classes.Patient _patient)
		{
			InitializeComponent();
			this.Scene1.Unlock(Classes.Tools.EyeShotKey);
			this.Scene2.Unlock(Classes.Tools.EyeShotKey);
			this.patient = _patient;
			this.sbExpand = (Storyboard)this.TryFindResource("sbExpand");
			this.sbCollapse = (Storyboard)this.TryFindResource("sbCollapse");
			this.sbExpand.Completed += this.SbExpand_Completed;
			this.sbCollapse.Completed += this.SbCollapse_Completed;
			this.currentMode = MainScene.ClickMode.AddObject;
		}

		/// <summary>
		/// Builds the folder paths from the patient: ID 12 with RDVID 3 gives PatientsRoot +
		/// "Patient_12\RDV_3". The parent folder is created before the appointment folder. Blink
		/// managers, direction arrows and materials are set up here rather than in the constructor.
		/// Both grids start hidden.
		/// </summary>
		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			patientPath = Tools.PatientsRoot + "Patient_" + patient.ID;
			rdvPath = patientPath + "\\RDV_" + patient.RDVID;
			if (!Directory.Exists(patientPath)) Directory.CreateDirectory(patientPath);
			if (!Directory.Exists(rdvPath)) Directory.CreateDirectory(rdvPath);
			lblShoeSize.Content = patient.ShoeSize.ToString();

			// Day/month/year order, for example 05/03/1980.
			lblBirthDate.Content = string.Format("{0:dd/MM/yyyy}", patient.BirthDate);
			lblPatient.Content = patient.Gender + " " + patient.FullName;
			lblHeight.Content = patient.Height.ToString() + " cm.";
			lblWeight.Content = patient.Weight.ToString() + " kg.";
			blinkLeft = new BlinkManager(Scene1, this);
			blinkRight = new BlinkManager(Scene2, this);
			CreateArrowsDirections(Scene1);
			CreateArrowsDirections(Scene2);
			AddMaterials();
			Scene1.ActiveViewport.OriginSymbol.Visible = false;
			Scene2.ActiveViewport.OriginSymbol.Visible = false;
			Scene1.ActiveViewport.Grid.AutoSize = true;
			Scene2.ActiveViewport.Grid.AutoSize = true;
			Scene1.ActiveViewport.Grid.Visible = false;
			Scene2.ActiveViewport.Grid.Visible = false;

		}

		/// <summary>
		/// Reads only the top level of MaterialRoot. A file yields a material only when Textures
		/// holds a .jpg with the same base name, for example "Cuir.xml" and Textures\Cuir.jpg give
		/// a material named "Cuir". Files without a matching texture are skipped.
		/// </summary>
		private void AddMaterials()
		{
			foreach (string item in Directory.GetFiles(Tools.MaterialRoot))
			{
				if (File.Exists(Tools.MaterialRoot + "\\Textures\\" + Path.GetFileNameWithoutExtension(item) + ".jpg"))
				{
					Material newMat = new Material(Path.GetFileNameWithoutExtension(item), new Bitmap(Tools.MaterialRoot + "\\Textures\\" + Path.GetFileNameWithoutExtension(item) + ".jpg"));
					Scene1.Materials.Add(newMat);
					// A second Material with its own Bitmap is built for Scene2 instead of reusing
					// the Scene1 instance.
					newMat = new Material(Path.GetFileNameWithoutExtension(item), new Bitmap(Tools.MaterialRoot + "\\Textures\\" + Path.GetFileNameWithoutExtension(item) + ".jpg"));
					Scene2.Materials.Add(newMat);
				}
			}

		}

		#endregion

		/// <summary>
		/// Runs after the collapse animation ends: thumbnails are removed and the borders reset
		/// only once the panel has closed. Clearing grdAnimation.Tag drops whatever the expanded
		/// panel was tied to.
		/// </summary>
		private void SbCollapse_Completed(object sender, EventArgs e)
		{
			wpImages.Children.Clear();
			this.InitBorders();
			grdAnimation.Tag = null;
		}

		/// <summary>
		/// Thumbnails are filled only after the expand animation finishes.
		/// </summary>
		private void SbExpand_Completed(object sender, EventArgs e)
		{
			this.FillImages();
		}

		/// <summary>
		/// Stores the switch state in the shared Tools.Transparency and recolours every entity in
		/// both models light gray. The alpha is 220 of 255 (about 86% opaque) when on and 255 when
		/// off. Any earlier colour on an entity is overwritten either way. Both models are
		/// invalidated so the change is drawn.
		/// </summary>
		private void rtbTransparency_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			Tools.Transparency = rtbTransparency.IsChecked == true;
			if (Tools.Transparency)
			{
				foreach (Entity item in Scene1.Entities)
				{
					item.Color = System.Drawing.Color.FromArgb(220, System.Drawing.Color.LightGray);
				}
				foreach (Entity item in Scene2.Entities)
				{
					item.Color =System.Drawing.Color.FromArgb(220, System.Drawing.Color.LightGray);
				}

			}
			else
			{
				foreach (Entity item in Scene1.Entities)
				{
					item.Color = System.Drawing.Color.FromArgb(255, System.Drawing.Color.LightGray);
				}
				foreach (Entity item in Scene2.Entities)
				{
					item.Color = System.Drawing.Color.FromArgb(255, System.Drawing.Color.LightGray);
				}

			}
			Scene1.Invalidate();
			Scene2.Invalidate();

		}

		/// <summary>
		/// Makes the pair behave like radio buttons. Clicking an already checked toggle would
		/// otherwise uncheck it, and the other one is always cleared. The sender and arguments are
		/// unused, so the mouse-up handlers pass null.
		/// </summary>
		private void LeftButton_OnClick(object sender, RoutedEventArgs e)
		{
			LeftButton.IsChecked = true;
			RightButton.IsChecked = !LeftButton.IsChecked;
		}

		private void RightButton_OnClick(object sender, RoutedEventArgs e)
		{
			RightButton.IsChecked = true;
			LeftButton.IsChecked = !RightButton.IsChecked;
		}

		/// <summary>
		/// Nothing is cleared unless the user answers Yes; the prompt shows the active model's
		/// Name.
		/// </summary>
		private void ButtonClearActiveScene_OnClick(object sender, RoutedEventArgs e)
		{
			if (System.Windows.Forms.MessageBox.Show("Voulez-vous rafraichir le scene?  " + ActiveScene.Name + "?", 
                "Clear Scne", System.Windows.Forms.MessageBoxButtons.YesNo, 
                System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
			{
				ClearScene(ActiveScene);
			}
		}
		
		/// <summary>
		/// Removes all entities, resets the camera to trimetric and redraws. The thumbnail panel is
		/// chosen by Name: only "Scene1" clears wpLeft, and any other name clears wpRight.
		/// </summary>
		private void ClearScene(Model model)
		{
			model.Entities.Clear();
			model.SetView(viewType.Trimetric);
			model.Invalidate();
			
			if (model.Name == "Scene1")
				wpLeft.Children.Clear();
			else
				wpRight.Children.Clear();
		}

		/// <summary>
		/// The dialog result is not checked, so a cancelled dialog is recognised by its empty
		/// FileName. CompileUserInterfaceElements rebuilds the viewport decorations so the new
		/// background is used before the redraw.
		/// </summary>
		private void btnSetBgToImage_Click(object sender, RoutedEventArgs e)
		{
			if (ActiveScene != null)
			{
				using (System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog())
				{
					dlg.Filter = "Fichiers images|*.jpg;*.png;*.bmp;*.jpeg;";
					dlg.Multiselect = false;
					dlg.ShowDialog();

					if (!string.IsNullOrEmpty(dlg.FileName))
					{
						ActiveScene.ActiveViewport.Background.Image = new BitmapImage(new Uri(dlg.FileName, UriKind.Absolute));
						//Set Background image
						ActiveScene.ActiveViewport.Background.StyleMode = backgroundStyleType.Image;
						((UIElement)ActiveScene.ActiveViewport.Background).ClipToBounds = true;
						this.ActiveScene.CompileUserInterfaceElements();
						this.ActiveScene.Invalidate();
					}
				}
			}
			else
			{
				System.Windows.Forms.MessageBox.Show("Veuillez-sélectionner la scène.");
			}
		}

		/// <summary>
		/// After a Yes, both models are written as STL with a 100x100 JPG thumbnail into the
		/// appointment folder. For example, RDVID 7 gives 7_Left.stl, 7_Left.jpg, 7_Right.stl and
		/// 7_Right.jpg. The replace prompt depends only on whether the left STL exists. No or
		/// Cancel there returns before anything is written.
		/// </summary>
		private void ButtonExport_OnClick(object sender, RoutedEventArgs e)
		{
			if (System.Windows.Forms.MessageBox.Show("Voulez-vous valider le modèle ?", 
                "PrideVik", System.Windows.Forms.MessageBoxButtons.YesNo, 
                System.Windows.Forms.MessageBoxIcon.Question) ==
								System.Windows.Forms.DialogResult.Yes)
			{
				if (!System.IO.Directory.Exists(rdvPath)) System.IO.Directory.CreateDirectory(rdvPath);
				string fileLeft = rdvPath + "\\" + patient.RDVID + "_Left.stl";
				string fileRight = rdvPath + "\\" + patient.RDVID + "_Right.stl";

				if (ActiveScene == null)
				{
					System.Windows.Forms.MessageBox.Show("Veuilles-sélectionner la scène.");
					return;
				}

				try
				{
					if (File.Exists(fileLeft))
					{
						if (System.Windows.Forms.MessageBox.Show("Le fichier existe déjà. Voulez-vous le remplacer?", "PrideVik", 
                            System.Windows.Forms.MessageBoxButtons.YesNoCancel, 
                            System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
						{
							// On replacement all four files are deleted first, each right-side
							// file only if present.
							File.Delete(fileLeft);
							if (File.Exists(fileRight)) File.Delete(fileRight);
							if (File.Exists(fileRight.Replace(".stl", ".jpg"))) File.Delete(fileRight.Replace(".stl", ".jpg"));
							if (File.Exists(fileLeft.Replace(".stl", ".jpg"))) File.Delete(fileLeft.Replace(".stl", ".jpg"));
						}
						else
							return;
					}
					// Zoom-fit, hidden grids and a trimetric view set the framing the thumbnails
					// are rendered with.
					Scene2.ZoomFit();
					Scene1.ZoomFit();

					Scene2.ActiveViewport.Grids[0].Visible = false;
					Scene1.ActiveViewport.Grids[0].Visible = false;
					Scene1.SetView(viewType.Trimetric);
					Scene2.SetView(viewType.Trimetric);

					WorkUnit wu1 = new WriteSTL(new WriteParams(Scene1), fileLeft, false);
					Scene1.StartWork(wu1);//write File STL
					
					//Save Image
					using (Bitmap b = Scene1.RenderToBitmap(new System.Drawing.Size(100, 100), true, true))
					{
						b.Save(fileLeft.Replace(".stl", ".jpg"));
					}
					
					WorkUnit wu2 = new WriteSTL(new WriteParams(Scene2), fileRight, false);
					Scene2.StartWork(wu2);//write File STL
					using (Bitmap b = Scene2.RenderToBitmap(new System.Drawing.Size(100, 100), true, true))
					{
						b.Save(fileRight.Replace(".stl", ".jpg"));
					}
				}
				catch (Exception ex)
				{
					// Any failure is reported through ParseError under "SaveModel"; the finally
					// block still runs.
					Classes.UserMethods.ParseError(ex, "SaveModel", true);
				}
				finally
				{
					// Grids come back only if the grid switch is on, whether the export succeeded
					// or failed.
					if (rtbGrids.IsChecked == true)
					{
						Scene2.ActiveViewport.Grids[0].Visible = true;
						Scene1.ActiveViewport.Grids[0].Visible = true;
					}
					brdMaterial.Visibility = Visibility.Visible;
				}
			}
		}

		/// <summary>
		/// Removes the first entity whose EntityData is not null, and at most one per call. A model
		/// with no such entity is left unchanged.
		/// </summary>
		private void RemoveBgObj(Model model)
		{
			try
			{
				Entity objBg = model.Entities.FirstOrDefault(ro => ro.EntityData != null);
				if (objBg != null)
					model.Entities.Remove(objBg);
			}
			catch (Exception ex)
			{
				Classes.UserMethods.ParseError(ex, "RemoveBgObj", true);
			}
		}

		/// <summary>
		/// Loads an Eyeshot .eye file into the active model after clearing it and its thumbnail
		/// panel. The add-on attached to the dialog supplies the content option, which is cast to
		/// the reader's content type. The add-on is subscribed before the dialog opens. It is
		/// unsubscribed and disposed after a normal return, whether or not OK was chosen.
		/// </summary>
		private void btnOpenModel_Click(object sender, RoutedEventArgs e)
		{
			if (ActiveScene == null)
			{
				System.Windows.Forms.MessageBox.Show("Veuillez-sélectionner la scène.");
				return;
			}

			try
			{
				using (System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog())
				{
					ofd.Filter = "Eyeshot (*.eye)|*.eye";
					ofd.Multiselect = false;
					ofd.AddExtension = true;
					ofd.RestoreDirectory = false;
					ofd.CheckFileExists = true;
					ofd.CheckPathExists = true;
					ofd.DereferenceLinks = true;

					_openFileAddOn = new OpenFileAddOn();
					_openFileAddOn.EventFileNameChanged += OpenFileAddOn_EventFileNameChanged;
					if (ofd.ShowDialog(_openFileAddOn) == System.Windows.Forms.DialogResult.OK)
					{
						this._yAxisUp = false;

						// The thumbnail panel is picked by Name, as in ClearScene.
						ActiveScene.Clear();
						if (ActiveScene.Name == "Scene1")
							wpLeft.Children.Clear();
						else
							wpRight.Children.Clear();

						ReadFile rf = new ReadFile(ofd.FileName, (devDept.Serialization.contentType)_openFileAddOn.ContentOption);
						// View and zoom are set after the read so the camera frames the loaded
						// content.
						this.ActiveScene.StartWork(rf);
						this.ActiveScene.SetView(viewType.Trimetric);
						this.ActiveScene.ZoomFit();
						this.ActiveScene.Invalidate();
					}

					_openFileAddOn.EventFileNameChanged -= OpenFileAddOn_EventFileNameChanged;
					_openFileAddOn.Dispose();
					_openFileAddOn = null;
				}
			}
			catch (Exception ex)
			{
				Classes.UserMethods.ParseError(ex, "OpenModel", true);
			}

		}

		/// <summary>
		/// Fits only the active model, then renders both models to a square bitmap whose side is
		/// the active model's ActualWidth truncated to int; 640.7 gives 640x640.
		/// </summary>
		private void btnPrintReport_Click(object sender, RoutedEventArgs e)
		{
			ActiveScene.ZoomFit();
			this.Scene1.RenderToBitmap(new System.Drawing.Size((int)ActiveScene.ActualWidth, (int)ActiveScene.ActualWidth));
			this.Scene2.RenderToBitmap(new System.Drawing.Size((int)ActiveScene.ActualWidth, (int)ActiveScene.ActualWidth));

		}

		/// <summary>
		/// Only the first grid of each viewport is switched, and both models always follow the same
		/// state.
		/// </summary>
		private void rtbGrids_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			if (rtbGrids.IsChecked == true)
			{
				Scene2.ActiveViewport.Grids[0].Visible = true;
				Scene1.ActiveViewport.Grids[0].Visible = true;
			}
			else
			{
				Scene2.ActiveViewport.Grids[0].Visible = false;
				Scene1.ActiveViewport.Grids[0].Visible = false;
			}
		}

		/// <summary>
		/// A right-button release on either model shows the move controls.
		/// </summary>
		private void Scene1_OnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
		{
			this.ShowMoveControls();
		}

		private void Scene2_OnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
		{
			this.ShowMoveControls();
		}

		/// <summary>
		/// A left-button release makes the clicked model active by reusing the toggle handlers.
		/// </summary>
		private void Scene1_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			this.LeftButton_OnClick(null, null);
		}

		private void Scene2_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			this.RightButton_OnClick(null, null);
		}

		/// <summary>
		/// Records where a drag would start. It returns early unless moving is enabled, the left
		/// button is down, no Eyeshot action mode such as zoom or pan is running, and the cursor is
		/// off the viewport toolbar. The mouse point is converted to a System.Drawing point for the
		/// hit test. ScreenToPlane projects it onto the XY plane into moveFrom. Errors are reported
		/// under "ScneMouseDown".
		/// </summary>
		private void Scene_OnMouseDown(object sender, MouseButtonEventArgs e)
		{
			try
			{
				System.Drawing.Point p = RenderContextUtility.ConvertPoint(((Model)sender).GetMousePosition(e));

				if (!this.move || e.LeftButton != MouseButtonState.Pressed || ((Model)sender).ActionMode != actionType.None ||
						((Model)sender).ActiveViewport.ToolBar.Contains(p))
					return;

				this.entityIndex = ((Model)sender).GetEntityUnderMouseCursor(p);
				if (this.entityIndex < 0)
					return;

				((Model)sender).ScreenToPlane(p, this.xyzPlane, out this.moveFrom);

			}
			catch (Exception ex)
			{
				Classes.UserMethods.ParseError(ex, "ScneMouseDown", true);
			}
		}

		/// <summary>
		/// Toggles the object manipulator on the active model. While Editing, a click turns the
		/// manipulator off without calling Apply. Otherwise it starts only when exactly one entity
		/// is selected; any other count leaves Editing false.
		/// </summary>
		private void ActiveScene_Click()
		{
			if (Editing)
			{
				ActiveScene.ObjectManipulator.IsEnabled = false;
				Editing = false;
			}
			else
			{
				Entity selected = GetSelectedEntity(out int count);

				if (count == 1)
				{
					Editing = true;

					Transformation trs = null;
					bool isBlock = true;
					Point3D pos = null;
									
					// A Point3D in EntityData becomes the manipulator's position and the entity is
					// treated as a non-block. For example (10, 0, 5) gives Translation(10, 0, 5).
					// Anything else starts at Identity as a block.
					if (selected.EntityData is Point3D)
					{
						isBlock = false;
						pos = (Point3D)selected.EntityData;
					}

					if (pos != null)
					{
						trs = new Translation(pos.X, pos.Y, pos.Z);
					}
					else
					{
						trs = new Identity();
					}

					ActiveScene.ObjectManipulator.Enable(trs, isBlock);
				}
			}
			ActiveScene.Invalidate();
		}

		/// <summary>
		/// While Editing, commits the manipulator's transform with Apply, then calls Regen so the
		/// moved entities are rebuilt before the redraw. Otherwise the selection is passed to
		/// SetSelectionAsCurrent.
		/// </summary>
		private void ActiveScene_DoubleClick()
		{
			if (Editing)
			{
				ActiveScene.ObjectManipulator.Apply();
				ActiveScene.Entities.Regen();
				Editing = false;
			}
			else
				ActiveScene.SetSelectionAsCurrent();

			ActiveScene.Invalidate();
		}

		/// <summary>
		/// Only the first newly added item is used, and pure deselections change nothing. With
		/// blinking on, the left blink manager restarts on that item with 500 passed to StartBlink.
		/// Thumbnails are then reset and the Border whose Tag is the same Entity instance gets a
		/// yellow border 4 thick. Each child of wpLeft is cast to Border, so another child type
		/// throws and is reported under "Select3DObj1".
		/// </summary>
		private void Scene1_SelectionChanged(object sender, devDept.Eyeshot.Environment.SelectionChangedEventArgs e)
		{
			try
			{
				if (e.AddedItems.Count > 0)
				{
					if (Tools.BlinkActivated)
					{
						blinkLeft.StopBlink();
						blinkLeft.selectedItem = e.AddedItems[0];
						blinkLeft.StartBlink(500);
						blinkLeft.CurrentScene.Invalidate();
					}
					ResetLittleBorders(wpLeft);
					foreach (Border item in wpLeft.Children)
					{
						if ((e.AddedItems[0].Item as Entity) == (item.Tag as Entity))
						{
							item.BorderThickness = new Thickness(4);
							item.BorderBrush = new SolidColorBrush(Colors.Yellow);
							break;
						}
					}
				}
			}
			catch (Exception ex)
			{
				Classes.UserMethods.ParseError(ex, "Select3DObj1", true);
			}
		}

		/// <summary>
		/// Mirrors Scene1_SelectionChanged for the right model, using blinkRight and wpRight, and
		/// reports errors under "Select3DObj2".
		/// </summary>
		private void Scene2_SelectionChanged(object sender, devDept.Eyeshot.Environment.SelectionChangedEventArgs e)
		{
			try
			{
				if (e.AddedItems.Count > 0)
				{
					if (Tools.BlinkActivated)
					{
						blinkRight.StopBlink();
						blinkRight.selectedItem = e.AddedItems[0];
						blinkRight.StartBlink(500);
						blinkRight.CurrentScene.Invalidate();
					}
					ResetLittleBorders(wpRight);

					foreach (Border item in wpRight.Children)
					{
						if ((e.AddedItems[0].Item as Entity) == (item.Tag as Entity))
						{
							item.BorderThickness = new Thickness(4);
							item.BorderBrush = new SolidColorBrush(Colors.Yellow);
							break;
						}
					}
				}
			}
			catch (Exception ex)
			{
				Classes.UserMethods.ParseError(ex, "Select3DObj2", true);
			}
		}

	}

}
#pragma warning restore 1591
