// Stand-in for the Windows Runtime Bluetooth LE API and radio: the adapter, the central's connection
// to a peripheral, and the "air" (a folder of advertisement files; GATT traffic goes over loopback TCP).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth.GenericAttributeProfile;

namespace Windows.Devices.Bluetooth
{
	public enum BluetoothError { Success, RadioNotAvailable, ResourceInUse, DeviceNotConnected, OtherError, DisabledByPolicy, NotSupported, DisabledByUser, ConsentRequired, TransportNotSupported }

	public enum BluetoothCacheMode { Cached, Uncached }

	public class BluetoothAdapter
	{
		// One address per process: a static random address (top bits 11) holding the process id.
		internal static readonly ulong LocalAddress = 0xC0DE00000000UL | (uint)Process.GetCurrentProcess().Id;

		/// <summary>
		/// This always completes at once with a new adapter and never null, unlike Windows, which
		/// gives null when the machine has no Bluetooth adapter.
		/// </summary>
		public static Task<BluetoothAdapter> GetDefaultAsync()
		{
			return Task.FromResult(new BluetoothAdapter());
		}

		public ulong BluetoothAddress { get { return LocalAddress; } }
		public string DeviceId { get { return "BluetoothAdapter#" + LocalAddress.ToString("x12"); } }
		/// <summary>
		/// These capability flags and the 31-byte advertisement limit are fixed values here,
		/// whereas Windows reports what the installed radio supports.
		/// </summary>
		public bool AreClassicSecureConnectionsSupported { get { return false; } }
		public bool AreLowEnergySecureConnectionsSupported { get { return false; } }
		public bool IsAdvertisementOffloadSupported { get { return false; } }
		public bool IsCentralRoleSupported { get { return true; } }
		public bool IsClassicSupported { get { return false; } }
		public bool IsExtendedAdvertisingSupported { get { return false; } }
		public bool IsLowEnergySupported { get { return true; } }
		public bool IsPeripheralRoleSupported { get { return true; } }
		public uint MaxAdvertisementDataLength { get { return 31; } }
	}

	public class BluetoothDeviceId
	{
		internal BluetoothDeviceId(string id)
		{
			Id = id;
		}

		public string Id { get; private set; }
	}

	// The central's end of one connection: one request at a time, answered by the peripheral's
	// handlers; notification lines go to ValueChanged on a worker, in order.
	public class BluetoothLEDevice : IDisposable
	{
		const int RequestTimeout = 8000;

		class Pending
		{
			internal int Id;
			internal TaskCompletionSource<string[]> Answer = new TaskCompletionSource<string[]>(TaskCreationOptions.RunContinuationsAsynchronously);
		}

		TcpClient tcp;
		StreamReader reader;
		StreamWriter writer;
		readonly SemaphoreSlim gate = new SemaphoreSlim(1, 1);
		readonly object sync = new object();
		Pending pending;
		bool closed;
		int lastId;
		Task events = Task.FromResult(0);
		readonly List<GattCharacteristic> characteristics = new List<GattCharacteristic>();

		public static Task<BluetoothLEDevice> FromBluetoothAddressAsync(ulong bluetoothAddress)
		{
			return Task.Run(() => {
				foreach (Air.Entry entry in Air.Read()) {
					if (entry.Address != bluetoothAddress) {
						continue;
					}
					try {
						TcpClient tcp = new TcpClient();
						tcp.Connect(IPAddress.Loopback, entry.Port);
						return new BluetoothLEDevice(tcp, entry);
					}
					catch (SocketException) {
					}
				}
				return null;
			});
		}

		BluetoothLEDevice(TcpClient tcp, Air.Entry entry)
		{
			this.tcp = tcp;
			tcp.NoDelay = true;
			reader = new StreamReader(tcp.GetStream(), Air.Utf8);
			writer = new StreamWriter(tcp.GetStream(), Air.Utf8) { AutoFlush = true, NewLine = "\n" };
			writer.WriteLine("C " + BluetoothAdapter.LocalAddress.ToString("x12"));
			new Thread(ReadLoop) { IsBackground = true, Name = "BLE central " + entry.Name }.Start();
		}

		/// <summary>
		/// cacheMode is ignored, so every call asks the peripheral over the connection, whereas
		/// Windows may answer a Cached request from its service cache.
		/// </summary>
		public async Task<GattDeviceServicesResult> GetGattServicesAsync(BluetoothCacheMode cacheMode)
		{
			List<string[]> list = await ListAsync().ConfigureAwait(false);
			if (list == null) {
				return new GattDeviceServicesResult(GattCommunicationStatus.Unreachable, null);
			}
			List<GattDeviceService> services = new List<GattDeviceService>();
			foreach (string[] f in list) {
				if (f[0] == "S") {
					services.Add(new GattDeviceService(this, ushort.Parse(f[1]), Guid.Parse(f[2])));
				}
			}
			return new GattDeviceServicesResult(GattCommunicationStatus.Success, services);
		}

		public void Dispose()
		{
			lock (sync) {
				closed = true;
			}
			try {
				tcp.Client.Shutdown(SocketShutdown.Both);
			}
			catch (Exception) {
			}
			tcp.Close();
		}

