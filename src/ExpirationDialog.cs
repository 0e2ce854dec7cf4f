/*
 * Shows a modal prompt with two choices: the license button opens UserRegistDialog and adopts its
 * Result, while the later button or closing the window leaves Cancel.
 */
namespace GATTTerm
{
    using System.ComponentModel;
    using System.Windows.Forms;

    public class ExpirationDialog : Form
    {
        private IContainer components;
        private GroupBox groupBox1;
        private Label label2;
        private Label label1;
        private Button licenseButton;
        private Button laterButton;

        public DialogResult Result { get; set; }

        public ExpirationDialog()
        {
            this.InitializeComponent();

            this.Result = DialogResult.Cancel;
        }

        /// <summary>
        /// Result is read before Dispose, so this dialog reports whatever the registration dialog
        /// reported, and a caller sees OK only when that dialog set it.
        /// </summary>
        private void licenseButton_Click(object sender, System.EventArgs e)
        {
            UserRegistDialog dlg = new UserRegistDialog();
            dlg.ShowDialog();
            this.Result = dlg.Result;
            dlg.Dispose();
            this.Close();
        }

        private void laterButton_Click(object sender, System.EventArgs e)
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

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ExpirationDialog));
            this.groupBox1 = new GroupBox();
            this.label2 = new Label();
            this.label1 = new Label();
            this.licenseButton = new Button();
            this.laterButton = new Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();

            // groupBox1
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;

            // label2
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";

            // label1
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";

            // licenseButton
            resources.ApplyResources(this.licenseButton, "licenseButton");
            this.licenseButton.Name = "licenseButton";
            this.licenseButton.UseVisualStyleBackColor = true;
            this.licenseButton.Click += new System.EventHandler(this.licenseButton_Click);

            // laterButton
            resources.ApplyResources(this.laterButton, "laterButton");
            this.laterButton.Name = "laterButton";
            this.laterButton.UseVisualStyleBackColor = true;
            this.laterButton.Click += new System.EventHandler(this.laterButton_Click);

            // ExpirationDialog
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.laterButton);
            this.Controls.Add(this.licenseButton);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "ExpirationDialog";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
