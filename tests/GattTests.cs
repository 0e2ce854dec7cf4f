/*
 * Runs two program windows end to end: one switched to Server mode advertises the device that
 * DefineDevice saved, and one left in Client mode scans, connects, reads, writes and receives
 * notifications from it. Every change to a control is wrapped in UI.Run, and every result from the
 * other side is awaited with UI.WaitFor and a description of what is awaited. DefineDevice must
 * come before StartServer, which then waits for exactly the two characteristics defined there.
 * Each test ends in Close inside finally, so advertising stops even when an assertion throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace GATTTerm.Tests
{
    /// <summary>
    /// A window in Server mode and one in Client mode, each with its GATTServer or GATTCleint,
    /// talking through the Bluetooth stand-in as two copies of the program do.
    /// </summary>
    public class GattTests
    {
        /// <summary>
        /// The Battery service UUID is used in three places: in the device definition, in the
        /// client's service row check and as a search condition.
        /// </summary>
        static readonly Guid Battery = new Guid("0000180f-0000-1000-8000-00805f9b34fb");
        static readonly Guid Level = new Guid("00002a19-0000-1000-8000-00805f9b34fb");
        static readonly Guid Text = new Guid("6e400002-b5a3-f393-e0a9-e50e24dcca9e");
        /// <summary>
        /// The application log of the first test is written to this folder and read back at the end
        /// of that test.
        /// </summary>
        static readonly string Logs = Path.Combine(UI.Folder, "logs");

        /// <summary>
        /// The user's device: the battery service with a level to read and notify, and a text to
        /// read and write.
        /// </summary>
        static void DefineDevice(bool log)
        {
            UI.NewUser();
            BLEDevice dev = new BLEDevice { DeviceName = "Thermo", AdvertiseName = "Thermo" };
            BLEService svc = new BLEService { Name = "Battery", Uuid = Battery };
            svc.CharaList.Add(new BLECharacteristic { Name = "Level", Uuid = Level, IsRead = true, IsNotify = true });
            // Level starts as the single byte 0x64, written at offset 0, and Text starts as the
            // ASCII "hi", which the client later reads as 68 69.
            svc.CharaList[0].SetValue(0, new byte[] { 0x64 });
            svc.CharaList.Add(new BLECharacteristic { Name = "Text", Uuid = Text, IsRead = true, IsWrite = true });
            svc.CharaList[1].SetValue(0, Encoding.ASCII.GetBytes("hi"));
            dev.ServiceList.Add(svc);
            // AppConfig is the settings object that all windows share. Its device list is cleared
            // so this is the only device, and the empty name and empty service list leave the
            // client's scan unfiltered.
            AppSettingFile cfg = GATTTerm.AppConfig;
            cfg.DeviceList.Clear();
            cfg.DeviceList.Add(dev);
            cfg.SearchCondName = "";
            cfg.SearchCondService.Clear();
            Directory.CreateDirectory(Logs);
            cfg.SetLogEnabled(log);
            cfg.SetLogSaveFolder(Logs);
            // Saved so that the settings file matches AppConfig before any window opens.
            cfg.SaveFile();
        }

        static ListView List(GATTTerm w, string name)
        {
            return UI.Get<ListView>(w, name);
        }

        static TextBox Box(GATTTerm w, string name)
        {
            return UI.Get<TextBox>(w, name);
        }

        static string Status(GATTTerm w)
        {
            return UI.Get<ToolStripStatusLabel>(w, "statusMessage1").Text;
        }

        static GATTTerm StartServer()
        {
            GATTTerm server = UI.Open();
            // Index 1 is "Server" in the mode box, the order that StartTests checks.
            UI.Run(() => UI.Get<ComboBox>(server, "selBLEMode").SelectedIndex = 1);
            // The handler is registered before the click that shows the dialog, and it answers the
            // dialog with OK.
            UI.OnDialog<DeviceSelectDialog>(d => UI.Click(d, "okButton"));
            UI.Run(() => UI.Click(server, "ServerSelButton"));
            UI.Run(() => UI.Click(server, "AdvertiseStartButton"));
            // Both rows, Level and Text, must be present before a test goes on, rather than
            // waiting for a fixed time.
            UI.WaitFor(() => List(server, "listCharacteristics").Items.Count == 2, "the server's characteristics");
            return server;
        }

        static void Scan(GATTTerm client)
        {
            UI.Run(() => UI.Click(client, "CentralScanButton"));
            // The wait is for exactly one row, so a server left advertising by an earlier test
            // would keep this wait from ending.
            UI.WaitFor(() => List(client, "listDevice").Items.Count == 1, "the scan to find the server");
        }

        static void Select(GATTTerm w, int row)
        {
            UI.Run(() => List(w, "listCharacteristics").Items[row].Selected = true);
        }

        static void Send(GATTTerm w, string data)
        {
            UI.Run(() =>
            {
                Box(w, "editCharaData").Text = data;
                UI.Click(w, "DataSendButton");
            });
        }

        static List<BLECharacteristic> ServerCharas(GATTTerm server)
        {
            // Reads the window's gattServer field and its CharaList by name. The tests can then
            // see the stored values and subscriber counts, not only what the list view shows.
            return UI.Get<List<BLECharacteristic>>(UI.Get<object>(server, "gattServer"), "CharaList");
        }

        /// <summary>
        /// Stops the server as its Stop button does, so that the next test's scan finds no
        /// advertisement of this one, then closes both windows.
        /// </summary>
        static void Close(GATTTerm server, GATTTerm client)
        {
            // Advertising counts as stopped only once the air folder under UI.Folder holds no
            // files.
            UI.Call(UI.Get<object>(server, "gattServer"), "Disconnect");
            UI.WaitFor(() => Directory.GetFiles(Path.Combine(UI.Folder, "air")).Length == 0, "the server to stop advertising");
            // client is still null when the first test fails before it opens the client window.
            if (client != null)
            {
                UI.Close(client);
            }
            UI.Close(server);
        }

        [Fact]
        public void ClientReadsWritesAndGetsNotificationsFromTheServer()
        {
            // Logging is enabled only here, because only this test reads the application log at
            // its end.
            DefineDevice(true);
            GATTTerm server = StartServer();
            GATTTerm client = null;
            try
            {
                // "[Advertise]" in the server's status bar shows that advertising has begun.
                UI.WaitFor(() => Status(server) == "[Advertise]", "the server to advertise");
                UI.Run(() =>
                {
                    Assert.Equal("Thermo", Box(server, "textServerDevName").Text);
                    // The address must be something other than "0", and the client's scan row must
                    // show the same text.
                    Assert.NotEqual("0", Box(server, "textServerAddress").Text);
                });

                client = UI.Open();
                Scan(client);
                UI.Run(() =>
                {
                    ListViewItem dev = List(client, "listDevice").Items[0];
                    Assert.Equal(Box(server, "textServerAddress").Text, dev.SubItems[2].Text);
                    // Column 1 must parse as a negative integer; text that is not a number makes
                    // int.Parse throw and fail the test.
                    Assert.True(int.Parse(dev.SubItems[1].Text) < 0);
                    // Selecting the row fills listCentralService; its first row shows the Battery
                    // UUID with the name "Battery service".
                    dev.Selected = true;
                    ListViewItem svc = List(client, "listCentralService").Items[0];
                    Assert.Equal(Battery.ToString(), svc.Text);
                    Assert.Equal("Battery service", svc.SubItems[1].Text);
                    UI.Click(client, "ClientConnectButton");
                });
                UI.WaitFor(() => List(client, "listCharacteristics").Items.Count == 2, "the client's characteristics");
                // A Clients count of 1 on Level shows that connecting subscribed the client. The
                // server's Send later in this test depends on that subscription.
                UI.WaitFor(() => ServerCharas(server)[0].Clients == 1, "the client to subscribe to the level");
                UI.Run(() =>
                {
                    Assert.Equal("Level", List(client, "listCharacteristics").Items[0].Text);
                    Assert.Equal("Text", List(client, "listCharacteristics").Items[1].Text);
                });

                // Receive: the server's value; Send in hex, then in text.
                Select(client, 1);
                UI.Run(() => UI.Click(client, "DataReceiveButton"));
                // Hex display puts a space after every byte, so "hi" shows as "68 69 " with a
                // trailing space.
                UI.WaitFor(() => Box(client, "editCharaData").Text == "68 69 ", "the client to read the server's value");
                Send(client, "41 42");
                // SubItems[3] of the server's Text row shows the value the server now holds.
                UI.WaitFor(() => List(server, "listCharacteristics").Items[1].SubItems[3].Text == "41 42 ", "the hex write");
                UI.Run(() => UI.Get<RadioButton>(client, "radioCharText").Checked = true);
                // Switching to text mode re-renders the box that holds 41 42, so it shows "AB".
                UI.WaitFor(() => Box(client, "editCharaData").Text == "AB", "the data box in text");
                Send(client, "OK");
                // "OK" typed in text mode reaches the server as the bytes 4F 4B.
                UI.WaitFor(() => List(server, "listCharacteristics").Items[1].SubItems[3].Text == "4F 4B ", "the text write");
                UI.Run(() => Assert.Equal("6", List(server, "listCharacteristics").Items[1].SubItems[2].Text));

                // The log of the characteristic, in text and in hex.
                UI.WaitFor(() => Box(client, "textLog").Text.Contains("]: OK\r\n"), "the client's log of the write");
                UI.Run(() =>
                {
                    Assert.Contains("]: hi\r\n", Box(client, "textLog").Text);
                    // Switching to binary mode re-renders the whole log in hex, so the line keeps
                    // the trailing space before CRLF.
                    UI.Get<RadioButton>(client, "radioCharBinary").Checked = true;
                    Assert.Contains("]: 4F 4B \r\n", Box(client, "textLog").Text);
                });

                // A dropped file: its first 1024 bytes.
                string file = Path.Combine(UI.Folder, "drop.bin");
                // Byte i holds i mod 256, so index 255 holds 255. The file is 1500 bytes, but only
                // 1024 of them are expected to reach the server.
                byte[] bytes = new byte[1500];
                for (int i = 0; i < bytes.Length; i++)
                {
                    bytes[i] = (byte)i;
                }
                File.WriteAllBytes(file, bytes);
                // Called by name with a file-drop data object, as if the user had dropped the file
                // on the window.
                UI.Run(() => UI.Call(client, "OnDragDrop", client, new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { file }), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy)));
                UI.WaitFor(() => ServerCharas(server)[1].Value.Count == 1024, "the dropped file to reach the server");
                Assert.Equal(255, ServerCharas(server)[1].Value[255]);

                // Send on the server notifies the client.
                Select(server, 0);
                Send(server, "63");
                UI.WaitFor(() => List(client, "listCharacteristics").Items[0].SubItems[3].Text == "63 ", "the notification");

                UI.Run(() => UI.Click(client, "ClientDisconnectButton"));
                // After the client disconnects, the server's subscriber count for Level falls back
                // to 0.
                UI.WaitFor(() => ServerCharas(server)[0].Clients == 0, "the subscription to end");
                UI.Run(() =>
                {
                    // After disconnecting, the client keeps no characteristic rows, no active
                    // characteristic and no scanned devices.
                    Assert.Empty(List(client, "listCharacteristics").Items);
                    Assert.Null(UI.Get<BLECharacteristic>(client, "ActiveChara"));
                    Assert.Empty(List(client, "listDevice").Items);
                    // Stopping advertising empties the server's list within this same UI.Run.
                    UI.Click(server, "AdvertiseStopButton");
                    Assert.Empty(List(server, "listCharacteristics").Items);
                });
                UI.WaitFor(() => Status(server) == "", "the server to stop");

                // The application log, enabled in the settings.
                string text = "";
                // Opened with FileShare.ReadWrite so the read works even while the program still
                // has its log open for writing.
                foreach (string path in Directory.GetFiles(Logs, "GATTTERM_*.log"))
                {
                    using (StreamReader r = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                    {
                        text += r.ReadToEnd();
                    }
                }
                Assert.Contains("Start Advertising", text);
                Assert.Contains("[Write] ", text);
                // The notify entry names the characteristic and shows its data as "Level: 63".
                Assert.Contains("[Notify] Level: 63", text);
            }
            finally
            {
                // Also runs when an assertion throws, so the next test's scan does not find this
                // server.
                Close(server, client);
            }
        }

        [Fact]
        public void ConnectingToADeviceThatStoppedShowsAnErrorInTheStatusBar()
        {
            DefineDevice(false);
            GATTTerm server = StartServer();
            GATTTerm client = UI.Open();
            try
            {
                Scan(client);
                UI.Run(() =>
                {
                    // Advertising stops after the scan has listed the device, so the device the
                    // client selects no longer answers the connect.
                    UI.Click(server, "AdvertiseStopButton");
                    List(client, "listDevice").Items[0].Selected = true;
                    UI.Click(client, "ClientConnectButton");
                });
                UI.WaitFor(() => Status(client).StartsWith("[ERROR]"), "the error in the status bar");
                // A failed connect must leave no characteristic rows.
                UI.Run(() => Assert.Empty(List(client, "listCharacteristics").Items));
            }
            finally
            {
                Close(server, client);
            }
        }

        [Fact]
        public void DisconnectRightAfterConnectLeavesNoConnection()
        {
            DefineDevice(false);
            GATTTerm server = StartServer();
            GATTTerm client = UI.Open();
            try
            {
                Scan(client);
                UI.Run(() =>
                {
                    List(client, "listDevice").Items[0].Selected = true;
                    UI.Click(client, "ClientConnectButton");
                    // Disconnect is clicked in the same UI.Run as Connect, before the connection
                    // can complete.
                    UI.Click(client, "ClientDisconnectButton");
                });
                // The pause gives a connect that completes late time to land. The wait then needs
                // both an empty status and no subscriber, so a connection made after the
                // disconnect fails the test.
                Thread.Sleep(1500);
                UI.WaitFor(() => Status(client) == "" && ServerCharas(server)[0].Clients == 0, "the connection to close");
            }
            finally
            {
                Close(server, client);
            }
        }

        [Fact]
        public void SearchConditionIsSavedAndLeavesOutWhatDoesNotMatch()
        {
            DefineDevice(false);
            GATTTerm server = StartServer();
            GATTTerm client = UI.Open();
            try
            {
                // A name that no device has: the scan lists nothing.
                UI.OnDialog<SearchConditionDialog>(d =>
                {
                    UI.Get<TextBox>(d, "editDeviceName").Text = "no such device";
                    UI.Click(d, "okButton");
                });
                UI.Run(() => UI.Click(client, "CentralCondButton"));
                // The condition is written to GATTTerm.ini as soon as the dialog closes, as a
                // device_name element.
                Assert.Contains("<device_name>no such device</device_name>", File.ReadAllText(Path.Combine(UI.Folder, "GATTTerm.ini")));
                UI.Run(() => UI.Click(client, "CentralScanButton"));
                // When nothing should appear there is nothing to wait for, so the fixed pause
                // gives the scan time to list a device that wrongly matches.
                Thread.Sleep(1500);
                UI.Run(() =>
                {
                    Assert.Empty(List(client, "listDevice").Items);
                    UI.Click(client, "CentralStopButton");
                });

                // Any name, but another service: nothing; then the advertised service: found.
                foreach (Guid service in new[] { Guid.NewGuid(), Battery })
                {
                    string shown = null;
                    UI.OnDialog<SearchConditionDialog>(d =>
                    {
                        // Records the name the dialog opens with. On the first pass that is the
                        // saved "no such device"; on the second pass it is the empty name the
                        // first pass saved.
                        shown = UI.Get<TextBox>(d, "editDeviceName").Text;
                        UI.Get<TextBox>(d, "editDeviceName").Text = "";
                        ListBox services = UI.Get<ListBox>(d, "listService");
                        // Deleting row 0 until the list is empty clears the previous pass's
                        // service, so only one service stays in the condition.
                        while (services.Items.Count > 0)
                        {
                            services.SelectedIndex = 0;
                            UI.Click(d, "deleteButton");
                        }
                        UI.Get<TextBox>(d, "editServiceUuid").Text = service.ToString();
                        UI.Click(d, "addButton");
                        UI.Click(d, "okButton");
                    });
                    UI.Run(() => UI.Click(client, "CentralCondButton"));
                    Assert.Equal(service == Battery ? "" : "no such device", shown);
                    // A new AppSettingFile reads the file again, which proves the service list was
                    // saved to disk and not only held in memory.
                    AppSettingFile saved = new AppSettingFile();
                    Assert.True(saved.LoadFile());
                    Assert.Equal(new[] { service }, saved.SearchCondService);
                    UI.Run(() => UI.Click(client, "CentralScanButton"));
                    Thread.Sleep(1500);
                    UI.Run(() =>
                    {
                        // The random service lists no device, and Battery lists exactly one.
                        Assert.Equal(service == Battery ? 1 : 0, List(client, "listDevice").Items.Count);
                        UI.Click(client, "CentralStopButton");
                    });
                }
            }
            finally
            {
                Close(server, client);
            }
        }
    }
}
