using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.StandIn;
using AndroidDevice;
using Servers;
using Xamarin.Essentials;
using Xamarin.Forms;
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

        /// <summary>
        /// The connection data as the configuration page stores them, for one of the store's users.
        /// </summary>
        protected void Configura(string usuario = "admin")
        {
            var u = Servidor.Store["usuarios"].First(x => (string)x["login"] == usuario);
            Preferences.Set("UserName", usuario);
            SecureStorage.SetAsync("Password", (string)u["password"]).Wait();
            Preferences.Set("TipoConexionApp", "http://");
            Preferences.Set("Server", "127.0.0.1");
            Preferences.Set("Directory", "ZendaRa");
            Preferences.Set("Configurado", true);
        }

        /// <summary>
        /// Starts behind the licence check (the server stand-in always refuses a licence): stores what a
        /// successful sign-in stores and opens what it opens, through HomePage.ArboldeOrganizaciones.
        /// </summary>
        protected Phone IniciaConSesion(string usuario = "admin")
        {
            Configura(usuario);
            var u = Servidor.Store["usuarios"].First(x => (string)x["login"] == usuario);
            var telefono = Inicia();
            telefono.Run(() =>
            {
                Preferences.Set("ConexionPrueba", false);
                Preferences.Set("idGrupo", (string)u["grupo"]);
                Preferences.Set("Administrador", (string)u["administrador"]);
                Preferences.Set("idUsuario", (string)u["id"]);
                Preferences.Set("idPadre", "0");
                Preferences.Set("idModeloDefecto", (string)u["modelo"]);
                Preferences.Set("SesionActiva", true);
                var menu = (MenuPage)Application.Current.MainPage;
                ((HomePage)((NavigationPage)menu.Detail).CurrentPage).ArboldeOrganizaciones();
            });
            return telefono;
        }

        /// <summary>
        /// Records the message of every notice the app opens from now on: its 5-second toasts
        /// (MensajeNotificacion) are gone once the device is idle.
        /// </summary>
        protected static List<string> Avisos(Phone t)
        {
            var avisos = new List<string>();
            t.Run(() => t.App.ModalPushed += (s, e) =>
            {
                if (e.Modal is ZendaRa.PopUps.MensajeNotificacion m)
                    avisos.Add(m.FindByName<Label>("LblMsg").Text);
            });
            return avisos;
        }

        /// <summary>The number of the first line that shows texto, or of the line before it (a check box's text).</summary>
        protected static int Numero(Phone t, string texto)
        {
            var l = t.Screen().Split('\n');
            var i = Array.FindIndex(l, x => Regex.IsMatch(x, @"^\s*(\[\d+\] )?" + Regex.Escape(texto)));
            var m = Regex.Match(l[i], @"^\s*\[(\d+)\]");
            return int.Parse((m.Success ? m : Regex.Match(l[i - 1], @"^\s*\[(\d+)\]")).Groups[1].Value);
        }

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
