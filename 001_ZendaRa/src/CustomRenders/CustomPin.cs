using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace ZendaRa.CustomRenders
{
    /// <summary>
    /// Pin del mapa con la foto que representa, su icono y el identificador de la imagen.
    /// </summary>
    public class CustomPin : Pin
    {
        public Position Posicion
        {
            get; set;
        }
        public byte[] Base64Stream
        {
            get; set;
        }
        public ImageSource Imagen
        {
            get; set;
        }
        public string Name
        {
            get; set;
        }
        public string Url
        {
            get; set;
        }
        public string Icono
        {
            get; set;
        }
        public string Identificador
        {
            get; set;
        }
    }
}
