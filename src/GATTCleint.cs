using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.Advertisement;
using Windows.Devices.Bluetooth.GenericAttributeProfile;

namespace GATTTerm {
	/// <summary>
	/// The central's twin of GATTServer: every Bluetooth operation runs on one background loop fed
	/// by a queue, so callers on the UI thread only enqueue requests and return at once.
	/// </summary>
	internal class GATTCleint {
		GATTTerm				AppMain;

		private BluetoothLEAdvertisementWatcher	watcher = null;
		private BluetoothLEDevice		bleDevice = null;
		private List<GattDeviceService>	serviceList = new List<GattDeviceService>();

		//----------

		/// <summary>
		/// Filled by the watcher's thread and read by the UI thread, so every access locks it.
		/// </summary>
		public List<Advertise>			AdvList = new List<Advertise>();
		public List<BLECharacteristic>	CharaList = new List<BLECharacteristic>();

		//----------

		Queue<ClientMsg>	msgQueue = new Queue<ClientMsg>();
		Semaphore			msgEvent = new Semaphore(0, 1);
		/// <summary>
		/// Guards the queue, and is also reused by SaveLog and GetAllLog.
		/// </summary>
		Mutex				msgMutex = new Mutex();

		//----------

		public GATTCleint(GATTTerm app) {
			AppMain = app;
		}

		public void Execute() {
			Task.Run(() => {
				messageLoop();
			});
		}

		public void Terminate() {
			sendMessage(ClientMsg.CMD.TERMINATE, null);
		}

		//----------

		void messageLoop() {
			bool	fContinue = true;

			while (fContinue) {
				msgMutex.WaitOne();
				if (msgQueue.Count > 0) {
					ClientMsg msg = msgQueue.Dequeue();
					msgMutex.ReleaseMutex();

					// As in GATTServer, the loop waits for a connect to finish, so a disconnect
					// queued behind it closes what it opened; the other async handlers return at
					// their first await and the loop moves on.
					switch (msg.Request) {
					case ClientMsg.CMD.ADVSTART:
						AdvertiseStart();
						break;
					case ClientMsg.CMD.ADVSTOP:
						if (AdvertiseStop()) {
							CallWindow(() => AppMain.StatusMessage(""));
						}
						break;
					case ClientMsg.CMD.CONNECT:
						ConnectDevice(msg.Adv).Wait();
						break;
					case ClientMsg.CMD.DISCONNECT:
						DisconnectDevice();
						CallWindow(() => AppMain.StatusMessage(""));
						break;
					case ClientMsg.CMD.READ:
						ReadCharacteristic(msg.Chara);
						break;
					case ClientMsg.CMD.WRITE:
						WriteCharacteristic(msg.Chara, msg.Data);
						break;
					case ClientMsg.CMD.TERMINATE:
						// The window is closing: tear down without calling back into it.
						fContinue = false;
						AdvertiseStop();
						DisconnectDevice();
						break;
					}
				} else {
					msgMutex.ReleaseMutex();
					msgEvent.WaitOne();
				}
			}
		}

		private void sendMessage(ClientMsg.CMD id, byte[] data, BLECharacteristic chara=null, Advertise adv=null) {
			try {
				ClientMsg msg = new ClientMsg();

				msg.Request = id;
				msg.Data = data;
				msg.Chara = chara;
				msg.Adv = adv;

				//----------

				msgMutex.WaitOne();
				msgQueue.Enqueue(msg);
				msgMutex.ReleaseMutex();

				// The semaphore's maximum is 1: a release while it is already set throws, and the
				// loop drains the whole queue on one wake-up anyway.
				try {
					msgEvent.Release();
				}
				catch (SemaphoreFullException) {
				}
			}
			catch (Exception e) {
				AppLog.Message(e.ToString());
			}
		}

		public void StartAdvertise() {
			sendMessage(ClientMsg.CMD.ADVSTART, null);
		}

		public void StopAdvertise() {
			sendMessage(ClientMsg.CMD.ADVSTOP, null);
		}

		public Advertise GetAdvertise(int idx) {
			lock (AdvList) {
				if (idx < 0 || idx >= AdvList.Count) {
					return null;
				}

				return AdvList[idx];
			}
		}

		public void Connect(Advertise adv) {
			sendMessage(ClientMsg.CMD.CONNECT, null, null, adv);
		}

		public void Disconnect() {
			sendMessage(ClientMsg.CMD.DISCONNECT, null);
		}

