/*
 * Bindable row for one dependency. Each setter stores the value and then raises PropertyChanged
 * with its own property name, so bound views can refresh. The event fires on every set, even when
 * the new value equals the old one.
 */
using System.ComponentModel;

using Xamarin.Forms;

namespace ZendaRa.Model.ModelsApp
{
    public class Lista_Dependencias : INotifyPropertyChanged
    {
        private int idmodelo;
        private int iddependencia;
        private string nombre;
        private string descripcion;
        

        public int Idmodelo
        {
            get => idmodelo;
            set
            {
                idmodelo = value;
                RaisePropertyChanged("Idmodelo");
            }
        }
        public int Iddependencia
        {
            get => iddependencia;
            set
            {
                iddependencia = value;
                RaisePropertyChanged("Iddependencia");
            }
        }
        public string Nombre
        {
            get => nombre;
            set
            {
                nombre = value;
                RaisePropertyChanged("Nombre");
            }
        }

        public string Descripcion
        {
            get => descripcion;
            set
            {
                descripcion = value;
                RaisePropertyChanged("Descripcion");
            }
        }
        

        /// <summary>
        /// The constructor assigns through the setters. A new instance has no subscribers yet, so
        /// no event actually reaches anyone during construction.
        /// </summary>
        public Lista_Dependencias(
            int idmodelo,
            int iddependencia,
            string nombre,
            string descripcion
            )
        {
            this.Idmodelo = idmodelo;
            this.Iddependencia = iddependencia;
            this.Nombre = nombre;
            this.Descripcion = descripcion;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null check avoids a NullReferenceException when nothing has subscribed. The name
        /// passed in must match a property name exactly, or bindings will not react.
        /// </summary>
        public void RaisePropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
