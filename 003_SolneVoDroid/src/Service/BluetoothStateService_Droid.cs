/*
 * Returns false when the device has no default Bluetooth adapter, else whether that adapter is
 * switched on. The assembly attribute registers it with DependencyService.
 */
using Android.Bluetooth;
using SolneVo.Service;
using Xamarin.Forms;

[assembly: Dependency(typeof(SolneVo.Droid.Service.BluetoothStateService_Droid))]
namespace SolneVo.Droid.Service
{
	public class BluetoothStateService_Droid : IBluetoothStateService
	{
		public bool IsBluetoothActive()
		{
			var adapter = BluetoothAdapter.DefaultAdapter;
			return adapter != null && adapter.IsEnabled;
		}
	}
}