		public BLECharacteristic GetCharacteristics(int idx) {
			if (idx < 0 || idx >= CharaList.Count) {
				return null;
			}

			return CharaList[idx];
		}

		public void ReadCharacteristics(BLECharacteristic chara) {
			sendMessage(ClientMsg.CMD.READ, null, chara);
		}

		public void WriteCharacteristics(BLECharacteristic chara, byte[] data) {
			sendMessage(ClientMsg.CMD.WRITE, data, chara);
		}

		public void WriteFileCharacteristics(BLECharacteristic chara, string filename) {
			try {
				FileStream stm = new FileStream(filename, FileMode.Open, FileAccess.Read);
				// Writes at most the first 1024 bytes of the file, as GATTServer does.
				int max = (int)Math.Min(1024, stm.Length);

				byte[] data = new byte[max];
				stm.Read(data, 0, max);
				stm.Close();

				WriteCharacteristics(chara, data);
			}
			catch (Exception e) {
				AppLog.Message(e.ToString());
				CallWindow(() => AppMain.LogAndStatusMessage("[ERROR] " + e.Message));
			}
		}

		//----------

		private void AdvertiseStart() {
			try {
				AdvertiseStop();
				lock (AdvList) {
					AdvList.Clear();
				}

				watcher = new BluetoothLEAdvertisementWatcher();
				// Active scanning also asks for the scan response, where devices often put their name.
				watcher.ScanningMode = BluetoothLEScanningMode.Active;
				watcher.Received += onAdvertisementReceived;
				watcher.Start();

				AppLog.Message("Start Scan ...\n");
				AppMain.StatusMessage("[Scan]");
			}
			catch (Exception e) {
				AppLog.Message(e.ToString());
				CallWindow(() => AppMain.LogAndStatusMessage("[ERROR] Scan: " + e.Message));
			}
		}

		/// <summary>
		/// Returns whether a scan was running.
		/// </summary>
		private bool AdvertiseStop() {
			BluetoothLEAdvertisementWatcher w = watcher;
			if (w == null) {
				return false;
			}
			watcher = null;

			try {
				w.Received -= onAdvertisementReceived;
				w.Stop();
			}
			catch (Exception e) {
				AppLog.Message(e.ToString());
			}

			AppLog.Message("Stop Scan ...\n");
			return true;
		}

		/// <summary>
		/// The search condition decides only which new addresses are listed. A known address
		/// always has its RSSI and services updated, since a scan response may carry neither its
		/// name nor its services.
		/// </summary>
		private void onAdvertisementReceived(BluetoothLEAdvertisementWatcher sender, BluetoothLEAdvertisementReceivedEventArgs args) {
			try {
				if (sender != watcher) {
					return;
				}

				Advertise adv;
				bool isNew = false;

				// The lock is released before calling the window: Invoke waits for the UI thread,
				// which may itself be waiting for this lock in GetAdvertise.
				lock (AdvList) {
					adv = AdvList.Find(a => a.Address == args.BluetoothAddress);
					if (adv == null) {
						if (!IsSearchTarget(args.Advertisement)) {
							return;
						}
						adv = new Advertise();
						adv.Name = args.Advertisement.LocalName ?? "";
						adv.Address = args.BluetoothAddress;
						AdvList.Add(adv);
						isNew = true;
					}
					adv.RSSI = args.RawSignalStrengthInDBm;
					foreach (Guid uuid in args.Advertisement.ServiceUuids) {
						if (!adv.Services.Contains(uuid)) {
							adv.Services.Add(uuid);
						}
					}
				}

				if (isNew) {
					AppLog.Message("[Advertise] " + adv.Name + " (" + adv.Address.ToString("X") + ") RSSI " + adv.RSSI + "\n");
					AppMain.AddDeviceList(adv);
				} else {
					AppMain.UpdateDeviceList(adv);
				}
			}
			catch (Exception e) {
				AppLog.Message(e.ToString());
			}
		}

		private bool IsSearchTarget(BluetoothLEAdvertisement adv) {
			string name = GATTTerm.AppConfig.SearchCondName;
			List<Guid> services = GATTTerm.AppConfig.SearchCondService;

			// The name condition is a case-sensitive "contains": part of the device name is enough.
			if (!string.IsNullOrEmpty(name) && (adv.LocalName == null || !adv.LocalName.Contains(name))) {
				return false;
			}

			return services.Count == 0 || adv.ServiceUuids.Any(uuid => services.Contains(uuid));
		}

