namespace SolneVo.Service
{
	using System;

	using SolneVo.Service.Models;

	/// <summary>
	/// The Blue Tooth Service Interface.
	/// </summary>
	public interface IBluetoothService
	{
		/// <summary>
		/// The Beacon Found Event
		/// </summary>
		event EventHandler<BeaconFoundEventArgs> BeaconFound;

		/// <summary>
		/// Start the Scanning Beacons
		/// </summary>
        /// <param name="scan4UUID">search the uuid's</param>
        void Startscan(string scan4UUID);
	}
}
