/*
 * Tests drive the app's login, demo, settings, password change and QR code screens through a
 * Phone, tapping and typing by label or by numbered field. They then compare the ordered notices
 * collected in avisos with expected texts and check Preferences, SecureStorage and the server
 * store. Licencia and Clave read that store, so expectations follow whatever it holds. Tests that
 * need a prepared setup call Configura before opening the app.
 */
using System.Collections.Generic;
using System.Linq;
using AndroidDevice;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using ZXing.Net.Mobile.Forms;

namespace ZendaRa.Tests
{
    public class SesionTests : Arranque
    {
        /// <summary>
        /// Reassigned on every Abre, so it only holds notices of the current Phone; clearing it
        /// mid-test restarts the expected sequence.
        /// </summary>
        List<string> avisos;

        /// <summary>
        /// A successful login shows this store value as its notice, so tests compare against it
        /// instead of a literal.
        /// </summary>
        string Licencia => (string)Servidor.Store["licencia"];

        string Clave(int indice) => (string)Servidor.Store["usuarios"][indice]["password"];

        // Starts the app and keeps the text of every notice it shows (each closes by itself after 5 s).
        Phone Abre()
        {
            var t = Inicia();
            avisos = Avisos(t);
            return t;
        }

        /// <summary>
        /// Leaves the app on the settings form, whose fields the tests address by index.
        /// </summary>
        Phone AbreConfiguracion()
        {
            var t = Abre();
            t.Menu();
            t.Tap("Configuración");
            return t;
        }

        [Fact]
        public void Ingresar_ConLaClaveErradaDaElErrorYConLaCorrectaElAvisoDeLicencia()
        {
            Configura();
            // Where an earlier version kept the password in the preferences, the app moves it to the secure storage.
            Preferences.Set("Password", "otra");
            var t = Abre();
            Assert.Null(Preferences.Get("Password", null));
            t.Tap("Ingresar");
            // The first tap fails because secure storage lacks the right password; setting it
            // before the second tap makes the same login succeed, giving the two notices in that
            // order.
            t.Run(() => SecureStorage.SetAsync("Password", "admin123"));
            t.Tap("Ingresar");
            Assert.Equal(new[] { "Usuario o contraseña incorrectos.", Licencia }, avisos);
            Assert.IsType<HomePage>(t.CurrentPage);
            // The default true makes this fail if the key was never written.
            Assert.False(Preferences.Get("SesionActiva", true));
        }

        [Fact]
        public void Ingresar_SinRedAvisaYSinConfiguracionLlevaALaConfiguracionQuePideTodosLosDatos()
        {
            var t = Abre();
            // Offline, the tap only reports no connection; online with no settings it moves to
            // Configuracion, and saving the empty form adds the third notice.
            t.Set("offline", "1");
            t.Tap("Ingresar");
            t.Set("offline", "0");
            t.Tap("Ingresar");
            Assert.IsType<Configuracion>(t.CurrentPage);
            t.Tap(2);
            Assert.Equal(new[] { "No está conectado a internet.", "Por favor, verifique los parámetros de conexión.", "Aún no ha establecido todos los datos de conexión." }, avisos);
        }

        [Fact]
        public void Demostracion_TomaLaDireccionDelSitioDemoYEntraComoConsulta()
        {
            var t = Abre();
            t.Set("offline", "1");
            t.Tap("Demostración");
            t.Set("offline", "0");
            t.Tap("Demostración");
            // Each demo tap fetches the connection data again, so changing this account's password
            // makes the third attempt fail.
            Servidor.Store["usuarios"][2]["password"] = "cambiada";
            t.Tap("Demostración");
            Assert.Equal(new[] { "No está conectado a internet.", "Obteniendo los datos para la conexión", Licencia, "Obteniendo los datos para la conexión", "Usuario o contraseña incorrectos." }, avisos);
            Assert.True(Preferences.Get("ConexionPrueba", false));
        }

