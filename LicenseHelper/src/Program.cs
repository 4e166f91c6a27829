/*
 * Starts the app by ensuring the registry entries exist, then deriving license state into
 * GlobalProperties, then running the trial reminder as the main window. The license read needs the
 * entries that the first call creates.
 */
using System;
using System.Windows.Forms;

namespace LicenseHelper
{
    internal static class Program
    {
        /// <summary>
        ///  The main entry point for the application.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Utilities.GetRegistrySettings();
            Utilities.GetLicenseInformation();
            Application.Run(new TrialReminderForm());
        }
    }
}
