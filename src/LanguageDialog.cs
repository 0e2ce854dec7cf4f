/*
 * Lets the user choose between the language tags "ja-JP" and "en-US" with two radio buttons. On
 * load, the tag stored in GATTTerm.AppConfig decides which button is checked. OK writes the
 * checked button's tag back, saves the config file and closes. Callers read Result after the
 * dialog closes to tell OK apart from every other way out.
 */
namespace GATTTerm
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Windows.Forms;

    /// <summary>
    /// Chooses the application language (Japanese or English). OK stores and saves it; it takes
    /// effect at the next start. Result stays Cancel unless OK is pressed.
    /// </summary>
    public class LanguageDialog : Form
    {
        private IContainer components;
        private GroupBox groupBox1;
        private RadioButton radioJapanese;
        private RadioButton radioEnglish;
        private Label label1;
        private Button okButton;
        private Button cancelButton;

        /// <summary>
        /// Starts as Cancel, so closing by the title bar reports Cancel.
        /// </summary>
        public DialogResult Result { get; set; }

        public LanguageDialog()
        {
            this.InitializeComponent();

            this.Result = DialogResult.Cancel;
        }

        private void OnLoad(object sender, EventArgs e)
        {
            string lang = GATTTerm.AppConfig.GetLanguage();

            // With no stored choice, the current UI culture decides.
            if (!"ja-JP".Equals(lang) && !"en-US".Equals(lang))
            {
                // For example, a Japanese UI gives "ja-JP", while any other UI language, such as
                // German, gives "en-US".
                lang = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ja" ? "ja-JP" : "en-US";
            }

            this.radioJapanese.Checked = "ja-JP".Equals(lang);
            // Exactly one button ends up checked, so OK always has a definite tag to store.
            this.radioEnglish.Checked = !this.radioJapanese.Checked;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // The tag is stored and the file saved before Result is set and the form closes.
            GATTTerm.AppConfig.SetLanguage(this.radioJapanese.Checked ? "ja-JP" : "en-US");
            GATTTerm.AppConfig.SaveFile();

            this.Result = DialogResult.OK;
            this.Close();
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

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(LanguageDialog));
            this.groupBox1 = new GroupBox();
            this.radioJapanese = new RadioButton();
            this.radioEnglish = new RadioButton();
            this.label1 = new Label();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();

            // groupBox1
            this.groupBox1.Controls.Add(this.radioJapanese);
            this.groupBox1.Controls.Add(this.radioEnglish);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;

            // radioJapanese
            resources.ApplyResources(this.radioJapanese, "radioJapanese");
            this.radioJapanese.Name = "radioJapanese";
            this.radioJapanese.TabStop = true;
            this.radioJapanese.UseVisualStyleBackColor = true;

            // radioEnglish
            resources.ApplyResources(this.radioEnglish, "radioEnglish");
            this.radioEnglish.Name = "radioEnglish";
            this.radioEnglish.TabStop = true;
            this.radioEnglish.UseVisualStyleBackColor = true;

            // label1
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";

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

            // LanguageDialog
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "LanguageDialog";
            this.Load += new EventHandler(this.OnLoad);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
