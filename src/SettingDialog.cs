/*
 * Edits a three-level tree of BLEDevice, BLEService and BLECharacteristic definitions, together
 * with the logging switch and folder. Three list views form a master-detail chain: selecting a
 * device fills the service list, selecting a service fills the characteristic list, and each
 * level's edit boxes mirror the selected row. Every Add, Change and Delete edits the private
 * deviceList and then refreshes the affected list, which cascades down to the levels below. Lists
 * are matched to the model by row index, so every handler resolves the selection first and treats
 * -1 as nothing selected.
 */
namespace GATTTerm
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Forms;

    /// <summary>
    /// Edits the user's device definitions (devices, their services and characteristics) and the
    /// log settings. All edits are made on a copy; OK applies it to GATTTerm.AppConfig and saves
    /// GATTTerm.ini, Cancel discards it. Result stays Cancel unless OK is pressed.
    /// </summary>
    public class SettingDialog : Form
    {
        /// <summary>
        /// Working device tree that all edits change; only OK hands these objects over to
        /// AppConfig.
        /// </summary>
        private List<BLEDevice> deviceList = new List<BLEDevice>();

        /// <summary>
        /// Kept from InitializeComponent so that ResourceText and ShowError can load message
        /// strings from this form's resources later.
        /// </summary>
        private ComponentResourceManager resources;

        private IContainer components;
        private GroupBox groupDevice;
        private ListView listDevice;
        private Label labelDeviceName;
        private TextBox editDeviceName;
        private Label labelAdvName;
        private TextBox editAdvName;
        private Button deviceAddButton;
        private Button deviceChangeButton;
        private Button deviceDeleteButton;
        private GroupBox groupService;
        private ListView listService;
        private Label labelServiceName;
        private TextBox editServiceName;
        private Label labelServiceUUID;
        private TextBox editServiceUUID;
        private Button serviceAddButton;
        private Button serviceChangeButton;
        private Button serviceDeleteButton;
        private GroupBox groupCharacteristic;
        private ListView listCharacteristics;
        private Label labelCharaName;
        private TextBox editCharaName;
        private Label labelCharaUUID;
        private TextBox editCharaUUID;
        private CheckBox checkCharaRead;
        private CheckBox checkCharaWrite;
        private CheckBox checkCharaNotify;
        private Label labelCharaValue;
        private TextBox editCharaValue;
        private Label labelCharaDesc;
        private TextBox editCharaDesc;
        private Button charaAddButton;
        private Button charaChangeButton;
        private Button charaDeleteButton;
        private GroupBox groupLog;
        private CheckBox checkLogEnabled;
        private Label labelLogFolder;
        private TextBox editLogFolder;
        private Button logFolderButton;
        private Label labelLogNote;
        private Button okButton;
        private Button cancelButton;

        /// <summary>
        /// Starts as Cancel, so closing by the title bar reports Cancel.
        /// </summary>
        public DialogResult Result { get; set; }

        public SettingDialog()
        {
            this.InitializeComponent();

            this.Result = DialogResult.Cancel;
        }

        private void OnLoad(object sender, EventArgs e)
        {
            // Work on a deep copy, so Cancel leaves AppConfig as it was.
            this.deviceList.Clear();
            foreach (BLEDevice dev in GATTTerm.AppConfig.DeviceList)
            {
                BLEDevice copy = new BLEDevice();
                copy.Copy(dev);
                this.deviceList.Add(copy);
            }

            // Translated headers come from Properties.Resources in the UI culture, while "UUID"
            // and "R/W/N" are fixed text; widths are in pixels.
            this.listDevice.Columns.Add(Properties.Resources.IDS_DEVICENAME);
            this.listDevice.Columns.Add(Properties.Resources.IDS_ADVNAME);
            this.listDevice.Columns[0].Width = 112;
            this.listDevice.Columns[1].Width = 112;

            this.listService.Columns.Add(Properties.Resources.IDS_SERVICENAME);
            this.listService.Columns.Add("UUID");
            this.listService.Columns[0].Width = 100;
            this.listService.Columns[1].Width = 240;

            this.listCharacteristics.Columns.Add(Properties.Resources.IDS_CHARANAME);
            this.listCharacteristics.Columns.Add("R/W/N");
            this.listCharacteristics.Columns.Add("UUID");
            this.listCharacteristics.Columns.Add(Properties.Resources.IDS_VALUE);
            this.listCharacteristics.Columns[0].Width = 125;
            this.listCharacteristics.Columns[1].Width = 50;
            this.listCharacteristics.Columns[2].Width = 240;
            this.listCharacteristics.Columns[3].Width = 120;

            // The log settings are shown from AppConfig here and written back only by OK.
            this.checkLogEnabled.Checked = GATTTerm.AppConfig.GetLogEnabled();
            this.editLogFolder.Text = GATTTerm.AppConfig.GetLogSaveFolder();

            // Selects the first device, if there is one, which fills the service and
            // characteristic lists below it through the selection chain.
            this.UpdateDeviceList(0);
        }

        private string ResourceText(string name)
        {
            return this.resources.GetString(name);
        }

        private void ShowError(string name)
        {
            // Passing this form as owner keeps the message box modal to the dialog.
            MessageBox.Show(this, this.ResourceText(name), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Checks a name and UUID typed for a service or characteristic. On failure a message is
        /// shown and false returned, and the caller changes nothing.
        /// </summary>
        private bool CheckNameAndUuid(string name, string uuidText, out Guid uuid)
        {
            uuid = Guid.Empty;
            // The name is tested first, so an empty name together with a bad UUID reports only the
            // name.
            if (name.Length == 0)
            {
                this.ShowError("msgNameEmpty");
                return false;
            }

            if (Guid.TryParse(uuidText, out uuid) == false)
            {
                this.ShowError("msgUuidInvalid");
                return false;
            }

            return true;
        }

        // ---------------------------------------------------------------- devices

        private void UpdateDeviceList(int cursor)
        {
            // Rebuilds the whole list from deviceList, so row i always stands for deviceList[i],
            // which the index-based handlers depend on.
            this.listDevice.Items.Clear();

            for (int i = 0; i < this.deviceList.Count; i++)
            {
                ListViewItem item = new ListViewItem();
                item.Text = this.deviceList[i].DeviceName;
                item.SubItems.Add(this.deviceList[i].AdvertiseName);
                this.listDevice.Items.Add(item);
            }

            // An out-of-range cursor, such as -1 after the last device is deleted, leaves nothing
            // selected.
            if (cursor >= 0 && cursor < this.listDevice.Items.Count)
            {
                this.listDevice.Items[cursor].Selected = true;
            }

            // Called directly so that the edit boxes and lower lists are refreshed even when no
            // selection event is raised, for example when the list is empty.
            this.listDevice_SelectedIndexChanged(this, EventArgs.Empty);
        }

        private int GetDeviceListSelectedIndex()
        {
            if (this.listDevice.SelectedItems.Count == 0)
            {
                return -1;
            }

            int index = this.listDevice.SelectedItems[0].Index;
            // MultiSelect is off, so the first selected item is the only one; the range check
            // keeps a list view that is out of step with deviceList from yielding a bad index.
            if (index < 0 || index >= this.deviceList.Count)
            {
                return -1;
            }

            return index;
        }

        private BLEDevice GetSelectedDevice()
        {
            int index = this.GetDeviceListSelectedIndex();
            return (index >= 0) ? this.deviceList[index] : null;
        }

        private void listDevice_SelectedIndexChanged(object sender, EventArgs e)
        {
            BLEDevice dev = this.GetSelectedDevice();
            // With no device, every lower level is blanked by passing the empty state down the
            // chain.
            if (dev == null)
            {
                this.editDeviceName.Text = "";
                this.editAdvName.Text = "";
                this.listService.Items.Clear();
                this.listService_SelectedIndexChanged(this, EventArgs.Empty);
                return;
            }

            this.editDeviceName.Text = dev.DeviceName;
            this.editAdvName.Text = dev.AdvertiseName;
            // Each newly selected device starts with its first service selected.
            this.UpdateServiceList(dev, 0);
        }

        private void deviceAddButton_Click(object sender, EventArgs e)
        {
            // Only the device name is required; the advertise name may be empty.
            string name = this.editDeviceName.Text.Trim();
            if (name.Length == 0)
            {
                this.ShowError("msgNameEmpty");
                return;
            }

            BLEDevice dev = new BLEDevice();
            dev.DeviceName = name;
            dev.AdvertiseName = this.editAdvName.Text.Trim();
            this.deviceList.Add(dev);
            // The new device is appended at the end and selected.
            this.UpdateDeviceList(this.deviceList.Count - 1);
        }

        private void deviceChangeButton_Click(object sender, EventArgs e)
        {
            int index = this.GetDeviceListSelectedIndex();
            if (index < 0)
            {
                this.ShowError("msgSelectDevice");
                return;
            }

            string name = this.editDeviceName.Text.Trim();
            if (name.Length == 0)
            {
                this.ShowError("msgNameEmpty");
                return;
            }

            BLEDevice dev = this.deviceList[index];
            dev.DeviceName = name;
            dev.AdvertiseName = this.editAdvName.Text.Trim();
            // The row is updated in place; calling UpdateDeviceList instead would rerun the
            // selection chain and reset the service selection to the first entry.
            this.listDevice.Items[index].Text = dev.DeviceName;
            this.listDevice.Items[index].SubItems[1].Text = dev.AdvertiseName;
            // Writing the stored values back shows the trimmed text, so "  Sensor " becomes
            // "Sensor".
            this.editDeviceName.Text = dev.DeviceName;
            this.editAdvName.Text = dev.AdvertiseName;
        }

        private void deviceDeleteButton_Click(object sender, EventArgs e)
        {
            int index = this.GetDeviceListSelectedIndex();
            if (index < 0)
            {
                this.ShowError("msgSelectDevice");
                return;
            }

            this.deviceList.RemoveAt(index);
            // Deleting index 2 of 3 selects index 1, the new last row. Deleting the only device
            // gives Min(0, -1) = -1, so nothing is selected and the lower panels are cleared.
            this.UpdateDeviceList(Math.Min(index, this.deviceList.Count - 1));
        }

        // ---------------------------------------------------------------- services

        private void UpdateServiceList(BLEDevice dev, int cursor)
        {
            // As with devices, row i stands for dev.ServiceList[i].
            this.listService.Items.Clear();

            for (int i = 0; i < dev.ServiceList.Count; i++)
            {
                ListViewItem item = new ListViewItem();
                item.Text = dev.ServiceList[i].Name;
                // UUIDs are shown in Guid.ToString form, lower-case hex with hyphens, whatever
                // form was typed.
                item.SubItems.Add(dev.ServiceList[i].Uuid.ToString());
                this.listService.Items.Add(item);
            }

            if (cursor >= 0 && cursor < this.listService.Items.Count)
            {
                this.listService.Items[cursor].Selected = true;
            }

            this.listService_SelectedIndexChanged(this, EventArgs.Empty);
        }

        private int GetServiceListSelectedIndex(BLEDevice dev)
        {
            // A null device, meaning nothing is selected above, means no service can be selected.
            if (dev == null || this.listService.SelectedItems.Count == 0)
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

        private BLEService GetSelectedService()
        {
            BLEDevice dev = this.GetSelectedDevice();
            int index = this.GetServiceListSelectedIndex(dev);
            // dev is never null when index is 0 or more, because GetServiceListSelectedIndex
            // returns -1 for a null device.
            return (index >= 0) ? dev.ServiceList[index] : null;
        }

        private void listService_SelectedIndexChanged(object sender, EventArgs e)
        {
            BLEService svc = this.GetSelectedService();
            if (svc == null)
            {
                this.editServiceName.Text = "";
                this.editServiceUUID.Text = "";
                this.listCharacteristics.Items.Clear();
                this.listCharacteristics_SelectedIndexChanged(this, EventArgs.Empty);
                return;
            }

            this.editServiceName.Text = svc.Name;
            this.editServiceUUID.Text = svc.Uuid.ToString();
            // Each newly selected service starts with its first characteristic selected.
            this.UpdateCharacteristicList(svc, 0);
        }

        private void serviceAddButton_Click(object sender, EventArgs e)
        {
            BLEDevice dev = this.GetSelectedDevice();
            if (dev == null)
            {
                this.ShowError("msgSelectDevice");
                return;
            }

            string name = this.editServiceName.Text.Trim();
            Guid uuid;
            // Name and UUID are checked before anything is created, so a rejected entry leaves the
            // service list unchanged.
            if (this.CheckNameAndUuid(name, this.editServiceUUID.Text.Trim(), out uuid) == false)
            {
                return;
            }

            BLEService svc = new BLEService();
            svc.Name = name;
            svc.Uuid = uuid;
            dev.ServiceList.Add(svc);
            this.UpdateServiceList(dev, dev.ServiceList.Count - 1);
        }

        private void serviceChangeButton_Click(object sender, EventArgs e)
        {
            BLEDevice dev = this.GetSelectedDevice();
            int index = this.GetServiceListSelectedIndex(dev);
            if (index < 0)
            {
                this.ShowError("msgSelectService");
                return;
            }

            string name = this.editServiceName.Text.Trim();
            Guid uuid;
            if (this.CheckNameAndUuid(name, this.editServiceUUID.Text.Trim(), out uuid) == false)
            {
                return;
            }

            // Change edits the existing BLEService object, so its characteristic list is kept.
            BLEService svc = dev.ServiceList[index];
            svc.Name = name;
            svc.Uuid = uuid;
            // Updating the row in place keeps the characteristic selection below as it was.
            this.listService.Items[index].Text = svc.Name;
            this.listService.Items[index].SubItems[1].Text = svc.Uuid.ToString();
            this.editServiceName.Text = svc.Name;
            // The UUID box is rewritten in canonical form, so, for example, a braced entry loses
            // its braces.
            this.editServiceUUID.Text = svc.Uuid.ToString();
        }

        private void serviceDeleteButton_Click(object sender, EventArgs e)
        {
            BLEDevice dev = this.GetSelectedDevice();
            int index = this.GetServiceListSelectedIndex(dev);
            if (index < 0)
            {
                this.ShowError("msgSelectService");
                return;
            }

            dev.ServiceList.RemoveAt(index);
            // Same cursor rule as device delete: the row now at that position, else the new last
            // row, else none.
            this.UpdateServiceList(dev, Math.Min(index, dev.ServiceList.Count - 1));
        }

        // ---------------------------------------------------------------- characteristics

        private static string FlagText(BLECharacteristic chara)
        {
            // For example, read and notify set with write clear gives "R-N".
            return (chara.IsRead ? "R" : "-") + (chara.IsWrite ? "W" : "-") + (chara.IsNotify ? "N" : "-");
        }

        private static void SetCharaItem(ListViewItem item, BLECharacteristic chara)
        {
            // Clearing first lets Change reuse an existing row without piling extra columns onto
            // it. After Text and three additions, the row has the four columns created in OnLoad.
            item.SubItems.Clear();
            item.Text = chara.Name;
            item.SubItems.Add(FlagText(chara));
            item.SubItems.Add(chara.Uuid.ToString());
            // The value column uses GATTTerm.ByteToHex, as the value edit box does.
            item.SubItems.Add(GATTTerm.ByteToHex(chara.Value.ToArray()));
        }

        private void UpdateCharacteristicList(BLEService svc, int cursor)
        {
            this.listCharacteristics.Items.Clear();

            for (int i = 0; i < svc.CharaList.Count; i++)
            {
                ListViewItem item = new ListViewItem();
                SetCharaItem(item, svc.CharaList[i]);
                this.listCharacteristics.Items.Add(item);
            }

            if (cursor >= 0 && cursor < this.listCharacteristics.Items.Count)
            {
                this.listCharacteristics.Items[cursor].Selected = true;
            }

            this.listCharacteristics_SelectedIndexChanged(this, EventArgs.Empty);
        }

        private int GetCharacteristicListSelectedIndex(BLEService svc)
        {
            if (svc == null || this.listCharacteristics.SelectedItems.Count == 0)
            {
                return -1;
            }

            int index = this.listCharacteristics.SelectedItems[0].Index;
            if (index < 0 || index >= svc.CharaList.Count)
            {
                return -1;
            }

            return index;
        }

        private void ShowCharacteristic(BLECharacteristic chara)
        {
            this.editCharaName.Text = chara.Name;
            this.editCharaUUID.Text = chara.Uuid.ToString();
            this.checkCharaRead.Checked = chara.IsRead;
            this.checkCharaWrite.Checked = chara.IsWrite;
            this.checkCharaNotify.Checked = chara.IsNotify;
            this.editCharaValue.Text = GATTTerm.ByteToHex(chara.Value.ToArray());
            this.editCharaDesc.Text = chara.Desc;
        }

        private void listCharacteristics_SelectedIndexChanged(object sender, EventArgs e)
        {
            BLEService svc = this.GetSelectedService();
            // The index is resolved against the currently selected service; with no service
            // selected it is -1.
            int index = this.GetCharacteristicListSelectedIndex(svc);
            if (index < 0)
            {
                // A fresh BLECharacteristic supplies blank defaults for every field, and the UUID
                // box is then emptied rather than showing that object's UUID.
                this.ShowCharacteristic(new BLECharacteristic());
                this.editCharaUUID.Text = "";
                return;
            }

            this.ShowCharacteristic(svc.CharaList[index]);
        }

        /// <summary>
        /// Copies the characteristic fields into chara after checking name and UUID; false (with
        /// a message shown) leaves chara unchanged.
        /// </summary>
        private bool ReadCharacteristic(BLECharacteristic chara)
        {
            string name = this.editCharaName.Text.Trim();
            Guid uuid;
            if (this.CheckNameAndUuid(name, this.editCharaUUID.Text.Trim(), out uuid) == false)
            {
                return false;
            }

            chara.Name = name;
            chara.Uuid = uuid;
            chara.IsRead = this.checkCharaRead.Checked;
            chara.IsWrite = this.checkCharaWrite.Checked;
            chara.IsNotify = this.checkCharaNotify.Checked;
            // The value text is passed to GATTTerm.StringToByte together with chara.Value. The
            // description is kept untrimmed, unlike the name and UUID.
            GATTTerm.StringToByte(this.editCharaValue.Text, chara.Value);
            chara.Desc = this.editCharaDesc.Text;
            return true;
        }

        private void charaAddButton_Click(object sender, EventArgs e)
        {
            BLEService svc = this.GetSelectedService();
            if (svc == null)
            {
                this.ShowError("msgSelectService");
                return;
            }

            // The new characteristic is filled from the edit boxes and added only if the check
            // passes.
            BLECharacteristic chara = new BLECharacteristic();
            if (this.ReadCharacteristic(chara) == false)
            {
                return;
            }

            svc.CharaList.Add(chara);
            this.UpdateCharacteristicList(svc, svc.CharaList.Count - 1);
        }

        private void charaChangeButton_Click(object sender, EventArgs e)
        {
            BLEService svc = this.GetSelectedService();
            int index = this.GetCharacteristicListSelectedIndex(svc);
            if (index < 0)
            {
                this.ShowError("msgSelectCharacteristic");
                return;
            }

            // Change edits the stored object in place; if the check fails, the object stays as it
            // was.
            BLECharacteristic chara = svc.CharaList[index];
            if (this.ReadCharacteristic(chara) == false)
            {
                return;
            }

            // Refreshes only this row and shows the normalized fields again, keeping the current
            // selection.
            SetCharaItem(this.listCharacteristics.Items[index], chara);
            this.ShowCharacteristic(chara);
        }

        private void charaDeleteButton_Click(object sender, EventArgs e)
        {
            BLEService svc = this.GetSelectedService();
            int index = this.GetCharacteristicListSelectedIndex(svc);
            if (index < 0)
            {
                this.ShowError("msgSelectCharacteristic");
                return;
            }

            svc.CharaList.RemoveAt(index);
            // Same cursor rule as for devices and services.
            this.UpdateCharacteristicList(svc, Math.Min(index, svc.CharaList.Count - 1));
        }

        // ---------------------------------------------------------------- log, OK, Cancel

        private void logFolderButton_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                // The browser starts at the folder currently typed, and the text changes only when
                // the user confirms.
                dlg.SelectedPath = this.editLogFolder.Text;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    this.editLogFolder.Text = dlg.SelectedPath;
                }
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // AppConfig takes over the working objects themselves in place of its old device list.
            GATTTerm.AppConfig.DeviceList.Clear();
            GATTTerm.AppConfig.DeviceList.AddRange(this.deviceList);
            GATTTerm.AppConfig.SetLogEnabled(this.checkLogEnabled.Checked);
            GATTTerm.AppConfig.SetLogSaveFolder(this.editLogFolder.Text.Trim());
            // A failed save is reported, but the dialog still closes with OK and AppConfig keeps
            // the new values in memory.
            if (GATTTerm.AppConfig.SaveFile() == false)
            {
                this.ShowError("msgSaveFailed");
            }

            this.Result = DialogResult.OK;
            this.Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.Result = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// components is disposed only on an explicit Dispose, and the base class then disposes the
        /// child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls, wires their events, and applies text and layout from this form's
        /// resources for the UI culture. Layout is suspended while controls are added so it is
        /// computed at the end. It also keeps the resource manager for later message lookups.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SettingDialog));
            this.resources = resources;
            this.groupDevice = new GroupBox();
            this.listDevice = new ListView();
            this.labelDeviceName = new Label();
            this.editDeviceName = new TextBox();
            this.labelAdvName = new Label();
            this.editAdvName = new TextBox();
            this.deviceAddButton = new Button();
            this.deviceChangeButton = new Button();
            this.deviceDeleteButton = new Button();
            this.groupService = new GroupBox();
            this.listService = new ListView();
            this.labelServiceName = new Label();
            this.editServiceName = new TextBox();
            this.labelServiceUUID = new Label();
            this.editServiceUUID = new TextBox();
            this.serviceAddButton = new Button();
            this.serviceChangeButton = new Button();
            this.serviceDeleteButton = new Button();
            this.groupCharacteristic = new GroupBox();
            this.listCharacteristics = new ListView();
            this.labelCharaName = new Label();
            this.editCharaName = new TextBox();
            this.labelCharaUUID = new Label();
            this.editCharaUUID = new TextBox();
            this.checkCharaRead = new CheckBox();
            this.checkCharaWrite = new CheckBox();
            this.checkCharaNotify = new CheckBox();
            this.labelCharaValue = new Label();
            this.editCharaValue = new TextBox();
            this.labelCharaDesc = new Label();
            this.editCharaDesc = new TextBox();
            this.charaAddButton = new Button();
            this.charaChangeButton = new Button();
            this.charaDeleteButton = new Button();
            this.groupLog = new GroupBox();
            this.checkLogEnabled = new CheckBox();
            this.labelLogFolder = new Label();
            this.editLogFolder = new TextBox();
            this.logFolderButton = new Button();
            this.labelLogNote = new Label();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.groupDevice.SuspendLayout();
            this.groupService.SuspendLayout();
            this.groupCharacteristic.SuspendLayout();
            this.groupLog.SuspendLayout();
            this.SuspendLayout();

            // groupDevice
            this.groupDevice.Controls.Add(this.listDevice);
            this.groupDevice.Controls.Add(this.labelDeviceName);
            this.groupDevice.Controls.Add(this.editDeviceName);
            this.groupDevice.Controls.Add(this.labelAdvName);
            this.groupDevice.Controls.Add(this.editAdvName);
            this.groupDevice.Controls.Add(this.deviceAddButton);
            this.groupDevice.Controls.Add(this.deviceChangeButton);
            this.groupDevice.Controls.Add(this.deviceDeleteButton);
            resources.ApplyResources(this.groupDevice, "groupDevice");
            this.groupDevice.Name = "groupDevice";
            this.groupDevice.TabStop = false;

            // listDevice
            this.listDevice.FullRowSelect = true;
            this.listDevice.GridLines = true;
            this.listDevice.HideSelection = false;
            this.listDevice.MultiSelect = false;
            resources.ApplyResources(this.listDevice, "listDevice");
            this.listDevice.Name = "listDevice";
            this.listDevice.UseCompatibleStateImageBehavior = false;
            this.listDevice.View = View.Details;
            this.listDevice.SelectedIndexChanged += new EventHandler(this.listDevice_SelectedIndexChanged);

            // labelDeviceName
            resources.ApplyResources(this.labelDeviceName, "labelDeviceName");
            this.labelDeviceName.Name = "labelDeviceName";

            // editDeviceName
            resources.ApplyResources(this.editDeviceName, "editDeviceName");
            this.editDeviceName.Name = "editDeviceName";

            // labelAdvName
            resources.ApplyResources(this.labelAdvName, "labelAdvName");
            this.labelAdvName.Name = "labelAdvName";

            // editAdvName
            resources.ApplyResources(this.editAdvName, "editAdvName");
            this.editAdvName.Name = "editAdvName";

            // deviceAddButton
            resources.ApplyResources(this.deviceAddButton, "deviceAddButton");
            this.deviceAddButton.Name = "deviceAddButton";
            this.deviceAddButton.UseVisualStyleBackColor = true;
            this.deviceAddButton.Click += new EventHandler(this.deviceAddButton_Click);

            // deviceChangeButton
            resources.ApplyResources(this.deviceChangeButton, "deviceChangeButton");
            this.deviceChangeButton.Name = "deviceChangeButton";
            this.deviceChangeButton.UseVisualStyleBackColor = true;
            this.deviceChangeButton.Click += new EventHandler(this.deviceChangeButton_Click);

            // deviceDeleteButton
            resources.ApplyResources(this.deviceDeleteButton, "deviceDeleteButton");
            this.deviceDeleteButton.Name = "deviceDeleteButton";
            this.deviceDeleteButton.UseVisualStyleBackColor = true;
            this.deviceDeleteButton.Click += new EventHandler(this.deviceDeleteButton_Click);

            // groupService
            this.groupService.Controls.Add(this.listService);
            this.groupService.Controls.Add(this.labelServiceName);
            this.groupService.Controls.Add(this.editServiceName);
            this.groupService.Controls.Add(this.labelServiceUUID);
            this.groupService.Controls.Add(this.editServiceUUID);
            this.groupService.Controls.Add(this.serviceAddButton);
            this.groupService.Controls.Add(this.serviceChangeButton);
            this.groupService.Controls.Add(this.serviceDeleteButton);
            resources.ApplyResources(this.groupService, "groupService");
            this.groupService.Name = "groupService";
            this.groupService.TabStop = false;

            // listService
            this.listService.FullRowSelect = true;
            this.listService.GridLines = true;
            this.listService.HideSelection = false;
            this.listService.MultiSelect = false;
            resources.ApplyResources(this.listService, "listService");
            this.listService.Name = "listService";
            this.listService.UseCompatibleStateImageBehavior = false;
            this.listService.View = View.Details;
            this.listService.SelectedIndexChanged += new EventHandler(this.listService_SelectedIndexChanged);

            // labelServiceName
            resources.ApplyResources(this.labelServiceName, "labelServiceName");
            this.labelServiceName.Name = "labelServiceName";

            // editServiceName
            resources.ApplyResources(this.editServiceName, "editServiceName");
            this.editServiceName.Name = "editServiceName";

            // labelServiceUUID
            resources.ApplyResources(this.labelServiceUUID, "labelServiceUUID");
            this.labelServiceUUID.Name = "labelServiceUUID";

            // editServiceUUID
            resources.ApplyResources(this.editServiceUUID, "editServiceUUID");
            this.editServiceUUID.Name = "editServiceUUID";

            // serviceAddButton
            resources.ApplyResources(this.serviceAddButton, "serviceAddButton");
            this.serviceAddButton.Name = "serviceAddButton";
            this.serviceAddButton.UseVisualStyleBackColor = true;
            this.serviceAddButton.Click += new EventHandler(this.serviceAddButton_Click);

            // serviceChangeButton
            resources.ApplyResources(this.serviceChangeButton, "serviceChangeButton");
            this.serviceChangeButton.Name = "serviceChangeButton";
            this.serviceChangeButton.UseVisualStyleBackColor = true;
            this.serviceChangeButton.Click += new EventHandler(this.serviceChangeButton_Click);

            // serviceDeleteButton
            resources.ApplyResources(this.serviceDeleteButton, "serviceDeleteButton");
            this.serviceDeleteButton.Name = "serviceDeleteButton";
            this.serviceDeleteButton.UseVisualStyleBackColor = true;
            this.serviceDeleteButton.Click += new EventHandler(this.serviceDeleteButton_Click);

            // groupCharacteristic
            this.groupCharacteristic.Controls.Add(this.listCharacteristics);
            this.groupCharacteristic.Controls.Add(this.labelCharaName);
            this.groupCharacteristic.Controls.Add(this.editCharaName);
            this.groupCharacteristic.Controls.Add(this.labelCharaUUID);
            this.groupCharacteristic.Controls.Add(this.editCharaUUID);
            this.groupCharacteristic.Controls.Add(this.checkCharaRead);
            this.groupCharacteristic.Controls.Add(this.checkCharaWrite);
            this.groupCharacteristic.Controls.Add(this.checkCharaNotify);
            this.groupCharacteristic.Controls.Add(this.labelCharaValue);
            this.groupCharacteristic.Controls.Add(this.editCharaValue);
            this.groupCharacteristic.Controls.Add(this.labelCharaDesc);
            this.groupCharacteristic.Controls.Add(this.editCharaDesc);
            this.groupCharacteristic.Controls.Add(this.charaAddButton);
            this.groupCharacteristic.Controls.Add(this.charaChangeButton);
            this.groupCharacteristic.Controls.Add(this.charaDeleteButton);
            resources.ApplyResources(this.groupCharacteristic, "groupCharacteristic");
            this.groupCharacteristic.Name = "groupCharacteristic";
            this.groupCharacteristic.TabStop = false;

            // listCharacteristics
            this.listCharacteristics.FullRowSelect = true;
            this.listCharacteristics.GridLines = true;
            this.listCharacteristics.HideSelection = false;
            this.listCharacteristics.MultiSelect = false;
            resources.ApplyResources(this.listCharacteristics, "listCharacteristics");
            this.listCharacteristics.Name = "listCharacteristics";
            this.listCharacteristics.UseCompatibleStateImageBehavior = false;
            this.listCharacteristics.View = View.Details;
            this.listCharacteristics.SelectedIndexChanged += new EventHandler(this.listCharacteristics_SelectedIndexChanged);

            // labelCharaName
            resources.ApplyResources(this.labelCharaName, "labelCharaName");
            this.labelCharaName.Name = "labelCharaName";

            // editCharaName
            resources.ApplyResources(this.editCharaName, "editCharaName");
            this.editCharaName.Name = "editCharaName";

            // labelCharaUUID
            resources.ApplyResources(this.labelCharaUUID, "labelCharaUUID");
            this.labelCharaUUID.Name = "labelCharaUUID";

            // editCharaUUID
            resources.ApplyResources(this.editCharaUUID, "editCharaUUID");
            this.editCharaUUID.Name = "editCharaUUID";

            // checkCharaRead
            resources.ApplyResources(this.checkCharaRead, "checkCharaRead");
            this.checkCharaRead.Name = "checkCharaRead";
            this.checkCharaRead.UseVisualStyleBackColor = true;

            // checkCharaWrite
            resources.ApplyResources(this.checkCharaWrite, "checkCharaWrite");
            this.checkCharaWrite.Name = "checkCharaWrite";
            this.checkCharaWrite.UseVisualStyleBackColor = true;

            // checkCharaNotify
            resources.ApplyResources(this.checkCharaNotify, "checkCharaNotify");
            this.checkCharaNotify.Name = "checkCharaNotify";
            this.checkCharaNotify.UseVisualStyleBackColor = true;

            // labelCharaValue
            resources.ApplyResources(this.labelCharaValue, "labelCharaValue");
            this.labelCharaValue.Name = "labelCharaValue";

            // editCharaValue
            resources.ApplyResources(this.editCharaValue, "editCharaValue");
            this.editCharaValue.Name = "editCharaValue";

            // labelCharaDesc
            resources.ApplyResources(this.labelCharaDesc, "labelCharaDesc");
            this.labelCharaDesc.Name = "labelCharaDesc";

            // editCharaDesc
            resources.ApplyResources(this.editCharaDesc, "editCharaDesc");
            this.editCharaDesc.Name = "editCharaDesc";

            // charaAddButton
            resources.ApplyResources(this.charaAddButton, "charaAddButton");
            this.charaAddButton.Name = "charaAddButton";
            this.charaAddButton.UseVisualStyleBackColor = true;
            this.charaAddButton.Click += new EventHandler(this.charaAddButton_Click);

            // charaChangeButton
            resources.ApplyResources(this.charaChangeButton, "charaChangeButton");
            this.charaChangeButton.Name = "charaChangeButton";
            this.charaChangeButton.UseVisualStyleBackColor = true;
            this.charaChangeButton.Click += new EventHandler(this.charaChangeButton_Click);

            // charaDeleteButton
            resources.ApplyResources(this.charaDeleteButton, "charaDeleteButton");
            this.charaDeleteButton.Name = "charaDeleteButton";
            this.charaDeleteButton.UseVisualStyleBackColor = true;
            this.charaDeleteButton.Click += new EventHandler(this.charaDeleteButton_Click);

            // groupLog
            this.groupLog.Controls.Add(this.checkLogEnabled);
            this.groupLog.Controls.Add(this.labelLogFolder);
            this.groupLog.Controls.Add(this.editLogFolder);
            this.groupLog.Controls.Add(this.logFolderButton);
            this.groupLog.Controls.Add(this.labelLogNote);
            resources.ApplyResources(this.groupLog, "groupLog");
            this.groupLog.Name = "groupLog";
            this.groupLog.TabStop = false;

            // checkLogEnabled
            resources.ApplyResources(this.checkLogEnabled, "checkLogEnabled");
            this.checkLogEnabled.Name = "checkLogEnabled";
            this.checkLogEnabled.UseVisualStyleBackColor = true;

            // labelLogFolder
            resources.ApplyResources(this.labelLogFolder, "labelLogFolder");
            this.labelLogFolder.Name = "labelLogFolder";

            // editLogFolder
            resources.ApplyResources(this.editLogFolder, "editLogFolder");
            this.editLogFolder.Name = "editLogFolder";

            // logFolderButton
            resources.ApplyResources(this.logFolderButton, "logFolderButton");
            this.logFolderButton.Name = "logFolderButton";
            this.logFolderButton.UseVisualStyleBackColor = true;
            this.logFolderButton.Click += new EventHandler(this.logFolderButton_Click);

            // labelLogNote
            resources.ApplyResources(this.labelLogNote, "labelLogNote");
            this.labelLogNote.Name = "labelLogNote";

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

            // SettingDialog
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.groupDevice);
            this.Controls.Add(this.groupService);
            this.Controls.Add(this.groupCharacteristic);
            this.Controls.Add(this.groupLog);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "SettingDialog";
            this.Load += new EventHandler(this.OnLoad);
            this.groupDevice.ResumeLayout(false);
            this.groupDevice.PerformLayout();
            this.groupService.ResumeLayout(false);
            this.groupService.PerformLayout();
            this.groupCharacteristic.ResumeLayout(false);
            this.groupCharacteristic.PerformLayout();
            this.groupLog.ResumeLayout(false);
            this.groupLog.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
