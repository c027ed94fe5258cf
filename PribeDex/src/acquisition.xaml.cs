/*
 * Shows a window that waits two seconds after loading, then runs a scan on the UI thread with the
 * scanner name given to the constructor and closes. The outcome, or an error message if anything
 * throws, is left in Result for the caller.
 */
using PodosatLogManager;
using PribeDex.Helpers;
using System;
using System.Configuration;
using System.Timers;
using System.Windows;
namespace PribeDex
{
    /// <summary>
    /// Logique d'interaction pour acquisition.xaml
    /// </summary>
    public partial class Acquisition : Window
    {
        /// <summary>
        /// A two-second delay. Its Elapsed event fires on a thread-pool thread.
        /// </summary>
        System.Timers.Timer tmr = new System.Timers.Timer(2000);

        private string Scanner = "";

        public PribeDex.Helpers.ScanResult Result { get; set; }

        public Acquisition(string scanner)
        {
            InitializeComponent();
            tmr.Elapsed += Tmr_Elapsed;
            Scanner = scanner;
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            tmr.Start();
        }

        private void Tmr_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stopped first so the scan is started only once.
            tmr.Stop();
            // Marshals the work to the window's thread, since Close and the scan must run there.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    StartScan();
                }
                catch (Exception ex)
                {
                    LogManager.ParseError(ex, "StartScanTmr_Elapsed");
                    Result = new ScanResult(ex.Message, null);
                    Close();
                }
            }));
        }
        private void StartScan()
        {
            try
            {
                string DefaultScanner = Scanner;

                // Only the exact lowercase string "true" shows the driver interface; a missing
                // setting counts as false.
                bool showInterface = ConfigurationManager.AppSettings["ShowInterface"] == "true";
                Result = UserMethods.Scan(DefaultScanner, showInterface);
                // Result is assigned before Close, so it is ready once the window closes.
                Close();
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "StartScan");
                Result = new ScanResult(ex.Message, null);
                Close();
            }
        }
    }
}
