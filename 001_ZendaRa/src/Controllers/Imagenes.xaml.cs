/*
 * Lists, uploads, shares and deletes the pictures attached to one record, all through form posts
 * to a web service. Conexion loads in two passes: it first asks for every picture's metadata
 * without binaries and fills the static imagenes collection with placeholder items, then fetches
 * each picture's bytes one request at a time and updates that item when they arrive. The selection
 * handlers keep the static viewModel's header text in step with the list's selected items, and
 * deletion and sharing both act on that selection. Every request is built from the static
 * identifier properties, so these (and imagenes and viewModel) must be set before any of these
 * methods run; being static, they are shared by every instance of the page.
 */
using ZendaRa.Conexiones;
using ZendaRa.Model;
using ZendaRa.PopUps;
using ZendaRa.ViewModel;
using ExifLib;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.Buttons;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using Xamarin.Essentials;
using PermissionStatus = Xamarin.Essentials.PermissionStatus;
using SelectionMode = Syncfusion.ListView.XForms.SelectionMode;
using Stream = System.IO.Stream;
using Xamarin.Forms;

namespace ZendaRa.Controllers
{
    public partial class Imagenes : ContentPage
    {
        private double pageWidth;
        private GridLayout gridLayout;
        private TapGestureRecognizer imagenBorrarTapped;
        private TapGestureRecognizer imagenCompartirTapped;
        public string Administrador;
        /// <summary>
        /// Conexion sets this to true as soon as the metadata reply is deserialized, before it
        /// looks at how many pictures came back, so an empty result also counts as loaded.
        /// </summary>
        private bool datosCargados = false;
        private PhotoSize Size = PhotoSize.Small;
        private double CalidadFoto = 85;
        public ToolbarItem btnOpciones;

        /// <summary>
        /// RefreshSelection writes TitleInfo, HeaderInfo and IsVisible here on every selection
        /// change, after an upload and after a deletion, so it must be assigned before any of those
        /// happen.
        /// </summary>
        public static ListViewGridLayoutViewModel viewModel
        { get; set; }

        /// <summary>
        /// Conexion and SubirFotoServidor add to this collection and BorrarFotoServidor removes
        /// from it, but none of them creates it, so it must exist before Conexion runs.
        /// </summary>
        public static ObservableCollection<ImagenesViewModel> imagenes
        { get; set; }

        public static String IdImagenSeleccionada
        { get; set; }

        /// <summary>
        /// Sent as v_l_IdRelacion in every request. The upload and delete requests also derive
        /// v_l_Tipo2 from it: "20" gives "4", "5" gives "3", and any other value gives "0".
        /// </summary>
        public static String TipoObjeto
        { get; set; }

        /// <summary>
        /// Only Conexion sends this as v_l_Tipo2; the upload and delete requests compute that field
        /// from TipoObjeto instead.
        /// </summary>
        public static String TipoRelacion2
        { get; set; }

        /// <summary>
        /// IdModelo, IdReferencia and IdReferencia2 go unchanged into the list, binary, upload and
        /// delete requests alike.
        /// </summary>
        public static String IdReferencia
        { get; set; }

        public static String IdReferencia2
        { get; set; }

        public static String IdModelo
        { get; set; }

        public static String IdGrupo
        { get; set; }

        public static String IdModeloSeleccionado
        { get; set; }

        /// <summary>
        /// When true, ImagenBorrarTapped refuses to delete and shows a warning, whatever
        /// PermiteBorrar says.
        /// </summary>
        public static Boolean Propuesto
        { get; set; }

        public static bool PermiteEditar
        { get; set; }

        public static bool PermiteConsultar
        { get; set; }

        public static bool PermiteBorrar
        { get; set; }

        public static bool PermiteCrear
        { get; set; }


        /// <summary>
        /// Being async void, this cannot be awaited by its caller, so its failures are handled
        /// here: an error in the metadata pass shows a message and the retry control, while an
        /// error on one picture's binary only marks that picture.
        /// </summary>
        private async void Conexion()
        {
            try
            {
                // The same endpoint serves both passes; an image id of "0" with the binary flag
                // set to false asks for the metadata of every picture.
                var Metodo = "/wswelretro/wswelretro.asmx/Obtiene_Imagenes_App";
                var Cuerpo = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                    new KeyValuePair<string, string>("v_l_IdRelacion", TipoObjeto),
                    new KeyValuePair<string, string>("v_l_IdReferencia", IdReferencia),
                    new KeyValuePair<string, string>("v_l_Tipo2", TipoRelacion2),
                    new KeyValuePair<string, string>("v_l_Referencia2", IdReferencia2),
                    new KeyValuePair<string, string>("v_l_IDImagen", "0"),
                    new KeyValuePair<string, string>("v_b_RecuperaBinario", "false")
                });

