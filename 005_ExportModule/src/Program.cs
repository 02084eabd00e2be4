using System;
using System.Windows.Forms;
using ExportModule.Properties;

namespace ExportModule
{
    /// <summary>
    /// Entry point that opens the export report window. Any exception escaping the form is caught
    /// and dropped here, so the process ends without a message or a log entry.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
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

            }
        }
    }
}
