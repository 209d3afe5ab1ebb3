/*
 * Shapes a record that Newtonsoft.Json can read or write, with a nested Geometry.location holding
 * lat and lng. Imagen holds a Xamarin.Forms ImageSource kept alongside the Image string.
 */
using Newtonsoft.Json;
using Xamarin.Forms;

namespace ZendaRa.ViewModel
{
    public class GaleriaViewModel
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string IDusuario { get; set; }
        public string Image { get; set; }
        public ImageSource Imagen { get; set; }
        public string timeStamp { get; set; }
        /// <summary>
        /// With NullValueHandling.Ignore, a null LONGITUD is left out of serialized JSON, and null
        /// values are skipped when reading; the same applies to LATITUD.
        /// </summary>
        [JsonProperty("LONGITUD", NullValueHandling = NullValueHandling.Ignore)]
        public string LONGITUD { get; set; }
        [JsonProperty("LATITUD", NullValueHandling = NullValueHandling.Ignore)]
        public string LATITUD { get; set; }
        public string Icono { get; set; }
        public Geometry Geometry { get; set; }
    }
    public class Geometry
    {
        public Location location { get; set; }
    }
    public class Location
    {
        /// <summary>
        /// A float keeps about seven significant digits, so a value like -99.133208 may come back
        /// as -99.13321.
        /// </summary>
        public float lat { get; set; }
        public float lng { get; set; }
    }
}
