/*
 * Describes a map marker with a name, description, icon, a Xamarin.Forms.Maps Position, and the
 * Location and Geometry types declared here.
 */
using Xamarin.Forms.Maps;

namespace ZendaRa.Model
{
    public class GaleriaMapaModel
    {
        public string Nombre { get; set; }
        public string Descripcion { get; set; }
        public string Icon { get; set; }
        public Position Position { get; set; }
        public Location Location { get; set; }
        public Geometry Geometry { get; set; }
    }

    public class Geometry
    {
        public Location location { get; set; }
    }

    public class Location
    {
        /// <summary>
        /// float keeps about seven significant digits for lat and lng.
        /// </summary>
        public float lat { get; set; }
        public float lng { get; set; }
    }
}
