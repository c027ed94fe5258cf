/*
 * Embeds an external program inside this WPF control for the current patient. The constructor
 * pushes the patient through a FreeStepSynchroniser, updating the record if it is already there
 * and inserting it otherwise. It then shows the activation panel when this machine has no
 * installation code, or writes an ini section and queues CallFreeStep. CallFreeStep ends running
 * instances, swaps the message grid for a WinForms panel and starts the executable. StartProcess
 * then moves the program's main window into that panel. On unload, measurements read back through
 * the synchroniser are copied onto the stored patient.
 */
using P7DataCenter;
using P7DataCenter.ExternalSynchronisers;
using PodosatControls;
using PodosatControls.Helpers;
using PodosatLogManager;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace Podosat7ExternFreeStep
{
    /// <summary>
    /// Logique d'interaction pour ucFreeStep.xaml
    /// </summary>


    public partial class ucFreeStep : UserControl
    {
        /// <summary>
        /// Index arguments for GetDeviceCaps: VERTRES returns the logical screen height and
        /// DESKTOPVERTRES the physical one.
        /// </summary>
        public enum DeviceCap
        {
            DESKTOPVERTRES = 117,
            VERTRES = 10
        }

        // Pinvoke'ing the Win32 APIs.

        [DllImport("user32.dll")]
        static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll", SetLastError = true)]
        static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32")]
        static extern IntPtr SetParent(IntPtr hWnd, IntPtr hWndParent);

        [DllImport("user32")]
        static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter,
         int X, int Y, int cx, int cy, int uFlags);

        /// <summary>
        /// Flag values for SetWindowPos.
        /// </summary>
        const int SWP_NOZORDER = 0x0004;
        const int SWP_NOACTIVATE = 0x0010;

        /// <summary>
        /// GWL_STYLE selects the window style for GetWindowLong/SetWindowLong, and the next two
        /// values are the title bar and resizable border style bits.
        /// </summary>
        const int GWL_STYLE = (-16);
        const int WS_CAPTION = 0x00C00000;
        const int WS_THICKFRAME = 0x00040000;

        /// <summary>
        /// WinForms panel whose native handle becomes the parent of the external window.
        /// CallFreeStep creates a new one each run, and StartProcess reads its Handle, so it must
        /// be set first.
        /// </summary>
        System.Windows.Forms.Panel _panel;

        [DllImport("gdi32.dll")]
        static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        /// <summary>
        /// Divides physical by logical vertical resolution of the desktop device context. For
        /// example, 1350 physical over 1080 logical gives 1.25.
        /// </summary>
        private float getScalingFactor()
        {

            Graphics g = Graphics.FromHwnd(IntPtr.Zero);
            IntPtr desktop = g.GetHdc();
            int LogicalScreenHeight = GetDeviceCaps(desktop, (int)DeviceCap.VERTRES);
            int PhysicalScreenHeight = GetDeviceCaps(desktop, (int)DeviceCap.DESKTOPVERTRES);

            float ScreenScalingFactor = (float)PhysicalScreenHeight / (float)LogicalScreenHeight;

            return ScreenScalingFactor; // 1.25 = 125%

        }



        public ucFreeStep()
        {
            InitializeComponent();

            MultiLanguageHelper.InitialiseUserInterface(Layoutroot, "FreeStepHost");


            // The wait box lives in grdMessage, so CallFreeStep removes it along with that grid.
            wb = new PodosatControls.PodosatWaitBox("please-wait", "synchronisation");
            grdMessage.Children.Add(wb);

            // Kept in a field because UserControl_Unloaded uses it to read measurements back.
            fss = new FreeStepSynchroniser(Tools.CurrentPrat);

            string isInFreestep = fss.IsInFreeStep(Tools.CurrentPatient.Pati_ID);
            Patient patient = PodosatDataProvider.GetPatientByID(Tools.CurrentPatient.Pati_ID);
            List<City> cities = PodosatDataProvider.GetAllCities();
            List<Practitioner> prats = PodosatDataProvider.GetPractitionersRaw();
            // Only the exact string "yes" selects the update path; any other result, null
            // included, leads to an insert.
            if (isInFreestep == "yes")
            {
                // A failed update or insert only shows a localised error, and the constructor
                // still goes on to WritePatientToFreeStep.
                if (!fss.UpdateFreeStepPatients(new List<Patient> { patient }, cities, prats))
                {
                    LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "fs-synchro-error"), Tools.ProductName, false);
                }
            }
            else
            {
                if (!fss.InsertIntoFreeStep(new List<Patient> { patient }, cities, prats))
                {
                    LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "fs-synchro-error"), Tools.ProductName, false);
                }
            }

            WritePatientToFreeStep();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        PodosatWaitBox wb;
        FreeStepSynchroniser fss;

        /// <summary>
        /// Initialise must complete before SynchMaxCount is read into the wait box maximum. The
        /// handlers are attached before SyncroniseAsync so every tick and the ready signal are
        /// seen. Being async void, it catches and logs its own exceptions.
        /// </summary>
        async void SynchroniseFreeStep()
        {
            try
            {

                FreeStepSynchroniser fsSynchroniser = new FreeStepSynchroniser(Tools.CurrentPrat);

                await fsSynchroniser.Initialise();

                fsSynchroniser.OnTick += FsSynchroniser_OnTick;
                fsSynchroniser.OnReady += FsSynchroniser_OnReady;

                wb.MaxValue = fsSynchroniser.SynchMaxCount;

                await fsSynchroniser.SyncroniseAsync();

            }
            catch (Exception error)
            {
                LogManager.ParseError(error, "SynchroniseFreeStep", false);
            }
        }

        /// <summary>
        /// Both handlers queue their work with Dispatcher.BeginInvoke so the wait box and the
        /// hosting controls are touched on the control's UI thread.
        /// </summary>
        private void FsSynchroniser_OnReady()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                CallFreeStep();
            }));

        }

        private void FsSynchroniser_OnTick()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Each tick moves the wait box one step toward the MaxValue taken from
                // SynchMaxCount.
                wb.Value++;

            }));
        }


        private void CallFreeStep()
        {
            // Ending existing instances first means the window found after launch belongs to the
            // new process.
            KillFreeStepProcess();
            Layoutroot.Children.Remove(grdMessage);
            // Create a panel and host it in WindowsFormsHost
            _panel = new System.Windows.Forms.Panel();
            // The panel takes the control's current size, so this runs once layout has happened.
            _panel.Width = Convert.ToInt32(ActualWidth);
            _panel.Height = Convert.ToInt32(ActualHeight);
            _panel.Top = 0;
            _panel.Left = 0;
            formHost.Child = _panel;
            formHost.Visibility = Visibility.Visible;

            // Reloads the patient from the data provider to read Pati_FreeStepID instead of using
            // the cached current patient.
            Patient p = PodosatDataProvider.GetPatientByID(Tools.CurrentPatient.Pati_ID);

            // Pati_FreeStepID must be set. Without it there is nothing to launch.
            if (!p.Pati_FreeStepID.HasValue) return;
            // The executable path comes from the FreeStepPath app setting, while the ini file
            // location uses Tools.FreeStepExePath.
            StartProcess(p.Pati_FreeStepID.Value, System.Configuration.ConfigurationManager.AppSettings["FreeStepPath"]);

        }

        /// <summary>
        /// Kills every process with that name. The first exception ends the loop and is only
        /// logged, so processes later in the array stay alive.
        /// </summary>
        private void KillFreeStepProcess()
        {
            try
            {
                Process[] After = Process.GetProcessesByName("FreeSTEP");
                foreach (Process process in After)
                {
                    process.Kill();
                }
            }
            catch (Exception error)
            {
                LogManager.ParseError(error, "KillProcessFreeStep", false);
            }
        }

        /// <summary>
        /// With patient 42 and a 800x600 control the arguments read "/ID:42 /LEFT:0 /TOP:0
        /// /HEIGHT:600 /WIDTH:800 /HWND:" followed by the panel handle. The doubles are formatted
        /// with the current culture.
        /// </summary>
        private async void StartProcess(int patientID, string dir)
        {
            try
            {



                var hWnd = _panel.Handle;
                float factor = getScalingFactor();
                int left = 0; // <- here you can set some px to shift the window from its origin
                int top = 0;
                double height = ActualHeight;
                double width = ActualWidth;

                ProcessStartInfo proc = new ProcessStartInfo();
                proc.UseShellExecute = true;


                proc.FileName = dir;
                // The working directory is the folder of the trimmed path, so relative files the
                // program opens resolve beside the executable.
                proc.WorkingDirectory = Path.GetDirectoryName(dir.Trim());

                proc.Arguments = "/ID:" + patientID.ToString() + " /LEFT:" + left.ToString() + " /TOP:" + top.ToString() + " /HEIGHT:" + height.ToString() + " /WIDTH:" + width.ToString() + " /HWND:" + hWnd.ToString();


                proc.WindowStyle = ProcessWindowStyle.Maximized;

                // Start the process.
                var pr = Process.Start(proc);

                // Polls every 100 ms until the program shows a titled main window. There is no
                // time limit, but the UI thread is not blocked while it waits.
                while (string.IsNullOrEmpty(pr.MainWindowTitle))
                {
                    await System.Threading.Tasks.Task.Delay(100);
                    pr.Refresh();
                }

                // Reparents the program's main window into the panel so it is drawn inside this
                // control.
                SetParent(pr.MainWindowHandle, _panel.Handle);

            }
            catch (Exception ex)
            {
                // Any failure in launching or waiting is shown to the user with the exception
                // message.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// The installation code is a parameter keyed by this machine's name.
        /// </summary>
        private void WritePatientToFreeStep()
        {
            Parameter fsCode = PodosatDataProvider.GetParameterByProfil(Environment.MachineName, "freeStepInstallationCode");
            if (fsCode == null)
            {
                // With no code, the activation border is shown for entry and btnSave_Click takes
                // over.
                brdActivationFreeStep.Visibility = Visibility.Visible;
                wb.Visibility = Visibility.Hidden;
            }
            else
            {

                brdActivationFreeStep.Visibility = Visibility.Hidden;
                WritePatientInformationToFreeStep();
                // Queued at Loaded priority so that layout has run and ActualWidth/ActualHeight
                // are known when the panel is sized.
                Dispatcher.BeginInvoke(new Action(CallFreeStep), System.Windows.Threading.DispatcherPriority.Loaded);
            }
        }

        /// <summary>
        /// Writes to Setup.ini beside the executable a section named "Podosat" plus the code. For
        /// example, code 1234 gives section Podosat1234 with Pictures set to the appointment's
        /// FreeStep folder and Cmd set to "17". The folder is created if missing. Any error shows a
        /// localised message and is logged.
        /// </summary>
        private void WritePatientInformationToFreeStep()
        {
            try
            {
                Parameter fsCode = PodosatDataProvider.GetParameterByProfil(Environment.MachineName, "freeStepInstallationCode");
                string installPath = System.IO.Path.GetDirectoryName(Tools.FreeStepExePath);
                string iniFile = System.IO.Path.Combine( installPath, "Setup.ini");
                string filePath = Path.Combine(Tools.AppointmentRoot, Tools.CurrentAppointment.Appo_ID,"FreeStep");
                if(!Directory.Exists(filePath))
                {
                    Directory.CreateDirectory(filePath);
                }

                IniFileHelper ini = new IniFileHelper(iniFile);

                ini.IniWriteValue($"Podosat{fsCode.Param_Value}", "Pictures", filePath);
                ini.IniWriteValue($"Podosat{fsCode.Param_Value}", "Cmd", "17");

            }
            catch (Exception error)
            {
                LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "ini-file-error"), Tools.ProductName, false);
                LogManager.ParseError(error, "WritePatientInformationToFreeStep", false);
            }
        }

        /// <summary>
        /// Stores the typed code as a new parameter with a fresh GUID for this machine. It then
        /// writes the ini and launches directly, since the control is already laid out by the time
        /// it is clicked.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            Parameter newParam = new Parameter()
            {
                Param_AgencyID = Tools.CurrentPrat.Prac_AgencyID,
                Param_CreatedBy = Tools.CurrentPrat.Prac_ID,
                Param_CreatedDate = DateTime.Now,
                Param_ID = System.Guid.NewGuid().ToString(),
                Param_Name = "freeStepInstallationCode",
                Param_ProfilID = Environment.MachineName,
                Param_Value = txtFsCode.Text
            };

            PodosatDataProvider.InsertOrUpdateParameter(newParam, Tools.CurrentPrat.Prac_ID);
            WritePatientInformationToFreeStep();
            CallFreeStep();
        }

        /// <summary>
        /// Only the first patient returned is used, and only its non-null height, weight and foot
        /// size overwrite the stored values before saving. A null or empty list leaves the patient
        /// unchanged.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            //récupération des mesures
            List<Patient> fsPatients = fss.GetFreeStepPatient(Tools.CurrentPatient.Pati_ID);
            if (fsPatients != null && fsPatients.Count > 0)
            {
                Patient pat = PodosatDataProvider.GetPatientByID(Tools.CurrentPatient.Pati_ID);
                if (fsPatients[0].Pati_Height.HasValue)
                {
                    pat.Pati_Height = fsPatients[0].Pati_Height;
                }
                if (fsPatients[0].Pati_Weight.HasValue)
                {
                    pat.Pati_Weight = fsPatients[0].Pati_Weight;
                }

                if (fsPatients[0].Pati_FootSize.HasValue)
                {
                    pat.Pati_FootSize = fsPatients[0].Pati_FootSize;
                }
                PodosatDataProvider.SavePatient(pat, Tools.CurrentLanguage,false);
            }
        }
    }
}
