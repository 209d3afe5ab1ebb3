/*
 * Shows a map with one pin per image marked for the map, lets the user switch the map type, and
 * offers a combo box that centres the map on the device position or on a chosen pin. The
 * constructor reads the saved zoom and builds the pins; each time the page appears it centres on
 * the device. The combo box list and CustomPins keep the same order, offset by one for the leading
 * current-position entry.
 */
using ZendaRa.CustomRenders;
using ZendaRa.PopUps;
using ZendaRa.ViewModel;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;
using Map = Xamarin.Forms.Maps.Map;
using Position = Xamarin.Forms.Maps.Position;

namespace ZendaRa.Controllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImagenesMapaCustom : ContentPage
    {
        public ImagenesMapaCustom()
	{
	    InitializeComponent();
	    // Zoom is a radius in kilometres for Distance.FromKilometers, 8.0 when no preference is
	    // stored; this replaces the field's initial 0.
	    zoom = Preferences.Get("ZoomMapa", 8.0);
            llenarMapa();
        }

        private double zoom = 0;

	//Cambia el tipo de mapa
	private void SfSegmentedControl_SelectionChanged(object sender, Syncfusion.XForms.Buttons.SelectionChangedEventArgs e)
	{
            // Index 0 is street, 1 satellite, 2 hybrid; any other index leaves the type unchanged.
            if (seleccion.SelectedIndex == 0)
                customMap.MapType = MapType.Street;

   	    if (seleccion.SelectedIndex == 1)
                customMap.MapType = MapType.Satellite;


   	    if (seleccion.SelectedIndex == 2)
                customMap.MapType = MapType.Hybrid;
        }
	
	//Cambio en el combobox
        private void comboBox_SelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
	{
	    if (comboBox.SelectedIndex == 0)
            {
                comboBox.SelectedItem = null;
                posicionarMapa();
	    }

	    // Entry 0 is "Posición actual", so entry 3 maps to CustomPins[2].
	    if (comboBox.SelectedIndex >0)
            {
                customMap.MoveToRegion(MapSpan.FromCenterAndRadius(customMap.CustomPins[comboBox.SelectedIndex - 1].Posicion, Distance.FromKilometers(zoom)));
                comboBox.SelectedItem = null;

	    }
        }

	//Le da posición al mapa 
	private async void posicionarMapa()
	{
            try
            {
                Plugin.Geolocator.Abstractions.Position local;

                // Waits at most 10 seconds; a timeout or other failure lands in the catch block.
                local = await CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromSeconds(10));
                customMap.MoveToRegion(Xamarin.Forms.Maps.MapSpan.FromCenterAndRadius(
                            new Position(local.Latitude, local.Longitude), Distance.FromKilometers(zoom)));

            }
            catch (Exception ex)
            {
                // The exception text is searched for "PositionUnavailable" to show a short
                // message; any other error shows the full exception text.
                if (ex.ToString().Contains("PositionUnavailable")) // No fue posible obtener la posición
                {
                    MensajeNotificacion popup;
                    popup = new MensajeNotificacion("E", "No fue posible obtener su posición.");
                    await this.Navigation.PushPopupAsync(popup);
                }
                else
                {
                    MensajeNotificacion popup;

                    popup = new MensajeNotificacion("E", "Atención: " + ex.ToString());
                    await this.Navigation.PushPopupAsync(popup);

                }
            }
        }

	//Coloca las imágenes en el mapa
	private void llenarMapa()
	{
            List<CustomPin> Pins;
            List<string> place;
            // Coordinates are parsed with en-US rules so "19.43" reads as 19.43 whatever the
            // device culture is.
            CultureInfo testCultureInfo = new CultureInfo("en-US");

            place = new List<string>();
            // Clearing first stops a repeated call from stacking duplicate pins.
            customMap.Pins.Clear();
            Pins = new List<CustomPin>();

            place.Add("Posición actual");

            foreach (ImagenesViewModel place1 in Imagenes.imagenes)
            {
                if (place1.MostrarEnMapa == true)
                {
                    string Imagen = "mapa_pin_camara.png";
                    // Images whose icon contains "galeria" get the gallery pin; all others get the
                    // camera pin.
                    if (place1.Icono.Contains("galeria") == true) Imagen = "mapa_pin_galeria.png";

                    var pin = new CustomPin
                        {
                            Type = PinType.Place,
                            Position = new Position(Double.Parse(place1.Latitud, testCultureInfo), Double.Parse(place1.Longitud, testCultureInfo)),
                            Posicion = new Position(Double.Parse(place1.Latitud, testCultureInfo), Double.Parse(place1.Longitud, testCultureInfo)),
                            Base64Stream = place1.Base64Stream,
                            Imagen = ImageSource.FromStream(() => new System.IO.MemoryStream(place1.Base64Stream)),

                            Name = "Xamarin",
                            Url = "http://xamarin.com/about/",
                            Label = place1.Name,
                            Icono = Imagen,
                            Identificador = place1.Id,

                            Address = place1.Description
                        };
                    Pins.Add(pin);
                    // Names are added in the same order as Pins, which keeps the combo box index
                    // mapping intact.
                    place.Add(place1.Name);
                    
               }
            }

            customMap.CustomPins = Pins;

            // Each pin goes into both CustomPins and the map's standard Pins collection.
            Pins.ForEach(p => customMap.Pins.Add(p));
            comboBox.ComboBoxSource = place;

        }

        protected override void OnAppearing()
	{
	    // posicionarMapa is async void, so base.OnAppearing runs before the position arrives.
	    posicionarMapa();
	    base.OnAppearing();
        }

    }
}
