/*
 * A dialog that sends a user-entered activation key to the activation web service and stores a
 * successful reply. The Register button is wired to btnOK_Click, which calls Service.Activate
 * synchronously and checks the shape of the reply. On success it writes the key and the reply to
 * the registry through Utilities and sets the shared GlobalProperties flags. The caller learns the
 * outcome only by reading GlobalProperties.IsLicensed after the dialog closes, and the Load
 * handler reads the same flag to fill the status line.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace LicenseHelper
{
    public class ActivationForm : Form
    {
        #region Private member variables

        private System.ComponentModel.IContainer components = null;
        private TextBox txtActivationKey;
        private Label lblActivationKey;
        private Button btnCancel;
        private Label label1;
        private Label lblStatus;
        private Button cmdRegister;
        #endregion Private member variables

        #region Constructor

        public ActivationForm()
        {
            InitializeComponent();
        }

        #endregion Constructor

        #region Event handlers

        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                // Only an empty box is rejected here; the service judges the key's format.
                if (txtActivationKey.Text.Length < 1)
                {
                    MessageBox.Show("Enter your activation code and try again");
                    return;
                }
                Cursor = Cursors.WaitCursor;
                // Each attempt sends a freshly generated GUID as the client code, so retries never
                // reuse one.
                string ClientKey = Guid.NewGuid().ToString();
                biz.zalvavan.activationservice.Service s = new biz.zalvavan.activationservice.Service();
                // The web call blocks the UI thread until it returns, which is why the wait cursor
                // is set just before it.
                string result = s.Activate(txtActivationKey.Text, ClientKey, "Windows User");
                string[] temp = result.Split('-');
                // A valid reply must split into exactly five '-' parts and contain no space. For
                // example, a GUID-shaped "aaaa-bb-cc-dd-eeee" passes, while an error sentence
                // fails on its spaces and is shown to the user as it was received.
                if (temp.Length == 5 && !result.Contains(" "))
                {
                    // Stores the typed key as Key 2 and the server reply as Key 3, the pair
                    // GetLicenseInformation checks on the next start.
                    Utilities.SetRegistryClientLicense(txtActivationKey.Text, result);
                    GlobalProperties.IsLicensed = true;
                    // Sets -1 as the licensed marker, as GetLicenseInformation does.
                    GlobalProperties.TrialDaysLeft = -1;
                    MessageBox.Show(@"Activation succeeded", "Activation result", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    Close();
                }
                else
                {
                    MessageBox.Show(result, "Activation result", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                // The cursor is reset on the success, rejection and exception paths, so the wait
                // cursor never remains after a failed call.
                Cursor = Cursors.Default;
            }
            catch (Exception caught)
            {
                Cursor = Cursors.Default;
                MessageBox.Show(caught.Message);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void ActivationForm_Load(object sender, EventArgs e)
        {
            // The status label stays blank unless the state loaded at startup or an earlier
            // activation already set IsLicensed.
            if (GlobalProperties.IsLicensed)
            {
                lblStatus.Text = "The product is activated successfully";
            }
        }

        private void cmdBuy_Click(object sender, EventArgs e)
        {
            Process browser = new Process();
            browser.StartInfo.FileName = Utilities.GetDefaultBrowserPath();
            browser.StartInfo.Arguments = "https://order.shareit.com/cart/add?vendorid=VENDOR_ID&PRODUCT[PRODUCT_ID]=1&backlink=http%3A%2F%2Fwww.vendor.example";
            browser.Start();
            Close();
        }

        #endregion Event handlers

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ActivationForm));
            txtActivationKey = new TextBox();
            lblActivationKey = new Label();
            btnCancel = new Button();
            label1 = new Label();
            lblStatus = new Label();
            cmdRegister = new Button();
            SuspendLayout();
            // 
            // txtActivationKey
            // 
            txtActivationKey.Location = new System.Drawing.Point(28, 76);
            txtActivationKey.Name = "txtActivationKey";
            txtActivationKey.Size = new System.Drawing.Size(334, 20);
            txtActivationKey.TabIndex = 0;
            // 
            // lblActivationKey
            // 
            lblActivationKey.AutoSize = true;
            lblActivationKey.Location = new System.Drawing.Point(25, 60);
            lblActivationKey.Name = "lblActivationKey";
            lblActivationKey.Size = new System.Drawing.Size(78, 13);
            lblActivationKey.TabIndex = 13;
            lblActivationKey.Text = "Activation Key:";
            // 
            // btnCancel
            // 
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new System.Drawing.Point(266, 117);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(95, 40);
            btnCancel.TabIndex = 3;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += new EventHandler(btnCancel_Click);
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            label1.Location = new System.Drawing.Point(24, 22);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(171, 24);
            label1.TabIndex = 12;
            label1.Text = "Product registration";
            // 
            // lblStatus
            // 
            lblStatus.AutoSize = true;
            lblStatus.Location = new System.Drawing.Point(5, 169);
            lblStatus.Name = "lblStatus";
            lblStatus.Size = new System.Drawing.Size(10, 13);
            lblStatus.TabIndex = 14;
            lblStatus.Text = " ";
            // 
            // cmdRegister
            // 
            cmdRegister.Image = (System.Drawing.Image)resources.GetObject("cmdRegister.Image");
            cmdRegister.Location = new System.Drawing.Point(165, 117);
            cmdRegister.Name = "cmdRegister";
            cmdRegister.Size = new System.Drawing.Size(95, 40);
            cmdRegister.TabIndex = 2;
            cmdRegister.Text = "Register";
            cmdRegister.TextImageRelation = TextImageRelation.ImageBeforeText;
            cmdRegister.UseVisualStyleBackColor = true;
            cmdRegister.Click += new EventHandler(btnOK_Click);
            // 
            // ActivationForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(388, 184);
            Controls.Add(cmdRegister);
            Controls.Add(lblStatus);
            Controls.Add(txtActivationKey);
            Controls.Add(lblActivationKey);
            Controls.Add(btnCancel);
            Controls.Add(label1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ActivationForm";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Activation Form";
            Load += new EventHandler(ActivationForm_Load);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion Windows Form Designer generated code
    }
}
