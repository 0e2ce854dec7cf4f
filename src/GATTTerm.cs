/*
 * Main window of a Bluetooth LE GATT terminal that works in one of two modes, picked in a combo
 * box. In client mode it scans advertisements through gattClient, connects to a chosen device and
 * reads or writes its characteristics; in server mode it takes a device definition from the
 * settings and advertises it through gattServer. Both modes share one characteristic panel:
 * ActiveChara is the row selected there, and IsClient decides which backend each send, read, log
 * refresh or file drop goes to. The public list and status methods wrap their work in Invoke, so
 * code on other threads can update the form through them. Static helpers convert between raw
 * bytes, hex text and ASCII text for display and for sending.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace GATTTerm
{
    public class GATTTerm : Form
    {

        /// <summary>
        /// Settings shared across the program through this static field; GetCharacteristic searches
        /// its DeviceList before the standard definitions.
        /// </summary>
        public static AppSettingFile AppConfig = new AppSettingFile();
        /// <summary>
        /// Table of standard service and characteristic definitions, initialized in OnLoad and used
        /// for names in the service list and in GetService, GetCharacteristic and IsStanderdUUID.
        /// </summary>
        public static DeviceDefine BLEDefine = new DeviceDefine();
        private GATTCleint gattClient;
        private GATTServer gattServer;
        /// <summary>
        /// True in client mode, false in server mode; set in OnLoad and on every mode change, and
        /// read by every handler that must choose between gattClient and gattServer.
        /// </summary>
        public bool IsClient
        {
            get;set;
        }
        /// <summary>
        /// Device definition picked in DeviceSelectDialog; it stays null until a pick succeeds, and
        /// AdvertiseStartButton_Click does nothing while it is null.
        /// </summary>
        private BLEDevice serverInfo;
        /// <summary>
        /// Characteristic selected in listCharacteristics. It is null when nothing is selected or
        /// after ClearCharacteristicList, and send, read, log and drag-and-drop all check it first.
        /// </summary>
        private BLECharacteristic ActiveChara;

        private IContainer components = null;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem menuAppExit;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripMenuItem menuHelpFile;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem menuLanguage;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem menuAboutApp;
        private ToolStripSeparator toolStripSeparator3;
        private StatusStrip statusStrip1;
        private ToolStripMenuItem menuUserRegist;
        private GroupBox groupClient;
        private ComboBox selBLEMode;
        private GroupBox groupServer;
        private Button AdvertiseStopButton;
        private Button AdvertiseStartButton;
        private Button ServerSelButton;
        private TextBox textServerDevName;
        private Label label2;
        private Label label1;
        private TextBox editServerAdvName;
        private Button ClientConnectButton;
        private GroupBox groupBox3;
        private TextBox editDeviceName;
        private Button CentralStopButton;
        private Button CentralScanButton;
        private Button CentralCondButton;
        private GroupBox groupCharacteristics;
        private Button DataSendButton;
        private RadioButton radioCharBinary;
        private RadioButton radioCharText;
        private TextBox editCharaData;
        private TextBox editCharUUID;
        private ListView listCharacteristics;
        private Button ClientDisconnectButton;
        private TextBox editCharName;
        private ToolStripMenuItem menuDeviceSetting;
        private ToolStripSeparator toolStripSeparator4;
        private ListView listCentralService;
        private ListView listDevice;
        private Label label4;
        private Label label3;
        private TextBox editBLEAddress;
        private Button DataReceiveButton;
        private ToolStripStatusLabel statusMessage1;
        private ToolStripStatusLabel statusMessage2;
        private TextBox textLog;
        private TextBox textTotalBytes;
        private Label label5;
        private TextBox textServerAddress;

        public GATTTerm()
        {
            // Order matters: the config must be loaded before logging and language read from it,
            // and the thread culture must be set before InitializeComponent, because
            // ApplyResources picks localized text for the current UI culture.
            AppConfig.LoadFile();
            AppLog.Open(AppConfig.GetLogEnabled(),AppConfig.GetLogSaveFolder());
            SetLanguage(AppConfig.GetLanguage());
            gattClient = new GATTCleint(this);
            gattServer = new GATTServer(this);
            InitializeComponent();
        }

        private void SetLanguage(String lang)
        {
            // Only these two culture names change the thread culture; any other value, including
            // null or empty, leaves the system default in place.
            if ("ja-JP".Equals(lang) || "en-US".Equals(lang))
            {
                CultureInfo ci = new CultureInfo(lang);
                Thread.CurrentThread.CurrentCulture = ci;
                Thread.CurrentThread.CurrentUICulture = ci;
            }
        }

        private void OnLoad(object sender, EventArgs e)
        {
            // CheckExpired returns 0 only when a licence is already present, and only then is the
            // registration menu disabled here; the dialog paths disable it themselves on OK.
            if ( CheckExpired() == 0 ) {
                menuUserRegist.Enabled = false;
            }
            // The definition table must be ready before device or service rows look up names in
            // it.
            BLEDefine.Init();
            groupClient.Enabled = false;
            groupServer.Enabled = false;
            groupCharacteristics.Enabled = false;
            selBLEMode.Items.Add(Properties.Resources.IDS_CLIENT);
            selBLEMode.Items.Add(Properties.Resources.IDS_SERVER);
            // Setting index 0 raises selBLEMode_SelectedIndexChanged, which re-enables groupClient
            // after the three groups were all disabled just above.
            selBLEMode.SelectedIndex = 0;
            IsClient = true;
            listDevice.Columns.Add(Properties.Resources.IDS_DEVICENAME);
            listDevice.Columns.Add("RSSI");
            listDevice.Columns.Add("Address");
            listDevice.Columns[0].Width = 150;
            listDevice.Columns[1].Width = 50;
            // A width of 1 keeps the Address column almost hidden, but it still holds the hex
            // address that listDevice_SelectedIndexChanged and UpdateDeviceList read from
            // SubItems[2].
            listDevice.Columns[2].Width = 1;
            listCentralService.Columns.Add("UUID");
            listCentralService.Columns.Add(Properties.Resources.IDS_SERVICENAME);
            listCentralService.Columns[0].Width = 150;
            listCentralService.Columns[1].Width = 150;
            listCharacteristics.Columns.Add(Properties.Resources.IDS_CHARANAME);
            listCharacteristics.Columns.Add("UUID");
            listCharacteristics.Columns.Add(Properties.Resources.IDS_TOTAL_SIZE);
            listCharacteristics.Columns.Add(Properties.Resources.IDS_VALUE);
            listCharacteristics.Columns[0].Width = 150;
            listCharacteristics.Columns[1].Width = 100;
            listCharacteristics.Columns[2].Width = 60;
            listCharacteristics.Columns[3].Width = 200;
            listCharacteristics.Columns[2].TextAlign = HorizontalAlignment.Right;
            // Both backends start only after the lists have their columns, since they add rows to
            // them through the callback methods below.
            gattClient.Execute();
            gattServer.Execute();
        }

        private void OnFormClosed(object sender, FormClosedEventArgs e)
        {
            // Closing the window terminates the client backend.
            gattClient.Terminate();
        }

        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
        }

        // ファイルメニュー
        private void menuDeviceSetting_Click(object sender, EventArgs e)
        {
            // Each menu dialog is shown modally and disposed once it returns; none of them reads a
            // result except the registration dialog.
            SettingDialog dlg = new SettingDialog();
            dlg.ShowDialog();
            dlg.Dispose();
        }


        private void menuAppExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        // ヘルプメニュー
        private void menuHelpFile_Click(object sender, EventArgs e)
        {
            // Compares LCIDs so that only a Japanese UI culture opens the Japanese help page;
            // every other culture gets the English page.
            CultureInfo lcja = new CultureInfo("ja-JP");
            CultureInfo current = Thread.CurrentThread.CurrentUICulture;
            if ( lcja.LCID == current.LCID ) {
                OpenHelpPage("https://vendor.example/soft/GATTTerm/help/");
            }
            else {
                OpenHelpPage("https://vendor.example/en/GATTTerm/help/");
            }
        }

        // Mono does not hand a URL to the desktop, so there the desktop's URL opener gets it.
        private void OpenHelpPage(String url)
        {
            try
            {
                // A Win32Exception from starting the URL directly is the signal to retry through
                // xdg-open.
                Process.Start(url);
            }
            catch (Win32Exception)
            {
                Process.Start("xdg-open", url);
            }
        }

        private void menuLanguage_Click(object sender, EventArgs e)
        {
            LanguageDialog dlg = new LanguageDialog();
            dlg.ShowDialog();
            dlg.Dispose();
        }

        private void menuAboutApp_Click(object sender, EventArgs e)
        {
            AboutDialog dlg = new AboutDialog();
            dlg.ShowDialog();
            dlg.Dispose();
        }

        // ユーザ登録
        private void menuUserRegist_Click(object sender, EventArgs e)
        {
            UserRegistDialog dlg = new UserRegistDialog();
            dlg.ShowDialog();
            // A successful registration disables the menu so the user cannot register a second
            // time in this session.
            if (dlg.Result == DialogResult.OK) {
                menuUserRegist.Enabled = false;
            }
            dlg.Dispose();
        }

        /// <summary>
        /// Returns 0 when a licence already exists, 1 when the expiration dialog is accepted, when
        /// a first run starts a trial, or when a trial is still valid, and 2 in every other case.
        /// </summary>
        private int CheckExpired()
        {
            if (AppConfig.IsLicence()) {
                // With RegstMode 2 the licence is written to both the registry and the config file
                // before returning.
                if ( AppConfig.RegstMode == 2 ) {
                    AppConfig.SaveLicenceToRegistory();
                    AppConfig.SaveFile();
                }
                return 0;
            }

            // The expiration dialog appears only when no licence is found.
            ExpirationDialog dlg = new ExpirationDialog();
            dlg.ShowDialog();
            int res = 2;
            if (dlg.Result == DialogResult.OK)
            {
                menuUserRegist.Enabled = false;
                res = 1;
            }
            else
            {
                // With no config file present, the run counts as a first start: a trial is set and
                // saved to both the registry and the file.
                if ( !AppConfig.IsExistConfig() ) {
                    AppConfig.SetTrial();
                    AppConfig.SaveLicenceToRegistory();
                    AppConfig.SaveFile();
                    res = 1;
                }
                else
                {
                    if (AppConfig.IsTrial()) {
                        res = 1;
                    }
                    // With RegstMode 0 the licence is written to the registry, whether or not the
                    // trial is still valid.
                    if (AppConfig.RegstMode == 0)
                    {
                        AppConfig.SaveLicenceToRegistory();
                    }
                }
            }
            dlg.Dispose();
            return res;
        }

        // モード変更
        private void selBLEMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 is the client entry and index 1 the server entry, in the order OnLoad added
            // them; only the matching group is left enabled.
            if ( selBLEMode.SelectedIndex == 0 ) {
                groupClient.Enabled = true;
                groupServer.Enabled = false;
                IsClient = true;
            } else {
                groupClient.Enabled = false;
                groupServer.Enabled = true;
                IsClient = false;
            }
            StatusMessage("");
        }
        // BLE CENTRAL

        // 条件設定
        private void CentralCondButton_Click(object sender, EventArgs e)
        {
            SearchConditionDialog dlg = new SearchConditionDialog();
            dlg.ShowDialog();
            dlg.Dispose();
        }

        // スキャン開始
        private void CentralScanButton_Click(object sender, EventArgs e)
        {
            // Old results are cleared because a row's index is passed to gattClient.GetAdvertise,
            // so rows have to stay in the order AddDeviceList appends them for the new scan.
            listDevice.Items.Clear();
            listCentralService.Items.Clear();
            editDeviceName.Text = "";
            editBLEAddress.Text = "";
            gattClient.StartAdvertise();
            // While a scan runs, the condition and scan buttons and the mode combo are locked, so
            // the mode cannot change in the middle of a scan.
            CentralCondButton.Enabled = false;
            CentralScanButton.Enabled = false;
            CentralStopButton.Enabled = true;
            selBLEMode.Enabled = false;
        }

        // スキャン停止
        private void CentralStopButton_Click(object sender, EventArgs e)
        {
            gattClient.StopAdvertise();
            CentralCondButton.Enabled = true;
            CentralScanButton.Enabled = true;
            CentralStopButton.Enabled = false;
            selBLEMode.Enabled = true;
        }

        // デバイス選択
        private void listDevice_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The detail pane is reset and Connect disabled before the new selection is checked,
            // so an empty selection or a missing advertisement leaves the pane blank.
            listCentralService.Items.Clear();
            editDeviceName.Text = "";
            editBLEAddress.Text = "";
            ClientConnectButton.Enabled = false;
            if (listDevice.SelectedItems.Count == 0)
            {
                return;
            }
            int sel_idx = listDevice.SelectedItems[0].Index;
            Advertise adv = gattClient.GetAdvertise(sel_idx);
            if (adv == null)
            {
                return;
            }
            // An enabled Disconnect button marks a live connection, and Connect stays off until
            // that connection ends.
            if (!ClientDisconnectButton.Enabled) {
                ClientConnectButton.Enabled = true;
            }
            editDeviceName.Text = listDevice.Items[sel_idx].SubItems[0].Text;
            editBLEAddress.Text = listDevice.Items[sel_idx].SubItems[2].Text;
            for (int i = 0; i < adv.Services.Count; i++)
            {
                // Each advertised service UUID is looked up in the standard table; an unknown UUID
                // shows with an empty name.
                BLEServiceInfo info = BLEDefine.GetService(adv.Services[i]);
                string name = "";
                if (info != null)
                {
                    name = info.Name;
                }
                ListViewItem lvi = new ListViewItem();
                lvi.Text = adv.Services[i].ToString();
                lvi.SubItems.Add(name);
                listCentralService.Items.Add(lvi);
            }
        }

        // サービス選択
        private void listCentralService_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            // Any row the user selects is deselected at once, so this list only displays services
            // and never holds a selection.
            if (e.IsSelected)
            {
                e.Item.Selected = false;
            }
        }

        // 接続開始
        private void ClientConnectButton_Click(object sender, EventArgs e)
        {
            if (listDevice.SelectedItems.Count == 0)
            {
                return;
            }
            // The selected row index is used again as the index into the client's advertisement
            // list, just as in listDevice_SelectedIndexChanged.
            int sel_idx = listDevice.SelectedItems[0].Index;
            Advertise adv = gattClient.GetAdvertise(sel_idx);
            if (adv == null)
            {
                return;
            }
            // The characteristic panel is enabled before Connect, so rows added later by
            // SetCharacteristics land in an enabled group.
            groupCharacteristics.Enabled = true;
            gattClient.Connect(adv);
            ClientConnectButton.Enabled = false;
            ClientDisconnectButton.Enabled = true;
            selBLEMode.Enabled = false;
        }

        // 接続終了
        private void ClientDisconnectButton_Click(object sender, EventArgs e)
        {
            // Disconnecting puts the whole client side back to its pre-scan state, device list
            // included, so a fresh scan is needed before the next connection.
            gattClient.Disconnect();
            ClientConnectButton.Enabled = false;
            ClientDisconnectButton.Enabled = false;
            ClearCharacteristicList();
            groupCharacteristics.Enabled = false;

            CentralCondButton.Enabled = true;
            CentralScanButton.Enabled = true;
            CentralStopButton.Enabled = false;
            selBLEMode.Enabled = true;
            listDevice.Items.Clear();
            listCentralService.Items.Clear();
            editDeviceName.Text = "";
            editBLEAddress.Text = "";
        }

        // ペリフェラルデバイス選択
        private void ServerSelButton_Click(object sender, EventArgs e)
        {
            DeviceSelectDialog dlg = new DeviceSelectDialog();
            dlg.ShowDialog();
            if (dlg.Result == DialogResult.OK)
            {
                serverInfo = dlg.SelDevice;
                textServerDevName.Text = serverInfo.DeviceName;
                editServerAdvName.Text = "";
                // The address shown comes from gattServer, not from the chosen definition,
                // formatted as uppercase hex without a prefix.
                textServerAddress.Text = gattServer.Address.ToString("X");
                AdvertiseStartButton.Enabled = true;
            }
            dlg.Dispose();
        }

        // アドバタイズ開始
        private void AdvertiseStartButton_Click(object sender, EventArgs e)
        {
            if (serverInfo == null)
            {
                return;
            }
            groupCharacteristics.Enabled = true;
            // Handing the chosen definition to gattServer starts the server side; the Start button
            // stays off until AdvertiseStopButton_Click.
            gattServer.Connect(serverInfo);
            AdvertiseStartButton.Enabled = false;
            AdvertiseStopButton.Enabled = true;
            selBLEMode.Enabled = false;
        }
        // アドバタイズ終了
        private void AdvertiseStopButton_Click(object sender, EventArgs e)
        {
            gattServer.Disconnect();
            AdvertiseStartButton.Enabled = true;
            AdvertiseStopButton.Enabled = false;
            selBLEMode.Enabled = true;
            ClearCharacteristicList();
            groupCharacteristics.Enabled = false;
        }

        // キャラクタリスティック
        private void listCharacteristics_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Name and UUID are cleared first, so a lost selection leaves them blank, while the
            // data box, size and log keep their old text.
            editCharUUID.Text = "";
            editCharName.Text = "";
            int id = GetCharacteristicListSelectedIndex();
            if (id < 0) {
                return;
            }
            ActiveChara = null;
            // The row index is used directly as the backend's characteristic index, which assumes
            // SetCharacteristics added rows in the backend's own order.
            if (IsClient) {
                ActiveChara = gattClient.GetCharacteristics(id);
            }
            else {
                ActiveChara = gattServer.GetCharacteristics(id);
            }
            if (ActiveChara == null) {
                return;
            }
            editCharName.Text = ActiveChara.Name;
            editCharUUID.Text = ActiveChara.Uuid.ToString();
            textTotalBytes.Text = ActiveChara.TotalBytes.ToString();
            // As client, Send and Receive follow the characteristic's write and read flags. As
            // server, Receive is always off and Send is allowed when the characteristic can be
            // read or notified, since the server supplies its value.
            if (IsClient)
            {
                DataSendButton.Enabled = ActiveChara.IsWrite;
                DataReceiveButton.Enabled = ActiveChara.IsRead;
            }
            else
            {
                DataReceiveButton.Enabled = false;
                DataSendButton.Enabled = ActiveChara.IsRead || ActiveChara.IsNotify;
            }
            // Passing true makes the log jump to its end for the newly selected characteristic.
            showCharacteristicValue(ActiveChara.Value);
            showCharacteristicLog(true, "");
        }

        /// <summary>
        /// Each radio raises CheckedChanged when it is checked and when it is unchecked; the early
        /// return makes the conversion run once. The box holds hex here, so it is parsed and then
        /// shown as ASCII: "41 42" becomes bytes 0x41 0x42 and then "AB".
        /// </summary>
        private void radioCharText_CheckedChanged(object sender, EventArgs e)
        {
            if (!radioCharText.Checked) {
                return;
            }
            String value = editCharaData.Text;
            if (String.IsNullOrEmpty(value)) {
                return;
            }
            byte[] bytes = ConvertHexToByte(System.Text.Encoding.GetEncoding("ascii").GetBytes(value));
            editCharaData.Text = ByteToText(bytes);
            showCharacteristicLog(true, "");
        }

        /// <summary>
        /// Turns the text in the box into the hex of its ASCII codes: "AB" becomes "41 42 ". ASCII
        /// encoding turns characters outside 0 to 127 into '?', so those come out as 3F.
        /// </summary>
        private void radioCharBinary_CheckedChanged(object sender, EventArgs e)
        {
            if (!radioCharBinary.Checked) {
                return;
            }
            String value = editCharaData.Text;
            if (String.IsNullOrEmpty(value)) {
                return;
            }
            editCharaData.Text = ByteToHex(System.Text.Encoding.GetEncoding("ascii").GetBytes(value));
            showCharacteristicLog(true, "");
        }

        /// <summary>
        /// Packs hex digit pairs into bytes. A space is skipped only when no digit is pending. Any
        /// other non-hex character first emits a pending lone digit as its own byte, then is copied
        /// as its raw code. Example "41 4G": 4 and 1 give 0x41, the space is skipped, 4 is pending,
        /// and G emits 0x04 and then 0x47, for 41 04 47.
        /// </summary>
        private byte[] ConvertHexToByte(byte[] src)
        {
            List<byte> lbuf = new List<byte>();
            int cnt = 0;
            byte val = 0;

            for (int i = 0; i < src.Length; i++)
            {
                // The input comes from ASCII encoding, so each byte maps straight to a character
                // from 0 to 127.
                char c = (char)src[i];
                if ('0' <= c && c <= '9')
                {
                    // Each digit shifts the previous nibble up by four; because val is reset after
                    // every pair, it never holds more than two digits.
                    val = (byte)((val << 4) | ((c - '0') & 0xF));
                    cnt++;
                }
                else if ('A' <= c && c <= 'F')
                {
                    val = (byte)((val << 4) | ((c - 'A' + 10) & 0xF));
                    cnt++;
                }
                else if ('a' <= c && c <= 'f')
                {
                    val = (byte)((val << 4) | ((c - 'a' + 10) & 0xF));
                    cnt++;
                }
                else if (c == ' ' && cnt == 0)
                {
                    continue;
                }
                else
                {
                    // A lone pending digit ends up in the low nibble, so "4x" gives 0x04 and then
                    // 0x78.
                    if (cnt > 0)
                    {
                        lbuf.Add(val);
                        val = 0;
                        cnt = 0;
                    }
                    lbuf.Add((byte)c);
                }
                // A second digit completes the byte, which is stored at once, and the state is
                // reset for the next pair.
                if ( cnt > 1 ) {
                    lbuf.Add(val);
                    val = 0;
                    cnt = 0;
                }
            }
            // A trailing lone digit is kept as its own value: "414" gives 0x41 0x04.
            if (cnt > 0)
            {
                lbuf.Add(val);
            }
            return lbuf.ToArray();
        }

        /// <summary>
        /// In text mode the box's ASCII bytes are sent as they are; in binary mode the box is
        /// parsed as hex with ConvertHexToByte.
        /// </summary>
        private void DataSendButton_Click(object sender, EventArgs e)
        {
            if (ActiveChara == null) {
                return;
            }
            int id = GetCharacteristicListSelectedIndex();
            String value = editCharaData.Text;
            if (string.IsNullOrEmpty(value))
            {
                return;
            }
            byte[] bytes = System.Text.Encoding.GetEncoding("ascii").GetBytes(value);
            if (radioCharBinary.Checked)
            {
                bytes = ConvertHexToByte(bytes);
            }
            // A client writes to the remote device. A server pushes the bytes only for a
            // notifiable characteristic; otherwise they are just stored by SetValue below.
            if (IsClient) {
                gattClient.WriteCharacteristics(ActiveChara, bytes);
            }
            else {
                if (ActiveChara.IsNotify) {
                    gattServer.NotifyPeripheral(ActiveChara, bytes);
                }
            }
            // The sent bytes are recorded on ActiveChara, and the row's size and value columns are
            // then refreshed from it.
            ActiveChara.SetValue(0, bytes);
            // The index is -1 when no row is selected, and then the row refresh is skipped.
            if (id >= 0)
            {
                listCharacteristics.Items[id].SubItems[2].Text = ActiveChara.TotalBytes.ToString();
                listCharacteristics.Items[id].SubItems[3].Text = ByteToHex(ActiveChara.Value.ToArray());
            }
        }

        private void DataReceiveButton_Click(object sender, EventArgs e)
        {
            if (ActiveChara == null) {
                return;
            }
            if (IsClient)
            {
                // Only client mode issues a read; in server mode the button is disabled and this
                // handler does nothing.
                gattClient.ReadCharacteristics(ActiveChara);
            }
            return;
        }

        /// <summary>
        /// Returns the selected row index, or -1 when nothing is selected or the index falls
        /// outside the current rows.
        /// </summary>
        private int GetCharacteristicListSelectedIndex()
        {
            if (listCharacteristics.SelectedItems.Count == 0)
            {
                return -1;
            }
            int id = listCharacteristics.SelectedItems[0].Index;
            if (id<0||id>=listCharacteristics.Items.Count)
            {
                return -1;
            }
            return id;
        }

        // アドバタイズの終了(切断しても止まっていないことがあるので)
        public void StopAdvertise()
        {
            // Besides stopping the scan, this disables the scan buttons and the mode combo; only
            // ClientDisconnectButton_Click enables them again.
            Invoke(new MethodInvoker(() =>
            {
                gattClient.StopAdvertise();
                CentralCondButton.Enabled = false;
                CentralScanButton.Enabled = false;
                CentralStopButton.Enabled = false;
                selBLEMode.Enabled = false;
            }));
        }

        /// <summary>
        /// Appends one row per advertisement, in arrival order, which is the order
        /// listDevice_SelectedIndexChanged relies on when it maps a row back through GetAdvertise.
        /// </summary>
        public void AddDeviceList(Advertise device)
        {
            Invoke(new MethodInvoker(() =>
            {
                ListViewItem lvi = new ListViewItem();
                lvi.Text = device.Name;
                lvi.SubItems.Add(device.RSSI.ToString());
                lvi.SubItems.Add(device.Address.ToString("X"));
                listDevice.Items.Add(lvi);
            }));
        }

        public void UpdateDeviceList(Advertise device)
        {
            Invoke(new MethodInvoker(() =>
            {
                for (int i = 0; i < listDevice.Items.Count; i++)
                {
                    // The hidden column's hex text is parsed back to a number to match the device,
                    // e.g. "1A2B" gives 6699. Only the first matching row's RSSI changes; an
                    // address with no row is ignored, not added.
                    if (Convert.ToInt64(listDevice.Items[i].SubItems[2].Text, 16) == (long)device.Address)
                    {
                        listDevice.Items[i].SubItems[1].Text = device.RSSI.ToString();
                        break;
                    }
                }
            }));
        }

        /// <summary>
        /// Rows are appended without clearing, so earlier rows stay until ClearCharacteristicList
        /// runs on disconnect or advertise stop.
        /// </summary>
        public void SetCharacteristics(List<BLECharacteristic> charList)
        {
            Invoke(new MethodInvoker(() =>
            {
                for ( int i=0;i<charList.Count;i++) {
                    ListViewItem lvi = new ListViewItem();
                    lvi.Text = charList[i].Name;
                    lvi.SubItems.Add(charList[i].Uuid.ToString());
                    lvi.SubItems.Add(charList[i].TotalBytes.ToString());
                    lvi.SubItems.Add(ByteToHex(charList[i].Value.ToArray()));
                    listCharacteristics.Items.Add(lvi);
                }
            }));
        }

        /// <summary>
        /// An index beyond the current rows is skipped. The detail panel is refreshed only when the
        /// updated characteristic has the same UUID as ActiveChara, and its log keeps the user's
        /// scroll position.
        /// </summary>
        public void UpdateCharacteristics(int idx, BLECharacteristic chara)
        {
            Invoke(new MethodInvoker(() =>
            {
                if (idx < listCharacteristics.Items.Count) {
                    listCharacteristics.Items[idx].SubItems[2].Text = chara.TotalBytes.ToString();
                    listCharacteristics.Items[idx].SubItems[3].Text = ByteToHex(chara.Value.ToArray());
                }
                if (ActiveChara != null)
                {
                    if (ActiveChara.Uuid.Equals(chara.Uuid))
                    {
                        textTotalBytes.Text = ActiveChara.TotalBytes.ToString();
                        showCharacteristicValue(ActiveChara.Value);
                        showCharacteristicLog(false, textLog.Text);
                    }
                }
            }));
        }

        /// <summary>
        /// statusMessage1 carries status text and statusMessage2 carries debug text, so the two
        /// never overwrite each other.
        /// </summary>
        public void StatusMessage(String msg)
        {
            Invoke(new MethodInvoker(() =>
            {
                statusMessage1.Text = msg;
            }));
        }

        public void DebugMessage(String msg)
        {
            Invoke(new MethodInvoker(() =>
            {
                statusMessage2.Text = msg;
            }));
        }

        /// <summary>
        /// Shows the value in whichever format the radios select: ASCII text, or hex with a space
        /// after each byte.
        /// </summary>
        private void showCharacteristicValue(List<byte> value)
        {
            String str = "";
            if (radioCharText.Checked) {
                str = ByteToText(value.ToArray());
            }
            else {
                str = ByteToHex(value.ToArray());
            }
            editCharaData.Text = str;
        }

        /// <summary>
        /// Rebuilds the whole log from the active backend, as text when charType is 1 and as hex
        /// when it is 0. It scrolls to the end when is_all is true or when the caret sat at or past
        /// the end of the old text. With an old length of 120, a caret at 120 follows new lines,
        /// while a caret at 40 does not scroll.
        /// </summary>
        private void showCharacteristicLog(bool is_all,String text)
        {
            int sel = textLog.SelectionStart;
            String curText = textLog.Text;
            int curlen = 0;
            if (curText != null) {
                curlen = curText.Length;
            }
            int charType = 0;
            if ( radioCharText.Checked ) {
                charType = 1;
            }
            // The caller's text argument is discarded; the log always comes fresh from the
            // backend.
            text = "";
            if ( IsClient ) {
                text = gattClient.GetAllLog(ActiveChara, charType);
            }
            else {
                text = gattServer.GetAllLog(ActiveChara, charType);
            }
            textLog.Text = text;
            if ( is_all || sel >= curlen ) {
                textLog.SelectionStart = text.Length;
                textLog.Focus();
                textLog.ScrollToCaret();
            }
        }

        private void ClearCharacteristicList()
        {
            ActiveChara = null;
            listCharacteristics.Items.Clear();
            // The data box is emptied before the binary radio is checked, so the CheckedChanged
            // handler finds an empty box and converts nothing.
            editCharaData.Text = "";
            editCharUUID.Text = "";
            editCharName.Text = "";
            textLog.Text = "";
            radioCharBinary.Checked = true;
        }

        /// <summary>
        /// Wraps the static overload and returns the parsed bytes as an array.
        /// </summary>
        private byte[] StringToByte(String hex)
        {
            List<byte> buf = new List<byte>();
            StringToByte(hex, buf);
            return buf.ToArray();
        }

        /// <summary>
        /// Parses hex digit pairs like ConvertHexToByte, but here a non-hex character is never
        /// copied: it only ends a pending lone digit. "A B" gives 0x0A 0x0B and "41zz42" gives 0x41
        /// 0x42. The list is cleared first, so earlier contents are replaced.
        /// </summary>
        public static void StringToByte(String hex, List<byte> buf)
        {
            buf.Clear();
            // 文字コードによって別の配慮は不要
            byte[] bytes = System.Text.Encoding.GetEncoding("ascii").GetBytes(hex); // バイト配列にエンコードする
            byte val = 0;
            int cnt = 0;
            for (int i = 0; i < bytes.Length; i++)
            {
                char c = (char)bytes[i];
                if ('0' <= c && c <= '9')
                {
                    val = (byte)((val << 4) | ((c - '0') & 0xF));
                    cnt++;
                }
                else if ('A' <= c && c <= 'F')
                {
                    val = (byte)((val << 4) | ((c - 'A' + 10) & 0xF));
                    cnt++;
                }
                else if ('a' <= c && c <= 'f')
                {
                    val = (byte)((val << 4) | ((c - 'a' + 10) & 0xF));
                    cnt++;
                }
                else
                {
                    // Setting cnt to 2 makes the check below store the pending lone digit; with
                    // nothing pending the character is skipped.
                    cnt = (cnt > 0 ) ? 2 : 0;
                }
                if (cnt > 1) {
                    buf.Add(val);
                    val = 0;
                    cnt = 0;
                }
            }
            if (cnt > 0) {
                buf.Add(val);
            }
        }

        /// <summary>
        /// Writes two uppercase hex digits and a space for every byte, the last one included:
        /// {0x0A, 0xFF} gives "0A FF ". A null array gives an empty string.
        /// </summary>
        public static String ByteToHex(byte[] buf)
        {
            String ret = "";
            if (buf != null) {
                for (int i=0;i<buf.Length;i++) {
                    ret += buf[i].ToString("X2");
                    ret += " ";
                }
            }
            return ret;
        }

        /// <summary>
        /// Works on a copy so the caller's bytes stay unchanged. Zero bytes become spaces, so
        /// {0x41, 0x00, 0x42} shows as "A B"; bytes above 0x7F decode as '?'.
        /// </summary>
        public static String ByteToText(byte[] buf)
        {
            byte[] bytes = new byte[buf.Length];
            for (int i = 0; i < buf.Length; i++)
            {
                bytes[i] = buf[i];
                if ( bytes[i] == 0) {
                    bytes[i] = (byte)' ';
                }
            }
            return System.Text.Encoding.GetEncoding("ascii").GetString(bytes);
        }

        public static BLEServiceInfo GetService(Guid id)
        {
            return BLEDefine.GetService(id);
        }

        /// <summary>
        /// User-defined devices are searched before the standard table, so a name set in the
        /// settings wins for a UUID found in both. The first match returns a new info object
        /// holding only its name and UUID.
        /// </summary>
        public static BLECharacteristicInfo GetCharacteristic(Guid id)
        {
            // デバイスリストを検索（作成したサービスで使用しているキャラクタリスティック）
            for (int di=0;di<AppConfig.DeviceList.Count;di++) {
                BLEDevice dev = AppConfig.DeviceList[di];
                for (int si = 0; si < dev.ServiceList.Count;si++) {
                    BLEService svc = dev.ServiceList[si];
                    for (int ci = 0;ci<svc.CharaList.Count;ci++) {
                        BLECharacteristic chara = svc.CharaList[ci];
                        if (chara.Uuid.Equals(id)) {
                            return new BLECharacteristicInfo() { Name = chara.Name, Uuid = chara.Uuid };
                        }
                    }
                }
            }
            // 標準定義を検索
            return BLEDefine.GetCharacteristic(id);
        }

        public bool IsStanderdUUID(Guid uuid)
        {
            return BLEDefine.IsStanderdUUID(uuid);
        }

        /// <summary>
        /// A file drop is offered only while the panel is enabled, sending is allowed and a
        /// characteristic is active; otherwise e.Effect is left as it was.
        /// </summary>
        private void OnDragEnter(object sender, DragEventArgs e)
        {
            if (!groupCharacteristics.Enabled) {
                return;
            }
            if (!DataSendButton.Enabled) {
                return;
            }
            if (ActiveChara == null)
            {
                return;
            }
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.Copy;
            }

        }

        private void OnDragDrop(object sender, DragEventArgs e)
        {
            // Only the first path that exists as a file is sent, to the active backend; the loop
            // stops after it.
            string[] filePath = (string[])e.Data.GetData(DataFormats.FileDrop);
            for (int i = 0; i < filePath.Length; i++)
            {
                if (File.Exists(filePath[i]))
                {
                    if ( IsClient ) {
                        gattClient.WriteFileCharacteristics(ActiveChara, filePath[i]);
                    }
                    else {
                        gattServer.FileSendCharacteristics(ActiveChara, filePath[i]);
                    }
                    break;
                }
            }
        }


        /// <summary>
        /// Shows the message in the status bar and also writes it to the app log with a newline
        /// appended.
        /// </summary>
        public void LogAndStatusMessage(string msg)
        {
            StatusMessage(msg);
            AppLog.Message(msg + "\n");
        }

        /// <summary>
        /// Frees the designer's component container, if one was created, before the base form
        /// disposes itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and lays out every control, applies localized resources for the current UI
        /// culture, wires each handler above to its event and enables dropping onto the form.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(GATTTerm));
            menuStrip1 = new MenuStrip();
            fileToolStripMenuItem = new ToolStripMenuItem();
            menuDeviceSetting = new ToolStripMenuItem();
            toolStripSeparator4 = new ToolStripSeparator();
            menuAppExit = new ToolStripMenuItem();
            helpToolStripMenuItem = new ToolStripMenuItem();
            menuHelpFile = new ToolStripMenuItem();
            toolStripSeparator1 = new ToolStripSeparator();
            menuLanguage = new ToolStripMenuItem();
            toolStripSeparator2 = new ToolStripSeparator();
            menuAboutApp = new ToolStripMenuItem();
            toolStripSeparator3 = new ToolStripSeparator();
            menuUserRegist = new ToolStripMenuItem();
            statusStrip1 = new StatusStrip();
            statusMessage1 = new ToolStripStatusLabel();
            statusMessage2 = new ToolStripStatusLabel();
            groupClient = new GroupBox();
            listDevice = new ListView();
            ClientDisconnectButton = new Button();
            ClientConnectButton = new Button();
            groupBox3 = new GroupBox();
            label4 = new Label();
            label3 = new Label();
            editBLEAddress = new TextBox();
            listCentralService = new ListView();
            editDeviceName = new TextBox();
            CentralStopButton = new Button();
            CentralScanButton = new Button();
            CentralCondButton = new Button();
            selBLEMode = new ComboBox();
            groupServer = new GroupBox();
            label5 = new Label();
            textServerAddress = new TextBox();
            AdvertiseStopButton = new Button();
            AdvertiseStartButton = new Button();
            ServerSelButton = new Button();
            textServerDevName = new TextBox();
            label2 = new Label();
            label1 = new Label();
            editServerAdvName = new TextBox();
            groupCharacteristics = new GroupBox();
            textTotalBytes = new TextBox();
            textLog = new TextBox();
            DataReceiveButton = new Button();
            editCharName = new TextBox();
            DataSendButton = new Button();
            radioCharBinary = new RadioButton();
            radioCharText = new RadioButton();
            editCharaData = new TextBox();
            listCharacteristics = new ListView();
            editCharUUID = new TextBox();
            menuStrip1.SuspendLayout();
            statusStrip1.SuspendLayout();
            groupClient.SuspendLayout();
            groupBox3.SuspendLayout();
            groupServer.SuspendLayout();
            groupCharacteristics.SuspendLayout();
            SuspendLayout();
            // menuStrip1
            menuStrip1.Items.AddRange(new ToolStripItem[] { fileToolStripMenuItem, helpToolStripMenuItem });
            resources.ApplyResources(menuStrip1, "menuStrip1");
            menuStrip1.Name = "menuStrip1";
            // fileToolStripMenuItem
            fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { menuDeviceSetting, toolStripSeparator4, menuAppExit });
            fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            resources.ApplyResources(fileToolStripMenuItem, "fileToolStripMenuItem");
            // menuDeviceSetting
            menuDeviceSetting.Name = "menuDeviceSetting";
            resources.ApplyResources(menuDeviceSetting, "menuDeviceSetting");
            menuDeviceSetting.Click += new EventHandler(menuDeviceSetting_Click);
            // toolStripSeparator4
            toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(toolStripSeparator4, "toolStripSeparator4");
            // menuAppExit
            menuAppExit.Name = "menuAppExit";
            resources.ApplyResources(menuAppExit, "menuAppExit");
            menuAppExit.Click += new EventHandler(menuAppExit_Click);
            // helpToolStripMenuItem
            helpToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { menuHelpFile, toolStripSeparator1, menuLanguage, toolStripSeparator2, menuAboutApp, toolStripSeparator3, menuUserRegist });
            helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            resources.ApplyResources(helpToolStripMenuItem, "helpToolStripMenuItem");
            // menuHelpFile
            menuHelpFile.Name = "menuHelpFile";
            resources.ApplyResources(menuHelpFile, "menuHelpFile");
            menuHelpFile.Click += new EventHandler(menuHelpFile_Click);
            // toolStripSeparator1
            toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(toolStripSeparator1, "toolStripSeparator1");
            // menuLanguage
            menuLanguage.Name = "menuLanguage";
            resources.ApplyResources(menuLanguage, "menuLanguage");
            menuLanguage.Click += new EventHandler(menuLanguage_Click);
            // toolStripSeparator2
            toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(toolStripSeparator2, "toolStripSeparator2");
            // menuAboutApp
            menuAboutApp.Name = "menuAboutApp";
            resources.ApplyResources(menuAboutApp, "menuAboutApp");
            menuAboutApp.Click += new EventHandler(menuAboutApp_Click);
            // toolStripSeparator3
            toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(toolStripSeparator3, "toolStripSeparator3");
            // menuUserRegist
            menuUserRegist.Name = "menuUserRegist";
            resources.ApplyResources(menuUserRegist, "menuUserRegist");
            menuUserRegist.Click += new EventHandler(menuUserRegist_Click);
            // statusStrip1
            statusStrip1.Items.AddRange(new ToolStripItem[] { statusMessage1, statusMessage2 });
            resources.ApplyResources(statusStrip1, "statusStrip1");
            statusStrip1.Name = "statusStrip1";
            // statusMessage1
            statusMessage1.Name = "statusMessage1";
            resources.ApplyResources(statusMessage1, "statusMessage1");
            // statusMessage2
            statusMessage2.Name = "statusMessage2";
            resources.ApplyResources(statusMessage2, "statusMessage2");
            // groupClient
            groupClient.Controls.Add(listDevice);
            groupClient.Controls.Add(ClientDisconnectButton);
            groupClient.Controls.Add(ClientConnectButton);
            groupClient.Controls.Add(groupBox3);
            groupClient.Controls.Add(CentralStopButton);
            groupClient.Controls.Add(CentralScanButton);
            groupClient.Controls.Add(CentralCondButton);
            resources.ApplyResources(groupClient, "groupClient");
            groupClient.Name = "groupClient";
            groupClient.TabStop = false;
            // listDevice
            listDevice.FullRowSelect = true;
            listDevice.GridLines = true;
            listDevice.HideSelection = false;
            resources.ApplyResources(listDevice, "listDevice");
            listDevice.MultiSelect = false;
            listDevice.Name = "listDevice";
            listDevice.UseCompatibleStateImageBehavior = false;
            listDevice.View = View.Details;
            listDevice.SelectedIndexChanged += new EventHandler(listDevice_SelectedIndexChanged);
            // ClientDisconnectButton
            resources.ApplyResources(ClientDisconnectButton, "ClientDisconnectButton");
            ClientDisconnectButton.Name = "ClientDisconnectButton";
            ClientDisconnectButton.UseVisualStyleBackColor = true;
            ClientDisconnectButton.Click += new EventHandler(ClientDisconnectButton_Click);
            // ClientConnectButton
            resources.ApplyResources(ClientConnectButton, "ClientConnectButton");
            ClientConnectButton.Name = "ClientConnectButton";
            ClientConnectButton.UseVisualStyleBackColor = true;
            ClientConnectButton.Click += new EventHandler(ClientConnectButton_Click);
            // groupBox3
            groupBox3.Controls.Add(label4);
            groupBox3.Controls.Add(label3);
            groupBox3.Controls.Add(editBLEAddress);
            groupBox3.Controls.Add(listCentralService);
            groupBox3.Controls.Add(editDeviceName);
            resources.ApplyResources(groupBox3, "groupBox3");
            groupBox3.Name = "groupBox3";
            groupBox3.TabStop = false;
            // label4
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            // label3
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // editBLEAddress
            resources.ApplyResources(editBLEAddress, "editBLEAddress");
            editBLEAddress.Name = "editBLEAddress";
            editBLEAddress.ReadOnly = true;
            // listCentralService
            listCentralService.FullRowSelect = true;
            listCentralService.GridLines = true;
            listCentralService.HideSelection = false;
            resources.ApplyResources(listCentralService, "listCentralService");
            listCentralService.MultiSelect = false;
            listCentralService.Name = "listCentralService";
            listCentralService.UseCompatibleStateImageBehavior = false;
            listCentralService.View = View.Details;
            listCentralService.ItemSelectionChanged += new ListViewItemSelectionChangedEventHandler(listCentralService_ItemSelectionChanged);
            // editDeviceName
            resources.ApplyResources(editDeviceName, "editDeviceName");
            editDeviceName.Name = "editDeviceName";
            editDeviceName.ReadOnly = true;
            // CentralStopButton
            resources.ApplyResources(CentralStopButton, "CentralStopButton");
            CentralStopButton.Name = "CentralStopButton";
            CentralStopButton.UseVisualStyleBackColor = true;
            CentralStopButton.Click += new EventHandler(CentralStopButton_Click);
            // CentralScanButton
            resources.ApplyResources(CentralScanButton, "CentralScanButton");
            CentralScanButton.Name = "CentralScanButton";
            CentralScanButton.UseVisualStyleBackColor = true;
            CentralScanButton.Click += new EventHandler(CentralScanButton_Click);
            // CentralCondButton
            resources.ApplyResources(CentralCondButton, "CentralCondButton");
            CentralCondButton.Name = "CentralCondButton";
            CentralCondButton.UseVisualStyleBackColor = true;
            CentralCondButton.Click += new EventHandler(CentralCondButton_Click);
            // selBLEMode
            selBLEMode.DropDownStyle = ComboBoxStyle.DropDownList;
            selBLEMode.FormattingEnabled = true;
            resources.ApplyResources(selBLEMode, "selBLEMode");
            selBLEMode.Name = "selBLEMode";
            selBLEMode.SelectedIndexChanged += new EventHandler(selBLEMode_SelectedIndexChanged);
            // groupServer
            groupServer.Controls.Add(label5);
            groupServer.Controls.Add(textServerAddress);
            groupServer.Controls.Add(AdvertiseStopButton);
            groupServer.Controls.Add(AdvertiseStartButton);
            groupServer.Controls.Add(ServerSelButton);
            groupServer.Controls.Add(textServerDevName);
            groupServer.Controls.Add(label2);
            groupServer.Controls.Add(label1);
            groupServer.Controls.Add(editServerAdvName);
            resources.ApplyResources(groupServer, "groupServer");
            groupServer.Name = "groupServer";
            groupServer.TabStop = false;
            // label5
            resources.ApplyResources(label5, "label5");
            label5.Name = "label5";
            // textServerAddress
            resources.ApplyResources(textServerAddress, "textServerAddress");
            textServerAddress.Name = "textServerAddress";
            textServerAddress.ReadOnly = true;
            // AdvertiseStopButton
            resources.ApplyResources(AdvertiseStopButton, "AdvertiseStopButton");
            AdvertiseStopButton.Name = "AdvertiseStopButton";
            AdvertiseStopButton.UseVisualStyleBackColor = true;
            AdvertiseStopButton.Click += new EventHandler(AdvertiseStopButton_Click);
            // AdvertiseStartButton
            resources.ApplyResources(AdvertiseStartButton, "AdvertiseStartButton");
            AdvertiseStartButton.Name = "AdvertiseStartButton";
            AdvertiseStartButton.UseVisualStyleBackColor = true;
            AdvertiseStartButton.Click += new EventHandler(AdvertiseStartButton_Click);
            // ServerSelButton
            resources.ApplyResources(ServerSelButton, "ServerSelButton");
            ServerSelButton.Name = "ServerSelButton";
            ServerSelButton.UseVisualStyleBackColor = true;
            ServerSelButton.Click += new EventHandler(ServerSelButton_Click);
            // textServerDevName
            resources.ApplyResources(textServerDevName, "textServerDevName");
            textServerDevName.Name = "textServerDevName";
            textServerDevName.ReadOnly = true;
            // label2
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // label1
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // editServerAdvName
            resources.ApplyResources(editServerAdvName, "editServerAdvName");
            editServerAdvName.Name = "editServerAdvName";
            // groupCharacteristics
            groupCharacteristics.Controls.Add(textTotalBytes);
            groupCharacteristics.Controls.Add(textLog);
            groupCharacteristics.Controls.Add(DataReceiveButton);
            groupCharacteristics.Controls.Add(editCharName);
            groupCharacteristics.Controls.Add(DataSendButton);
            groupCharacteristics.Controls.Add(radioCharBinary);
            groupCharacteristics.Controls.Add(radioCharText);
            groupCharacteristics.Controls.Add(editCharaData);
            groupCharacteristics.Controls.Add(listCharacteristics);
            groupCharacteristics.Controls.Add(editCharUUID);
            resources.ApplyResources(groupCharacteristics, "groupCharacteristics");
            groupCharacteristics.Name = "groupCharacteristics";
            groupCharacteristics.TabStop = false;
            // textTotalBytes
            resources.ApplyResources(textTotalBytes, "textTotalBytes");
            textTotalBytes.Name = "textTotalBytes";
            textTotalBytes.ReadOnly = true;
            // textLog
            resources.ApplyResources(textLog, "textLog");
            textLog.Name = "textLog";
            textLog.ReadOnly = true;
            // DataReceiveButton
            resources.ApplyResources(DataReceiveButton, "DataReceiveButton");
            DataReceiveButton.Name = "DataReceiveButton";
            DataReceiveButton.UseVisualStyleBackColor = true;
            DataReceiveButton.Click += new EventHandler(DataReceiveButton_Click);
            // editCharName
            resources.ApplyResources(editCharName, "editCharName");
            editCharName.Name = "editCharName";
            editCharName.ReadOnly = true;
            // DataSendButton
            resources.ApplyResources(DataSendButton, "DataSendButton");
            DataSendButton.Name = "DataSendButton";
            DataSendButton.UseVisualStyleBackColor = true;
            DataSendButton.Click += new EventHandler(DataSendButton_Click);
            // radioCharBinary
            resources.ApplyResources(radioCharBinary, "radioCharBinary");
            radioCharBinary.Checked = true;
            radioCharBinary.Name = "radioCharBinary";
            radioCharBinary.TabStop = true;
            radioCharBinary.UseVisualStyleBackColor = true;
            radioCharBinary.CheckedChanged += new EventHandler(radioCharBinary_CheckedChanged);
            // radioCharText
            resources.ApplyResources(radioCharText, "radioCharText");
            radioCharText.Name = "radioCharText";
            radioCharText.UseVisualStyleBackColor = true;
            radioCharText.CheckedChanged += new EventHandler(radioCharText_CheckedChanged);
            // editCharaData
            resources.ApplyResources(editCharaData, "editCharaData");
            editCharaData.Name = "editCharaData";
            // listCharacteristics
            listCharacteristics.FullRowSelect = true;
            listCharacteristics.GridLines = true;
            listCharacteristics.HideSelection = false;
            resources.ApplyResources(listCharacteristics, "listCharacteristics");
            listCharacteristics.MultiSelect = false;
            listCharacteristics.Name = "listCharacteristics";
            listCharacteristics.UseCompatibleStateImageBehavior = false;
            listCharacteristics.View = View.Details;
            listCharacteristics.SelectedIndexChanged += new EventHandler(listCharacteristics_SelectedIndexChanged);
            // editCharUUID
            resources.ApplyResources(editCharUUID, "editCharUUID");
            editCharUUID.Name = "editCharUUID";
            editCharUUID.ReadOnly = true;
            // GATTTerm
            AllowDrop = true;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(groupCharacteristics);
            Controls.Add(groupServer);
            Controls.Add(selBLEMode);
            Controls.Add(groupClient);
            Controls.Add(statusStrip1);
            Controls.Add(menuStrip1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MainMenuStrip = menuStrip1;
            MaximizeBox = false;
            Name = "GATTTerm";
            FormClosing += new FormClosingEventHandler(OnFormClosing);
            FormClosed += new FormClosedEventHandler(OnFormClosed);
            Load += new EventHandler(OnLoad);
            DragDrop += new DragEventHandler(OnDragDrop);
            DragEnter += new DragEventHandler(OnDragEnter);
            menuStrip1.ResumeLayout(false);
            menuStrip1.PerformLayout();
            statusStrip1.ResumeLayout(false);
            statusStrip1.PerformLayout();
            groupClient.ResumeLayout(false);
            groupBox3.ResumeLayout(false);
            groupBox3.PerformLayout();
            groupServer.ResumeLayout(false);
            groupServer.PerformLayout();
            groupCharacteristics.ResumeLayout(false);
            groupCharacteristics.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

    }
}
