/*
 * A single query that reports whether Bluetooth is active on the device.
 */
namespace SolneVo.Service
{
	public interface IBluetoothStateService
	{
		bool IsBluetoothActive();
	}
}