		//----------

		/// <summary>
		/// CharaList ends up in service order, then characteristic order, as on the server.
		/// </summary>
		private async Task ConnectDevice(Advertise adv) {
			try {
				AdvertiseStop();
				AppMain.StopAdvertise();
				CharaList.Clear();

				AppLog.Message("Connect " + adv.Name + " (" + adv.Address.ToString("X") + ") ...\n");
				AppMain.StatusMessage("[Connect] ...");

				BluetoothLEDevice device = await BluetoothLEDevice.FromBluetoothAddressAsync(adv.Address);
				bleDevice = device;
				if (device == null) {
					AppMain.LogAndStatusMessage("[ERROR] Connect: device " + adv.Address.ToString("X") + " not found");
					return;
				}

				GattDeviceServicesResult result = await device.GetGattServicesAsync(BluetoothCacheMode.Uncached);
				if (result.Status != GattCommunicationStatus.Success) {
					DisconnectDevice();
					AppMain.LogAndStatusMessage("[ERROR] Connect: services " + result.Status);
					return;
				}
				serviceList = result.Services.ToList();

				for (int s = 0; s < serviceList.Count; s++) {
					GattCharacteristicsResult charaResult = await serviceList[s].GetCharacteristicsAsync(BluetoothCacheMode.Uncached);
					// A service that refuses access is skipped, the others stay usable.
					if (charaResult.Status != GattCommunicationStatus.Success) {
						AppLog.Message("[ERROR] Service " + serviceList[s].Uuid + ": " + charaResult.Status + "\n");
						continue;
					}

					foreach (GattCharacteristic gc in charaResult.Characteristics) {
						BLECharacteristic chara = new BLECharacteristic();

						BLECharacteristicInfo info = GATTTerm.GetCharacteristic(gc.Uuid);
						if (info != null) {
							chara.Name = info.Name;
						} else if (!string.IsNullOrEmpty(gc.UserDescription)) {
							chara.Name = gc.UserDescription;
						} else {
							chara.Name = gc.Uuid.ToString();
						}
						chara.Uuid = gc.Uuid;
						chara.Desc = gc.UserDescription;
						chara.IsRead = (gc.CharacteristicProperties & GattCharacteristicProperties.Read) != 0;
						chara.IsWrite = (gc.CharacteristicProperties & (GattCharacteristicProperties.Write | GattCharacteristicProperties.WriteWithoutResponse)) != 0;
						chara.IsNotify = (gc.CharacteristicProperties & (GattCharacteristicProperties.Notify | GattCharacteristicProperties.Indicate)) != 0;
						chara.Client = gc;
						chara.Attribute = gc.AttributeHandle;
						chara.Properties = gc.CharacteristicProperties;
						chara.Protection = gc.ProtectionLevel;
						chara.Formats.AddRange(gc.PresentationFormats);

						CharaList.Add(chara);

						if (chara.IsNotify) {
							gc.ValueChanged += onValueChanged;
							var cccd = ((gc.CharacteristicProperties & GattCharacteristicProperties.Notify) != 0)
									 ? GattClientCharacteristicConfigurationDescriptorValue.Notify
									 : GattClientCharacteristicConfigurationDescriptorValue.Indicate;
							GattCommunicationStatus status = await gc.WriteClientCharacteristicConfigurationDescriptorAsync(cccd);
							if (status != GattCommunicationStatus.Success) {
								AppLog.Message("[ERROR] Subscribe " + chara.Name + ": " + status + "\n");
							}
						}
					}
				}

				AppMain.SetCharacteristics(CharaList);

				AppLog.Message("Connected " + adv.Name + "\n");
				AppMain.StatusMessage("[Connect] " + adv.Name);
			}
			catch (Exception e) {
				AppLog.Message(e.ToString());
				DisconnectDevice();
				CallWindow(() => AppMain.LogAndStatusMessage("[ERROR] Connect: " + e.Message));
			}
		}

