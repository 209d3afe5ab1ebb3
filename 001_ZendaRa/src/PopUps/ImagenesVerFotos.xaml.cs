/*
 * A popup page shows the shared image list in a rotator and lets the user share, edit, inspect or
 * delete the image currently shown. Every action finds its image by rotator.SelectedIndex in
 * Controllers.Imagenes.imagenes, the same list instance the constructor binds to the rotator.
 * Delete and edit send form-encoded requests through VerificarDatos.VerificaDatosWS, using the
 * model and reference ids the constructor copies from Controllers.Imagenes. Editing first opens a
 * DatosImagen popup. Its Button1 handler checks the name, closes the popup and calls
 * SubirFotoServidor, which writes the server's reply back into the selected list entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net;
using Syncfusion.SfRotator.XForms;
using System.IO;
using ZendaRa.Conexiones;
using ZendaRa.ViewModel;
using Rg.Plugins.Popup.Extensions;
using System.Globalization;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace ZendaRa.PopUps
{
    public partial class ImagenesVerFotos
    {
        /// <summary>
        /// Copied from Controllers.Imagenes in the constructor and sent unchanged with every delete
        /// and modify request.
        /// </summary>
        string IdModelo;
        string IdReferencia;
        string IdReferencia2;
        /// <summary>
        /// Static, so every instance of this page shares it, and each new instance's constructor
        /// overwrites it with Controllers.Imagenes.TipoObjeto.
        /// </summary>
        static string TipoObjeto { get; set; }
        public static Xamarin.Forms.Image Imagen;
        string IdGrupo;

        private async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        void btnCompartir_Clicked(object sender, EventArgs e)
        {
            Compartir();

        }

        /// <summary>
        /// The editor opens only when Controllers.Imagenes.PermiteEditar is set. Otherwise the user
        /// gets a warning popup and nothing else happens.
        /// </summary>
        async void btnEditar_Clicked(object sender, EventArgs e)
        {
            if (Controllers.Imagenes.PermiteEditar)
            {
                Editar();
            }
            else
            {
                var NotificacionMsj = new MensajeNotificacion("W", "No cuenta con permisos para editar las imágenes.");
                await Navigation.PushPopupAsync(NotificacionMsj, true);
            }
        }

        void btnInformacion_Clicked(object sender, EventArgs e)
        {
            Ver_Metadata();
        }
        /// <summary>
        /// DisplayActionSheet returns the text of the button that was tapped. Only "Borrar" goes on
        /// to the server call; "Cancelar" or dismissing the sheet does nothing.
        /// </summary>
        async void btnBorrar_Clicked(object sender, EventArgs e)
        {
            if (Controllers.Imagenes.PermiteBorrar)
            {
                string message = "¿Seguro que desea borrar la imagen seleccionada?";
                var resultado = await DisplayActionSheet(
                    message,
                    "Cancelar",
                    "Borrar");

                if (resultado == "Borrar")
                    BorrarFotoServidor();
            }
            else
            {
                var NotificacionMsj = new MensajeNotificacion("W", "No cuenta con permisos para eliminar imágenes.");
                await Navigation.PushPopupAsync(NotificacionMsj, true);
            }
        }

        /// <summary>
        /// Deletes the image shown in the rotator on the server and then removes it from the shared
        /// list. With no connection, the method only shows an error popup.
        /// </summary>
        async void BorrarFotoServidor()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    var appIndex = rotator.SelectedIndex;//identificador de la imagen que fue seleccionada, viene en viewmodel
                    var IdSeleccionado = Controllers.Imagenes.imagenes[appIndex].Id;
                    var timestamp = Controllers.Imagenes.imagenes[appIndex].TimeStamp;
                    // Maps TipoObjeto to the secondary type sent as v_l_Tipo2: "20" gives "4", "5"
                    // gives "3", and any other value keeps "0". SubirFotoServidor applies the same
                    // mapping.
                    var TipoObjeto2 = "0";

                    if (object.Equals(TipoObjeto, "20"))
                        TipoObjeto2 = "4";
                    if (object.Equals(TipoObjeto, "20"))
                        TipoObjeto2 = "4";

                    if (object.Equals(TipoObjeto, "5"))
                        TipoObjeto2 = "3";


                    string requestUriString =
                                     "/wswelretro/wswelretro.asmx/Eliminar_Imagen_App";

                    // The keys are the form field names the web method reads. v_l_IdRelacion
                    // carries TipoObjeto itself, while v_l_Tipo2 carries the mapped value.
                    var parameters = new[]
               {
                                new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                                new KeyValuePair<string, string>("v_l_IDImagen", IdSeleccionado),
                                new KeyValuePair<string, string>("v_l_IdRelacion", TipoObjeto),
                                new KeyValuePair<string, string>("v_l_IdReferencia", IdReferencia),
                                new KeyValuePair<string, string>("v_l_Tipo2", TipoObjeto2),
                                new KeyValuePair<string, string>("v_l_Referencia2", IdReferencia2),
                                new KeyValuePair<string, string>("v_s_Timestamp", timestamp)
                            };

                    // Each key and value is URL-encoded and the pairs are joined with "&". For
                    // example, a value "a b&c" is sent as "a+b%26c".
                    var data = string.Join("&"
                        , parameters.Select(i => WebUtility.UrlEncode(i.Key) + "=" + WebUtility.UrlEncode(i.Value))
                   );

                    var content = new StringContent(data, null, "application/x-www-form-urlencoded");

                    var conexion = new VerificarDatos();

                    // The reply is not inspected here. If the call throws, the catch shows the
                    // error popup and the list is left unchanged.
                    await conexion.VerificaDatosWS(requestUriString, content, "Eliminar imagen");

                    // The entry is removed by Id rather than by index. Single throws when no
                    // entry, or more than one entry, has that Id, and this lands in the catch
                    // below.
                    Controllers.Imagenes.imagenes.Remove(Controllers.Imagenes.imagenes.Where(i => i.Id == IdSeleccionado).Single());

                    // Once the last image is gone, the empty-list message is set and the page is
                    // popped.
                    if (Controllers.Imagenes.imagenes.Count == 0)
                    {
                        Mensaje.Text = "No hay imágenes asociadas";
                        await Navigation.PopAsync();
                    }
                }
                catch (Exception)
                {
                    ActIndicador.IsVisible = false;
                    var NotificacionMsj = new MensajeNotificacion("E", "Hubo un problema al eliminar la imagen del servidor.");
                    await Navigation.PushPopupAsync(NotificacionMsj, true);

                }
            }
            else
            {
                var NotificacionMsj = new MensajeNotificacion("E", "No se pudo establecer conexión con el servidor, para eliminar la imagen.");
                await Navigation.PushPopupAsync(NotificacionMsj, true);
            }
        }

        /// <summary>
        /// Writes the selected image's bytes to a "Share" folder under the documents folder and
        /// opens the system share sheet for that file. A file is written only after storage-read
        /// permission is granted, whether it was already held or granted after asking.
        /// </summary>
        async void Compartir()
        {
            try
            {
                var estado = await Permissions.CheckStatusAsync<Permissions.StorageRead>();

                if (estado != PermissionStatus.Granted)
                    estado = await Permissions.RequestAsync<Permissions.StorageRead>();

                if (estado == PermissionStatus.Granted)
                {
                    var nombreImagen = Controllers.Imagenes.imagenes[rotator.SelectedIndex].Name;
                    var carpeta = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Share");
                    Directory.CreateDirectory(carpeta);
                    // The file name is the image Name plus ".png". FileMode.Create overwrites an
                    // earlier file with the same name, so sharing the same image twice reuses one
                    // file.
                    var archivo = Path.Combine(carpeta, nombreImagen + ".png");
                    byte[] bytesImagen = Controllers.Imagenes.imagenes[rotator.SelectedIndex].Base64Stream;

                    using (var stream = new FileStream(archivo, FileMode.Create))
                    {
                        stream.Write(bytesImagen, 0, bytesImagen.Length);
                    }

                    // On iOS tablets the share sheet needs an anchor, so a zero-size rectangle at
                    // (0, 20) is passed. Every other device gets Rectangle.Empty.
                    await Share.RequestAsync(new ShareFileRequest
                    {
                        Title = nombreImagen,
                        File = new ShareFile(archivo),
                        PresentationSourceBounds = DeviceInfo.Platform == DevicePlatform.iOS && DeviceInfo.Idiom == DeviceIdiom.Tablet
                            ? new System.Drawing.Rectangle(0, 20, 0, 0)
                            : System.Drawing.Rectangle.Empty
                    });
                }
                else if (estado != PermissionStatus.Unknown)
                {
                    var NotificacionMsj = new MensajeNotificacion("W", "No es posible continuar, se desconocen los permisos de privacidad.");
                    await Navigation.PushPopupAsync(NotificacionMsj, true);
                }
            }
            catch (Exception ex)
            {
                var NotificacionMsj = new MensajeNotificacion("W", "Ocurrió este problema: " + ex.ToString());
                await Navigation.PushPopupAsync(NotificacionMsj, true);
            }
        }

        //Metodo que permite la edición de las imagenes que han sido cargadas en el proyecto, se hacen las respectivas 
        // validaciones.
        async void Editar()
        {
            // The selected image's current values are captured here as defaults. They are sent
            // unchanged unless the popup reports that the picture itself was replaced.
            if (CrossConnectivity.Current.IsConnected)
            {
                var latitud = Controllers.Imagenes.imagenes[rotator.SelectedIndex].Latitud.ToString();
                var longitud = Controllers.Imagenes.imagenes[rotator.SelectedIndex].Longitud.ToString();
                var idImagen = Controllers.Imagenes.imagenes[rotator.SelectedIndex].Id;
                var timestamp = Controllers.Imagenes.imagenes[rotator.SelectedIndex].TimeStamp;
                byte[] imageAsBytes = null;
                var fuenteFoto = Controllers.Imagenes.imagenes[rotator.SelectedIndex].FuenteImagen;
                var FechaImagen = Controllers.Imagenes.imagenes[rotator.SelectedIndex].FechaImagen;

                // Starts at 1900-01-01 00:00:00 and stays there when the picture is not replaced.
                // Ver_Metadata shows any date containing "1900" as not available.
                DateTime Date = DateTime.ParseExact("1900:01:01 00:00:00", "yyyy:MM:dd HH:mm:ss",
                                    CultureInfo.InvariantCulture);

                DatosImagen datos;
                datos = new DatosImagen();
                // Tapping outside the popup does not close it, so the user has to leave through
                // its own controls.
                datos.CloseWhenBackgroundIsClicked = false;

                datos.Imagen.Source = Controllers.Imagenes.imagenes[rotator.SelectedIndex].Imagen;
                datos.LblTitle.Text = "Toque la imagen para cambiarla";
                datos.permiteEditar = true;
                datos.EntNombre.Text = Controllers.Imagenes.imagenes[rotator.SelectedIndex].Name;
                datos.EntDesc.Text = Controllers.Imagenes.imagenes[rotator.SelectedIndex].Description;
                await Navigation.PushPopupAsync(datos, true);

                //evento que se encarga de re-enviar los datos de la imagen al ws para su actualización
                datos.Button1.Clicked += async (s, a) =>
                {
                    // An empty or whitespace name shakes the page and turns the placeholder into a
                    // red prompt. The popup stays open so the user can fix it.
                    if ((string.IsNullOrWhiteSpace(datos.EntNombre.Text) || string.IsNullOrEmpty(datos.EntNombre.Text)))
                    {
                        ShakeShakeShake();
                        datos.EntNombre.PlaceholderColor = Xamarin.Forms.Color.Red;
                        datos.EntNombre.Placeholder = "Aún no ha especificado el nombre.";
                    }

                    else
                    {
                        var nombre = datos.EntNombre.Text;
                        var descripcion = datos.EntDesc.Text;
                        // Captured into the outer local, then forwarded to SubirFotoServidor,
                        // which encodes it as base64 only when it is not null.
                        imageAsBytes = datos.imageAsBytes;

                        var cambioImagen = datos.cambioImagen;

                        // cambioImagen is a string compared to "true". Only then do the date,
                        // coordinates and source come from the popup; otherwise the captured
                        // defaults are used. The same string is sent to the server as
                        // v_b_ActualizaImagen.
                        if (object.Equals(cambioImagen, "true"))
                        {
                            Date = datos.Date;
                            latitud = datos.latitud;
                            longitud = datos.longitud;
                            fuenteFoto = datos.fuenteImagen;
                        }
                        // The popup closes before the upload. SubirFotoServidor is async void, so
                        // it runs without being awaited and reports its own errors.
                        await Navigation.PopPopupAsync(true);
                        SubirFotoServidor(nombre, descripcion, longitud, latitud, idImagen, timestamp, imageAsBytes, fuenteFoto, Date, cambioImagen);

                    }

                };
            }
            else
            {
                // With no connection the editor popup is never opened, and only the error
                // notification is shown.
                BusyIndicator.IsVisible = false;
                var NotificacionMsj = new MensajeNotificacion("E", "No hay conexión a internet.");
                await Navigation.PushPopupAsync(NotificacionMsj, true);
            }
        }

        /// <summary>
        /// Shakes the whole page sideways at 15, 10 and 5 units in each direction, 50 ms per step,
        /// which is six steps or about 300 ms. It then resets TranslationX to 0 so the page ends
        /// where it started.
        /// </summary>
        async void ShakeShakeShake()
        {
            uint timeout = 50;
            await this.TranslateTo(-15, 0, timeout);
            await this.TranslateTo(15, 0, timeout);
            await this.TranslateTo(-10, 0, timeout);
            await this.TranslateTo(10, 0, timeout);
            await this.TranslateTo(-5, 0, timeout);
            await this.TranslateTo(5, 0, timeout);
            TranslationX = 0;
        }

        /// <summary>
        /// Turns the selected image's stored fields into display text for a MetadatosImagen popup.
        /// Coordinates and capture date that read as empty become "No disponible".
        /// </summary>
        async void Ver_Metadata()
        {
            var appIndex = rotator.SelectedIndex;//identificador de la imagen que fue seleccionada, viene en viewmodel

            var Icono = Controllers.Imagenes.imagenes[appIndex].Icono;
            var nombreImagen = Controllers.Imagenes.imagenes[appIndex].Name;
            var latitudMetadata = Controllers.Imagenes.imagenes[appIndex].Latitud;
            var longitudMetadata = Controllers.Imagenes.imagenes[appIndex].Longitud;
            var IdSeleccionado = Controllers.Imagenes.imagenes[appIndex].Id;
            var fechaMetadata = Controllers.Imagenes.imagenes[appIndex].MetaFecha;
            var horaMetadata = Controllers.Imagenes.imagenes[appIndex].MetaHora;
            var UltimaModificacionFecha = Controllers.Imagenes.imagenes[appIndex].TimeFecha;
            var UltimaModificacionHora = Controllers.Imagenes.imagenes[appIndex].TimeHora;
            var timestamp = Controllers.Imagenes.imagenes[appIndex].TimeStamp;
            string fechaUltimaMod, fechaImagen;
            bool MapaDisponible;
            String fuente = "Cámara";

            // The source label comes from the icon file name: "galeria" means gallery, "logo"
            // gives the site label, and anything else counts as camera. SubirFotoServidor sets
            // Icono to "camara.png" or "galeria.png", which keeps this lookup in step.
            if (Icono.Contains("galeria"))
            {
                fuente = "Galería";
            }
            else if (Icono.Contains("logo"))
            {
                fuente = "Welretro.net";
            }

            // Coordinates that read as zero ("0" from the server, "0.0000" after an upload) are
            // treated as unknown. MapaDisponible is passed straight into MapaVisible.
            if (double.Parse(longitudMetadata, CultureInfo.InvariantCulture) == 0 && double.Parse(latitudMetadata, CultureInfo.InvariantCulture) == 0)
            {
                MapaDisponible = false;
                latitudMetadata = "No disponible";
                longitudMetadata = "No disponible";

            }
            else
            {
                MapaDisponible = true;
            }

            // This is a substring check. Any capture date text containing "1900" or "0001" counts
            // as unknown, which covers the 1900-01-01 default Editar sends when the picture is
            // unchanged.
            if (fechaMetadata.Contains("1900") || fechaMetadata.Contains("0001"))
            {
                fechaImagen = "No disponible";
            }
            else
            {
                fechaImagen = fechaMetadata + "\n" + horaMetadata;
            }

            // The upload date is always shown. SubirFotoServidor refreshes TimeFecha and TimeHora
            // from the server timestamp after each modification.
            fechaUltimaMod = UltimaModificacionFecha + "\n" + UltimaModificacionHora;


            var datosRecuperados = new MetadataFotos()
            {
                Titulo = nombreImagen,
                Fecha = fechaImagen,
                Subida = fechaUltimaMod,
                Latitud = latitudMetadata,
                Longitud = longitudMetadata,
                MapaVisible = MapaDisponible,
                Tipo = fuente,
            };

            MetadatosImagen md;
            md = new MetadatosImagen(datosRecuperados);
            md.CloseWhenBackgroundIsClicked = false;
            await Navigation.PushPopupAsync(md, true);
        }

        //Metodo para la subida de Imagenes al servidor.
        async void SubirFotoServidor(string nombre, string descripcion, string longitud, string latitud, string idImagen, string timestamp, byte[] imageAsBytes, string FuenteImagen, DateTime Fecha, string cambioImagen)
        {

            try
            {

                // The rotator is hidden behind the busy indicator during the request. Both the
                // success path and the catch restore it.
                ActIndicador.IsVisible = true;
                BusyIndicator.IsBusy = true;
                rotator.IsVisible = false;
                BusyIndicator.Title = "Sincronizando con el servidor";
                var TipoObjeto2 = "0";

                if (object.Equals(TipoObjeto, "20"))
                    TipoObjeto2 = "4";
                if (object.Equals(TipoObjeto, "5"))
                    TipoObjeto2 = "3";

                // Decimal commas become dots, so a culture-formatted "19,4326" is sent as
                // "19.4326". The same normalized text is also stored back into the list entry.
                latitud = latitud.Replace(",", ".");
                longitud = longitud.Replace(",", ".");
                string base64ImageRepresentation = null;

                // When the picture was not replaced, the bytes are null and this stays null.
                // UrlEncode then yields null, and the field is sent as "v_s_Valor=" with no value.
                if (imageAsBytes != null)
                    base64ImageRepresentation = Convert.ToBase64String(imageAsBytes);

                string requestUriString =
                                 "/wswelretro/wswelretro.asmx/ModificarImagen_App";

                //si las coordenadas son 0, se guardan las coordenadas por default del servidor
                if (object.Equals(latitud, "0") && object.Equals(longitud, "0"))
                {
                    latitud = "0.0000";
                    longitud = "0.0000";
                }

                // The image date is formatted with "dd/MM/yyyy HH:mm:ss", and that same pattern is
                // sent in v_s_FormatoFecha so the server can parse the date.
                var parameters = new[]
                {
                                new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                                new KeyValuePair<string, string>("v_l_IDImagen", idImagen),
                                new KeyValuePair<string, string>("v_l_IdRelacion", TipoObjeto),
                                new KeyValuePair<string, string>("v_l_IdReferencia", IdReferencia),
                                new KeyValuePair<string, string>("v_s_Valor", base64ImageRepresentation),
                                new KeyValuePair<string, string>("v_l_Tipo2", TipoObjeto2),
                                new KeyValuePair<string, string>("v_l_Referencia2", IdReferencia2),
                                new KeyValuePair<string, string>("v_s_Timestamp", timestamp),
                                new KeyValuePair<string, string>("v_l_latitud", latitud),
                                new KeyValuePair<string, string>("v_l_longitud", longitud),
                                new KeyValuePair<string, string>("v_s_Nombre", nombre),
                                new KeyValuePair<string, string>("v_s_Descripcion", descripcion),
                                new KeyValuePair<string, string>("v_b_ActualizaImagen", cambioImagen),
                                new KeyValuePair<string, string>("v_l_Fuente_Img", FuenteImagen),
                                new KeyValuePair<string, string>("v_dt_FechaIImagen", Fecha.ToString("dd/MM/yyyy HH:mm:ss")),
                                new KeyValuePair<string, string>("v_s_FormatoFecha",  "dd/MM/yyyy HH:mm:ss"),

                };
         

                var data = string.Join("&"
                        , parameters.Select(i => WebUtility.UrlEncode(i.Key) + "=" + WebUtility.UrlEncode(i.Value)));

                var content = new StringContent(data, null, "application/x-www-form-urlencoded");

                var conexion = new VerificarDatos();

                string resultadoEnvio = await conexion.VerificaDatosWS(requestUriString, content, "Modificar foto");

                char[] delimiters = new char[] { ',', ';', '\t' };
                // The reply is split on commas, semicolons and tabs. The first part is read as the
                // new image Id and the second as a yyyyMMddHHmmss timestamp. A reply with fewer
                // than two parts, or a timestamp in another format, throws into the catch before
                // the list entry is touched.
                string[] parts = resultadoEnvio.Split(delimiters);
                var fichero = "galeria.png";


                // A source of "1" gives the camera icon and any other value the gallery icon.
                // Ver_Metadata later turns the icon back into its source label.
                if (object.Equals(FuenteImagen, "1"))
                    fichero = "camara.png";

                DateTime time = DateTime.ParseExact(parts[1], "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
                // The entry is updated in place at the current SelectedIndex, including replacing
                // its Id with the one the server returned.
                Controllers.Imagenes.imagenes[rotator.SelectedIndex].Name = nombre;
                Controllers.Imagenes.imagenes[rotator.SelectedIndex].Description = descripcion;
                Controllers.Imagenes.imagenes[rotator.SelectedIndex].Id = parts[0];
                Controllers.Imagenes.imagenes[rotator.SelectedIndex].TimeStamp = parts[1];
                Controllers.Imagenes.imagenes[rotator.SelectedIndex].TimeFecha = time.ToShortDateString();
                Controllers.Imagenes.imagenes[rotator.SelectedIndex].TimeHora = time.ToShortTimeString();
                Controllers.Imagenes.imagenes[rotator.SelectedIndex].Latitud = latitud;
                Controllers.Imagenes.imagenes[rotator.SelectedIndex].Longitud = longitud;
                Controllers.Imagenes.imagenes[rotator.SelectedIndex].Icono = fichero;
                Controllers.Imagenes.imagenes[rotator.SelectedIndex].FuenteImagen = FuenteImagen;

                // The replacement picture is built from the uploaded bytes. The factory creates a
                // new MemoryStream each time the source is read, and the capture date shown in the
                // metadata popup is taken from Fecha.
                if (object.Equals(cambioImagen, "true"))
                {
                    //otorgar la nueva imagen
                    Controllers.Imagenes.imagenes[rotator.SelectedIndex].Imagen = Xamarin.Forms.ImageSource.FromStream(() => new MemoryStream(imageAsBytes));
                    Controllers.Imagenes.imagenes[rotator.SelectedIndex].MetaFecha = Fecha.ToShortDateString();
                    Controllers.Imagenes.imagenes[rotator.SelectedIndex].MetaHora = Fecha.ToShortTimeString();
                }

                ActIndicador.IsVisible = false;
                BusyIndicator.IsBusy = false;
                rotator.IsVisible = true;

              

            }
            catch (Exception)
            {
              
                // Restores the same UI state as the success path before telling the user that the
                // modification failed.
                ActIndicador.IsVisible = false;
                BusyIndicator.IsBusy = false;
                rotator.IsVisible = true;
                var NotificacionMsj = new MensajeNotificacion("E", "Hubo un problema al modificar la imagen en el servidor.");
                await Navigation.PushPopupAsync(NotificacionMsj, true);

            }
        }

        void Handle_SelectedIndexChanged(object sender, SelectedIndexChangedEventArgs e)
        {

        }

        void rotator_ItemTapped(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Copies the ids and type from Controllers.Imagenes and binds the rotator to the shared
        /// list. It then selects the entry whose Id equals the argument. If no entry matches,
        /// SelectedIndex keeps the rotator's default; if several match, the last one wins.
        /// </summary>
        public ImagenesVerFotos(String IdSeleccionado)//constructor de la clase, recibe el id de la imagen seleccionada
        {
            InitializeComponent();

            TipoObjeto = Controllers.Imagenes.TipoObjeto;
            IdModelo = Controllers.Imagenes.IdModelo;
            IdReferencia = Controllers.Imagenes.IdReferencia;
            IdReferencia2 = Controllers.Imagenes.IdReferencia2;

            rotator.ItemsSource = Controllers.Imagenes.imagenes;
            rotator.BindingContext = Controllers.Imagenes.imagenes;
            IdGrupo = Controllers.Imagenes.IdGrupo;

            for (var i = 0; i < Controllers.Imagenes.imagenes.Count; i++)
            {
                if (object.Equals(Controllers.Imagenes.imagenes[i].Id, IdSeleccionado))
                {

                    rotator.SelectedIndex = i;
                }

            }
        }
    }
}
