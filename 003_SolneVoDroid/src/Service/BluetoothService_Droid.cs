using System;
using System.Collections.Generic;
using Android.Bluetooth;
using Android.Bluetooth.LE;
using SolneVo.Service;
using SolneVo.Service.Models;
using Xamarin.Forms;

[assembly: Dependency(typeof(SolneVo.Droid.Service.BluetoothService_Droid))]
namespace SolneVo.Droid.Service
{
	/// <summary>
	/// Bluetooth LE scan for iBeacon frames of one UUID; each batch of results raises BeaconFound
	/// with the beacons heard (possibly none).
	/// </summary>
	public class BluetoothService_Droid : ScanCallback, IBluetoothService
	{
		public event EventHandler<BeaconFoundEventArgs> BeaconFound;

		string uuid;

		public void Startscan(string scan4UUID)
		{
			uuid = scan4UUID;
			var scanner = BluetoothAdapter.DefaultAdapter?.BluetoothLeScanner;
			if (scanner == null) return;
			scanner.StopScan(this);
			scanner.StartScan(this);
		}

		public override void OnScanResult(ScanCallbackType callbackType, ScanResult result)
		{
			OnBatchScanResults(new List<ScanResult> { result });
		}

		public override void OnBatchScanResults(IList<ScanResult> results)
		{
			var found = new List<BBeacon>();
			foreach (var result in results)
			{
				var beacon = ReadIBeacon(result.ScanRecord?.GetBytes(), result.Rssi);
				if (beacon != null && string.Equals(beacon.UUID, uuid, StringComparison.OrdinalIgnoreCase))
				{
					found.Add(beacon);
				}
			}
			BeaconFound?.Invoke(this, new BeaconFoundEventArgs(found));
		}

		/// <summary>
		/// Apple's manufacturer data: 0x4C 0x00 0x02 0x15, 16-byte UUID, major, minor, measured power.
		/// </summary>
		static BBeacon ReadIBeacon(byte[] record, int rssi)
		{
			if (record == null) return null;
			for (int i = 0; i + 25 <= record.Length; i++)
			{
				if (record[i] != 0x4C || record[i + 1] != 0x00 || record[i + 2] != 0x02 || record[i + 3] != 0x15) continue;

				string hex = BitConverter.ToString(record, i + 4, 16).Replace("-", "");
				int txPower = (sbyte)record[i + 24];
				double accuracy = Accuracy(txPower, rssi);
				return new BBeacon
				{
					UUID = Guid.ParseExact(hex, "N").ToString().ToUpper(),
					Major = (record[i + 20] << 8) | record[i + 21],
					Minor = (record[i + 22] << 8) | record[i + 23],
					Accuracy = accuracy,
					Proximity = accuracy < 0 ? 0 : accuracy < 0.5 ? 1 : accuracy < 4 ? 2 : 3
				};
			}
			return null;
		}

		/// <summary>
		/// Distance in metres estimated from the signal strength and the beacon's power at 1 m.
		/// </summary>
		static double Accuracy(int txPower, int rssi)
		{
			if (rssi == 0) return -1;
			double ratio = rssi * 1.0 / txPower;
			if (ratio < 1.0) return Math.Pow(ratio, 10);
			return 0.89976 * Math.Pow(ratio, 7.7095) + 0.111;
		}
	}
}
