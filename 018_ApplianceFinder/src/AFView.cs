/*
 * Builds and drives the full-screen installer-selection window. Static fields hold the shared
 * window, container, group box and effects, and the single instance owns the panels, progress bar
 * and spinner. Init must run once: it assembles the visual tree for the chosen mode, shows the
 * empty-drive view, subscribes to controller events and opens the window. Controller events then
 * refresh the installer list, switch to the spinner while an install runs, and on finish remove
 * the temporary folder, start the configured shutdown executable and end the application. A
 * license step can replace the list inside the group box until the user accepts or declines.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Windows.Threading;
using IxdalinMvvmFramework;
using ZalviTro;

namespace ApplianceFinder
{
    class AFView : BaseController
    {
        #region private data and constructor
        static FontFamily IxdalinSamFontFamily = new FontFamily("Ixdalin Sam");

        /// <summary>
        /// One percent of the primary screen height in device-independent units, used as the unit
        /// for sizes, margins and blur. On a 1080-unit-high screen it is 10.8, so the 5-unit search
        /// button is 54 units square.
        /// </summary>
        static double s_windowHeightHundredth = SystemParameters.PrimaryScreenHeight / 100;

        /// <summary>
        /// Shared window that hosts everything: maximized, borderless, not resizable and above
        /// other windows. Like the other static initializers it reads application resources, so
        /// Application.Current and its resources must exist when this type is first used.
        /// </summary>
        static ViewWindow s_mainWindow = new ViewWindow
        {
            Style = Application.Current.FindResource("IxdalinWindowStyle") as Style,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            WindowState = WindowState.Maximized,
            IsTabStop = false,
            Topmost = true,
            ResizeMode = ResizeMode.NoResize,
            WindowStyle = WindowStyle.None
        };
        static ContainerView s_containerView = new ContainerView { IsTabStop = false };
        static ContainerViewModel s_containerViewModel;
        /// <summary>
        /// Frames the installer list, or the license control during the license step, with its
        /// height capped at 40 screen units.
        /// </summary>
        static IxdalinGroupBox s_installerGroupBox = new IxdalinGroupBox
        {
            PathData = (Application.Current.TryFindResource("PathIconFolder") as Path).Data,
            MaxHeight = s_windowHeightHundredth * 40,
            IsTabStop = false
        };

        /// <summary>
        /// Single glow effect shared by the search button and every focused installer button; its
        /// opacity is driven by s_glowAnimation.
        /// </summary>
        static DropShadowEffect s_glowEffect = new DropShadowEffect
        {
            Color = Colors.White,
            BlurRadius = s_windowHeightHundredth * 3,
            RenderingBias = RenderingBias.Performance,
            ShadowDepth = 0
        };
        /// <summary>
        /// Fades opacity from 0 to 1 in half a second and back, repeating forever, so one pulse
        /// lasts one second.
        /// </summary>
        static DoubleAnimation s_glowAnimation = new DoubleAnimation
        {
            From = 0,
            To = 1,
            Duration = new Duration(TimeSpan.FromSeconds(0.5)),
            AutoReverse = true,
            RepeatBehavior = RepeatBehavior.Forever
        };

        static DropShadowEffect s_keyboardFocusEffect = new DropShadowEffect
        {
            Color = Colors.White,
            BlurRadius = 0,
            Opacity = 1,
            ShadowDepth = s_windowHeightHundredth,
            Direction = 0
        };

        /// <summary>
        /// Internal so the controller can reach it directly; its Maximum is set by
        /// EnableProgessBar.
        /// </summary>
        internal ProgressBar m_progressBar = new ProgressBar {
            Height = s_windowHeightHundredth * 5,
            Background = Brushes.Transparent,
            Margin = new Thickness(0, s_windowHeightHundredth, 0, 0),
            BorderBrush = Brushes.White,
            BorderThickness = new Thickness(s_windowHeightHundredth * 0.5),
            Foreground = Brushes.White,
            IsTabStop = false
        };
        /// <summary>
        /// Holds the progress heading and bar, and stays collapsed until EnableProgessBar shows it.
        /// </summary>
        StackPanel m_progressBarStackPanel = new StackPanel();
        IxdalinHeadline m_progressBarHeading = new IxdalinHeadline
        {
            FontFamily = IxdalinSamFontFamily,
            FontSize = s_windowHeightHundredth * 2,
            VerticalContentAlignment = VerticalAlignment.Top,
            IsTabStop = false
        };
        /// <summary>
        /// Outline that rotates while an installer runs and is collapsed otherwise.
        /// </summary>
        Path m_progressSpinner = new Path
        {
            Data = (Application.Current.TryFindResource("PathIconConfig") as System.Windows.Shapes.Path).Data,
            Stroke = Brushes.White,
            Fill = Brushes.Transparent,
            StrokeThickness = s_windowHeightHundredth * 0.5,
            Stretch = Stretch.Uniform,
            Height = s_windowHeightHundredth * 20,
            Visibility = Visibility.Collapsed
        };

        /// <summary>
        /// Instance initializers run after the static ones, so s_containerView already exists here;
        /// the font is a third of the header height.
        /// </summary>
        IxdalinHeadline m_applicationCaption = new IxdalinHeadline
        {
            Content = "Software Selection",
            Height = s_containerView.HeaderDockPanel.Height,
            VerticalAlignment = VerticalAlignment.Top,
            HorizontalAlignment = HorizontalAlignment.Left,
            FontSize = s_containerView.HeaderDockPanel.Height / 3,
            FontWeight = FontWeights.Bold,
            FontFamily = IxdalinSamFontFamily,
            Margin = new Thickness(s_windowHeightHundredth),
            IsTabStop = false
        };
        StackPanel m_mainStackPanel = new StackPanel();
        /// <summary>
        /// Receives one panel per installer entry, or the placeholder images when none is
        /// available.
        /// </summary>
        StackPanel m_installerListPanel = new StackPanel();
        LicenseControl m_licenseControl = new LicenseControl { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center };
        ScrollViewer m_scollViewer = new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto, IsTabStop = false };
        IxdalinButton m_customInstallerSearchButton = new IxdalinButton
        {
            HorizontalAlignment = HorizontalAlignment.Right,
            Height = s_windowHeightHundredth * 5,
            Width = s_windowHeightHundredth * 5,
            ImageHeight = s_windowHeightHundredth * 5,
            Margin = new Thickness(s_windowHeightHundredth),
            PathData = (Application.Current.TryFindResource("PathIconSearch") as Path).Data,
            IsTabStop = true,
            TabIndex = 0
        };

        /// <summary>
        /// Turns the spinner from 0 to 360 degrees every five seconds, repeating forever.
        /// </summary>
        DoubleAnimation m_spinnerAnimation = new DoubleAnimation
        {
            From = 0,
            To = 360,
            RepeatBehavior = RepeatBehavior.Forever,
            Duration = new TimeSpan(hours: 0, minutes: 0, seconds: 5)
        };

        /// <summary>
        /// Private, so the only instance comes from TheView.
        /// </summary>
        AFView() { }
        #endregion

        #region singleton object
        static AFView s_instance;
        /// <summary>
        /// Creates the single view lazily on first access, with no locking.
        /// </summary>
        internal static AFView TheView
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new AFView();
                }

                return s_instance;
            }
        }
        #endregion

        #region local enum AFViewMode
        /// <summary>
        /// Main builds the installer list, search button, spinner and progress area; ProgressBar
        /// builds only the spinner and progress area.
        /// </summary>
        internal enum AFViewMode
        {
            Main,
            ProgressBar
        };
        #endregion
        internal const int PROGRESSBAR_MAX_VALUE = -1;
        const string APPLICATION_CAPTION_STRNG = "Software Selection";
        /// <summary>
        /// Filled with the installer heading by EnableProgessBar.
        /// </summary>
        const string PROGRESS_INSTALLING_STRING = "Installing {0}";
        /// <summary>
        /// Creates the container view model bound to this view, places the panel on the container's
        /// stage and hands the shared window to the container to show it in.
        /// </summary>
        void AddMainPanelToMainWindow(StackPanel mainPanel)
        {
            s_containerViewModel = new ContainerViewModel(this, s_containerView);
            s_containerView.StageDockPanel.Children.Add(mainPanel);
            s_containerView.ShowInWindow(false, s_mainWindow);
        }
        /// <summary>
        /// Connects controller events to the list refresh and install start/finish handlers, and
        /// the search button's focus events to the glow handlers.
        /// </summary>
        void SubscribeEventHandlers()
        {
            AFControl.TheController.View_AvaiableInstaller_HasChanged += UpdateGUIHandler;
            AFControl.TheController.InstallProcess_Started += InstallProcess_StartedViewHandler;
            AFControl.TheController.InstallProcess_Finished += InstallProcess_FinishedViewHandler;

            m_customInstallerSearchButton.GotFocus += KeyboartItem_GotFocus;
            m_customInstallerSearchButton.LostFocus += KeyboardItem_LostFocus;
        }
        /// <summary>
        /// Call once only. It adds the same fixed elements to panels, and WPF rejects adding an
        /// element that already has a parent.
        /// </summary>
        internal void Init(AFViewMode mode = AFViewMode.Main)
        {
            // Takes every child of the stage grid out of tab navigation, so keyboard tabbing skips
            // the stage panels.
            foreach (var stagePanels in (s_containerView.stageControl.Content as Grid).Children)
            {
                (stagePanels as ContentControl).IsTabStop = false;
            }

            ThemeSelector.Select(IxdalinTheme.Light);
            s_containerView.HeaderDockPanel.Children.Add(m_applicationCaption);

            // The progress area stays hidden until an install begins.
            m_progressBarStackPanel.Visibility = Visibility.Collapsed;

            switch (mode)
            {
                case AFViewMode.Main:
                    // The scroll viewer wraps the installer list, so long lists scroll within the
                    // group box's 40-unit height cap.
                    s_installerGroupBox.Content = m_scollViewer;
                    m_scollViewer.Content = m_installerListPanel;
                    m_mainStackPanel.Children.Add(s_installerGroupBox);

                    // Clicks on the search button go straight to the controller.
                    m_customInstallerSearchButton.Click += AFControl.TheController.SearchCustomInstallerButton_Click;
                    m_mainStackPanel.Children.Add(m_customInstallerSearchButton);

                    m_mainStackPanel.Children.Add(m_progressSpinner);

                    m_progressBarStackPanel.Children.Add(m_progressBarHeading);
                    m_progressBarStackPanel.Children.Add(m_progressBar);
                    m_mainStackPanel.Children.Add(m_progressBarStackPanel);
                    break;
                case AFViewMode.ProgressBar:
                    m_mainStackPanel.Children.Add(m_progressSpinner);

                    m_progressBarStackPanel.Children.Add(m_progressBarHeading);
                    m_progressBarStackPanel.Children.Add(m_progressBar);
                    m_mainStackPanel.Children.Add(m_progressBarStackPanel);
                    break;
            }

            // The empty-drive view is set up first, so the window opens with the placeholder
            // images and the glowing search button until the controller reports installers.
            AddMainPanelToMainWindow(m_mainStackPanel);
            ShowNoInstallerAvailableView();
            SubscribeEventHandlers();
            s_mainWindow.Show();
            // From here on, MainWindow_Closing cancels every close request.
            s_mainWindow.Closing += MainWindow_Closing;
        }

        /// <summary>
        /// Positive values below 99 percent of Maximum move the bar, and positive values at or
        /// above that are ignored. Zero or negative fills the bar. With Maximum 60000, 30000 sets
        /// 30000, 59500 is ignored and 0 sets 60000.
        /// </summary>
        internal void SetProgressBarValue(int progressValue)
        {
            if (progressValue > 0)
            {
                if (progressValue < 0.99 * m_progressBar.Maximum)
                {
                    m_progressBar.Value = progressValue;
                }
            }
            else
            {
                m_progressBar.Value = m_progressBar.Maximum;
            }
        }

        /// <summary>
        /// Hides the group box and shows the progress area. Maximum becomes maxTimeMs, so the
        /// values given to SetProgressBarValue are measured against it.
        /// </summary>
        internal void EnableProgessBar(string heading, int maxTimeMs)
        {
            s_installerGroupBox.Visibility = Visibility.Collapsed;
            m_progressBarStackPanel.Visibility = Visibility.Visible;
            m_progressBar.Maximum = maxTimeMs;
            // Underscores are doubled, so "App_X" becomes "Installing App__X"; WPF access-key
            // parsing renders a doubled underscore as a single one.
            m_progressBarHeading.Content = string.Format(PROGRESS_INSTALLING_STRING, heading.Replace("_", "__"));
        }

        /// <summary>
        /// Cancels every close request so the user cannot close the window; the application ends
        /// through Application.Current.Shutdown in the finish handler.
        /// </summary>
        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
        }

        /// <summary>
        /// Shows the license text from the EULA file next to the executing assembly inside the
        /// group box. The view model's close callback carries the installer name on to
        /// OnLicenseDialogClosed. The search button is hidden but keeps its layout space until
        /// then.
        /// </summary>
        public void ShowLicense(string installerFileName)
        {

		    string licensePath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), Constants.EULA_FILENAME);
            LicenseDialogViewModel vm = new LicenseDialogViewModel(licensePath);
            vm.OnClose((accepted) => OnLicenseDialogClosed(accepted, installerFileName));
            m_licenseControl.DataContext = vm;
            s_installerGroupBox.Content = m_licenseControl;
            s_installerGroupBox.IsEnabled = true;
            m_customInstallerSearchButton.Visibility = Visibility.Hidden;

        }


        /// <summary>
        /// Puts the installer list back into the group box, and runs the installer through the
        /// controller only if the license was accepted.
        /// </summary>
        private void OnLicenseDialogClosed(bool accepted, string installerFileName)
        {
            s_installerGroupBox.Content = m_scollViewer;

            if (accepted)
            { 
                AFControl.TheController.ExecuteInstaller(installerFileName);
            }
            else
            {
                m_customInstallerSearchButton.Visibility = Visibility.Visible;
                
                // Focus goes to the first installer button found, or to the search button when the
                // list has none.
                IxdalinButton button = FindIxdalinButton(m_installerListPanel.Children) ?? m_customInstallerSearchButton;

                // Focus is queued at Input priority rather than set directly, so it runs after the
                // dispatcher has processed the content just swapped back into the group box.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() => button.Focus()));


            }
        }


        /// <summary>
        /// Walks the elements in order and returns the first IxdalinButton. The first StackPanel
        /// met is searched recursively and its result is returned even when null, so later siblings
        /// are not examined. Entry panels hold the heading and then the button, so this yields the
        /// first entry's button.
        /// </summary>
        private IxdalinButton FindIxdalinButton(UIElementCollection uIElementCollection)
        {
            foreach (var element in uIElementCollection)
            {
                var b = element as IxdalinButton;
                if (b != null) return b;
                var s = element as StackPanel;

                if (s != null)
                    return FindIxdalinButton(s.Children);

            }

            return null;
        }


        #region event handler

        /// <summary>
        /// Rebuilds the list from scratch on each controller update. The values are sorted by
        /// vendor, product and newest version, and only files that pass the certificate check get
        /// an entry. If at least one entry survives, the group box is enabled and the first entry
        /// is highlighted; otherwise the placeholder view returns.
        /// </summary>
        void UpdateGUIHandler(object sender, EventArgs e, Dictionary<string, ApplianceInstallerInfo> avaiableInstallers)
        {
            m_installerListPanel.Children.Clear();
            // Stops the search button's glow; ShowNoInstallerAvailableView sets it again if
            // nothing is listed.
            m_customInstallerSearchButton.Effect = null;
            List<ApplianceInstallerInfo> sortedList = new List<ApplianceInstallerInfo>();
            if (avaiableInstallers.Count > 0)
            {
                foreach (var entry in avaiableInstallers)
                {
                    sortedList.Add(entry.Value);
                }
                sortedList.Sort();
                foreach (var entry in sortedList)
                {
                    // checking certificates within entry of directory scan
                    if (ApplianceInstallerInfo.HasCorrectCertificationSubjectName(entry.FileName))
                    {
                        AddInstallerEntry(entry);
                    }
                }
            }

            if (m_installerListPanel.Children.Count > 0)
            {
                s_installerGroupBox.IsEnabled = true;
                m_installerListPanel.HorizontalAlignment = HorizontalAlignment.Stretch;
                HighlightInstallerEntry((StackPanel)m_installerListPanel.Children[0]);
            }
            else
            {
                ShowNoInstallerAvailableView();
            }
        }

        /// <summary>
        /// Builds one entry: a vertical panel with the heading at index 0 and the file button at
        /// index 1. HighlightInstallerEntry and the install-start handler rely on these positions.
        /// </summary>
        class InstallerEntryView
        {
            IxdalinHeadline heading;
            IxdalinButton installerAccess;
            internal StackPanel ViewPanel { get; }
            internal InstallerEntryView (string headingText, string filename)
            {
                ViewPanel = new StackPanel();
                ViewPanel.Orientation = Orientation.Vertical;

                heading = new IxdalinHeadline
                {
                    Content = headingText,
                    FontFamily = IxdalinSamFontFamily,
                    FontSize = s_windowHeightHundredth * 2,
                    VerticalContentAlignment = VerticalAlignment.Top,
                    IsTabStop = false
                };
                // The file name is both the content and the tooltip; the button is 75 units wide
                // and indented 5 units.
                installerAccess = new IxdalinButton
                {
                    Content = filename,
                    Margin = new Thickness(s_windowHeightHundredth * 5, s_windowHeightHundredth * 0.5, s_windowHeightHundredth * 0.5, s_windowHeightHundredth * 0.5),
                    ToolTip = filename,
                    FontFamily = IxdalinSamFontFamily,
                    Height = s_windowHeightHundredth * 3,
                    Width = s_windowHeightHundredth * 75,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    HorizontalContentAlignment = HorizontalAlignment.Stretch,
                    IsTabStop = true,
                    TabIndex = 0
                };
                installerAccess.GotFocus += KeyboartItem_GotFocus;
                installerAccess.LostFocus += KeyboardItem_LostFocus;
                // Clicking hands the chosen entry over to the controller.
                installerAccess.Click += AFControl.TheController.Installer_Clicked;

                ViewPanel.Children.Add(heading);
                ViewPanel.Children.Add(installerAccess);

            }
        }
        void AddInstallerEntry(ApplianceInstallerInfo installer)
        {
            InstallerEntryView installerViewPanel = new InstallerEntryView(
                installer.CaptionText,
                installer.FileName
                );
            m_installerListPanel.Children.Add(installerViewPanel.ViewPanel);
        }
     
        /// <summary>
        /// Placeholder for an empty list. It shows two images from the res folder under the base
        /// directory, makes the search button glow and takes focus, centers the list and disables
        /// the group box.
        /// </summary>
        void ShowNoInstallerAvailableView()
        {
            StackPanel panel = new StackPanel
            {
                Orientation = Orientation.Horizontal
            };
            Image dvdImage = new Image
            {
                Height = s_windowHeightHundredth * 30,
                Margin = new Thickness(s_windowHeightHundredth)
            };
            Image usbImage = new Image
            {
                Height = s_windowHeightHundredth * 30,
                Margin = new Thickness(s_windowHeightHundredth)
            };
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // A failed image load is swallowed, which leaves that image without a source while the
            // rest of the view still appears.
            try
            {
                dvdImage.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(dir + @"\res\EjectDVD.png"));
                usbImage.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(dir + @"\res\EjectUSB.png"));
            }
            catch { }

            panel.Children.Add(dvdImage);
            panel.Children.Add(usbImage);

            m_customInstallerSearchButton.Effect = s_glowEffect;
            // Starting the animation on the shared effect makes it pulse wherever it is attached.
            m_customInstallerSearchButton.Effect.BeginAnimation(DropShadowEffect.OpacityProperty, s_glowAnimation);
            m_customInstallerSearchButton.Focus();
            m_installerListPanel.Children.Add(panel);
            m_installerListPanel.HorizontalAlignment = HorizontalAlignment.Center;
            s_installerGroupBox.IsEnabled = false;
        }

        /// <summary>
        /// Disables the whole window while an install runs, removes the glow from the first entry's
        /// button and starts the spinner.
        /// </summary>
        void InstallProcess_StartedViewHandler(object sender, EventArgs e)
        {
            s_mainWindow.IsEnabled = false;

            ((StackPanel)m_installerListPanel.Children[0]).Children[1].Effect = null;
            EnableProgressSpinner();
        }


        /// <summary>
        /// Makes the first entry stand out: its heading font and button height each grow by one
        /// unit, and the entry gets two units of vertical margin. The button takes focus, which
        /// triggers the glow.
        /// </summary>
        void HighlightInstallerEntry(StackPanel entry)
        {
            ((IxdalinHeadline)entry.Children[0]).FontSize += s_windowHeightHundredth;
            ((IxdalinButton)entry.Children[1]).Height += s_windowHeightHundredth;
            ((IxdalinButton)entry.Children[1]).Focus();
            entry.Margin = new Thickness(0, s_windowHeightHundredth * 2, 0, s_windowHeightHundredth * 2);
        }

        /// <summary>
        /// Each call gives the spinner a new RotateTransform centered on it, and that transform
        /// receives the endless rotation.
        /// </summary>
        void EnableProgressSpinner()
        {
            m_progressSpinner.Visibility = Visibility.Visible;
            m_progressSpinner.RenderTransform = new RotateTransform();
            m_progressSpinner.RenderTransformOrigin = new Point(0.5, 0.5);
            m_progressSpinner.RenderTransform.BeginAnimation(RotateTransform.AngleProperty, m_spinnerAnimation);
        }

        internal void DisableProgressSpinner()
        {
            m_progressSpinner.Visibility = Visibility.Collapsed;
            // Dropping the transform also discards the rotation running on it.
            m_progressSpinner.RenderTransform = null;
        }

        /// <summary>
        /// Restores the window, progress area and focus, then finishes the session synchronously.
        /// It waits for the installer process, pauses five seconds, deletes the temporary folder,
        /// starts the shutdown executable and ends the application.
        /// </summary>
        void InstallProcess_FinishedViewHandler(object sender, EventArgs e)
        {
            s_mainWindow.IsEnabled = true;
            m_progressBarStackPanel.Visibility = Visibility.Collapsed;
            DisableProgressSpinner();

            if (m_installerListPanel.Children.Count > 0)
            {
                m_installerListPanel.Children[0].Focus();
            }
            else
            {
                m_customInstallerSearchButton.Focus();
            }
            // Blocks until the controller's installer process exits.
            AFControl.m_installProcess.WaitForExit();

            // wait some time, until the installed application may have freed its resources
            Thread.Sleep(5000);

            // delete temporary directory, executing in separate command context
            Process removeDirectoryProcess = new Process();
            // Removes the temp subfolder named after this process id, for example %TEMP%\4242 for
            // process 4242. The /s switch deletes the whole tree and /q skips the prompt, and cmd
            // /C exits when done so that WaitForExit returns.
            ProcessStartInfo removeDirectoryInfo = new ProcessStartInfo
            {
                WindowStyle = ProcessWindowStyle.Hidden,
                FileName = "cmd.exe",
                Arguments = @"/C " + $@"rmdir ""{System.IO.Path.Combine(System.IO.Path.GetTempPath(), Process.GetCurrentProcess().Id.ToString())}"" /s /q"
            };
            removeDirectoryProcess.StartInfo = removeDirectoryInfo;
            removeDirectoryProcess.Start();
            removeDirectoryProcess.WaitForExit();

            // start eject process
            Process.Start(Constants.SHUTDOWN_FILENAME, Constants.SHUTDOWN_PARAMETERS);
            // Ends with exit code 0; the shutdown executable was already started and runs on its
            // own.
            Application.Current.Shutdown(0);
        }

        /// <summary>
        /// Shared by the search button and all entry buttons: attaches the glow effect and starts
        /// its pulse.
        /// </summary>
        static void KeyboartItem_GotFocus(object sender, RoutedEventArgs e)
        {
            UIElement element = (UIElement)sender;
            element.Effect = s_glowEffect;
            element.Effect.BeginAnimation(DropShadowEffect.OpacityProperty, s_glowAnimation);
        }

        /// <summary>
        /// Removing the effect ends the glow for that element.
        /// </summary>
        static void KeyboardItem_LostFocus(object sender, RoutedEventArgs e)
        {
            ((UIElement)sender).Effect = null;
        }
        #endregion

        #region public methods
        /// <summary>
        /// Shows the search button that ShowLicense hid and enables the window again.
        /// </summary>
        internal void EnableMainWindow()
        {
            m_customInstallerSearchButton.Visibility = Visibility.Visible;
            s_mainWindow.IsEnabled = true;
        }

        /// <summary>
        /// Passes the value through to the shared window's Topmost flag, which starts out true.
        /// </summary>
        internal void SetTopMost(bool topMostValue)
        {
            s_mainWindow.Topmost = topMostValue;
        }
        #endregion
    }
}