                var conexion = new ConexionWebService();
                var data = JsonConvert.DeserializeObject<ImagenesModelRootObject>
                    (await conexion.ObtieneDatos(Metodo, Cuerpo, "Imágenes"));
                // If the reply lacks data or its picture list, this line throws and the outer
                // catch shows the error message with the retry control.
                var i = data.data.Imagenes.Count;
                datosCargados = true;

                if (i > 0)
                {
                    controles.IsVisible = true;
                    ActIndicador.IsVisible = false;

                    for (int k = 0; k < i; k++)
                    {
                        DateTime metaFecha;
                        // A missing picture date becomes midnight on 1 January 1900, so MetaFecha
                        // and MetaHora always get a value. A date that is present but cannot be
                        // parsed throws and abandons the whole load through the outer catch.
                        if (!string.IsNullOrEmpty(data.data.Imagenes[k].FECHAIMAGEN))
                        {
                            metaFecha = DateTime.Parse(data.data.Imagenes[k].FECHAIMAGEN);
                        }
                        else
                        {
                            metaFecha = DateTime.Parse("1900-01-01T00:00:00");
                        }

                        bool verIconoEnMapa;
                        string latitudImagen = data.data.Imagenes[k].LATITUD.ToString();
                        string longitudImagen = data.data.Imagenes[k].LONGITUD.ToString();
                        // The map icon is hidden only when both coordinates turn into exactly the
                        // text "0"; a text form such as "0.0" counts as a real place.
                        if (latitudImagen == "0" && longitudImagen == "0")
                        {
                            verIconoEnMapa = false;
                        }
                        else
                        {
                            verIconoEnMapa = true;
                        }

                        // The server timestamp must be exactly 14 digits laid out as year, month,
                        // day, hour, minute, second. Any other shape throws, and the outer catch
                        // stops the loop, so items already added stay in the list and the binary
                        // pass never starts.
                        var timeFecha = DateTime.ParseExact(data.data.Imagenes[k].timeStamp, "yyyyMMddHHmmss",
                            System.Globalization.CultureInfo.InvariantCulture);

                        // The source code picks the icon: "1" gives the camera icon, null or empty
                        // gives the logo, and any other value gives the gallery icon. The binary
                        // pass also falls back to this icon when a picture's bytes cannot be
                        // loaded.
                        string icono = "galeria.png";
                        if (data.data.Imagenes[k].FUENTE_IMG == "1")
                        {
                            icono = "camara.png";
                        }
                        else if (string.IsNullOrEmpty(data.data.Imagenes[k].FUENTE_IMG)){ icono = "logo.png"; }

                        // Index is the picture's position in the server's reply. VerIconoCarga
                        // starts true so the item shows as loading until its bytes arrive.
                        var imagenItem = new ImagenesViewModel
                        {
                            Name = data.data.Imagenes[k].Name,
                            FechaImagen = data.data.Imagenes[k].FECHAIMAGEN,
                            MetaFecha = metaFecha.ToShortDateString(),
                            MetaHora = metaFecha.ToShortTimeString(),
                            TimeFecha = timeFecha.ToShortDateString(),
                            TimeHora = timeFecha.ToShortTimeString(),
                            TimeStamp = data.data.Imagenes[k].timeStamp,
                            Index = k,
                            Description = data.data.Imagenes[k].Description,
                            Latitud = latitudImagen,
                            Longitud = longitudImagen,
                            IdUsuario = data.data.Imagenes[k].IDusuario,
                            Id = data.data.Imagenes[k].ID.ToString(),
                            Icono = icono,
                            FuenteImagen = data.data.Imagenes[k].FUENTE_IMG,
                            MostrarEnMapa = verIconoEnMapa,
                            VerIconoCarga = true
                        };

                        // Items are added before any binary is fetched, so the list can show every
                        // entry with its loading state while the bytes download.
                        imagenes.Add(imagenItem);
                    }

                    var ConexionImagen = new ConexionWebService();

                    // The loop walks a snapshot copy, so the collection can change during the
                    // awaits without breaking the enumeration. The snapshot holds every item in
                    // imagenes at that moment, not only those added by this call.
                    foreach (ImagenesViewModel imagen in imagenes.ToList())
                    {
                        try  
                        {
                            // Same fields as the list request, except that it names one picture's
                            // id and asks for its binary; the reply is expected to carry the
                            // base64 text in its first entry.
                            var CuerpoImg = new FormUrlEncodedContent(new[]
                            {
                            new KeyValuePair<string, string>("v_l_IdModelo",IdModelo),
                            new KeyValuePair<string, string>("v_l_IdRelacion",TipoObjeto),
                            new KeyValuePair<string, string>("v_l_IdReferencia",IdReferencia),
                            new KeyValuePair<string, string>("v_l_Tipo2",TipoRelacion2),
                            new KeyValuePair<string, string>("v_l_Referencia2",IdReferencia2),
                            new KeyValuePair<string, string>("v_l_IDImagen",imagen.Id),
                            new KeyValuePair<string, string>("v_b_RecuperaBinario","true")
                            });
                            var data_Img = JsonConvert.DeserializeObject<ImagenesModelRootObject>
                            (await ConexionImagen.ObtieneDatos(Metodo, CuerpoImg, "Imágenes"));

                            // These flags are set before the bytes are decoded. If decoding
                            // throws, the catch below overwrites them, so an item never stays
                            // marked as loaded with no picture.
                            imagen.VerIconoCarga = false;
                            imagen.ErrorAlCargar = false;
                            imagen.ImagenCargada = true;

                            // A null or malformed base64 string throws here, which sends only this
                            // item to the catch below while the loop goes on with the rest.
                            byte[] Base64Stream = Convert.FromBase64String(data_Img.data.Imagenes[0].Imagen);
                            // The factory lambda makes a fresh MemoryStream over the same array
                            // each time the source is read, so the picture can be loaded again.
                            // The raw bytes are kept on the item for sharing.
                            imagen.Imagen = ImageSource.FromStream(() => new MemoryStream(Base64Stream));
                            imagen.Base64Stream = Base64Stream;
                        }
                        catch (Exception)
                        {
                            // A failed picture is marked as an error, shows its source icon
                            // instead and turns on the retry control; the remaining pictures still
                            // load.
                            imagen.ErrorAlCargar = true;
                            imagen.ImagenCargada = false;
                            imagen.VerIconoCarga = false;
                            sfReintentar.IsVisible = true;
                            imagen.Imagen = ImageSource.FromResource(imagen.Icono);
                        }
                    }
                }
                else
                {
                    // With no pictures, the sort control stays hidden and the busy animation
                    // stops, while the indicator area stays visible to hold the "no pictures"
                    // message.
                    controles.IsVisible = true;
                    OrdenarPor.IsVisible = false;
                    ActIndicador.IsVisible = true;
                    BusyIndicator.IsBusy = false;
                    Mensaje.Text = "No hay imágenes asociadas";
                    Mensaje.IsVisible = true;
                }
            }
            catch (Exception)
            {
                // Reached when the metadata request, its deserialization or the parsing of an
                // entry fails.
                BusyIndicator.IsBusy = false;
                Mensaje.Text = "Ocurrió un problema al obtener las imágenes";
                Mensaje.IsVisible = true;
                sfReintentar.IsVisible = true;
                return;
            }
        }


        /// <summary>
        /// Only in multiple-selection mode does this copy the list's added and removed items into
        /// each item's IsSelected flag and refresh the header; in any other mode a selection change
        /// does nothing here.
        /// </summary>
        void ListView_SelectionChanged(object sender, ItemSelectionChangedEventArgs e)
        {
            if (listaImagenes.SelectionMode == SelectionMode.Multiple)
            {
                for (int i = 0; i < e.AddedItems.Count; i++)
                {
                    (e.AddedItems[i] as ImagenesViewModel).IsSelected = true;
                }

                for (int i = 0; i < e.RemovedItems.Count; i++)
                {
                    (e.RemovedItems[i] as ImagenesViewModel).IsSelected = false;
                }
                RefreshSelection();


            }
        }

        /// <summary>
        /// With a selection, the header shows the count with singular or plural wording (1 gives "1
        /// imagen seleccionada", 3 gives "3 imágenes seleccionadas") and the title is cleared. With
        /// none, the prompt title appears only while multiple selection is still on.
        /// </summary>
        void RefreshSelection()
        {

            if (listaImagenes.SelectedItems.Count > 0)
            {
                viewModel.TitleInfo = "";

                viewModel.HeaderInfo = listaImagenes.SelectedItems.Count == 1
                    ? listaImagenes.SelectedItems.Count + " imagen seleccionada"
                    : listaImagenes.SelectedItems.Count + " imágenes seleccionadas";
                viewModel.IsVisible = true;

            }
            else
            {
                if (listaImagenes.SelectionMode == SelectionMode.Multiple)
                {
                    viewModel.TitleInfo = "Seleccionar imágenes";
                    viewModel.HeaderInfo = "";
                    viewModel.IsVisible = false;
                }
                else
                {
                    viewModel.TitleInfo = "";
                    viewModel.HeaderInfo = "";
                    viewModel.IsVisible = false;
                }
            }
        }

        /// <summary>
        /// The checks run in order: first the approval-flow flag, then the delete permission, then
        /// a confirmation naming how many pictures are selected, for example "¿Seguro que desea
        /// borrar las 2 imágenes seleccionadas?".
        /// </summary>
        async void ImagenBorrarTapped()
        {
            if (Propuesto == false)
            {
                if (PermiteBorrar == true)
                {
                    var listI = listaImagenes.SelectedItems;
                    int ItemsSeleccionados = listI.Count();

                    string mensajeConfirmacion;
                    if (ItemsSeleccionados == 1)
                    {
                        mensajeConfirmacion = "¿Seguro que desea borrar la imagen seleccionada?";
                    }
                    else
                    {
                        mensajeConfirmacion = "¿Seguro que desea borrar las " + ItemsSeleccionados +
                                              " imágenes seleccionadas?";
                    }

                    // DisplayActionSheet returns the text of the chosen button, so only choosing
                    // "Borrar" goes on; cancelling or dismissing the sheet returns something else
                    // and nothing is deleted.
                    string deleteAction = await DisplayActionSheet(mensajeConfirmacion, "Cancelar", "Borrar");

                    if (deleteAction == "Borrar")
                    {
                        // Not awaited; BorrarFotoServidor reads the list's current selection
                        // itself, and the selection is still intact at this point.
                        BorrarFotoServidor();
                    }
                }
                else
                {
                    MensajeNotificacion notificacion = new MensajeNotificacion("W", "No cuenta con permisos para eliminar imágenes.");
                    await Navigation.PushPopupAsync(notificacion);
                }
            }
            else
            {
                MensajeNotificacion popUp = new MensajeNotificacion("W", "No es posible eliminar las imágenes, porque el objeto se encuentra dentro del flujo de aprobación.");
                await Navigation.PushPopupAsync(popUp);
            }
        }
        /// <summary>
        /// Writes each selected picture's kept bytes to a "Share" folder under the documents folder
        /// as &lt;Name&gt;.png and hands all those files to the system share sheet in one request.
        /// Any exception, including one from an item whose bytes never loaded, ends the method with
        /// no message.
        /// </summary>
        async void ImagenCompartirTapped()
        {
            try
            {
                // The selection is copied before the permission prompt is awaited, so the pictures
                // shared are the ones selected when the button was tapped.
                var galleryInfo = listaImagenes.SelectedItems.ToList();
                var status = await Permissions.CheckStatusAsync<Permissions.StorageRead>();
                if (status != PermissionStatus.Granted)
                {
                    status = await Permissions.RequestAsync<Permissions.StorageRead>();
                }

                if (status == PermissionStatus.Granted)
                {
                    string ImagesOutPutPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                    ImagesOutPutPath = Path.Combine(ImagesOutPutPath, "Share");

                    // CreateDirectory does nothing if the folder already exists, so repeated
                    // shares reuse the same folder.
                    Directory.CreateDirectory(ImagesOutPutPath);

                    var imagenCompartir = new List<ShareFile>();

                    foreach (ImagenesViewModel imagenShare in galleryInfo)
                    {
                        var imgName = imagenShare.Name;
                        string imgFile = Path.Combine(ImagesOutPutPath, imgName + ".png");
                        byte[] data1 = imagenShare.Base64Stream;

                        // FileMode.Create overwrites any existing file of the same name. Two
                        // selected pictures with the same Name therefore end up as one file on
                        // disk, listed twice in the share request.
                        using (System.IO.FileStream fStream = new System.IO.FileStream(imgFile, FileMode.Create))
                        {
                            int length = data1.Length;

                            fStream.Write(data1, 0, length);
                        }
                        imagenCompartir.Add(new ShareFile(imgFile));
                    }

                    // On an iPad the share sheet opens as a popover that needs an anchor, so a
                    // zero-sized rectangle near the top edge is given there; every other platform
                    // and idiom gets an empty rectangle.
                    await Share.RequestAsync(new ShareMultipleFilesRequest
                    {
                        Title = "Imágenes",
                        Files = imagenCompartir,
                        PresentationSourceBounds = DeviceInfo.Platform == DevicePlatform.iOS && DeviceInfo.Idiom == DeviceIdiom.Tablet
                            ? new System.Drawing.Rectangle(0, 20, 0, 0)
                            : System.Drawing.Rectangle.Empty
                    });
                }
                else if (status != PermissionStatus.Unknown)
                {
                    MensajeNotificacion popup = new MensajeNotificacion("W", "No es posible continuar, se desconocen los permisos de privacidad.");
                    await Navigation.PushPopupAsync(popup);
                }

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Posts a new picture, then adds an item built from the local bytes and the server's
        /// reply, so the uploaded picture is never downloaded again. Any failure, including a reply
        /// in an unexpected shape, adds nothing and shows an error popup.
        /// </summary>
        private async void SubirFotoServidor(string nombre, string descripcion, string longitud,
            string latitud, byte[] imageAsBytes, string FuenteFoto, DateTime FechaImagen)
        {
            try
            {
                controles.IsVisible = false;
                Mensaje.Text = "";
                ActIndicador.IsVisible = true;
                BusyIndicator.IsVisible = true;
                BusyIndicator.IsBusy = true;

                var vtipo = "0";
                if (TipoObjeto == "20")
                {
                    vtipo = "4";
                }
                else if (TipoObjeto == "5")
                {
                    vtipo = "3";
                }

                // The whole image goes as base64 text inside the form body.
                string stringBase64 = Convert.ToBase64String(imageAsBytes);
                var Metodo = "/wswelretro/wswelretro.asmx/ModificarImagen_App";

                // The "s" format writes the date as yyyy-MM-ddTHH:mm:ss with no culture-dependent
                // parts, and v_s_FormatoFecha tells the server which format it is.
                var FechaImag = FechaImagen.ToString("s");
                //Ajustar la coordenada con el punto decimal como separador
                latitud = latitud.Replace(",", ".");
                longitud = longitud.Replace(",", ".");

                var postData = new List<KeyValuePair<string, string>>
                    {
                        new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                        new KeyValuePair<string, string>("v_l_IDImagen", "0"),
                        new KeyValuePair<string, string>("v_l_IdRelacion", TipoObjeto),
                        new KeyValuePair<string, string>("v_l_IdReferencia", IdReferencia),
                        new KeyValuePair<string, string>("v_s_Valor", stringBase64),
                        new KeyValuePair<string, string>("v_l_Tipo2", vtipo),
                        new KeyValuePair<string, string>("v_l_Referencia2", IdReferencia2),
                        new KeyValuePair<string, string>("v_s_Timestamp", "none"),
                        new KeyValuePair<string, string>("v_l_latitud", latitud),
                        new KeyValuePair<string, string>("v_l_longitud", longitud),
                        new KeyValuePair<string, string>("v_s_Nombre", nombre),
                        new KeyValuePair<string, string>("v_s_Descripcion", descripcion),
                        new KeyValuePair<string,   string>("v_b_ActualizaImagen", "false"),
                        new KeyValuePair<string,   string>("v_l_Fuente_Img", FuenteFoto),
                        new KeyValuePair<string,   string>("v_dt_FechaIImagen", FechaImag),
                        new KeyValuePair<string, string>("v_s_FormatoFecha", "s"),
                    };

                // Each key and value is URL-encoded by hand and joined with "&". For example, the
                // base64 characters "+", "/" and "=" become "%2B", "%2F" and "%3D", so the server
                // decodes the picture text unchanged.
                var content = new StringContent(string.Join("&",
                          postData.Select(i => $"{WebUtility.UrlEncode(i.Key)}={WebUtility.UrlEncode(i.Value)}").ToList()),
                          null, "application/x-www-form-urlencoded");

                VerificarDatos Verificacion = new VerificarDatos();
                var result = await Verificacion.VerificaDatosWS(Metodo, content, "Cargar imagen");

                // The reply is split on commas, semicolons or tabs. Part 0 becomes the new item's
                // Id and part 1 its 14-digit timestamp; a reply with fewer than two parts throws
                // when it is read and ends in the catch.
                var newdata 
                    = result.Split(new char[] { ',', ';', '\t' });

                // Taken before the add, so the new item's Index is the next position: with 5
                // pictures already listed it gets 5.
                var orden = imagenes.Count;

                bool verIconoEnMapa;
                // This check uses the coordinates after the comma-to-dot change, the same strings
                // that are stored on the item; "0.0000" (a picture with no place) counts as none.
                if (double.Parse(latitud, System.Globalization.CultureInfo.InvariantCulture) == 0 && double.Parse(longitud, System.Globalization.CultureInfo.InvariantCulture) == 0)
                {
                    verIconoEnMapa = false;
                }
                else
                {
                    verIconoEnMapa = true;
                }

                // Unlike Conexion, there is no logo case here: only "1" gives the camera icon, and
                // every other value, including an empty one, gives the gallery icon.
                string icono = "galeria.png";
                if (FuenteFoto == "1")
                {
                    icono = "camara.png";
                }

                var fechaimagen = DateTime.ParseExact(newdata[1], "yyyyMMddHHmmss",
                        System.Globalization.CultureInfo.InvariantCulture);

                ImagenesViewModel newImagenItem = new ImagenesViewModel()
                {
                    Imagen = ImageSource.FromStream(() => new MemoryStream(imageAsBytes)),
                    Name = nombre,
                    Description = descripcion,
                    MetaFecha = FechaImagen.ToShortDateString(),
                    MetaHora = FechaImagen.ToShortTimeString(),
                    TimeFecha = fechaimagen.ToShortDateString(),
                    TimeHora = fechaimagen.ToShortTimeString(),
                    Index = orden,
                    Id = newdata[0],
                    TimeStamp = newdata[1],
                    Latitud = latitud,
                    Longitud = longitud,
                    Icono = icono,
                    Base64Stream = imageAsBytes,
                    FuenteImagen = FuenteFoto,
                    MostrarEnMapa = verIconoEnMapa,
                    ImagenCargada = true
                };

                imagenes.Add(newImagenItem);

                // The selection is cleared before RefreshSelection runs, so the header shows no
                // count. Multiple selection is still on at that call, so the prompt title appears,
                // which is why the title is cleared again after the mode is switched off.
                OrdenarFotos();
                listaImagenes.SelectedItems.Clear();
                RefreshSelection();
                listaImagenes.SelectionMode = SelectionMode.None;
                viewModel.TitleInfo = "";

                OrdenarPor.IsVisible = true;
                ActIndicador.IsVisible = false;
                BusyIndicator.IsBusy = false;
                controles.IsVisible = true;

            }
            catch (Exception)
            {
                // Restores the page based on whether any pictures remain listed, then reports the
                // upload error.
                if (imagenes.Count > 0)
                {
                    controles.IsVisible = true;
                    OrdenarPor.IsVisible = true;
                    listaImagenes.IsVisible = true;
                    ActIndicador.IsVisible = false;
                }
                else
                {
                    controles.IsVisible = true;
                    OrdenarPor.IsVisible = false;
                    BusyIndicator.IsVisible = false;
                    Mensaje.Text = "No hay imágenes asociadas";
                }

                MensajeNotificacion popUp = new MensajeNotificacion("E", "Ocurrió un problema al cargar la imagen al servidor.");
                await Navigation.PushPopupAsync(popUp);
            }
        }

        /// <summary>
        /// Checks connectivity before touching the list. When online, each selected picture is
        /// removed from the local list first and then deleted on the server with its id and
        /// timestamp, one request at a time.
        /// </summary>
        private async void BorrarFotoServidor()
        {
            //Verificar conexión a internet
            if (CrossConnectivity.Current.IsConnected == true)
            {
                try
                {
                    controles.IsVisible = false;
                    Mensaje.Text = "";
                    ActIndicador.IsVisible = true;
                    BusyIndicator.IsVisible = true;
                    BusyIndicator.IsBusy = true;

                    // A snapshot copy, because removing items from imagenes can change the list's
                    // selection while the loop is still running.
                    var itemsSeleccionados = listaImagenes.SelectedItems.ToList();

                    foreach (ImagenesViewModel imagen in itemsSeleccionados)
                    {
                        //Se elimina de la lista
                        if (imagenes.Contains(imagen))
                        {
                            // The local removal happens before the server call. If a request
                            // throws, the pictures already handled and the current one are gone
                            // from the list, while later ones stay untouched and the catch shows
                            // an error.
                            imagenes.Remove(imagen);
                        }

                        //Se llama a la función para borrar del server
                        var vtipo = "0";
                        if (TipoObjeto == "20")
                        {
                            vtipo = "4";
                        }
                        else if (TipoObjeto == "5")
                        {
                            vtipo = "3";
                        }

                        var Metodo = "/wswelretro/wswelretro.asmx/Eliminar_Imagen_App";
                        var postData = new List<KeyValuePair<string, string>>
                        {
                            new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                            new KeyValuePair<string, string>("v_l_IDImagen", imagen.Id),
                            new KeyValuePair<string, string>("v_l_IdRelacion", TipoObjeto),
                            new KeyValuePair<string, string>("v_l_IdReferencia", IdReferencia),
                            new KeyValuePair<string, string>("v_l_Tipo2", vtipo),
                            new KeyValuePair<string, string>("v_l_Referencia2", IdReferencia2),
                            new KeyValuePair<string, string>("v_s_Timestamp", imagen.TimeStamp),
                        };

                        var content = new StringContent(string.Join("&",
                                postData.Select(i => $"{WebUtility.UrlEncode(i.Key)}={WebUtility.UrlEncode(i.Value)}").ToList()),
                                null, "application/x-www-form-urlencoded");

                        VerificarDatos Verificacion = new VerificarDatos();
                        var result = await Verificacion.VerificaDatosWS(Metodo, content, "Eliminar imagen");
                    }

                    // Same order as after an upload: clear the selection, refresh the header,
                    // leave multiple-selection mode, then clear the prompt title that the refresh
                    // set while the mode was still on.
                    listaImagenes.SelectedItems.Clear();
                    RefreshSelection();

                    listaImagenes.SelectionMode = SelectionMode.None;
                    viewModel.TitleInfo = "";

                    // The select button gets back a 40×40 image whose string source "Selected" is
                    // turned into an image source by implicit conversion.
                    var eliminarimagen = new Image();
                    eliminarimagen.Source = "Selected";
                    eliminarimagen.HeightRequest = 40;
                    eliminarimagen.WidthRequest = 40;
                    eliminarimagen.HorizontalOptions = LayoutOptions.Center;
                    eliminarimagen.VerticalOptions = LayoutOptions.Center;
                    btnSeleccionar.Content = eliminarimagen;

                    ActIndicador.IsVisible = false;
                    BusyIndicator.IsBusy = false;
                    controles.IsVisible = true;

                    // Once the last picture is gone, the options area stays visible and the "no
                    // pictures" message is shown in place of the list.
                    if (imagenes.Count > 0)
                    {
                        listaImagenes.IsVisible = true;
                        OrdenarPor.IsVisible = true;
                        ActIndicador.IsVisible = false;
                    }
                    else
	                {
                        OpcionesImagenes.IsVisible = true;
                        ActIndicador.IsVisible = true;
                        BusyIndicator.IsVisible = false;
                        BusyIndicator.IsBusy = false;
                        Mensaje.Text = "No hay imágenes asociadas";
                    }

                }
                catch (Exception)
                {
                    ActIndicador.IsVisible = false;
                    controles.IsVisible = true;

                    MensajeNotificacion popUp = new MensajeNotificacion("E", "Hubo un problema al eliminar la imagen del servidor.");
                    await Navigation.PushPopupAsync(popUp);
                }
            }
            else
            {
                // With no connection, nothing is removed and no request is sent; the list stays as
                // it was and an error popup explains why.
                BusyIndicator.IsVisible = false;
                listaImagenes.IsVisible = true;
                MensajeNotificacion popUp = new MensajeNotificacion("E", "No se pudo establecer conexión con el servidor, para eliminar la imagen.");
                await Navigation.PushPopupAsync(popUp);
            }
        }
    }
}
