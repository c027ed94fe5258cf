/*
 * Drives a row of bordered menu tabs, highlighting one tab at a time and raising Activated when a
 * tab is chosen. Every tab change goes through the ActiveTab setter. It first clears all tags and
 * backgrounds via ResetTabs, then paints the chosen border with activeColor, marks its Tag as
 * "active" and adjusts the outer border's corners. Because only the active border keeps a non-null
 * Tag, click handlers read Tag to send a second click on a tab to Recap. ProductionType,
 * HideAdjustmentsButton and HideMenuItem collapse tabs, and CanShowCorrections gates the
 * correction image.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace PrideVik.LIB.Controls
{
    /// <summary>
    /// Logique d'interaction pour ucTreeDCorrectionMenu.xaml
    /// </summary>
    public partial class ucTreeDCorrectionMenu : UserControl
    {
        public delegate void ActivatedEventHandler(object sender);
        public enum TabName
        {
            None,
            Template,
            Correction,
            Recap,
            Models,
            Block,
            Elements,
            Recover,
            ThermoModel
        }

        private string _productionType;
        public string ProductionType
        {
            get
            {
                return _productionType;
            }
            set
            {
                _productionType = value;
                // Only the exact value "THERMO-CUSTOM-SHAPE" changes the layout: Block and Recover
                // are collapsed and ThermoModels shown, and setting another value afterwards does
                // not restore them.
                if (value == "THERMO-CUSTOM-SHAPE")
                {
                    brdBlock.Visibility = brdRecover.Visibility = Visibility.Collapsed;
                    brdThermoModels.Visibility = Visibility.Visible;
                }
            }
        }

        private bool _activateMenu = false;
        public bool ActivateMenu
        {
            get
            {
                return _activateMenu;
            }
            set
            {
                _activateMenu = value;
            }
        }

        /// <summary>
        /// When false, clicks on the correction image are ignored.
        /// </summary>
        public bool CanShowCorrections
        {
            get;set;
        } = false;

        public event ActivatedEventHandler Activated;

        public bool HideAdjustmentsButton
        {
            get
            {
                return brdCorrection.Visibility == Visibility.Collapsed;
            }
            set
            {
                // Only true has an effect; assigning false leaves a collapsed Correction tab
                // collapsed, while the getter reports its current visibility.
                if (value) brdCorrection.Visibility = Visibility.Collapsed;
            }
        }


        private TabName _activeTab = TabName.None;
        public TabName ActiveTab
        {
            get { 
                return _activeTab; 
            }
            set {
                // Resetting first makes the previously active border lose its colour and "active"
                // Tag before the new one is marked.
                ResetTabs();

                _activeTab = value;

                switch (value)
                {
                    case TabName.Template:
                        brdTemplate.Background = activeColor;
                        brdTemplate.Tag = "active";
                        // Template and Correction square off the bottom corners of brdLayout; the
                        // other tabs round all four.
                        SetCorners(true);
                        break;
                    case TabName.Correction:
                        brdCorrection.Background = activeColor;
                        brdCorrection.Tag = "active";
                        SetCorners(true);
                        break;
                    case TabName.Recap:
                        brdRecap.Background = activeColor;
                        brdRecap.Tag = "active";
                        SetCorners(false);
                        break;
                    case TabName.Block:
                        brdBlock.Background = activeColor;
                        brdBlock.Tag = "active";
                        SetCorners(false);
                        break;
                    case TabName.Models:
                        brdModel.Background = activeColor;
                        brdModel.Tag = "active";
                        SetCorners(false);
                        break;
                    case TabName.Elements:
                        brdElements.Background = activeColor;
                        brdElements.Tag = "active";
                        SetCorners(false);
                        break;
                    case TabName.Recover:
                        brdRecover.Background = activeColor;
                        brdRecover.Tag = "active";
                        SetCorners(false);
                        break;
                    case TabName.ThermoModel:
                        brdThermoModels.Background = activeColor;
                        brdThermoModels.Tag = "active";
                        SetCorners(false);
                        break;
                    default:
                        SetCorners(false);
                        break;
                }

                // None raises no Activated, yet it still paints Template and squares the bottom
                // corners, overriding the default case's rounding while _activeTab stays None.
                if (value != TabName.None) Activated?.Invoke(this);
                else
                {
                    brdTemplate.Background = activeColor;
                    brdTemplate.Tag = "active";
                    SetCorners(true);
                }
            }
        }

        /// <summary>
        /// Opaque fill shared by whichever tab is active.
        /// </summary>
        System.Windows.Media.SolidColorBrush activeColor = new System.Windows.Media.SolidColorBrush(Color.FromArgb(255, 203, 205, 255));

        public ucTreeDCorrectionMenu()
        {
            InitializeComponent();
        }

        void SetCorners(bool allRounded)
        {
            // CornerRadius order is top-left, top-right, bottom-right, bottom-left, so true gives
            // (6,6,0,0) with a rounded top and square bottom, and false rounds all four at 6.
            if (!allRounded) brdLayout.CornerRadius = new CornerRadius(6, 6, 6, 6);
            else brdLayout.CornerRadius = new CornerRadius(6, 6, 0, 0);
        }

        void ResetTabs()
        {
            // Clearing every Tag keeps the rule that a non-null Tag marks the one active tab.
            brdTemplate.Tag = brdCorrection.Tag = brdRecap.Tag = brdBlock.Tag = brdModel.Tag = brdElements.Tag = brdRecover.Tag = brdThermoModels.Tag = null;

            brdThermoModels.Background = brdModel.Background = brdRecover.Background = brdRecap.Background = brdElements.Background = brdBlock.Background = brdRecap.Background = brdCorrection.Background = brdTemplate.Background = new SolidColorBrush(Colors.White);
        }

        private void imgCorrection_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!CanShowCorrections) return;
            // A null Tag means Correction is not active, so the click opens it; a click while it
            // is active switches to Recap.
            if (brdCorrection.Tag == null)
            {
                ActiveTab = TabName.Correction;
            }
            else
            {
                ActiveTab = TabName.Recap; 
            }
            Activated?.Invoke(this);
        }

        public void ActivateTemplateMenuItem()
        {
            ActiveTab = TabName.Template;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        public void HideMenuItem(string name)
        {
            // Every child of Layoutroot is cast to Border, so a non-Border child throws
            // InvalidCastException. Only the first border whose Name matches is collapsed, and an
            // unknown name changes nothing.
            foreach (Border control in Layoutroot.Children)
            {
                if (control.Name == name)
                {
                    control.Visibility = Visibility.Collapsed;
                    break;
                }
            }
        }

        private void btnThermoModel_Click(object sender, RoutedEventArgs e)
        {
            ActiveTab = TabName.ThermoModel;
        }

        private void btnForme_Click(object sender, RoutedEventArgs e)
        {
            // A second click on the already active Template tab moves to Recap instead.
            if (brdTemplate.Tag == null) ActiveTab = TabName.Template;
            else ActiveTab = TabName.Recap;
        }

        private void btnCorrections_Click(object sender, RoutedEventArgs e)
        {
            ActiveTab = TabName.Correction;
        }

        private void btnElements_Click(object sender, RoutedEventArgs e)
        {
            // Same toggle as btnForme_Click, applied to Elements.
            if (brdElements.Tag == null) ActiveTab = TabName.Elements;
            else ActiveTab = TabName.Recap;
        }

        private void btnRecover_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the toggling handlers, this and the handlers below set their tab
            // unconditionally, so repeating a click re-applies it and raises Activated again.
            ActiveTab = TabName.Recover;
        }

        private void btnBlock_Click(object sender, RoutedEventArgs e)
        {
            ActiveTab = TabName.Block;
        }

        private void btnRecap_Click(object sender, RoutedEventArgs e)
        {
            ActiveTab = TabName.Recap;
        }

        private void btnModel_Click(object sender, RoutedEventArgs e)
        {
            ActiveTab = TabName.Models;
        }
    }
}
