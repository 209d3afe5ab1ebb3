using System;
using System.IO;
using System.Threading.Tasks;
using Android.StandIn;
using AndroidDevice;
using Servers;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZendaRa.Tests
{
    /// <summary>
    /// Each test starts from the shipped data: the server stand-in in this process on loopback, a new
    /// data folder for the device (preferences, files), then the app through MainActivity.
    /// </summary>
    public abstract class Arranque : IAsyncLifetime
    {
        protected ServerStandIn Servidor { get; private set; }
        protected Phone Telefono { get; private set; }
        readonly string carpeta = Path.Combine(Path.GetTempPath(), "zendara-" + Guid.NewGuid().ToString("N"));

        public async Task InitializeAsync()
        {
            DeviceState.Reset();
            DeviceState.Set("datadir", carpeta);
            Servidor = await ServerStandIn.StartAsync();
        }

        /// <summary>Taps the app's icon.</summary>
        protected Phone Inicia() => Telefono = Phone.Start();

        public async Task DisposeAsync()
        {
            Telefono?.Dispose();
            await Servidor.DisposeAsync();
            DeviceState.Reset();
            if (Directory.Exists(carpeta))
                Directory.Delete(carpeta, true);
        }
    }
}
