/*
 * Edits a device name and a list of service UUIDs loaded from GATTTerm.AppConfig. After loading,
 * Add and Delete change only the list box. OK is the one step that writes back: it replaces the
 * stored name and UUID list with the box contents and saves the config file. Cancel or closing the
 * window leaves AppConfig as loaded.
 */
namespace GATTTerm
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    /// <summary>
    /// Edits the scan filter (device name and service UUIDs) kept in GATTTerm.AppConfig. Result
    /// stays Cancel unless OK is pressed; only OK changes and saves the settings.
    /// </summary>
    public class SearchConditionDialog : Form
    {
        private IContainer components;
        private Label label1;
        private TextBox editDeviceName;
        private GroupBox groupBox1;
        private ListBox listService;
        private TextBox editServiceUuid;
        private Button addButton;
        private Button deleteButton;
        private Button okButton;
        private Button cancelButton;

        /// <summary>
        /// Starts as Cancel, so closing by the title bar reports Cancel.
        /// </summary>
        public DialogResult Result { get; set; }

        public SearchConditionDialog()
        {
            this.InitializeComponent();

            this.Result = DialogResult.Cancel;
        }

        private void OnLoad(object sender, EventArgs e)
        {
            // The list holds Guid items; the ListBox shows them with ToString.
            this.editDeviceName.Text = GATTTerm.AppConfig.SearchCondName;
            this.listService.Items.Clear();
            foreach (Guid uuid in GATTTerm.AppConfig.SearchCondService)
            {
                this.listService.Items.Add(uuid);
            }
        }

        private void addButton_Click(object sender, EventArgs e)
        {
            Guid uuid;
            // Guid.TryParse accepts several text forms, for example with braces or without
            // hyphens, after surrounding spaces are trimmed. A failure shows a warning from this
            // form's resources and returns focus to the box, which keeps its text for correction.
            if (!Guid.TryParse(this.editServiceUuid.Text.Trim(), out uuid))
            {
                ComponentResourceManager resources = new ComponentResourceManager(typeof(SearchConditionDialog));
                MessageBox.Show(resources.GetString("IDS_INVALID_UUID"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.editServiceUuid.Focus();
                return;
            }

            // A UUID already in the list is selected rather than added twice.
            int index = this.listService.Items.IndexOf(uuid);
            // IndexOf compares Guid values, so the same UUID typed in upper case or with braces
            // matches an existing entry. Items.Add returns the new index, so either way index
            // names the entry to select.
            if (index < 0)
            {
                index = this.listService.Items.Add(uuid);
            }

            this.listService.SelectedIndex = index;
            this.editServiceUuid.Text = "";
        }

        private void deleteButton_Click(object sender, EventArgs e)
        {
            int index = this.listService.SelectedIndex;
            // With nothing selected, Delete does nothing and shows no message.
            if (index < 0)
            {
                return;
            }

            this.listService.Items.RemoveAt(index);
            if (this.listService.Items.Count > 0)
            {
                // The selection stays at the same position or moves to the new last item: removing
                // index 2 of 3 selects index 1. Removing the only item leaves nothing selected.
                this.listService.SelectedIndex = Math.Min(index, this.listService.Items.Count - 1);
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // The name is trimmed, so an all-blank entry is stored as an empty string.
            GATTTerm.AppConfig.SearchCondName = this.editDeviceName.Text.Trim();
            // Clearing and re-adding stores the UUIDs in the order the list shows them.
            GATTTerm.AppConfig.SearchCondService.Clear();
            foreach (Guid uuid in this.listService.Items)
            {
                GATTTerm.AppConfig.SearchCondService.Add(uuid);
            }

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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SearchConditionDialog));
            this.label1 = new Label();
            this.editDeviceName = new TextBox();
            this.groupBox1 = new GroupBox();
            this.listService = new ListBox();
            this.editServiceUuid = new TextBox();
            this.addButton = new Button();
            this.deleteButton = new Button();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();

            // label1
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";

            // editDeviceName
            resources.ApplyResources(this.editDeviceName, "editDeviceName");
            this.editDeviceName.Name = "editDeviceName";

            // groupBox1
            this.groupBox1.Controls.Add(this.listService);
            this.groupBox1.Controls.Add(this.editServiceUuid);
            this.groupBox1.Controls.Add(this.addButton);
            this.groupBox1.Controls.Add(this.deleteButton);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;

            // listService
            this.listService.IntegralHeight = false;
            resources.ApplyResources(this.listService, "listService");
            this.listService.Name = "listService";

            // editServiceUuid
            resources.ApplyResources(this.editServiceUuid, "editServiceUuid");
            this.editServiceUuid.Name = "editServiceUuid";

            // addButton
            resources.ApplyResources(this.addButton, "addButton");
            this.addButton.Name = "addButton";
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new EventHandler(this.addButton_Click);

            // deleteButton
            resources.ApplyResources(this.deleteButton, "deleteButton");
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.UseVisualStyleBackColor = true;
            this.deleteButton.Click += new EventHandler(this.deleteButton_Click);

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

            // SearchConditionDialog
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.editDeviceName);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "SearchConditionDialog";
            this.Load += new EventHandler(this.OnLoad);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
