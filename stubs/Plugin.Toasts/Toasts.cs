// Stand-in for the Toasts.Forms.Plugin package, which no registry here serves: a toast is printed
// as a line "[toast <type>] <title>: <text>" on the device's screen.
using System;
using System.Threading.Tasks;

namespace Plugin.Toasts
{
    /// <summary>
    /// The server sends ShowMessageType as these values, so the order must stay.
    /// </summary>
    public enum ToastNotificationType
    {
        Info,
        Success,
        Warning,
        Error
    }

    public interface IToastNotificator
    {
        Task<bool> Notify(ToastNotificationType type, string title, string description, TimeSpan duration);
    }

    public class ToastNotificatorImplementation : IToastNotificator
    {
        /// <summary>
        /// Called with the Android activity; nothing to set up for a printed toast.
        /// </summary>
        public static void Init(object activity, object options)
        {
        }

        public Task<bool> Notify(ToastNotificationType type, string title, string description, TimeSpan duration)
        {
            Console.Out.WriteLine("[toast " + type + "] " + title + ": " + description);
            return Task.FromResult(true);
        }
    }
}
