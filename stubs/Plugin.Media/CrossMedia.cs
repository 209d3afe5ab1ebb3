// Stand-in for Xam.Plugin.Media: taking a photo returns the file named by the device's "camera"
// setting, picking one the file named by "gallery"; no setting means the user cancelled (null).
// A camera setting of "none" means the device has no camera.
using System;
using System.IO;
using System.Threading.Tasks;
using Android.StandIn;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static MediaImplementation Current { get; } = new MediaImplementation();
    }

    public class MediaImplementation
    {
        public bool IsCameraAvailable => DeviceState.Get("camera") != "none";
        public bool IsTakePhotoSupported => true;
        public bool IsPickPhotoSupported => true;

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Task.FromResult(FromSetting("camera"));

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null) => Task.FromResult(FromSetting("gallery"));

        static MediaFile FromSetting(string key)
        {
            var path = DeviceState.Get(key);
            return string.IsNullOrEmpty(path) || path == "none" ? null : new MediaFile(path, () => File.OpenRead(path));
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public class MediaFile : IDisposable
    {
        readonly Func<Stream> streamGetter;

        public MediaFile(string path, Func<Stream> streamGetter)
        {
            Path = path;
            this.streamGetter = streamGetter;
        }

        public string Path { get; }

        // A fresh stream from the start on every call.
        public Stream GetStream() => streamGetter();

        public void Dispose()
        {
        }
    }

    public enum PhotoSize
    {
        Small, Medium, Large, Full
    }

    public enum CameraDevice
    {
        Rear, Front
    }

    public class Location
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class PickMediaOptions
    {
        public int CompressionQuality { get; set; } = 100;
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
        public int? MaxWidthHeight { get; set; }
    }

    public class StoreCameraMediaOptions : PickMediaOptions
    {
        public bool SaveToAlbum { get; set; }
        public bool SaveMetaData { get; set; } = true;
        public Location Location { get; set; }
        public CameraDevice DefaultCamera { get; set; }
    }
}
