/*
 * Runs a Bluetooth LE GATT server on the local adapter. It builds one local service provider per
 * service of a BLEDevice, advertises them, and answers client reads, writes and subscriptions from
 * the values held in each BLECharacteristic. The public calls only queue a ServerMsg, and one
 * background loop started by Execute takes them off the queue under msgMutex and dispatches them,
 * so nothing is processed before Execute runs. Each read, write and notify updates the
 * characteristic's value and byte count and appends to its log under the same mutex. It then
 * reports the characteristic's CharaList index to AppMain for display.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.Advertisement;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Storage.Streams;
using BLEServer = Windows.Devices.Bluetooth.GenericAttributeProfile.GattCharacteristic;

namespace GATTTerm {
	internal class GATTServer {
		GATTTerm				AppMain;

		/// <summary>
		/// Device whose services are being served; it is null when not advertising, and the read
		/// and write handlers ignore requests while it is null.
		/// </summary>
		private BLEDevice		peripheralDevice = null;

		public	ulong			Address { get; set; }

		//----------

		public List<BLECharacteristic>	CharaList = new List<BLECharacteristic>();

		//----------

		Queue<ServerMsg>	msgQueue = new Queue<ServerMsg>();
		/// <summary>
		/// Has a maximum count of 1, so a second Release before the loop waits throws; sendMessage
		/// catches and logs that, but the message is already queued and the loop empties the queue
		/// before waiting again.
		/// </summary>
		Semaphore			msgEvent = new Semaphore(0, 1);
		/// <summary>
		/// Guards both msgQueue and every characteristic's log (SaveLog, GetAllLog).
		/// </summary>
		Mutex				msgMutex = new Mutex();

		//----------

		public GATTServer(GATTTerm app) {
			AppMain = app;
		}

		public void Execute() {
			// The loop starts on the thread pool and INIT is queued right after, so it is the
			// first request handled.
			Task.Run(() => {
				messageLoop();
			});

			sendMessage(ServerMsg.CMD.INIT, null);
		}
		
		public void Terminate() {
			sendMessage(ServerMsg.CMD.TERMINATE, null);
		}

		//----------

		void messageLoop() {
			bool	fContinue = true;

			while (fContinue) {

				msgMutex.WaitOne();
				if (msgQueue.Count > 0) {
					ServerMsg msg = msgQueue.Dequeue();
					// Released before dispatch so handlers and other threads can queue messages
					// while a request runs.
					msgMutex.ReleaseMutex();

					// The loop waits for a start to finish, so a stop queued behind it cannot run
					// while the services are still being created. The other handlers are async
					// void: each returns at its first await and the loop moves to the next request.
					switch (msg.Request) {
					case ServerMsg.CMD.INIT:
						Init();
						break;
					case ServerMsg.CMD.CONNECT:
						AdvertisStartPeripheral(msg.Device).Wait();
						break;
					case ServerMsg.CMD.DISCONNECT:
						AdvertisStopPeripheral();
						break;
					case ServerMsg.CMD.NOTIFY:
						onSendNotify(msg.Chara, msg.Data);
						break;
					case ServerMsg.CMD.TERMINATE:
						// Ends the loop after advertising is stopped; anything queued after
						// TERMINATE is never handled.
						fContinue = false;
						AdvertisStopPeripheral();
						break;
					}
				} else {
					msgMutex.ReleaseMutex();
					// Waits only when the queue is empty, so several messages behind one signal
					// are still drained in order.
					msgEvent.WaitOne();
				}
			}
		}

		private void sendMessage(ServerMsg.CMD id, byte[] data, BLECharacteristic chara=null, BLEDevice device=null) {
			try {
				ServerMsg msg = new ServerMsg();

				msg.Request = id;
				msg.Data = data;
				msg.Chara = chara;
				msg.Device = device;

				//----------

				msgMutex.WaitOne();
				msgQueue.Enqueue(msg);
				msgMutex.ReleaseMutex();

				msgEvent.Release();
			}
			catch (Exception e) {
				AppLog.Message(e.ToString());
			}
		}

		public void Connect(BLEDevice ble) {
			sendMessage(ServerMsg.CMD.CONNECT, null, null, ble);
		}

		public void Disconnect() {
			sendMessage(ServerMsg.CMD.DISCONNECT, null);
		}

		public void NotifyPeripheral(int idx, byte[] data) {
			// Out-of-range indexes are logged and dropped instead of being queued.
			if (idx < 0 || idx >= CharaList.Count) {
				AppLog.Message("[ERROR] : NotifyPeripheral(" + idx + ")\n");
				return;
			}

			sendMessage(ServerMsg.CMD.NOTIFY, data, CharaList[idx]);
		}

		public void NotifyPeripheral(BLECharacteristic chara, byte[] data) {
			sendMessage(ServerMsg.CMD.NOTIFY, data, chara);
		}

		//----------

		private async void Init() {
			try {
				// Init is async void, so the loop moves on at this await, and Address stays unset
				// until the adapter query returns.
				var localAdapter = await BluetoothAdapter.GetDefaultAsync();
				Address = localAdapter.BluetoothAddress;

				AppLog.Message("BluetoothAdapter\n");
				AppLog.Message(string.Format(" - AreClassicSecureConnectionsSupported = {0}\n", localAdapter.AreClassicSecureConnectionsSupported));
				AppLog.Message(string.Format(" - AreLowEnergySecureConnectionsSupported = {0}\n", localAdapter.AreLowEnergySecureConnectionsSupported));
				AppLog.Message(string.Format(" - BluetoothAddress = {0}\n", localAdapter.BluetoothAddress));
				AppLog.Message(" - DeviceId = " + localAdapter.DeviceId + "\n");
				AppLog.Message(string.Format(" - IsAdvertisementOffloadSupported = {0}\n", localAdapter.IsAdvertisementOffloadSupported));
				AppLog.Message(string.Format(" - IsCentralRoleSupported = {0}\n", localAdapter.IsCentralRoleSupported));
				AppLog.Message(string.Format(" - IsClassicSupported = {0}\n", localAdapter.IsClassicSupported));
				AppLog.Message(string.Format(" - IsExtendedAdvertisingSupported = {0}\n", localAdapter.IsExtendedAdvertisingSupported));
				AppLog.Message(string.Format(" - IsLowEnergySupported = {0}\n", localAdapter.IsLowEnergySupported));
				AppLog.Message(string.Format(" - IsPeripheralRoleSupported = {0}\n", localAdapter.IsPeripheralRoleSupported));
				AppLog.Message(string.Format(" - MaxAdvertisementDataLength = {0}\n", localAdapter.MaxAdvertisementDataLength));
			}
			catch (Exception e) {
				AppLog.Message(e.ToString());
			}
		}

		private async Task AdvertisStartPeripheral(BLEDevice ble) {
			try {
				peripheralDevice = ble;
				// Cleared so indexes follow the order built below: with 2 characteristics in
				// service 0, the second one of service 1 gets index 3.
				CharaList.Clear();

				for (int s = 0; s < peripheralDevice.ServiceList.Count; s++) {
					BLEService svc = peripheralDevice.ServiceList[s];

					GattServiceProviderResult result = await GattServiceProvider.CreateAsync(svc.Uuid);
					// A failed provider ends the whole method: earlier services stay advertised
					// and SetCharacteristics is not called.
					if (result.Error != BluetoothError.Success) {
						AppLog.Message("[ERROR] : GattServiceProvider.CreateAsync()\n");
						return;
					}

					for (int c = 0; c < svc.CharaList.Count; c++) {
						BLECharacteristic chara = svc.CharaList[c];

						//----------

						GattLocalCharacteristicParameters parameters = new GattLocalCharacteristicParameters();

						// Properties come only from the three flags; IsRead plus IsNotify gives
						// Read|Notify, and none of them gives None.
						parameters.CharacteristicProperties = GattCharacteristicProperties.None;
						if (chara.IsRead) {
							parameters.CharacteristicProperties |= GattCharacteristicProperties.Read;
						}

						if (chara.IsWrite) {
							parameters.CharacteristicProperties |= GattCharacteristicProperties.Write;
						}

						if (chara.IsNotify) {
							parameters.CharacteristicProperties |= GattCharacteristicProperties.Notify;
						}

						parameters.ReadProtectionLevel = GattProtectionLevel.Plain;
						parameters.WriteProtectionLevel = GattProtectionLevel.Plain;
						if (!string.IsNullOrEmpty(chara.Desc)) {
							parameters.UserDescription = chara.Desc;
						} else {
							parameters.UserDescription = chara.Name;
						}

						GattLocalCharacteristicResult charaResult = await result.ServiceProvider.Service.CreateCharacteristicAsync(chara.Uuid, parameters);
						// Server holds the local characteristic that onSendNotify uses and that
						// AdvertisStopPeripheral clears.
						chara.Server = charaResult.Characteristic;

						// The handlers find the characteristic by UUID in CharaList, not through
						// this closure's chara.
						chara.Server.ReadRequested += (sender, args) => { onReadRequested(sender, args); };
						chara.Server.WriteRequested += (sender, args) => { onWriteRequested(sender, args); };
						chara.Server.SubscribedClientsChanged += (sender, args) => { onSubscribedClientsChanged(sender, args); };

						//----------

						CharaList.Add(chara);
						chara = null;
					}

					GattServiceProviderAdvertisingParameters advParameters = new GattServiceProviderAdvertisingParameters();
					advParameters.IsConnectable = true;
					advParameters.IsDiscoverable = true;

					result.ServiceProvider.StartAdvertising(advParameters);
					// Kept on the service so AdvertisStopPeripheral can stop it later.
					svc.Provider = result.ServiceProvider;

					svc = null;
					result = null;
				}

				AppMain.SetCharacteristics(CharaList);

				AppLog.Message("Start Advertising ...\n");
				AppMain.StatusMessage("[Advertise]");

			}
			catch (Exception e) {
				AppLog.Message(e.ToString());
				// Queues DISCONNECT so a partial setup is torn down by the loop afterwards.
				Disconnect();
			}
		}

		private void AdvertisStopPeripheral() {
			AppLog.Message("Stop Advertising ...\n");
			AppMain.StatusMessage("");

			try {
				// If no device was connected, peripheralDevice is null here; the exception is
				// caught and logged and CharaList is left as is.
				for (int s = 0; s < peripheralDevice.ServiceList.Count; s++) {
					if (peripheralDevice.ServiceList[s].Provider != null) {
						peripheralDevice.ServiceList[s].Provider.StopAdvertising();
						peripheralDevice.ServiceList[s].Provider = null;
					}
				}

				peripheralDevice = null;
				for (int c = 0; c < CharaList.Count; c++) {
					CharaList[c].Server = null;
				}
				CharaList.Clear();
			}
			catch (Exception e) {
				AppLog.Message(e.ToString());
			}
		}

		/// <summary>
		/// Sends at most the first 1024 bytes of the file: a 3000-byte file gives 1024, a 10-byte
		/// file gives 10. Notify characteristics send through the queue; others store the data at
		/// offset 0 for later reads.
		/// </summary>
		public void FileSendCharacteristics(BLECharacteristic chara, string filename) {
			FileStream stm = new FileStream(filename, FileMode.Open, FileAccess.Read);
			int max = (int)Math.Min(1024, stm.Length);

			byte[] data = new byte[max];
			stm.Read(data, 0, max);
			stm.Close();

			if (chara.IsNotify) {
				NotifyPeripheral(chara, data);
			} else {
				chara.SetValue(0, data);
			}
		}

		public BLECharacteristic GetCharacteristics(int idx) {
			if (idx < 0 || idx >= CharaList.Count) {
				return null;
			}

			return CharaList[idx];
		}

		//----------

		private byte[] SetAdvertisePacketPayload(string localname, BLEService svc) {
			// Builds a 31-byte advertising payload of AD structures, each a length byte counting
			// type plus data, then the type byte and the data.
			byte[] packet = new byte[31];
			for (int i = 0; i < packet.Length; i++) {
				packet[i] = 0;
			}

			int pos = 0;

			packet[pos++] = 2;    // フラグ情報の長さ
			packet[pos++] = 1;    // フラグ情報
			packet[pos++] = 0b00000001 | 0b00000100;    // 限定検出可能モード、BR/EDR非サポート

			//----------

			if (!string.IsNullOrEmpty(localname)) {
				byte[] localnameset = Encoding.GetEncoding("ascii").GetBytes(localname);
				int localnamemax = localnameset.Length;
				// After the 3 flag bytes, a name can take at most 31 - 5 = 26 bytes; a
				// 30-character name is cut to 26 with a length byte of 27.
				if (localnamemax + pos + 2 > packet.Length) {
					localnamemax = packet.Length - (pos + 2);
				}

				packet[pos++] = (byte)(localnamemax + 1);    // ローカルネームの長さ
				packet[pos++] = 9;	// ローカルネームタイプ

				for (int i = 0; i < localnamemax; i++) {
					packet[pos++] = localnameset[i];
				}
			}

			//----------

			if (AppMain.IsStanderdUUID(svc.Uuid)) {
				// A 16-bit UUID needs 4 bytes; Guid.ToByteArray stores Data1 little-endian, so
				// 0000ABCD-... gives CD then AB, low byte first.
				if (packet.Length - pos >= 4) {
					byte[] uuidset = svc.Uuid.ToByteArray();
					packet[pos++] = 3;	// サービスUUIDの長さ
					packet[pos++] = 3;	// サービスUUIDタイプ

					packet[pos++] = uuidset[0];
					packet[pos++] = uuidset[1];
				}
			} else {
				// A 128-bit UUID needs 18 bytes; the indexes undo Guid's mixed byte order so the
				// whole UUID is written in reverse of its text form.
				if (packet.Length - pos >= 18) {
					byte[] uuidset = svc.Uuid.ToByteArray();
					packet[pos++] = 16 + 1;	// サービスUUIDの長さ
					packet[pos++] = 7;	// サービスUUIDタイプ

					packet[pos++] = uuidset[15];
					packet[pos++] = uuidset[14];
					packet[pos++] = uuidset[13];
					packet[pos++] = uuidset[12];
					packet[pos++] = uuidset[11];
					packet[pos++] = uuidset[10];
					packet[pos++] = uuidset[9];
					packet[pos++] = uuidset[8];
					packet[pos++] = uuidset[6];
					packet[pos++] = uuidset[7];
					packet[pos++] = uuidset[4];
					packet[pos++] = uuidset[5];
					packet[pos++] = uuidset[0];
					packet[pos++] = uuidset[1];
					packet[pos++] = uuidset[2];
					packet[pos++] = uuidset[3];
				}
			}

			return packet;
		}

		//----------

		private async void onReadRequested(GattLocalCharacteristic sender, GattReadRequestedEventArgs args) {
			try {
				string log = "[Read] " + args.Session.DeviceId.Id + ": ";
				// The deferral lets the response come after the awaits below; it is completed even
				// when no characteristic matches.
				var deferral = args.GetDeferral();

				if (peripheralDevice != null) {
					int idx = -1;
					// The first characteristic with the sender's UUID wins, so a UUID repeated
					// across services always maps to its first entry.
					for (int i = 0; i < CharaList.Count; i++) {
						if (CharaList[i].Uuid.Equals(sender.Uuid)) {
							idx = i;
							break;
						}
					}
					if (idx >= 0) {
						BLECharacteristic chara = CharaList[idx];
						var request = await args.GetRequestAsync();
						// Returns the slice from the client's offset and length, as used by long
						// reads.
						var bytes = chara.GetValue((int)request.Offset, (int)request.Length);

						request.RespondWithValue(bytes.AsBuffer());
						chara.TotalBytes += bytes.Length;
						// The log stores the whole current value, not only the slice sent.
						SaveLog(chara, chara.Value.ToArray());

						AppMain.UpdateCharacteristics(idx, chara);

						log += chara.Name + ": " + GATTTerm.ByteToHex(bytes);
					}
				}

				deferral.Complete();

				AppLog.Message(log + "\n");
			}
			catch (Exception e) {
				AppLog.Message(e.ToString());
			}
		}

		private async void onWriteRequested(GattLocalCharacteristic sender, GattWriteRequestedEventArgs args) {
			try {
				string log = "[Write] " + args.Session.DeviceId.Id + ": ";
				var deferral = args.GetDeferral();

				if (peripheralDevice != null) {
					int idx = -1;
					for (int i = 0; i < CharaList.Count; i++) {
						if (CharaList[i].Uuid.Equals(sender.Uuid)) {
							idx = i;
							break;
						}
					}
					if (idx >= 0) {
						BLECharacteristic chara = CharaList[idx];

						GattWriteRequest request = await args.GetRequestAsync();
						byte[] data = request.Value.ToArray();
						// Stored at the request's offset, so the chunks of a long write build up
						// one value.
						chara.SetValue((int)request.Offset, data);
						chara.TotalBytes += data.Length;
						SaveLog(chara, chara.Value.ToArray());

						// Only write-with-response expects a reply; write-without-response is
						// stored without one.
						if (request.Option == GattWriteOption.WriteWithResponse) {
							request.Respond();
						}

						AppMain.UpdateCharacteristics(idx, chara);
						log += chara.Name + ": " + GATTTerm.ByteToHex(chara.Value.ToArray());
					}
				}
				deferral.Complete();

				AppLog.Message(log + "\n");
			}
			catch (Exception e) {
				AppLog.Message(e.ToString());
			}
		}

		private void onSubscribedClientsChanged(GattLocalCharacteristic sender, object args) {
			AppLog.Message("[Write] Subscribed Clients Changed\n");
			if (peripheralDevice != null) {
				// Looked up through the device's own characteristic lookup, and only the
				// subscriber count is stored.
				BLECharacteristic chara = peripheralDevice.GetCharacteristic(sender.Uuid);
				if (chara != null) {
					chara.Clients = sender.SubscribedClients.Count;
				}
			}
		}

		private async void onSendNotify(BLECharacteristic chara, byte[] data) {
			// Value, count and log change only after the notification call completes, and the
			// value is stored at offset 0.
			await chara.Server.NotifyValueAsync(data.AsBuffer());
			chara.SetValue(0, data);

			chara.TotalBytes += data.Length;
			SaveLog(chara, chara.Value.ToArray());

			for (int i = 0; i < CharaList.Count; i++) {
				// Matched by reference, so a characteristic not in CharaList updates nothing on
				// screen but is still logged.
				if (CharaList[i] == chara) {
					AppMain.UpdateCharacteristics(i, chara);
					break;
				}
			}
			AppLog.Message("[Notify] " + chara.Name + ": " + GATTTerm.ByteToHex(data) + "\n");
		}

		//----------

		private void SaveLog(BLECharacteristic chara, byte[] data) {
			// Any exception from the log is swallowed so the mutex is always released.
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
					// Joins entries in index order until GetLogString returns null or MaxLog
					// entries are read; mode is passed through unchanged.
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