		/// <summary>
		/// The fields are cleared at once, so a following CONNECT starts clean while the
		/// unsubscribes of this device are still being awaited.
		/// </summary>
		private async void DisconnectDevice() {
			BluetoothLEDevice device = bleDevice;
			List<GattDeviceService> services = serviceList;
			List<BLECharacteristic> charas = new List<BLECharacteristic>(CharaList);

			bleDevice = null;
			serviceList = new List<GattDeviceService>();
			CharaList.Clear();
			lock (AdvList) {
				AdvList.Clear();
			}

			if (device == null) {
				return;
			}
			AppLog.Message("Disconnect ...\n");

			try {
				foreach (BLECharacteristic chara in charas) {
					chara.Client.ValueChanged -= onValueChanged;
				}
				foreach (BLECharacteristic chara in charas) {
					if (chara.IsNotify) {
						await chara.Client.WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue.None);
					}
				}
			}
			catch (Exception e) {
				// The device may already be gone: it is closed all the same.
				AppLog.Message(e.ToString());
			}

			try {
				foreach (GattDeviceService svc in services) {
					svc.Dispose();
				}
				device.Dispose();
			}
			catch (Exception e) {
				AppLog.Message(e.ToString());
			}
		}

		//----------

		private async void ReadCharacteristic(BLECharacteristic chara) {
			try {
				GattReadResult result = await chara.Client.ReadValueAsync(BluetoothCacheMode.Uncached);
				if (result.Status != GattCommunicationStatus.Success) {
					AppMain.LogAndStatusMessage("[ERROR] Read " + chara.Name + ": " + result.Status);
					return;
				}

				byte[] data = result.Value.ToArray();
				UpdateCharacteristic(chara, data, "[Read] ");
			}
			catch (Exception e) {
				AppLog.Message(e.ToString());
				CallWindow(() => AppMain.LogAndStatusMessage("[ERROR] Read " + chara.Name + ": " + e.Message));
			}
		}

		private async void WriteCharacteristic(BLECharacteristic chara, byte[] data) {
			try {
				GattWriteOption option = ((chara.Properties & GattCharacteristicProperties.Write) != 0)
									   ? GattWriteOption.WriteWithResponse
									   : GattWriteOption.WriteWithoutResponse;

				GattCommunicationStatus status = await chara.Client.WriteValueAsync(data.AsBuffer(), option);
				if (status != GattCommunicationStatus.Success) {
					AppMain.LogAndStatusMessage("[ERROR] Write " + chara.Name + ": " + status);
					return;
				}

				UpdateCharacteristic(chara, data, "[Write] ");
			}
			catch (Exception e) {
				AppLog.Message(e.ToString());
				CallWindow(() => AppMain.LogAndStatusMessage("[ERROR] Write " + chara.Name + ": " + e.Message));
			}
		}

		private void onValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args) {
			try {
				BLECharacteristic chara = CharaList.Find(c => c.Client == sender);
				if (chara == null) {
					return;
				}

				byte[] data = args.CharacteristicValue.ToArray();
				UpdateCharacteristic(chara, data, "[Notify] ");
			}
			catch (Exception e) {
				AppLog.Message(e.ToString());
			}
		}

		/// <summary>
		/// Stores a value that was read, written or notified: counted, logged and shown.
		/// </summary>
		private void UpdateCharacteristic(BLECharacteristic chara, byte[] data, string tag) {
			chara.SetValue(0, data);
			chara.TotalBytes += data.Length;
			SaveLog(chara, data);
			AppLog.Message(tag + chara.Name + ": " + GATTTerm.ByteToHex(data) + "\n");

			int idx = CharaList.IndexOf(chara);
			if (idx >= 0) {
				AppMain.UpdateCharacteristics(idx, chara);
			}
		}

		/// <summary>
		/// For calls made from a catch block: once the window is gone Invoke throws, and an
		/// exception leaving an async void method would end the process.
		/// </summary>
		private void CallWindow(Action call) {
			try {
				call();
			}
			catch (Exception e) {
				AppLog.Message(e.ToString());
			}
		}

		//----------

		private void SaveLog(BLECharacteristic chara, byte[] data) {
			msgMutex.WaitOne();

			try {
				if (chara != null) {
					chara.Log.PutLog(DateTime.Now, data);
				}
			}
			catch (Exception) {
			}

			msgMutex.ReleaseMutex();
		}

		public string GetAllLog(BLECharacteristic chara, int mode) {
			string ret = "";

			msgMutex.WaitOne();

			try {
				if (chara != null) {
					for (int i = 0; i < chara.Log.MaxLog; i++) {
						string buf = chara.Log.GetLogString(i, mode);
						if (buf == null) {
							break;
						}
						ret += buf;
					}
				}
			}
			catch (Exception) {
			}

			msgMutex.ReleaseMutex();

			return ret;
		}
	}
}
