/*
 * Holds the application's settings and persists them as an XML document named GATTTerm.ini: common
 * options (language, log switch and folder), a device search filter, and a tree of devices,
 * services and characteristics. The constructor restores that file from the per-user application
 * data folder when it is missing, then LoadFile and SaveFile walk the same element names in
 * opposite directions. License state is kept here too: it is read first from a per-user registry
 * key and otherwise from XOR-masked integers in the XML, and IsLicence compares four key words
 * against fixed values. Callers load, change values through the accessors and public lists, then
 * save.
 */
using System;
using System.IO;
using System.Linq;
using System.Management;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;

namespace GATTTerm
{
    public class AppSettingFile
    {
        /// <summary>
        /// A relative path, so every load, save and existence check resolves it against the current
        /// working directory.
        /// </summary>
        string settingFileName = "GATTTerm.ini";

        string appLanguage;           // アプリケーション言語
        bool logEnabled;              // LOGの使用
        string logSaveFolder;         // LOGの保存先
        /// <summary>
        /// Per-user key under HKEY_CURRENT_USER that SaveLicenceToRegistory writes and
        /// LoadLicenceFromRegistory reads.
        /// </summary>
        string RegKey = @"Software\cylebex\GATTTerm\1.0\Env";

        /////////////////////////////////////////////////////////////////////
        ///  デバイス検索条件(検索デバイス名)
        /////////////////////////////////////////////////////////////////////
        public string SearchCondName = "";
        /////////////////////////////////////////////////////////////////////
        ///  デバイス検索条件(検索サービス)
        /////////////////////////////////////////////////////////////////////
        public System.Collections.Generic.List<Guid> SearchCondService = new System.Collections.Generic.List<Guid>();

        /////////////////////////////////////////////////////////////////////
        ///  デバイスリスト
        /////////////////////////////////////////////////////////////////////
        public System.Collections.Generic.List<BLEDevice> DeviceList = new System.Collections.Generic.List<BLEDevice>();

        /// <summary>
        /// Set by LoadLicence and SaveLicenceToRegistory; SaveLicence writes the XML key entries
        /// only when this is not 1.
        /// </summary>
        public int RegstMode;       // 登録モード 0:トライアル 1:自身 2:他者
        /// <summary>
        /// Held as a decimal yyyymmdd number, built by SetTrial and split apart again by IsTrial.
        /// </summary>
        uint trialDate;             // トライアル開始日
        /// <summary>
        /// Set by SetTrial and LoadLicence and written back by SaveLicence; IsLicence does not
        /// compare them.
        /// </summary>
        uint dummy1;
        uint dummy2;
        /// <summary>
        /// Filled only from the registry value V and written back to it unchanged.
        /// </summary>
        uint regVersion;           // レジストリ保存時バージョン
        /// <summary>
        /// licelceKey1 to licelceKey4 are the four words IsLicence compares.
        /// </summary>
        uint licelceKey1;       // ライセンスキー#1
        uint licelceKey2;       // ライセンスキー#2
        uint licelceKey3;       // ライセンスキー#3
        uint licelceKey4;       // ライセンスキー#4
        string userName;            // ユーザー名

        /////////////////////////////////////////////////////////////////////
        ///  コンストラクタ
        /////////////////////////////////////////////////////////////////////
        public AppSettingFile()
        {
            //アプリケーション初期化
            InitCommon();
        }

        /////////////////////////////////////////////////////////////////////
        //  XMLファイルの読込み
        /////////////////////////////////////////////////////////////////////
        public bool LoadFile()
        {
            // Any exception, including a missing file or malformed XML, makes LoadFile return
            // false; sections loaded before the failure keep their new values.
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(settingFileName);
                XmlNode root;
                root = doc.SelectSingleNode("gatt_term_config");
                // LoadCommon also settles the license state, which may read the registry before
                // the XML values are tried.
                LoadCommon(root);
                LoadSearchCondition(root);
                LoadDeviceList(root);
                return (true);
            }
            catch (System.Exception ex)
            {
            }
            return (false);
        }

