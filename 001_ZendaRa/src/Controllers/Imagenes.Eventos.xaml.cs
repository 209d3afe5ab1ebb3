/*
 * Runs the image gallery page for one object, identified by fields such as IdModelo, TipoObjeto
 * and IdReferencia. Taps on grid items open the photo viewer, or download again an image that
 * failed to load. Menu choices and buttons switch the list into multiple selection and back, open
 * the map, or start a camera or gallery capture. Both capture paths gather a date, coordinates and
 * the image bytes, ask for a name in a DatosImagen popup, and pass everything to SubirFotoServidor
 * with origin code "1" for the camera or "0" for the gallery. These handlers share the page state:
 * imagenes, listaImagenes.SelectionMode, viewModel.TitleInfo and the visibility of OrdenarPor.
 */
using ZendaRa.Conexiones;
using ZendaRa.Model;
using ZendaRa.PopUps;
using ZendaRa.ViewModel;
using ExifLib;
using FFImageLoading.Forms;
using Newtonsoft.Json;
using Plugin.Geolocator;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.Buttons;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Rg.Plugins.Popup.Extensions;
using Plugin.Connectivity;
using SelectionMode = Syncfusion.ListView.XForms.SelectionMode;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;
using SelectionChangedEventArgs = Syncfusion.XForms.Buttons.SelectionChangedEventArgs;

