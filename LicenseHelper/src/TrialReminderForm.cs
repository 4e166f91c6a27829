/*
 * The startup window that reports the remaining trial days and offers to buy or activate. Its Load
 * handler reads GlobalProperties.TrialDaysLeft, which Utilities.GetLicenseInformation set before
 * Application.Run. Register opens ActivationForm modally and closes this window once that dialog
 * has set IsLicensed. Buy opens the order page in the browser found by
 * Utilities.GetDefaultBrowserPath. Because this is the form passed to Application.Run, closing it
 * ends the program.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace LicenseHelper
{
    public class TrialReminderForm : Form
    {
        #region Private member variables

        private System.ComponentModel.IContainer components = null;
        private Panel panFrame;
        private PictureBox picLogo;
        private Label lblTrialHeader;
        private Label label1;
        private Button cmdBuy;
        private Button btnClose;
        private Button cmdRegister;

        #endregion Private member variables

        #region Constructor

        public TrialReminderForm()
        {
            InitializeComponent();
        }

        #endregion Constructor

        #region Event handlers

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void cmdBuy_Click(object sender, EventArgs e)
        {
            // The browser executable is started directly with the URL as its argument, rather than
            // through the shell.
            Process browser = new Process();
            browser.StartInfo.FileName = Utilities.GetDefaultBrowserPath();
            browser.StartInfo.Arguments = "https://order.shareit.com/cart/add?vendorid=VENDOR_ID&PRODUCT[PRODUCT_ID]=1&backlink=http%3A%2F%2Fwww.vendor.example";
            browser.Start();
            Close();
        }

        private void cmdRegister_Click(object sender, EventArgs e)
        {
            try
            {
                // ShowDialog blocks until the activation dialog closes. Its result is ignored, and
                // success is read only from the shared flag.
                Form activationWindow = new ActivationForm();
                activationWindow.ShowDialog();
                if (GlobalProperties.IsLicensed)
                {
                    Close();
                }
            }
            catch (Exception caught)
            {
                // Exceptions raised while the activation dialog is being created or run are shown
                // here.
                MessageBox.Show(caught.Message);
            }
        }

        #endregion Event handlers

        private void label1_Click(object sender, EventArgs e)
        {
        }

        private void TrialReminderForm_Load(object sender, EventArgs e)
        {
            // Replaces the title set by the designer code.
            Text = "Audio for Outlook";
            // Zero or fewer days, including -1 from an unreadable first-use date, show the ended
            // message. For example, 20 days gives "The trial period will end in 20 days".
            if (GlobalProperties.TrialDaysLeft < 1)
            {
                lblTrialHeader.Text = "The trial period has ended";
            }
            else
            {
                lblTrialHeader.Text = string.Format("The trial period will end in {0} days", GlobalProperties.TrialDaysLeft);
            }
            GlobalProperties.HasBeenShown = true;
        }

        private void TrialReminderForm_Shown(object sender, EventArgs e)
        {
            // Toggling TopMost brings the window to the front once without keeping it above other
            // windows.
            TopMost = true;
            TopMost = false;
            Focus();
        }

        #region Windows Form Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TrialReminderForm));
            panFrame = new Panel();
            label1 = new Label();
            lblTrialHeader = new Label();
            picLogo = new PictureBox();
            btnClose = new Button();
            cmdRegister = new Button();
            cmdBuy = new Button();
            panFrame.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)picLogo).BeginInit();
            SuspendLayout();
            // 
            // panFrame
            // 
            panFrame.Anchor = (AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
            panFrame.BackColor = System.Drawing.Color.White;
            panFrame.Controls.Add(label1);
            panFrame.Controls.Add(lblTrialHeader);
            panFrame.Controls.Add(picLogo);
            panFrame.Location = new System.Drawing.Point(-4, -1);
            panFrame.Name = "panFrame";
            panFrame.Size = new System.Drawing.Size(384, 133);
            panFrame.TabIndex = 0;
            // 
            // label1
            // 
            label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            label1.Location = new System.Drawing.Point(57, 45);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(313, 71);
            label1.TabIndex = 2;
            label1.Text = "To purchase the product, click \"Buy now\" and you\'ll be redirected to our online shop.\r\nTo register with your purchased activation key, click \"Register\".";
            label1.Click += new EventHandler(label1_Click);
            // 
            // lblTrialHeader
            // 
            lblTrialHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblTrialHeader.Location = new System.Drawing.Point(54, 10);
            lblTrialHeader.Name = "lblTrialHeader";
            lblTrialHeader.Size = new System.Drawing.Size(317, 48);
            lblTrialHeader.TabIndex = 1;
            lblTrialHeader.Text = "The trial period has ended.";
            // 
            // picLogo
            // 
            picLogo.Image = Properties.Resources.Record32;
            picLogo.InitialImage = Properties.Resources.Record32;
            picLogo.Location = new System.Drawing.Point(14, 12);
            picLogo.Name = "picLogo";
            picLogo.Size = new System.Drawing.Size(34, 36);
            picLogo.TabIndex = 0;
            picLogo.TabStop = false;
            // 
            // btnClose
            // 
            btnClose.Location = new System.Drawing.Point(272, 141);
            btnClose.Name = "btnClose";
            btnClose.Size = new System.Drawing.Size(95, 36);
            btnClose.TabIndex = 2;
            btnClose.Text = "Close";
            btnClose.UseVisualStyleBackColor = true;
            btnClose.Click += new EventHandler(btnClose_Click);
            // 
            // cmdRegister
            // 
            cmdRegister.Image = (System.Drawing.Image)resources.GetObject("cmdRegister.Image");
            cmdRegister.Location = new System.Drawing.Point(141, 141);
            cmdRegister.Name = "cmdRegister";
            cmdRegister.Size = new System.Drawing.Size(95, 36);
            cmdRegister.TabIndex = 3;
            cmdRegister.Text = "Register";
            cmdRegister.TextImageRelation = TextImageRelation.ImageBeforeText;
            cmdRegister.UseVisualStyleBackColor = true;
            cmdRegister.Click += new EventHandler(cmdRegister_Click);
            // 
            // cmdBuy
            // 
            cmdBuy.Image = Properties.Resources.shopping_basket_add24;
            cmdBuy.Location = new System.Drawing.Point(10, 141);
            cmdBuy.Name = "cmdBuy";
            cmdBuy.Size = new System.Drawing.Size(95, 36);
            cmdBuy.TabIndex = 1;
            cmdBuy.Text = "Buy now!";
            cmdBuy.TextImageRelation = TextImageRelation.ImageBeforeText;
            cmdBuy.UseVisualStyleBackColor = true;
            cmdBuy.Click += new EventHandler(cmdBuy_Click);
            // 
            // TrialReminderForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(377, 186);
            Controls.Add(cmdRegister);
            Controls.Add(btnClose);
            Controls.Add(cmdBuy);
            Controls.Add(panFrame);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "TrialReminderForm";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Trial Version Information";
            Load += new EventHandler(TrialReminderForm_Load);
            Shown += new EventHandler(TrialReminderForm_Shown);
            panFrame.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)picLogo).EndInit();
            ResumeLayout(false);
        }

        #endregion Windows Form Designer generated code
    }
}
