namespace SolneVo.Service
{
	using SolneVo.Service.Models;

	/// <summary>
	/// The LocalNotification interface.
	/// </summary>
	public interface ILocalNotification
	{
		/// <summary>
		/// The notify.
		/// </summary>
		/// <param name="notification">
		/// The notification.
		/// </param>
		void Notify(ObjNotification notification);
	}
}
