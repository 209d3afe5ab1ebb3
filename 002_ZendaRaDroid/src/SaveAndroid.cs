using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(ZendaRa.Droid.SaveAndroid))]
namespace ZendaRa.Droid
{
    // ISave on Android: the file goes to the app's documents folder and is opened with the app that the device has for its type.
    public class SaveAndroid : ISave
    {
        public async Task SaveAndView(string filename, string contentType, MemoryStream stream)
        {
            var ruta = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), Path.GetFileName(filename));
            File.WriteAllBytes(ruta, stream.ToArray());
            await Launcher.OpenAsync(new OpenFileRequest { File = new ReadOnlyFile(ruta, contentType != null && contentType.Contains("/") ? contentType : null) });
        }
    }
}
