/*
 * Looks up the address typed in Direccion and shows the first match's latitude and longitude in
 * Latitud and Longitud. Exceptions from the lookup are caught and leave the fields unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Essentials;
using Syncfusion.XForms.Buttons;

namespace ZendaRa.Controllers
{
    public partial class Geolocalizacion : ContentPage
    {
        async void sfObtenerPuntos_Clicked(object sender, EventArgs e)
        {
            try
            {
                IEnumerable<Location> locations = await Geocoding.GetLocationsAsync(Direccion.Text);
                // A null result or an empty list gives null here, so the old coordinates stay on
                // screen.
                Location location = locations?.FirstOrDefault();
                if (location != null)
                {
                    Latitud.Text = ($"{location.Latitude}");
                    Longitud.Text = ($"{location.Longitude}");
                    Console.WriteLine($"Latitude: {location.Latitude}, Longitude: {location.Longitude}, Altitude: {location.Altitude}");
                }
            }
        
            catch (FeatureNotSupportedException)
            {
                // Feature not supported on device
               
            }
            catch (Exception ex)
            {
                // Handle exception that may have occurred in geocoding
            }
        }

        public Geolocalizacion()
        {
            // This loads the XAML controls that the click handler reads and writes.
            InitializeComponent();
        }
    }
}
