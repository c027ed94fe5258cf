/*
 * Drives the About user control: on load it shows the product name and version, points the
 * embedded web view at the help site and hides the upgrade button unless the current practitioner
 * has the admin profile. Two images toggle the guide panel between two layouts by moving its top
 * margin, and two text blocks open mail addresses through the shell. The upgrade button runs the
 * license update and reports the outcome in a localized message. When the result is "ok", it also
 * traces the activation to the web service and switches the application mode to the installed
 * features.
 */
using Microsoft.Web.WebView2.Wpf;
using PodosatControls;
using PodosatControls.Podosat7WebService;
using PodosatLogManager;
using PodosatLicenseManager.Helpers;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Navigation;
using System.Reflection;

namespace ObvoMex
{
    /// <summary>
    /// Interaction logic for AboutPage.xaml
    /// </summary>
    public partial class AboutPage : UserControl
    {
        public AboutPage()
        {
            InitializeComponent();
            // Localizes the controls under Layoutroot with the "AboutPage" key; doing it in the
            // constructor sets the texts before Loaded fires.
            MultiLanguageHelper.InitialiseUserInterface(Layoutroot, "AboutPage");
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            tbVersion_Number.Text = Tools.ProductName + " " + Tools.ProductVersion;
            wv2.Source = new Uri("https://help.example/Help/Home/Index");
            tbSoftwareVersion.Text = Tools.ProductVersion;
            // Only the admin profile keeps the upgrade button; for any other profile it is
            // collapsed, so only admins can reach btnUpgrade_Click from this page.
            if (Tools.CurrentPrat.Prac_ProfilID != Tools.AdminProfilID)
                btnUpgrade.Visibility = Visibility.Collapsed;
        }

        private void imgExpand_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            imgExpand.Visibility = Visibility.Collapsed;
            imgCollapse.Visibility = Visibility.Visible;
            // Moves the guide border up to a top margin of 60; the collapse handler puts it back
            // to 435, so the two handlers must stay in step.
            brdGuide.Margin = new Thickness(15, 60, 15, 20);
        }

        private void imgCollapse_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            imgExpand.Visibility = Visibility.Visible;
            imgCollapse.Visibility = Visibility.Collapsed;
            brdGuide.Margin = new Thickness(15, 435, 15, 20);
        }

        private void tbVersion_Number_Copy9_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Process.Start on a mailto URI hands it to the shell, which opens the default mail
            // client.
            Process.Start(@"mailto:support@vendor.example");
        }

        private void tbVersion_Number_Copy6_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Process.Start(@"mailto:contact@vendor.example");
        }

        /// <summary>
        /// COM declaration of the OLE service provider interface; SetSilent casts a browser
        /// document to it to reach the hosting browser object.
        /// </summary>
        [ComImport, Guid("6D5140C1-7436-11CE-8034-00AA006009FA")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        interface IOleServiceProvider
        {
            [PreserveSig]
            int QueryService([In] ref Guid guidService, [In] ref Guid riid, [MarshalAs(UnmanagedType.IDispatch)] out object ppvObject);
        }

        /// <summary>
        /// Sets the COM Silent property of the browser behind browser.Document; throws
        /// ArgumentNullException for a null browser, and changes nothing when the document is not a
        /// service provider or no browser object comes back.
        /// </summary>
        public static void SetSilent(WebBrowser browser, bool silent)
        {
            if (browser == null)
                throw new ArgumentNullException("browser");

            // get an IWebBrowser2 from the document
            IOleServiceProvider sp = browser.Document as IOleServiceProvider;
            if (sp != null)
            {
                Guid IID_IWebBrowserApp = new Guid("0002DF05-0000-0000-C000-000000000046");
                Guid IID_IWebBrowser2 = new Guid("D30C1661-CDAF-11d0-8A3E-00C04FC9E26E");

                object webBrowser;
                sp.QueryService(ref IID_IWebBrowserApp, ref IID_IWebBrowser2, out webBrowser);
                if (webBrowser != null)
                {
                    // The object arrives only as IDispatch, so Silent is set late-bound with
                    // PutDispProperty.
                    webBrowser.GetType().InvokeMember("Silent", BindingFlags.Instance | BindingFlags.Public | BindingFlags.PutDispProperty, null, webBrowser, new object[] { silent });
                }
            }
        }
        private void btnUpgrade_Click(object sender, RoutedEventArgs e)
        {
            PodosatActivationHelper test = new PodosatActivationHelper();
            string result = test.UpdateLicense();
            // A null or empty result shows the error message; a non-empty value other than "ok"
            // shows nothing.
            if (string.IsNullOrEmpty(result))
            {
                LogManager.TorravexMessageBox(P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "lic-update-error"), Tools.ProductName);
            }
            else
            {
                if (result == "ok")
                {
                    ServiceClient test2 = Tools.GenerateServiceReference();
                    LogManager.TorravexMessageBox(P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "lic-update-ok"), Tools.ProductName);
                    // Reads the workshop client record whose account number is sent with the
                    // activation trace.
                    P7DataCenter.PodosatVersions olddata = P7DataCenter.PodosatDataProvider.GetWorkShopClient();
                    List<string> installedFeatures = test.GetInstalledFeatures();
                    int offSetValue = 0;
                    test2.TraceActivation(olddata.Vers_AccountNumber, offSetValue, "", Environment.MachineName);
                    // The mode is switched from the feature list read after the license update.
                    Tools.SetMode(installedFeatures);
                }
            }
        }

        private void imgBrowse_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Opens the same help page in the default browser; any failure is logged under
                // "BrowsePage" instead of being thrown.
                Process.Start(@"https://help.example/Help/Home/Index");
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "BrowsePage");
            }
        }

        private void wbGuide_Navigated(object sender, NavigationEventArgs e)
        {
            
        }
    }
}
