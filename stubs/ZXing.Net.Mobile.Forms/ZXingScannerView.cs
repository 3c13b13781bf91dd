// Stand-in for the ZXing.Net.Mobile.Forms package, which no registry here serves: the view decodes
// the camera frames the device hands it with the served ZXing.Net package.
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Net.Mobile.Forms
{
    public delegate void ScanResultDelegate(ZXing.Result result);

    public class ZXingScannerView : View
    {
        public event ScanResultDelegate OnScanResult;

        public bool IsScanning { get; set; }

        public bool IsAnalyzing { get; set; } = true;

        public bool IsTorchOn { get; set; }

        /// <summary>
        /// The stand-in camera has no torch.
        /// </summary>
        public bool HasTorch { get { return false; } }

        public MobileBarcodeScanningOptions Options { get; set; } = new MobileBarcodeScanningOptions();

        /// <summary>
        /// The device's camera hands over one frame: 8-bit grey, one byte per pixel.
        /// </summary>
        public void ProcessCameraFrame(byte[] luminance, int width, int height)
        {
            if (!IsScanning || !IsAnalyzing) return;

            var reader = new BarcodeReaderGeneric();
            reader.Options.PossibleFormats = Options.PossibleFormats;
            reader.Options.TryHarder = Options.TryHarder;
            var result = reader.Decode(new PlanarYUVLuminanceSource(luminance, width, height, 0, 0, width, height, false));
            if (result != null)
                OnScanResult?.Invoke(result);
        }
    }
}
