using System;
using System.Windows.Forms;
using ExportModule.Properties;

namespace ExportModule
{
    /// <summary>
    /// Entry point that opens the export report window. Any exception escaping the form is caught
    /// and logged here.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            try
            {

                // These two calls must come before the first form is created. STAThread above is
                // needed for the folder dialog and the other Windows Forms dialogs.
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new ExportReport());
            }
            catch (Exception exp)
            {
                log4net.Config.XmlConfigurator.Configure();
                log4net.LogManager.GetLogger("Program").Error(exp);
            }
        }
    }
}
