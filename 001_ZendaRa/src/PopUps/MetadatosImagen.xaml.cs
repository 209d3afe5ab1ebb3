/*
 * Shows a photo's metadata in a popup page, with an optional map locating the photo. The
 * constructor copies the MetadataFotos values into private fields and binds the page to the same
 * object. When MapaVisible is true, it sets the page height and calls ActualizarMapa. That method
 * reads the stored coordinates, title and type to center the map and place one custom pin. Tapping
 * close removes every popup from the popup stack.
 */
using System;
using System.Collections.Generic;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;
using System.Globalization;
using ZendaRa.CustomRenders;
using Application = Xamarin.Forms.Application;
using ZendaRa.ViewModel;

namespace ZendaRa.PopUps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MetadatosImagen : Rg.Plugins.Popup.Pages.PopupPage
    {
        #region variables locales
        /// <summary>
        /// Read-only accessors that let outside code reach the controls named in the XAML.
        /// </summary>
        public Label LblTitle { get { return lblTitle; } }
        public Label LblFecha { get { return lblFecha; } }
        public Label LblSubida { get { return lblSubida; } }
        public Label LblLatitud { get { return lblLatitud; } }
        public Label LblLongitud { get { return lblLongitud; } }
        public Label LblTipo { get { return lblTipo; } }
        public CustomMap Mapa { get { return customMap; } }

        /// <summary>
        /// Copies of the metadata set once in the constructor; ActualizarMapa reads Latitud,
        /// Longitud, Titulo and Tipo from them.
        /// </summary>
        private string Titulo;
        private string Fecha;
        private string Subida;
        private string Latitud;
        private string Longitud;
        private string Tipo;
        private bool MapaVisible;
        #endregion

        #region eventos
        private void OnCloseButtonTapped(object sender, EventArgs e)
        {
            CloseAllPopup();
        }
        #endregion

        #region metodos
        /// <summary>
        /// Pops every open popup, not only this one; any exception from the navigation call is
        /// swallowed.
        /// </summary>
        private async void CloseAllPopup()
        {
            try
            {
                await PopupNavigation.Instance.PopAllAsync(true); //Rg.Plugin.Popup
            }
            catch (Exception) { }
        }
        private async void ActualizarMapa()
        {
            // Parsing with en-US expects a dot as the decimal separator whatever the device
            // culture, e.g. "-99.13" becomes -99.13; double.Parse throws on null or malformed
            // text.
            CultureInfo ci = new CultureInfo("en-US");
            customMap.Pins.Clear();
            customMap.IsEnabled = false;
            customMap.MoveToRegion(
              MapSpan.FromCenterAndRadius(
                  new Position(double.Parse(Latitud, ci), double.Parse(Longitud, ci)), Distance.FromMiles(5)));

            List<CustomPin> pins_to_add = new List<CustomPin>();

            // The camera icon is the default; any Tipo containing "Galería" switches to the
            // gallery icon.
            string icono = "mapa_pin_camara.png";

            if(Tipo.Contains("Galería"))
                icono = "mapa_pin_galeria.png";

            CustomPin pin_to_add = new CustomPin
            {
                Type = Xamarin.Forms.Maps.PinType.Place,
                Position = new Xamarin.Forms.Maps.Position(double.Parse(Latitud, ci), double.Parse(Longitud, ci)),
                Label = Titulo,
                Icono = icono,
                Name = Titulo
            };

            pins_to_add.Add(pin_to_add);

            // The same pin object goes into CustomPins, which carries the icon name, and into the
            // map's Pins.
            customMap.CustomPins = pins_to_add;
            pins_to_add.ForEach(p => { customMap.Pins.Add(p); });
        }
        #endregion

        public MetadatosImagen(MetadataFotos info)
        {
            InitializeComponent();
            BindingContext = info;
            #region info
            Titulo = info.Titulo;
            Fecha = info.Fecha;
            Subida = info.Subida;
            Latitud = info.Latitud;
            Longitud = info.Longitud;
            Tipo = info.Tipo;
            MapaVisible = info.MapaVisible;

            // The map is shown, resized to 600 and filled only when the flag is true.
            customMap.IsVisible = MapaVisible;

            if (MapaVisible)
            {
                HeightRequest = 600;
                ActualizarMapa();
            }
            #endregion

        }

        private void btn1_Clicked(object sender, EventArgs e)
        {

        }
    }
}
