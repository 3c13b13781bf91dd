/*
 * Turns an ObjNotification into an Android notification. Its Redirect travels as an extra on an
 * intent for SplashType, which is wrapped in a pending intent. Title, Text and a fixed system icon
 * fill the notification, which is posted under notification.Id.
 */
using System;
using Android.App;
using Android.Content;
using SolneVo.Service;
using SolneVo.Service.Models;
using Xamarin.Forms;

[assembly: Dependency(typeof(SolneVo.Droid.Service.LocalNotification_Droid))]
namespace SolneVo.Droid.Service
{
	/// <summary>
	/// Posts an Android notification; tapping it opens SplashType with the notification's redirect.
	/// </summary>
	public class LocalNotification_Droid : ILocalNotification
	{
		/// <summary>
		/// Set by the app before Notify runs; Notify reads only SplashType.
		/// </summary>
		public static Type SplashType;
		public static Type MainType;

		public void Notify(ObjNotification notification)
		{
			Context context = Android.App.Application.Context;

			var intent = new Intent(context, SplashType);
			intent.AddFlags(ActivityFlags.NewTask);
			intent.PutExtra(SplashActivity.ExtraRedirect, notification.Redirect);
			var pendingIntent = PendingIntent.GetActivity(context, notification.Id, intent, PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable);

			var builder = new Notification.Builder(context)
				.SetContentTitle(notification.Title)
				.SetContentText(notification.Text)
				.SetSmallIcon(Android.Resource.Drawable.IcDialogInfo)
				.SetAutoCancel(true)
				.SetContentIntent(pendingIntent);

			var manager = (NotificationManager)context.GetSystemService(Context.NotificationService);
			// Posting with the same Id replaces the earlier notification. Its pending intent,
			// which has the same request code, gets the new Redirect through UpdateCurrent.
			manager.Notify(notification.Id, builder.Build());
		}
	}
}
