// Stand-in for the ZXing.Net.Mobile package, which no registry here serves: the scanning options
// the scanner page sets; PossibleFormats and TryHarder steer the decoding.
using System.Collections.Generic;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public bool AutoRotate { get; set; }

        public List<BarcodeFormat> PossibleFormats { get; set; }

        public bool UseFrontCameraIfAvailable { get; set; }

        public bool TryHarder { get; set; }
    }
}
