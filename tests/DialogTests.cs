/*
 * Drives the setting, language, licence, help and about dialogs from the main window's menus and
 * checks what each one leaves behind: the settings file on disk, the texts of a reopened window, a
 * recorded browser call or a label's text. Each test starts with UI.NewUser and, where it matters,
 * writes a known state through AppConfig.SaveFile before the window is opened. The actions on a
 * dialog are passed to UI.OnDialog as a lambda before the menu click or window opening that the
 * dialog follows, and the values the lambda captures are asserted afterwards. Every window from
 * UI.Open is closed, in a finally block or before the next one is opened.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace GATTTerm.Tests
{
    /// <summary>
    /// The dialogs that the main window's menus open, as a user fills them in.
    /// </summary>
    public class DialogTests
    {
        /// <summary>
        /// Settings file the application writes: the cancel check compares its whole text, and the
        /// language test looks for the language element in it.
        /// </summary>
        static readonly string Ini = Path.Combine(UI.Folder, "GATTTerm.ini");

        /// <summary>
        /// Finds the ToolStripMenuItem by its control name and calls PerformClick inside UI.Run;
        /// every menu step of the tests goes through here.
        /// </summary>
        static void Menu(GATTTerm w, string item)
        {
            UI.Run(() => UI.Get<ToolStripMenuItem>(w, item).PerformClick());
        }

        /// <summary>
        /// Sets Text in a single assignment rather than typing key by key.
        /// </summary>
        static void Type(Form d, string box, string text)
        {
            UI.Get<TextBox>(d, box).Text = text;
        }

        [Fact]
        public void DeviceSettingIsSavedAndReadBackAndRefusesABadUuid()
        {
            UI.NewUser();
            // Emptying the saved device list first lets Assert.Single on cfg.DeviceList at the end
            // see only the device built in this test.
            GATTTerm.AppConfig.DeviceList.Clear();
            GATTTerm.AppConfig.SaveFile();
            string logs = Path.Combine(UI.Folder, "setting-logs");
            Guid battery = new Guid("0000180f-0000-1000-8000-00805f9b34fb");
            Guid uart = new Guid("6e400001-b5a3-f393-e0a9-e50e24dcca9e");
            // Gets entries through UI.OnMessage, which is called once, just before the 180F add;
            // Assert.Single after the menu click expects exactly one entry in all.
            List<string> messages = new List<string>();
            GATTTerm w = UI.Open();
            try
            {
                UI.OnDialog<SettingDialog>(d =>
                {
                    Type(d, "editDeviceName", "Thermo");
                    Type(d, "editAdvName", "Adv");
                    UI.Click(d, "deviceAddButton");
                    Type(d, "editServiceName", "Battery");
                    // Short 16-bit form instead of a full UUID, the bad UUID of the test name; the
                    // next add with the full form of the same number is the one kept, as
                    // ServiceList[0].Uuid must equal battery.
                    Type(d, "editServiceUUID", "180F");
                    UI.OnMessage(messages);
                    UI.Click(d, "serviceAddButton");
                    Type(d, "editServiceUUID", battery.ToString());
                    UI.Click(d, "serviceAddButton");
                    Type(d, "editCharaName", "Level");
                    Type(d, "editCharaUUID", "00002a19-0000-1000-8000-00805f9b34fb");
                    UI.Get<CheckBox>(d, "checkCharaRead").Checked = true;
                    UI.Get<CheckBox>(d, "checkCharaNotify").Checked = true;
                    // Read back as the single byte 0x64, so the value box is taken as hex: read as
                    // decimal 64 it would have been 0x40.
                    Type(d, "editCharaValue", "64");
                    UI.Click(d, "charaAddButton");
                    Type(d, "editServiceName", "UART");
                    Type(d, "editServiceUUID", uart.ToString());
                    UI.Click(d, "serviceAddButton");
                    Type(d, "editCharaName", "RX");
                    Type(d, "editCharaUUID", "6e400002-b5a3-f393-e0a9-e50e24dcca9e");
                    // Read and Notify were left checked for Level, so they are cleared here; the
                    // final check !rx.IsRead && !rx.IsNotify depends on it.
                    UI.Get<CheckBox>(d, "checkCharaRead").Checked = false;
                    UI.Get<CheckBox>(d, "checkCharaNotify").Checked = false;
                    UI.Get<CheckBox>(d, "checkCharaWrite").Checked = true;
                    // Spaced hex; this value is replaced below by 0a0b, so only the change step
                    // shows in the saved result.
                    Type(d, "editCharaValue", "01 02");
                    UI.Click(d, "charaAddButton");
                    // Spare is added and then deleted; Assert.Single on the UART list at the end
                    // proves the delete removed it and kept RX.
                    Type(d, "editCharaName", "Spare");
                    Type(d, "editCharaUUID", Guid.NewGuid().ToString());
                    UI.Click(d, "charaAddButton");
                    UI.Click(d, "charaDeleteButton");
                    // Items[0] must be RX here: the end checks find RX with 0x0A 0x0B and Level
                    // still 0x64, so the list holds only the UART service's characteristics at
                    // this point.
                    UI.Get<ListView>(d, "listCharacteristics").Items[0].Selected = true;
                    Type(d, "editCharaValue", "0a0b");
                    UI.Click(d, "charaChangeButton");
                    UI.Get<CheckBox>(d, "checkLogEnabled").Checked = true;
                    Type(d, "editLogFolder", logs);
                    UI.Click(d, "okButton");
                });
                Menu(w, "menuDeviceSetting");
                Assert.Single(messages);

                // Cancel leaves the file as it was.
                string saved = File.ReadAllText(Ini);
                UI.OnDialog<SettingDialog>(d =>
                {
                    // Deleting the device is the one change that would show in the file, so an
                    // unchanged file means Cancel dropped it.
                    UI.Click(d, "deviceDeleteButton");
                    UI.Click(d, "cancelButton");
                });
                Menu(w, "menuDeviceSetting");
                Assert.Equal(saved, File.ReadAllText(Ini));
            }
            finally
            {
                UI.Close(w);
            }

            // A fresh AppSettingFile reads the file from disk, so the checks below see what was
            // saved rather than GATTTerm.AppConfig in memory.
            AppSettingFile cfg = new AppSettingFile();
            Assert.True(cfg.LoadFile());
            BLEDevice dev = Assert.Single(cfg.DeviceList);
            Assert.Equal("Thermo", dev.DeviceName);
            Assert.Equal("Adv", dev.AdvertiseName);
            Assert.Equal(2, dev.ServiceList.Count);
            Assert.Equal(battery, dev.ServiceList[0].Uuid);
            BLECharacteristic level = Assert.Single(dev.ServiceList[0].CharaList);
            Assert.True(level.IsRead && level.IsNotify && !level.IsWrite);
            Assert.Equal(new byte[] { 0x64 }, level.Value.ToArray());
            Assert.Equal(uart, dev.ServiceList[1].Uuid);
            BLECharacteristic rx = Assert.Single(dev.ServiceList[1].CharaList);
            Assert.True(!rx.IsRead && rx.IsWrite && !rx.IsNotify);
            Assert.Equal(new byte[] { 0x0A, 0x0B }, rx.Value.ToArray());
            Assert.True(cfg.GetLogEnabled());
            // The folder comes back with "/" appended: a folder ending in setting-logs is returned
            // ending in setting-logs/.
            Assert.Equal(logs + "/", cfg.GetLogSaveFolder());
        }

        [Fact]
        public void LanguageChosenInTheDialogAppliesAtTheNextStart()
        {
            UI.NewUser();
            // An empty language is saved first so the file does not already name ja-JP before the
            // first pass checks it.
            GATTTerm.AppConfig.SetLanguage("");
            GATTTerm.AppConfig.SaveFile();
            // Japanese first and English second, so the second pass checks switching back from
            // Japanese as well.
            foreach (string lang in new[] { "ja-JP", "en-US" })
            {
                GATTTerm w = UI.Open();
                UI.OnDialog<LanguageDialog>(d =>
                {
                    UI.Get<RadioButton>(d, lang == "ja-JP" ? "radioJapanese" : "radioEnglish").Checked = true;
                    UI.Click(d, "okButton");
                });
                Menu(w, "menuLanguage");
                UI.Close(w);
                // The file is checked after Close and the texts only in a newly opened window,
                // because the choice is meant to apply at the next start.
                Assert.Contains("<language>" + lang + "</language>", File.ReadAllText(Ini));

                w = UI.Open();
                UI.Run(() =>
                {
                    bool ja = lang == "ja-JP";
                    // Four controls from different places (combo item, list column, menu text and
                    // button text) are compared, so a language applied to only part of the window
                    // fails.
                    Assert.Equal(ja ? "クライアント" : "Client", UI.Get<ComboBox>(w, "selBLEMode").Items[0]);
                    Assert.Equal(ja ? "デバイス名" : "Device name", UI.Get<ListView>(w, "listDevice").Columns[0].Text);
                    Assert.Equal(ja ? "終了" : "Exit", UI.Get<ToolStripMenuItem>(w, "menuAppExit").Text);
                    Assert.Equal(ja ? "スキャン" : "Scan", UI.Get<Button>(w, "CentralScanButton").Text);
                });
                UI.Close(w);
            }
        }

        [Fact]
        public void WrongOrEmptyLicenceKeyIsRefusedAndTheTrialGoesOn()
        {
            UI.NewUser();
            List<string> messages = new List<string>();
            DialogResult result = DialogResult.None;
            // Both handlers are passed to UI.OnDialog before UI.Open, unlike the other tests,
            // where the dialog follows a menu click on an already open window.
            UI.OnDialog<ExpirationDialog>(e => UI.Click(e, "licenseButton"));
            UI.OnDialog<UserRegistDialog>(d =>
            {
                Type(d, "editUserName", "User");
                // An empty key and a 16-letter key, both expected to be refused; each OK press
                // must add one entry to messages, giving a Count of 2.
                foreach (string key in new[] { "", "ABCDEFGHIJKLMNOP" })
                {
                    Type(d, "editLicenceKey", key);
                    UI.OnMessage(messages);
                    UI.Click(d, "okButton");
                }
                // Cancel after the two refusals: Result must be Cancel, no licence may be recorded
                // and the trial must still be running.
                UI.Click(d, "cancelButton");
                result = ((UserRegistDialog)d).Result;
            });
            GATTTerm w = UI.Open();
            try
            {
                Assert.Equal(2, messages.Count);
                Assert.Equal(DialogResult.Cancel, result);
                Assert.False(GATTTerm.AppConfig.IsLicence());
                Assert.True(GATTTerm.AppConfig.IsTrial());
                // The registration menu must stay enabled, since no licence was accepted.
                UI.Run(() => Assert.True(UI.Get<ToolStripMenuItem>(w, "menuUserRegist").Enabled));
            }
            finally
            {
                UI.Close(w);
            }
        }

        [Fact]
        public void HelpOpensTheEnglishHelpPageAndTheWindowStaysOpen()
        {
            UI.NewUser();
            GATTTerm.AppConfig.SetLanguage("en-US");
            GATTTerm.AppConfig.SaveFile();
            string opened = Path.Combine(UI.Folder, "browser-url");
            string browser = Path.Combine(UI.Folder, "browser.sh");
            // Deleting the record first keeps a file from an earlier run from satisfying WaitFor
            // before the menu click.
            File.Delete(opened);
            // The script writes its first argument to the record file with >, so only the last
            // address opened is kept.
            File.WriteAllText(browser, "echo \"$1\" > " + opened + "\n");
            // BROWSER points at the script; the test relies on the application's help call running
            // it, as the assertion waits for the script's record.
            Environment.SetEnvironmentVariable("BROWSER", "sh " + browser);
            GATTTerm w = UI.Open();
            try
            {
                Menu(w, "menuHelpFile");
                // Waits for non-empty content, not just the file, because the shell creates the
                // file with > before echo has written into it.
                UI.WaitFor(() => File.Exists(opened) && File.ReadAllText(opened).Length > 0, "the browser to get the help page");
                // Compared after Trim, as echo ends the recorded address with a newline.
                Assert.Equal("https://vendor.example/en/GATTTerm/help/", File.ReadAllText(opened).Trim());
                // Opening help must leave the main window visible and not disposed.
                UI.Run(() => Assert.True(w.Visible && !w.IsDisposed));
            }
            finally
            {
                UI.Close(w);
            }
        }

        [Fact]
        public void AboutShowsTheVersion()
        {
            UI.NewUser();
            // Captured inside the dialog lambda and asserted only after Close, outside it.
            string version = null;
            GATTTerm w = UI.Open();
            UI.OnDialog<AboutDialog>(d =>
            {
                version = UI.Get<Label>(d, "VersionLabel").Text;
                UI.Click(d, "okButton");
            });
            Menu(w, "menuAboutApp");
            UI.Close(w);
            Assert.Equal("Version 1.0.0.0", version);
        }
    }
}
