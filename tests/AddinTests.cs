/*
 * Drives AddinModule as Outlook would, through PlainApplication and plain item types. Each test
 * starts the module on a deleted product key, with a WAV file named by AUDIO_INPUT as the
 * microphone. It then loads items through the inspector and ItemLoad, clicks ribbon buttons found
 * by caption, and raises ItemSend. Results are read from the enabled buttons, the module's private
 * recording path, item bodies, attachments and the registry. Play, Remove and the attachment on
 * send rely on an earlier Record followed by Stop.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using AddinExpress.MSO;
using LicenseHelper;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using NAudio.Wave;
using Xunit;

namespace AudioOutlook.Tests
{
    /// <summary>
    /// A1-A13: AddinModule as a host joins it: created, handed the application, started, given items,
    /// its ribbon buttons clicked, its items sent.
    /// </summary>
    public class AddinTests : IDisposable
    {
        #region Helpers

        /// <summary>
        /// Tests compare whole bodies to these lines, so equality also proves the signature was
        /// appended once; the plain line opens with two line breaks.
        /// </summary>
        private const string HtmlSignature = "<br/><br/>Audio provided by <a style='text-decoration: none;text-weight: bold;' href ='http://audio-outlook.example/'>Audio for Outlook - audio-outlook.example</a>.";
        private static readonly string PlainSignature = Environment.NewLine + Environment.NewLine + "Audio provided by Audio for Outlook - http://audio-outlook.example";

        private readonly PlainApplication outlook = new PlainApplication();
        private readonly AddinModule module;
        private readonly string input = Path.GetTempFileName();
        private byte[] spoken;

        /// <summary>
        /// The product key is deleted and AUDIO_INPUT set before the module is created and started,
        /// so startup sees a fresh trial. The default 13230 samples are 0.3 s, or 26460 bytes,
        /// which is shorter than the 700 ms default recording.
        /// </summary>
        public AddinTests()
        {
            Registry.CurrentUser.DeleteSubKeyTree(LicenseTests.ProductKey, false);
            Speak(13230);
            Environment.SetEnvironmentVariable("AUDIO_INPUT", input);
            module = new AddinModule { HostApplication = outlook };
            module.RaiseAddinStartupComplete();
        }

        public void Dispose()
        {
            module.Dispose();
            File.Delete(input);
            // Deleted again so the next test, here or in LicenseTests, starts without a trial
            // record.
            Registry.CurrentUser.DeleteSubKeyTree(LicenseTests.ProductKey, false);
        }

        private ADXRibbonButton Button(string caption)
        {
            // Single throws on zero or several buttons with this caption, so a renamed or
            // duplicated button fails the test here.
            return module.GetContainer().Components.OfType<ADXRibbonButton>().Single(b => b.Caption == caption);
        }

        private string[] EnabledButtons
        {
            // The fixed order lets tests compare against arrays such as Play, Remove after a Stop.
            get { return new[] { "Record", "Stop", "Play", "Remove" }.Where(caption => Button(caption).Enabled).ToArray(); }
        }

        private string Recording
        {
            // Reads the private field file by reflection; an empty string means no recording,
            // otherwise it is the recorded WAV path.
            get { return (string)typeof(AddinModule).GetField("file", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(module); }
        }

        private ADXOutlookAppEvents Events
        {
            get { return module.GetContainer().Components.OfType<ADXOutlookAppEvents>().Single(); }
        }

        private void Load(object item)
        {
            // The inspector is set before ItemLoad is raised, so the host already shows the item
            // while the module handles the event.
            outlook.CurrentInspector = new PlainInspector(item);
            Events.RaiseItemLoad(item);
        }

        /// <summary>
        /// Puts so many samples of a rising saw at 44.1 kHz, mono, 16 bits (what the add-in asks the
        /// microphone for) in the microphone's input.
        /// </summary>
        private void Speak(int samples)
        {
            // i*7 cast to short wraps in the default unchecked context. It reaches 32767 at sample
            // 4681 and jumps to -32762 at the next, which repeats the saw. Two bytes per sample
            // give 26460 bytes for 13230 samples.
            spoken = Enumerable.Range(0, samples).SelectMany(i => BitConverter.GetBytes((short)(i * 7))).ToArray();
            using (WaveFileWriter writer = new WaveFileWriter(input, new WaveFormat(44100, 1)))
            {
                writer.Write(spoken, 0, spoken.Length);
            }
        }

        private void Record(int milliseconds = 700)
        {
            Button("Record").Click();
            // The sleep must outlast the input: 700 ms for the 0.3 s default, 2000 for the 1.5 s
            // input of the play test.
            Thread.Sleep(milliseconds);
            Button("Stop").Click();
        }

        #endregion Helpers

        #region A1 register / unregister, A13 current instance

        [Fact]
        public void RegisterPutsTheAddinUnderOutlooksKeyAndUnregisterRemovesIt()
        {
            string key = ADXAddinModule.OutlookAddinsKey + @"\AudioOutlook.AddinModule";
            AddinModule.AddinRegister(typeof(AddinModule));
            using (RegistryKey addin = Registry.CurrentUser.OpenSubKey(key))
            {
                // LoadBehavior 3 is the value Office reads as load at startup.
                Assert.Equal(3, addin.GetValue("LoadBehavior"));
                Assert.Equal(typeof(AddinModule).Assembly.Location, addin.GetValue("CodeBase"));
                Assert.Equal("AudioOutlook.AddinModule", addin.GetValue("Class"));
            }

            AddinModule.AddinUnregister(typeof(AddinModule));
            Assert.Null(Registry.CurrentUser.OpenSubKey(key));
        }

        [Fact]
        public void CurrentInstanceIsTheLoadedModule()
        {
            Assert.Same(module, AddinModule.CurrentInstance);
        }

        #endregion A1 register / unregister, A13 current instance

        #region A2 startup, A3 item opened, A12 active inspector

        [Fact]
        public void StartupReadsTheTrialState()
        {
            // The constructor deleted the key, so Key 1 was written during startup, which leaves
            // the full 30 days and no licence.
            Assert.NotNull(Registry.CurrentUser.OpenSubKey(LicenseTests.ProductKey + @"\Keys").GetValue("Key 1"));
            Assert.Equal(30, GlobalProperties.TrialDaysLeft);
            Assert.False(GlobalProperties.IsLicensed);
        }

        [Fact]
        public void ItemLoadLeavesOnlyRecordAndTheUnlicensedPurchase()
        {
            Load(new PlainMailItem(true));
            Record();
            // Loading a new item discards the finished recording: the buttons return to Record
            // alone and the path is empty.
            Load(new PlainMailItem(true));

            Assert.Equal(new[] { "Record" }, EnabledButtons);
            Assert.Equal("", Recording);
            Assert.True(Button("Register and turn off Audio signature").Visible);
        }

        [Fact]
        public void ItemLoadDuringARecordingKeepsTheRecordingAndItsItem()
        {
            PlainMailItem mail = new PlainMailItem(true);
            PlainMailItem shown = new PlainMailItem(true);
            Load(mail);
            Button("Record").Click();
            // Raised mid-recording without changing the inspector. The recording stays tied to the
            // first mail, which alone gets the signature and the attachment on send.
            Events.RaiseItemLoad(shown);
            Assert.Equal(new[] { "Stop" }, EnabledButtons);
            Thread.Sleep(700);
            Button("Stop").Click();
            Events.RaiseItemSend(mail);

            Assert.Equal(HtmlSignature, mail.HTMLBody);
            Assert.Equal("", shown.HTMLBody);
            Assert.Equal(1, mail.Attachments.Count);
        }

        [Fact]
        public void ActiveInspectorIsTheHostsOrNull()
        {
            // No item has been loaded yet, so the host has no current inspector.
            Assert.Null(module.GetActiveInspector());
            Load(new PlainMailItem(false));

            Assert.Same(outlook.CurrentInspector, module.GetActiveInspector());
        }

        #endregion A2 startup, A3 item opened, A12 active inspector

        #region A4 record, A5 stop

        [Fact]
        public void RecordAndStopKeepTheSpokenSamplesAndSignOnce()
        {
            PlainMailItem mail = new PlainMailItem(true);
            Load(mail);
            Button("Record").Click();
            Assert.Equal(new[] { "Stop" }, EnabledButtons);
            Thread.Sleep(700);
            Button("Stop").Click();

            Assert.Equal(new[] { "Play", "Remove" }, EnabledButtons);
            // The 700 ms recording of the 0.3 s input must hold exactly the 26460 spoken bytes, in
            // the format the add-in asks for.
            using (WaveFileReader recorded = new WaveFileReader(Recording))
            {
                Assert.Equal(new WaveFormat(44100, 1), recorded.WaveFormat);
                byte[] samples = new byte[recorded.Length];
                recorded.Read(samples, 0, samples.Length);
                Assert.Equal(spoken, samples);
            }
            // A second recording after Remove must not add the signature again, and the HTML
            // mail's plain Body stays empty.
            Button("Remove").Click();
            Record();
            Assert.Equal(HtmlSignature, mail.HTMLBody);
            Assert.Equal("", mail.Body);
        }

        [Fact]
        public void PlainMailsAppointmentsAndMeetingsGetThePlainLineOnce()
        {
            // Covers plain mail, appointment and meeting: each must end with PlainSignature in
            // Body, once despite two recordings.
            foreach (PlainItem item in new PlainItem[] { new PlainMailItem(false), new PlainAppointmentItem(), new PlainMeetingItem() })
            {
                Load(item);
                Record();
                Button("Remove").Click();
                Record();

                Assert.Equal(PlainSignature, item.Body);
            }
        }

        [Fact]
        public void RecordWithoutMicrophoneFails()
        {
            // Cleared after startup, so Record has no input; the click must show this message and
            // throw InvalidOperationException.
            Environment.SetEnvironmentVariable("AUDIO_INPUT", null);
            Load(new PlainMailItem(true));

            Assert.Equal("No microphone: AUDIO_INPUT names no WAV file to record from.",
                ActivationTests.ShownMessage(() => Assert.Throws<InvalidOperationException>(() => Button("Record").Click())));
        }

        #endregion A4 record, A5 stop

        #region A6 play, A7 remove

        [Fact]
        public void PlaySaysNoAudioWithoutRecordingAndPlaysTheRecordingToTheSpeakers()
        {
            string speaker = Path.Combine(Path.GetTempPath(), "speaker-" + Guid.NewGuid() + ".raw");
            Environment.SetEnvironmentVariable("SPEAKER_OUTPUT", speaker);
            // ALSA_CONFIG_PATH is colon-separated: the system file comes first, then
            // alsa-speaker.conf from the test output folder.
            Environment.SetEnvironmentVariable("ALSA_CONFIG_PATH", "/usr/share/alsa/alsa.conf:" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "alsa-speaker.conf"));
            Assert.Equal("No audio available", ActivationTests.ShownMessage(() => Button("Play").Click()));

            // 1.5 s: Mono starts playing once ALSA's half-second buffer is full, and the file plug-in
            // writes the last buffer only when the device is closed.
            Speak(66150);
            Load(new PlainMailItem(true));
            Record(2000);
            Button("Play").Click();
            // Polls every 100 ms, at most 50 times (about 5 s), until the file holds at least half
            // of the 132300 spoken bytes, which is 66150.
            for (int i = 0; i < 50 && (!File.Exists(speaker) || new FileInfo(speaker).Length < spoken.Length / 2); i++)
            {
                Thread.Sleep(100);
            }
            byte[] played = File.ReadAllBytes(speaker);
            File.Delete(speaker);

            Assert.True(played.Length > spoken.Length / 2);
            // Both sides are cut to the shorter length, so the played bytes must start with the
            // spoken samples whether the file is shorter or longer.
            Assert.Equal(spoken.Take(played.Length), played.Take(spoken.Length));
        }

        [Fact]
        public void RemoveDeletesTheRecordingAndLeavesRecordOnly()
        {
            Load(new PlainMailItem(true));
            Record();
            // Saved before Remove so the deleted file can still be checked.
            string recording = Recording;
            Button("Remove").Click();

            Assert.False(File.Exists(recording));
            Assert.Equal(new[] { "Record" }, EnabledButtons);
        }

        #endregion A6 play, A7 remove

        #region A8 send

        [Fact]
        public void SendAttachesTheRecordingAsAudioWav()
        {
            foreach (PlainItem item in new PlainItem[] { new PlainMailItem(true), new PlainAppointmentItem(), new PlainMeetingItem() })
            {
                Load(item);
                Record();
                // Read before the send so the attachment is compared with the file as it was
                // recorded.
                byte[] recording = File.ReadAllBytes(Recording);
                Events.RaiseItemSend(item);

                PlainAttachment attachment = (PlainAttachment)item.Attachments.Cast<Attachment>().Single();
                Assert.Equal("audio.wav", attachment.DisplayName);
                Assert.Equal(recording, attachment.Content);
            }
        }

        [Fact]
        public void SendWithoutRecordingAttachesNothing()
        {
            PlainMailItem mail = new PlainMailItem(true);
            Load(mail);
            Events.RaiseItemSend(mail);

            Assert.Equal(0, mail.Attachments.Count);
        }

        #endregion A8 send

        #region A9 purchase, A10 activate, A11 visit

        [Fact]
        public void PurchaseAndVisitStartTheBrowserOnTheirAddresses()
        {
            // OpenedAddresses returns what the click started. The purchase address is checked by
            // prefix only, the site by its full text including the trailing line break.
            Assert.StartsWith("https://order.shareit.com/cart/add?vendorid=VENDOR_ID", ActivationTests.OpenedAddresses(() => Button("Register and turn off Audio signature").Click()));
            Assert.Equal("http://audio-outlook.example\n", ActivationTests.OpenedAddresses(() => Button("Visit the product site").Click()));
        }

        [Fact]
        public void ActivateShowsTheActivationForm()
        {
            // A modal dialog would block this click, so the form is found among the open forms and
            // asserted non-modal.
            Button("Activate your Audio for Outlook license").Click();
            ActivationForm form = Application.OpenForms.OfType<ActivationForm>().Single();
            form.Close();

            Assert.False(form.Modal);
        }

        #endregion A9 purchase, A10 activate, A11 visit
    }
}
