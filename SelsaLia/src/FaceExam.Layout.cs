/*
 * Builds the control's whole visual tree in code and hooks its events to handlers of the partial
 * class, so InitializeComponent must run before any of these fields is read. A root grid puts the
 * consultation validator under a two-column layout. The left column is a Viewbox with a
 * single-cell grid of stacked body-diagram images. The right column holds a caption, a tab control
 * with joint, muscle and interrogatory tabs, a summary area, a footer and two overlays. Every
 * left/right item sends TextChanged to CommentChanged and sends its left and right clicks to its
 * own handlers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PodosatControls.SecondaryControls.Examinations;
using PodosatControls.SecondaryControls.Validation;

namespace SelsaLia
{ 
	public partial class FaceExam : UserControl
	{
		/// <summary>
		/// Holds cvValidator and Layoutroot in the same cell; Layoutroot is added second, so it
		/// draws above the validator.
		/// </summary>
		internal Grid grdMainContainer;
		internal ConsultationValidator cvValidator;
		internal Grid Layoutroot;
		/// <summary>
		/// Scales grdLeft to fit column 0 of Layoutroot.
		/// </summary>
		internal Viewbox vbMain;
		internal Grid grdLeft;
		/// <summary>
		/// Render transform of grdLeft, applied after layout, so changing its scale does not change
		/// the size the Viewbox measures.
		/// </summary>
		internal ScaleTransform MyTransform;

		/// <summary>
		/// Every image down to img_Extensor_G1 shares grdLeft's only cell, so images created later
		/// draw over earlier ones.
		/// </summary>
		internal Image imgGenuvarrumPlusLeft;
		internal Image imgGenuvarrumPlusRight;
		internal Image imgGenuvarrumLeft;
		internal Image imgGenuvarrumRight;
		internal Image imgGenuvalgumPlusLeft;
		internal Image imgGenuvalgumPlusRight;
		internal Image imgGenuvalgumLeft;
		internal Image imgGenuvalgumRight;
		internal Image imgLegNormalLeft;
		internal Image imgLegNormalRight;
		internal Image imgStomacNormal;
		internal Image imgStomacRight;
		internal Image imgStomacLeft;
		internal Image imgChestRight;
		internal Image imgChestLeft;
		internal Image imgChestNormal;
		internal Image imgShoulderLeft;
		internal Image imgShoulderRight;
		internal Image imgShoulderNormal;
		internal Image imgHeadNormal;
		internal Image imgHeadLeft;
		internal Image imgHeadRight;
		internal Image imgUpRightMiddle;
		internal Image imgUpLeftMiddle;
		internal Image imgShoulderRightArrow;
		internal Image imgShoulderLeftArrow;
		internal Image imgBassinRightArrow;
		internal Image imgBassinLeftArrow;
		internal Image imgScolioticLeftArrow;
		internal Image imgScolioticRightArrow;
		internal Image img_Sterno_D1;
		internal Image img_Sterno_G1;
		internal Image img_Scalene_D1;
		internal Image img_Scalene_G1;
		internal Image img_Iliopsoa_D1;
		internal Image img_Iliopsoa_G1;
		internal Image img_GMCAdductors_D1;
		internal Image img_GMCAdductors_G1;
		internal Image img_Sartorius_D1;
		internal Image img_Sartorius_G1;
		internal Image img_Gracile_D1;
		internal Image img_Gracile_G1;
		internal Image img_Quadriceps_D1;
		internal Image img_Quadriceps_G1;
		internal Image img_Tenser_D1;
		internal Image img_Tenser_G1;
		internal Image img_Tendon_D1;
		internal Image img_Tendon_G1;
		internal Image img_Ligament_D1;
		internal Image img_Ligament_G1;
		internal Image img_Patte_D1;
		internal Image img_Patte_G1;
		internal Image img_Tibial_D1;
		internal Image img_Tibial_G1;
		internal Image img_Extensor_D1;
		internal Image img_Extensor_G1;

		/// <summary>
		/// Column 1 of Layoutroot: an auto-height caption row above a star row holding brdTabs.
		/// </summary>
		internal Grid grdDos;
		internal Label lblExamFaceCaption;
		internal Border brdTabs;
		/// <summary>
		/// Row 0 (star) holds the tab line, auto rows 1 and 2 hold the summary and footer, and the
		/// two overlays span all three rows.
		/// </summary>
		internal Grid grdSecond;
		/// <summary>
		/// tbTabs, btnReinit, spEditSave and tbExamDate share this cell and are kept apart only by
		/// their alignments.
		/// </summary>
		internal Grid grdTabline;
		internal TabControl tbTabs;

		internal TabItem tbArticulations;
		internal ScrollViewer scvArticulations;
		internal TextBlock tbSuperior;
		internal WrapPanel wpSuperior;
		internal ucLeftRight lbl_IncTete;
		internal ucLeftRight lbl_HeadHeight;
		internal ucLeftRight lbl_ShoulderTranslation;
		internal ucLeftRight lbl_ScolAttitude;
		internal TextBlock tbInferior;
		internal WrapPanel wpInferior;
		internal ucLeftRight lbl_EpineIliaqFace;
		internal ucLeftRight lbl_BassinTranslation;
		internal ucLeftRight lbl_Genuvarrum;
		internal ucLeftRight lbl_Genuvarrum_Plus;
		internal ucLeftRight lbl_Genuvalgum;
		internal ucLeftRight lbl_Genuvalgum_Plus;
		internal TextBlock tbInegalite;
		/// <summary>
		/// Its ValueChanged is subscribed through a RadRangeBase cast.
		/// </summary>
		internal Telerik.Windows.Controls.RadNumericUpDown nuIlmi;
		internal TextBlock txtInequality;
		/// <summary>
		/// Reacts on DropDownClosed, not on a selection change.
		/// </summary>
		internal ComboBox CMBX;

		internal TabItem tbMuscles;
		internal ScrollViewer scvMuscles;
		internal TextBlock tbMuscleSuperior;
		internal WrapPanel wpMuscleSuperior;
		internal ucLeftRight lbl_Sterno;
		internal ucLeftRight lbl_Scalene;
		internal ucLeftRight lbl_Iliopsoa;
		internal TextBlock tbMuscleInferior;
		internal WrapPanel wpMuscleInferior;
		internal ucLeftRight lbl_GMCAdductors;
		internal ucLeftRight lbl_Sartorius;
		internal ucLeftRight lbl_Tenser;
		internal ucLeftRight lbl_Quadriceps;
		internal ucLeftRight lbl_Gracile;
		internal ucLeftRight lbl_Tendon;
		internal ucLeftRight lbl_Ligament;
		internal ucLeftRight lbl_Patte;
		internal ucLeftRight lbl_Tibial;
		internal TextBlock tbMusclePlantaire;
		internal WrapPanel wpMuclePlantaire;
		internal ucLeftRight lbl_Extensor;

		internal TabItem tbInterrogatory;
		/// <summary>
		/// Left without children here.
		/// </summary>
		internal Grid grdInterrogatory;

		internal Button btnReinit;
		internal StackPanel spEditSave;
		internal Button btnEdit;
		internal Button btnSave;
		internal TextBlock tbExamDate;

		internal Grid grdSummary;
		internal ScrollViewer schSummary;
		internal WrapPanel wpSummary;
		internal TextBox txtSummaryComment;
		internal StackPanel spSummaryImages;

		internal TextBlock tbComment;
		internal TextBox txtTitle;
		internal Image imgPrint;
		internal Image ImgComparedPrint;
		internal TextBlock tbExamCreatedDate;
		internal PrintingChoice ucChoice;
		internal StackPanel spOptions;
		internal Image imgOpenExam;
		internal Image imgPhoto;
		internal Image imgCompare;
		internal StackPanel spImages;
		/// <summary>
		/// Added after the summary and footer, so it covers them when visible.
		/// </summary>
		internal Border brdImageCompare;
		internal Grid grdCompare;
		/// <summary>
		/// Added last to grdSecond, so it draws above brdImageCompare as well.
		/// </summary>
		internal Border brdPopup;

		/// <summary>
		/// Builds the layout of the control and hooks its events
		/// </summary>
		public void InitializeComponent()
		{
			this.Loaded += UserControl_Loaded;

			grdMainContainer = new Grid();
			this.Content = grdMainContainer;

			cvValidator = new ConsultationValidator();
			cvValidator.Validated += cvValidator_Validated;
			cvValidator.Next += cvValidator_Next;
			grdMainContainer.Children.Add(cvValidator);

			Layoutroot = new Grid();
			Layoutroot.ColumnDefinitions.Add(new ColumnDefinition());
			Layoutroot.ColumnDefinitions.Add(new ColumnDefinition());
			grdMainContainer.Children.Add(Layoutroot);

			//Body diagram
			vbMain = new Viewbox();
			Grid.SetColumn(vbMain, 0);
			Layoutroot.Children.Add(vbMain);

			grdLeft = new Grid();
			MyTransform = new ScaleTransform();
			grdLeft.RenderTransform = MyTransform;
			vbMain.Child = grdLeft;

			imgGenuvarrumPlusLeft = AddImage(grdLeft);
			imgGenuvarrumPlusRight = AddImage(grdLeft);
			imgGenuvarrumLeft = AddImage(grdLeft);
			imgGenuvarrumRight = AddImage(grdLeft);
			imgGenuvalgumPlusLeft = AddImage(grdLeft);
			imgGenuvalgumPlusRight = AddImage(grdLeft);
			imgGenuvalgumLeft = AddImage(grdLeft);
			imgGenuvalgumRight = AddImage(grdLeft);
			imgLegNormalLeft = AddImage(grdLeft);
			imgLegNormalRight = AddImage(grdLeft);
			imgStomacNormal = AddImage(grdLeft);
			imgStomacRight = AddImage(grdLeft);
			imgStomacLeft = AddImage(grdLeft);
			imgChestRight = AddImage(grdLeft);
			imgChestLeft = AddImage(grdLeft);
			imgChestNormal = AddImage(grdLeft);
			imgShoulderLeft = AddImage(grdLeft);
			imgShoulderRight = AddImage(grdLeft);
			imgShoulderNormal = AddImage(grdLeft);
			imgHeadNormal = AddImage(grdLeft);
			imgHeadLeft = AddImage(grdLeft);
			imgHeadRight = AddImage(grdLeft);
			imgUpRightMiddle = AddImage(grdLeft);
			imgUpLeftMiddle = AddImage(grdLeft);
			imgShoulderRightArrow = AddImage(grdLeft);
			imgShoulderLeftArrow = AddImage(grdLeft);
			imgBassinRightArrow = AddImage(grdLeft);
			imgBassinLeftArrow = AddImage(grdLeft);
			imgScolioticLeftArrow = AddImage(grdLeft);
			imgScolioticRightArrow = AddImage(grdLeft);
			img_Sterno_D1 = AddImage(grdLeft);
			img_Sterno_G1 = AddImage(grdLeft);
			img_Scalene_D1 = AddImage(grdLeft);
			img_Scalene_G1 = AddImage(grdLeft);
			img_Iliopsoa_D1 = AddImage(grdLeft);
			img_Iliopsoa_G1 = AddImage(grdLeft);
			img_GMCAdductors_D1 = AddImage(grdLeft);
			img_GMCAdductors_G1 = AddImage(grdLeft);
			img_Sartorius_D1 = AddImage(grdLeft);
			img_Sartorius_G1 = AddImage(grdLeft);
			img_Gracile_D1 = AddImage(grdLeft);
			img_Gracile_G1 = AddImage(grdLeft);
			img_Quadriceps_D1 = AddImage(grdLeft);
			img_Quadriceps_G1 = AddImage(grdLeft);
			img_Tenser_D1 = AddImage(grdLeft);
			img_Tenser_G1 = AddImage(grdLeft);
			img_Tendon_D1 = AddImage(grdLeft);
			img_Tendon_G1 = AddImage(grdLeft);
			img_Ligament_D1 = AddImage(grdLeft);
			img_Ligament_G1 = AddImage(grdLeft);
			img_Patte_D1 = AddImage(grdLeft);
			img_Patte_G1 = AddImage(grdLeft);
			img_Tibial_D1 = AddImage(grdLeft);
			img_Tibial_G1 = AddImage(grdLeft);
			img_Extensor_D1 = AddImage(grdLeft);
			img_Extensor_G1 = AddImage(grdLeft);

			//Right part : caption and tabs
			grdDos = new Grid();
			grdDos.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grdDos.RowDefinitions.Add(new RowDefinition());
			Grid.SetColumn(grdDos, 1);
			Layoutroot.Children.Add(grdDos);

			lblExamFaceCaption = new Label();
			Grid.SetRow(lblExamFaceCaption, 0);
			grdDos.Children.Add(lblExamFaceCaption);

			brdTabs = new Border();
			Grid.SetRow(brdTabs, 1);
			grdDos.Children.Add(brdTabs);

			grdSecond = new Grid();
			grdSecond.RowDefinitions.Add(new RowDefinition());
			grdSecond.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grdSecond.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			brdTabs.Child = grdSecond;

			grdTabline = new Grid();
			Grid.SetRow(grdTabline, 0);
			grdSecond.Children.Add(grdTabline);

			tbTabs = new TabControl();
			tbTabs.SelectionChanged += tbTabs_SelectionChanged;
			grdTabline.Children.Add(tbTabs);

			//Articulations tab
			tbArticulations = new TabItem();
			tbTabs.Items.Add(tbArticulations);

			scvArticulations = new ScrollViewer();
			tbArticulations.Content = scvArticulations;

			StackPanel spArticulations = new StackPanel();
			scvArticulations.Content = spArticulations;

			tbSuperior = new TextBlock();
			spArticulations.Children.Add(tbSuperior);

			wpSuperior = new WrapPanel();
			spArticulations.Children.Add(wpSuperior);

			lbl_IncTete = AddLeftRight(wpSuperior);
			lbl_IncTete.TextChanged += CommentChanged;
			lbl_IncTete.LeftClicked += ucLeftRight_LIncTete;
			lbl_IncTete.RightClicked += ucLeftRight_RIncTete;

			lbl_HeadHeight = AddLeftRight(wpSuperior);
			lbl_HeadHeight.TextChanged += CommentChanged;
			lbl_HeadHeight.LeftClicked += ucLeftRight_LHeadHeight;
			lbl_HeadHeight.RightClicked += ucLeftRight_RHeadHeight;

			lbl_ShoulderTranslation = AddLeftRight(wpSuperior);
			lbl_ShoulderTranslation.TextChanged += CommentChanged;
			lbl_ShoulderTranslation.LeftClicked += ucLeftRight_LShoulderTranslation;
			lbl_ShoulderTranslation.RightClicked += ucLeftRight_RShoulderTranslation;

			lbl_ScolAttitude = AddLeftRight(wpSuperior);
			lbl_ScolAttitude.TextChanged += CommentChanged;
			lbl_ScolAttitude.LeftClicked += ucLeftRight_LScolAttitude;
			lbl_ScolAttitude.RightClicked += ucLeftRight_RScolAttitude;

			tbInferior = new TextBlock();
			spArticulations.Children.Add(tbInferior);

			wpInferior = new WrapPanel();
			spArticulations.Children.Add(wpInferior);

			lbl_EpineIliaqFace = AddLeftRight(wpInferior);
			lbl_EpineIliaqFace.TextChanged += CommentChanged;
			lbl_EpineIliaqFace.LeftClicked += ucLeftRight_LEpineIliaq;
			lbl_EpineIliaqFace.RightClicked += ucLeftRight_REpineIliaq;

			lbl_BassinTranslation = AddLeftRight(wpInferior);
			lbl_BassinTranslation.TextChanged += CommentChanged;
			lbl_BassinTranslation.LeftClicked += ucLeftRight_LBassinTranslation;
			lbl_BassinTranslation.RightClicked += ucLeftRight_RBassinTranslation;

			lbl_Genuvarrum = AddLeftRight(wpInferior);
			lbl_Genuvarrum.TextChanged += CommentChanged;
			lbl_Genuvarrum.LeftClicked += ucLeftRight_LGenuvarrum;
			lbl_Genuvarrum.RightClicked += ucLeftRight_RGenuvarrum;

			lbl_Genuvarrum_Plus = AddLeftRight(wpInferior);
			lbl_Genuvarrum_Plus.TextChanged += CommentChanged;
			lbl_Genuvarrum_Plus.LeftClicked += ucLeftRight_LGenuvarrumPlus;
			lbl_Genuvarrum_Plus.RightClicked += ucLeftRight_RGenuvarrumPlus;

			lbl_Genuvalgum = AddLeftRight(wpInferior);
			lbl_Genuvalgum.TextChanged += CommentChanged;
			lbl_Genuvalgum.LeftClicked += ucLeftRight_LGenuvalgum;
			lbl_Genuvalgum.RightClicked += ucLeftRight_RGenuvalgum;

			lbl_Genuvalgum_Plus = AddLeftRight(wpInferior);
			lbl_Genuvalgum_Plus.TextChanged += CommentChanged;
			lbl_Genuvalgum_Plus.LeftClicked += ucLeftRight_LGenuvalgumPlus;
			lbl_Genuvalgum_Plus.RightClicked += ucLeftRight_RGenuvalgumPlus;

			tbInegalite = new TextBlock();
			spArticulations.Children.Add(tbInegalite);

			StackPanel spInequality = new StackPanel { Orientation = Orientation.Horizontal };
			spArticulations.Children.Add(spInequality);

			nuIlmi = new Telerik.Windows.Controls.RadNumericUpDown();
			((Telerik.Windows.Controls.RadRangeBase)nuIlmi).ValueChanged += RadNumericUpDown_ValueChanged;
			spInequality.Children.Add(nuIlmi);

			txtInequality = new TextBlock();
			spInequality.Children.Add(txtInequality);

			CMBX = new ComboBox();
			CMBX.DropDownClosed += CMBX_DropDownClosed;
			spInequality.Children.Add(CMBX);

			//Muscles tab
			tbMuscles = new TabItem();
			tbTabs.Items.Add(tbMuscles);

			scvMuscles = new ScrollViewer();
			tbMuscles.Content = scvMuscles;

			StackPanel spMuscles = new StackPanel();
			scvMuscles.Content = spMuscles;

			tbMuscleSuperior = new TextBlock();
			spMuscles.Children.Add(tbMuscleSuperior);

			wpMuscleSuperior = new WrapPanel();
			spMuscles.Children.Add(wpMuscleSuperior);

			lbl_Sterno = AddLeftRight(wpMuscleSuperior);
			lbl_Sterno.TextChanged += CommentChanged;
			lbl_Sterno.LeftClicked += ucLeftRight_LSterno;
			lbl_Sterno.RightClicked += ucLeftRight_RSterno;

			lbl_Scalene = AddLeftRight(wpMuscleSuperior);
			lbl_Scalene.TextChanged += CommentChanged;
			lbl_Scalene.LeftClicked += ucLeftRight_LScalene;
			lbl_Scalene.RightClicked += ucLeftRight_RScalene;

			lbl_Iliopsoa = AddLeftRight(wpMuscleSuperior);
			lbl_Iliopsoa.TextChanged += CommentChanged;
			lbl_Iliopsoa.LeftClicked += ucLeftRight_LIliopsoa;
			lbl_Iliopsoa.RightClicked += ucLeftRight_RIliopsoa;

			tbMuscleInferior = new TextBlock();
			spMuscles.Children.Add(tbMuscleInferior);

			wpMuscleInferior = new WrapPanel();
			spMuscles.Children.Add(wpMuscleInferior);

			lbl_GMCAdductors = AddLeftRight(wpMuscleInferior);
			lbl_GMCAdductors.TextChanged += CommentChanged;
			lbl_GMCAdductors.LeftClicked += ucLeftRight_LGMCAdductors;
			lbl_GMCAdductors.RightClicked += ucLeftRight_RGMCAdductors;

			lbl_Sartorius = AddLeftRight(wpMuscleInferior);
			lbl_Sartorius.TextChanged += CommentChanged;
			lbl_Sartorius.LeftClicked += ucLeftRight_LSartorius;
			lbl_Sartorius.RightClicked += ucLeftRight_RSartorius;

			lbl_Tenser = AddLeftRight(wpMuscleInferior);
			lbl_Tenser.TextChanged += CommentChanged;
			lbl_Tenser.LeftClicked += ucLeftRight_LTenser;
			lbl_Tenser.RightClicked += ucLeftRight_RTenser;

			lbl_Quadriceps = AddLeftRight(wpMuscleInferior);
			lbl_Quadriceps.TextChanged += CommentChanged;
			lbl_Quadriceps.LeftClicked += ucLeftRight_LQuadriceps;
			lbl_Quadriceps.RightClicked += ucLeftRight_RQuadriceps;

			lbl_Gracile = AddLeftRight(wpMuscleInferior);
			lbl_Gracile.TextChanged += CommentChanged;
			lbl_Gracile.LeftClicked += ucLeftRight_LGracile;
			lbl_Gracile.RightClicked += ucLeftRight_RGracile;

			lbl_Tendon = AddLeftRight(wpMuscleInferior);
			lbl_Tendon.TextChanged += CommentChanged;
			lbl_Tendon.LeftClicked += ucLeftRight_LTendon;
			lbl_Tendon.RightClicked += ucLeftRight_RTendon;

			lbl_Ligament = AddLeftRight(wpMuscleInferior);
			lbl_Ligament.TextChanged += CommentChanged;
			lbl_Ligament.LeftClicked += ucLeftRight_LLigament;
			lbl_Ligament.RightClicked += ucLeftRight_RLigament;

			lbl_Patte = AddLeftRight(wpMuscleInferior);
			lbl_Patte.TextChanged += CommentChanged;
			lbl_Patte.LeftClicked += ucLeftRight_LPatte;
			lbl_Patte.RightClicked += ucLeftRight_RPatte;

			lbl_Tibial = AddLeftRight(wpMuscleInferior);
			lbl_Tibial.TextChanged += CommentChanged;
			lbl_Tibial.LeftClicked += ucLeftRight_LTibial;
			lbl_Tibial.RightClicked += ucLeftRight_RTibial;

			tbMusclePlantaire = new TextBlock();
			spMuscles.Children.Add(tbMusclePlantaire);

			wpMuclePlantaire = new WrapPanel();
			spMuscles.Children.Add(wpMuclePlantaire);

			lbl_Extensor = AddLeftRight(wpMuclePlantaire);
			lbl_Extensor.TextChanged += CommentChanged;
			lbl_Extensor.LeftClicked += ucLeftRight_LCEOrteils;
			lbl_Extensor.RightClicked += ucLeftRight_RCEOrteils;

			//Interrogatory tab
			tbInterrogatory = new TabItem();
			tbTabs.Items.Add(tbInterrogatory);

			grdInterrogatory = new Grid();
			tbInterrogatory.Content = grdInterrogatory;

			//Tab line buttons
			btnReinit = new Button { HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Top };
			btnReinit.Click += btnReinit_Click;
			grdTabline.Children.Add(btnReinit);

			spEditSave = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Bottom };
			grdTabline.Children.Add(spEditSave);

			btnEdit = new Button();
			btnEdit.Click += btnEdit_Click;
			spEditSave.Children.Add(btnEdit);

			btnSave = new Button();
			btnSave.Click += btnSave_Click;
			spEditSave.Children.Add(btnSave);

			tbExamDate = new TextBlock { HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Bottom };
			grdTabline.Children.Add(tbExamDate);

			//Summary
			grdSummary = new Grid();
			Grid.SetRow(grdSummary, 1);
			grdSecond.Children.Add(grdSummary);

			schSummary = new ScrollViewer();
			grdSummary.Children.Add(schSummary);

			wpSummary = new WrapPanel();
			schSummary.Content = wpSummary;

			txtSummaryComment = new TextBox();
			wpSummary.Children.Add(txtSummaryComment);

			spSummaryImages = new StackPanel();
			wpSummary.Children.Add(spSummaryImages);

			//Footer : title, printing and options
			StackPanel spFooter = new StackPanel { Orientation = Orientation.Horizontal };
			Grid.SetRow(spFooter, 2);
			grdSecond.Children.Add(spFooter);

			tbComment = new TextBlock();
			spFooter.Children.Add(tbComment);

			txtTitle = new TextBox();
			txtTitle.TextChanged += txtTitle_TextChanged;
			spFooter.Children.Add(txtTitle);

			imgPrint = AddImage(spFooter);
			imgPrint.MouseLeftButtonUp += imgPrint_MouseLeftButtonUp;

			ImgComparedPrint = AddImage(spFooter);
			ImgComparedPrint.MouseLeftButtonUp += ImgComparedPrint_MouseLeftButtonUp;

			tbExamCreatedDate = new TextBlock();
			spFooter.Children.Add(tbExamCreatedDate);

			ucChoice = new PrintingChoice();
			ucChoice.PrintClicked += ucChoice_PrintClicked;
			ucChoice.AddToQueueClicked += ucChoice_AddToQueueClicked;
			spFooter.Children.Add(ucChoice);

			spOptions = new StackPanel { Orientation = Orientation.Horizontal };
			spFooter.Children.Add(spOptions);

			imgOpenExam = AddImage(spOptions);
			imgOpenExam.MouseLeftButtonUp += imgOpenExam_MouseLeftButtonUp;

			ExamOptions examOptions = new ExamOptions();
			examOptions.BurgerClicked += ExamOptions_BurgerClicked;
			examOptions.CloneClicked += ExamOptions_CloneClicked;
			examOptions.CloseClicked += ExamOptions_CloseClicked;
			spOptions.Children.Add(examOptions);

			imgPhoto = AddImage(spOptions);
			imgPhoto.MouseLeftButtonUp += imgPhoto_MouseLeftButtonUp;

			imgCompare = AddImage(spOptions);
			imgCompare.MouseLeftButtonUp += imgCompare_MouseLeftButtonUp;

			spImages = new StackPanel();
			spFooter.Children.Add(spImages);

			//Overlays
			brdImageCompare = new Border();
			Grid.SetRowSpan(brdImageCompare, 3);
			grdSecond.Children.Add(brdImageCompare);

			grdCompare = new Grid();
			brdImageCompare.Child = grdCompare;

			brdPopup = new Border();
			Grid.SetRowSpan(brdPopup, 3);
			grdSecond.Children.Add(brdPopup);
		}//end of InitializeComponent

		/// <summary>
		/// Appends a new Image to pParent and returns it; the call order sets drawing order in a
		/// shared cell.
		/// </summary>
		private static Image AddImage(Panel pParent)
		{
			Image image = new Image();
			pParent.Children.Add(image);
			return image;
		}//end of AddImage

		/// <summary>
		/// Appends a new ucLeftRight to pParent and returns it, so the caller can wire its events.
		/// </summary>
		private static ucLeftRight AddLeftRight(Panel pParent)
		{
			ucLeftRight leftRight = new ucLeftRight();
			pParent.Children.Add(leftRight);
			return leftRight;
		}//end of AddLeftRight

	}//End of partial class
}//End of Namespace
