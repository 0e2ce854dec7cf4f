/*
 * Shows a modal picker of the configured BLE devices as a three-level cascade: choosing a device
 * fills its services, and choosing a service fills that service's characteristics. The two
 * SelectedIndexChanged handlers drive the cascade, and each one looks up the current device index
 * again in the shared deviceList that OnLoad fills. On OK the selected device is copied into
 * SelDevice. Result, not the form's own DialogResult, carries the outcome back to the caller.
 */
namespace GATTTerm
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Forms;

    public class DeviceSelectDialog : Form
    {
        private List<BLEDevice> deviceList;

        public BLEDevice SelDevice;

        private IContainer components;
        private Button cancelButton;
        private Button okButton;
        private GroupBox groupBox1;
        private ListView listDevice;
        private Label label3;
        private ListView listCharacteristics;
        private Label label1;
        private ListView listService;

        public DialogResult Result { get; set; }

        public DeviceSelectDialog()
        {
            this.InitializeComponent();

            // Result starts as Cancel, so closing the window without pressing either button
            // reports Cancel.
            this.Result = DialogResult.Cancel;
        }

        private void OnLoad(object sender, EventArgs e)
        {
            // This must run before UpdateDeviceList, which indexes this list, and the selection
            // handlers read it too, so none of them work before the form loads.
            this.deviceList = GATTTerm.AppConfig.DeviceList;

            // 接続先リストビュー初期化
            this.listDevice.Columns.Add(Properties.Resources.IDS_DEVICENAME);
            this.listDevice.Columns.Add(Properties.Resources.IDS_ADVNAME);
            this.listDevice.Columns[0].Width = 150;
            this.listDevice.Columns[1].Width = 150;

            // サービスリストビュー初期化
            this.listService.Columns.Add(Properties.Resources.IDS_SERVICENAME);
            this.listService.Columns.Add("UUID");
            this.listService.Columns[0].Width = 150;
            this.listService.Columns[1].Width = 150;

            // キャラクタリスティックリストビュー初期化
            this.listCharacteristics.Columns.Add(Properties.Resources.IDS_CHARANAME);
            this.listCharacteristics.Columns.Add("UUID");
            this.listCharacteristics.Columns[0].Width = 150;
            this.listCharacteristics.Columns[1].Width = 150;

            // デバイスリストビューにアイテム追加
            this.UpdateDeviceList(0);
        }

        private void UpdateDeviceList(int cursor)
        {
            this.listDevice.Items.Clear();

            for (int i = 0; i < this.deviceList.Count; i++)
            {
                ListViewItem item = new ListViewItem();
                item.Text = this.deviceList[i].DeviceName;
                item.SubItems.Add(this.deviceList[i].AdvertiseName);
                this.listDevice.Items.Add(item);
            }

            // Cursor is only checked against the upper bound; with no devices, 0 < 0 is false and
            // no row is selected.
            if (cursor < listDevice.Items.Count)
            {
                this.listDevice.Items[cursor].Selected = true;
            }
        }

        private int GetDeviceListSelectedIndex()
        {
            if (this.listDevice.SelectedItems.Count == 0)
            {
                return -1;
            }

            // Only the first selected row is used, and the range check guards against the view and
            // deviceList disagreeing.
            int index = this.listDevice.SelectedItems[0].Index;
            if (index < 0 || index >= this.deviceList.Count)
            {
                // リストにないアイテム
                return -1;
            }

            return index;
        }

        private void listDevice_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Both child lists are cleared first, so a deselection, which also raises this event,
            // leaves them empty instead of showing the previous device's data.
            this.listService.Items.Clear();
            this.listCharacteristics.Items.Clear();

            int index = this.GetDeviceListSelectedIndex();

            if (index >= 0)
            {
                this.UpdateServiceList(this.deviceList[index], 0);
            }
        }

        private void UpdateServiceList(BLEDevice dev, int cursor)
        {
            this.listService.Items.Clear();
            int cnt = dev.ServiceList.Count;

            for (int i = 0; i < cnt; i++)
            {
                ListViewItem item = new ListViewItem();

                item.Text = dev.ServiceList[i].Name;
                item.SubItems.Add(dev.ServiceList[i].Uuid.ToString());
                this.listService.Items.Add(item);
            }

            if (cursor < this.listService.Items.Count)
            {
                this.listService.Items[cursor].Selected = true;
            }
        }

        private int GetServiceListSelectedIndex(BLEDevice dev)
        {
            if (this.listService.SelectedItems.Count == 0)
            {
                return -1;
            }

            int index = this.listService.SelectedItems[0].Index;
            if (index < 0 || index >= dev.ServiceList.Count)
            {
                return -1;
            }

            return index;
        }

        private void listService_SelectedIndexChanged(object sender, EventArgs e)
        {
            // キャラクタリスティックリスト消去
            this.listCharacteristics.Items.Clear();

            int devIndex = this.GetDeviceListSelectedIndex();
            if (devIndex < 0)
            {
                return;
            }

            // The device is looked up again because the service rows hold no link to their device;
            // the returned index is checked against that device's ServiceList.
            int index = this.GetServiceListSelectedIndex(this.deviceList[devIndex]);

            if (index >= 0)
            {
                this.UpdateCharacteristicList(this.deviceList[devIndex].ServiceList[index], 0);
            }
        }

        private void UpdateCharacteristicList(BLEService svc, int cursor)
        {
            this.listCharacteristics.Items.Clear();
            int cnt = svc.CharaList.Count;

            for (int i = 0; i < cnt; i++)
            {
                ListViewItem item = new ListViewItem();
                item.Text = svc.CharaList[i].Name;
                item.SubItems.Add(svc.CharaList[i].Uuid.ToString());
                this.listCharacteristics.Items.Add(item);
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            int index = this.GetDeviceListSelectedIndex();

            // With no device selected, SelDevice keeps its previous value, which is null unless it
            // was set from outside, while Result still becomes OK.
            if (index >= 0)
            {
                // The caller gets a new object filled by Copy from the list entry, not the entry
                // from AppConfig.DeviceList itself.
                this.SelDevice = new BLEDevice();
                this.SelDevice.Copy(this.deviceList[index]);
            }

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

        /// <summary>
        /// Creates the controls, takes their sizes and texts from the form's resources, and wires
        /// the handlers; OnLoad is attached only here, so the lists stay empty until the form first
        /// loads.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DeviceSelectDialog));
            this.cancelButton = new Button();
            this.okButton = new Button();
            this.groupBox1 = new GroupBox();
            this.listService = new ListView();
            this.label3 = new Label();
            this.listCharacteristics = new ListView();
            this.label1 = new Label();
            this.listDevice = new ListView();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();

            // cancelButton
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new EventHandler(this.cancelButton_Click);

            // okButton
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new EventHandler(this.okButton_Click);

            // groupBox1
            this.groupBox1.Controls.Add(this.listService);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.listCharacteristics);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.listDevice);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;

            // listService
            this.listService.FullRowSelect = true;
            this.listService.GridLines = true;
            this.listService.HideSelection = false;
            resources.ApplyResources(this.listService, "listService");
            this.listService.Name = "listService";
            this.listService.UseCompatibleStateImageBehavior = false;
            this.listService.View = View.Details;
            this.listService.SelectedIndexChanged += new EventHandler(this.listService_SelectedIndexChanged);

            // label3
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";

            // listCharacteristics
            this.listCharacteristics.FullRowSelect = true;
            this.listCharacteristics.GridLines = true;
            this.listCharacteristics.HideSelection = false;
            resources.ApplyResources(this.listCharacteristics, "listCharacteristics");
            this.listCharacteristics.Name = "listCharacteristics";
            this.listCharacteristics.UseCompatibleStateImageBehavior = false;
            this.listCharacteristics.View = View.Details;

            // label1
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";

            // listDevice
            this.listDevice.FullRowSelect = true;
            this.listDevice.GridLines = true;
            this.listDevice.HideSelection = false;
            resources.ApplyResources(this.listDevice, "listDevice");
            this.listDevice.Name = "listDevice";
            this.listDevice.UseCompatibleStateImageBehavior = false;
            this.listDevice.View = View.Details;
            this.listDevice.SelectedIndexChanged += new EventHandler(this.listDevice_SelectedIndexChanged);

            // DeviceSelectDialog
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "DeviceSelectDialog";
            this.Load += new EventHandler(this.OnLoad);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
