/*
 * Shows a fixed-size form for entering a user name and a licence key. The OK handler passes the
 * trimmed key to AppConfig.SetLicence. Only when the key is accepted does it store the trimmed
 * name, write the licence to the registry, save the config file, set Result to OK and close. A
 * rejected key shows a localized error and keeps the dialog open. The form's own DialogResult is
 * never set here, so callers read Result.
 */
namespace GATTTerm
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    /// <summary>
    /// Registers the user name and licence key. Result stays Cancel unless the key is accepted by
    /// GATTTerm.AppConfig.SetLicence; a wrong key keeps the dialog open.
    /// </summary>
    public class UserRegistDialog : Form
    {
        private IContainer components;
        private GroupBox groupBox1;
        private Label label1;
        private TextBox editUserName;
        private Label label2;
        private TextBox editLicenceKey;
        private Button okButton;
        private Button cancelButton;

        /// <summary>
        /// Starts as Cancel, so closing by the title bar reports Cancel. OK only when the
        /// registration succeeded.
        /// </summary>
        public DialogResult Result { get; set; }

        public UserRegistDialog()
        {
            this.InitializeComponent();

            this.Result = DialogResult.Cancel;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // Nothing is stored or saved until the key is accepted.
            if (GATTTerm.AppConfig.SetLicence(this.editLicenceKey.Text.Trim()))
            {
                GATTTerm.AppConfig.SetUserName(this.editUserName.Text.Trim());
                GATTTerm.AppConfig.SaveLicenceToRegistory();
                GATTTerm.AppConfig.SaveFile();

                this.Result = DialogResult.OK;
                this.Close();
                return;
            }

            // The dialog stays open so the key can be corrected.
            ComponentResourceManager resources = new ComponentResourceManager(typeof(UserRegistDialog));
            // The message text is the IDS_WRONG_KEY string from this form's resources, and the
            // dialog's title is used as the caption.
            MessageBox.Show(resources.GetString("IDS_WRONG_KEY"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            // Focusing the key box and selecting its whole text lets the next keystrokes replace
            // the rejected key.
            this.editLicenceKey.Focus();
            this.editLicenceKey.SelectAll();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.Result = DialogResult.Cancel;
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Texts, positions and sizes all come from the resources through ApplyResources. This
        /// method also caps the key box at 16 characters and wires both buttons to their handlers,
        /// which is why the constructor calls it first.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(UserRegistDialog));
            this.groupBox1 = new GroupBox();
            this.label1 = new Label();
            this.editUserName = new TextBox();
            this.label2 = new Label();
            this.editLicenceKey = new TextBox();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();

            // groupBox1
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.editUserName);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.editLicenceKey);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;

            // label1
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";

            // editUserName
            resources.ApplyResources(this.editUserName, "editUserName");
            this.editUserName.Name = "editUserName";

            // label2
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";

            // editLicenceKey
            resources.ApplyResources(this.editLicenceKey, "editLicenceKey");
            this.editLicenceKey.MaxLength = 16;
            this.editLicenceKey.Name = "editLicenceKey";

            // okButton
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new EventHandler(this.okButton_Click);

            // cancelButton
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new EventHandler(this.cancelButton_Click);

            // UserRegistDialog
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "UserRegistDialog";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
