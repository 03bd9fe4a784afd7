/*
 * Handles startup by logging the command-line arguments, passing them to the command-line parser
 * and then starting the controller, in that order.
 */
using System.Windows;
using System;

namespace ApplianceFinder
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        internal void Application_Startup(object sender, StartupEventArgs e)
        {
            Logger.TheLogger.WriteLog("Starting ApplianceFinder with following arguments: " + String.Join(" ", e.Args));
            CmdLineParser.Instance.Init(e);
            AFControl.TheController.StartupApplianceFinder();
        }

    }
}
