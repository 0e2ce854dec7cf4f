// Stand-in for the Windows Runtime Bluetooth LE API and radio: scanning reads the advertisement
// files in the air folder about twice a second.
using System;
using System.Collections.Generic;
using System.Threading;
using Windows.Foundation;

namespace Windows.Devices.Bluetooth.Advertisement
{
	public enum BluetoothLEScanningMode { Passive, Active }

	public class BluetoothLEAdvertisement
	{
		public string LocalName { get; set; }
		public IList<Guid> ServiceUuids { get; } = new List<Guid>();
	}

	public class BluetoothLEAdvertisementReceivedEventArgs
	{
		internal BluetoothLEAdvertisementReceivedEventArgs(ulong address, BluetoothLEAdvertisement advertisement)
		{
			BluetoothAddress = address;
			Advertisement = advertisement;
		}

		public ulong BluetoothAddress { get; private set; }
		// The stand-in has no distance: every advertisement comes in at the same strength.
		public short RawSignalStrengthInDBm { get { return -50; } }
		public BluetoothLEAdvertisement Advertisement { get; private set; }
	}

	public class BluetoothLEAdvertisementWatcher
	{
		readonly object sync = new object();
		int run;
		bool started;

		public BluetoothLEScanningMode ScanningMode { get; set; }

		public event TypedEventHandler<BluetoothLEAdvertisementWatcher, BluetoothLEAdvertisementReceivedEventArgs> Received;

		public void Start()
		{
			lock (sync) {
				if (started) {
					return;
				}
				started = true;
				int mine = ++run;
				new Thread(() => Poll(mine)) { IsBackground = true, Name = "BLE watcher" }.Start();
			}
		}

		// Only signals: the polling thread sees it before its next event and ends.
		public void Stop()
		{
			lock (sync) {
				if (started) {
					started = false;
					run++;
				}
			}
		}

		bool Running(int mine)
		{
			lock (sync) {
				return run == mine;
			}
		}

		void Poll(int mine)
		{
			while (Running(mine)) {
				foreach (Air.Entry entry in Air.Read()) {
					BluetoothLEAdvertisement advertisement = new BluetoothLEAdvertisement { LocalName = entry.Name };
					advertisement.ServiceUuids.Add(entry.Service);
					BluetoothLEAdvertisementReceivedEventArgs args = new BluetoothLEAdvertisementReceivedEventArgs(entry.Address, advertisement);
					if (!Running(mine)) {
						return;
					}
					Received?.Invoke(this, args);
				}
				Thread.Sleep(500);
			}
		}
	}
}