        [Fact]
        public void Configuracion_GuardaLosDatosYLosVerificaConLoginApp()
        {
            var t = AbreConfiguracion();
            t.Type(6, "responsable");
            t.Type(7, "mala");
            t.Type(9, " 127.0.0.1 ");
            t.Type(10, "Sitio");
            // Three saves: directory "Sitio" gives the processing error, "ZendaRa" with password
            // "mala" gives the credentials error, and "resp123" succeeds.
            t.Tap(2);
            t.Type(10, "ZendaRa");
            t.Tap(2);
            t.Type(7, "resp123");
            t.Tap(2);
            Assert.Equal(new[] { "Verificando los datos.", "Configuración\nOcurrió un problema procesando los datos.", "Verificando los datos.", "Usuario o contraseña incorrectos.", "Verificando los datos.", Licencia }, avisos);
            Assert.Equal("responsable http:// 127.0.0.1 ZendaRa", string.Join(" ", new[] { "UserName", "TipoConexionApp", "Server", "Directory" }.Select(k => Preferences.Get(k, ""))));
            // The password ends in secure storage and not in the preferences.
            Assert.Equal(("resp123", null), (SecureStorage.GetAsync("Password").Result, Preferences.Get("Password", null)));
        }

        [Fact]
        public void CambiarClave_CambiaLaClaveEnElServidorYLaAnteriorQuedaRechazada()
        {
            Configura();
            var t = AbreConfiguracion();
            // The toggle and tap expose the change-password fields 1 to 3: current, new and
            // repeated.
            t.Toggle(11);
            t.Tap(2);
            t.Type(1, "admin123");
            t.Type(2, "nueva1");
            t.Type(3, "nueva1");
            t.Tap("Aceptar");
            Assert.Equal("nueva1", Clave(0));
            Assert.Equal(("nueva1", null), (SecureStorage.GetAsync("Password").Result, Preferences.Get("Password", null)));
            // Only the last two notices are compared.
            Assert.Equal(new[] { "Contraseña modificada con éxito", Licencia }, avisos.Skip(avisos.Count - 2));
            Assert.False(Preferences.Get("SesionActiva", true));

            avisos.Clear();
            t.Menu();
            t.Tap("Inicio");
            t.Tap("Ingresar");
            t.Menu();
            t.Tap("Configuración");
            // After logging in again, the old password typed in settings is rejected.
            t.Type(7, "admin123");
            t.Tap(2);
            Assert.Equal(new[] { Licencia, "Verificando los datos.", "Usuario o contraseña incorrectos." }, avisos);
        }

        [Fact]
        public void CambiarClave_CamposVaciosDistintosOClaveActualErradaNoCambianLaClave()
        {
            Configura();
            var t = AbreConfiguracion();
            t.Toggle(11);
            t.Tap(2);
            t.Type(2, "nueva1");
            t.Tap("Aceptar");
            // With the current password empty, Aceptar shows no mismatch message.
            Assert.DoesNotContain("no coinciden", t.Screen());
            t.Type(1, "admin123");
            t.Type(3, "nueva2");
            t.Tap("Aceptar");
            Assert.Contains("Las contraseñas no coinciden.", t.Screen());
            t.Type(1, "mala");
            t.Type(3, "nueva1");
            t.Tap("Aceptar");
            // A wrong current password leaves the server password at admin123.
            Assert.Equal("La contraseña actual no es correcta.", avisos.Last());
            Assert.Equal("admin123", Clave(0));
        }

        [Fact]
        public void CodigoQR_ExportaLosCamposYLlenaLosCamposConElCodigoEscaneado()
        {
            Configura();
            var t = AbreConfiguracion();
            t.Tap(12);
            t.Tap("Exportar");
            // The exported code joins app name, scheme, server and directory with semicolons.
            Assert.Equal("ZendaRa;http://;127.0.0.1;ZendaRa", t.Get(() => t.CurrentPage.FindByName<ZXingBarcodeImageView>("CodigoQRAExportar").BarcodeValue));
            t.Back();

            t.Set("qr", "ZendaRa;https://;10.0.0.9;Demo");
            t.Tap(12);
            // Taking the scanned code fills the fields and saves the scheme to the preferences.
            t.Tap(4);
            var pantalla = t.Screen();
            Assert.Contains("Tipo de conexión: https:// (Seguro)", pantalla);
            Assert.Contains("[9] entry: 10.0.0.9", pantalla);
            Assert.Contains("[10] entry: Demo", pantalla);
            Assert.Equal("https://", Preferences.Get("TipoConexionApp", ""));
        }

        [Fact]
        public void CodigoQR_SinServidorNoHayCodigoYUnCodigoAjenoSeIgnora()
        {
            var t = AbreConfiguracion();
            t.Set("qr", "OtraApp;https://;10.0.0.9;Demo");
            t.Tap(12);
            // A code with another app's prefix is ignored without offering a retry.
            Assert.DoesNotContain("Reintentar", t.Screen());
            t.Tap("Exportar");
            Assert.Contains("No ha especificado todos los campos necesarios para generar el código QR", t.Screen());
        }
    }
}
