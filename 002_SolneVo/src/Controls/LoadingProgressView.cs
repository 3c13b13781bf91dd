/*
 * Progress bar fed by (current, max) tuples that SyncImpl sends under ProgressUpdater. Each
 * message is handed to the main thread, which animates toward current/max and hides the bar once
 * current reaches the max.
 */
namespace SolneVo.Controls
{
	using System;

	using SolneVo.Service;

	using Xamarin.Forms;

	public class LoadingProgressView : ProgressBar
	{
		public const string ProgressUpdater = "ProgressUpdater";

		/// <summary>
		/// Kept between calls, so messages with max 0 reuse the last known max.
		/// </summary>
		private int lastMaxValue = 10;

		public LoadingProgressView()
		{
			this.Progress = 0;

			MessagingCenter.Subscribe<SyncImpl, Tuple<int, int>>(this, ProgressUpdater,
				(sender, args) =>
					{
						Device.BeginInvokeOnMainThread(() =>
							{
								this.SetStatus(args.Item1, args.Item2);
							});
					});
		}

		public void SetStatus(int current, int maxvalue = 0)
		{
			// Set params
			if (maxvalue > 0)
			{
				this.IsVisible = true;
				lastMaxValue = maxvalue;
			}

			if (current != -1)
			{
				// With max 20 and current 5 this animates to 0.25 over 100 ms.
				double newProg = (double)current / (double)lastMaxValue;

				this.ProgressTo(newProg, 100, Easing.CubicOut);

				if (current == lastMaxValue)
				{
					this.IsVisible = false;
				}
			}
		}


	}
}
