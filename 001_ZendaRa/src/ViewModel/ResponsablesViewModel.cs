/*
 * Row model for responsible-party data. Only Imagen notifies bindings, and it raises
 * PropertyChanged on every assignment, even when the value is unchanged. TELEFONOS and CORREOS are
 * typed object, so callers must cast to whatever was stored in them.
 */
using System;
using System.ComponentModel;
namespace ZendaRa.ViewModel
{
    public class ResponsablesViewModel:INotifyPropertyChanged
    {
        public string ID_OBJETO { get; set; }
        public string NOMBRE_OBJETO { get; set; }
        public string OBJETO { get; set; }
        /// <summary>
        /// Compliance is kept as a string here and is not parsed anywhere in this class.
        /// </summary>
        public string CUMPLIMIENTO { get; set; }
        public string TIPO_OBJETO { get; set; }
        public string RSP_IDPADRE { get; set; }
        public string IconSource { get; set; }
        public string RES_IDRESPONSABLE { get; set; }

        public string RSP_IDROL { get; set; }
        public string RESPONSABLE { get; set; }
        public object TELEFONOS { get; set; }
        public object CORREOS { get; set; }
        public string ROL { get; set; }
        public double PESO { get; set; }
        public string COMENTARIOS { get; set; }
        public string UNIDADTIEMPO { get; set; }
        public DateTime FECHAINICIAL { get; set; }
        public DateTime FECHAFINAL { get; set; }
        public string CumpResp { get; set; }
        public string FechasComb { get; set; }
        public string MOD_OPERACION { get; set; }
        public string ID_V { get; set; }
        public string colorCorreo { get; set; }
        public string colorTelefono { get; set; }
        public string ColorHexa { get; set; }

        public string CumpVisible { get; set; }
        public string HoraVisible { get; set; }
        public string FechaVisible { get; set; }

        /// <summary>
        /// Backing field for Imagen; assigning it directly raises no event.
        /// </summary>
        Xamarin.Forms.ImageSource imagen;
        public Xamarin.Forms.ImageSource Imagen { get => imagen; set { imagen = value; OnPropertyChanged("Imagen"); } }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Public, so outside code can raise a change event for any name, including the plain
        /// properties here that raise none of their own.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
