/*
 * Shows the trial reminder and the activation form, clicks their buttons as a user would and
 * checks the outcome: the address a browser is started on, whether activation opens as a modal
 * dialog, the message box text, and what activation leaves in the registry and in
 * GlobalProperties. Every test begins and ends with the product's registry key deleted. A dialog
 * or message box holds the click until it closes, so the helpers watch from a timer or a log file
 * while the action runs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using LicenseHelper;
using Microsoft.Win32;
using Xunit;

namespace AudioOutlook.Tests
{
    /// <summary>
    /// L4-L8: the buttons of the reminder and of ActivationForm, clicked on shown forms.
    /// </summary>
    public class ActivationTests : IDisposable
    {
        #region Helpers

        public ActivationTests()
        {
            // Deleting first makes Utilities read settings and licence state from a blank key
            // rather than from what an earlier test left; xUnit builds a new instance for each
            // test, so this happens before every one.
            Registry.CurrentUser.DeleteSubKeyTree(LicenseTests.ProductKey, false);
            Utilities.GetRegistrySettings();
            Utilities.GetLicenseInformation();
        }

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(LicenseTests.ProductKey, false);
        }

        /// <summary>
        /// Runs the action and gives back the text of the first message box it shows, closing it.
        /// </summary>
        internal static string ShownMessage(Action action)
        {
            string text = null;
            // A message box blocks the action until it closes, so a Windows Forms timer, whose
            // ticks still arrive during the box's modal loop, looks every 100 ms for the box form,
            // reads its text from a private field and closes it.
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                    if (box != null)
                    {
                        timer.Stop();
                        text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                        box.Close();
                    }
                };
                timer.Start();
                action();
            }
            // Null when no message box appeared before the action returned.
            return text;
        }

        /// <summary>
        /// Runs the action with the stand-in browser registered, and gives back the addresses that
        /// the browser was started on.
        /// </summary>
        internal static string OpenedAddresses(Action action)
        {
            string log = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("BROWSER_LOG", log);
            // The previous command is kept so that finally can put it back.
            RegistryKey command = Registry.ClassesRoot.CreateSubKey(@"htmlfile\shell\open\command");
            object registered = command.GetValue(null);
            command.SetValue(null, "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "browser.sh") + "\" %1");
            try
            {
                action();
                // The browser runs as another process, so this polls up to 100 times at 100 ms,
                // ten seconds in all, for the log to get content; if none comes, the empty log
                // text is returned.
                for (int i = 0; i < 100 && new FileInfo(log).Length == 0; i++)
                {
                    Thread.Sleep(100);
                }
                return File.ReadAllText(log);
            }
            finally
            {
                // When no command was registered before, the test's browser command stays in
                // place.
                if (registered != null)
                {
                    command.SetValue(null, registered);
                }
                File.Delete(log);
            }
        }

        internal static void Click(Form form, string button)
        {
            ((Button)form.Controls.Find(button, true)[0]).PerformClick();
        }

        #endregion Helpers

        #region L4 buy now

        [Fact]
        public void BuyNowStartsTheBrowserOnTheShopAndCloses()
        {
            TrialReminderForm form = new TrialReminderForm();
            form.Show();

            Assert.StartsWith("https://order.shareit.com/cart/add?vendorid=VENDOR_ID", OpenedAddresses(() => Click(form, "cmdBuy")));
            Assert.True(form.IsDisposed);

            // A fresh reminder is needed, as buying disposed the first one.
            form = new TrialReminderForm();
            form.Show();
            Assert.StartsWith("https://order.shareit.com/cart/add?vendorid=VENDOR_ID", OpenedAddresses(() =>
            {
                // A browser registered without quotes around its path.
                Registry.ClassesRoot.CreateSubKey(@"htmlfile\shell\open\command").SetValue(null, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "browser.sh") + " %1");
                Click(form, "cmdBuy");
            }));
        }

        #endregion L4 buy now

        #region L5 register

        [Fact]
        public void RegisterOpensActivationAsADialogAndKeepsTheUnlicensedReminder()
        {
            using (TrialReminderForm form = new TrialReminderForm())
            {
                form.Show();
                bool modal = false;
                // Register shows activation as a dialog, which holds the click until it closes, so
                // the timer finds the open ActivationForm meanwhile, notes whether it is modal and
                // cancels it; only then does Click return.
                using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 })
                {
                    timer.Tick += (sender, e) =>
                    {
                        Form activation = Application.OpenForms.OfType<ActivationForm>().FirstOrDefault();
                        if (activation != null)
                        {
                            timer.Stop();
                            modal = activation.Modal;
                            Click(activation, "btnCancel");
                        }
                    };
                    timer.Start();
                    Click(form, "cmdRegister");
                }

                Assert.True(modal);
                Assert.False(form.IsDisposed);
            }
        }

        #endregion L5 register

        #region L6 activation, L7 activation status

        [Fact]
        public void RegisterWithoutKeyAsksForOne()
        {
            using (ActivationForm form = new ActivationForm())
            {
                form.Show();

                Assert.Equal("Enter your activation code and try again", ShownMessage(() => Click(form, "cmdRegister")));
            }
        }

        [Fact]
        public void RegisterWithKeyShowsTheLicenceServersRefusal()
        {
            Process server = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ActivationService.exe") + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // The test host's own config is read for settings, so the service setting is pointed
            // at the stand-in here, as LicenseHelper's App.config does.
            System.Configuration.ApplicationSettingsBase settings = (System.Configuration.ApplicationSettingsBase)typeof(Utilities).Assembly
                .GetType("LicenseHelper.Properties.Settings").GetProperty("Default").GetValue(null);
            // Application-scoped settings have no setter, so the value is put through the indexer
            // on the shared Default instance, which changes it for the rest of this test process.
            settings["LicenseHelper_biz_zalvavan_activationservice_Service"] = "http://localhost:8089/service.asmx";
            try
            {
                // The server prints its line once it listens, so reading it first keeps the form
                // from calling before the server can answer.
                server.StandardOutput.ReadLine();
                using (ActivationForm form = new ActivationForm())
                {
                    form.Show();
                    Assert.Equal(" ", form.Controls.Find("lblStatus", true)[0].Text);
                    form.Controls.Find("txtActivationKey", true)[0].Text = "ABCDE-12345-FGHIJ-67890-KLMNO";

                    Assert.Equal("The activation code ABCDE-12345-FGHIJ-67890-KLMNO is not valid.", ShownMessage(() => Click(form, "cmdRegister")));
                }
                // A refused code leaves Key 2 as an empty string, not absent: a missing value
                // would make GetValue return null and fail this check.
                Assert.Equal("", Registry.CurrentUser.OpenSubKey(LicenseTests.ProductKey + @"\Keys").GetValue("Key 2"));
                Assert.False(GlobalProperties.IsLicensed);
            }
            finally
            {
                // A stand-in that was already running answers in its place, and this one has ended.
                if (!server.HasExited)
                {
                    server.Kill();
                }
            }
        }

        #endregion L6 activation, L7 activation status

        #region L8 cancel / close

        [Fact]
        public void CancelAndCloseCloseTheirWindows()
        {
            ActivationForm activation = new ActivationForm();
            activation.Show();
            Click(activation, "btnCancel");
            TrialReminderForm reminder = new TrialReminderForm();
            reminder.Show();
            Click(reminder, "btnClose");

            // Closing a form shown without a dialog disposes it, so both are disposed once their
            // buttons' clicks return.
            Assert.True(activation.IsDisposed);
            Assert.True(reminder.IsDisposed);
        }

        #endregion L8 cancel / close
    }
}
