/*
 * Calls the static helpers on GATTTerm and the settings and characteristic classes directly,
 * without opening a window. Each test that reads or writes settings first calls UI.NewUser, so a
 * settings file left by an earlier test cannot affect it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Xunit;

namespace GATTTerm.Tests
{
    /// <summary>
    /// The rules behind the windows: parsing of typed hex, the settings file, the trial period,
    /// the log folder, the characteristic log and partial reads.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void TypedHexIgnoresSeparatorsAndCompletesAHalfByte()
        {
            // buf starts with 0xFF to show that StringToByte clears the list before filling it.
            List<byte> buf = new List<byte> { 0xFF };
            // The separator ends a half byte, so each lone digit becomes a byte of its own: A
            // gives 0x0A and B gives 0x0B.
            GATTTerm.StringToByte("A B", buf);
            Assert.Equal(new byte[] { 0x0A, 0x0B }, buf.ToArray());
            // Commas, spaces and the trailing x are skipped. "0102" is read two digits at a time
            // as 01 and 02.
            GATTTerm.StringToByte("ab,CD 0102x", buf);
            Assert.Equal(new byte[] { 0xAB, 0xCD, 0x01, 0x02 }, buf.ToArray());
            GATTTerm.StringToByte("", buf);
            Assert.Empty(buf);
            Assert.Equal("01 AB ", GATTTerm.ByteToHex(new byte[] { 0x01, 0xAB }));
            // ByteToText shows the zero byte as a space.
            Assert.Equal("A B", GATTTerm.ByteToText(new byte[] { 0x41, 0x00, 0x42 }));
        }

        [Fact]
        public void SettingsFileDropsServicesAndCharacteristicsWithoutNameOrValidUuid()
        {
            UI.NewUser();
            // Only Dev, S1 and C1 should survive loading. The second characteristic has an empty
            // name, C3's UUID "2a1b" is not a full Guid, S2's UUID is not valid, and the second
            // device has an empty title.
            File.WriteAllText(Path.Combine(UI.Folder, "GATTTerm.ini"),
                "<gatt_term_config><device_list>" +
                "<device><title>Dev</title><adv_name>Adv</adv_name>" +
                "<service><name>S1</name><UUID>0000180f-0000-1000-8000-00805f9b34fb</UUID>" +
                "<characteristic><name>C1</name><UUID>00002a19-0000-1000-8000-00805f9b34fb</UUID><is_read>True</is_read><value>0A 0B</value></characteristic>" +
                "<characteristic><name></name><UUID>00002a1a-0000-1000-8000-00805f9b34fb</UUID></characteristic>" +
                "<characteristic><name>C3</name><UUID>2a1b</UUID></characteristic>" +
                "</service>" +
                "<service><name>S2</name><UUID>not-a-uuid</UUID></service>" +
                "</device><device><title></title></device></device_list></gatt_term_config>");
            AppSettingFile cfg = new AppSettingFile();
            Assert.True(cfg.LoadFile());
            BLEDevice dev = Assert.Single(cfg.DeviceList);
            Assert.Equal("Adv", dev.AdvertiseName);
            BLEService svc = Assert.Single(dev.ServiceList);
            BLECharacteristic c = Assert.Single(svc.CharaList);
            Assert.True(c.IsRead);
            // A missing is_write reads as false, and the value text "0A 0B" is parsed as hex.
            Assert.False(c.IsWrite);
            Assert.Equal(new byte[] { 0x0A, 0x0B }, c.Value.ToArray());
        }

        [Fact]
        public void TrialLastsFourteenDaysFromItsStart()
        {
            UI.NewUser();
            AppSettingFile cfg = new AppSettingFile();
            Assert.False(cfg.IsTrial());
            cfg.SetTrial();
            Assert.True(cfg.IsTrial());
            FieldInfo trialDate = typeof(AppSettingFile).GetField("trialDate", BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (int days in new[] { 14, 15 })
            {
                DateTime d = DateTime.Now.AddDays(-days);
                // The private trialDate holds a day as year × 10000 + month × 100 + day.
                trialDate.SetValue(cfg, (uint)(d.Year * 10000 + d.Month * 100 + d.Day));
                // A start 14 days back is still inside the trial; a start 15 days back is not.
                Assert.Equal(days == 14, cfg.IsTrial());
            }
            // Being in the trial does not count as having a licence.
            Assert.False(cfg.IsLicence());
        }

        [Fact]
        public void LogFolderGetsItsSeparator()
        {
            UI.NewUser();
            AppSettingFile cfg = new AppSettingFile();
            cfg.SetLogSaveFolder("/tmp/log");
            Assert.Equal("/tmp/log/", cfg.GetLogSaveFolder());
            cfg.SetLogSaveFolder("/tmp/log/");
            Assert.Equal("/tmp/log/", cfg.GetLogSaveFolder());
            // An empty folder stays empty instead of becoming a lone separator.
            cfg.SetLogSaveFolder("");
            Assert.Equal("", cfg.GetLogSaveFolder());
        }

        [Fact]
        public void CharacteristicLogKeepsTheNewestAndShowsHexOrText()
        {
            BLELog log = new BLELog();
            // The log keeps two entries, so the third PutLog pushes out 0x41. Index 0 is then the
            // older entry, 42, and index 1 is the newest, CD.
            log.Create(2);
            DateTime t = new DateTime(2026, 1, 1, 10, 5, 7, 42);
            log.PutLog(t, new byte[] { 0x41 });
            log.PutLog(t, new byte[] { 0x42 });
            log.PutLog(t, new byte[] { 0x43, 0x44 });
            // The timestamp shows only minutes, seconds and milliseconds: 10:05:07.042 becomes
            // "05:07.042". A second argument of 0 gives hex and 1 gives text.
            Assert.Equal("[05:07.042]: 42 \r\n", log.GetLogString(0, 0));
            Assert.Equal("[05:07.042]: CD\r\n", log.GetLogString(1, 1));
            // An index past the kept entries gives null.
            Assert.Null(log.GetLogString(2, 0));
        }

        [Fact]
        public void WriteAndReadOfAValueHonourOffsetAndLength()
        {
            BLECharacteristic c = new BLECharacteristic();
            c.SetValue(0, new byte[] { 1, 2, 3, 9, 9, 9 });
            // A write at offset 3 cuts the value to offset plus length, 3 + 2 = 5 bytes, so the
            // remaining 9s are dropped.
            c.SetValue(3, new byte[] { 4, 5 });
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, c.Value.ToArray());
            Assert.Equal(new byte[] { 2, 3 }, c.GetValue(1, 2));
            // A length past the end is cut back to what is left: (3, 512) gives 2 bytes. An offset
            // at the end gives an empty array.
            Assert.Equal(new byte[] { 4, 5 }, c.GetValue(3, 512));
            Assert.Empty(c.GetValue(6, 1));
        }

        [Fact]
        public void CharacteristicNamesComeFromTheUsersDevicesBeforeTheStandardTable()
        {
            UI.NewUser();
            // Init loads the standard table, and the device list is cleared, so the first lookup
            // falls back to the standard name.
            GATTTerm.BLEDefine.Init();
            GATTTerm.AppConfig.DeviceList.Clear();
            Guid level = new Guid("00002a19-0000-1000-8000-00805f9b34fb");
            Assert.Equal("Battery Level", GATTTerm.GetCharacteristic(level).Name);
            BLEDevice dev = new BLEDevice { DeviceName = "D" };
            BLEService svc = new BLEService { Name = "S", Uuid = Guid.NewGuid() };
            svc.CharaList.Add(new BLECharacteristic { Name = "My level", Uuid = level });
            dev.ServiceList.Add(svc);
            GATTTerm.AppConfig.DeviceList.Add(dev);
            // A user's device that has a characteristic with the same UUID takes priority over the
            // standard table.
            Assert.Equal("My level", GATTTerm.GetCharacteristic(level).Name);
            Assert.Null(GATTTerm.GetCharacteristic(Guid.NewGuid()));
        }
    }
}