        //////////////////////////////////////////////////////////////////////////////
        //  XMLファイル保存
        //////////////////////////////////////////////////////////////////////////////
        public bool SaveFile()
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // A fresh document is built on each save, so any element that the Save methods do
                // not write is dropped from the file.
                XmlElement root = doc.CreateElement("gatt_term_config");
                doc.AppendChild(root);
                SaveCommon(doc, root);
                //検索条件
                SaveSearchCondition(doc, root);
                //デバイスリスト
                SaveDeviceList(doc, root);
                // XML書き出し
                doc.Save(settingFileName);
                // フォルダにコピー
                if ((IsLicence() == false))
                {
                    // When the current key fails IsLicence, the saved file is also copied to the
                    // per-user data folder, the place InitCommon restores it from when the working
                    // copy is missing.
                    string path = Application.LocalUserAppDataPath + "\\" + settingFileName;
                    System.IO.File.Copy(settingFileName, path, true);
                }
                return (true);
            }
            catch (System.Exception ex)
            {
            }
            return (false);
        }

        //////////////////////////////////////////////////////////////////////////////
        //  XML読込み (検索条件)
        //////////////////////////////////////////////////////////////////////////////
        private void LoadSearchCondition(XmlNode root)
        {
            // Cleared first so that a file without search_condition leaves an empty filter rather
            // than stale values.
            SearchCondName = "";
            SearchCondService.Clear();
            XmlNode node = root.SelectSingleNode("search_condition");
            if (node == null)
            {
                return;
            }
            SearchCondName = XmlHelper.LoadText(node, "device_name", "");

            //サービスUUID
            foreach (XmlNode child in root.SelectNodes("search_condition/service"))
            {
                // Services are selected from root by path, so service children of every
                // search_condition element are read, not only those of the first one.
                string s = XmlHelper.LoadText(child, "UUID", "");
                {
                    Guid uuid;
                    // Entries whose UUID text does not parse are skipped without notice;
                    // duplicates are kept.
                    if (Guid.TryParse(s, out uuid))
                    {
                        SearchCondService.Add(uuid);
                    }
                }
            }
        }

        //////////////////////////////////////////////////////////////////////////////
        //  XML保存 (検索条件)
        //////////////////////////////////////////////////////////////////////////////
        private void SaveSearchCondition(XmlDocument doc, XmlNode root)
        {
            XmlElement elm = doc.CreateElement("search_condition");
            root.AppendChild(elm);

            XmlHelper.SaveText(doc, elm, "device_name", SearchCondName);
            for (int j = 0; (j < SearchCondService.Count); j++)
            {
                XmlElement arr = doc.CreateElement("service");
                elm.AppendChild(arr);
                // Guid.ToString writes the hyphenated form, which Guid.TryParse in
                // LoadSearchCondition accepts.
                XmlHelper.SaveText(doc, arr, "UUID", SearchCondService[j].ToString());
            }
        }

        //////////////////////////////////////////////////////////////////////////////
        //  XML読込み (デバイスリスト)
        //////////////////////////////////////////////////////////////////////////////
        private void LoadDeviceList(XmlNode root)
        {
            // Cleared before reading so a missing device_list yields an empty list.
            DeviceList.Clear();

            XmlNode node = root.SelectSingleNode("device_list");
            if (node == null)
            {
                return;
            }

            foreach (XmlNode child in node.SelectNodes("device"))
            {
                string title = XmlHelper.LoadText(child, "title", "");
                // A device without a title is dropped together with all its services.
                if (string.IsNullOrEmpty(title) == false)
                {
                    BLEDevice d = new BLEDevice();
                    d.DeviceName = title;
                    d.AdvertiseName = XmlHelper.LoadText(child, "adv_name", "");

                    // サービス
                    foreach (XmlNode grandchild in child.SelectNodes("service"))
                    {
                        string servicename = XmlHelper.LoadText(grandchild, "name", "");
                        string serviceuuid = XmlHelper.LoadText(grandchild, "UUID", "");
                        // A service needs both a name and a parseable UUID; otherwise it and all
                        // its characteristics are skipped.
                        if ((string.IsNullOrEmpty(servicename) == false) && (string.IsNullOrEmpty(serviceuuid) == false))
                        {
                            Guid uuid;
                            if (Guid.TryParse(serviceuuid, out uuid))
                            {
                                BLEService svc = new BLEService();
                                svc.Name = servicename;
                                svc.Uuid = uuid;

                                //キャラクタリスティック
                                foreach (XmlNode ne in grandchild.SelectNodes("characteristic"))
                                {
                                    string charaname = XmlHelper.LoadText(ne, "name", "");
                                    string charauuid = XmlHelper.LoadText(ne, "UUID", "");
                                    if ((string.IsNullOrEmpty(charaname) == false) && (string.IsNullOrEmpty(charauuid) == false))
                                    {
                                        // Reuses the uuid variable from the service; svc.Uuid
                                        // already holds its own copy of the struct, so overwriting
                                        // the variable here leaves the service unchanged.
                                        if (Guid.TryParse(charauuid, out  uuid))
                                        {
                                            BLECharacteristic c = new BLECharacteristic();
                                            c.Name = charaname;
                                            c.Uuid = uuid;
                                            c.IsRead = XmlHelper.LoadBool(ne, "is_read", false);
                                            c.IsWrite = XmlHelper.LoadBool(ne, "is_write", false);
                                            c.IsNotify = XmlHelper.LoadBool(ne, "is_notify", false);
                                            c.Desc = XmlHelper.LoadText(ne, "description", "");
                                            // StringToByte is handed c.Value to fill from the
                                            // saved text; SaveDeviceList writes that same list
                                            // back through ByteToHex.
                                            GATTTerm.StringToByte(XmlHelper.LoadText(ne, "value", ""), c.Value);
                                            svc.CharaList.Add(c);
                                        }
                                    }
                                }
                                // The service is added even when none of its characteristics
                                // passed the checks.
                                d.ServiceList.Add(svc);
                            }
                        }
                    }
                    DeviceList.Add(d);
                }
            }

        }

        //////////////////////////////////////////////////////////////////////////////
        //  XML保存 (デバイスリスト)
        //////////////////////////////////////////////////////////////////////////////
        private void SaveDeviceList(XmlDocument doc, XmlNode root)
        {
            // Writes the element names LoadDeviceList reads, but an entry saved with an empty
            // title or name, or an empty UUID, would be skipped on the next load.
            XmlElement elmroot = doc.CreateElement("device_list");
            root.AppendChild(elmroot);

            // デバイス
            for (int i = 0; (i < DeviceList.Count); i++)
            {
                XmlElement elmdevice = doc.CreateElement("device");
                elmroot.AppendChild(elmdevice);
                XmlHelper.SaveText(doc, elmdevice, "title", DeviceList[i].DeviceName);
                XmlHelper.SaveText(doc, elmdevice, "adv_name", DeviceList[i].AdvertiseName);

                // サービス
                for (int j = 0; (j < DeviceList[i].ServiceList.Count); j++)
                {
                    XmlElement elmservice = doc.CreateElement("service");
                    elmdevice.AppendChild(elmservice);
                    XmlHelper.SaveText(doc, elmservice, "name", DeviceList[i].ServiceList[j].Name);
                    XmlHelper.SaveText(doc, elmservice, "UUID", DeviceList[i].ServiceList[j].Uuid.ToString());

                    // キャラクタリスティック
                    for (int k = 0; (k < DeviceList[i].ServiceList[j].CharaList.Count); k++)
                    {
                        XmlElement elmchara = doc.CreateElement("characteristic");
                        elmservice.AppendChild(elmchara);
                        XmlHelper.SaveText(doc, elmchara, "name", DeviceList[i].ServiceList[j].CharaList[k].Name);
                        XmlHelper.SaveText(doc, elmchara, "UUID", DeviceList[i].ServiceList[j].CharaList[k].Uuid.ToString());
                        XmlHelper.SaveBool(doc, elmchara, "is_read", DeviceList[i].ServiceList[j].CharaList[k].IsRead);
                        XmlHelper.SaveBool(doc, elmchara, "is_write", DeviceList[i].ServiceList[j].CharaList[k].IsWrite);
                        XmlHelper.SaveBool(doc, elmchara, "is_notify", DeviceList[i].ServiceList[j].CharaList[k].IsNotify);
                        XmlHelper.SaveText(doc, elmchara, "value", GATTTerm.ByteToHex(DeviceList[i].ServiceList[j].CharaList[k].Value.ToArray()));
                        XmlHelper.SaveText(doc, elmchara, "description", DeviceList[i].ServiceList[j].CharaList[k].Desc);
                    }
                }
            }
        }

        /////////////////////////////////////////////////////////////////////
        ///  アプリケーションの初期化
        /////////////////////////////////////////////////////////////////////
        private void InitCommon()
        {
            try
            {
                // If the working-directory file is missing, a copy left in the per-user data
                // folder by SaveFile is restored; Copy is called without overwrite, which fits
                // because the target was just found missing.
                if (File.Exists(settingFileName) == false)
                {
                    string path = Application.LocalUserAppDataPath + "\\" + settingFileName;
                    if (System.IO.File.Exists(path))
                    {
                        System.IO.File.Copy(path, settingFileName);
                    }
                }
            }
            catch (System.Exception ex)
            {
            }

            // Defaults that stay in effect until LoadFile succeeds.
            appLanguage = "";
            logEnabled = false;
            logSaveFolder = "";

            //ライセンス
            InitLicence();
        }

        /////////////////////////////////////////////////////////////////////
        ///  XMLファイルの読込み
        /////////////////////////////////////////////////////////////////////
        private void LoadCommon(XmlNode root)
        {
            //言語
            appLanguage = XmlHelper.LoadText(root, "language", "");

            // Both log settings fall back to off and an empty folder when their elements are
            // absent.
            logEnabled = XmlHelper.LoadBool(root, "log_enabled", false);
            logSaveFolder = XmlHelper.LoadText(root, "log_folder", "");

            //ライセンス読込
            LoadLicence(root);
        }

        //////////////////////////////////////////////////////////////////////////////
        //  XML保存
        //////////////////////////////////////////////////////////////////////////////
        private void SaveCommon(XmlDocument doc, XmlNode root)
        {
            XmlHelper.SaveText(doc, root, "language", appLanguage);

            // LOG
            XmlHelper.SaveBool(doc, root, "log_enabled", logEnabled);
            XmlHelper.SaveText(doc, root, "log_folder", logSaveFolder);

            // ライセンス保存
            SaveLicence(doc, root);
        }

        //////////////////////////////////////////////////////////////////////////////
        ///  システム言語設定
        //////////////////////////////////////////////////////////////////////////////
        public void SetLanguage(string lang)
        {
            appLanguage = lang;
        }

        //////////////////////////////////////////////////////////////////////////////
        //  システム言語設定取得
        //////////////////////////////////////////////////////////////////////////////
        public string GetLanguage()
        {
            return (appLanguage);
        }

        //////////////////////////////////////////////////////////////////////////////
        //  LOG使用設定
        //////////////////////////////////////////////////////////////////////////////
        public void SetLogEnabled(bool ena)
        {
            logEnabled = ena;
        }

        //////////////////////////////////////////////////////////////////////////////
        //  LOG使用取得
        //////////////////////////////////////////////////////////////////////////////
        public bool GetLogEnabled()
        {
            return (logEnabled);
        }

        //////////////////////////////////////////////////////////////////////////////
        //  LOG保存先設定
        //////////////////////////////////////////////////////////////////////////////
        public void SetLogSaveFolder(string name)
        {
            logSaveFolder = name;
        }

        //////////////////////////////////////////////////////////////////////////////
        //  LOG保存先取得
        //////////////////////////////////////////////////////////////////////////////
        public string GetLogSaveFolder()
        {
            // Ensures a trailing separator so a file name can be appended directly: C:\logs
            // becomes C:\logs\, C:\logs\ is unchanged, a/b becomes a/b/, and a bare logs becomes
            // logs\. A backslash anywhere decides the separator before a slash is considered.
            if (logSaveFolder.Length > 0)
            {
                int i = logSaveFolder.LastIndexOf('\\');
                if (i >= 0)
                {
                    // \が存在
                    if (i < (logSaveFolder.Length - 1))
                    {
                        return (logSaveFolder + '\\');
                    }
                    return (logSaveFolder);
                }
                i = logSaveFolder.LastIndexOf('/');
                if (i >= 0)
                {
                    // /が存在
                    if (i < (logSaveFolder.Length - 1))
                    {
                        return (logSaveFolder + '/');
                    }
                    return (logSaveFolder);
                }
                return (logSaveFolder + '\\');
            }
            // An empty folder setting is returned as is, without a separator.
            return (logSaveFolder);
        }

        //////////////////////////////////////////////////////////////////////////////
        //  *************** ライセンス機能 ***************
        //////////////////////////////////////////////////////////////////////////////
        //  ライセンス機能　初期化
        //////////////////////////////////////////////////////////////////////////////
        private void InitLicence()
        {
            // Puts every license field back to the trial state with zero keys; LoadLicence later
            // replaces these if a file is read.
            RegstMode = 0;      // トライアル版
            trialDate = 0;
            dummy1 = 0;
            dummy2 = 0;
            regVersion = 0;
            licelceKey1 = 0;
            licelceKey2 = 0;
            licelceKey3 = 0;
            licelceKey4 = 0;
            userName = "";
        }

        //////////////////////////////////////////////////////////////////////////////
        // CPU ID取得関数
        //////////////////////////////////////////////////////////////////////////////
        private UInt64 GetCpuID()
        {
            // Takes the first processor that reports a ProcessorId and parses it as hexadecimal;
            // if none reports one, WMI fails, or the ID has more than 16 hex digits, 0 is
            // returned.
            ManagementObjectSearcher cpus = null;
            UInt64 id = 0;
            try
            {
                cpus = new ManagementObjectSearcher("SELECT * FROM Win32_Processor");
                foreach (ManagementObject cpu in cpus.Get())
                {
                    if (cpu["ProcessorId"] != null)
                    {
                        id = UInt64.Parse(cpu["ProcessorId"].ToString(), System.Globalization.NumberStyles.HexNumber);
                        break;//1個目のみチェック
                    }
                }
            }
            catch (System.Exception ex)
            {
            }
            cpus.Dispose();
            return (id);
        }

        //////////////////////////////////////////////////////////////////////////////
        //  コンピュータから独自コード作成
        //////////////////////////////////////////////////////////////////////////////
        private UInt32[] GetIdentCode()
        {
            // Packs the machine name's ASCII bytes into four 32-bit words, repeating the name
            // until 16 bytes are used: for the name AB each word is 0x41424142. Non-ASCII
            // characters become '?'. An empty name throws on the first index, which is caught,
            // leaving all four words 0.
            UInt32[] lic = Enumerable.Repeat((UInt32)0, 4).ToArray();
            try
            {
                string cname;
                cname = System.Environment.MachineName;

                byte[] data = Encoding.ASCII.GetBytes(cname);

                int j = 0;      // ライセンスキー
                int k = 0;      // コンピュータ名
                while (j < 16)
                {
                    if (k >= data.Length)
                    {
                        k = 0;      // 繰り返し
                    }
                    // j >> 2 picks the word, so bytes 0 to 3 go to lic[0], 4 to 7 to lic[1] and so
                    // on; shifting left by 8 each time leaves the first byte of each group in the
                    // top byte.
                    lic[j >> 2] = (lic[j >> 2] << 8) | ((UInt32)data[k] & 0xff);
                    j++;
                    k++;
                }
            }
            catch (System.Exception)
            {
            }
            return (lic);
        }

        //////////////////////////////////////////////////////////////////////////////
        // ライセンス読込み
        //////////////////////////////////////////////////////////////////////////////
        private void LoadLicence(XmlNode root)
        {
            // Reset before the registry attempt; if that attempt loads values but fails the check,
            // the XML branch below overwrites all of them except regVersion.
            RegstMode = 0;          // とりあえずトライアルモード
            trialDate = 0;
            dummy1 = 0;
            dummy2 = 0;
            licelceKey1 = 0;
            licelceKey2 = 0;
            licelceKey3 = 0;
            licelceKey4 = 0;
            userName = "";

            // 登録情報確認
            if (LoadLicenceFromRegistory() == true)
            {
                RegstMode = 1;          // 自身の登録情報
                return;
            }

            // XMLからの復号
            trialDate = (uint)(XmlHelper.LoadInt(root, "log_params0", 0) ^ 1403047012);        // トライアル開始日付 固定値とXOR

            dummy1 = (uint)XmlHelper.LoadInt(root, "log_params3", 0);
            dummy2 = (uint)XmlHelper.LoadInt(root, "log_params5", 0);

            // The unmasked words are then tried against IsLicence three ways: as read, XORed with
            // the CPU ID, and XORed with the machine-name words.
            uint lic1 = (uint)(XmlHelper.LoadInt(root, "log_params1", 0) ^ 710257237);       // ライセンスキー#1 固定値とXOR
            uint lic2 = (uint)(XmlHelper.LoadInt(root, "log_params2", 0) ^ 1437226410);       // ライセンスキー#2 固定値とXOR
            uint lic3 = (uint)(XmlHelper.LoadInt(root, "log_params4", 0) ^ 1437226410);       // ライセンスキー#3 固定値とXOR
            uint lic4 = (uint)(XmlHelper.LoadInt(root, "log_params6", 0) ^ 710257237);       // ライセンスキー#4 固定値とXOR

            userName = XmlHelper.LoadText(root, "username", "");
            licelceKey1 = lic1;
            licelceKey2 = lic2;
            licelceKey3 = lic3;
            licelceKey4 = lic4;
            if (IsLicence() == true)
            {
                RegstMode = 2;          // 他者の登録情報
                return;
            }
            {
                // Only the low 32 bits of the CPU ID are used.
                uint cpuid = (uint)GetCpuID();
                licelceKey1 = lic1 ^ cpuid;         // cpuidでも暗号化
                licelceKey2 = lic2 ^ cpuid;
                licelceKey3 = lic3 ^ cpuid;
                licelceKey4 = lic4 ^ cpuid;
                if (IsLicence() == true)
                {
                    RegstMode = 2;          // 他者の登録情報
                    return;
                }
            }

            //コンピュータ名
            {
                // This undoes SaveLicence, which XORs the key words with the same GetIdentCode
                // words before masking, so a file saved on a machine with the same name decodes
                // here.
                uint[] ident = GetIdentCode();
                licelceKey1 = (uint)(lic1 ^ ident[0]);
                licelceKey2 = (uint)(lic2 ^ ident[1]);
                licelceKey3 = (uint)(lic3 ^ ident[2]);
                licelceKey4 = (uint)(lic4 ^ ident[3]);
                // If this last check also fails, RegstMode stays 0 and the key fields keep the
                // values from this attempt.
                if (IsLicence() == true)
                {
                    RegstMode = 2;          // 他者の登録情報
                    return;
                }
            }
        }

        //////////////////////////////////////////////////////////////////////////////
        // ライセンス保存
        //////////////////////////////////////////////////////////////////////////////
        private void SaveLicence(XmlDocument doc, XmlNode root)
        {
            // The trial date is always written, masked the same way LoadLicence unmasks it.
            XmlHelper.SaveInt(doc, root, "log_params0", (int)trialDate ^ 1403047012);        // トライアル開始日付 固定値とXOR

            // When the key came from the registry (mode 1), it is not written into the XML as
            // well.
            if (RegstMode != 1)
            {
                //XML 自身の場合は保存しない
                XmlHelper.SaveInt(doc, root, "log_params3", (int)dummy1 ^ 710257237);
                XmlHelper.SaveInt(doc, root, "log_params5", (int)dummy2 ^ 1437226410);
                // Key words are combined with the machine-name words before masking, matching the
                // third decoding attempt in LoadLicence.
                uint[] ident = GetIdentCode();
                uint k1 = licelceKey1 ^ ident[0];
                uint k2 = licelceKey2 ^ ident[1];
                uint k3 = licelceKey3 ^ ident[2];
                uint k4 = licelceKey4 ^ ident[3];
                XmlHelper.SaveInt(doc, root, "log_params1", (int)k1 ^ 710257237);       // ライセンスキー#1 固定値とXOR
                XmlHelper.SaveInt(doc, root, "log_params2", (int)k2 ^ 1437226410);       // ライセンスキー#2 固定値とXOR
                XmlHelper.SaveInt(doc, root, "log_params4", (int)k3 ^ 1437226410);       // ライセンスキー#3 固定値とXOR
                XmlHelper.SaveInt(doc, root, "log_params6", (int)k4 ^ 710257237);       // ライセンスキー#4 固定値とXOR
                XmlHelper.SaveText(doc, root, "username", userName);
                XmlHelper.SaveInt(doc, root, "useparam0", (int)dummy1 ^ 710257237);
                XmlHelper.SaveInt(doc, root, "useparam1", (int)dummy2 ^ 1437226410);
            }
        }

        /////////////////////////////////////////////////////////////////////
        ///  設定ファイルの存在確認
        /////////////////////////////////////////////////////////////////////
        public bool IsExistConfig()
        {
            // Checks only the working-directory path, not the copy in the per-user data folder.
            if (File.Exists(settingFileName))
            {
                return (true);
            }
            return (false);
        }

        /////////////////////////////////////////////////////////////////////
        ///  ライセンスの期限切れの判定
        /////////////////////////////////////////////////////////////////////
        public bool IsTrial()
        {
            bool b = false;
            try
            {
                // trialDate is split as year = value / 10000, then month and day from the
                // remaining four digits. An unset value of 0 gives year 0, which the DateTime
                // constructor rejects; the exception is caught and the method returns false.
                int year = (int)trialDate / 10000;
                int mmdd = (int)trialDate - year * 10000;
                int month = mmdd / 100;
                int day = mmdd - month * 100;

                DateTime d2 = new DateTime(year, month, day);
                var diff = DateTime.Now - d2;
                // d2 is midnight of the start day and Days counts whole days, so the check passes
                // from the start day through the 14th day after it, and fails for a start date in
                // the future.
                if ((0 <= diff.Days) && (diff.Days <= 14))
                {
                    //１４日以内はOK
                    b = true;
                }
            }
            catch (System.Exception ex)
            {
            }
            return (b);
        }

        /////////////////////////////////////////////////////////////////////
        ///  トライアルの初期化
        /////////////////////////////////////////////////////////////////////
        public void SetTrial()
        {
            DateTime dt = DateTime.Now;
            // Stores today as a yyyymmdd number, the form IsTrial splits again.
            trialDate = (uint)(dt.Year * 10000 + dt.Month * 100 + dt.Day);

            // ライセンスを無効
            dummy1 = 4147941489;
            dummy2 = 1872341234;
        }

        /////////////////////////////////////////////////////////////////////
        ///  ライセンスの判定
        /////////////////////////////////////////////////////////////////////
        public bool IsLicence()
        {
            // All four words must equal fixed constants; the first mismatch returns false.
            if (licelceKey1 != 386801512)
            {
                return (false);
            }
            if (licelceKey2 != 463333534)
            {
                return (false);
            }
            if (licelceKey3 != 1431751815)
            {
                return (false);
            }
            if (licelceKey4 != 1455873834)
            {
                return (false);
            }
            return (true);
        }

        /////////////////////////////////////////////////////////////////////
        ///  ライセンスの設定
        /////////////////////////////////////////////////////////////////////
        public bool SetLicence(string key)
        {
            bool b = false;
            try
            {
                // Characters outside ASCII become '?' before the length check, so the key must be
                // exactly 16 characters long.
                byte[] code = Encoding.ASCII.GetBytes(key);
                if (code.Length != 16)
                {
                    // キー長さエラー
                    return (false);
                }

                // Each group of four characters forms one big-endian word, which is then XORed
                // with its own constant before the comparison in IsLicence.
                licelceKey1 = ((UInt32)code[0] << 24) + ((UInt32)code[1] << 16) + ((UInt32)code[2] << 8) + code[3];
                licelceKey1 = licelceKey1 ^ 1515870810u;
                licelceKey2 = ((UInt32)code[4] << 24) + ((UInt32)code[5] << 16) + ((UInt32)code[6] << 8) + code[7];
                licelceKey2 = licelceKey2 ^ 1573563571u;
                licelceKey3 = ((UInt32)code[8] << 24) + ((UInt32)code[9] << 16) + ((UInt32)code[10] << 8) + code[11];
                licelceKey3 = licelceKey3 ^ 1668192466u;
                licelceKey4 = ((UInt32)code[12] << 24) + ((UInt32)code[13] << 16) + ((UInt32)code[14] << 8) + code[15];
                licelceKey4 = licelceKey4 ^ 2079693165u;
                // The key fields are overwritten even when the check fails, so a rejected key
                // replaces the previous one in memory.
                b = IsLicence();
            }
            catch (System.Exception ex)
            {
            }
            return (b);
        }

        /////////////////////////////////////////////////////////////////////
        ///  ユーザー名設定
        /////////////////////////////////////////////////////////////////////
        public void SetUserName(string name)
        {
            userName = name;
        }

        /////////////////////////////////////////////////////////////////////
        ///  ユーザー名取得
        /////////////////////////////////////////////////////////////////////
        public string GetUserName()
        {
            return (userName);
        }

        /////////////////////////////////////////////////////////////////////
        ///  レジストリ出力
        /////////////////////////////////////////////////////////////////////
        public bool SaveLicenceToRegistory()
        {
            // CreateSubKey opens the key for writing and creates it if it does not exist yet.
            RegistryKey rk = Registry.CurrentUser.CreateSubKey(RegKey);
            if (rk == null)
            {
                return (false);
            }

            bool ret = false;
            try
            {
                //レジストリ書込み
                rk.SetValue("0", trialDate ^ 1403047012u, RegistryValueKind.DWord);
                // Only the trial date is masked; the key words are stored in the in-memory form,
                // which LoadLicenceFromRegistory compares directly.
                rk.SetValue("1", licelceKey1, RegistryValueKind.DWord);
                rk.SetValue("2", licelceKey2, RegistryValueKind.DWord);
                rk.SetValue("3", licelceKey3, RegistryValueKind.DWord);
                rk.SetValue("4", licelceKey4, RegistryValueKind.DWord);
                rk.SetValue("V", regVersion, RegistryValueKind.DWord);
                rk.SetValue("username", userName);
                //常に自身使用しているので
                RegstMode = 1;          // 自身の登録
                ret = true;
            }
            catch (System.Exception ex)
            {
            }

            // The key is closed whether or not the writes succeeded.
            rk.Close();
            return (ret);
        }

        /////////////////////////////////////////////////////////////////////
        ///  レジストリ入力
        /////////////////////////////////////////////////////////////////////
        public bool LoadLicenceFromRegistory()
        {
            RegistryKey rk = Registry.CurrentUser.OpenSubKey(RegKey, false);
            if (rk == null)
            {
                return (false);
            }

            bool ret = false;
            try
            {
                //レジストリ読込み
                trialDate = (uint)((int)rk.GetValue("0", 0) ^ 1403047012);
                licelceKey1 = (uint)(int)rk.GetValue("1", 0);
                licelceKey2 = (uint)(int)rk.GetValue("2", 0);
                licelceKey3 = (uint)(int)rk.GetValue("3", 0);
                licelceKey4 = (uint)(int)rk.GetValue("4", 0);
                regVersion = (uint)(int)rk.GetValue("V", 0);
                userName = (string)rk.GetValue("username", "");
                // Returns true only when the loaded key passes IsLicence; otherwise the loaded
                // values stay in the fields for the caller to replace.
                if (IsLicence() == true)
                {
                    ret = true;
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions go through AppLog, which writes nothing unless a log file was opened
                // with logging enabled.
                AppLog.Message(ex.ToString());
            }

            rk.Close();
            return (ret);
        }
    }
}
