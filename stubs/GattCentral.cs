// Stand-in for the Windows Runtime Bluetooth LE API and radio: the central side. Every request goes
// over the BluetoothLEDevice's connection and is answered by the peripheral's handlers.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Devices.Bluetooth.GenericAttributeProfile
{
	public class GattDeviceServicesResult
	{
		internal GattDeviceServicesResult(GattCommunicationStatus status, IReadOnlyList<GattDeviceService> services)
		{
			Status = status;
			Services = services;
		}

		public GattCommunicationStatus Status { get; private set; }
		public IReadOnlyList<GattDeviceService> Services { get; private set; }
	}

	public class GattDeviceService : IDisposable
	{
		readonly ushort handle;
		internal readonly BluetoothLEDevice Device;

		internal GattDeviceService(BluetoothLEDevice device, ushort handle, Guid uuid)
		{
			Device = device;
			this.handle = handle;
			Uuid = uuid;
		}

		public Guid Uuid { get; private set; }

		// Asks the peripheral again, so the list is what it offers now.
		public async Task<GattCharacteristicsResult> GetCharacteristicsAsync(BluetoothCacheMode cacheMode)
		{
			List<string[]> list = await Device.ListAsync().ConfigureAwait(false);
			if (list == null) {
				return new GattCharacteristicsResult(GattCommunicationStatus.Unreachable, null);
			}
			List<GattCharacteristic> characteristics = new List<GattCharacteristic>();
			bool mine = false;
			foreach (string[] f in list) {
				if (f[0] == "S") {
					mine = ushort.Parse(f[1]) == handle;
				} else if (mine) {
					GattCharacteristic c = new GattCharacteristic(this, ushort.Parse(f[1]), Guid.Parse(f[2]),
						(GattCharacteristicProperties)uint.Parse(f[3]), Air.Utf8.GetString(Air.FromHex(f[4])));
					Device.Track(c);
					characteristics.Add(c);
				}
			}
			return new GattCharacteristicsResult(GattCommunicationStatus.Success, characteristics);
		}

		/// <summary>
		/// Does nothing here, while the real Dispose releases the service object.
		/// </summary>
		public void Dispose()
		{
		}
	}

	public class GattCharacteristicsResult
	{
		internal GattCharacteristicsResult(GattCommunicationStatus status, IReadOnlyList<GattCharacteristic> characteristics)
		{
			Status = status;
			Characteristics = characteristics;
		}

		public GattCommunicationStatus Status { get; private set; }
		public IReadOnlyList<GattCharacteristic> Characteristics { get; private set; }
	}

	public class GattCharacteristic
	{
		internal readonly GattDeviceService Service;

		internal GattCharacteristic(GattDeviceService service, ushort handle, Guid uuid, GattCharacteristicProperties properties, string description)
		{
			Service = service;
			AttributeHandle = handle;
			Uuid = uuid;
			CharacteristicProperties = properties;
			UserDescription = description;
		}

		public Guid Uuid { get; private set; }
		public GattCharacteristicProperties CharacteristicProperties { get; private set; }
		/// <summary>
		/// Always Plain and read-only, while the real property can be set to require encryption or
		/// authentication.
		/// </summary>
		public GattProtectionLevel ProtectionLevel { get { return GattProtectionLevel.Plain; } }
		public ushort AttributeHandle { get; private set; }
		public string UserDescription { get; private set; }
		/// <summary>
		/// Always empty, while the real property lists the characteristic's presentation format
		/// descriptors.
		/// </summary>
		public IReadOnlyList<GattPresentationFormat> PresentationFormats { get; } = new GattPresentationFormat[0];

		public event TypedEventHandler<GattCharacteristic, GattValueChangedEventArgs> ValueChanged;

		/// <summary>
		/// cacheMode is ignored here and in GetCharacteristicsAsync; the real API may answer from
		/// its cache when given Cached, while this stub always asks the peripheral.
		/// </summary>
		public async Task<GattReadResult> ReadValueAsync(BluetoothCacheMode cacheMode)
		{
			string[] answer = await Service.Device.Request("R " + AttributeHandle).ConfigureAwait(false);
			GattCommunicationStatus status = StatusOf(answer);
			if (status != GattCommunicationStatus.Success) {
				return new GattReadResult(status, null);
			}
			return new GattReadResult(status, Air.FromHex(answer.Length > 2 ? answer[2] : "").AsBuffer());
		}

		public async Task<GattCommunicationStatus> WriteValueAsync(IBuffer value, GattWriteOption writeOption)
		{
			string[] answer = await Service.Device.Request("W " + AttributeHandle + " " + (int)writeOption + " " + Air.Hex(value.ToArray())).ConfigureAwait(false);
			return StatusOf(answer);
		}

		public async Task<GattCommunicationStatus> WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue clientCharacteristicConfigurationDescriptorValue)
		{
			string[] answer = await Service.Device.Request("D " + AttributeHandle + " " + (int)clientCharacteristicConfigurationDescriptorValue).ConfigureAwait(false);
			return StatusOf(answer);
		}

		internal void RaiseValueChanged(GattValueChangedEventArgs args)
		{
			ValueChanged?.Invoke(this, args);
		}

		static GattCommunicationStatus StatusOf(string[] answer)
		{
			if (answer == null) {
				return GattCommunicationStatus.Unreachable;
			}
			if (answer[1] == "OK") {
				return GattCommunicationStatus.Success;
			}
			return (GattCommunicationStatus)int.Parse(answer[2]);
		}
	}

	public class GattReadResult
	{
		internal GattReadResult(GattCommunicationStatus status, IBuffer value)
		{
			Status = status;
			Value = value;
		}

		public GattCommunicationStatus Status { get; private set; }
		public IBuffer Value { get; private set; }
	}

	public class GattValueChangedEventArgs
	{
		internal GattValueChangedEventArgs(byte[] value)
		{
			CharacteristicValue = value.AsBuffer();
		}

		public IBuffer CharacteristicValue { get; private set; }
	}
}
