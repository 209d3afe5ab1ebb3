/*
 * Holds one gallery entry for a list view and notifies bindings whenever any property is set. Each
 * property pairs a private field with a setter that stores the value and calls OnPropertyChanged
 * with the property's name. That call raises PropertyChanged only when a handler is attached. The
 * setters do not compare the old and new values, so assigning the same value still fires the
 * event.
 */
using System;
using System.ComponentModel;

namespace ZendaRa.Model
{
    public class ListViewGalleryInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// These fields are reached here only through the matching public properties. Writing a
        /// field directly skips the notification and leaves bound views stale.
        /// </summary>
        private Xamarin.Forms.ImageSource imagen;
        /// <summary>
        /// Holds a byte array; nothing here builds Imagen from it, so callers set the two
        /// separately.
        /// </summary>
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
        public Xamarin.Forms.ImageSource Imagen
        {
            get
            {
                return imagen;
            }
            set
            {
                imagen = value;
                // The literal must match the property name exactly. If the property is renamed and
                // this string is not, bindings to the new name never update.
                OnPropertyChanged("Imagen");
            }
        }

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

        /// <summary>
        /// Dates and times are split across FechaImagen, MetaFecha, MetaHora, TimeStamp, TimeFecha
        /// and TimeHora, all strings, so this class does no parsing or formatting.
        /// </summary>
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
        /// Coordinates are strings here, matching GaleriaImagenes rather than the doubles of
        /// ImagenesModel.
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
        /// Index and IsSelected are plain state for the list; nothing here keeps Index unique or
        /// limits selection to one item.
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
        /// Stays null until a binding or other handler subscribes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Public, so callers can also raise a change by name. For example,
        /// OnPropertyChanged("Imagen") refreshes an image binding without reassigning the image.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            // With no subscribers the event is null, and this check avoids a
            // NullReferenceException.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