namespace ZendaRa.Controllers
{
    public partial class Imagenes : ContentPage
    {
        async void Ver_Detalle(object sender, ItemTappedEventArgs e)
        {
            // The LoadMore row and the date group headers carry no image, so they are ignored.
            if (e.ItemType != ItemType.LoadMore && e.ItemType != ItemType.GroupHeader)
            {
                // The tapped row's data is treated as an ImagenesViewModel, and its ImagenCargada
                // and ErrorAlCargar flags decide whether to open the viewer or retry the download.
                var ImagenSeleccionada = e.ItemData as ImagenesViewModel;
                if (ImagenSeleccionada.ImagenCargada)
                {
                    // In multiple selection mode a tap is left to the selection, so the viewer
                    // does not open.
                    if (listaImagenes.SelectionMode != SelectionMode.Multiple)
                    {                        
                        // The Id is stored in the IdImagenSeleccionada field and is also passed to
                        // ImagenesVerFotos.
                        IdImagenSeleccionada = ImagenSeleccionada.Id;
                        await Navigation.PushAsync(new ImagenesVerFotos(IdImagenSeleccionada));
                    }
                }
                else if (ImagenSeleccionada.ErrorAlCargar)
                {
                    // The notice is pushed before the request starts, so the user sees that a
                    // retry is under way while the download runs.
                    MensajeNotificacion mensaje = new MensajeNotificacion("N", "Reintentando cargar " + ImagenSeleccionada.Name + ".");
                    await Navigation.PushPopupAsync(mensaje);
                    try
                    {
                        // The request names the owning object through the page fields and a single
                        // image through v_l_IDImagen, and sets v_b_RecuperaBinario to "true" so
                        // the response carries the image content.
                        string Dominio = "/wswelretro/wswelretro.asmx/Obtiene_Imagenes_App";
                        ConexionWebService conexionW = new ConexionWebService();
                        var form = new FormUrlEncodedContent(new[]
                        {
                            new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                            new KeyValuePair<string, string>("v_l_IdRelacion", TipoObjeto),
                            new KeyValuePair<string, string>("v_l_IdReferencia", IdReferencia),
                            new KeyValuePair<string, string>("v_l_Tipo2", TipoRelacion2),
                            new KeyValuePair<string, string>("v_l_Referencia2", IdReferencia2),
                            new KeyValuePair<string, string>("v_l_IDImagen", ImagenSeleccionada.Id),
                            new KeyValuePair<string, string>("v_b_RecuperaBinario", "true")
                        });
                        // ObtieneDatos posts the form to the given path and returns a string,
                        // which the next line parses as JSON.
                        var result = await conexionW.ObtieneDatos(Dominio, form, "Imágenes");
                        ImagenesModelRootObject imagenesModelo = JsonConvert.DeserializeObject<ImagenesModelRootObject>(result);
                        // Only the first entry in Imagenes is read, and its Base64 text is decoded
                        // to raw bytes.
                        var Base64Stream = Convert.FromBase64String(imagenesModelo.data.Imagenes[0].Imagen);
                        // The factory opens a new MemoryStream over the same byte array each time
                        // it runs, so the source can be read more than once.
                        ImagenSeleccionada.Imagen = ImageSource.FromStream(() =>
                        {
                            return new MemoryStream(Base64Stream);
                        });
                        // The flags below mark the item as loaded, so the next tap opens the
                        // viewer instead of retrying.
                        ImagenSeleccionada.Base64Stream = Base64Stream;
                        ImagenSeleccionada.ErrorAlCargar = false;
                        ImagenSeleccionada.ImagenCargada = true;
                        ImagenSeleccionada.VerIconoCarga = false;
                    }
                    catch (Exception ex)
                    {
                        // Any failure here, whether from the network, the JSON, an empty Imagenes
                        // list or bad Base64, leaves the item in the error state with its icon
                        // resource, so another tap retries.
                        ImagenSeleccionada.ErrorAlCargar = true;
                        ImagenSeleccionada.ImagenCargada = false;
                        ImagenSeleccionada.VerIconoCarga = false;
                        ImagenSeleccionada.Imagen = ImageSource.FromResource(ImagenSeleccionada.Icono);
                        return;
                    }
                }
            }
            return;
        }
        /// <summary>
        /// Handles the choice strings "0" to "4" sent by the OpcionesImagenes menu. It unsubscribes
        /// from "SeleccionMenu" first, so a later choice reaches this method only if the
        /// subscription is made again.
        /// </summary>
        async void OpcionMenuSeleccionada(string Valor)
        {
            // The count is taken once and used by both the "0" case and the "3" case.
            int TotalImagenes = imagenes.Count();
            MessagingCenter.Unsubscribe<OpcionesImagenes, string>(this, "SeleccionMenu");
            switch (Valor)
            {
                // "0" enters multiple selection with the same steps as btnSeleccionar_Clicked,
                // except that the button icon is not swapped.
                case "0":
                    if (TotalImagenes == 0)
                    {
                        MensajeNotificacion mensaje = new MensajeNotificacion("W", "No hay imágenes para seleccionar.");
                        await Navigation.PushPopupAsync(mensaje);
                    }
                    else
                    {
                        OrdenarPor.IsVisible = false;
                        listaImagenes.SelectedItems.Clear();
                        viewModel.TitleInfo = "Seleccionar imágenes";
                        listaImagenes.SelectionMode = SelectionMode.Multiple;
                    }
                    break;
                // "1" and "2" clear any selection and then call TomarFoto or CargarFoto directly.
                // The Propuesto, PermiteEditar and permission checks that the buttons make are not
                // made here.
                case "1":
                    CancelarSeleccion();
                    TomarFoto();
                    break;
                case "2":
                    CancelarSeleccion();
                    CargarFoto();
                    break;
                case "3":
                    if (TotalImagenes == 0)
                    {
                        MensajeNotificacion mensaje = new MensajeNotificacion("W", "No hay imágenes para mostrar en el mapa.");
                        await Navigation.PushPopupAsync(mensaje);
                    }
                    else
                    {
                        await Navigation.PushAsync(new ImagenesMapaCustom());
                    }
                    break;
                // "4" only leaves selection mode.
                case "4":
                    CancelarSeleccion();
                    break;
            }
        }
        /// <summary>
        /// Works as a toggle. In None mode it switches to Multiple and shows the "Unselect" icon.
        /// In Multiple mode CancelarSeleccion puts back the "Selected" icon. With no images it only
        /// shows a warning.
        /// </summary>
        async void btnSeleccionar_Clicked(object sender, EventArgs e)
        {
            int Totales = imagenes.Count();
            if (Totales == 0)
            {
                MensajeNotificacion mensaje = new MensajeNotificacion("W", "No hay imágenes para seleccionar.");
                await Navigation.PushPopupAsync(mensaje);
            }
            else if (listaImagenes.SelectionMode == SelectionMode.None)
            {                
                OrdenarPor.IsVisible = false;
                listaImagenes.SelectedItems.Clear();
                viewModel.TitleInfo = "Seleccionar imágenes";
                listaImagenes.SelectionMode = SelectionMode.Multiple;
                // A new Image is built and set as the button content each time, rather than
                // changing the source of the current one.
                Image OcultarTodos = new Image();
                OcultarTodos.Source = "Unselect";
                OcultarTodos.HeightRequest = 40;
                OcultarTodos.WidthRequest = 40;
                OcultarTodos.HorizontalOptions = LayoutOptions.Center;
                OcultarTodos.VerticalOptions = LayoutOptions.Center;
                btnSeleccionar.Content = OcultarTodos;
            }
            else if (listaImagenes.SelectionMode == SelectionMode.Multiple)
            {
                CancelarSeleccion();
            }
        }
        /// <summary>
        /// Checks run in this order: Propuesto (the object is in the approval flow) blocks first,
        /// then PermiteEditar, then the camera permission, which is requested only when it is not
        /// already granted.
        /// </summary>
        async void btnCamara_Clicked(object sender, EventArgs e)
        {
            if (!Propuesto)
            {
                if (PermiteEditar)
                {
                    var status = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.Camera>();
                    if (status != PermissionStatus.Granted)
                    {
                        status = await Xamarin.Essentials.Permissions.RequestAsync<Xamarin.Essentials.Permissions.Camera>();
                    }
                    // If the permission is still not granted after the request, the method ends
                    // without any message.
                    if (status == PermissionStatus.Granted)
                    {
                        CancelarSeleccion();
                        TomarFoto();
                    }
                }
                else
                {
                    MensajeNotificacion popup = new MensajeNotificacion("W", "No cuenta con permisos para agregar nuevas imágenes.");
                    await Navigation.PushPopupAsync(popup);
                }
            }
            else
            {
                MensajeNotificacion popup = new MensajeNotificacion("W", "No puede agregar imágenes, porque el objeto está en el flujo de aprobación.");
                await Navigation.PushPopupAsync(popup);
            }
        }
        /// <summary>
        /// Follows the same checks as btnCamara_Clicked, but with the Photos permission, and ends
        /// in CargarFoto.
        /// </summary>
        async void btnGaleria_Clicked(object sender, EventArgs e)
        {
            if (!Propuesto)
            {
                if (PermiteEditar)
                {
                    var status = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.Photos>();
                    if (status != PermissionStatus.Granted)
                    {
                        status = await Xamarin.Essentials.Permissions.RequestAsync<Xamarin.Essentials.Permissions.Photos>();
                    }
                    if (status == PermissionStatus.Granted)
                    {
                        CancelarSeleccion();
                        CargarFoto();
                    }
                }
                else
                {
                    MensajeNotificacion popup = new MensajeNotificacion("W", "No cuenta con permisos para agregar nuevas imágenes.");
                    await Navigation.PushPopupAsync(popup);
                }
            }
            else
            {
                MensajeNotificacion popup = new MensajeNotificacion("W", "No puede agregar imágenes, porque el objeto está en el flujo de aprobación.");
                await Navigation.PushPopupAsync(popup);
            }
        }
        async void btnModelos_Clicked(object sender, EventArgs e)
        {
            // The popup receives the current model id, the selected model id, the object type and
            // the Administrador flag.
            ObjetosModelo popup = new ObjetosModelo(IdModelo, IdModeloSeleccionado, TipoObjeto, Administrador);
            await Navigation.PushPopupAsync(popup);
        }
        async void btnMapa_Clicked(object sender, EventArgs e)
        {
            // The map page opens only when at least one image is loaded. Otherwise a warning popup
            // is shown.
            int TotalImagenes = imagenes.Count();
            if (TotalImagenes == 0)
            {
                MensajeNotificacion mensaje = new MensajeNotificacion("W", "No hay imágenes para mostrar en el mapa.");
                await Navigation.PushPopupAsync(mensaje);
            }
            else
            {
                await Navigation.PushAsync(new ImagenesMapaCustom());
            }
        }

