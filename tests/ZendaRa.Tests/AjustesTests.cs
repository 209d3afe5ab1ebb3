/*
 * Settings, sign-out, About, Help and Contact scenarios, each run on the text device through
 * Arranque's helpers. Each test starts the app signed in or not with Arranca, which also starts
 * collecting popup texts in avisos. Abre then reaches a page through the side menu and, if asked,
 * one of its tabs. Checks read the screen text, the device's printed lines, Preferences and
 * Shiny's registered jobs and pending notifications. Some checks read a value inside the app
 * through Telefono.Get.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Android.StandIn;
using Shiny;
using Shiny.Jobs;
using Shiny.Notifications;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using ZendaRa.Controllers;
using ZendaRa.ViewModel;

namespace ZendaRa.Tests
{
    public class AjustesTests : Arranque
    {
        /// <summary>
        /// Filled by Avisos from the moment Arranca runs, in the order the notices open, so tests
        /// that compare the whole list also check their order and count.
        /// </summary>
        List<string> avisos;

        // Starts the app (signed in or not) and keeps the text of every popup it shows.
        void Arranca(bool sesion = true)
        {
            // IniciaConSesion stores the connection and session preferences and opens the
            // organisation tree; Inicia only starts the app.
            var t = sesion ? IniciaConSesion() : Inicia();
            avisos = Avisos(t);
        }

        /// <summary>
        /// With pestana null no tab is chosen, so whatever tab the page opens on stays shown.
        /// </summary>
        void Abre(string entrada, string pestana = null)
        {
            Telefono.Menu();
            Telefono.Tap(entrada);
            if (pestana != null)
                Telefono.Tab(pestana);
        }

        /// <summary>
        /// The alert stays open until the device answers it, so it is answered here before any
        /// later step.
        /// </summary>
        void ActivaNotificaciones()
        {
            Telefono.Toggle(Numero(Telefono, "Notificar pendientes"));
            Assert.StartsWith("-- alert: Jobs --\nSucess", Telefono.Alert);
            Telefono.Answer("Ok");
        }

        /// <summary>
        /// Both read Shiny's state anew on every use and block on the task, so each assert sees the
        /// state at that moment.
        /// </summary>
        static IEnumerable<string> Trabajos => ShinyHost.Resolve<IJobManager>().GetJobs().Result.Select(j => j.Identifier);
        static List<Notification> Pendientes => ShinyHost.Resolve<INotificationManager>().GetPending().Result.ToList();

        [Fact]
        public void LosParametrosSeGuardanYSonLosQueLeenLasPaginas()
        {
            Arranca();
            Abre("Configuración", "Parámetros");
            Telefono.Toggle(Numero(Telefono, "Mostrar botón de demostración"));
            Telefono.Pick(Numero(Telefono, "picker Tamaño de imagen"), "Pequeña");
            Telefono.Pick(Numero(Telefono, "picker Idioma"), "English");
            // The slider is found by the value it currently shows (8) and set to 20.
            Telefono.Pick(Numero(Telefono, "slider: 8"), "20");
            // Reopening builds the page again, so the asserts below read what was stored, not the
            // controls just changed.
            Abre("Configuración", "Parámetros");
            Assert.Contains("picker Idioma: English", Telefono.Screen());
            Assert.Contains("slider: 20", Telefono.Screen());
            ActivaNotificaciones();

            Assert.Contains("AlertasJobs", Trabajos);
            Assert.Equal("Tiene pendientes por revisar.", Assert.Single(Pendientes).Message);
            // Reads the private instance field Size of a newly built Imagenes by reflection; after
            // choosing "Pequeña" it must hold Small.
            var tamano = Telefono.Get(() => typeof(Imagenes).GetField("Size", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(new Imagenes(new InfoNavegacion())));
            Assert.Equal("Small", tamano.ToString());
            Abre("Inicio");
            // Toggling the demo switch once from its starting state leaves the home page without
            // the demo entry.
            Assert.DoesNotContain("Demostración", Telefono.Screen());
        }

        [Fact]
        public void ElAvisoSigueLaRecurrenciaYLaHoraYSeQuitaAlDesactivarlo()
        {
            Arranca();
            Abre("Configuración", "Parámetros");
            ActivaNotificaciones();
            Telefono.Pick(Numero(Telefono, "picker Recurrencia"), "Cada semana");
            Telefono.Toggle(Numero(Telefono, "Hora inicial"));
            var l = Telefono.Screen().Split('\n');
            // The time is read from the line after "Hora inicial". A weekly reminder is due seven
            // days from today at that time, so a time shown as 08:00 gives today + 7 days at
            // 08:00.
            var hora = Convert.ToDateTime(l[Array.FindIndex(l, x => x.Trim() == "Hora inicial") + 1]).TimeOfDay;
            Assert.Equal(DateTime.Today.AddDays(7) + hora, Assert.Single(Pendientes).ScheduleDate);

            // A past start date cannot be picked: the start stays today; a later one moves the reminder.
            Telefono.Toggle(Numero(Telefono, "Fecha inicial"));
            Telefono.Tap("Cambiar fecha");
            Telefono.Tap("Aceptar");
            Assert.Contains("Fecha inicial\n" + DateTime.Today.ToString("dd/MM/yyyy"), Telefono.Screen());
            // Yesterday (-1) is refused, so the reminder stays at today + 7 days; then 3 moves it
            // to today + 3 days at the same time. Dates are entered as yyyy-MM-dd in the line
            // found by "date:".
            foreach (var dias in new[] { -1, 3 })
            {
                Telefono.Tap("Cambiar fecha");
                Telefono.Pick(Numero(Telefono, "date:"), DateTime.Today.AddDays(dias).ToString("yyyy-MM-dd"));
                Telefono.Tap("Aceptar");
                if (dias < 0)
                    Assert.Equal(DateTime.Today.AddDays(7) + hora, Assert.Single(Pendientes).ScheduleDate);
            }
            Assert.Equal(DateTime.Today.AddDays(3) + hora, Assert.Single(Pendientes).ScheduleDate);

            // Reopened with the reminder on, the page runs the jobs again and scrolls its tab, not yet shown.
            Abre("Configuración");
            // Times only the Answer call, which closes the alert from the jobs run again on
            // reopening, and bounds it to 20 seconds.
            var reloj = Stopwatch.StartNew();
            Telefono.Answer("Ok");
            Assert.True(reloj.Elapsed < TimeSpan.FromSeconds(20));
            Telefono.Tab("Parámetros");
            // Turning the reminder off must drop both the registered job and the pending
            // notification.
            Telefono.Toggle(Numero(Telefono, "Notificar pendientes"));
            Assert.DoesNotContain("AlertasJobs", Trabajos);
            Assert.Empty(Pendientes);
        }

        [Fact]
        public void ElTemaElegidoCambiaLosColoresYSeRecuerdaAlIniciar()
        {
            Arranca();
            Abre("Configuración", "Temas");
            Telefono.Tap("Tema claro naranja");
            Assert.Equal(Color.FromHex("#FF8000"), Telefono.Get(() => Application.Current.Resources["NavigationBarColor"]));
            // The status bar colour is printed as ARGB hex, so the orange #FF8000 appears with
            // full alpha as #FFFF8000.
            Assert.Contains("status bar Orange #FFFF8000", DeviceState.Printed);

            // Restarts the app on the same data folder without signing in, so the orange theme
            // must come from what was stored.
            Telefono.Dispose();
            Inicia();
            Assert.Equal(Color.FromHex("#FF8000"), Telefono.Get(() => Application.Current.Resources["NavigationBarColor"]));
            Abre("Configuración", "Temas");
            // The Temas tab is bound to ThemeSelectionViewModel, and exactly one of its themes
            // must be marked selected.
            var temas = Telefono.Get(() => ((ThemeSelectionViewModel)Telefono.CurrentPage.BindingContext).Themes);
            Assert.Equal("Tema claro naranja", Assert.Single(temas, x => x.IsSelected).Title);
        }

        [Fact]
        public void CerrarSesionSinSesionAdvierte()
        {
            Arranca(false);
            Abre("Cerrar Sesión");
            // Without a session, sign-out shows only this one notice.
            Assert.Equal(new[] { "No ha iniciado sesión" }, avisos);
        }

        [Fact]
        public void CerrarSesionSinConexionLaMantieneYConConexionLaCierra()
        {
            Arranca();
            // The "offline" setting makes the app see no connection, and the session must stay
            // active.
            Telefono.Set("offline", "1");
            Abre("Cerrar Sesión");
            Assert.True(Preferences.Get("SesionActiva", false));

            Telefono.Set("offline", null);
            Abre("Cerrar Sesión");
            // The list holds both notices in order, first the offline one and then the success
            // one, and the sign-in screen must be shown after the second.
            Assert.Equal(new[] { "No está conectado a internet.", "Sesión finalizada exitosamente." }, avisos);
            Assert.False(Preferences.Get("SesionActiva", true));
            Assert.Contains("[2] Ingresar", Telefono.Screen());
        }

        [Fact]
        public void AcercaDeMuestraLaVersionYAbreElSitio()
        {
            Arranca(false);
            Abre("Acerca de");
            var v = typeof(App).Assembly.GetName().Version;
            // A version with only major and minor parts has Build -1, which Math.Max turns into 0,
            // so version 1.2 is shown as 1.2.0.
            Assert.Contains($"ZendaRa ver. {v.Major}.{v.Minor}.{Math.Max(v.Build, 0)}", Telefono.Screen());
            Telefono.Tap("Sitio Web");
            Assert.Contains("browser https://www.zalnotec.com/", DeviceState.Printed);
        }

        [Fact]
        public void AyudaMuestraLaPaginaDeAyuda()
        {
            Arranca(false);
            Abre("Ayuda");
            var pantalla = Telefono.Screen();
            Assert.Contains("web: https://docs.example/dph_mobile_introduction.html", pantalla);
            Assert.Contains("Introducción a la aplicación móvil", pantalla);
        }

        [Fact]
        public void ContactenosRevisaNombreYCorreoYEnviaElMensaje()
        {
            Arranca(false);
            Abre("Contáctenos");
            // An empty form shows both checks. An address without "@" keeps only the address
            // check, and no mail is sent.
            Telefono.Tap("Enviar formulario");
            Assert.Contains("Ingrese su nombre", Telefono.Screen());
            Assert.Contains("Ingrese una dirección válida", Telefono.Screen());
            Telefono.Type("Nombre*", "Ana Mora");
            Telefono.Type("Correo electrónico*", "ana.cliente.example");
            Telefono.Tap("Enviar formulario");
            Assert.DoesNotContain("Ingrese su nombre", Telefono.Screen());
            Assert.Contains("Ingrese una dirección válida", Telefono.Screen());
            Assert.Empty(Servidor.Mails);

            // The address field is reached by its number on screen. The sent From is lowercased,
            // and the placeholder "(Nombre*)" showing again means the form was cleared after
            // sending.
            Telefono.Type(3, "Ana@Cliente.example");
            Telefono.Type("País", "Costa Rica");
            Telefono.Type("Mensaje", "Quisiera una demostración");
            Telefono.Tap("Enviar formulario");
            var correo = Assert.Single(Servidor.Mails);
            Assert.Equal("ana@cliente.example", correo.From);
            Assert.Equal("mobile@empresa.example", correo.To);
            foreach (var linea in new[] { "Dispositivo: Dispositivo de prueba", "Nombre: Ana Mora", "País: Costa Rica", "Mensaje: Quisiera una demostración" })
                Assert.Contains(linea, correo.Body);
            Assert.Contains("Mensaje enviado con éxito.", avisos);
            Assert.Contains("(Nombre*)", Telefono.Screen());
        }

        [Fact]
        public void ContactenosLlamaSiElTelefonoPuedeYAbreElSitio()
        {
            Arranca(false);
            Abre("Contáctenos");
            // With phone calls denied, the tap only shows a notice. Once allowed, the call and the
            // website each print one line, and the status bar lines left by themes are filtered
            // out.
            Telefono.Set("deny", "phone");
            Telefono.Tap(Numero(Telefono, "Teléfono"));
            Assert.Equal(new[] { "No es posible realizar llamadas desde su dispositivo." }, avisos);
            Telefono.Set("deny", null);
            Telefono.Tap(Numero(Telefono, "Teléfono"));
            Telefono.Back();
            Telefono.Tap("Sitio Web");
            Assert.Equal(new[] { "call +50620000000", "browser https://www.empresa.example/" }, DeviceState.Printed.Where(l => !l.StartsWith("status bar")));
        }
    }
}
