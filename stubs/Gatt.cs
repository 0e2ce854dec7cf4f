// Stand-in for the Windows Runtime Bluetooth LE API and radio: GATT types shared by the
// peripheral and central sides.
using System;

namespace Windows.Devices.Bluetooth.GenericAttributeProfile
{
	[Flags]
	public enum GattCharacteristicProperties : uint
	{
		None = 0, Broadcast = 1, Read = 2, WriteWithoutResponse = 4, Write = 8, Notify = 16, Indicate = 32,
		AuthenticatedSignedWrites = 64, ExtendedProperties = 128, ReliableWrites = 256, WritableAuxiliaries = 512
	}

	public enum GattProtectionLevel { Plain = 0, AuthenticationRequired = 1, EncryptionRequired = 2, EncryptionAndAuthenticationRequired = 3 }

	public enum GattCommunicationStatus { Success = 0, Unreachable = 1, ProtocolError = 2, AccessDenied = 3 }

	public enum GattWriteOption { WriteWithResponse = 0, WriteWithoutResponse = 1 }

	public enum GattClientCharacteristicConfigurationDescriptorValue { None = 0, Notify = 1, Indicate = 2 }

	public class GattPresentationFormat
	{
		public static GattPresentationFormat FromParts(byte formatType, int exponent, ushort unit, byte namespaceId, ushort description)
		{
			return new GattPresentationFormat { FormatType = formatType, Exponent = exponent, Unit = unit, Namespace = namespaceId, Description = description };
		}

		public byte FormatType { get; private set; }
		public int Exponent { get; private set; }
		public ushort Unit { get; private set; }
		public byte Namespace { get; private set; }
		public ushort Description { get; private set; }
	}
}