        /// <summary>
        /// Leaves multiple selection. It restores the "Selected" icon, clears IsSelected on each
        /// selected view model, empties SelectedItems, sets the mode to None and blanks the title.
        /// It shows OrdenarPor again only when images exist, and calls RefreshSelection last.
        /// </summary>
        void CancelarSeleccion()
        {
            Image OcultarTodos = new Image();
            OcultarTodos.Source = "Selected";
            OcultarTodos.HeightRequest = 40;
            OcultarTodos.WidthRequest = 40;
            OcultarTodos.HorizontalOptions = LayoutOptions.Center;
            OcultarTodos.VerticalOptions = LayoutOptions.Center;
            btnSeleccionar.Content = OcultarTodos;
            // A snapshot of the selected items is looped over, so SelectedItems can be cleared
            // afterwards apart from the loop.
            var list = listaImagenes.SelectedItems.ToList();
            foreach (var chkItem in list)
            {
                (chkItem as ImagenesViewModel).IsSelected = false;
            }
            listaImagenes.SelectedItems.Clear();
            // Once back in None mode, taps in Ver_Detalle open the viewer again.
            listaImagenes.SelectionMode = SelectionMode.None;
            viewModel.TitleInfo = "";
            if (imagenes.Count() > 0)
            {
                OrdenarPor.IsVisible = true;
            }
            RefreshSelection();
        }
        /// <summary>
        /// Camera capture. It checks that a camera exists and then gets a position with a 10 second
        /// timeout; failing to get one aborts before the camera opens. It takes the photo, reads
        /// its EXIF date and bytes, and uploads with origin "1" once a name is given.
        /// </summary>
        async void TomarFoto()
        {
            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
            {
                MensajeNotificacion popup = new MensajeNotificacion("W", "No hay cámara disponible.");
                await Navigation.PushPopupAsync(popup);
            }
            else
            {
                byte[] imageAsBytes;
                Plugin.Geolocator.Abstractions.Position coordenadas;
                try
                {
                    // The position is taken before the photo so it can be written into the photo
                    // through Location and also sent with the upload.
                    coordenadas = await CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromSeconds(10.0));
                }
                catch (Exception)
                {
                    MensajeNotificacion aviso = new MensajeNotificacion("E", "No fue posible obtener su posición.");
                    await Navigation.PushPopupAsync(aviso);
                    return;
                }
                Plugin.Media.Abstractions.Location ubicacion = new Plugin.Media.Abstractions.Location
                {
                    Latitude = coordenadas.Latitude,
                    Longitude = coordenadas.Longitude,
                };
                // CalidadFoto is cast to int for CompressionQuality and Size sets PhotoSize.
                // SaveToAlbum keeps the photo in the device gallery even when it is never
                // uploaded, which the offline message below relies on.
                var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    SaveToAlbum = true,
                    SaveMetaData = true,
                    Location = ubicacion,
                    CompressionQuality = (int)CalidadFoto ,
                    PhotoSize = Size,
                    DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Rear
                });
                // A null file means the user left the camera without taking a photo.
                if (file == null)
                    return;
                // The EXIF DateTime must be in the form "yyyy:MM:dd HH:mm:ss", or ParseExact
                // throws; an empty tag gets the same placeholder date as the gallery path.
                var image = ExifReader.ReadJpeg(file.GetStream());
                string _Date = string.IsNullOrEmpty(image.DateTime) ? "1900:01:01 00:00:00" : image.DateTime;
                DateTime Date = DateTime.ParseExact(_Date, "yyyy:MM:dd HH:mm:ss", new CultureInfo("en-US"));
                // The bytes are copied from a separate GetStream call, apart from the one that
                // ExifReader read.
                using (MemoryStream memory = new MemoryStream())
                {
                    file.GetStream().CopyTo(memory);
                    imageAsBytes = memory.ToArray();
                }
                if (CrossConnectivity.Current.IsConnected)
                {
                    // The coordinates are formatted with the current culture and then any comma is
                    // turned into a dot. For example, "19,4326" in a comma-decimal culture becomes
                    // "19.4326".
                    string latitud = coordenadas.Latitude.ToString();
                    string longitud = coordenadas.Longitude.ToString();
                    latitud = latitud.Replace(',', '.');
                    longitud = longitud.Replace(',', '.');
                    // The popup shows the captured photo, and it does not close when the
                    // background is tapped, so the name has to be entered or the popup closed
                    // another way.
                    DatosImagen popup = new DatosImagen();
                    popup.CloseWhenBackgroundIsClicked = false;
                    popup.Imagen.Source = ImageSource.FromStream(() => file.GetStream());
                    popup.LblTitle.Text = "Datos de la imagen";
                    popup.permiteEditar = false;
                    await Navigation.PushPopupAsync(popup);
                    // The handler runs on every click. An empty or whitespace name shakes the page
                    // and turns the placeholder into a red prompt, and the popup stays open.
                    popup.Button1.Clicked += async (s, a) =>
                    {
                        if (string.IsNullOrWhiteSpace(popup.EntNombre.Text) || string.IsNullOrEmpty(popup.EntNombre.Text))
                        {
                            ShakeShakeShake();
                            popup.EntNombre.PlaceholderColor = Color.Red;
                            popup.EntNombre.Placeholder = "Aún no ha especificado el nombre.";
                        }
                        else
                        {
                            string nombre = popup.EntNombre.Text;
                            string descripcion = popup.EntDesc.Text;
                            // The popup is closed and the file disposed before the upload. This is
                            // possible because imageAsBytes already holds the content.
                            await Navigation.PopPopupAsync();
                            file.Dispose();
                                SubirFotoServidor(nombre, descripcion, longitud, latitud, imageAsBytes, "1",Date);//Tome una foto
                        }
                    };
                }
                else
                {
                    // Without a connection nothing is uploaded, and the photo stays only in the
                    // album it was saved to.
                    file.Dispose();
                    MensajeNotificacion mensaje = new MensajeNotificacion("E", "Hubo un problema al subir la imagen al servidor. La imagen fue guardada en la galería.");
                    await Navigation.PushPopupAsync(mensaje);
                }
            }
        }
        /// <summary>
        /// Gallery import. It pops any open popup first, then picks a photo limited to 2000 pixels
        /// on its longest side. It reads the EXIF date and GPS values, turns them into signed
        /// decimal degrees, and uploads with origin "0" once a name is given.
        /// </summary>
        async void CargarFoto()
        {
            try
            {
                // Any popup still on the stack, such as the options menu, is closed before the
                // picker is shown.
                if (PopupNavigation.Instance.PopupStack.Count != 0)
                {
                    await Navigation.PopPopupAsync();
                }
                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    MensajeNotificacion popup = new MensajeNotificacion("W", "No cuenta con permisos para visualizar su galería.");
                    await Navigation.PushPopupAsync(popup);
                }
                else
                {
                    var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                    {
                        CompressionQuality = (int)CalidadFoto,
                        PhotoSize = Size,
                        MaxWidthHeight = 2000,
                    });
                    if (file == null)
                        return;
                    byte[] imageAsBytes;
                    var image = ExifReader.ReadJpeg(file.GetStream());
                    DateTime Date;
                    // A photo with no EXIF date gets the placeholder 1900-01-01 00:00:00, the same
                    // as the camera path.
                    if (string.IsNullOrEmpty(image.DateTime))
                    {
                        string _Date = "1900:01:01 00:00:00";
                        Date = DateTime.ParseExact(_Date, "yyyy:MM:dd HH:mm:ss", new CultureInfo("en-US"));
                    }
                    else
                    {
                        string _Date = image.DateTime;
                        Date = DateTime.ParseExact(_Date, "yyyy:MM:dd HH:mm:ss", new CultureInfo("en-US"));
                    }                    
                    var _latitud = image.GpsLatitude;
                    var _longitud = image.GpsLongitude;
                    // The EXIF degree, minute and second parts become decimal degrees. For
                    // example, [19, 25, 48] gives 19 + 25/60 + 48/3600 = 19.43.
                    double latitude = _latitud[0] + (_latitud[1] / 60) + (_latitud[2] / 3600);
                    double longitude = _longitud[0] + (_longitud[1] / 60) + (_longitud[2] / 3600);
                    // The en-US culture formats with a dot as the decimal separator, which the
                    // camera path achieves by replacing commas.
                    CultureInfo customCulture = new CultureInfo("en-US");
                    string latitudF = latitude.ToString(customCulture);
                    string longitudF = longitude.ToString(customCulture);
                    // The hemisphere reference sets the sign. South latitudes and West longitudes
                    // get a leading "-", so 99.1332 West becomes "-99.1332".
                    if (image.GpsLatitudeRef.ToString() == "South")
                    {
                        latitudF = "-" + latitudF;
                    }
                    if (image.GpsLongitudeRef.ToString() == "West")
                    {
                        longitudF = "-" + longitudF;
                    }
                    using (MemoryStream memory = new MemoryStream())
                    {
                        file.GetStream().CopyTo(memory);
                        imageAsBytes = memory.ToArray();
                    }
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        string latitud = latitudF;
                        string longitud = longitudF;
                        // When both values format as exactly "0", they are sent as "0.0000".
                        if (latitudF.Equals("0") && longitudF.Equals("0"))
                        {
                            latitud = "0.0000";
                            longitud = "0.0000";
                        }
                        DatosImagen popup = new DatosImagen();
                        popup.CloseWhenBackgroundIsClicked = false;
                        popup.Imagen.Source = ImageSource.FromStream(() => file.GetStream());
                        popup.LblTitle.Text = "Datos de la imagen";
                        popup.permiteEditar = false;
                        await Navigation.PushPopupAsync(popup);
                        // The name check matches the camera path. On success the popup is closed
                        // through PopupNavigation.Instance and the upload is tagged "0" for
                        // gallery origin.
                        popup.Button1.Clicked += async (s, a) =>
                        {                            
                            if (string.IsNullOrWhiteSpace(popup.EntNombre.Text))
                            {
                                ShakeShakeShake();
                                popup.EntNombre.PlaceholderColor = Color.Red;
                                popup.EntNombre.Placeholder = "Aún no ha especificado el nombre.";
                            }
                            else
                            {
                                string nombre = popup.EntNombre.Text;
                                string descripcion = popup.EntDesc.Text;
                                await PopupNavigation.Instance.PopAsync();
                                file.Dispose();
                                    SubirFotoServidor(nombre, descripcion, longitud, latitud, imageAsBytes, "0", Date);                                
                            }
                        };
                    }
                    else
                    {
                        file.Dispose();
                        MensajeNotificacion mensaje = new MensajeNotificacion("E", "Hubo un problema al subir la imagen al servidor.");
                        await Navigation.PushPopupAsync(mensaje);
                    }
                }                
            }
            catch (Exception ex)
            {                
                // Exceptions from picking, EXIF reading or date parsing all end here in one
                // generic error popup. The Clicked handler runs later, outside this try block.
                MensajeNotificacion popup = new MensajeNotificacion("E", "Ocurrio un problema procesando la solicitud, intente nuevamente.");
                await Navigation.PushPopupAsync(popup);
            }
        }

        /// <summary>
        /// Shakes the page horizontally with six 50 ms moves of shrinking size (15, 10 and 5 units
        /// each way), about 300 ms in all, and then puts TranslationX back at 0.
        /// </summary>
        private async void ShakeShakeShake()
        {
            uint timeout = 50;

            await this.TranslateTo(-15, 0, timeout);
            await this.TranslateTo(15, 0, timeout);
            await this.TranslateTo(-10, 0, timeout);
            await this.TranslateTo(10, 0, timeout);
            await this.TranslateTo(-5, 0, timeout);
            await this.TranslateTo(5, 0, timeout);

            this.TranslationX = 0;
        }
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            try
            {
                base.OnSizeAllocated(width, height);
                // The column count is the main page width divided by ItemSize, truncated. For
                // example, 400 / 120 = 3.33 gives 3 columns. If anything throws, the layout keeps
                // its current columns.
                if (width > 0 && this.pageWidth != width)
                {
                    double spanCount = Application.Current.MainPage.Width / listaImagenes.ItemSize;
                    this.gridLayout.SpanCount = (int)spanCount;
                    this.listaImagenes.LayoutManager = this.gridLayout;
                }
            }
            catch (Exception ex)
            {
                
            }
        }
        void OrdenarPor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OrdenarFotos();
        }
        /// <summary>
        /// Index 0 sorts by Name in ascending order, with no grouping. Index 1 groups by TimeFecha
        /// and sorts newest first. Any other index leaves the sort and grouping as they are.
        /// </summary>
        void OrdenarFotos()
        {
            if (OrdenarPor.SelectedIndex == 0)
            {
                listaImagenes.DataSource.GroupDescriptors.Clear();
                listaImagenes.DataSource.SortDescriptors.Clear();
                listaImagenes.DataSource.SortDescriptors.Add(new Syncfusion.DataSource.SortDescriptor() { PropertyName = "Name", Direction = Syncfusion.DataSource.ListSortDirection.Ascending });
            }
            if (OrdenarPor.SelectedIndex == 1)
            {
                listaImagenes.DataSource.GroupDescriptors.Clear();
                listaImagenes.DataSource.GroupDescriptors.Add(new Syncfusion.DataSource.GroupDescriptor() { PropertyName = "TimeFecha" });
                listaImagenes.DataSource.SortDescriptors.Clear();
                listaImagenes.DataSource.SortDescriptors.Add(new Syncfusion.DataSource.SortDescriptor() { PropertyName = "TimeFecha", Direction = Syncfusion.DataSource.ListSortDirection.Descending });
            }
        }
        void sfReintentar_Clicked(object sender, EventArgs e)
        {
            // Resets the error view to the loading state before calling Conexion again.
            sfReintentar.IsVisible = false;
            Mensaje.IsVisible = false;
            BusyIndicator.IsBusy = true;
            ActIndicador.IsVisible = true;
            Conexion();
        }
        async protected override void OnAppearing()
        {
            try
            {
                // Only the first appearance, before datosCargados is set, loads data through
                // Conexion. Later appearances only show the empty-state message when no images
                // remain.
                if (!datosCargados)
                {
                    Conexion();
                }
                else
                {
                    int Totales = imagenes.Count();
                    if (Totales == 0)
                    {
                        ActIndicador.IsVisible = true;
                        OrdenarPor.IsVisible = false;
                        BusyIndicator.IsBusy = false;
                        Mensaje.Text = "No hay imágenes asociadas";
                        Mensaje.IsVisible = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure shows a popup, stops the busy indicator and shows the retry button,
                // which leads to sfReintentar_Clicked.
                MensajeNotificacion popup = new MensajeNotificacion("E", "Ocurrio un problema al cargar las imágenes.");
                await Navigation.PushPopupAsync(popup);
                BusyIndicator.IsBusy = false;
                Mensaje.Text = "Ocurrió un problema, por favor intente de nuevo.";
                sfReintentar.IsVisible = true;
            }
            // base.OnAppearing runs after the try block, so it is called whether or not loading
            // failed.
            base.OnAppearing();
        }
    }
}
