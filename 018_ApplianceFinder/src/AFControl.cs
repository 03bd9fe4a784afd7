/*
 * Runs the finder in one of two modes chosen from the command line. In Main mode it shows the
 * installer list, forwards the model's change event to the view and rescans drives on a timer.
 * Installers picked from the list or a file dialog go to the view's license screen, while
 * ExecuteInstaller checks certificates, copies the installer with its Resources folder to a temp
 * folder and starts it elevated. In ProgressBar mode it runs one given command, then starts the
 * shutdown command and exits. Both paths share m_installProcess, INSTALLER and the duration
 * estimate, which the progress timer reads to drive a time-based progress bar.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using ApplianceFinder.DTO;
using ApplianceFinder.Properties;
using ZalviTro;

namespace ApplianceFinder
{
    internal class AFControl
    {
        /// <summary>
        /// Path or command shown as the progress bar's label; it is set before the progress timer
        /// starts.
        /// </summary>
        public string INSTALLER;

        internal enum AFModeEnum
        {
            Main,
            ProgressBar
        }

        private const string RESOURCES_DIRECTORY = "Resources";
        /// <summary>
        /// Rescans drives for installers while the main list is shown; it is stopped while an
        /// installer is checked or running.
        /// </summary>
        private DispatcherTimer m_refreshTimer = new DispatcherTimer();
        /// <summary>
        /// Ticks DefaultProgressViewTimer_Tick, which polls m_installProcess and advances the bar.
        /// </summary>
        private DispatcherTimer m_InstallerProgressTimer = new DispatcherTimer();
        private static AFControl s_instance;
        /// <summary>
        /// Static and shared: ExecuteInstaller configures and starts it, ProgressBar mode replaces
        /// it with the started command, and the progress timer polls HasExited on it.
        /// </summary>
        public static Process m_installProcess = new Process();
        private const string CERTIFICATION_CHECK_FAILED_TEXT = "Certification check failed";
        private const int WAIT_TIME_BEFORE_REBOOT_MS = 3000;
        /// <summary>
        /// False until the first progress tick swaps the spinner for the bar; reset when the
        /// finished event is raised, so the next run sets the bar up again.
        /// </summary>
        private bool m_progressBarIsInit =false;
        /// <summary>
        /// Estimated install time in ms, used as the bar's maximum and as the value set once the
        /// process exits.
        /// </summary>
        private int m_installationDurationMS;
        /// <summary>
        /// Simulated elapsed time, advanced by one timer interval per tick; it is not read from the
        /// installer.
        /// </summary>
        private int m_actualInstallationProcessTime;

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        internal static AFControl TheController
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new AFControl();
                }
                return s_instance;
            }
        }

        internal async void StartupApplianceFinder()
        {
            AFModeEnum mode = AFModeEnum.Main;
            // Each enum name is tested for containment in the first Mode parameter, and the last
            // match wins; e.g. a parameter containing ProgressBar selects ProgressBar, and one
            // matching no name keeps Main.
            if (CmdLineParser.IsOptionSet(CmdLineParser.Options.Mode))
            {
                foreach (AFModeEnum availableMode in Enum.GetValues(typeof(AFModeEnum)))
                {
                    if (CmdLineParser.GetParameter(CmdLineParser.Options.Mode)[0].Contains(availableMode.ToString("f")))
                    {
                        mode = availableMode;
                    }
                }
            }
            Logger.TheLogger.WriteLog(string.Format("Mode = {0}", mode.ToString("f")));

            switch (mode)
            {
                case AFModeEnum.Main:
                    AFView.TheView.Init(AFView.AFViewMode.Main);
                    // Must come before StartRefreshTimer, because its first scan can raise the
                    // model event, and the model raises it without checking for subscribers.
                    AFModel.TheModel.AvaiableInstallers_HasChanged += Model_AvaiableInstallers_HasChanged;
                    AFControl.TheController.StartRefreshTimer();
                    break;
                case AFModeEnum.ProgressBar:
                    AFView.TheView.Init(AFView.AFViewMode.ProgressBar);

                    try
                    {
                        string programName = "";
                        if (CmdLineParser.IsOptionSet(CmdLineParser.Options.ProgressBarModeCmd))
                        {
                            programName = CmdLineParser.GetParameter(CmdLineParser.Options.ProgressBarModeCmd)[0];
                        }

                        // Splits at every space: "setup.exe /q /x" gives program "setup.exe " and
                        // arguments "/q /x ", each with a trailing space; a path that contains
                        // spaces is split the same way.
                        string[] tmp = programName.Split(' ');

                        Process p;
                        if (tmp.Length > 1)
                        {
                            string arguments = "";
                            programName = "";
                            for (uint i = 0; i < tmp.Length; ++i)
                            {
                                if (i <= 0)
                                {
                                    programName += tmp[i] + " ";
                                }
                                else
                                {
                                    arguments += tmp[i] + " ";
                                }
                            }
                            Logger.TheLogger.WriteLog(string.Format("Starting cmd: {0} with arguments {1}", programName, arguments));
                            p = Process.Start(programName, arguments);
                        }
                        else
                        { 
                            // With no space the whole parameter is the program; an empty one makes
                            // Process.Start throw, and the catch below logs it.
                            p = Process.Start(programName);
                        }
                        // This mode uses a fixed estimate of 1200000 ms, which is 20 minutes,
                        // instead of installer details. The progress timer reads the command's
                        // process, name and estimate from the fields below.
                        m_installProcess = p;
                        INSTALLER = programName;
                        m_installationDurationMS = 1200000;
                        AFView.TheView.EnableProgessBar(programName, 1200000);
                        AFControl.TheController.StartProgressBarTimer();
                        // Polls every 100 ms with await, so the UI thread keeps running the
                        // progress timer while the command runs.
                        while (!p.HasExited)
                        {
                            await Task.Delay(100);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.TheLogger.WriteLog(ex);
                    }
                    // Reached after the command exits or after any failure: runs the shutdown
                    // command and exits the app.
                    Process.Start(Constants.SHUTDOWN_FILENAME, Constants.SHUTDOWN_PARAMETERS);
                    Application.Current.Shutdown(0);
                    break;
            }
        }

        internal void Installer_Clicked(object sender, RoutedEventArgs e)
        {
            // The button's tooltip holds the installer path.
            string fileName = (((IxdalinButton)sender).ToolTip).ToString();
            AFView.TheView.ShowLicense(fileName);
        }

        internal delegate void ListOfAvaiableInstallerChangedHandler(object sender, EventArgs e, Dictionary<string, ApplianceInstallerInfo> avaiableInstaller);
        internal event ListOfAvaiableInstallerChangedHandler View_AvaiableInstaller_HasChanged;

        internal delegate void InstallProcessFinishedHandler(object sender, EventArgs e);
        internal event InstallProcessFinishedHandler InstallProcess_Finished;

        internal delegate void InstallProcessStartedHandler(object sender, EventArgs e);
        internal event InstallProcessStartedHandler InstallProcess_Started;

        internal void SearchCustomInstallerButton_Click(object sender, RoutedEventArgs e)
        {
            // Builds one file-dialog filter entry per known installer with a non-blank name,
            // joined by '|'.
            var filter = "";
            for (int i = 0; i < Settings.Default.KnowInstallers.Count; i++)
            {
                var installer = Settings.Default.KnowInstallers[i];
                if (string.IsNullOrWhiteSpace(installer.Installer))
                {
                    continue;
                }

                filter += string.Format(Constants.SEARCH_FILTER_FORMAT, installer.Installer) + "|";
            }
            // Drops the last '|'; at least one named installer must exist, or Substring gets a
            // length of -1 and throws.
            filter = filter.Substring(0, filter.Length - 1);

            var dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.CheckPathExists = true;
            dlg.Filter = filter;
            dlg.FilterIndex = 1;
            if (dlg.ShowDialog() == true)
            {
                // The chosen file and then every file under its sibling Resources folder must pass
                // the certificate check; the first failure shows a message and the license is not
                // shown.
                if (ApplianceInstallerInfo.HasCorrectCertificationSubjectName(dlg.FileName))
                {
                    var resourceDirectory = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(dlg.FileName), RESOURCES_DIRECTORY);
                    if (System.IO.Directory.Exists(resourceDirectory))
                    {
                        // Files in Resources and in all of its subfolders are checked.
                        var fileNames = System.IO.Directory.GetFiles(resourceDirectory, "*", System.IO.SearchOption.AllDirectories);
                        foreach (var certificatedFileName in fileNames)
                        {
                            if (!ApplianceInstallerInfo.HasCorrectCertificationSubjectName(certificatedFileName))
                            {
                                System.Windows.MessageBox.Show(CERTIFICATION_CHECK_FAILED_TEXT, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                                return;
                            }
                        }
                    }
                    AFView.TheView.ShowLicense(dlg.FileName);
                }
                else
                {
                    System.Windows.MessageBox.Show(CERTIFICATION_CHECK_FAILED_TEXT, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
        }

        private void StartRefreshTimer()
        {
            // Scans once right away, then again every REFRESH_DRIVE_SCAN_INTERVAL_MS.
            AFModel.TheModel.UpdateAvailableInstaller();
            m_refreshTimer.Interval = TimeSpan.FromMilliseconds(Constants.REFRESH_DRIVE_SCAN_INTERVAL_MS);
            m_refreshTimer.Tick += new EventHandler(RefreshAvailableInstallerTimer_Tick);
            m_refreshTimer.Start();
        }

        private void RefreshAvailableInstallerTimer_Tick(object sender, EventArgs e)
        {
            AFModel.TheModel.UpdateAvailableInstaller();
        }

        internal void ExecuteInstaller(string installerFileName)
        {
            // A vanished file triggers a rescan, so the list drops it.
            if(!System.IO.File.Exists(installerFileName))
            {
                AFModel.TheModel.UpdateAvailableInstaller();
                return;
            }

            // The refresh timer stays stopped from here: each early return and the error path
            // restart it, and after a successful start the progress timer restarts it when the
            // process exits.
            m_refreshTimer.Stop();
            if (!ApplianceInstallerInfo.HasCorrectCertificationSubjectName(installerFileName))
            {
                System.Windows.MessageBox.Show(CERTIFICATION_CHECK_FAILED_TEXT, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                m_refreshTimer.Start();
                return;
            }

            var resourceDirectory = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(installerFileName), RESOURCES_DIRECTORY);
            if (System.IO.Directory.Exists(resourceDirectory))
            {
                var fileNames = System.IO.Directory.GetFiles(resourceDirectory, "*", System.IO.SearchOption.AllDirectories);
                foreach (var certificatedFileName in fileNames)
                {
                    if (!ApplianceInstallerInfo.HasCorrectCertificationSubjectName(certificatedFileName))
                    {
                        System.Windows.MessageBox.Show(CERTIFICATION_CHECK_FAILED_TEXT, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                        m_refreshTimer.Start();
                        return;
                    }
                }
            }

            // Raised only after every certificate check has passed.
            if (InstallProcess_Started != null)
            {
                InstallProcess_Started.Invoke(this, EventArgs.Empty);
            }

            try
            {

                INSTALLER = installerFileName;
                // details is dereferenced below, so a null result throws and goes through the
                // error path.
                InstallerDetails details = ApplianceInstallerInfo.GetKnowInstallerDetails(installerFileName);
                var newInstallerFileName = System.IO.Path.GetFileName(installerFileName);

                INSTALLER = installerFileName;
                // The installer and Resources are copied to %TEMP%\<process id>\ so that Resources
                // sits beside the copy, as it did in the source folder, and the copy is what gets
                // started.
                System.IO.Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), Process.GetCurrentProcess().Id.ToString()));
                var tempInstallerFileName = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Process.GetCurrentProcess().Id.ToString(), newInstallerFileName);
                System.IO.File.Copy(installerFileName, tempInstallerFileName, true);

                if (System.IO.Directory.Exists(resourceDirectory))
                {
                    CopyDirectory(resourceDirectory, System.IO.Path.Combine(System.IO.Path.GetTempPath(), Process.GetCurrentProcess().Id.ToString(), RESOURCES_DIRECTORY));
                }

                // Converts minutes to ms, e.g. 15 minutes gives 15 * 60 * 1000 = 900000.
                m_installationDurationMS = Convert.ToInt32(details.DurationInMinutes) * 60 * 1000;
                m_installProcess.StartInfo.FileName = tempInstallerFileName;
                m_installProcess.StartInfo.Arguments = details.Parameters;
                // "RunAs" together with shell execute, the .NET Framework default and set here for
                // .NET, requests elevation through UAC.
                m_installProcess.StartInfo.Verb = "RunAs";
                m_installProcess.StartInfo.UseShellExecute = true;
                m_installProcess.Start();
                StartProgressBarTimer();

            }
            catch (Exception ex)
            {
                try
                {
                    // Removes the temp copy; any failure while deleting is ignored.
                    System.IO.Directory.Delete(System.IO.Path.Combine(System.IO.Path.GetTempPath(), Process.GetCurrentProcess().Id.ToString()), true);
                }
                catch { }

                // Gives the next attempt a fresh Process object.
                m_installProcess = new Process();

                // Win32 error 1223 is ERROR_CANCELLED, raised when the UAC prompt is declined: the
                // spinner is hidden and the main window returns without an error message or
                // finished event.
                if ((ex as Win32Exception) != null && (ex as Win32Exception).NativeErrorCode == 1223)
                {
                    AFView.TheView.DisableProgressSpinner();
                    AFView.TheView.EnableMainWindow();
                    m_refreshTimer.Start();
                    return;
                }

                // Other failures are reported to listeners as a finished install, and then the
                // exception message is shown.
                if (InstallProcess_Finished != null)
                {
                    InstallProcess_Finished.Invoke(this, EventArgs.Empty);
                    m_progressBarIsInit =false;
                }

                System.Windows.MessageBox.Show(ex.Message, "Information", MessageBoxButton.OK, MessageBoxImage.Information);

                m_refreshTimer.Start();
            }
        }

        /// <summary>
        /// Recursive copy: files are copied first, overwriting existing ones, with each failed file
        /// logged and skipped, then each subfolder is copied under the same name.
        /// </summary>
        private static void CopyDirectory(string sourceDirectory, string targetDirectory)
        {
            System.IO.Directory.CreateDirectory(targetDirectory);
            foreach (var fileName in System.IO.Directory.GetFiles(sourceDirectory))
            {
                try
                {
                    System.IO.File.Copy(fileName, System.IO.Path.Combine(targetDirectory, System.IO.Path.GetFileName(fileName)), true);
                }
                catch (Exception ex)
                {
                    Logger.TheLogger.WriteLog(ex);
                }
            }
            foreach (var directory in System.IO.Directory.GetDirectories(sourceDirectory))
            {
                CopyDirectory(directory, System.IO.Path.Combine(targetDirectory, System.IO.Path.GetFileName(directory)));
            }
        }

        /// <summary>
        /// Starts polling m_installProcess; ExecuteInstaller and ProgressBar mode set the process,
        /// INSTALLER and m_installationDurationMS before calling this.
        /// </summary>
        internal void StartProgressBarTimer()
        {
            m_InstallerProgressTimer.Interval = TimeSpan.FromMilliseconds(Constants.INSTALLATION_PROGRESS_INTERVAL_MS);
            m_InstallerProgressTimer.Tick += (DefaultProgressViewTimer_Tick);
            m_InstallerProgressTimer.Start();
        }

        private void DefaultProgressViewTimer_Tick(object sender, EventArgs e)
        {
            // On exit the bar jumps to its maximum, listeners get the finished event, polling
            // stops and drive rescans resume.
            if (m_installProcess.HasExited)
            {
                AFView.TheView.SetProgressBarValue(m_installationDurationMS);

                if (InstallProcess_Finished != null)
                {
                    InstallProcess_Finished.Invoke(this, EventArgs.Empty);
                    m_progressBarIsInit = false;
                }
                m_InstallerProgressTimer.Stop();
                m_refreshTimer.Start();
            }
            else
            {
                // The first tick while the process runs swaps the spinner for a bar whose maximum
                // is the estimate.
                if (!m_progressBarIsInit)
                {
                    AFView.TheView.DisableProgressSpinner();
                    AFView.TheView.EnableProgessBar(INSTALLER, m_installationDurationMS);
                    m_progressBarIsInit = true;
                }
                // Adds one interval while the value is below the estimate, so it stops at or just
                // past the estimate until the process exits; e.g. with a 500 ms interval and a
                // 1000 ms estimate it goes 500, 1000, then stays there.
                if (m_actualInstallationProcessTime < m_installationDurationMS)
                {
                    m_actualInstallationProcessTime += Constants.INSTALLATION_PROGRESS_INTERVAL_MS;
                }
                AFView.TheView.SetProgressBarValue(m_actualInstallationProcessTime);
            }
        }

        private void InstallerProgressViewTimer_Tick(object sender, EventArgs e)
        {
            if (m_installProcess.HasExited)
            {
                AFView.TheView.SetProgressBarValue(m_installationDurationMS);
                var begin = DateTime.Now + TimeSpan.FromMilliseconds(WAIT_TIME_BEFORE_REBOOT_MS);
                while (DateTime.Now < begin)
                {
                    try
                    {
                        Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(delegate { }));
                    }
                    catch
                        { }
                    System.Threading.Thread.Sleep(10);
                }

                if (InstallProcess_Finished != null)
                {
                    InstallProcess_Finished.Invoke(this, EventArgs.Empty);
                    m_progressBarIsInit = false;
                }
                m_InstallerProgressTimer.Stop();
                Process.Start(Constants.SHUTDOWN_FILENAME, Constants.SHUTDOWN_PARAMETERS);
                Application.Current.Shutdown();
            }
            else
            {
                if (!m_progressBarIsInit)
                {
                    AFView.TheView.DisableProgressSpinner();
                    AFView.TheView.EnableProgessBar(INSTALLER, m_installationDurationMS);
                    m_progressBarIsInit = true;
                }
                if (m_actualInstallationProcessTime < m_installationDurationMS)
                {
                    m_actualInstallationProcessTime += Constants.INSTALLATION_PROGRESS_INTERVAL_MS;
                }
                AFView.TheView.SetProgressBarValue(m_actualInstallationProcessTime);
            }
        }

        /// <summary>
        /// Passes the model's own dictionary on to the view's subscribers, not a copy.
        /// </summary>
        private void Model_AvaiableInstallers_HasChanged(object sender, EventArgs e, Dictionary<string, ApplianceInstallerInfo> avaiableInstaller)
        {
            if (View_AvaiableInstaller_HasChanged != null)
            {
                View_AvaiableInstaller_HasChanged(sender, e, avaiableInstaller);
            }
        }
    }
}
