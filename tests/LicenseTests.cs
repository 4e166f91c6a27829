/*
 * Checks the trial record kept under the product registry key, with each test starting and ending
 * with that key deleted. Utilities.GetRegistrySettings creates the Keys and Options subkeys and
 * stores the encrypted first-use date as Key 1. Utilities.GetLicenseInformation then turns it into
 * GlobalProperties and the reminder header, so tests call them in that order, sometimes
 * overwriting Key 1 in between.
 */
using System;
using System.Security.Cryptography;
using LicenseHelper;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AudioOutlook.Tests
{
    /// <summary>
    /// L1-L3: the trial record and the reminder, each test from a deleted registry key.
    /// </summary>
    public class LicenseTests : IDisposable
    {
        #region Helpers

        public const string ProductKey = @"Software\ZalvaVan\AudioOutlook";

        public LicenseTests()
        {
            Registry.CurrentUser.DeleteSubKeyTree(ProductKey, false);
        }

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(ProductKey, false);
        }

        private static string TrialKey
        {
            // Reads Utilities' private static TrialKey by reflection, so tests can encrypt and
            // decrypt Key 1 the same way the code does.
            get { return (string)typeof(Utilities).GetField("TrialKey", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null); }
        }

        private static string Key1
        {
            get { return (string)Registry.CurrentUser.OpenSubKey(ProductKey + @"\Keys").GetValue("Key 1"); }
            set { Registry.CurrentUser.OpenSubKey(ProductKey + @"\Keys", true).SetValue("Key 1", value); }
        }

        private static string ShownReminderHeader()
        {
            using (TrialReminderForm form = new TrialReminderForm())
            {
                form.Show();
                // Show makes the form load its text; Find searches child controls recursively, and
                // [0] throws if the label is missing.
                return form.Controls.Find("lblTrialHeader", true)[0].Text;
            }
        }

        #endregion Helpers

        #region L1 trial reminder

        [Fact]
        public void ReminderCountsThirtyDaysOnAFreshRegistry()
        {
            Utilities.GetRegistrySettings();
            Utilities.GetLicenseInformation();

            Assert.Equal("The trial period will end in 30 days", ShownReminderHeader());
            Assert.False(GlobalProperties.IsLicensed);
        }

        [Fact]
        public void ReminderSaysEndedFortyDaysAfterFirstUse()
        {
            Utilities.GetRegistrySettings();
            DateTime firstUse = DateTime.Today.AddDays(-40);
            // Written as day-month-year without zero padding, the same form the first-run test
            // decodes; 40 days back is past the 30-day trial.
            Key1 = EncDec.Encrypt(firstUse.Day + "-" + firstUse.Month + "-" + firstUse.Year, TrialKey);
            Utilities.GetLicenseInformation();

            Assert.Equal("The trial period has ended", ShownReminderHeader());
        }

        #endregion L1 trial reminder

        #region L2 first-run trial record

        [Fact]
        public void FirstRunRecordsTodayOnce()
        {
            Utilities.GetRegistrySettings();
            string first = Key1;
            DateTime today = DateTime.Today;

            Assert.Equal(today.Day + "-" + today.Month + "-" + today.Year, EncDec.Decrypt(first, TrialKey));
            Assert.Equal("", Registry.CurrentUser.OpenSubKey(ProductKey + @"\Keys").GetValue("Key 2"));
            Assert.NotNull(Registry.CurrentUser.OpenSubKey(ProductKey + @"\Options"));

            Utilities.GetRegistrySettings();
            // Encrypt gives a different result on each call, so an unchanged Key 1 shows the
            // second call kept the first record rather than writing again.
            Assert.Equal(first, Key1);
        }

        #endregion L2 first-run trial record

        #region L3 licence state

        [Fact]
        public void UnreadableFirstUseCountsAsEnded()
        {
            Utilities.GetRegistrySettings();
            // Encrypted with a different key, Key 1 cannot be decrypted with TrialKey, and the
            // code treats that as no trial days left.
            Key1 = EncDec.Encrypt("1-1-2026", "another key");
            Utilities.GetLicenseInformation();

            Assert.True(GlobalProperties.TrialDaysLeft < 1);
            Assert.False(GlobalProperties.IsLicensed);
        }

        [Fact]
        public void EncDecGivesBackTextOnlyWithItsKey()
        {
            string secret = EncDec.Encrypt("13-12-2026", "key one");

            // Equal inputs give different ciphertexts, yet each decrypts back with its key; a
            // wrong key throws CryptographicException rather than returning other text.
            Assert.NotEqual(secret, EncDec.Encrypt("13-12-2026", "key one"));
            Assert.Equal("13-12-2026", EncDec.Decrypt(secret, "key one"));
            Assert.Throws<CryptographicException>(() => EncDec.Decrypt(secret, "key two"));
        }

        #endregion L3 licence state
    }
}
