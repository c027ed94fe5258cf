/*
 * Builds the exam control's whole visual tree in code and wires each interactive element to its
 * handler method. The root Border holds a Grid that layers several parts. One is a Viewbox-scaled
 * body drawing built from stacked images. Another is a tabbed panel of left/right controls for
 * joints and muscles, with edit, save, summary and print elements. The rest are the printing
 * choice, the option icons, the comparison area and a popup border. Fields are filled only by
 * InitializeComponent, so they stay null until the constructor has run.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PodosatControls.SecondaryControls.Examinations;
using PodosatControls.SecondaryControls.Validation;

namespace SelsaLia
{
    public partial class DosExam : UserControl
    {
        /// <summary>
        /// The outer layout chain is brdMain, then grdMainContainer, then Layoutroot, then vbMain,
        /// then grdLeft. Content is set to brdMain only after the whole tree has been built.
        /// </summary>
        internal Border brdMain;
        internal Grid grdMainContainer;
        internal Grid Layoutroot;
        internal Viewbox vbMain;
        internal Grid grdLeft;
        /// <summary>
        /// As a RenderTransform, this scale does not change layout size. vbMain therefore fits
        /// grdLeft by its unscaled size, and a scale above 1 draws past the Viewbox bounds instead
        /// of growing it.
        /// </summary>
        internal ScaleTransform MyTransform;

        /// <summary>
        /// None of these images is given a row or column, so all of them share grdLeft's single
        /// cell. Grid paints later children over earlier ones, so an image created later in
        /// InitializeComponent covers those created before it.
        /// </summary>
        internal Image imgFootBottom;
        internal Image imgGenuvarrumPlusRight;
        internal Image imgGenuvarrumPlusLeft;
        internal Image imgGenuvarrumRight;
        internal Image imgGenuvarrumLeft;
        internal Image imgGenuvalgumPlusRight;
        internal Image imgGenuvalgumPlusLeft;
        internal Image imgGenuvalgumRight;
        internal Image imgGenuvalgumLeft;
        internal Image imgLegNormalRight;
        internal Image imgLegNormalLeft;
        internal Image imgChestRight;
        internal Image imgChestLeft;
        internal Image imgChestNormal;
        internal Image imgShoulderLeft;
        internal Image imgShoulderRight;
        internal Image imgShoulderNormal;
        internal Image imgHeadNormal;
        internal Image imgHeadLeft;
        internal Image imgHeadRight;
        internal Image imgStomacNormal;
        internal Image imgStomacLeft;
        internal Image imgStomacRight;
        internal Image imgShoulderLeftArrow;
        internal Image imgShoulderRightArrow;
        internal Image imgBassinLeftArrow;
        internal Image imgBassinRightArrow;
        internal Image imgScolioticRightArrow;
        internal Image imgScolioticLeftArrow;
        internal Image imgFootNormalRight;
        internal Image imgFootNormalLeft;
        internal Image imgFootValgusRight;
        internal Image imgFootValgusLeft;
        internal Image imgFootVarusRight;
        internal Image imgFootVarusLeft;
        internal Image img_Splenius_D1;
        internal Image img_Splenius_G1;
        internal Image img_Trapez_D1;
        internal Image img_Trapez_G1;
        internal Image img_Angulaire_G1;
        internal Image img_Rhomboide_D1;
        internal Image img_Rhomboide_G1;
        internal Image img_Angulaire_D1;
        internal Image img_Dentele_D1;
        internal Image img_Dentele_G1;
        internal Image img_Dorsal_D1;
        internal Image img_Dorsal_G1;
        internal Image img_Gouttier_D1;
        internal Image img_Gouttier_G1;
        internal Image img_Lombe_D1;
        internal Image img_Lombe_G1;
        internal Image img_Gluteal_D1;
        internal Image img_Gluteal_G1;
        internal Image img_Piriforme_D1;
        internal Image img_Piriforme_G1;
        internal Image img_BicepsFemoral_D1;
        internal Image img_BicepsFemoral_G1;
        internal Image img_TenseurFL_D1;
        internal Image img_TenseurFL_G1;
        internal Image img_SemiTendieux_D1;
        internal Image img_SemiTendieux_G1;
        internal Image img_Poplite_D1;
        internal Image img_Poplite_G1;
        internal Image img_GastrocMedial_D1;
        internal Image img_GastrocLateral_G1;
        internal Image img_GastrocMedial_G1;
        internal Image img_GastrocLateral_D1;
        internal Image img_TendonCalceneen_G1;
        internal Image img_TibialPosterieur_G1;
        internal Image img_TendonCalceneen_D1;
        internal Image img_TibialPosterieur_D1;
        internal Image img_LongFlechisseur_G1;
        internal Image img_Aponevrose_G1;
        internal Image img_Fibulaire_G1;
        internal Image img_AbductorV_G1;
        internal Image img_AbducteurHallux_G1;
        internal Image img_FlechisseurOrteil_G1;
        internal Image img_LongFlechisseur_D1;
        internal Image img_Aponevrose_D1;
        internal Image img_Fibulaire_D1;
        internal Image img_AbducteurHallux_D1;
        internal Image img_AbductorV_D1;
        internal Image img_FlechisseurOrteil_D1;

        internal Grid grdFace;
        internal Label lblExamDosCaption;
        /// <summary>
        /// Its Validated and Next events are subscribed as soon as it is created, before it joins
        /// grdFace.
        /// </summary>
        internal ConsultationValidator cvValidator;
        internal Border brdTabs;
        internal Grid grdSecond;
        internal Grid grdTabline;
        internal TabControl tbTabs;

        internal TabItem tbArticulations;
        internal ScrollViewer scvArticulations;
        internal TextBlock tbSuperior;
        internal WrapPanel wpSuperior;
        /// <summary>
        /// Each left/right control is created by AddLeftRight. Its own pair of click handlers is
        /// attached there, along with the shared text handler.
        /// </summary>
        internal ucLeftRight lbl_IncTete;
        internal ucLeftRight lbl_HeadHeight;
        internal ucLeftRight lbl_ShoulderTranslation;
        internal ucLeftRight lbl_ScolAttitude;
        internal TextBlock tbInferior;
        internal WrapPanel wpInferior;
        internal ucLeftRight lbl_EpineIliaq;
        internal ucLeftRight lbl_BassinTranslation;
        internal ucLeftRight lbl_Genuvarrum;
        internal ucLeftRight lbl_Genuvalgum;
        internal TextBlock tbPlantaire;
        internal WrapPanel wpPlantaire;
        internal ucLeftRight lbl_Valgus;
        internal ucLeftRight lbl_Varus;
        internal TextBlock tbInegalite;
        /// <summary>
        /// The ValueChanged subscription goes through a cast to RadRangeBase, and the control sits
        /// first in a horizontal row, followed by txtInequality and CMBX.
        /// </summary>
        internal Telerik.Windows.Controls.RadNumericUpDown nuIlmi;
        internal TextBlock txtInequality;
        /// <summary>
        /// DropDownClosed fires only when the list closes. A selection change made without opening
        /// the list does not reach CMBX_DropDownClosed.
        /// </summary>
        internal ComboBox CMBX;

        internal TabItem tbMuscles;
        internal ScrollViewer scvMuscles;
        internal TextBlock lblMuscleSupreior;
        internal WrapPanel wpMuscleSuperior;
        internal ucLeftRight lbl_Splenius;
        internal ucLeftRight lbl_Lombe;
        internal ucLeftRight lbl_Trapez;
        internal ucLeftRight lbl_Angulaire;
        internal ucLeftRight lbl_Rhomboide;
        internal ucLeftRight lbl_Dentele;
        internal ucLeftRight lbl_Dorsal;
        internal ucLeftRight lbl_Gouttier;
        internal TextBlock lblMuscleInferior;
        internal WrapPanel wpMuscleInferior;
        internal ucLeftRight lbl_Piriforme;
        internal ucLeftRight lbl_GastrocMedial;
        internal ucLeftRight lbl_Gluteal;
        internal ucLeftRight lbl_TendonCalceneen;
        internal ucLeftRight lbl_SemiTendieux;
        internal ucLeftRight lbl_TibialPosterieur;
        internal ucLeftRight lbl_BicepsFemoral;
        internal ucLeftRight lbl_TenseurFL;
        internal ucLeftRight lbl_Poplite;
        internal ucLeftRight lbl_GastrocLateral;
        internal TextBlock lblMusclePlantaire;
        internal WrapPanel wpMusclePlantaire;
        internal ucLeftRight lbl_LongFlechisseur;
        internal ucLeftRight lbl_Aponevrose;
        internal ucLeftRight lbl_Fibulaire;
        internal ucLeftRight lbl_AbducteurHallux;
        internal ucLeftRight lbl_AbductorV;
        internal ucLeftRight lbl_FlechisseurOrteil;

        internal TabItem tbInterrogatory;
        internal Grid grdInterrogatory;
        /// <summary>
        /// The buttons, dates, summary, title box and print images go into grdSecond beside
        /// grdTabline, so all of them share grdSecond's cell with the tabs.
        /// </summary>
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
        /// <summary>
        /// It is added to grdMainContainer after brdTabs, so it paints above the tab panel where
        /// the two overlap.
        /// </summary>
        internal PrintingChoice ucChoice;
        internal StackPanel spOptions;
        internal Image imgOpenExam;
        internal Image imgPhoto;
        internal Image imgCompare;
        internal StackPanel spImages;
        internal Border brdImageCompare;
        internal Grid grdCompare;
        /// <summary>
        /// It is the last child of grdMainContainer, so it paints above every other layer there.
        /// </summary>
        internal Border brdPopup;

        /// <summary>
        /// Every field above is filled here, because InitializeComponent is called from the
        /// constructor.
        /// </summary>
        public DosExam()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each call creates a new tree, replaces every field and adds another Loaded subscription.
        /// Tabs appear in the order they are added: articulations, then muscles, then
        /// interrogatory.
        /// </summary>
        public void InitializeComponent()
        {
            Loaded += UserControl_Loaded;

            brdMain = new Border();
            grdMainContainer = new Grid();
            brdMain.Child = grdMainContainer;

            Layoutroot = new Grid();
            grdMainContainer.Children.Add(Layoutroot);

            vbMain = new Viewbox();
            Layoutroot.Children.Add(vbMain);

            grdLeft = new Grid();
            MyTransform = new ScaleTransform();
            grdLeft.RenderTransform = MyTransform;
            vbMain.Child = grdLeft;

            imgFootBottom = AddImage(grdLeft);
            imgGenuvarrumPlusRight = AddImage(grdLeft);
            imgGenuvarrumPlusLeft = AddImage(grdLeft);
            imgGenuvarrumRight = AddImage(grdLeft);
            imgGenuvarrumLeft = AddImage(grdLeft);
            imgGenuvalgumPlusRight = AddImage(grdLeft);
            imgGenuvalgumPlusLeft = AddImage(grdLeft);
            imgGenuvalgumRight = AddImage(grdLeft);
            imgGenuvalgumLeft = AddImage(grdLeft);
            imgLegNormalRight = AddImage(grdLeft);
            imgLegNormalLeft = AddImage(grdLeft);
            imgChestRight = AddImage(grdLeft);
            imgChestLeft = AddImage(grdLeft);
            imgChestNormal = AddImage(grdLeft);
            imgShoulderLeft = AddImage(grdLeft);
            imgShoulderRight = AddImage(grdLeft);
            imgShoulderNormal = AddImage(grdLeft);
            imgHeadNormal = AddImage(grdLeft);
            imgHeadLeft = AddImage(grdLeft);
            imgHeadRight = AddImage(grdLeft);
            imgStomacNormal = AddImage(grdLeft);
            imgStomacLeft = AddImage(grdLeft);
            imgStomacRight = AddImage(grdLeft);
            imgShoulderLeftArrow = AddImage(grdLeft);
            imgShoulderRightArrow = AddImage(grdLeft);
            imgBassinLeftArrow = AddImage(grdLeft);
            imgBassinRightArrow = AddImage(grdLeft);
            imgScolioticRightArrow = AddImage(grdLeft);
            imgScolioticLeftArrow = AddImage(grdLeft);
            imgFootNormalRight = AddImage(grdLeft);
            imgFootNormalLeft = AddImage(grdLeft);
            imgFootValgusRight = AddImage(grdLeft);
            imgFootValgusLeft = AddImage(grdLeft);
            imgFootVarusRight = AddImage(grdLeft);
            imgFootVarusLeft = AddImage(grdLeft);
            img_Splenius_D1 = AddImage(grdLeft);
            img_Splenius_G1 = AddImage(grdLeft);
            img_Trapez_D1 = AddImage(grdLeft);
            img_Trapez_G1 = AddImage(grdLeft);
            img_Angulaire_G1 = AddImage(grdLeft);
            img_Rhomboide_D1 = AddImage(grdLeft);
            img_Rhomboide_G1 = AddImage(grdLeft);
            img_Angulaire_D1 = AddImage(grdLeft);
            img_Dentele_D1 = AddImage(grdLeft);
            img_Dentele_G1 = AddImage(grdLeft);
            img_Dorsal_D1 = AddImage(grdLeft);
            img_Dorsal_G1 = AddImage(grdLeft);
            img_Gouttier_D1 = AddImage(grdLeft);
            img_Gouttier_G1 = AddImage(grdLeft);
            img_Lombe_D1 = AddImage(grdLeft);
            img_Lombe_G1 = AddImage(grdLeft);
            img_Gluteal_D1 = AddImage(grdLeft);
            img_Gluteal_G1 = AddImage(grdLeft);
            img_Piriforme_D1 = AddImage(grdLeft);
            img_Piriforme_G1 = AddImage(grdLeft);
            img_BicepsFemoral_D1 = AddImage(grdLeft);
            img_BicepsFemoral_G1 = AddImage(grdLeft);
            img_TenseurFL_D1 = AddImage(grdLeft);
            img_TenseurFL_G1 = AddImage(grdLeft);
            img_SemiTendieux_D1 = AddImage(grdLeft);
            img_SemiTendieux_G1 = AddImage(grdLeft);
            img_Poplite_D1 = AddImage(grdLeft);
            img_Poplite_G1 = AddImage(grdLeft);
            img_GastrocMedial_D1 = AddImage(grdLeft);
            img_GastrocLateral_G1 = AddImage(grdLeft);
            img_GastrocMedial_G1 = AddImage(grdLeft);
            img_GastrocLateral_D1 = AddImage(grdLeft);
            img_TendonCalceneen_G1 = AddImage(grdLeft);
            img_TibialPosterieur_G1 = AddImage(grdLeft);
            img_TendonCalceneen_D1 = AddImage(grdLeft);
            img_TibialPosterieur_D1 = AddImage(grdLeft);
            img_LongFlechisseur_G1 = AddImage(grdLeft);
            img_Aponevrose_G1 = AddImage(grdLeft);
            img_Fibulaire_G1 = AddImage(grdLeft);
            img_AbductorV_G1 = AddImage(grdLeft);
            img_AbducteurHallux_G1 = AddImage(grdLeft);
            img_FlechisseurOrteil_G1 = AddImage(grdLeft);
            img_LongFlechisseur_D1 = AddImage(grdLeft);
            img_Aponevrose_D1 = AddImage(grdLeft);
            img_Fibulaire_D1 = AddImage(grdLeft);
            img_AbducteurHallux_D1 = AddImage(grdLeft);
            img_AbductorV_D1 = AddImage(grdLeft);
            img_FlechisseurOrteil_D1 = AddImage(grdLeft);

            grdFace = new Grid();
            Layoutroot.Children.Add(grdFace);
            lblExamDosCaption = new Label();
            grdFace.Children.Add(lblExamDosCaption);
            cvValidator = new ConsultationValidator();
            cvValidator.Validated += cvValidator_Validated;
            cvValidator.Next += cvValidator_Next;
            grdFace.Children.Add(cvValidator);

            brdTabs = new Border();
            grdMainContainer.Children.Add(brdTabs);
            grdSecond = new Grid();
            brdTabs.Child = grdSecond;
            grdTabline = new Grid();
            grdSecond.Children.Add(grdTabline);
            tbTabs = new TabControl();
            tbTabs.SelectionChanged += tbTabs_SelectionChanged;
            grdTabline.Children.Add(tbTabs);

            tbArticulations = new TabItem();
            tbTabs.Items.Add(tbArticulations);
            scvArticulations = new ScrollViewer();
            tbArticulations.Content = scvArticulations;
            var spArticulations = new StackPanel();
            scvArticulations.Content = spArticulations;

            tbSuperior = AddTextBlock(spArticulations);
            wpSuperior = AddWrapPanel(spArticulations);
            lbl_IncTete = AddLeftRight(wpSuperior, ucLeftRight_LIncTete, ucLeftRight_RIncTete);
            lbl_HeadHeight = AddLeftRight(wpSuperior, ucLeftRight_LHeadHeight, ucLeftRight_RHeadHeight);
            lbl_ShoulderTranslation = AddLeftRight(wpSuperior, ucLeftRight_LShoulderTranslation, ucLeftRight_RShoulderTranslation);
            lbl_ScolAttitude = AddLeftRight(wpSuperior, ucLeftRight_LScolAttitude, ucLeftRight_RScolAttitude);

            tbInferior = AddTextBlock(spArticulations);
            wpInferior = AddWrapPanel(spArticulations);
            lbl_EpineIliaq = AddLeftRight(wpInferior, ucLeftRight_LEpineIliaq, ucLeftRight_REpineIliaq);
            lbl_BassinTranslation = AddLeftRight(wpInferior, ucLeftRight_LBassinTranslation, ucLeftRight_RBassinTranslation);
            lbl_Genuvarrum = AddLeftRight(wpInferior, ucLeftRight_LGenuvarrum, ucLeftRight_RGenuvarrum);
            lbl_Genuvalgum = AddLeftRight(wpInferior, ucLeftRight_LGenuvalgum, ucLeftRight_RGenuvalgum);

            tbPlantaire = AddTextBlock(spArticulations);
            wpPlantaire = AddWrapPanel(spArticulations);
            lbl_Valgus = AddLeftRight(wpPlantaire, lbl_Valgus_LeftClicked, lbl_Valgus_RightClicked);
            lbl_Varus = AddLeftRight(wpPlantaire, lbl_Varus_LeftClicked, lbl_Varus_RightClicked);

            tbInegalite = AddTextBlock(spArticulations);
            var spInequality = new StackPanel { Orientation = Orientation.Horizontal };
            spArticulations.Children.Add(spInequality);
            nuIlmi = new Telerik.Windows.Controls.RadNumericUpDown();
            ((Telerik.Windows.Controls.RadRangeBase)nuIlmi).ValueChanged += RadNumericUpDown_ValueChanged;
            spInequality.Children.Add(nuIlmi);
            txtInequality = AddTextBlock(spInequality);
            CMBX = new ComboBox();
            CMBX.DropDownClosed += CMBX_DropDownClosed;
            spInequality.Children.Add(CMBX);

            tbMuscles = new TabItem();
            tbTabs.Items.Add(tbMuscles);
            scvMuscles = new ScrollViewer();
            tbMuscles.Content = scvMuscles;
            var spMuscles = new StackPanel();
            scvMuscles.Content = spMuscles;

            lblMuscleSupreior = AddTextBlock(spMuscles);
            wpMuscleSuperior = AddWrapPanel(spMuscles);
            lbl_Splenius = AddLeftRight(wpMuscleSuperior, ucLeftRight_LSplenius, ucLeftRight_RSplenius);
            lbl_Lombe = AddLeftRight(wpMuscleSuperior, ucLeftRight_LLombe, ucLeftRight_RLombe);
            lbl_Trapez = AddLeftRight(wpMuscleSuperior, ucLeftRight_LTrapez, ucLeftRight_RTrapez);
            lbl_Angulaire = AddLeftRight(wpMuscleSuperior, ucLeftRight_LAngulaire, ucLeftRight_RAngulaire);
            lbl_Rhomboide = AddLeftRight(wpMuscleSuperior, ucLeftRight_LRhomboide, ucLeftRight_RRhomboide);
            lbl_Dentele = AddLeftRight(wpMuscleSuperior, ucLeftRight_LDentele, ucLeftRight_RDentele);
            lbl_Dorsal = AddLeftRight(wpMuscleSuperior, ucLeftRight_LDorsal, ucLeftRight_RDorsal);
            lbl_Gouttier = AddLeftRight(wpMuscleSuperior, ucLeftRight_LGouttier, ucLeftRight_RGouttier);

            lblMuscleInferior = AddTextBlock(spMuscles);
            wpMuscleInferior = AddWrapPanel(spMuscles);
            lbl_Piriforme = AddLeftRight(wpMuscleInferior, ucLeftRight_LPiriforme, ucLeftRight_RPiriforme);
            lbl_GastrocMedial = AddLeftRight(wpMuscleInferior, ucLeftRight_LGastrocMedial, ucLeftRight_RGastrocMedial);
            lbl_Gluteal = AddLeftRight(wpMuscleInferior, ucLeftRight_LGluteal, ucLeftRight_RGluteal);
            lbl_TendonCalceneen = AddLeftRight(wpMuscleInferior, ucLeftRight_LTendonCalceneen, ucLeftRight_RTendonCalceneen);
            lbl_SemiTendieux = AddLeftRight(wpMuscleInferior, ucLeftRight_LSemiTendieux, ucLeftRight_RSemiTendieux);
            lbl_TibialPosterieur = AddLeftRight(wpMuscleInferior, ucLeftRight_LTibialPosterieur, ucLeftRight_RTibialPosterieur);
            lbl_BicepsFemoral = AddLeftRight(wpMuscleInferior, ucLeftRight_LBicepsFemoral, ucLeftRight_RBicepsFemoral);
            lbl_TenseurFL = AddLeftRight(wpMuscleInferior, ucLeftRight_LTenseurFL, ucLeftRight_RTenseurFL);
            lbl_Poplite = AddLeftRight(wpMuscleInferior, ucLeftRight_LPoplite, ucLeftRight_RPoplite);
            lbl_GastrocLateral = AddLeftRight(wpMuscleInferior, ucLeftRight_LGastrocLateral, ucLeftRight_RGastrocLateral);

            lblMusclePlantaire = AddTextBlock(spMuscles);
            wpMusclePlantaire = AddWrapPanel(spMuscles);
            lbl_LongFlechisseur = AddLeftRight(wpMusclePlantaire, ucLeftRight_LLongFlechisseur, ucLeftRight_RLongFlechisseur);
            lbl_Aponevrose = AddLeftRight(wpMusclePlantaire, ucLeftRight_LAponevrose, ucLeftRight_RAponevrose);
            lbl_Fibulaire = AddLeftRight(wpMusclePlantaire, ucLeftRight_LFibulaire, ucLeftRight_RFibulaire);
            lbl_AbducteurHallux = AddLeftRight(wpMusclePlantaire, ucLeftRight_LAbducteurHallux, ucLeftRight_RAbducteurHallux);
            lbl_AbductorV = AddLeftRight(wpMusclePlantaire, ucLeftRight_LAbductorV, ucLeftRight_RAbductorV);
            lbl_FlechisseurOrteil = AddLeftRight(wpMusclePlantaire, ucLeftRight_LFlechisseurOrteil, ucLeftRight_RFlechisseurOrteil);

            tbInterrogatory = new TabItem();
            tbTabs.Items.Add(tbInterrogatory);
            grdInterrogatory = new Grid();
            tbInterrogatory.Content = grdInterrogatory;

            btnReinit = new Button();
            btnReinit.Click += btnReinit_Click;
            grdSecond.Children.Add(btnReinit);

            spEditSave = new StackPanel { Orientation = Orientation.Horizontal };
            grdSecond.Children.Add(spEditSave);
            btnEdit = new Button();
            btnEdit.Click += btnEdit_Click;
            spEditSave.Children.Add(btnEdit);
            btnSave = new Button();
            btnSave.Click += btnSave_Click;
            spEditSave.Children.Add(btnSave);

            tbExamDate = AddTextBlock(grdSecond);

            grdSummary = new Grid();
            grdSecond.Children.Add(grdSummary);
            schSummary = new ScrollViewer();
            grdSummary.Children.Add(schSummary);
            wpSummary = new WrapPanel();
            schSummary.Content = wpSummary;
            txtSummaryComment = new TextBox();
            grdSummary.Children.Add(txtSummaryComment);
            spSummaryImages = new StackPanel();
            grdSummary.Children.Add(spSummaryImages);

            tbComment = AddTextBlock(grdSecond);
            txtTitle = new TextBox();
            txtTitle.TextChanged += txtTitle_TextChanged;
            grdSecond.Children.Add(txtTitle);

            imgPrint = AddImage(grdSecond);
            imgPrint.MouseLeftButtonUp += imgPrint_MouseLeftButtonUp;
            ImgComparedPrint = AddImage(grdSecond);
            ImgComparedPrint.MouseLeftButtonUp += ImgComparedPrint_MouseLeftButtonUp;

            tbExamCreatedDate = AddTextBlock(grdSecond);

            ucChoice = new PrintingChoice();
            ucChoice.PrintClicked += ucChoice_PrintClicked;
            ucChoice.AddToQueueClicked += ucChoice_AddToQueueClicked;
            grdMainContainer.Children.Add(ucChoice);

            spOptions = new StackPanel();
            grdMainContainer.Children.Add(spOptions);
            imgOpenExam = AddImage(spOptions);
            imgOpenExam.MouseLeftButtonUp += imgOpenExam_MouseLeftButtonUp;
            var examOptions = new ExamOptions();
            examOptions.BurgerClicked += ExamOptions_BurgerClicked;
            examOptions.CloneClicked += ExamOptions_CloneClicked;
            examOptions.CloseClicked += ExamOptions_CloseClicked;
            spOptions.Children.Add(examOptions);
            imgPhoto = AddImage(spOptions);
            imgPhoto.MouseLeftButtonUp += imgPhoto_MouseLeftButtonUp;
            imgCompare = AddImage(spOptions);
            imgCompare.MouseLeftButtonUp += imgCompare_MouseLeftButtonUp;

            spImages = new StackPanel();
            grdMainContainer.Children.Add(spImages);

            brdImageCompare = new Border();
            grdMainContainer.Children.Add(brdImageCompare);
            grdCompare = new Grid();
            brdImageCompare.Child = grdCompare;

            brdPopup = new Border();
            grdMainContainer.Children.Add(brdPopup);

            Content = brdMain;
        }

        /// <summary>
        /// The returned image has no Source yet, so it takes up its slot but shows nothing until a
        /// source is assigned.
        /// </summary>
        private static Image AddImage(Panel panel)
        {
            var image = new Image();
            panel.Children.Add(image);
            return image;
        }

        /// <summary>
        /// Like AddImage, this appends to the end of the panel's children, so the call order sets
        /// both the stacking order and the panel order.
        /// </summary>
        private static TextBlock AddTextBlock(Panel panel)
        {
            var textBlock = new TextBlock();
            panel.Children.Add(textBlock);
            return textBlock;
        }

        private static WrapPanel AddWrapPanel(Panel panel)
        {
            var wrapPanel = new WrapPanel();
            panel.Children.Add(wrapPanel);
            return wrapPanel;
        }

        /// <summary>
        /// Each control gets its own left and right handlers, but every control's text changes go
        /// to one shared method.
        /// </summary>
        private ucLeftRight AddLeftRight(Panel panel, ucLeftRight.LeftClickedEventHandler leftClicked, ucLeftRight.RightClickedEventHandler rightClicked)
        {
            var item = new ucLeftRight();
            // Because CommentChanged receives text changes from every left/right control, it has
            // to use the sender to tell them apart.
            item.TextChanged += CommentChanged;
            item.LeftClicked += leftClicked;
            item.RightClicked += rightClicked;
            panel.Children.Add(item);
            return item;
        }
    }
}
