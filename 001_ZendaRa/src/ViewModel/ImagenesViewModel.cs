/*
 * A bindable record for one picture: an ImageSource, a byte array, texts, date and time strings,
 * coordinates as text, a list position and several display flags. Every property pairs a private
 * field with a setter that stores the value and then raises PropertyChanged with the property's
 * name, so any view bound to it refreshes at once. No setter compares old and new values, so
 * assigning the same value still raises an event. No member converts or checks data; coordinates
 * and dates stay as the strings callers provide.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace ZendaRa.ViewModel
{
    public class ImagenesViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Each field is read and written only through its matching property, so every change is
        /// announced.
        /// </summary>
        private ImageSource imagen;
        private byte[] base64stream;
        private string name;
        private string description;
        private string fechaImagen;
        private string metaFecha;
        private string metaHora;
        private string idUsuario;
        private string id;
        private string timeStamp;
        private string timeFecha;
        private string timeHora;
        private string latitud;
        private string longitud;
        private string icono;
        private string fuenteImagen;
        private int index;
        private bool isSelected;
        private bool mostrarEnMapa;
        private bool verIconoCarga;
        private bool imagenCargada;
        private bool erroralCargar;

        /// <summary>
        /// All strings start null, the byte array null, Index 0 and every flag false until a caller
        /// sets them.
        /// </summary>
        public ImagenesViewModel()
        {
        }

        public ImageSource Imagen
        {
            get
            {
                return imagen;
            }
            set
            {
                imagen = value;
                // The event name must match the property name exactly. If the property is renamed
                // and this string is not, bound views stop refreshing.
                OnPropertyChanged("Imagen");
            }
        }

        /// <summary>
        /// Holds the byte array as given; no Base64 encoding or decoding happens in this class.
        /// </summary>
        public byte[] Base64Stream
        {
            get
            {
                return base64stream;
            }

            set
            {
                base64stream = value;
                OnPropertyChanged("Base64Stream");
            }
        }

        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
                OnPropertyChanged("Name");
            }
        }
        public string Description
        {
            get
            {
                return description;
            }

            set
            {
                description = value;
                OnPropertyChanged("Description");
            }
        }
        public string FechaImagen
        {
            get
            {
                return fechaImagen;
            }

            set
            {
                fechaImagen = value;
                OnPropertyChanged("FechaImagen");
            }
        }

        /// <summary>
        /// MetaFecha, MetaHora, TimeFecha and TimeHora are separate strings. Setting one does not
        /// update FechaImagen, TimeStamp or any other member.
        /// </summary>
        public string MetaFecha
        {
            get
            {
                return metaFecha;
            }

            set
            {
                metaFecha = value;
                OnPropertyChanged("MetaFecha");
            }
        }

        public string MetaHora
        {
            get
            {
                return metaHora;
            }

            set
            {
                metaHora = value;
                OnPropertyChanged("MetaHora");
            }
        }
        public string TimeFecha
        {
            get
            {
                return timeFecha;
            }

            set
            {
                timeFecha = value;
                OnPropertyChanged("TimeFecha");
            }
        }
        public string TimeHora
        {
            get
            {
                return timeHora;
            }

            set
            {
                timeHora = value;
                OnPropertyChanged("TimeHora");
            }
        }

        public string Id
        {
            get
            {
                return id;
            }

            set
            {
                id = value;
                OnPropertyChanged("Id");
            }
        }

        public string IdUsuario
        {
            get
            {
                return idUsuario;
            }

            set
            {
                idUsuario = value;
                OnPropertyChanged("IdUsuario");
            }
        }

        public string TimeStamp
        {
            get
            {
                return timeStamp;
            }

            set
            {
                timeStamp = value;
                OnPropertyChanged("TimeStamp");
            }
        }

        /// <summary>
        /// Latitud and Longitud are kept as text, so no range or numeric check is applied; a value
        /// like "abc" is stored unchanged.
        /// </summary>
        public string Longitud
        {
            get
            {
                return longitud;
            }

            set
            {
                longitud = value;
                OnPropertyChanged("Longitud");
            }
        }
        public string Latitud
        {
            get
            {
                return latitud;
            }

            set
            {
                latitud = value;
                OnPropertyChanged("Latitud");
            }
        }
        public string Icono
        {
            get
            {
                return icono;
            }

            set
            {
                icono = value;
                OnPropertyChanged("Icono");
            }
        }
        public string FuenteImagen
        {
            get
            {
                return fuenteImagen;
            }

            set
            {
                fuenteImagen = value;
                OnPropertyChanged("FuenteImagen");
            }
        }

        

        /// <summary>
        /// Index is stored as given and is not recomputed from anything here.
        /// </summary>
        public int Index
        {
            get
            {
                return index;
            }

            set
            {
                index = value;
                OnPropertyChanged("Index");
            }
        }

        /// <summary>
        /// Setting IsSelected to true does not clear it on other instances; each picture's flag
        /// changes only when it is assigned.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }

            set
            {
                isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// MostrarEnMapa is only a stored flag; it neither reads nor requires Latitud and Longitud.
        /// </summary>
        public bool MostrarEnMapa
        {
            get
            {
                return mostrarEnMapa;
            }

            set
            {
                mostrarEnMapa = value;
                OnPropertyChanged("MostrarEnMapa");
            }
        }

        /// <summary>
        /// VerIconoCarga, ImagenCargada and ErrorAlCargar are independent flags. Setting one does
        /// not change the others, so more than one can be true at once.
        /// </summary>
        public bool VerIconoCarga
        {
            get
            {
                return verIconoCarga;
            }

            set
            {
                verIconoCarga = value;
                OnPropertyChanged("VerIconoCarga");
            }
        }

        public bool ImagenCargada
        {
            get
            {
                return imagenCargada;
            }

            set
            {
                imagenCargada = value;
                OnPropertyChanged("ImagenCargada");
            }
        }

        public bool ErrorAlCargar
        {
            get
            {
                return erroralCargar;
            }

            set
            {
                erroralCargar = value;
                OnPropertyChanged("ErrorAlCargar");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Public, so outside code can raise a notification for any name, including one that no
        /// property has. With no handler attached, the call does nothing.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            if(PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
