/*
 * A popup page that lets the user attach a photo, either taken with the rear camera or picked from
 * the gallery, by tapping the image control. Tapping opens an action sheet only while
 * permiteEditar is true, then checks and if needed requests the matching permission before calling
 * TomarFoto or CargarFoto. Each of these fills the public properties with the photo's bytes, its
 * EXIF date, its latitude and longitude as strings, and a source flag, and shows the photo in the
 * image control. cambioImagen starts as "false" and turns "true" only when a photo has been
 * stored.
 */
using Plugin.Geolocator;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.PopUps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DatosImagen : PopupPage
    {
        /// <summary>
        /// Built in the constructor and attached to the image control, so that every tap on the
        /// image runs ImagenTapped.
        /// </summary>
        private TapGestureRecognizer imagenTapped;

        #region Propiedades

        /// <summary>
        /// When false, tapping the image does nothing, so no photo can be replaced.
        /// </summary>
        public bool permiteEditar { get; set; }
        /// <summary>
        /// Holds the text "true" or "false", not a bool: "false" from construction or after a
        /// cancelled capture or pick, "true" once a photo is stored.
        /// </summary>
        public string cambioImagen { get; set; }
        /// <summary>
        /// Set to "1" after a camera capture and "0" after a gallery pick; it is never set while no
        /// photo has been loaded.
        /// </summary>
        public string fuenteImagen { get; set; }
        public byte[] imageAsBytes { get; set; }
        public MediaFile file { get; set; }
        /// <summary>
        /// Both coordinates are stored with a period as the decimal separator, and the gallery path
        /// adds a leading minus for south or west.
        /// </summary>
        public string latitud { get; set; }
        public string longitud { get; set; }
        /// <summary>
        /// EXIF capture date of the photo, or 1900-01-01 00:00:00 when the date is missing.
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// These properties expose the controls named in the XAML, so code holding the page can
        /// read or fill them.
        /// </summary>
        public Label LblTitle { get { return lblTitle; } }
        public Image Imagen { get { return imagen; } }
        public Entry EntNombre { get { return entNombre; } }
        public Editor EntDesc { get { return entDesc; } }
        public Syncfusion.XForms.Buttons.SfButton Button1 { get { return btn1; } }

        #endregion

        #region Eventos

        /// <summary>
        /// Each branch proceeds only if the permission is granted after the optional request.
        /// Choosing Cancel or dismissing the sheet yields a string that matches no case, so nothing
        /// happens.
        /// </summary>
        async void ImagenTapped()
        {
            if (permiteEditar)
            {
                var action = await DisplayActionSheet("Opciones", "Cancelar", null, "Tomar foto", "Cargar foto");

                switch (action)
                {
                    case "Tomar foto":
                        var statusCamera = await Permissions.CheckStatusAsync<Permissions.Camera>();
                        if (statusCamera != PermissionStatus.Granted)
                        {
                            statusCamera = await Permissions.RequestAsync<Permissions.Camera>();
                        }
                        if (statusCamera == PermissionStatus.Granted)
                        {
                            TomarFoto();
                        }
                        break;
                    case "Cargar foto":
                        var statusStorage = await Permissions.CheckStatusAsync<Permissions.Photos>();
                        if (statusStorage != PermissionStatus.Granted)
                        {
                            statusStorage = await Permissions.RequestAsync<Permissions.Photos>();
                        }
                        if (statusStorage == PermissionStatus.Granted)
                        {
                            CargarFoto();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Closes every open popup, not just this one.
        /// </summary>
        void OnCloseButtonTapped(object sender, EventArgs e)
        {
            CloseAllPopup();
        }

        async void Aceptar_Clicked(object sender, EventArgs e)
        {
        }

        #endregion

        #region Metodos

        async void CloseAllPopup()
        {
            await PopupNavigation.Instance.PopAllAsync();
        }

        async void TomarFoto()
        {
            // Without a usable camera a warning popup is shown and nothing else changes.
            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
            {
                MensajeNotificacion mensaje = new MensajeNotificacion("W", "No hay cámara disponible.");
                await Navigation.PushPopupAsync(mensaje);
                return;
            }
            // The position is read before the camera opens so it can be written into the photo's
            // metadata; with a 10-second timeout, a failed position read stops the capture.
            Plugin.Geolocator.Abstractions.Position coordenadas;
            try
            {
                coordenadas = await CrossGeolocator.Current.GetPositionAsync(timeout: TimeSpan.FromSeconds(10));
            }
            catch (Exception)
            {
                MensajeNotificacion mensaje = new MensajeNotificacion("E", "No fue posible obtener su posición.");
                await Navigation.PushPopupAsync(mensaje);
                return;
            }

            // The coordinates are copied into the media plugin's type so TakePhotoAsync can write
            // them into the photo's metadata.
            Plugin.Media.Abstractions.Location locacion = new Plugin.Media.Abstractions.Location();
            {
                locacion.Latitude = coordenadas.Latitude;
                locacion.Longitude = coordenadas.Longitude;
            };

            // SaveToAlbum also keeps a copy of the photo in the device album.
            var file = await CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
            {
                SaveToAlbum = true,
                SaveMetaData = true,
                Location = locacion,
                CompressionQuality = 100,
                PhotoSize = Plugin.Media.Abstractions.PhotoSize.Medium,
                DefaultCamera = CameraDevice.Rear
            });

            if (file == null)
            {
                cambioImagen = "false";
                return;
            }

            // The file is opened again for each read: here for EXIF, then for the byte copy, then
            // for display.
            var imagedata = ExifLib.ExifReader.ReadJpeg(file.GetStream());
            // If the EXIF date is missing or not in the yyyy:MM:dd HH:mm:ss form,
            // 1900-01-01 00:00:00 is used in place of it.
            if (!DateTime.TryParseExact(imagedata.DateTime, "yyyy:MM:dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime fechaFoto))
            {
                fechaFoto = DateTime.ParseExact("1900:01:01 00:00:00", "yyyy:MM:dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            }
            Date = fechaFoto;

            // The whole photo is copied into memory so imageAsBytes holds the full file after the
            // method returns.
            using (var memoryStream = new MemoryStream())
            {
                file.GetStream().CopyTo(memoryStream);
                imageAsBytes = memoryStream.ToArray();
            }

            // The factory runs when the image control loads its source, so the stream is opened at
            // display time.
            Imagen.Source = ImageSource.FromStream(() =>
            {
                var stream = file.GetStream();
                file.Dispose();
                return stream;
            });

            // ToString uses the current culture, so under a comma-decimal culture 19.4326 becomes
            // "19,4326"; the replacements below turn it back into "19.4326".
            latitud = coordenadas.Latitude.ToString();
            longitud = coordenadas.Longitude.ToString();

            latitud = latitud.Replace(',', '.');
            longitud = longitud.Replace(',', '.');

            cambioImagen = "true";
            fuenteImagen = "1";
        }

        async void CargarFoto()
        {
            // The check only tests whether picking is supported; the photo permission was already
            // handled in ImagenTapped.
            if (!CrossMedia.Current.IsPickPhotoSupported)
            {
                MensajeNotificacion mensaje = new MensajeNotificacion("W", "No cuenta con permisos para visualizar su galería.");
                await Navigation.PushPopupAsync(mensaje);
                return;
            }
            // MaxWidthHeight limits the longer side of the picked photo to 2000 pixels.
            var file = await CrossMedia.Current.PickPhotoAsync(new Plugin.Media.Abstractions.PickMediaOptions
            {
                CompressionQuality = 100,
                PhotoSize = Plugin.Media.Abstractions.PhotoSize.Medium,
                MaxWidthHeight = 2000
            });

            if (file == null)
            {
                cambioImagen = "false";
                return;
            }

            var imagedata = ExifLib.ExifReader.ReadJpeg(file.GetStream());
            // Unlike TomarFoto, a date that is present is parsed with ParseExact and must match
            // yyyy:MM:dd HH:mm:ss exactly.
            if (String.IsNullOrEmpty(imagedata.DateTime))
            {
                Date = DateTime.ParseExact("1900:01:01 00:00:00", "yyyy:MM:dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                Date = DateTime.ParseExact(imagedata.DateTime, "yyyy:MM:dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            }

            // EXIF stores each coordinate as degrees, minutes and seconds. For example, 19, 25, 48
            // gives 19 + 25/60 + 48/3600 = 19.43 decimal degrees.
            var latitude = imagedata.GpsLatitude;
            var longitude = imagedata.GpsLongitude;
            double resLatitude = latitude[0] + (latitude[1] / 60) + (latitude[2] / 3600);
            double resLongitude = longitude[0] + (longitude[1] / 60) + (longitude[2] / 3600);

            // The en-US culture is used so the decimal separator is a period whatever the device
            // culture is.
            CultureInfo ci = new CultureInfo("en-US");
            latitud = resLatitude.ToString(ci);
            longitud = resLongitude.ToString(ci);
            // EXIF keeps the hemisphere apart from the numbers, so a western longitude of 99.13 is
            // stored as "-99.13".
            if (imagedata.GpsLatitudeRef.ToString() == "South")
            {
                latitud = "-" + latitud;
            }
            if (imagedata.GpsLongitudeRef.ToString() == "West")
            {
                longitud = "-" + longitud;
            }

            using (var memoryStream = new MemoryStream())
            {
                file.GetStream().CopyTo(memoryStream);
                imageAsBytes = memoryStream.ToArray();
            }

            Imagen.Source = ImageSource.FromStream(() =>
            {
                var stream = file.GetStream();
                file.Dispose();
                return stream;
            });

            cambioImagen = "true";
            fuenteImagen = "0";
        }

        #endregion

        /// <summary>
        /// InitializeComponent has to run first, because Imagen returns the control that the XAML
        /// creates.
        /// </summary>
        public DatosImagen()
        {
            InitializeComponent();

            imagenTapped = new TapGestureRecognizer
            {
                Command = new Command(ImagenTapped)
            };
            Imagen.GestureRecognizers.Add(imagenTapped);

            cambioImagen = "false";
        }
    }
}
