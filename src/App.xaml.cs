/*
 * The program's start: installs and starts the hardware service (Windows), opens the link to it
 * with the settings of App.config, loads the screens, selects the first and shows the main window,
 * minimized when MinStart is set. The settings are saved on exit.
 */
using DeviceHelp;
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Windows;
using ValvoLio.MyClass;

namespace ValvoLio
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            var settings = ConfigurationManager.AppSettings;
            // Without Windows services both calls fail, and the start goes on with whatever
            // service listens on the configured port.
            ServicesHelp.Install(settings["ServiceName"], Path.Combine(AppDomain.CurrentDomain.BaseDirectory, settings["ServicePath"]));
            ServicesHelp.Start(settings["ServiceName"]);
            COMMHelp.Singleton.Open(settings["ServiceHost"], int.Parse(settings["ServicePort"]));
            GlobalObject.lcdConfigs = COMMHelp.Singleton.GetLcdConfigs(5000);
            GlobalObject.NowSelectLcdconfig = GlobalObject.lcdConfigs.FirstOrDefault();

            var window = new MainWindow();
            if (GlobalObject.MinStart)
            {
                window.WindowState = WindowState.Minimized;
            }
            MainWindow = window;
            window.Show();
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            GlobalObject.systemConfig.Save();
        }
    }
}
