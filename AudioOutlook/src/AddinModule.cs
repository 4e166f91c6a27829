/*
 * Lets a user of Outlook record a voice clip from the default input device into a temporary WAV
 * file using ribbon buttons, play it back or delete it, and attach it as "audio.wav" to a mail,
 * appointment or meeting when that item is sent. The path in `file` is the state that ties the
 * buttons and the send handler together. `waveSource` and `waveFile` exist only between Record and
 * the NAudio stop callback. `currentItem` and `signatureIsSet` are reset on each item load while
 * no recording is running. The intended order is Record, then Stop, then Play or Remove. Stop also
 * appends a text signature to the loaded item's body once.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace AudioOutlook
{
    using AddinExpress.MSO;
    using LicenseHelper;
    using Microsoft.Office.Interop.Outlook;
    using NAudio.Utils;
    using NAudio.Wave;
    using System.Media;
    using System.Reflection;
    using System.Runtime.InteropServices;

    [ProgId("AudioOutlook.AddinModule")]
    [Guid("30032AA7-7CDE-41A0-9C65-0A6B1BA1E00D")]
    public class AddinModule : ADXAddinModule
    {
        /// <summary>
        /// Full path of the current recording, or "" when none. AudioAvailable tests only that it
        /// is non-empty, and ItemSend attaches it only if the file still exists.
        /// </summary>
        private string file = "";
        private AddinExpress.MSO.ADXOutlookAppEvents OutlookAppEvents;
        private AddinExpress.MSO.ADXRibbonTab AudioRibbon;
        private AddinExpress.MSO.ADXRibbonGroup AudioGroup;
        private AddinExpress.MSO.ADXRibbonGroup PurchaseGroup;
        private AddinExpress.MSO.ADXRibbonButton RecordButton;
        private AddinExpress.MSO.ADXRibbonButton StopButton;
        private AddinExpress.MSO.ADXRibbonButton PlayButton;
        private AddinExpress.MSO.ADXRibbonSeparator adxRibbonSeparator1;
        private AddinExpress.MSO.ADXRibbonButton RemoveButton;
        /// <summary>
        /// The item captured by the last ItemLoad that ran while idle. SetAudioSignature writes
        /// into this item, not into the item being sent.
        /// </summary>
        private object currentItem;
        private ImageList AudioImageList;
        private AddinExpress.MSO.ADXRibbonButton PurchaseButton;
        private AddinExpress.MSO.ADXRibbonTab adxRibbonTabAudio;
        private AddinExpress.MSO.ADXRibbonGroup adxRibbonGroup1;
        private AddinExpress.MSO.ADXRibbonButton adxActivationRibbonButton;
        private AddinExpress.MSO.ADXRibbonGroup adxRibbonGroup2;
        private AddinExpress.MSO.ADXRibbonButton adxVisitUsRibbonButton;
        /// <summary>
        /// Keeps the signature to one append per loaded item. It is set by SetAudioSignature and
        /// cleared by ItemLoad.
        /// </summary>
        private bool signatureIsSet;
        private System.ComponentModel.IContainer components;


        public AddinModule()
        {
            // Must run before any Windows Forms control is created, so that message boxes and the
            // activation form pick up visual styles.
            System.Windows.Forms.Application.EnableVisualStyles();
            InitializeComponent();
        }

        public override System.ComponentModel.IContainer GetContainer()
        {
            // Created lazily, because Add-in Express may ask for the container before or after
            // InitializeComponent has set it.
            if (components == null)
                components = new System.ComponentModel.Container();
            return components;
        }

        [System.Runtime.InteropServices.ComRegisterFunction()]
        public static void AddinRegister(Type t)
        {
            // Runs when the assembly is registered for COM and hands registration of the add-in to
            // Add-in Express.
            ADXAddinModule.ADXRegister(t);
        }

        [System.Runtime.InteropServices.ComUnregisterFunction()]
        public static void AddinUnregister(Type t)
        {
            // The counterpart of AddinRegister, run on COM unregistration.
            ADXAddinModule.ADXUnregister(t);
        }

        public override void UninstallControls()
        {
            base.UninstallControls();
        }

        public static AddinModule CurrentInstance
        {
            get
            {
                // The `as` cast yields null if the running module is not an AddinModule.
                return AddinExpress.MSO.ADXAddinModule.CurrentInstance as AddinModule;
            }
        }

        public Microsoft.Office.Interop.Outlook._Application OutlookApp
        {
            get
            {
                // Null when the host is not Outlook, because the cast is `as`.
                return this.HostApplication as Microsoft.Office.Interop.Outlook._Application;
            }
        }

        #region Add-in Express automatic code

        // Required by Add-in Express - do not modify
        // the methods within this region

        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on an explicit Dispose, not during
            // finalization.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The two tabs share the caption "Audio" but have different Ribbons values, so the
        /// recording and purchase groups appear on different ribbons from the license and
        /// product-site groups. Each Image value is an index into AudioImageList.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddinModule));
            this.OutlookAppEvents = new AddinExpress.MSO.ADXOutlookAppEvents(this.components);
            this.AudioRibbon = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.AudioGroup = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.RecordButton = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.AudioImageList = new System.Windows.Forms.ImageList(this.components);
            this.StopButton = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.PlayButton = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRibbonSeparator1 = new AddinExpress.MSO.ADXRibbonSeparator(this.components);
            this.RemoveButton = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.PurchaseGroup = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.PurchaseButton = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRibbonTabAudio = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.adxRibbonGroup1 = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.adxActivationRibbonButton = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRibbonGroup2 = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.adxVisitUsRibbonButton = new AddinExpress.MSO.ADXRibbonButton(this.components);
            // 
            // OutlookAppEvents
            // 
            this.OutlookAppEvents.ItemSend += new AddinExpress.MSO.ADXOlItemSend_EventHandler(this.OutlookAppEvents_ItemSend);
            this.OutlookAppEvents.ItemLoad += new AddinExpress.MSO.ADXOlItem_EventHandler(this.OutlookAppEvents_ItemLoad);
            // 
            // AudioRibbon
            // 
            this.AudioRibbon.Caption = "Audio";
            this.AudioRibbon.Controls.Add(this.AudioGroup);
            this.AudioRibbon.Controls.Add(this.PurchaseGroup);
            this.AudioRibbon.Id = "adxRibbonTab_c30a1b3e705b45d2baa9f6cc81bd4568";
            this.AudioRibbon.Ribbons = ((AddinExpress.MSO.ADXRibbons)(69658L));
            // 
            // AudioGroup
            // 
            this.AudioGroup.Caption = "Add audio";
            this.AudioGroup.Controls.Add(this.RecordButton);
            this.AudioGroup.Controls.Add(this.StopButton);
            this.AudioGroup.Controls.Add(this.PlayButton);
            this.AudioGroup.Controls.Add(this.adxRibbonSeparator1);
            this.AudioGroup.Controls.Add(this.RemoveButton);
            this.AudioGroup.Id = "adxRibbonGroup_c48bd1c5371c4460a672d4cfe6030223";
            this.AudioGroup.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.AudioGroup.Ribbons = ((AddinExpress.MSO.ADXRibbons)(69658L));
            // 
            // RecordButton
            // 
            this.RecordButton.Caption = "Record";
            this.RecordButton.Id = "adxRibbonButton_dd2bf9abd1fe480faee3d7d53148cb44";
            this.RecordButton.Image = 0;
            this.RecordButton.ImageList = this.AudioImageList;
            this.RecordButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.RecordButton.Ribbons = ((AddinExpress.MSO.ADXRibbons)(69658L));
            this.RecordButton.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.RecordButton.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.RecordButton_OnClick);
            // 
            // AudioImageList
            // 
            this.AudioImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("AudioImageList.ImageStream")));
            this.AudioImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.AudioImageList.Images.SetKeyName(0, "Record");
            this.AudioImageList.Images.SetKeyName(1, "Stop");
            this.AudioImageList.Images.SetKeyName(2, "Play");
            this.AudioImageList.Images.SetKeyName(3, "Remove");
            this.AudioImageList.Images.SetKeyName(4, "Purchase");
            this.AudioImageList.Images.SetKeyName(5, "PayPal");
            this.AudioImageList.Images.SetKeyName(6, "Keys");
            this.AudioImageList.Images.SetKeyName(7, "ZalvaVan");
            // 
            // StopButton
            // 
            this.StopButton.Caption = "Stop";
            this.StopButton.Id = "adxRibbonButton_5c7764ef0c5d4aa488b2e78f8c31177c";
            this.StopButton.Image = 1;
            this.StopButton.ImageList = this.AudioImageList;
            this.StopButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.StopButton.Ribbons = ((AddinExpress.MSO.ADXRibbons)(69658L));
            this.StopButton.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.StopButton.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.StopButton_OnClick);
            // 
            // PlayButton
            // 
            this.PlayButton.Caption = "Play";
            this.PlayButton.Id = "adxRibbonButton_71d004c904164dfb859d3389ef7db6f0";
            this.PlayButton.Image = 2;
            this.PlayButton.ImageList = this.AudioImageList;
            this.PlayButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.PlayButton.Ribbons = ((AddinExpress.MSO.ADXRibbons)(69658L));
            this.PlayButton.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.PlayButton.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.PlayButton_OnClick);
            // 
            // adxRibbonSeparator1
            // 
            this.adxRibbonSeparator1.Id = "adxRibbonSeparator_23985c65c1dc4c13826c5652f020d070";
            this.adxRibbonSeparator1.Ribbons = ((AddinExpress.MSO.ADXRibbons)(69658L));
            // 
            // RemoveButton
            // 
            this.RemoveButton.Caption = "Remove";
            this.RemoveButton.Id = "adxRibbonButton_9511487140884f08bd8c99edac122374";
            this.RemoveButton.Image = 3;
            this.RemoveButton.ImageList = this.AudioImageList;
            this.RemoveButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.RemoveButton.Ribbons = ((AddinExpress.MSO.ADXRibbons)(69658L));
            this.RemoveButton.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.RemoveButton.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.RemoveButton_OnClick);
            // 
            // PurchaseGroup
            // 
            this.PurchaseGroup.Caption = "Purchase";
            this.PurchaseGroup.Controls.Add(this.PurchaseButton);
            this.PurchaseGroup.Id = "adxRibbonGroup_704e9902166b4e9c9d45c65d8f2e856a";
            this.PurchaseGroup.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.PurchaseGroup.Ribbons = ((AddinExpress.MSO.ADXRibbons)(69658L));
            // 
            // PurchaseButton
            // 
            this.PurchaseButton.Caption = "Register and turn off Audio signature";
            this.PurchaseButton.Id = "adxRibbonButton_17a8bf387eeb47d980231ed4bf5338d5";
            this.PurchaseButton.Image = 4;
            this.PurchaseButton.ImageList = this.AudioImageList;
            this.PurchaseButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.PurchaseButton.Ribbons = ((AddinExpress.MSO.ADXRibbons)(69658L));
            this.PurchaseButton.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.PurchaseButton.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.PurchaseButton_OnClick);
            // 
            // adxRibbonTabAudio
            // 
            this.adxRibbonTabAudio.Caption = "Audio";
            this.adxRibbonTabAudio.Controls.Add(this.adxRibbonGroup1);
            this.adxRibbonTabAudio.Controls.Add(this.adxRibbonGroup2);
            this.adxRibbonTabAudio.Id = "adxRibbonTab_2d648c3dee5f4ce0a79e26de65de8842";
            this.adxRibbonTabAudio.Ribbons = ((AddinExpress.MSO.ADXRibbons)(16777216L));
            // 
            // adxRibbonGroup1
            // 
            this.adxRibbonGroup1.Caption = "License Activation";
            this.adxRibbonGroup1.Controls.Add(this.adxActivationRibbonButton);
            this.adxRibbonGroup1.Id = "adxRibbonGroup_c4d254810bbd4913be968494b46d8399";
            this.adxRibbonGroup1.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonGroup1.Ribbons = ((AddinExpress.MSO.ADXRibbons)(16777216L));
            // 
            // adxActivationRibbonButton
            // 
            this.adxActivationRibbonButton.Caption = "Activate your Audio for Outlook license";
            this.adxActivationRibbonButton.Id = "adxRibbonButton_9f38173b86864e6da7b187507d58af4f";
            this.adxActivationRibbonButton.Image = 6;
            this.adxActivationRibbonButton.ImageList = this.AudioImageList;
            this.adxActivationRibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxActivationRibbonButton.Ribbons = ((AddinExpress.MSO.ADXRibbons)(16777216L));
            this.adxActivationRibbonButton.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.adxActivationRibbonButton.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxActivationRibbonButton_OnClick);
            // 
            // adxRibbonGroup2
            // 
            this.adxRibbonGroup2.Caption = "Audio for Outlook";
            this.adxRibbonGroup2.Controls.Add(this.adxVisitUsRibbonButton);
            this.adxRibbonGroup2.Id = "adxRibbonGroup_fadeb1fa12b549d5a6e3acccb0ba4f6d";
            this.adxRibbonGroup2.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonGroup2.Ribbons = ((AddinExpress.MSO.ADXRibbons)(16777216L));
            // 
            // adxVisitUsRibbonButton
            // 
            this.adxVisitUsRibbonButton.Caption = "Visit the product site";
            this.adxVisitUsRibbonButton.Id = "adxRibbonButton_e56254b8ac0c4e82926e7af1e21a8919";
            this.adxVisitUsRibbonButton.Image = 0;
            this.adxVisitUsRibbonButton.ImageList = this.AudioImageList;
            this.adxVisitUsRibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxVisitUsRibbonButton.Ribbons = ((AddinExpress.MSO.ADXRibbons)(16777216L));
            this.adxVisitUsRibbonButton.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.adxVisitUsRibbonButton.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxVisitUsRibbonButton_OnClick);
            // 
            // AddinModule
            // 
            this.AddinName = "AudioOutlook";
            this.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaOutlook;
            this.AddinStartupComplete += new AddinExpress.MSO.ADXEvents_EventHandler(this.AddinModule_AddinStartupComplete);
        }

        #endregion

       

        

        private void AddinModule_AddinStartupComplete(object sender, System.EventArgs e)
        {
            try
            {
                // A failure in either call is only shown, and the add-in keeps running. A failure
                // in the settings call means the license call is skipped.
                Utilities.GetRegistrySettings();
                Utilities.GetLicenseInformation();
            }
            catch (System.Exception exc)
            {
                System.Windows.Forms.MessageBox.Show(@"Startup: " + Environment.NewLine + exc.Message, @"Audio Addin");
            }
        }

        public Inspector GetActiveInspector()
        {
            try
            {
                // Outlook returns null when no inspector window is open. On an exception this
                // method shows a message and also returns null.
                return OutlookApp.ActiveInspector();
            }
            catch (System.Exception e)
            {
                MessageBox.Show("Get Active Inspector: " + Environment.NewLine + e.Message, @"Audio Addin");
                return null;
            }

        }

        private void OutlookAppEvents_ItemSend(object sender, AddinExpress.MSO.ADXOlItemSendEventArgs e)
        {
            try
            {
                // The item being sent comes from the event, not from the last loaded item.
                if (e.Item is MailItem)
                {
                    MailItem mail = (MailItem)e.Item;
                    // File.Exists("") is false, so nothing is attached when no recording exists in
                    // this session or after Remove deleted the file. The checks for the three item
                    // types are independent, but an item matches at most one of them.
                    if (File.Exists(file) && !AttachmentExist(mail, file))
                        mail.Attachments.Add(file, Type.Missing, Type.Missing, "audio.wav");
                }
                if (e.Item is AppointmentItem)
                {
                    AppointmentItem appointment = (AppointmentItem)e.Item;
                    if (File.Exists(file) && !AttachmentExist(appointment, file))
                        appointment.Attachments.Add(file, Type.Missing, Type.Missing, "audio.wav");
                }
                if (e.Item is MeetingItem)
                {
                    MeetingItem meeting = (MeetingItem)e.Item;
                    if (File.Exists(file) && !AttachmentExist(meeting, file))
                        meeting.Attachments.Add(file, Type.Missing, Type.Missing, "audio.wav");
                }
            }
            catch (System.Exception exc)
            {
                System.Windows.Forms.MessageBox.Show(@"Send item: " + Environment.NewLine + exc.Message, @"Audio Addin");
            }
        }

        /// <summary>
        /// The comparison is exact, ordinal and case-sensitive on Attachment.FileName, which holds
        /// the file's name without its folder.
        /// </summary>
        private bool AttachmentExist(object currentItem, string filename)
        {
            // For example, "C:\Temp\tmp3F2A.wav" becomes "tmp3F2A.wav" before the comparison.
            filename = Path.GetFileName(filename);
            if (currentItem is MailItem)
            {
                MailItem mail = (MailItem)currentItem;
                foreach (Attachment attach in mail.Attachments)
                {
                    if (attach.FileName.Equals(filename))
                        return true;
                }
            }
            else if (currentItem is AppointmentItem)
            {
                AppointmentItem appointment = (AppointmentItem)currentItem;
                foreach (Attachment attach in appointment.Attachments)
                {
                    if (attach.FileName.Equals(filename))
                        return true;
                }
            }
            else if (currentItem is MeetingItem)
            {
                MeetingItem meeting = (MeetingItem)currentItem;
                foreach (Attachment attach in meeting.Attachments)
                {
                    if (attach.FileName.Equals(filename))
                        return true;
                }
            }
            // Items of any other type are treated as having no matching attachment.
            return false;
        }

        private void RecordButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                // Each click creates a new device. WaveFormat(44100, 1) means 44.1 kHz mono at
                // NAudio's default 16 bits, which is 44100 × 2 = 88,200 bytes per second of
                // recording.
                waveSource = new WaveInEvent();
                waveSource.WaveFormat = new WaveFormat(44100, 1);

                waveSource.DataAvailable += new EventHandler<WaveInEventArgs>(waveSource_DataAvailable);
                waveSource.RecordingStopped += new EventHandler<StoppedEventArgs>(waveSource_RecordingStopped);

                // GetTempFileName creates a new unique .tmp file on each call; the recording takes
                // its name with .wav, and the empty .tmp file is deleted.
                string tempFile = System.IO.Path.GetTempFileName();
                file = tempFile.Replace(".tmp", ".wav");
                System.IO.File.Delete(tempFile);
                // The writer is opened before StartRecording so that the first DataAvailable
                // buffer already has a target.
                waveFile = new WaveFileWriter(file, waveSource.WaveFormat);

                // Returns at once. Audio then arrives on the DataAvailable callbacks until
                // StopRecording is called.
                waveSource.StartRecording();

                // Disabling Record prevents a second click from replacing the running device and
                // writer in the fields.
                RecordButton.Enabled = false;
                StopButton.Enabled = true;
                Cursor.Current = Cursors.Default;
            }
            catch (System.Exception ex)
            {
                Cursor.Current = Cursors.Default;
                // A recording that fails to start releases its device and writer as a stopped one
                // does, and leaves no file behind.
                waveSource_RecordingStopped(waveSource, null);
                if (System.IO.File.Exists(file))
                    System.IO.File.Delete(file);
                System.Windows.Forms.MessageBox.Show(ex.Message);
                // After cleanup and the message, the exception goes on to the ribbon caller.
                throw;
            }
        }

        private void StopButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            try
            {
                // This only requests a stop. NAudio then raises RecordingStopped, whose handler
                // disposes the writer so the WAV file is complete. If Record was never used,
                // waveSource is null and the exception is shown below.
                waveSource.StopRecording();

                StopButton.Enabled = false;
                PlayButton.Enabled = true;
                RemoveButton.Enabled = true;

                // The signature is added at the first Stop for the loaded item. Later recordings
                // on the same item skip it.
                if (!signatureIsSet)
                {
                    SetAudioSignature(true);
                }
            }
            catch (System.Exception exc)
            {
                System.Windows.Forms.MessageBox.Show(@"Stop recording: " + Environment.NewLine + exc.Message, @"Audio Addin");
            }
        }

        private void PlayButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            try
            {
                // Checks only that a path is set, not that the file still exists.
                if (!AudioAvailable())
                    return;

                SoundPlayer simpleSound = new SoundPlayer(file);
                // SoundPlayer.Play returns immediately and plays on another thread, so the ribbon
                // stays responsive.
                simpleSound.Play();
            }
            catch (System.Exception exc)
            {
                System.Windows.Forms.MessageBox.Show(@"Play: " + Environment.NewLine + exc.Message, @"Audio Addin");
            }

        }

        private void RemoveButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            try
            {
                if (!AudioAvailable())
                    return;

                // `file` keeps its path after the delete. ItemSend's File.Exists check then fails,
                // so nothing is attached.
                System.IO.File.Delete(file);
                // Returns the buttons to the Record-only state.
                InitializeRibbon();
            }
            catch (System.Exception exc)
            {
                System.Windows.Forms.MessageBox.Show(@"Remove button: " + Environment.NewLine + exc.Message, @"Audio Addin");
            }
        }

        private void OutlookAppEvents_ItemLoad(object sender, object item)
        {
            try
            { 
                // Buttons go back to Record-only for each loaded item before the per-item state is
                // reset; an item loaded while a recording is in progress (a selection change, a new
                // mail) leaves the recording, its item and the buttons as they are.
                if (waveSource == null)
                {
                    InitializeRibbon();
                    this.currentItem = item;
                    signatureIsSet = false;
                    file = "";
                }

                // Checked on every item load. Nothing in this class makes the button visible again
                // once it has been hidden.
                if (LicenseHelper.GlobalProperties.IsLicensed)
                {
                    PurchaseButton.Visible = false;
                }
            }
            catch (System.Exception exc)
            {
                System.Windows.Forms.MessageBox.Show(@"Load ribbon: " + Environment.NewLine + exc.Message, @"Audio Addin");
            }
        }


        private void SetAudioSignature(bool setOnOff)
        {
            // Set before the try, so a failed append is not retried at the next Stop. Passing
            // false changes no body and only marks the flag.
            signatureIsSet = true;
            try
            {
                if (currentItem != null)
                {
                    if (currentItem is MailItem)
                    {
                        MailItem item = (MailItem)currentItem;

                        if (setOnOff)
                        {
                            // BodyFormat is read through late-bound reflection and converted to an
                            // int. The value 2 takes the HTML branch, and any other value appends
                            // plain text to Body.
                            int messageFormat = Convert.ToInt32(item.GetType().InvokeMember("BodyFormat", BindingFlags.GetProperty, null, item, null));
                            if (messageFormat == 2)
                            {
                                // The HTML link is concatenated onto the end of the existing
                                // HTMLBody string.
                                item.HTMLBody = item.HTMLBody + "<br/><br/>" +
                                                "Audio provided by <a style='text-decoration: none;text-weight: bold;' href ='http://audio-outlook.example/'>" +
                                                "Audio for Outlook - audio-outlook.example</a>.";
                            }
                            else
                            {
                                item.Body = item.Body + Environment.NewLine + Environment.NewLine +
                                    "Audio provided by Audio for Outlook - http://audio-outlook.example";
                            }
                        }

                    }
                    else if (currentItem is AppointmentItem)
                    {
                        AppointmentItem item = (AppointmentItem)currentItem;
                        if (setOnOff)
                        {
                            item.Body = item.Body + Environment.NewLine + Environment.NewLine + 
                                "Audio provided by Audio for Outlook - http://audio-outlook.example";
                        }
                    }
                    else if (currentItem is MeetingItem)
                    {
                        MeetingItem item = (MeetingItem)currentItem;
                        if (setOnOff)
                        {
                            item.Body = item.Body + Environment.NewLine + Environment.NewLine + 
                                "Audio provided by Audio for Outlook - http://audio-outlook.example";
                        }
                    }
                }
            }
            catch (System.Exception exc)
            {
                // Any COM or conversion failure while changing the body is reported here, and the
                // item is left as it was.
                MessageBox.Show(exc.Message + Environment.NewLine + @"Please contact ZalvaVan at support@audio-outlook.example for help with this issue.",
                    "Unlicensed Audio Signature");
            }

        }


        /// <summary>
        /// Handles only appointment and meeting items; any other item passed here gets nothing
        /// attached. Names are compared the same way as in AttachmentExist.
        /// </summary>
        private void AddAttachmentIfNotExist(object currentItem, string filename)
        {

            bool found = false;
            filename = Path.GetFileName(filename);
            if (currentItem is AppointmentItem)
            {
                found = false;
                AppointmentItem appointment = (AppointmentItem)currentItem;
                for (int i = 0; i < appointment.Attachments.Count; i++)
                {
                    if (appointment.Attachments[i].FileName.Equals(filename))
                    {
                        found = true;
                        break;
                    }

                }
                if (!found)
                    appointment.Attachments.Add(file, Type.Missing, Type.Missing, "audio.wav");
            }
            else if (currentItem is MeetingItem)
            {
                found = false;
                MeetingItem meeting = (MeetingItem)currentItem;
                for (int i = 0; i < meeting.Attachments.Count; i++)
                {
                    if (meeting.Attachments[i].FileName.Equals(filename))
                        found = true;

                }
                if (!found)
                    meeting.Attachments.Add(file, Type.Missing, Type.Missing, "audio.wav");
            }
        }

        /// <summary>
        /// The Record-only state: one recording at a time, with Play and Remove enabled only after
        /// Stop.
        /// </summary>
        private void InitializeRibbon()
        {
            RecordButton.Enabled = true;
            StopButton.Enabled = false;
            PlayButton.Enabled = false;
            RemoveButton.Enabled = false;
        }

        private bool AudioAvailable()
        {
            try
            {
                // Both null and "" count as no audio.
                if (String.IsNullOrEmpty(file))
                {
                    MessageBox.Show("No audio available");
                    return false;
                }
                else
                    return true;
            }
            catch (System.Exception exc)
            {
                System.Windows.Forms.MessageBox.Show(@"Audio available: " + Environment.NewLine + exc.Message, @"Audio Addin");
                return false;
            }
        }

        /// <summary>
        /// Non-null only while a recording runs. ItemLoad reads `waveSource == null` as "idle".
        /// </summary>
        WaveInEvent waveSource = null;
        WaveFileWriter waveFile = null;


        void waveSource_DataAvailable(object sender, WaveInEventArgs e)
        {
            try
            {
                // Only the first BytesRecorded bytes of the buffer hold data, and Flush pushes
                // each chunk to disk as it arrives.
                if (waveFile != null)
                {
                    waveFile.Write(e.Buffer, 0, e.BytesRecorded);
                    waveFile.Flush();
                }
            }
            catch (System.Exception exc)
            {
                System.Windows.Forms.MessageBox.Show(@"Wave data: " + Environment.NewLine + exc.Message, @"Audio Addin");
            }
        }

        void waveSource_RecordingStopped(object sender, NAudio.Wave.StoppedEventArgs e)
        {
            try
            {
                // Both checks tolerate a null field, so this handler is safe both after a partial
                // start in RecordButton_OnClick and on a normal stop. Nulling the fields lets the
                // next Record start fresh.
                if (waveSource != null)
                {
                    waveSource.Dispose();
                    waveSource = null;
                }

                if (waveFile != null)
                {
                    waveFile.Dispose();
                    waveFile = null;
                }
            }
            catch (System.Exception exc)
            {
                System.Windows.Forms.MessageBox.Show(@"Recording stopped: " + Environment.NewLine + exc.Message, @"Audio Addin");
            }
        }

        private void PurchaseButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            const string url = "https://order.shareit.com/cart/add?vendorid=VENDOR_ID" +
                               "&PRODUCT[PRODUCT_ID]=1&backlink=http%3A%2F%2Faudio-outlook.example";

            // Launches the browser executable reported by Utilities, passing the order URL as its
            // argument. There is no try block, so a failure to start propagates to the ribbon.
            var proc = new Process
                {
                    StartInfo =
                        {
                            FileName = Utilities.GetDefaultBrowserPath(),
                            Arguments = url
                        }
                };

            proc.Start();
        }

        private void adxActivationRibbonButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            // Every click opens a new, non-modal activation form.
            var activationForm = new LicenseHelper.ActivationForm();
            activationForm.Show();
        }

        private void adxVisitUsRibbonButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            const string url = "http://audio-outlook.example";

            // Same launch pattern as the purchase button, with the product site as the argument.
            var proc = new Process
            {
                StartInfo =
                {
                    FileName = Utilities.GetDefaultBrowserPath(),
                    Arguments = url
                }
            };

            proc.Start();
        }
    }
}