		// "S,handle,uuid" and "C,handle,uuid,properties,descriptionhex" fields, in service order.
		internal async Task<List<string[]>> ListAsync()
		{
			string[] answer = await Request("L").ConfigureAwait(false);
			if (answer == null || answer[1] != "OK") {
				return null;
			}
			List<string[]> list = new List<string[]>();
			for (int i = 2; i < answer.Length; i++) {
				list.Add(answer[i].Split(','));
			}
			return list;
		}

		internal void Track(GattCharacteristic characteristic)
		{
			lock (characteristics) {
				characteristics.Add(characteristic);
			}
		}

		// Sends "<id> <command>" and returns the answer's words ("<id> OK ..." or "<id> ERR status"),
		// or null when the connection is gone or no answer came in time.
		internal async Task<string[]> Request(string command)
		{
			await gate.WaitAsync().ConfigureAwait(false);
			try {
				Pending p = new Pending { Id = ++lastId };
				lock (sync) {
					if (closed) {
						return null;
					}
					pending = p;
				}
				try {
					writer.WriteLine(p.Id + " " + command);
				}
				catch (Exception) {
					return null;
				}
				Task done = await Task.WhenAny(p.Answer.Task, Task.Delay(RequestTimeout)).ConfigureAwait(false);
				lock (sync) {
					pending = null;
				}
				return done == p.Answer.Task ? p.Answer.Task.Result : null;
			}
			finally {
				gate.Release();
			}
		}

		void ReadLoop()
		{
			try {
				string line;
				while ((line = reader.ReadLine()) != null) {
					string[] words = line.Split(' ');
					if (words[0] == "N") {
						ushort handle = ushort.Parse(words[1]);
						byte[] value = Air.FromHex(words.Length > 2 ? words[2] : "");
						events = events.ContinueWith(t => Notify(handle, value), TaskScheduler.Default);
					} else {
						Pending p;
						lock (sync) {
							p = pending;
						}
						if (p != null && words[0] == p.Id.ToString()) {
							p.Answer.TrySetResult(words);
						}
					}
				}
			}
			catch (Exception) {
			}
			Pending last;
			lock (sync) {
				closed = true;
				last = pending;
			}
			if (last != null) {
				last.Answer.TrySetResult(null);
			}
			tcp.Close();
		}

		void Notify(ushort handle, byte[] value)
		{
			GattCharacteristic[] targets;
			lock (characteristics) {
				targets = characteristics.ToArray();
			}
			foreach (GattCharacteristic c in targets) {
				if (c.AttributeHandle == handle) {
					c.RaiseValueChanged(new GattValueChangedEventArgs((byte[])value.Clone()));
				}
			}
		}
	}

	// The air: one file per advertising service provider, "key=value" lines.
	internal static class Air
	{
		internal static readonly Encoding Utf8 = new UTF8Encoding(false);

		internal class Entry
		{
			internal ulong Address;
			internal int Pid;
			internal int Port;
			internal Guid Service;
			internal string Name;
		}

		internal static string Folder()
		{
			string folder = Environment.GetEnvironmentVariable("GATTTERM_AIR");
			if (string.IsNullOrEmpty(folder)) {
				folder = Path.Combine(Path.GetTempPath(), "gattterm-air");
			}
			Directory.CreateDirectory(folder);
			return folder;
		}

		internal static void Write(string name, Entry entry)
		{
			string folder = Folder();
			string temp = Path.Combine(folder, name + ".tmp");
			string path = Path.Combine(folder, name);
			File.WriteAllText(temp,
				"address=" + entry.Address.ToString("x12") + "\n" +
				"pid=" + entry.Pid + "\n" +
				"port=" + entry.Port + "\n" +
				"service=" + entry.Service + "\n" +
				"name=" + entry.Name + "\n", Utf8);
			File.Delete(path);
			File.Move(temp, path);
		}

		internal static void Delete(string name)
		{
			File.Delete(Path.Combine(Folder(), name));
		}

		// Advertisements of live processes only.
		internal static List<Entry> Read()
		{
			List<Entry> entries = new List<Entry>();
			foreach (string path in Directory.GetFiles(Folder(), "*.adv")) {
				try {
					Dictionary<string, string> f = new Dictionary<string, string>();
					foreach (string line in File.ReadAllLines(path, Utf8)) {
						int eq = line.IndexOf('=');
						if (eq > 0) {
							f[line.Substring(0, eq)] = line.Substring(eq + 1);
						}
					}
					Entry entry = new Entry {
						Address = Convert.ToUInt64(f["address"], 16),
						Pid = int.Parse(f["pid"]),
						Port = int.Parse(f["port"]),
						Service = Guid.Parse(f["service"]),
						Name = f["name"],
					};
					if (IsAlive(entry.Pid)) {
						entries.Add(entry);
					}
				}
				catch (Exception) {
					// deleted or half written while we looked: skip it this round
				}
			}
			return entries;
		}

		static bool IsAlive(int pid)
		{
			try {
				return !Process.GetProcessById(pid).HasExited;
			}
			catch (Exception) {
				return false;
			}
		}

		internal static string Hex(byte[] bytes)
		{
			return BitConverter.ToString(bytes).Replace("-", "");
		}

		internal static byte[] FromHex(string hex)
		{
			byte[] bytes = new byte[hex.Length / 2];
			for (int i = 0; i < bytes.Length; i++) {
				bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
			}
			return bytes;
		}
	}
}
