// Stand-in for the Windows Runtime Bluetooth LE API and radio: the peripheral side. Advertising
// writes a file into the air; centrals connect over loopback TCP and their requests raise the events.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Devices.Bluetooth.GenericAttributeProfile
{
	public class GattServiceProvider
	{
		static int lastSerial;
		readonly string fileName;

		GattServiceProvider(Guid serviceUuid)
		{
			Service = new GattLocalService(serviceUuid);
			fileName = BluetoothAdapter.LocalAddress.ToString("x12") + "-" + Interlocked.Increment(ref lastSerial) + ".adv";
		}

		/// <summary>
		/// Always succeeds with BluetoothError.Success; the real CreateAsync can report an error,
		/// for example when the radio is off or the peripheral role is unsupported.
		/// </summary>
		public static Task<GattServiceProviderResult> CreateAsync(Guid serviceUuid)
		{
			return Task.FromResult(new GattServiceProviderResult(BluetoothError.Success, new GattServiceProvider(serviceUuid)));
		}

		public GattLocalService Service { get; private set; }

		/// <summary>
		/// parameters is ignored: IsConnectable and IsDiscoverable change nothing here, unlike the
		/// real StartAdvertising.
		/// </summary>
		public void StartAdvertising(GattServiceProviderAdvertisingParameters parameters)
		{
			int port = Peripheral.Listen();
			lock (Peripheral.Sync) {
				if (!Peripheral.Advertising.Contains(this)) {
					Peripheral.Advertising.Add(this);
				}
			}
			Air.Write(fileName, new Air.Entry {
				Address = BluetoothAdapter.LocalAddress,
				Pid = Process.GetCurrentProcess().Id,
				Port = port,
				Service = Service.Uuid,
				Name = Environment.MachineName,
			});
		}

		public void StopAdvertising()
		{
			lock (Peripheral.Sync) {
				Peripheral.Advertising.Remove(this);
			}
			Air.Delete(fileName);
		}
	}

	public class GattServiceProviderResult
	{
		internal GattServiceProviderResult(BluetoothError error, GattServiceProvider provider)
		{
			Error = error;
			ServiceProvider = provider;
		}

		public BluetoothError Error { get; private set; }
		public GattServiceProvider ServiceProvider { get; private set; }
	}

	public class GattServiceProviderAdvertisingParameters
	{
		public bool IsConnectable { get; set; }
		public bool IsDiscoverable { get; set; }
	}

	public class GattLocalService
	{
		internal readonly ushort Handle = Peripheral.NextHandle();
		readonly List<GattLocalCharacteristic> characteristics = new List<GattLocalCharacteristic>();

		internal GattLocalService(Guid uuid)
		{
			Uuid = uuid;
		}

		/// <summary>
		/// Uuid is an internal field here, while the real GattLocalService exposes Uuid and
		/// Characteristics as public properties.
		/// </summary>
		internal readonly Guid Uuid;

		internal GattLocalCharacteristic[] Characteristics {
			get { lock (characteristics) return characteristics.ToArray(); }
		}

		/// <summary>
		/// The read and write protection levels in parameters are never used, so no request is
		/// refused for protection, unlike the real API, which enforces them.
		/// </summary>
		public Task<GattLocalCharacteristicResult> CreateCharacteristicAsync(Guid characteristicUuid, GattLocalCharacteristicParameters parameters)
		{
			GattLocalCharacteristic characteristic = new GattLocalCharacteristic(characteristicUuid, parameters);
			lock (characteristics) {
				characteristics.Add(characteristic);
			}
			return Task.FromResult(new GattLocalCharacteristicResult(characteristic));
		}
	}

	public class GattLocalCharacteristicParameters
	{
		public GattCharacteristicProperties CharacteristicProperties { get; set; }
		public GattProtectionLevel ReadProtectionLevel { get; set; }
		public GattProtectionLevel WriteProtectionLevel { get; set; }
		public string UserDescription { get; set; }
	}

	public class GattLocalCharacteristicResult
	{
		internal GattLocalCharacteristicResult(GattLocalCharacteristic characteristic)
		{
			Characteristic = characteristic;
		}

		public GattLocalCharacteristic Characteristic { get; private set; }
	}

	public class GattLocalCharacteristic
	{
		internal readonly ushort Handle = Peripheral.NextHandle();
		readonly List<GattSubscribedClient> subscribed = new List<GattSubscribedClient>();

		internal GattLocalCharacteristic(Guid uuid, GattLocalCharacteristicParameters parameters)
		{
			Uuid = uuid;
			CharacteristicProperties = parameters.CharacteristicProperties;
			UserDescription = parameters.UserDescription;
		}

		/// <summary>
		/// CharacteristicProperties and UserDescription are internal here; the real class exposes
		/// them, along with the protection levels, as public properties.
		/// </summary>
		internal readonly GattCharacteristicProperties CharacteristicProperties;
		internal readonly string UserDescription;

		public Guid Uuid { get; private set; }

		public IReadOnlyList<GattSubscribedClient> SubscribedClients {
			get { lock (subscribed) return subscribed.ToArray(); }
		}

		public event TypedEventHandler<GattLocalCharacteristic, GattReadRequestedEventArgs> ReadRequested;
		public event TypedEventHandler<GattLocalCharacteristic, GattWriteRequestedEventArgs> WriteRequested;
		public event TypedEventHandler<GattLocalCharacteristic, object> SubscribedClientsChanged;

		// One notification line to each subscribed central; a closed or stuck connection gives Unreachable.
		public Task<IReadOnlyList<GattClientNotificationResult>> NotifyValueAsync(IBuffer value)
		{
			string line = "N " + Handle + " " + Air.Hex(value.ToArray());
			List<GattClientNotificationResult> results = new List<GattClientNotificationResult>();
			foreach (GattSubscribedClient client in SubscribedClients) {
				bool sent = client.Link.Send(line);
				results.Add(new GattClientNotificationResult(sent ? GattCommunicationStatus.Success : GattCommunicationStatus.Unreachable));
			}
			return Task.FromResult<IReadOnlyList<GattClientNotificationResult>>(results);
		}

		internal string Read(GattSession session)
		{
			if ((CharacteristicProperties & GattCharacteristicProperties.Read) == 0) {
				return "ERR " + (int)GattCommunicationStatus.ProtocolError;
			}
			GattReadRequest request = new GattReadRequest();
			GattReadRequestedEventArgs args = new GattReadRequestedEventArgs(session, request);
			args.Handlers.Run(() => ReadRequested?.Invoke(this, args));
			byte[] value = request.Value;
			return value == null ? "ERR " + (int)GattCommunicationStatus.ProtocolError : "OK " + Air.Hex(value);
		}

		internal string Write(GattSession session, GattWriteOption option, byte[] value)
		{
			if ((CharacteristicProperties & (GattCharacteristicProperties.Write | GattCharacteristicProperties.WriteWithoutResponse)) == 0) {
				return "ERR " + (int)GattCommunicationStatus.ProtocolError;
			}
			GattWriteRequest request = new GattWriteRequest(value, option);
			GattWriteRequestedEventArgs args = new GattWriteRequestedEventArgs(session, request);
			args.Handlers.Run(() => WriteRequested?.Invoke(this, args));
			if (option == GattWriteOption.WriteWithResponse && !request.Responded) {
				return "ERR " + (int)GattCommunicationStatus.ProtocolError;
			}
			return "OK";
		}

		internal string Configure(GattSubscribedClient client, GattClientCharacteristicConfigurationDescriptorValue value)
		{
			if ((CharacteristicProperties & (GattCharacteristicProperties.Notify | GattCharacteristicProperties.Indicate)) == 0) {
				return "ERR " + (int)GattCommunicationStatus.ProtocolError;
			}
			if (value == GattClientCharacteristicConfigurationDescriptorValue.None) {
				Unsubscribe(client);
			} else {
				bool added = false;
				lock (subscribed) {
					if (!subscribed.Contains(client)) {
						subscribed.Add(client);
						added = true;
					}
				}
				if (added) {
					SubscribedClientsChanged?.Invoke(this, null);
				}
			}
			return "OK";
		}

		internal void Unsubscribe(GattSubscribedClient client)
		{
			bool removed;
			lock (subscribed) {
				removed = subscribed.Remove(client);
			}
			if (removed) {
				SubscribedClientsChanged?.Invoke(this, null);
			}
		}
	}

	public class GattSession
	{
		internal GattSession(BluetoothDeviceId deviceId)
		{
			DeviceId = deviceId;
		}

		public BluetoothDeviceId DeviceId { get; private set; }
	}

	public class GattSubscribedClient
	{
		internal readonly CentralLink Link;
		/// <summary>
		/// Session is internal here, while the real GattSubscribedClient exposes it as a public
		/// property.
		/// </summary>
		internal readonly GattSession Session;

		internal GattSubscribedClient(CentralLink link, GattSession session)
		{
			Link = link;
			Session = session;
		}
	}

	public class GattClientNotificationResult
	{
		/// <summary>
		/// Status is internal, so callers cannot read it, while the real
		/// GattClientNotificationResult has a public Status.
		/// </summary>
		internal readonly GattCommunicationStatus Status;

		internal GattClientNotificationResult(GattCommunicationStatus status)
		{
			Status = status;
		}
	}

	public class GattReadRequestedEventArgs
	{
		internal readonly HandlerWait Handlers = new HandlerWait();
		readonly GattReadRequest request;

		internal GattReadRequestedEventArgs(GattSession session, GattReadRequest request)
		{
			Session = session;
			this.request = request;
		}

		public GattSession Session { get; private set; }

		public Deferral GetDeferral()
		{
			return Handlers.Take();
		}

		public Task<GattReadRequest> GetRequestAsync()
		{
			return Task.FromResult(request);
		}
	}

	public class GattReadRequest
	{
		internal volatile byte[] Value;

		/// <summary>
		/// Offset is always 0 and Length always 512, while the real request reports the offset and
		/// length the central asked for.
		/// </summary>
		public uint Offset { get { return 0; } }
		public uint Length { get { return 512; } }

		public void RespondWithValue(IBuffer value)
		{
			Value = value.ToArray();
		}
	}

	public class GattWriteRequestedEventArgs
	{
		internal readonly HandlerWait Handlers = new HandlerWait();
		readonly GattWriteRequest request;

		internal GattWriteRequestedEventArgs(GattSession session, GattWriteRequest request)
		{
			Session = session;
			this.request = request;
		}

		public GattSession Session { get; private set; }

		public Deferral GetDeferral()
		{
			return Handlers.Take();
		}

		public Task<GattWriteRequest> GetRequestAsync()
		{
			return Task.FromResult(request);
		}
	}

	public class GattWriteRequest
	{
		internal volatile bool Responded;

		internal GattWriteRequest(byte[] value, GattWriteOption option)
		{
			Value = value.AsBuffer();
			Option = option;
		}

		public IBuffer Value { get; private set; }
		public GattWriteOption Option { get; private set; }
		// A central's write line carries the whole value, so it always starts at 0.
		public uint Offset { get { return 0; } }

		public void Respond()
		{
			Responded = true;
		}
	}

	// Raises a request event and waits until the handlers have returned and every deferral they
	// took is complete, or until the timeout.
	internal class HandlerWait
	{
		const int Timeout = 5000;
		int open = 1;
		readonly ManualResetEventSlim done = new ManualResetEventSlim();

		internal Deferral Take()
		{
			Interlocked.Increment(ref open);
			return new Deferral(Release);
		}

		void Release()
		{
			if (Interlocked.Decrement(ref open) == 0) {
				done.Set();
			}
		}

		internal void Run(Action raise)
		{
			raise();
			Release();
			done.Wait(Timeout);
		}
	}

	// The peripheral's listener (one per process) and what it currently offers.
	internal static class Peripheral
	{
		internal static readonly object Sync = new object();
		internal static readonly List<GattServiceProvider> Advertising = new List<GattServiceProvider>();
		static TcpListener listener;
		static int lastHandle;

		internal static ushort NextHandle()
		{
			return (ushort)Interlocked.Increment(ref lastHandle);
		}

		internal static int Listen()
		{
			lock (Sync) {
				if (listener == null) {
					listener = new TcpListener(IPAddress.Loopback, 0);
					listener.Start();
					new Thread(AcceptLoop) { IsBackground = true, Name = "BLE peripheral listener" }.Start();
				}
				return ((IPEndPoint)listener.LocalEndpoint).Port;
			}
		}

		static void AcceptLoop()
		{
			while (true) {
				CentralLink link = new CentralLink(listener.AcceptTcpClient());
				new Thread(link.Run) { IsBackground = true, Name = "BLE peripheral link" }.Start();
			}
		}

		internal static GattLocalService[] Services()
		{
			lock (Sync) {
				return Advertising.Select(p => p.Service).ToArray();
			}
		}

		internal static GattLocalCharacteristic Find(ushort handle)
		{
			return Services().SelectMany(s => s.Characteristics).FirstOrDefault(c => c.Handle == handle);
		}

		// " S,handle,uuid C,handle,uuid,properties,descriptionhex ..." for every advertised service.
		internal static string List()
		{
			string list = "";
			foreach (GattLocalService service in Services()) {
				list += " S," + service.Handle + "," + service.Uuid;
				foreach (GattLocalCharacteristic c in service.Characteristics) {
					list += " C," + c.Handle + "," + c.Uuid + "," + (uint)c.CharacteristicProperties + "," + Air.Hex(Air.Utf8.GetBytes(c.UserDescription ?? ""));
				}
			}
			return list;
		}
	}

	// One connected central, served on its own thread: request lines in, answer lines out;
	// notification lines may be sent from any thread.
	internal class CentralLink
	{
		readonly TcpClient tcp;
		readonly object writeLock = new object();
		readonly HashSet<GattLocalCharacteristic> subscriptions = new HashSet<GattLocalCharacteristic>();
		StreamWriter writer;
		GattSubscribedClient client;

		internal CentralLink(TcpClient tcp)
		{
			this.tcp = tcp;
		}

		internal void Run()
		{
			try {
				tcp.NoDelay = true;
				tcp.SendTimeout = 5000;
				StreamReader reader = new StreamReader(tcp.GetStream(), Air.Utf8);
				writer = new StreamWriter(tcp.GetStream(), Air.Utf8) { AutoFlush = true, NewLine = "\n" };
				string hello = reader.ReadLine();
				if (hello == null) {
					return;
				}
				client = new GattSubscribedClient(this, new GattSession(new BluetoothDeviceId("BluetoothLE#" + hello.Split(' ')[1])));
				string line;
				while ((line = reader.ReadLine()) != null) {
					string[] words = line.Split(' ');
					Send(words[0] + " " + Answer(words));
				}
			}
			catch (Exception) {
				// connection gone
			}
			finally {
				tcp.Close();
				foreach (GattLocalCharacteristic c in subscriptions) {
					c.Unsubscribe(client);
				}
			}
		}

		string Answer(string[] words)
		{
			if (words[1] == "L") {
				return "OK" + Peripheral.List();
			}
			GattLocalCharacteristic c = Peripheral.Find(ushort.Parse(words[2]));
			if (c == null) {
				return "ERR " + (int)GattCommunicationStatus.ProtocolError;
			}
			switch (words[1]) {
			case "R":
				return c.Read(client.Session);
			case "W":
				return c.Write(client.Session, (GattWriteOption)int.Parse(words[3]), Air.FromHex(words.Length > 4 ? words[4] : ""));
			default:
				var value = (GattClientCharacteristicConfigurationDescriptorValue)int.Parse(words[3]);
				string answer = c.Configure(client, value);
				if (value == GattClientCharacteristicConfigurationDescriptorValue.None) {
					subscriptions.Remove(c);
				} else if (answer == "OK") {
					subscriptions.Add(c);
				}
				return answer;
			}
		}

		internal bool Send(string line)
		{
			try {
				lock (writeLock) {
					writer.WriteLine(line);
				}
				return true;
			}
			catch (Exception) {
				return false;
			}
		}
	}
}
