/*
 * Process-wide static state shared by the forms and Utilities, holding the license flag, trial
 * days and display flags.
 */
namespace LicenseHelper
{
    public class GlobalProperties
    {
        public static bool IsLicensed = false;
        public static int TrialDaysLeft = 0;
        public static bool HideSplashScreen = false;
        public static bool HasBeenShown = false;
    }
}
