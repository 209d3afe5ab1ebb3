// Stand-in for ZXing.Net.Mobile.Forms' ZXingScannerView and ZXingBarcodeImageView. The scanner's
// camera is the device: when scanning starts and the device's "qr" setting holds text, the view
// reports one scan of that text. The barcode image is encoded with ZXing.Net and shown as a BMP;
// Matrix keeps the encoded modules so that a reader can decode them.
using System.IO;
using Android.StandIn;
using Xamarin.Forms;
using ZXing.Common;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerView : ContentView
    {
        public delegate void ScanResultDelegate(Result result);

        public static readonly BindableProperty IsScanningProperty = BindableProperty.Create(
            nameof(IsScanning), typeof(bool), typeof(ZXingScannerView), false, propertyChanged: OnIsScanningChanged);

        public event ScanResultDelegate OnScanResult;

        public bool IsScanning
        {
            get => (bool)GetValue(IsScanningProperty);
            set => SetValue(IsScanningProperty, value);
        }

        // The scan is reported from the main thread's queue, once the page that holds the view
        // has been built and its handler attached.
        static void OnIsScanningChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (ZXingScannerView)bindable;
            if ((bool)newValue)
                Device.BeginInvokeOnMainThread(() =>
                {
                    var text = DeviceState.Get("qr");
                    if (view.IsScanning && !string.IsNullOrEmpty(text))
                        view.OnScanResult?.Invoke(new Result(text, null, null, BarcodeFormat.QR_CODE));
                });
        }
    }

    public class ZXingBarcodeImageView : Image
    {
        public static readonly BindableProperty BarcodeFormatProperty = BindableProperty.Create(
            nameof(BarcodeFormat), typeof(BarcodeFormat), typeof(ZXingBarcodeImageView), BarcodeFormat.QR_CODE, propertyChanged: Render);
        public static readonly BindableProperty BarcodeValueProperty = BindableProperty.Create(
            nameof(BarcodeValue), typeof(string), typeof(ZXingBarcodeImageView), propertyChanged: Render);
        public static readonly BindableProperty BarcodeOptionsProperty = BindableProperty.Create(
            nameof(BarcodeOptions), typeof(EncodingOptions), typeof(ZXingBarcodeImageView), propertyChanged: Render);

        public BarcodeFormat BarcodeFormat
        {
            get => (BarcodeFormat)GetValue(BarcodeFormatProperty);
            set => SetValue(BarcodeFormatProperty, value);
        }

        public string BarcodeValue
        {
            get => (string)GetValue(BarcodeValueProperty);
            set => SetValue(BarcodeValueProperty, value);
        }

        public EncodingOptions BarcodeOptions
        {
            get => (EncodingOptions)GetValue(BarcodeOptionsProperty);
            set => SetValue(BarcodeOptionsProperty, value);
        }

        public BitMatrix Matrix { get; private set; }

        static void Render(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (ZXingBarcodeImageView)bindable;
            if (string.IsNullOrEmpty(view.BarcodeValue))
            {
                view.Matrix = null;
                view.Source = null;
                return;
            }
            var writer = new BarcodeWriterPixelData { Format = view.BarcodeFormat, Options = view.BarcodeOptions ?? new EncodingOptions() };
            view.Matrix = writer.Encode(view.BarcodeValue);
            var bmp = Bitmap(writer.Write(view.Matrix));
            view.Source = ImageSource.FromStream(() => new MemoryStream(bmp));
        }

        // A 32-bit top-down BMP of ZXing's BGRA pixels.
        static byte[] Bitmap(ZXing.Rendering.PixelData pixels)
        {
            var stream = new MemoryStream();
            var w = new BinaryWriter(stream);
            w.Write((byte)'B');
            w.Write((byte)'M');
            w.Write(54 + pixels.Pixels.Length);
            w.Write(0);
            w.Write(54);
            w.Write(40);
            w.Write(pixels.Width);
            w.Write(-pixels.Height);
            w.Write((short)1);
            w.Write((short)32);
            w.Write(0);
            w.Write(pixels.Pixels.Length);
            w.Write(2835);
            w.Write(2835);
            w.Write(0);
            w.Write(0);
            w.Write(pixels.Pixels);
            return stream.ToArray();
        }
    }
}
