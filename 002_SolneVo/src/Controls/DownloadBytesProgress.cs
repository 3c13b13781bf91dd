/*
 * Progress snapshot fixed at construction; percent and finished state are computed from the two
 * byte counts on each read.
 */
namespace SolneVo.Controls
{
	public class DownloadBytesProgress
	{
		#region Public Properties

		public int TotalBytes { get; private set; }

		public int BytesReceived { get; private set; }

		public float PercentComplete
		{
			get
			{
				// Yields a fraction, not a percentage: 50 of 200 bytes gives 0.25; zero total
				// bytes gives NaN or infinity instead of throwing.
				return (float)this.BytesReceived / (float)this.TotalBytes;
			}
		}

		public string Filename { get; private set; }

		public bool IsFinished
		{
			get
			{
				return this.BytesReceived == this.TotalBytes;
			}
		}

		public DownloadBytesProgress(string fileName, int bytesReceived, int totalBytes)
		{
			this.Filename = fileName;
			this.BytesReceived = bytesReceived;
			this.TotalBytes = totalBytes;
		}

		#endregion
	}
}
