/*
 * Checks the image gallery of an element of "Plan Estratégico 2026". Each test reaches the
 * Imágenes list through Galeria, sets phone inputs with Set (camera or gallery file, GPS fix,
 * denied permissions, offline), acts, and then checks the screen text, the avisos notices and the
 * images in Servidor.Store["imagenes"]. ImagenesDe filters those images by owner, and Imagen finds
 * one by name. Expected dates and times are built by Dia and Hora with the current culture's short
 * formats, so the checks match whatever culture the tests run under. EnOrden checks that texts
 * appear in a given order on the screen. Galeria sets the avisos field, so it must run before a
 * test reads avisos.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.StandIn;
using AndroidDevice;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;

namespace ZendaRa.Tests
{
    public class ImagenesTests : Arranque
    {
        /// <summary>
        /// Replaced by each Galeria call with the notice list of the new session, and null before
        /// the first call.
        /// </summary>
        List<string> avisos;

        /// <summary>
        /// Files in the server's file folder serve both as camera or gallery input and as the
        /// expected bytes of uploads.
        /// </summary>
        string Archivo(string nombre) => Path.Combine(Servidor.FilesDirectory, nombre);

        /// <summary>
        /// Store images whose rel and ref both equal the given strings; the default element's
        /// images use rel "2" and ref "2", as the upload test shows.
        /// </summary>
        List<JObject> ImagenesDe(string rel, string id) =>
            Servidor.Store["imagenes"].Cast<JObject>().Where(i => (string)i["rel"] == rel && (string)i["ref"] == id).ToList();

        /// <summary>
        /// Single throws when no image or more than one has that name, so the tests rely on image
        /// names being unique in the Store.
        /// </summary>
        JObject Imagen(string nombre) => Servidor.Store["imagenes"].Cast<JObject>().Single(i => (string)i["nombre"] == nombre);

        // Model "Plan Estratégico 2026", a section tile, an element, its "Más" tab, then "Imágenes".
        Phone Galeria(string usuario = "admin", string seccion = "Objetos", string elemento = "Aumentar los ingresos")
        {
            var t = IniciaConSesion(usuario);
            avisos = Avisos(t);
            t.Tap("Plan Estratégico 2026");
            t.Tap(seccion);
            t.Tap(elemento);
            t.Tab("Más");
            t.Tap("Imágenes");
            return t;
        }

        /// <summary>
        /// Each search starts where the previous text was found, so the texts must appear left to
        /// right: for "a","b" on "b a", "a" is found at 2 and "b" is not found from 2 on, so the
        /// check fails. Because the search resumes at the start of the last match and not after it,
        /// a text listed twice can match the same occurrence.
        /// </summary>
        static void EnOrden(string pantalla, params string[] textos)
        {
            var desde = 0;
            foreach (var texto in textos)
            {
                desde = pantalla.IndexOf(texto, desde, StringComparison.Ordinal);
                // On failure the message names the missing text and prints the whole screen.
                Assert.True(desde >= 0, texto + " falta o está fuera de orden en:\n" + pantalla);
            }
        }

        /// <summary>
        /// A 2026 date in the current culture's short date format; under en-US, Dia(6, 12) is
        /// "6/12/2026".
        /// </summary>
        static string Dia(int mes, int dia) => new DateTime(2026, mes, dia).ToShortDateString();

        /// <summary>
        /// The day is fixed and only the time is used; under en-US, Hora(15, 30) is "3:30 PM".
        /// </summary>
        static string Hora(int hora, int minuto) => new DateTime(2026, 1, 1, hora, minuto, 0).ToShortTimeString();

        [Fact]
        public void LaGaleriaMuestraLasImagenesPorFechaYPorNombre()
        {
            var t = Galeria();
            // Images are grouped under date headers, newest first: 12 June comes before 20 May.
            EnOrden(t.Screen(), Dia(6, 12), "Vitrina de productos", Dia(5, 20), "Feria comercial");
            // Tapping a date header must not crash the app.
            t.Tap(Dia(6, 12));
            Assert.Empty(t.Crashes);
            // Sorting by name removes the date headers from the list.
            t.Tap("Ordenar por nombre");
            var pantalla = t.Screen();
            EnOrden(pantalla, "Feria comercial", "Vitrina de productos");
            Assert.DoesNotContain(Dia(6, 12), pantalla);
        }

        [Fact]
        public void UnaImagenQueNoLlegaSeReintentaAlTocarla()
        {
            // Imagen returns the Store object itself, so the bad base64 text is in place while the
            // gallery loads and is removed before the tap.
            var feria = Imagen("Feria comercial");
            feria["base64"] = "no es base64";
            var t = Galeria();
            feria.Remove("base64");
            t.Tap("Feria comercial");
            // The first tap only retries the load and stays on the list; the second opens the
            // viewer.
            Assert.Equal(new[] { "Reintentando cargar Feria comercial." }, avisos);
            Assert.Equal("Imagenes", t.CurrentPage.GetType().Name);
            t.Tap("Feria comercial");
            Assert.Equal("ImagenesVerFotos", t.CurrentPage.GetType().Name);
        }

        [Fact]
        public void UnaFotoDeLaCamaraSeSubeConLaPosicionDelTelefono()
        {
            var t = Galeria();
            t.Set("camera", Archivo("camara.jpg"));
            t.Set("gps", "9.9281,-84.0907");
            // The camera gives camara.jpg, and the GPS fix is what the upload should record.
            t.Tap("camara_btn");
            // Accepting with no name is refused, and the name entry shows the prompt.
            t.Tap("Aceptar");
            Assert.Contains("entry: (Aún no ha especificado el nombre.)", t.Screen());
            // Entries are addressed by their screen number: 2 is the name, 3 the description.
            t.Type(2, "Vitrina iluminada");
            t.Type(3, "Con las luces nuevas.");
            t.Tap("Aceptar");
            // The new image is listed under today's date, ahead of the older ones.
            EnOrden(t.Screen(), DateTime.Today.ToShortDateString(), "Vitrina iluminada", "Vitrina de productos", "Feria comercial");
            var nueva = Imagen("Vitrina iluminada");
            // A camera upload is stored with fuente "1" and the GPS fix as lat and lon; the
            // gallery uploads below are stored with "0".
            Assert.Equal(("2", "2", "Con las luces nuevas.", 9.9281, -84.0907, "1", "2026-12-01 11:00:00"),
                ((string)nueva["rel"], (string)nueva["ref"], (string)nueva["descripcion"], (double)nueva["lat"], (double)nueva["lon"], (string)nueva["fuente"], (string)nueva["fecha"]));
            // The stored base64 must decode to exactly the camera file's bytes.
            Assert.Equal(File.ReadAllBytes(Archivo("camara.jpg")), Convert.FromBase64String((string)nueva["base64"]));
        }

        [Fact]
        public void SinPermisosNoSeAgreganNiSeEditanNiSeBorranImagenes()
        {
            // The "consulta" user tries to add, delete from a selection, edit and delete from the
            // viewer; each try gives one notice, in the order listed below.
            var t = Galeria("consulta");
            t.Tap("camara_btn");
            t.Tap("image Selected");
            t.Tap("Vitrina de productos");
            t.Tap("image borrar");
            // Leaves selection mode so that the next tap opens the viewer.
            t.Tap("Unselect");
            t.Tap("Feria comercial");
            t.Tap("editar.png");
            t.Tap("borrar.png");
            Assert.Equal(new[] { "No cuenta con permisos para agregar nuevas imágenes.", "No cuenta con permisos para eliminar imágenes.",
                "No cuenta con permisos para editar las imágenes.", "No cuenta con permisos para eliminar imágenes." }, avisos);
            // No confirmation is left open, and the Store still has both images.
            Assert.Null(t.Alert);
            Assert.Equal(2, ImagenesDe("2", "2").Count);
        }

        [Fact]
        public void UnPlanEnAprobacionYSinImagenesSoloAvisa()
        {
            // This plan is in approval and has no images, so selecting, adding and opening the map
            // each give only a notice.
            var t = Galeria(seccion: "Planes de Acción", elemento: "Programa de fidelización");
            Assert.Contains("No hay imágenes asociadas", t.Screen());
            t.Tap("image Selected");
            t.Tap("camara_btn");
            t.Tap("mapa_btn");
            Assert.Equal(new[] { "No hay imágenes para seleccionar.", "No puede agregar imágenes, porque el objeto está en el flujo de aprobación.",
                "No hay imágenes para mostrar en el mapa." }, avisos);
            Assert.Equal("Imagenes", t.CurrentPage.GetType().Name);
        }

        [Fact]
        public void SinCamaraOSinConexionNoSeSubeNiSeBorraNada()
        {
            var t = Galeria();
            // Three upload tries fail in turn: no camera, then location denied, then offline after
            // a GPS fix is set.
            t.Set("camera", "none");
            t.Tap("camara_btn");
            t.Set("camera", Archivo("camara.jpg"));
            t.Set("deny", "location");
            t.Tap("camara_btn");
            // An empty value clears the denial.
            t.Set("deny", "");
            t.Set("gps", "9.9281,-84.0907");
            t.Set("offline", "1");
            t.Tap("camara_btn");
            t.Tap("image Selected");
            t.Tap("Vitrina de productos");
            t.Tap("image borrar");
            // The delete is confirmed while still offline, so it fails as well, and both the
            // screen and the Store keep both images.
            t.Answer("Borrar");
            Assert.Equal(new[] { "No hay cámara disponible.", "No fue posible obtener su posición.", "Hubo un problema al subir la imagen al servidor. La imagen fue guardada en la galería.",
                "No se pudo establecer conexión con el servidor, para eliminar la imagen." }, avisos);
            EnOrden(t.Screen(), "Vitrina de productos", "Feria comercial");
            Assert.Equal(2, ImagenesDe("2", "2").Count);
        }

        [Fact]
        public void UnaFotoDeLaGaleriaSeSubeConElLugarYLaFechaDeSuExif()
        {
            var t = Galeria();
            // The gallery photo local.jpg gives the place and date read from its EXIF, and no GPS
            // fix is set.
            t.Set("gallery", Archivo("local.jpg"));
            t.Tap("galeria_btn");
            t.Type(2, "Local alquilado");
            t.Tap("Aceptar");
            var nueva = Imagen("Local alquilado");
            Assert.Equal(("0", "2026-05-15 08:30:00"), ((string)nueva["fuente"], (string)nueva["fecha"]));
            // Coordinates are compared to four decimals.
            Assert.Equal(10.0163, (double)nueva["lat"], 4);
            Assert.Equal(-84.2116, (double)nueva["lon"], 4);
            t.Tap("Local alquilado");
            t.Tap("info.png");
            // The info page joins the capture date and time with a space and shows fuente "0" as
            // "Galería".
            EnOrden(t.Screen(), "Captura:", Dia(5, 15) + " " + Hora(8, 30), "Latitud:", "10.0163", "Fuente:", "Galería");
        }

        [Fact]
        public void LasImagenesSinLugarNoSeUbicanEnElMapa()
        {
            var t = Galeria();
            // grafico.jpg carries no place, so the upload gives one position notice and is stored
            // at 0, 0.
            t.Set("gallery", Archivo("grafico.jpg"));
            t.Tap("galeria_btn");
            t.Type(2, "Gráfico sin lugar");
            t.Tap("Aceptar");
            t.Tap("mapa_btn");
            var pantalla = t.Screen();
            // Map legend rows join name and description with an em dash; the image without a place
            // has no row.
            Assert.Contains("Feria comercial — ", pantalla);
            Assert.DoesNotContain("Gráfico sin lugar", pantalla);
            Assert.Equal(new[] { "No fue posible obtener su posición." }, avisos);
            Assert.Equal((0d, 0d), ((double)Imagen("Gráfico sin lugar")["lat"], (double)Imagen("Gráfico sin lugar")["lon"]));
        }

        [Fact]
        public void LosDatosDeUnaImagenSinLugarNiFechaDicenNoDisponible()
        {
            // This indicator's image has no capture date or place, so the info page shows "No
            // disponible" for each and draws no map.
            var t = Galeria(seccion: "Indicadores", elemento: "Ingresos por ventas");
            t.Tap("Gráfico de ventas");
            t.Tap("info.png");
            var pantalla = t.Screen();
            EnOrden(pantalla, "Captura:", "No disponible", "Latitud:", "No disponible", "Longitud:", "No disponible", "Fuente:", "Welretro.net");
            Assert.DoesNotContain("(map", pantalla);
        }

        [Fact]
        public void ElVisorMuestraLosDatosDeLaImagenYSuLugar()
        {
            var t = Galeria();
            t.Tap("Feria comercial");
            // The viewer caption is name | date - time | description; "2 / 2" shows Feria
            // comercial as the second of two, in date order.
            EnOrden(t.Screen(), "Feria comercial | " + Dia(5, 20) + " - " + Hora(15, 30) + " | Stand de la empresa en la feria.", "2 / 2");
            t.Tap("info.png");
            // The info map is centred on the image's own coordinates and pins it with its name.
            EnOrden(t.Screen(), "Feria comercial", "Captura:", Dia(5, 20) + " " + Hora(15, 30), "Latitud:", "9.9981", "Longitud:", "-84.1165",
                "Fuente:", "Galería", "(map Street, centre 9.9981, -84.1165)", "Feria comercial (9.9981, -84.1165)");
        }

        [Fact]
        public void EditarUnaImagenCambiaSusDatosYSuFotoConSuSello()
        {
            var t = Galeria();
            // The stamp is read before editing, and the edit must leave a different one.
            var sello = (string)Imagen("Vitrina de productos")["stamp"];
            t.Set("gallery", Archivo("local.jpg"));
            t.Tap("Vitrina de productos");
            t.Tap("editar.png");
            // An empty name is refused as it is on upload.
            t.Type(2, "");
            t.Tap("Aceptar");
            Assert.Contains("entry: (Aún no ha especificado el nombre.)", t.Screen());
            // Item 1 is the photo; "Cargar foto" replaces it with the gallery file set above.
            t.Tap(1);
            t.Answer("Cargar foto");
            t.Type(2, "Vitrina renovada");
            t.Type(3, "Con la fachada nueva.");
            t.Tap("Aceptar");
            Assert.Contains("Vitrina renovada | " + DateTime.Today.ToShortDateString(), t.Screen());
            var vitrina = Imagen("Vitrina renovada");
            Assert.NotEqual(sello, (string)vitrina["stamp"]);
            // Source, date and latitude now come from local.jpg's EXIF, the same values as the
            // gallery upload test.
            Assert.Equal(("Con la fachada nueva.", "0", "2026-05-15 08:30:00"), ((string)vitrina["descripcion"], (string)vitrina["fuente"], (string)vitrina["fecha"]));
            Assert.Equal(10.0163, (double)vitrina["lat"], 4);
            Assert.Equal(File.ReadAllBytes(Archivo("local.jpg")), Convert.FromBase64String((string)vitrina["base64"]));
            // A second edit goes with the new stamp, and keeps the picture it does not change.
            t.Tap("editar.png");
            t.Type(2, "Vitrina final");
            t.Tap("Aceptar");
            // vitrina is the Store object found after the first edit; the second edit changes only
            // the name and leaves the source and place from the first.
            Assert.Equal(("Vitrina final", "0", 10.0163), ((string)vitrina["nombre"], (string)vitrina["fuente"], Math.Round((double)vitrina["lat"], 4)));
        }

        [Fact]
        public void BorrarImagenesSeleccionadasLasQuitaDelServidor()
        {
            var t = Galeria();
            t.Tap("image Selected");
            t.Tap("Vitrina de productos");
            t.Tap("Feria comercial");
            // The header counts the selected images.
            Assert.Contains("2 imágenes seleccionadas", t.Screen());
            t.Tap("image borrar");
            // The confirmation repeats that count.
            Assert.Contains("¿Seguro que desea borrar las 2 imágenes seleccionadas?", t.Alert);
            t.Answer("Borrar");
            Assert.Contains("No hay imágenes asociadas", t.Screen());
            // Once both are deleted, no image with rel and ref "2" is left in the Store.
            Assert.Empty(ImagenesDe("2", "2"));
        }

        [Fact]
        public void EnElVisorSoloBorrarQuitaLaImagen()
        {
            var t = Galeria();
            t.Tap("Vitrina de productos");
            t.Tap("borrar.png");
            // Cancelar keeps the image; Borrar removes it, and the viewer moves to the remaining
            // one as "1 / 1".
            t.Answer("Cancelar");
            Assert.Equal(2, ImagenesDe("2", "2").Count);
            t.Tap("borrar.png");
            t.Answer("Borrar");
            EnOrden(t.Screen(), "Feria comercial | ", "1 / 1");
            Assert.Equal(new[] { "Feria comercial" }, ImagenesDe("2", "2").Select(i => (string)i["nombre"]));
        }

        [Fact]
        public void CompartirImagenesEscribeSusArchivosYLosDaAlMenuDeCompartir()
        {
            var t = Galeria();
            t.Tap("image Selected");
            t.Tap("Vitrina de productos");
            t.Tap("Feria comercial");
            t.Tap("image compartir");
            // The share line is "share Imágenes: " followed by the written paths joined with ", ".
            var archivos = DeviceState.Printed.Single(l => l.StartsWith("share ")).Substring("share Imágenes: ".Length).Split(", ");
            // Files are named after the images with ".png", in the order they were selected.
            Assert.Equal(new[] { "Vitrina de productos.png", "Feria comercial.png" }, archivos.Select(Path.GetFileName));
            // The first file holds exactly the bytes of the server's vitrina.jpg.
            Assert.Equal(File.ReadAllBytes(Archivo("vitrina.jpg")), File.ReadAllBytes(archivos[0]));
        }

        [Fact]
        public void ElVisorComparteLaImagenMostradaYSinPermisoAvisa()
        {
            // The first share writes the file, and Back closes the share menu.
            var t = Galeria();
            t.Tap("Feria comercial");
            t.Tap("compartir.png");
            t.Back();
            t.Set("deny", "storage");
            // With storage denied the second share gives only the notice, so there is a single
            // share line.
            t.Tap("compartir.png");
            var linea = DeviceState.Printed.Single(l => l.StartsWith("share "));
            Assert.StartsWith("share Feria comercial: ", linea);
            // The shared file holds exactly the bytes of feria.jpg.
            Assert.Equal(File.ReadAllBytes(Archivo("feria.jpg")), File.ReadAllBytes(linea.Substring("share Feria comercial: ".Length)));
            Assert.Equal(new[] { "No es posible continuar, se desconocen los permisos de privacidad." }, avisos);
        }

        [Fact]
        public void ElMapaMuestraLasImagenesYLaPosicionActual()
        {
            var t = Galeria();
            t.Set("gps", "9.9281,-84.0907");
            t.Tap("mapa_btn");
            // The picker lists the current position first, and the map starts centred on the GPS
            // fix; the legend rows add each image's coordinates.
            EnOrden(t.Screen(), "Posición actual | Vitrina de productos | Feria comercial", "(map Street, centre 9.9281, -84.0907)",
                "Vitrina de productos — Nueva vitrina en la tienda principal. (9.9347, -84.0875)", "Feria comercial — Stand de la empresa en la feria. (9.9981, -84.1165)");
            // Picking an entry in picker 2 recentres the map on it.
            t.Pick(2, "Feria comercial");
            Assert.Contains("(map Street, centre 9.9981, -84.1165)", t.Screen());
            // Satélite changes only the map type and keeps the centre.
            t.Tap("Satélite");
            Assert.Contains("(map Satellite, centre 9.9981, -84.1165)", t.Screen());
            t.Pick(2, "Posición actual");
            Assert.Contains("(map Satellite, centre 9.9281, -84.0907)", t.Screen());
        }
    }
}
