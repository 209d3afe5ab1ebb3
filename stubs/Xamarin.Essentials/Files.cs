// Stand-in for Xamarin.Essentials files, FilePicker, Launcher, Share and Browser: the gallery
// setting is the file the user picks, and what the app hands over is printed by the device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.StandIn;

namespace Xamarin.Essentials
{
    public class FileBase
    {
        static readonly Dictionary<string, string> types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            [".pdf"] = "application/pdf", [".txt"] = "text/plain", [".csv"] = "text/csv", [".html"] = "text/html",
            [".png"] = "image/png", [".jpg"] = "image/jpeg", [".jpeg"] = "image/jpeg", [".gif"] = "image/gif",
            [".doc"] = "application/msword", [".xls"] = "application/vnd.ms-excel", [".ppt"] = "application/vnd.ms-powerpoint",
            [".docx"] = "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
            [".xlsx"] = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
            [".pptx"] = "application/vnd.openxmlformats-officedocument.presentationml.presentation",
            [".zip"] = "application/zip",
        };

        public FileBase(string fullPath, string contentType = null)
        {
            FullPath = fullPath;
            // Unlike the platform's MIME lookup, the type comes only from the table above, and
            // every other extension gets application/octet-stream.
            ContentType = contentType ?? (types.TryGetValue(Path.GetExtension(fullPath), out var type) ? type : "application/octet-stream");
        }

        public string FullPath { get; }
        public string ContentType { get; }
        public string FileName => Path.GetFileName(FullPath);

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    public class ReadOnlyFile : FileBase
    {
        public ReadOnlyFile(string fullPath, string contentType = null) : base(fullPath, contentType) { }
    }

    public class ShareFile : FileBase
    {
        public ShareFile(string fullPath, string contentType = null) : base(fullPath, contentType) { }
    }

    public class FileResult : FileBase
    {
        public FileResult(string fullPath, string contentType = null) : base(fullPath, contentType) { }
    }

    public class PickOptions
    {
        public string PickerTitle { get; set; }
    }

    public static class FilePicker
    {
        // No "gallery" setting means the user closed the picker without choosing.
        public static Task<FileResult> PickAsync(PickOptions options = null)
        {
            // The picker title is ignored and no picker is shown.
            var path = DeviceState.Get("gallery");
            return Task.FromResult(path == null ? null : new FileResult(path));
        }
    }

    public class OpenFileRequest
    {
        public ReadOnlyFile File { get; set; }
    }

    public static class Launcher
    {
        public static Task OpenAsync(OpenFileRequest request)
        {
            // Nothing is opened: the stub only prints the path and type, where Launcher hands the
            // file to another app.
            DeviceState.Print("open file " + request.File.FullPath + " " + request.File.ContentType);
            return Task.CompletedTask;
        }
    }

    public class ShareRequestBase
    {
        public string Title { get; set; }
        public System.Drawing.Rectangle PresentationSourceBounds { get; set; }
    }

    public class ShareFileRequest : ShareRequestBase
    {
        public ShareFile File { get; set; }
    }

    public class ShareMultipleFilesRequest : ShareRequestBase
    {
        public List<ShareFile> Files { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareFileRequest request) => Print(request.Title, new[] { request.File });

        public static Task RequestAsync(ShareMultipleFilesRequest request) => Print(request.Title, request.Files);

        static Task Print(string title, IEnumerable<ShareFile> files)
        {
            // Only the title and paths are printed: no share sheet appears and
            // PresentationSourceBounds is ignored.
            DeviceState.Print("share " + title + ": " + string.Join(", ", files.Select(f => f.FullPath)));
            return Task.CompletedTask;
        }
    }

    public enum BrowserLaunchMode
    {
        SystemPreferred,
        External
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            // Android refuses a text that is not an absolute address; Uri throws the same way.
            new Uri(uri);
            // Only printed: no browser opens, and the launch mode is ignored.
            DeviceState.Print("browser " + uri);
            return Task.CompletedTask;
        }
    }
}
