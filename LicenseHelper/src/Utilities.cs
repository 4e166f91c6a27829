/*
 * Keeps the license state under a per-user registry key and derives GlobalProperties from it.
 * GetRegistrySettings creates the key on the first run with an encrypted first-use date.
 * GetLicenseInformation reads that date and the stored activation values back into the shared
 * flags, and SetRegistryClientLicense writes the values ActivationForm receives. The four
 * registry-management methods catch their exceptions and show them in a message box instead of
 * throwing. GetDefaultBrowserPath reads the shell's open command for HTML files so the forms can
 * launch a browser.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace LicenseHelper
{
    public class Utilities
    {
        #region constants

        private const string company = "ZalvaVan";
        private const string product = "AudioOutlook";
        /// <summary>
        /// Passed to EncDec with the Key 1 date, and also a value that Key 2 and Key 3 must not
        /// equal for the license check to pass.
        /// </summary>
        private const string TrialKey = "TRIAL_KEY_PLACEHOLDER";

        #endregion constants

        #region Registry management

        public static void GetRegistrySettings()
        {
            try
            {
                #region local variables

                RegistryKey options;
                RegistryKey keys;

                #endregion local variables

                // OpenSubKey returns null when the key is absent, which marks the first run.
                RegistryKey M = Registry.CurrentUser.OpenSubKey(string.Format(@"Software\{0}\{1}", company, product));
                if (M == null)
                {
                    RegistryKey K = Registry.CurrentUser.CreateSubKey(string.Format(@"Software\{0}\{1}", company, product));
                    keys = K.CreateSubKey(@"Keys");
                    // The first-use date is built as day-month-year without zero padding, so day 5
                    // of month 3 gives "5-3-" plus the year. GetLicenseInformation later splits it
                    // back apart on '-'.
                    keys.SetValue("Key 1", EncDec.Encrypt(DateTime.Today.Day + "-" + DateTime.Today.Month + "-" + DateTime.Today.Year, TrialKey));
                    // Empty values split into a single part, so the license test fails until
                    // activation writes Key 2 and Key 3.
                    keys.SetValue("Key 2", "");
                    keys.SetValue("Key 3", "");
                    options = K.CreateSubKey(@"Options");
                }
                M = Registry.CurrentUser.OpenSubKey(string.Format(@"Software\{0}\{1}", company, product));
                options = M.OpenSubKey(@"Options");
            }
            catch (Exception caught)
            {
                MessageBox.Show(caught.Message, "Get registry entries");
            }
        }

        public static void SetRegistrySettings()
        {
            try
            {
                #region local variables

                RegistryKey options;
                #endregion local variables

                RegistryKey M = Registry.CurrentUser.OpenSubKey(string.Format(@"Software\{0}\{1}", company, product), false);
                // Opens Options for writing, but no value is set.
                options = M.OpenSubKey(@"Options", true);
            }
            catch (Exception caught)
            {
                MessageBox.Show(caught.Message, "Set registry entries");
            }
        }

        public static void SetRegistryClientLicense(string ActivationKey, string ClientKey)
        {
            try
            {
                #region local variables

                RegistryKey keys;

                #endregion local variables

                // The parent key is opened read-only, but the Keys subkey is opened writable. If
                // GetRegistrySettings never created the key, M is null and the resulting exception
                // is caught below.
                RegistryKey M = Registry.CurrentUser.OpenSubKey(string.Format(@"Software\{0}\{1}", company, product), false);
                keys = M.OpenSubKey(@"Keys", true);
                keys.SetValue("Key 2", ActivationKey);
                keys.SetValue("Key 3", ClientKey);
            }
            catch (Exception caught)
            {
                MessageBox.Show(caught.Message, "Set registry entry");
            }
        }

        public static void GetLicenseInformation()
        {
            // Both values are reset first, so any failure leaves the app unlicensed with 0 trial
            // days.
            GlobalProperties.IsLicensed = false;
            GlobalProperties.TrialDaysLeft = 0;
            try
            {
                RegistryKey keys;
                RegistryKey M = Registry.CurrentUser.OpenSubKey(string.Format(@"Software\{0}\{1}", company, product));
                keys = M.OpenSubKey(@"Keys");

                DateTime FirstUse;
                try
                {
                    // Key 1 goes through EncDec.Decrypt and the split three times to read the year
                    // (index 2), the month (1) and the day (0). The time of day is fixed at 04:00.
                    FirstUse = new DateTime(
                                    Convert.ToInt16((EncDec.Decrypt(keys.GetValue("Key 1").ToString(),
                                        TrialKey).Split(new char[] { '-' })).GetValue(2).ToString()),
                                    Convert.ToInt16((EncDec.Decrypt(keys.GetValue("Key 1").ToString(),
                                        TrialKey).Split(new char[] { '-' })).GetValue(1).ToString()),
                                    Convert.ToInt16((EncDec.Decrypt(keys.GetValue("Key 1").ToString(),
                                        TrialKey).Split(new char[] { '-' })).GetValue(0).ToString()),
                                    4, 0, 0);
                }
                catch (Exception)
                {
                    // A missing or unparsable Key 1 counts as a first use 31 days ago, which gives
                    // 30 - 31 = -1 days, the same as an ended trial.
                    FirstUse = DateTime.Now.AddDays(-31);
                }
                // The app is licensed only when both stored values split into exactly five '-'
                // parts, neither equals the trial constant, and the two differ. For example, the
                // empty values written on the first run split into one part each and fail.
                if ((keys.GetValue("Key 2").ToString().Split(new char[] { '-' })).Length == 5

                    && (keys.GetValue("Key 3").ToString().Split(new char[] { '-' })).Length == 5

                    && !keys.GetValue("Key 2").Equals(TrialKey)
                    && !keys.GetValue("Key 3").Equals(TrialKey)
                    && !keys.GetValue("Key 2").Equals(keys.GetValue("Key 3")))
                {
                    GlobalProperties.IsLicensed = true;
                    GlobalProperties.TrialDaysLeft = -1;
                }
                // TimeSpan.Days drops partial days. For example, 10 days and 5 hours after
                // FirstUse gives 30 - 10 = 20 days left.
                TimeSpan FirstHalf = DateTime.Now - FirstUse;
                GlobalProperties.TrialDaysLeft = 30 - FirstHalf.Days;
            }
            catch (Exception caught)
            {
                // The message shows the exception text followed by a line asking the user to
                // contact the vendor.
                MessageBox.Show(caught.Message + Environment.NewLine + "Please contact the vendor at support@vendor.example for help with this issue.", "License Error");
            }
        }

        #endregion Registry management

        #region Browser path

        public static string GetDefaultBrowserPath()
        {
            string key = @"htmlfile\shell\open\command";
            RegistryKey registryKey = Registry.ClassesRoot.OpenSubKey(key, false);
            // The executable is the quoted start of the command, or its first word when it is not
            // quoted.
            string command = ((string)registryKey.GetValue(null, null)).Trim();
            // For the quoted command "C:\b\x.exe" -nohome, splitting on '"' gives an empty string,
            // the path and the rest, so index 1 is the path. For the unquoted command C:\b\x.exe
            // %1, the text before the first space is returned.
            return command.StartsWith("\"") ? command.Split(new char[] { '"' })[1] : command.Split(new char[] { ' ' })[0];
        }

        #endregion Browser path
    }
}
